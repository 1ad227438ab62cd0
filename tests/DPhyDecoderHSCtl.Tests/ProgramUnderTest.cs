using System;
using System.IO;
using System.Windows.Forms;
using BelriTia;
using DPhyDecoderHS;

/// <summary>
/// The program as Program.Main starts it, for the window tests: MainForm is shown (its Load builds the
/// control and disassembly forms and reads App.Config), then its start-up tick runs with serNum as the
/// saved unit, so it connects to the stand-in unit (1234), or fails to and goes offline (any other
/// serial), without the connect dialog; SavedUnit keeps the serial App.Config gave (keepAppConfig).
/// Message boxes answer with their default button. Dispose exits through File > Exit.
/// Tests using it share the program's statics and the unit: put them in [Collection("Instrument")].
/// </summary>
sealed class ProgramUnderTest : IDisposable
{
    public readonly MainForm Main;

    /// <summary>serNum that leaves the start-up serial as App.Config has it.</summary>
    public const int SavedUnit = -1;

    public static string AppConfig
    {
        get { return Directory.GetParent(Application.CommonAppDataPath).FullName + "/App.Config"; }
    }

    public ProgramUnderTest(int serNum = 1234, bool keepAppConfig = false)
    {
        if (!keepAppConfig)
            File.Delete(AppConfig);
        MsgBox.m_autoResponseEnable = true;
        Main = new MainForm();
        Main.Show();                        // Load
        if (serNum != SavedUnit)
            Main.m_serNum = serNum;
        Pump(() => Main.GetStatus() != "Initializing...");
    }

    public DPhyDecoderHSCtlForm Ctl { get { return Main.m_dphyDecoderHSCtlForm; } }

    public Disassembly.DisassemblyForm Asm { get { return Main.m_asmForm; } }

    /// <summary>Runs the message loop until done() or the timeout; false on timeout.</summary>
    public static bool Pump(Func<bool> done, int timeoutMs = 10000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
        while (!done())
        {
            if (DateTime.Now > end)
                return false;
            Application.DoEvents();
            System.Threading.Thread.Sleep(5);
        }
        Application.DoEvents();
        return true;
    }

    public void Dispose()
    {
        if (!Main.IsDisposed)
            Main.Close();
        Application.DoEvents();
        MsgBox.m_autoResponseEnable = false;
        // The closed windows' fonts are finalized now, while this thread waits: libgdiplus has
        // crashed (GdipDeleteFont) when the finalizer freed fonts while this thread drew.
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
