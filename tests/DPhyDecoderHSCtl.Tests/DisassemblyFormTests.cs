/*
 * Drives the disassembly form through its own controls, handlers and menu items, reached by
 * reflection where they are private. Each test asserts on what the form shows: grid cells, status
 * and cursor readouts, the clipboard, or exported files. The grid, packet-count, video, PDF and
 * .pkt checks run on captures built by CaptureRecords, while the three-packet capture also feeds
 * filtering, trimming, selection and cursor checks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelriTia;
using Disassembly;
using DPhyDecoderHS;
using Xunit;

/// <summary>
/// The disassembly window's jobs, each through the window as MainForm's Load
/// makes it, on a capture built by CaptureRecords and handed over as a loaded .cfg does it: into
/// the control form's capture buffer (with the bit rates of the capture), then StandardChanged. MainForm and the program's statics (G)
/// are shared with the instrument and main window tests, hence their collection.
/// </summary>
[Collection("Instrument")]
public class DisassemblyFormTests
{
    /// <summary>
    /// Private handlers such as GridCellClick and fields such as m_schedTimer are only reachable
    /// with NonPublic included.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Kept as a field so the .pkt export check can compare the exported payload with the bytes
    /// that went in.
    /// </summary>
    static readonly byte[] LongPayload = { 1, 2, 3, 4, 5, 6, 7, 8 };

    /// <summary>Set Display On and a generic long write in one burst, Exit Sleep Mode in a second.</summary>
    static byte[] ThreePackets(int badLongByte = -1)
    {
        // Log rows 1 and 2 come from the first burst and row 3 from the second, which lets the
        // trim test keep one whole burst.
        return new CaptureRecords(2)
            .Burst(CaptureRecords.ShortPacket(0x05, 0x29, 0x00), CaptureRecords.LongPacket(0x29, LongPayload, badLongByte))
            .Burst(CaptureRecords.ShortPacket(0x05, 0x11, 0x00))
            .ToArray();
    }

    /// <summary>
    /// By the time the constructor returns, the grid holds the decoded capture. The standard flags,
    /// capture buffer, bit rates and long-packet lookup must all be in place before
    /// StandardChanged, which is called last.
    /// </summary>
    class Window : IDisposable
    {
        public MainForm m_main = new MainForm();
        public DisassemblyForm f;

        public Window(byte[] capture, bool csi = false)
        {
            // MainForm_Load runs without MainForm being shown, and it leaves m_asmForm and
            // m_dphyDecoderHSCtlForm ready for the lines below.
            m_main.GetType().GetMethod("MainForm_Load", Any).Invoke(m_main, new object[] { m_main, EventArgs.Empty });
            Get<Timer>(m_main, "m_schedTimer").Stop();      // its tick loads default.cfg and connects
            G.m_standard = csi ? 1 : 0;
            G.m_isCSI = csi;
            G.m_isDSI = !csi;
            f = m_main.m_asmForm;
            m_main.m_dphyDecoderHSCtlForm.m_captureData = capture;
            m_main.m_dphyDecoderHSCtlForm.m_captureBitRate = 1e9;          // CaptureRecords' HS rate
            m_main.m_dphyDecoderHSCtlForm.m_captureMeasBitRate = 1e9;
            m_main.m_dphyDecoderHSCtlForm.BuildLongPktLkup();                // as a .cfg load does
            f.Show();
            f.StandardChanged();
        }

        public T Ctl<T>(string name) { return Get<T>(f, name); }

        public object Call(string name, params object[] args)
        {
            // The first method with this name and argument count is called, so among overloads
            // with equal counts the first one found wins.
            return f.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(f, args);
        }

        public string Mnem(int gridRow)
        {
            DataGridView grid = Ctl<DataGridView>("Grid");
            // Grid row 0 is the radix row, so grid rows from 1 line up with log rows.
            return (string)grid[grid.Columns["Mnem"].Index, gridRow].Value;
        }

        /// <summary>
        /// Selections and cursor times work on record indices, not log rows, so tests convert
        /// through here.
        /// </summary>
        public int Rec(int logRow) { return f.m_dphyMgr.LogRowInxToRecInx(logRow); }

        /// <summary>
        /// The do-while pumps at least once before checking IsUpdating, so work posted to the
        /// message queue can begin before the first check.
        /// </summary>
        public void WaitIdle()
        {
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            } while (f.IsUpdating());
        }

        /// <summary>
        /// The disassembly and control forms are disposed explicitly along with MainForm.
        /// </summary>
        public void Dispose()
        {
            f.Dispose();
            m_main.m_dphyDecoderHSCtlForm.Dispose();
            m_main.Dispose();
        }
    }

    /// <summary>
    /// GetField returns null for an unknown name, so a misspelt field ends in a
    /// NullReferenceException rather than a default value.
    /// </summary>
    static T Get<T>(object o, string name) { return (T)o.GetType().GetField(name, Any).GetValue(o); }

    /// <summary>
    /// A Guid in "N" form gives each test its own file name, so parallel or repeated runs never
    /// share a file.
    /// </summary>
    static string Temp(string ext) { return Path.Combine(Path.GetTempPath(), "dftest_" + Guid.NewGuid().ToString("N") + ext); }

    [Fact]
    public void DecodedPacketsFillTheGridAndTheMnemonicViewOpensUp()
    {
        using (Window w = new Window(ThreePackets()))
        {
            Assert.Equal(new[] { "Set Display On", "Generic Long Write", "Exit Sleep Mode" }, new[] { w.Mnem(1), w.Mnem(2), w.Mnem(3) });

            DataGridView grid = w.Ctl<DataGridView>("Grid");
            w.Call("GridCellClick", grid, new DataGridViewCellEventArgs(1, 0));     // the Disp header: next view
            Assert.True(w.f.m_dphyMgr.GetLogRowCount() > 3);                       // the mnemonic fields get rows
            Assert.Equal("Set Display On", w.Mnem(1));
            // In this view, row 2 is no longer the long write but the first mnemonic field row of
            // Set Display On.
            Assert.StartsWith("DCSCmd", w.Mnem(2));
        }
    }

    [Fact]
    public void RadixMenuShowsTheColumnInDecimal()
    {
        using (Window w = new Window(ThreePackets()))
        {
            DataGridView grid = w.Ctl<DataGridView>("Grid");
            int col = grid.Columns["DataType"].Index;
            // Hex is the starting radix: the long write's data type shows as 29, and in decimal it
            // is 0x29 = 41.
            Assert.Equal("29", grid[col, 2].Value);

            // Row -1 is the column header, where the column configuration item must be enabled.
            RightButtonDown(grid, col, -1);
            Assert.True(grid.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Configure Columns...").Enabled);
            // Row 0 is the radix row, whose menu offers the radix choices.
            RightButtonDown(grid, col, 0);
            grid.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Decimal").PerformClick();
            // TrimStart('0') lets the check pass whether or not the decimal text is zero-padded.
            Assert.Equal("41", ((string)grid[col, 2].Value).TrimStart('0'));
        }
    }

    /// <summary>A right button press on a cell of the grid, as the mouse gives it (the menu opens as it goes up).</summary>
    static void RightButtonDown(DataGridView grid, int col, int row)
    {
        // GetCellDisplayRectangle returns an empty rectangle for a cell scrolled out of view, so
        // the column is brought into view first.
        grid.FirstDisplayedScrollingColumnIndex = col;
        Rectangle r = grid.GetCellDisplayRectangle(col, row, false);
        // The press lands at the cell's centre; the menu is read right after, without a button-up
        // event.
        typeof(Control).GetMethod("OnMouseDown", Any).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0) });
    }

    [Fact]
    public void AWheelNotchOnTheGridMovesOnlyTheView()
    {
        CaptureRecords capture = new CaptureRecords(2);
        // Sixty one-packet bursts give more rows than fit, so the view has room to move.
        for (int i = 0; i < 60; i++)
            capture.Burst(CaptureRecords.ShortPacket(0x05, 0x11, 0x00));
        using (Window w = new Window(capture.ToArray()))
        {
            DataGridView grid = w.Ctl<DataGridView>("Grid");
            Rectangle r = grid.GetCellDisplayRectangle(2, 3, false);
            Point p = grid.PointToScreen(new Point(r.X + 2, r.Y + 2));
            // a notch toward the user, as the mouse gives it to the grid
            Message m = Message.Create(grid.Handle, 0x20A, (IntPtr)(-120 << 16), (IntPtr)((p.Y << 16) | p.X));
            typeof(Control).GetMethod("WndProc", Any).Invoke(grid, new object[] { m });

            Assert.Equal(1 + 11, w.Call("FirstRowInView"));                                    // 11 rows on
            // After the notch, grid row 0 still sits at the top, so the notch moved the log view
            // beneath a fixed radix row and did not scroll the grid's own rows.
            Assert.Equal(0, grid.HitTest(r.X + 2, grid.ColumnHeadersHeight + 2).RowIndex);   // the radix row
        }
    }

    [Fact]
    public void BracketViewRowsTakeTheHeightOfTheirMnemonicFields()
    {
        using (Window w = new Window(ThreePackets()))
        {
            DataGridView grid = w.Ctl<DataGridView>("Grid");
            // Row 3 (Exit Sleep Mode) gives the one-line height, measured before the view changes.
            int oneLine = grid.Rows[3].Height;
            w.f.m_dphyMgr.m_allPktDesc.mnemFields.AddRange(new[] { "ExpECC", "CRC" });   // as Mnemonics... leaves them
            w.Call("GridCellClick", grid, new DataGridViewCellEventArgs(1, 0));          // the Disp header: ++ view

            Assert.Equal("++", grid[1, 2].Value);
            // The long write's cell holds its mnemonic plus the two added fields, one per line: 3
            // lines.
            Assert.Equal(3, w.Mnem(2).Split('\n').Length);
            // Three text lines must need more than two single-line heights.
            Assert.True(grid.Rows[2].Height > 2 * oneLine);
        }
    }

    [Fact]
    public void FilteringOutATypeHidesItsPackets()
    {
        using (Window w = new Window(ThreePackets()))
        {
            CheckedListBox list = w.Ctl<CheckedListBox>("FilterListBox");
            // Checking a type and choosing FilterSelectedButton hides that type, so only the long
            // write and Exit Sleep Mode remain, 2 rows.
            list.SetItemChecked(list.Items.IndexOf("Set Display On"), true);
            w.Ctl<RadioButton>("FilterSelectedButton").Checked = true;

            Assert.Equal(2, w.f.m_dphyMgr.GetLogRowCount());
            Assert.Equal(new[] { "Generic Long Write", "Exit Sleep Mode" }, new[] { w.Mnem(1), w.Mnem(2) });
        }
    }

    [Fact]
    public void ClickOnTheCrcErrorCountFindsTheBadPacket()
    {
        // With badLongByte 2, the long write is the packet counted as a CRC error. Its count cell
        // reads 1 rec, and clicking it selects log row 2.
        using (Window w = new Window(ThreePackets(2)))
        {
            DataGridView status = w.Ctl<DataGridView>("statusGrid");
            Assert.Equal("1 rec", status[1, 1].Value);

            w.Call("statusGrid_CellClick", status, new DataGridViewCellEventArgs(0, 1));
            Assert.Equal(w.Rec(2), w.f.GetCurrentRecInx());

            Assert.Equal(0, w.f.SetSearchGridFromString("IF Mnem HAS Exit\n"));    // a line's end is no term
        }
    }

    [Fact]
    public void CursorReadoutsGiveTheTimesOfTheCursorRows()
    {
        using (Window w = new Window(ThreePackets()))
        {
            // Cursor 1 goes on log row 1 and cursor 2 on row 3. The readout must then show t3 and
            // t3 - t1, each formatted by Util.BuildTimeString with 1e-10.
            w.f.CursorPanel_PosChanged(1, 1, false);
            w.f.CursorPanel_PosChanged(2, 3, false);

            DataGridView readout = w.Ctl<DataGridView>("cursorStatusGrid");
            double t1 = w.f.m_dphyMgr.GetTimeFieldValue(w.Rec(1));
            double t3 = w.f.m_dphyMgr.GetTimeFieldValue(w.Rec(3));
            Assert.True(t3 > t1);
            Assert.Equal("Curs2:  " + Util.BuildTimeString(t3, 1e-10), readout[1, 0].Value);
            Assert.Equal("Delta:  " + Util.BuildTimeString(t3 - t1, 1e-10), readout[2, 0].Value);
        }
    }

    [Fact]
    public void CtrlCCopiesEverySelectedRow()
    {
        using (Window w = new Window(ThreePackets()))
        {
            // Selection ends are record indices, so rows 1 and 2 are converted first.
            w.f.m_dphyMgr.SetRowSelectStart(w.Rec(1));
            w.f.m_dphyMgr.SetRowSelectEnd(w.Rec(2));
            w.f.ActiveControl = w.Ctl<DataGridView>("Grid");
            Assert.True(w.f.ProcessKey(Keys.Control | Keys.C));

            // Splitting on '\n' leaves any '\r' at line ends, which Contains tolerates.
            string[] lines = Clipboard.GetText().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lines.Length);          // two heading lines and the two rows
            Assert.Contains("Set Display On", lines[2]);
            Assert.Contains("Generic Long Write", lines[3]);
        }
    }

    [Fact]
    public void TrimToSelectionKeepsOnlyTheSelectedBurst()
    {
        using (Window w = new Window(ThreePackets()))
        {
            w.f.m_dphyMgr.SetRowSelectStart(w.Rec(3));
            w.f.m_dphyMgr.SetRowSelectEnd(w.Rec(3));
            // The flag is static and shared by the whole collection, so finally restores it even
            // if the click throws.
            MsgBox.m_autoResponseEnable = true;         // "are you sure" answered with OK
            try
            {
                w.Ctl<ToolStripMenuItem>("trimDisassemblyToSelectedLinesToolStripMenuItem").PerformClick();
            }
            finally
            {
                MsgBox.m_autoResponseEnable = false;
            }

            // Only record 3 was selected, so the first burst's two packets are gone.
            Assert.Equal(1, w.f.m_dphyMgr.GetLogRowCount());
            Assert.Equal("Exit Sleep Mode", w.Mnem(1));
        }
    }

    [Fact]
    public void VideoTabListsTheFramesAndSavesOneAsAnImage()
    {
        // px is indexed [row, column], so the frame is 3 wide and 2 high, and pixel (2, 0) is
        // px[0, 2], Blue.
        Color[,] px = { { Color.Red, Color.Lime, Color.Blue }, { Color.White, Color.Black, Color.Yellow } };
        // true selects CSI, where the two frames are listed on the video tab.
        using (Window w = new Window(new CaptureRecords(2).Rgb888Frame(px).Rgb888Frame(px).ToArray(), true))
        {
            DataGridView video = w.Ctl<DataGridView>("videoGrid");
            Assert.Equal(2, video.RowCount);
            // Frames are numbered from 1, so grid row 1 shows frame 2.
            Assert.Equal("2", video["Frame", 1].Value);
            Assert.Equal("Yes", video["Complete", 0].Value);

            string fn = Temp(".bmp");
            try
            {
                // Any result of 0 or more counts as success.
                Assert.True(w.f.VideoSaveFrame(null, "", fn, 1) >= 0);
                using (Bitmap bmp = new Bitmap(fn))
                {
                    Assert.Equal(new Size(3, 2), bmp.Size);
                    Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(2, 0).ToArgb());
                }
            }
            finally
            {
                File.Delete(fn);
            }
        }
    }

    [Fact]
    public void ExportAllWritesTheFilteredRowsToCsvPdfAndPkt()
    {
        using (Window w = new Window(ThreePackets()))
        {
            CheckedListBox list = w.Ctl<CheckedListBox>("FilterListBox");
            list.SetItemChecked(list.Items.IndexOf("Set Display On"), true);
            w.Ctl<RadioButton>("FilterSelectedButton").Checked = true;
            string csv = Temp(".csv"), pdf = Temp(".pdf"), pkt = Temp(".pkt");
            try
            {
                // The second argument picks the writer: 2 for .csv, 1 for .pdf and 3 for .pkt,
                // matching each temp file's extension.
                w.f.SaveLinesToFile(csv, 2);
                // Each save must finish before the next one starts or its file is read.
                w.WaitIdle();
                w.f.SaveLinesToFile(pdf, 1);
                w.WaitIdle();
                w.f.SaveLinesToFile(pkt, 3);
                w.WaitIdle();

                string[] rows = File.ReadAllLines(csv);
                // Set Display On is filtered out, so the file holds two heading lines plus two
                // packet lines.
                Assert.Equal(4, rows.Length);           // names, radixes and the two shown rows
                Assert.Contains(",Generic Long Write,", rows[2]);
                Assert.Contains(",Exit Sleep Mode,", rows[3]);

                // a column before the mnemonic hidden, and the mnemonic fields in its cell: one line a row
                DataGridView grid = w.Ctl<DataGridView>("Grid");
                w.f.m_dphyMgr.m_allPktDesc.mnemFields.AddRange(new[] { "ExpECC", "CRC" });
                w.Call("GridCellClick", grid, new DataGridViewCellEventArgs(1, 0));     // the Disp header: ++ view
                // Hiding Time and putting multi-line mnemonic cells in the ++ view must still
                // leave one CSV line per row, again 4.
                grid.Columns["Time"].Visible = false;
                w.f.SaveLinesToFile(csv, 2);
                w.WaitIdle();
                rows = File.ReadAllLines(csv);
                Assert.Equal(4, rows.Length);
                Assert.Contains(",Generic Long Write,", rows[2]);

                Assert.StartsWith("%PDF", File.ReadAllText(pdf));

                DisassemblyForm.PKTFile file = new DisassemblyForm.PKTFile();
                Assert.Equal(0, file.ReadPKTFile(pkt));
                // Only the shown packets are exported: the long write, whose first byte is its
                // 0x29 type, then Exit Sleep Mode's 0x05 short write.
                Assert.Equal(new[] { 0x29, 0x05 }, file.m_pkts.Select(p => (int)p.m_pktBytes[0]));
                // Bytes 4 to 11 follow the 4-byte header, so they must equal LongPayload.
                Assert.Equal(LongPayload, file.m_pkts[0].m_pktBytes.Skip(4).Take(8));
            }
            finally
            {
                File.Delete(csv);
                File.Delete(pdf);
                File.Delete(pkt);
            }
        }
    }

    [Fact]
    public void ShowLpHsSignalingOptionAddsTheLpRecords()
    {
        using (Window w = new Window(ThreePackets()))
        {
            Assert.Equal(3, w.f.m_dphyMgr.GetLogRowCount());
            // Setting Checked runs the box's handler, which adds the LP records to the log.
            w.Ctl<CheckBox>("ShowLPHSSignalingCheckbox").Checked = true;

            Assert.True(w.f.m_dphyMgr.GetLogRowCount() > 3);
            object on = null;
            // Option index 9 must read back true after the box is checked.
            w.f.GetOption(9, ref on);
            Assert.True((bool)on);
        }
    }

    [Fact]
    public void PacketsTabCountsEachTypeAndDcsCommand()
    {
        using (Window w = new Window(ThreePackets()))
        {
            TabControl tabs = w.Ctl<TabControl>("tabCtrl");
            tabs.SelectedTab = w.Ctl<TabPage>("packetsPage");

            DataGridView packets = w.Ctl<DataGridView>("packetsGrid");
            // Names are trimmed before comparing, so any padding in the Name cell does not matter.
            var rows = Enumerable.Range(0, packets.RowCount)
                .Select(r => ((string)packets["Name", r].Value).Trim() + "=" + packets["Count", r].Value).ToList();
            // Set Display On and Exit Sleep Mode are both DCS short writes, so their type counts 2
            // while each command counts 1.
            Assert.Contains("DCS Short Write (0)=2", rows);
            Assert.Contains("Set Display On=1", rows);
            Assert.Contains("Exit Sleep Mode=1", rows);
            Assert.Contains("Generic Long Write=1", rows);
        }
    }

    [Fact]
    public void DoubleClickOnAPpsPacketShowsItsBytes()
    {
        // The payload bytes are 0 to 127, so the dialog title must report 128 bytes.
        byte[] pps = Enumerable.Range(0, 128).Select(i => (byte)i).ToArray();
        byte[] capture = new CaptureRecords(2).Burst(CaptureRecords.LongPacket(0x0A, pps)).ToArray();
        using (Window w = new Window(capture))
        {
            // The PPS packet's row is selected before the double-click.
            Assert.Equal(0, w.f.ScrollRelSelectedFromRecInx(w.Rec(1), false));

            string title = null;
            // The timer ticks while the double-click handler runs. It finds the dialog by its
            // title prefix, keeps the title and closes it, letting the handler return.
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Text.StartsWith("Picture Parameter Set"));
                if (dlg != null)
                {
                    closer.Stop();
                    title = dlg.Text;
                    dlg.Close();
                }
            };
            closer.Start();
            w.Call("Grid_CellDoubleClick", w.Ctl<DataGridView>("Grid"), new DataGridViewCellEventArgs(3, 1));
            // Stopping again covers the case where no dialog appeared, so the timer does not keep
            // ticking into later tests.
            closer.Stop();

            Assert.Equal("Picture Parameter Set (128 bytes)", title);
        }
    }
}
