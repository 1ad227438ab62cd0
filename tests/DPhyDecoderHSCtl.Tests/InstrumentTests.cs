using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BelriTia;
using Microsoft.CSharp;
using Xunit;

// The instrument layer as MainForm and FirmwareDlg use it: PELNOFENCommSupport claims the unit
// and its PELNOFENComm opens and initialises it (the stand-in's unit 1234).
[Collection("Instrument")]
public class InstrumentTests : IDisposable
{
    const int SER = 1234;
    PELNOFENCommSupport m_support = new PELNOFENCommSupport();
    PELNOFENComm m_comm;
    bool m_abort = false;

    public InstrumentTests()
    {
        m_comm = m_support.m_comm;
    }

    public void Dispose()
    {
        m_support.AcquireCurDevList(new int[1]);    // MainForm.Disconnect
        m_support.ReleaseSema(SER);
        m_comm.Open(34678, 21558, 0);
    }

    // MainForm.Connect / UpdatePostConnect
    int Connect()
    {
        Assert.True(m_support.AcquireCurDevList(SER));
        Assert.Equal(0, m_comm.Open(34678, 21558, m_support.GetCurDevList()[0]));
        return m_comm.InitComm(false, false, "");
    }

    [Fact]
    public void ConnectInitialisesAndReadsFirmwareVersion()
    {
        Assert.Equal(0, Connect());
        float ver = 0;
        Assert.Equal(0, m_comm.GetFPGAVersion(0, ref ver));
        Assert.Equal(2.3f, ver);
        Assert.Equal(2.3f, m_support.GetFwVersion());
        Assert.False(m_support.IsOffline());
    }

    [Fact]
    public void UnitHeldHereIsRefusedToAnotherProcess()
    {
        Assert.True(m_support.AcquireCurDevList(SER));
        string exe = BuildAcquirer();
        try
        {
            Assert.Equal(1, RunAcquirer(exe));
            m_support.AcquireCurDevList(new int[1]);
            Assert.Equal(0, RunAcquirer(exe));
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(exe), true);
        }
    }

    // A second mono process that tries PELNOFENCommSupport.AcquireCurDevList(1234): exit 0 if
    // it got the unit, 1 if refused.
    static string BuildAcquirer()
    {
        string dir = Path.Combine(Path.GetTempPath(), "InstrumentTests" + Process.GetCurrentProcess().Id);
        Directory.CreateDirectory(dir);
        CompilerParameters cp = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "Acquirer.exe") };
        cp.ReferencedAssemblies.Add(typeof(PELNOFENCommSupport).Assembly.Location);
        CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp,
            "class Acquirer { static int Main(string[] a) { return new BelriTia.PELNOFENCommSupport().AcquireCurDevList(int.Parse(a[0])) ? 0 : 1; } }");
        Assert.False(cr.Errors.HasErrors);
        return cp.OutputAssembly;
    }

    static int RunAcquirer(string exe)
    {
        ProcessStartInfo psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + exe + "\" " + SER) { UseShellExecute = false };
        psi.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(typeof(PELNOFENCommSupport).Assembly.Location);
        using (Process p = Process.Start(psi))
        {
            Assert.True(p.WaitForExit(60000));
            return p.ExitCode;
        }
    }

    [Fact]
    public void MemoryTestPassesAndReportsWhereMemoryDiffers()
    {
        Assert.Equal(0, Connect());
        uint[] counts = new uint[2];
        uint[] masks = new uint[2];
        bool[] passed = new bool[2];
        Assert.Equal(0, m_comm.RunDDRTest(0, 0, 1 << 30, 0, counts, masks, passed));
        Assert.True(passed[0]);
        Assert.Equal(1u << 30, counts[0]);

        // the same test with 64 bytes overwritten at 0x4000 between its write and read halves
        Assert.Equal(0, m_comm.StartDDRTestWriteAll(0, 0, 0x100000, 5));
        Assert.Equal(0, m_comm.WaitForDDRTestWriteAll(0));
        Assert.Equal(0, m_comm.WriteDDR(0, 0x4000, 64, new byte[64], ref m_abort));
        Assert.Equal(0, m_comm.StartDDRTestReadAll(0, 0, 0x100000, 5));
        Assert.Equal(0, m_comm.WaitForDDRTestReadAll(0, counts, masks, passed));
        Assert.False(passed[0]);
        Assert.Equal(0x4000u, counts[0]);
    }

    [Fact]
    public void FlashProgramThenVerifyFile()
    {
        // FirmwareDlg.OpenDevice
        Assert.True(m_support.AcquireSema(SER));
        Assert.Equal(0, m_comm.Open(34678, 21558, SER));
        Random rnd = new Random(7);
        byte[] fw = new byte[300000];
        rnd.NextBytes(fw);
        string fn1 = Path.GetTempFileName();
        string fn2 = Path.GetTempFileName();
        File.WriteAllBytes(fn1, fw);
        fw[200000] ^= 0x40;
        File.WriteAllBytes(fn2, fw);

        byte[] buf = File.ReadAllBytes(fn1);
        ProgState st = new ProgState();
        Assert.Equal(0, m_comm.ProgramPLDFlash(0x3, buf, buf.Length, st));
        Assert.Equal(ProgState.PROG_COMPLETED, st.statusCode);
        st.Init();
        Assert.Equal(0, m_comm.VerifyPLDFlash(0x3, 0x3, buf, buf.Length, false, st, true));
        Assert.Equal(ProgState.PROG_COMPLETED, st.statusCode);

        buf = File.ReadAllBytes(fn2);
        st.Init();
        Assert.True(m_comm.VerifyPLDFlash(0x3, 0x3, buf, buf.Length, false, st, true) < 0);
        Assert.Equal(ProgState.PROG_COMPLETED, st.statusCode);
        Assert.Contains("30D40", st.statusString);
        File.Delete(fn1);
        File.Delete(fn2);
    }

    [Fact]
    public void DDRReadsBackWhatWasWritten()
    {
        Assert.Equal(0, Connect());
        byte[] data = new byte[0x2000];
        new Random(3).NextBytes(data);
        Assert.Equal(0, m_comm.WriteDDR(0, 0x100000, data.Length, data, ref m_abort));
        byte[] back = new byte[64 + data.Length];
        Assert.Equal(0, m_comm.ReadDDR(0, 0x100000, data.Length, back, 64, ref m_abort));
        Assert.Equal(data, back.Skip(64).ToArray());
    }
}
