/*
 * Drives the whole application on the test's own UI thread. Each test starts the program through
 * ProgramUnderTest and reaches private controls and fields by reflection through Get. It then
 * clicks menu items and buttons, answering the modal dialogs those clicks open with OnDialog
 * callbacks registered just before the click. Captures are fed from files written with
 * CaptureRecords, firmware files are built by Rbx, and Pump waits for background work to finish.
 * The tests share the Instrument collection with the direct instrument tests, so they run one at a
 * time and only one program holds unit 1234.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelriTia;
using DPhyDecoderHS;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The main window's jobs through MainForm as Program.Main starts it, connected
/// to the stand-in unit 1234: menu items are clicked, and the modal dialogs they open are answered
/// from a timer that runs inside the dialog's message loop, as a user would answer them.
/// </summary>
[Collection("Instrument")]
public class MainFormTests
{
    /// <summary>
    /// Instance members of any visibility; Get adds DeclaredOnly and walks the base types itself.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Device label text once unit 1234 is connected; "Offline" shows otherwise.
    /// </summary>
    const string Connected = "1234 -- v2.30b";

    /// <summary>
    /// Private fields of a base class are not found by asking the derived type, so the loop asks
    /// each type from the runtime type upward, declared members only, and returns the first match.
    /// A name found nowhere throws MissingFieldException naming the runtime type.
    /// </summary>
    static T Get<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null)
                return (T)f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    /// <summary>
    /// Anything that is not a ToolStripItem is cast to Button, so any other control type throws
    /// InvalidCastException.
    /// </summary>
    static void Click(object form, string item)
    {
        object o = Get<object>(form, item);
        if (o is ToolStripItem)
            ((ToolStripItem)o).PerformClick();
        else
            ((Button)o).PerformClick();
    }

    /// <summary>Opens a main menu as a click does (its DropDownOpening handler runs).</summary>
    static void OpenMenu(ProgramUnderTest p, string menu)
    {
        ToolStripMenuItem m = Get<ToolStripMenuItem>(p.Main, menu);
        // Showing the drop-down runs its opening handlers, which set the items' Enabled and Text;
        // hiding it again leaves no menu open for the next click.
        m.ShowDropDown();
        m.HideDropDown();
    }

    /// <summary>Answers the next dialog that matches, once it shows (modal or not).</summary>
    static void OnDialog(Func<Form, bool> match, Action<Form> answer)
    {
        // A WinForms timer ticks on the UI thread, even inside the nested message loop of
        // ShowDialog, so it can find and answer a dialog that a blocked click opened. It must be
        // started before that click, because the click returns only once the dialog closes.
        System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 30 };
        DateTime end = DateTime.Now.AddSeconds(20);
        t.Tick += (s, e) =>
        {
            Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
            // Polls every 30 ms until a visible matching form appears or 20 s pass; on timeout
            // nothing is answered.
            if (f == null && DateTime.Now < end)
                return;
            // Stopped before answering, since the answer may run another message loop in which a
            // further tick would answer the same form again.
            t.Stop();
            t.Dispose();
            if (f != null)
                answer(f);
        };
        t.Start();
    }

    static void OnDialog<T>(Action<T> answer) where T : Form
    {
        OnDialog(f => f is T, f => answer((T)f));
    }

    /// <summary>Types fn into the next Open/Save file dialog and presses its Open/Save button.</summary>
    static void OnFileDialog(string fn)
    {
        // The file dialog shows as a form of this nested type; its owner field holds the
        // FileDialog, whose file name box and Open/Save button are filled and pressed as a user
        // would.
        OnDialog(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", f =>
        {
            FileDialog fd = Get<FileDialog>(f, "owner");
            Get<ComboBox>(fd, "fileNameComboBox").Text = fn;
            Get<Button>(fd, "openSaveButton").PerformClick();
        });
    }

    /// <summary>The program started, after its first status poll (which sends the settings again).</summary>
    static ProgramUnderTest Start(int serNum = 1234, bool keepAppConfig = false)
    {
        ProgramUnderTest p = new ProgramUnderTest(serNum, keepAppConfig);
        // The constructor returns before the first status timer tick; waiting for m_firstTimerTick
        // to clear means that tick and its resend of the settings are done before the test changes
        // anything.
        Assert.True(ProgramUnderTest.Pump(() => !p.Ctl.m_firstTimerTick));
        return p;
    }

    static string Temp(string ext)
    {
        // A GUID keeps names apart across tests; an empty ext gives a name without extension,
        // which the Save As test uses to see .cfg appended.
        return Path.Combine(Path.GetTempPath(), "mftest_" + Guid.NewGuid().ToString("N") + ext);
    }

    static string DevLabel(ProgramUnderTest p)
    {
        return Get<ToolStripStatusLabel>(p.Main, "devLabel").Text;
    }

    static int Lanes(ProgramUnderTest p)
    {
        // Index 0 is one lane, so index 1 reads as 2 lanes.
        return Get<ComboBox>(p.Ctl, "LaneCntComboBox").SelectedIndex + 1;
    }

    static void SetLanes(ProgramUnderTest p, int lanes)
    {
        Get<ComboBox>(p.Ctl, "LaneCntComboBox").SelectedIndex = lanes - 1;
    }

    /// <summary>The recent files, newest first, as the File menu lists them.</summary>
    static List<string> Recent(ProgramUnderTest p)
    {
        // Only the recent-file entries carry an int Tag; ordering by it gives the listed order,
        // and each entry's full path is its tooltip.
        return Get<ToolStripMenuItem>(p.Main, "fileMenu").DropDownItems.Cast<ToolStripItem>()
            .Where(i => i.Tag is int).OrderBy(i => (int)i.Tag).Select(i => i.ToolTipText).ToList();
    }

    static void ClickRecent(ProgramUnderTest p, string fn)
    {
        // First throws if the path is not listed, failing the test at the click.
        Get<ToolStripMenuItem>(p.Main, "fileMenu").DropDownItems.Cast<ToolStripItem>()
            .First(i => i.Tag is int && i.ToolTipText == fn).PerformClick();
    }

    static string Mnem(ProgramUnderTest p, int gridRow)
    {
        DataGridView grid = Get<DataGridView>(p.Asm, "Grid");
        // Rows are those of the disassembly grid; the tests read rows 1 and 2.
        return (string)grid[grid.Columns["Mnem"].Index, gridRow].Value;
    }

    /// <summary>Runs a capture of the unit, which sees the bus recorded in records.</summary>
    static void Capture(ProgramUnderTest p, byte[] records)
    {
        string fn = Temp(".bin");
        // The records go to a temporary file named by DPHYHS_CAPTURE_FILE, which the unit reads as
        // the bus it sees while capturing.
        CaptureRecords.WriteFile(fn, records);
        Environment.SetEnvironmentVariable("DPHYHS_CAPTURE_FILE", fn);
        try
        {
            p.Main.ShowDisassembly();
            Click(p.Asm, "RunStopButton");
            // Done once the disassembly window is idle and the controller holds a non-empty
            // capture.
            Assert.True(ProgramUnderTest.Pump(() => p.Asm.IsIdle() && p.Ctl.m_captureData != null && p.Ctl.m_captureData.Length > 0));
        }
        finally
        {
            // Cleared so that later captures in this process do not replay the same file.
            Environment.SetEnvironmentVariable("DPHYHS_CAPTURE_FILE", null);
            File.Delete(fn);
        }
    }

    /// <summary>
    /// A firmware file (.rbx) as Encode makes it: the first 16384 bytes of the FPGA image, the
    /// security segment (magic, then one bit per serial number from 1000), the rest of the image.
    /// </summary>
    static string Rbx(byte[] image, bool forThisUnit)
    {
        // Four magic bytes, then 128 bytes of serial bits: 1024 bits for serials 1000 to 2023. For
        // 1234, 234 goes to byte 4 + 234 / 8 = 33, bit 234 % 8 = 2, value 4.
        byte[] sec = new byte[132];
        sec[0] = 95; sec[1] = 73; sec[2] = 226; sec[3] = 74;
        if (forThisUnit)
            sec[4 + (1234 - 1000) / 8] = 1 << ((1234 - 1000) % 8);
        string fn = Temp(".rbx");
        // The segment is inserted after the first 16384 image bytes; the image bytes themselves
        // are unchanged.
        File.WriteAllBytes(fn, image.Take(16384).Concat(sec).Concat(image.Skip(16384)).ToArray());
        return fn;
    }

    static void WaitFirmwareOp(FirmwareDlg d)
    {
        // Program and verify run in the background and set m_opInProgress back to OP_NONE when
        // they finish; Pump gets 30000 as its limit for that.
        Assert.True(ProgramUnderTest.Pump(() => Get<int>(d, "m_opInProgress") == FirmwareDlg.OP_NONE, 30000));
    }

    /// <summary>A request to the RPC server from a client thread; returns the reply's status.</summary>
    static int Rpc(int port, int cmd)
    {
        // Stays int.MinValue if the client thread fails before reading a reply.
        int status = int.MinValue;
        // The client runs on its own thread while this thread keeps pumping messages, so server
        // work that needs the UI thread can run before the reply comes.
        Thread t = new Thread(() =>
        {
            using (TcpClient c = new TcpClient("127.0.0.1", port))
            {
                NetworkStream s = c.GetStream();
                s.Write(BitConverter.GetBytes(4), 0, 4);
                s.Write(BitConverter.GetBytes(cmd), 0, 4);
                byte[] hdr = new byte[8];
                // Read may return fewer bytes than asked, so it loops until the 8-byte header is
                // full; the status is its second int.
                for (int n = 0; n < 8; )
                    n += s.Read(hdr, n, 8 - n);
                status = BitConverter.ToInt32(hdr, 4);
            }
        });
        t.Start();
        Assert.True(ProgramUnderTest.Pump(() => !t.IsAlive));
        MsgBox.m_autoResponseEnable = true;         // the RPC callback turns it off at its end
        return status;
    }

    [Fact]
    public void StartHostsTheControlFormFallsBackToDefaultCfgAndConnectsToTheSavedUnit()
    {
        // default.cfg beside the program is the fallback settings file; the finally deletes it so
        // later starts do not load it.
        string defaultCfg = Path.Combine(Application.StartupPath, "default.cfg");
        string lastCfg = Temp(".cfg");
        try
        {
            using (ProgramUnderTest first = Start())
            {
                SetLanes(first, 2);
                // The first run writes 2 lanes to default.cfg and 3 lanes to lastCfg, so the lane
                // count shows which file the second run loaded.
                Assert.Equal(0, first.Main.XferSettings(defaultCfg, true, false));
                SetLanes(first, 3);
                Assert.Equal(0, first.Main.SaveCfg(lastCfg));
            }                                       // Exit: App.Config names unit 1234 and lastCfg
            File.Delete(lastCfg);

            // Starts with the saved unit and the App.Config that the first run left behind.
            using (ProgramUnderTest p = new ProgramUnderTest(ProgramUnderTest.SavedUnit, keepAppConfig: true))
            {
                Assert.Same(p.Main, p.Ctl.MdiParent);
                Assert.True(p.Ctl.Visible);
                Assert.Equal(2, Lanes(p));          // lastCfg is gone: default.cfg instead
                Assert.Equal(Connected, DevLabel(p));
                Assert.Equal("Ready.", p.Main.GetStatus());
            }
        }
        finally
        {
            File.Delete(defaultCfg);
        }
    }

    [Fact]
    public void CfgSavedAfterACaptureLoadsBackItsSettingsAndTheDecodedCapture()
    {
        using (ProgramUnderTest p = Start())
        {
            ToolStripMenuItem save = Get<ToolStripMenuItem>(p.Main, "fileSaveMenu");
            OpenMenu(p, "fileMenu");
            Assert.False(save.Enabled);                 // no file yet: only Save Cfg As...
            SetLanes(p, 2);
            Capture(p, CaptureRecords.Sample(false, 2));
            byte[] captured = p.Ctl.m_captureData;
            // No extension here: the save adds .cfg, which the next lines check.
            string fn = Temp("");
            OnFileDialog(fn);
            Click(p.Main, "fileSaveAsMenu");
            fn += ".cfg";
            Assert.Equal(fn, Recent(p)[0]);

            SetLanes(p, 4);
            // Clearing the capture and decoding again empties the disassembly, so the rows read
            // after Open come from the loaded file.
            p.Ctl.m_captureData = new byte[0];
            p.Asm.StandardChanged();
            Assert.Equal(0, p.Asm.m_dphyMgr.GetLogRowCount());
            OnFileDialog(fn);
            Click(p.Main, "fileOpenMenu");

            Assert.Equal(fn + " loaded.", p.Main.GetStatus());
            Assert.Equal(2, Lanes(p));
            // The .cfg carries the capture bytes as well as the settings, since they come back
            // equal.
            Assert.Equal(captured, p.Ctl.m_captureData);
            p.Main.ShowDisassembly();
            Assert.Equal(new[] { "Set Display On", "Generic Long Write" }, new[] { Mnem(p, 1), Mnem(p, 2) });
            OpenMenu(p, "fileMenu");
            Assert.True(save.Enabled);
            // Once a file is loaded, Save is enabled and named after it.
            Assert.Equal("Save Cfg " + Path.GetFileName(fn), save.Text);
            File.Delete(fn);
        }
    }

    [Fact]   // Save Cfg, recent files
    public void RecentFileLoadsAndMovesUpAFailingOneIsRemovedAndClearEmptiesTheList()
    {
        string a = Temp(".cfg"), b = Temp(".cfg"), c = Temp(".cfg");
        using (ProgramUnderTest p = Start())
        {
            SetLanes(p, 2);
            p.Main.SaveCfg(a);
            SetLanes(p, 3);
            // a now holds 3 lanes, which the later click on a shows.
            Click(p.Main, "fileSaveMenu");          // to a again
            p.Main.SaveCfg(b);
            p.Main.SaveCfg(c);
            Assert.Equal(new[] { c, b, a }, Recent(p).Take(3));

            SetLanes(p, 4);
            // With lanes at 4, loading a brings back 3 and moves a to the top, the others keeping
            // their order.
            ClickRecent(p, a);
            Assert.Equal(3, Lanes(p));
            Assert.Equal(new[] { a, c, b }, Recent(p).Take(3));

            File.Delete(b);
            ClickRecent(p, b);                      // "okay to remove?" answered Yes
            Assert.Equal("Can't read settings file " + b, p.Main.GetStatus());
            byte[] cfg = File.ReadAllBytes(c);
            // Cutting c to half its bytes leaves a file that opens but reads incomplete, the case
            // with the "Error reading" status rather than "Can't read".
            File.WriteAllBytes(c, cfg.Take(cfg.Length / 2).ToArray());
            ClickRecent(p, c);
            Assert.Equal("Error reading settings from " + c, p.Main.GetStatus());
            // Both failing entries were removed, leaving a on top.
            Assert.Equal(new[] { a }, Recent(p).Take(1));
            Assert.DoesNotContain(b, Recent(p));
            Assert.DoesNotContain(c, Recent(p));

            Click(p.Main, "clearMRUFilesToolStripMenuItem");
            Assert.Empty(Recent(p));
            // An empty list still leaves the Recent menu available.
            Assert.True(Get<ToolStripMenuItem>(p.Main, "fileRecentMenu").Available);
        }
        File.Delete(a);
        File.Delete(c);
    }

    [Fact]
    public void AppSettingsKeepColourUnitAndFirmwareDialogStateAcrossRuns()
    {
        Color old = Clr.TabBgClr;
        string fw = Temp(".rbx");
        try
        {
            using (ProgramUnderTest p = Start())
            {
                // Set here and put back to old before the next run, so the second run can only
                // show 12, 34, 56 if it was saved on exit and loaded at start.
                Clr.TabBgClr = Color.FromArgb(12, 34, 56);
                Click(p.Main, "updateFirmwareToolStripMenuItem");
                Get<TextBox>(p.Main.m_firmwareDlg, "firmwareFileName").Text = fw;
                Click(p.Main.m_firmwareDlg, "closeButton");
            }
            Clr.TabBgClr = old;
            // Cleared so that the third run shows the name only if it was saved.
            FirmwareDlg.m_state.m_firmwareFn = "";
            using (ProgramUnderTest p = Start(ProgramUnderTest.SavedUnit, keepAppConfig: true))
            {
                Assert.Equal(Color.FromArgb(12, 34, 56), Clr.TabBgClr);
                Assert.Equal(Connected, DevLabel(p));
            }                                       // a run that leaves the firmware dialog closed
            using (ProgramUnderTest p = Start(ProgramUnderTest.SavedUnit, keepAppConfig: true))
            {
                Click(p.Main, "updateFirmwareToolStripMenuItem");
                Assert.Equal(fw, Get<TextBox>(p.Main.m_firmwareDlg, "firmwareFileName").Text);
                Click(p.Main.m_firmwareDlg, "closeButton");
            }
        }
        finally
        {
            // Restores the static colour and file name for the other tests, even if an assertion
            // failed.
            Clr.TabBgClr = old;
            FirmwareDlg.m_state.m_firmwareFn = "";
        }
    }

    [Fact]
    public void ConnectDialogChoosesTheUnitAndDisconnectGoesOfflineAndFreesIt()
    {
        // Registered before the program is constructed, since the dialog opens inside startup.
        // Choosing its first entry leaves the program offline, as the next assertion expects.
        OnDialog<ConnectDlg>(d =>                   // no saved unit: the dialog comes up at start
        {
            Get<ListBox>(d, "DevListBox").SelectedIndex = 0;
            Click(d, "ConnectButton");
        });
        using (ProgramUnderTest p = new ProgramUnderTest(0))
        {
            Assert.Equal("Offline", DevLabel(p));

            OnDialog<ConnectDlg>(d =>
            {
                ListBox list = Get<ListBox>(d, "DevListBox");
                // Single fails the test unless exactly one entry is for unit 1234.
                list.SelectedItem = list.Items.Cast<string>().Single(s => s.StartsWith("Serial #1234"));
                Click(d, "ConnectButton");
            });
            Click(p.Main, "choosePGToolStripMenuItem");
            Assert.Equal(Connected, DevLabel(p));
            Assert.Equal("Ready.", p.Main.GetStatus());
            PELNOFENCommSupport other = new PELNOFENCommSupport();
            // A second PELNOFENCommSupport in this process is refused while the program holds the
            // unit, and gets it after Disconnect.
            Assert.False(other.AcquireCurDevList(1234));

            OpenMenu(p, "connectToolStripMenuItem");
            Click(p.Main, "disconnectFromPGToolStripMenuItem");
            Assert.Equal("Offline", DevLabel(p));
            Assert.True(other.AcquireCurDevList(1234));
            // Gives the unit back so later tests can claim it.
            other.AcquireCurDevList(new int[1]);
        }
    }

    [Fact]
    public void RpcOnAFreePortAnswersAClientAndABusyPortIsRefused()
    {
        // busy keeps its port bound for the whole test; free is bound to port 0 only to learn a
        // free port number, then stopped so the program can take it.
        TcpListener busy = new TcpListener(IPAddress.Loopback, 0);
        busy.Start();
        int busyPort = ((IPEndPoint)busy.LocalEndpoint).Port;
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        try
        {
            using (ProgramUnderTest p = Start())
            {
                ToolStripMenuItem menu = Get<ToolStripMenuItem>(p.Main, "enableRPCToolStripMenuItem");
                OnDialog<TextFieldEntry>(d =>
                {
                    Get<TextBox>(d, "ValueTextBox").Text = port.ToString();
                    Click(d, "OKButton");
                });
                // The click opens the port entry dialog answered above, and the menu is checked
                // only when the server starts.
                menu.PerformClick();
                Assert.True(menu.Checked);
                Assert.Equal(1, Rpc(port, 114));    // IS_CONNECTED
                menu.PerformClick();
                Assert.False(menu.Checked);
                Assert.Equal("RPC disabled.", p.Main.GetStatus());

                OnDialog<TextFieldEntry>(d =>
                {
                    Get<TextBox>(d, "ValueTextBox").Text = busyPort.ToString();
                    Click(d, "OKButton");
                });
                menu.PerformClick();
                // On a bound port no server is created and the menu stays unchecked.
                Assert.False(menu.Checked);
                Assert.Equal("Error creating RPC server for port " + busyPort + ".  Is is in use?", p.Main.GetStatus());
            }
        }
        finally
        {
            busy.Stop();
        }
    }

    [Fact]
    public void FirmwareVerifyPassesForTheProgrammedFileFailsForAnotherAndEncodeStaysLocked()
    {
        byte[] image = new byte[50000];
        // Seed 5 makes the image the same on every run; other differs only at image byte 40000.
        new Random(5).NextBytes(image);
        string good = Rbx(image, true);
        image[40000] ^= 0x10;
        string other = Rbx(image, true);
        image[40000] ^= 0x10;
        using (ProgramUnderTest p = Start())
        {
            Click(p.Main, "updateFirmwareToolStripMenuItem");
            FirmwareDlg d = p.Main.m_firmwareDlg;
            Assert.Equal("Update Firmware - 1234", d.Text);
            // The status poll is stopped while the firmware dialog is open and restarts on close.
            Assert.False(p.Ctl.m_statusTimer.Enabled);
            Get<TextBox>(d, "password").Text = "1234";
            // Typing the serial as password still leaves encode and SOF disabled.
            Assert.False(Get<Button>(d, "encodeButton").Enabled);
            Assert.False(Get<Button>(d, "SOFButton").Enabled);

            ToolStripStatusLabel status = Get<ToolStripStatusLabel>(d, "statusLabel");
            Get<TextBox>(d, "firmwareFileName").Text = good;
            Click(d, "programButton");
            WaitFirmwareOp(d);
            Assert.Equal("Programming complete.", status.Text);
            // the flash holds the image alone: the security segment adds nothing to its length
            byte[] erased = Enumerable.Repeat((byte)0xFF, 132).ToArray();
            // Compares the image plus 132 trailing 0xFF bytes against the flash; 0 means equal.
            Assert.Equal(0, G.m_comm.VerifyPLDFlash(3, 3, image.Concat(erased).ToArray(), image.Length + 132, true, new ProgState(), true));
            Click(d, "verifyButton");
            WaitFirmwareOp(d);
            Assert.Equal("Verify complete: flash matches the file.", status.Text);

            Get<TextBox>(d, "firmwareFileName").Text = other;
            Click(d, "verifyButton");
            WaitFirmwareOp(d);
            // 40000 is 0x9C40: the reported offset counts image bytes, not file bytes, which would
            // put it 132 later, at 40132.
            Assert.Equal("Verify failed: flash differs from the file at byte 0x9C40.", status.Text);

            Click(d, "closeButton");
            Assert.False(d.Visible);
            Assert.True(p.Ctl.m_statusTimer.Enabled);
        }
        File.Delete(good);
        File.Delete(other);
    }

    [Fact]   // what Program refuses
    public void FirmwareProgramRefusesAMissingFileAndAFileNotMadeForThisUnit()
    {
        // An all-zero image whose bit for serial 1234 is left clear.
        string notForUs = Rbx(new byte[20000], false);
        using (ProgramUnderTest p = Start())
        {
            Click(p.Main, "updateFirmwareToolStripMenuItem");
            FirmwareDlg d = p.Main.m_firmwareDlg;
            ToolStripStatusLabel status = Get<ToolStripStatusLabel>(d, "statusLabel");

            Get<TextBox>(d, "firmwareFileName").Text = Temp(".rbx");
            Click(d, "programButton");
            // A missing file is refused before any background operation starts, so m_opInProgress
            // is still OP_NONE.
            Assert.Equal("Can't open firmware file.", status.Text);
            Assert.Equal(FirmwareDlg.OP_NONE, Get<int>(d, "m_opInProgress"));

            Get<TextBox>(d, "firmwareFileName").Text = notForUs;
            Click(d, "programButton");
            WaitFirmwareOp(d);
            // A file whose bit for this unit is clear is refused only once the background
            // operation runs.
            Assert.Equal("Error: can't download firmware (permission denied)", status.Text);
            Click(d, "closeButton");
        }
        File.Delete(notForUs);
    }

    [Fact]
    public void SetColorsAppliesAColourToEveryWindowOkKeepsItCancelPutsItBack()
    {
        Color old = Clr.FormBgClr;
        Color c1 = Color.FromArgb(10, 20, 30), c2 = Color.FromArgb(200, 100, 50);
        try
        {
            using (ProgramUnderTest p = Start())
            {
                Color[] shown = null;
                OnDialog<ColorOptionsDlg>(d =>
                {
                    d.GetType().GetMethod("SetClr", Any).Invoke(d, new object[] { 0, c1 });   // Window background
                    // Read while the dialog is still open, showing that the colour reaches all
                    // three windows at once.
                    shown = new[] { p.Main.BackColor, p.Ctl.BackColor, p.Asm.BackColor };
                    Click(d, "OKButton");
                });
                Click(p.Main, "setColorsToolStripMenuItem");
                Assert.Equal(new[] { c1, c1, c1 }, shown);
                Assert.Equal(new[] { c1, c1, c1 }, new[] { p.Main.BackColor, p.Ctl.BackColor, p.Asm.BackColor });
                Assert.Equal(c1, Clr.FormBgClr);

                OnDialog<ColorOptionsDlg>(d =>
                {
                    d.GetType().GetMethod("SetClr", Any).Invoke(d, new object[] { 0, c2 });
                    // Cancel puts back c1, the colour in force when the dialog opened.
                    Click(d, "CnclButton");
                });
                Click(p.Main, "setColorsToolStripMenuItem");
                Assert.Equal(c1, Clr.FormBgClr);
                Assert.Equal(new[] { c1, c1, c1 }, new[] { p.Main.BackColor, p.Ctl.BackColor, p.Asm.BackColor });
            }
        }
        finally
        {
            Clr.FormBgClr = old;
        }
    }

    [Fact]
    public void CustomCommandsReachTheTriggerTreeAndTheDisassembly()
    {
        using (ProgramUnderTest p = Start())
        {
            // A short packet of data type 0x0F with data bytes 0x12 and 0x34; before the type is
            // defined as custom, row 1 decodes as something else.
            Capture(p, new CaptureRecords(4).Burst(CaptureRecords.ShortPacket(0x0F, 0x12, 0x34)).ToArray());
            Assert.NotEqual("Custom Short Pkt", Mnem(p, 1));

            OnDialog<CustomDlg>(d =>
            {
                // 0Fh is the data type of the captured packet.
                Get<TextBox>(d, "ShortDataTypesTextBox").Text = "0Fh";
                Click(d, "OKButton");
            });
            Click(p.Main, "defineCustomCommandsToolStripMenuItem");
            TreeNode custom = Get<TreeView>(p.Ctl, "TriggerTreeView").Nodes.Cast<TreeNode>().Single(n => n.Text == "Custom Commands");
            Assert.Equal(new[] { "Custom Short Pkt: DataType = 0Fh" }, custom.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // Decodes the same capture again with the new custom definition.
            Click(p.Asm, "ReanalyzeButton");
            Assert.True(ProgramUnderTest.Pump(() => !p.Asm.IsUpdating()));
            Assert.Equal("Custom Short Pkt", Mnem(p, 1));
        }
    }

    [Fact]
    public void TestDdrMemoryReportsThatTheMemoryPassed()
    {
        using (ProgramUnderTest p = Start())
        {
            Click(p.Main, "testDDRMemoryToolStripMenuItem");
            // 1024 MB is 1 << 30 bytes.
            Assert.Equal("DDR memory test passed (1024 MB).", p.Main.GetStatus());
        }
    }

    [Fact]
    public void DebugDialogRunsAProcessingCaptureAndListsTheFifo()
    {
        using (ProgramUnderTest p = Start())
        {
            // Ctrl+D opens the debug dialog.
            Assert.True(p.Main.ProcessCmdKey(Keys.Control | Keys.D));
            DebugDlg d = p.Main.m_debugDlg;
            Assert.True(d.Visible);
            Get<NumericUpDown>(d, "prefillUpDown").Value = 77;
            Get<NumericUpDown>(d, "trigCntUpDown").Value = 300;
            Click(d, "runButton");                  // mode "Arm and read"

            // 2590 words over 259 non-empty lines is 10 words a line.
            Assert.Equal("2590 FIFO words read.", Get<ToolStripStatusLabel>(d, "statusLabel").Text);
            Assert.Equal(259, Get<TextBox>(d, "fifoTextBox").Lines.Count(l => l != ""));
            // The prefill count lands in register 26 and the trigger count in the upper 16 bits of
            // register 25, so shifting right by 16 reads back 300.
            Assert.Equal(77u, CyUSB.Instrument.Unit.m_reg[26]);
            Assert.Equal(300u, CyUSB.Instrument.Unit.m_reg[25] >> 16);
        }
    }

    [Fact]
    public void AboutShowsTheVersionAndExitSavesSettingsDisconnectsAndSavesTheRecentList()
    {
        string fn = Temp(".cfg");
        using (ProgramUnderTest p = Start())
        {
            p.Main.SaveCfg(fn);
            string version = null;
            OnDialog<AboutBox>(d =>
            {
                version = Get<Label>(d, "VersionLabel").Text;
                Click(d, "OKButton");
            });
            Click(p.Main, "aboutAboutMenu");
            Assert.Equal("Version " + typeof(MainForm).Assembly.GetName().Version, version);

            // Deleted so that its presence after Exit shows Exit wrote it.
            File.Delete(ProgramUnderTest.AppConfig);
            Click(p.Main, "fileExitMenu");
            // Lets the close that Exit started finish.
            Application.DoEvents();
            Assert.False(p.Main.Visible);
            Assert.True(File.Exists(ProgramUnderTest.AppConfig));
            PELNOFENCommSupport other = new PELNOFENCommSupport();
            // The unit is free again after Exit.
            Assert.True(other.AcquireCurDevList(1234));
            other.AcquireCurDevList(new int[1]);
            // The recent list is kept in the current user's registry, with the newest file as
            // File1.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\DPhyDecoderHSCtl\\MRU"))
                Assert.Equal(fn, key.GetValue("File1"));
        }
        File.Delete(fn);
    }

    [Fact]   // the serial in a .cfg is not the unit connected now
    public void LoadingACfgSavedWithAnotherUnitStateKeepsTheMenusOnTheUnitConnectedNow()
    {
        string offlineCfg = Temp(".cfg"), onlineCfg = Temp(".cfg");
        // Saved by a program started for unit 999 rather than 1234.
        using (ProgramUnderTest p = Start(999))
            p.Main.SaveCfg(offlineCfg);
        using (ProgramUnderTest p = Start())
        {
            p.Main.SaveCfg(onlineCfg);
            // Loading the other run's state leaves the connected unit's menus as they are:
            // Disconnect stays enabled and Ctrl+D still opens the debug dialog.
            Assert.Equal(0, p.Main.LoadCfg(offlineCfg, true));
            OpenMenu(p, "connectToolStripMenuItem");
            Assert.True(Get<ToolStripMenuItem>(p.Main, "disconnectFromPGToolStripMenuItem").Enabled);
            Assert.True(p.Main.ProcessCmdKey(Keys.Control | Keys.D));
            Assert.True(p.Main.m_debugDlg.Visible);

            p.Main.Disconnect();
            // After Disconnect, a cfg saved while connected does not reconnect: the DDR test
            // reports that no unit is connected.
            Assert.Equal(0, p.Main.LoadCfg(onlineCfg, true));
            Click(p.Main, "testDDRMemoryToolStripMenuItem");
            Assert.Equal("No DPhyHSDecoder connected.", p.Main.GetStatus());
        }
        File.Delete(offlineCfg);
        File.Delete(onlineCfg);
    }
}
