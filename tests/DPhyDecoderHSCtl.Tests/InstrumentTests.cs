/*
 * Drives the instrument layer directly. Each test claims unit 1234 through PELNOFENCommSupport,
 * then opens and initialises it through the PELNOFENComm that the support object holds, and
 * Dispose gives the unit back so the next test can claim it. One test shows that a claim holds
 * across processes by compiling and running a small second program against the same assembly.
 * Another runs the DDR memory test both whole and in its separate write and read halves.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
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

    /// <summary>
    /// Undoes Connect in order: the one-element list drops the claim, the semaphore for SER is
    /// released, and Open is called with entry 0 in place of the claimed one. Without this, the
    /// next test's AcquireCurDevList(SER) assertion would fail.
    /// </summary>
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
        // Returns InitComm's status so each test asserts 0 itself.
        return m_comm.InitComm(false, false, "");
    }

    [Fact]
    public void UnitHeldHereIsRefusedToAnotherProcess()
    {
        Assert.True(m_support.AcquireCurDevList(SER));
        string exe = BuildAcquirer();
        try
        {
            Assert.Equal(1, RunAcquirer(exe));
            // Dropping the claim here, without ReleaseSema, is enough for the second process to
            // get the unit.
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
        // The process id keeps this build directory apart from that of any other test run; the
        // test's finally deletes it.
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
        // Runs the compiled program under the same runtime executable as this process, passing the
        // exe path and SER; MONO_PATH lets it load the assembly under test from that assembly's
        // directory.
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
        // A passing run reports in counts the full length tested, here 1 << 30 bytes.
        Assert.Equal(1u << 30, counts[0]);

        // the same test with 64 bytes overwritten at 0x4000 between its write and read halves
        Assert.Equal(0, m_comm.StartDDRTestWriteAll(0, 0, 0x100000, 5));
        Assert.Equal(0, m_comm.WaitForDDRTestWriteAll(0));
        Assert.Equal(0, m_comm.WriteDDR(0, 0x4000, 64, new byte[64], ref m_abort));
        Assert.Equal(0, m_comm.StartDDRTestReadAll(0, 0, 0x100000, 5));
        Assert.Equal(0, m_comm.WaitForDDRTestReadAll(0, counts, masks, passed));
        Assert.False(passed[0]);
        // A failing run reports in counts the offset of the first difference, 0x4000, where the 64
        // zero bytes went.
        Assert.Equal(0x4000u, counts[0]);
    }
}
