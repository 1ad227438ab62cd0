/*
 * Exercises window classes on their own: the cursor panel's clamping and dragging, the filter
 * grid's conversion between terms and rows, the mnemonic dialog's per-type field lists, the goto
 * dialog's parsing and range check, and the frame viewer's display and wrap-around. Each test
 * creates the forms or dialogs it needs and drives them by calling their mouse handlers or
 * clicking their buttons, then checks public state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelriTia;
using CustomControls;
using Disassembly;
using Xunit;

public class UiTests
{
    /// <summary>
    /// One left-button click at (x, y) with no wheel delta, fed straight to the panel's mouse
    /// handlers.
    /// </summary>
    static MouseEventArgs At(int x, int y)
    {
        return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
    }

    [Fact]
    public void CursorPanelClampsAndDragsUserCursorsButNotTheTrigger()
    {
        using (var form = new Form())
        {
            // A drag span of y 1..200 carries 101 positions, so a 100 px drag moves a cursor by 50
            // positions.
            var panel = new CursorPanel { Size = new Size(32, 201) };
            form.Controls.Add(panel);
            form.Show();
            var events = new List<Tuple<int, int, bool>>();
            // Records each event as (cursor, position, double-click flag).
            panel.PosChangedEvent += (c, p, dbl) => events.Add(Tuple.Create(c, p, dbl));
            panel.SetCursorMinPos(1);
            panel.SetCursorMaxPos(101);

            // 500 exceeds the maximum of 101, so the event reports cursor 1 at 101 and no double
            // click.
            panel.SetCursorPos(1, 500);                 // clamped to the range
            Assert.Equal(Tuple.Create(1, 101, false), events.Last());
            // Puts cursor 1 back at the minimum, so its marker sits at the top of its column where
            // the drag below grabs it.
            panel.SetCursorPos(1, 1);

            // columns of 10 px: trigger at x 1..10, cursor 1 at x 11..20, each marker 10 px high
            Thread.Sleep(20);
            // x 15 lies in cursor 1's column and y 5 in its marker; the 100 px drag takes it from
            // 1 to 51.
            panel.CursorPanel_MouseDown(null, At(15, 5));
            panel.CursorPanel_MouseMove(null, At(15, 105));
            panel.CursorPanel_MouseUp(null, At(15, 105));
            Assert.Equal(Tuple.Create(1, 51, false), events.Last());   // y 101 of 1..200 -> pos 51
            Assert.Equal(51, panel.GetCursorPos(1));

            // Counting events here lets the next check show that dragging the trigger raised none.
            int count = events.Count;
            Thread.Sleep(20);
            // x 5 is the trigger's column: the same drag must leave it at the minimum.
            panel.CursorPanel_MouseDown(null, At(5, 5));
            panel.CursorPanel_MouseMove(null, At(5, 105));
            panel.CursorPanel_MouseUp(null, At(5, 105));
            Assert.Equal(count, events.Count);
            Assert.Equal(1, panel.GetCursorPos(0));
        }
    }

    /// <summary>
    /// Builds a four-column combo grid: column 0 shows the connective, column 2 lists the
    /// comparisons, and column 3 holds the value.
    /// </summary>
    static FilterGrid NewFilterGrid(Form form)
    {
        var grid = new FilterGrid { AllowUserToAddRows = false };   // as the designer makes it
        for (int i = 0; i < 4; i++)
            grid.Columns.Add(new DataGridViewComboBoxColumn());
        ((DataGridViewComboBoxColumn)grid.Columns[2]).Items.AddRange("==", "!=", "<", "<=", ">", ">=", "HAS", "!HAS");
        form.Controls.Add(grid);
        grid.Init("Arial");                              // the disassembly window is still hidden then
        // Fields are matched regardless of case: the term "datatype" reads back as "DataType".
        grid.SetFields(new List<string> { "Mnem", "DataType", "VC" });
        form.Show();
        return grid;
    }

    [Fact]
    public void FilterGridBuildsRowsFromTermsAndTermsFromRows()
    {
        using (var form = new Form())
        {
            FilterGrid grid = NewFilterGrid(form);
            // A term with startTerm true opens a new group; one with false joins the previous
            // term.
            var terms = new List<FilterTerm>
            {
                new FilterTerm { startTerm = true, field = "datatype", comp = "==", value = "39h" },
                new FilterTerm { startTerm = false, field = "VC", comp = "!=", value = "1" },
                new FilterTerm { startTerm = true, field = "Mnem", comp = "HAS", value = "Frame" },
            };
            Assert.Equal(0, grid.SetFilterTermList(terms));
            // The first group shows IF, later groups OR, and joined terms an indented AND.
            Assert.Equal(new[] { "IF", "  AND", "OR" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));

            // The current row tells InsertTermFromCurrentRow where the new term goes.
            grid.CurrentCell = grid[3, 0];
            grid.InsertTermFromCurrentRow(false);        // an AND term right after row 0
            List<FilterTerm> back = grid.GetFilterTermList();
            // The inserted term comes back blank, with an empty field and value and startTerm
            // false.
            Assert.Equal(new[] { "DataType", "", "VC", "Mnem" }, back.Select(t => t.field));
            Assert.Equal(new[] { true, false, false, true }, back.Select(t => t.startTerm));
            Assert.Equal(new[] { "39h", "", "1", "Frame" }, back.Select(t => t.value));

            // An unknown field makes SetFilterTermList return -108, and the error message names
            // it.
            Assert.Equal(-108, grid.SetFilterTermList(new List<FilterTerm> { new FilterTerm { startTerm = true, field = "Nope", comp = "==", value = "" } }));
            Assert.Contains("Nope", ERR.m_errorMsg);
        }
    }

    [Fact]
    public void MnemCfgDlgOffersEachPacketTypeAndStoresItsCheckedFields()
    {
        var mgr = new DPhyMgr();
        mgr.BuildPktDesc();
        // Lane is chosen for all packet types, so every type's list shows it locked.
        mgr.m_allPktDesc.mnemFields.Add("Lane");
        using (var dlg = new MnemCfgDlg(mgr))
        {
            dlg.Show();
            var combo = (ComboBox)dlg.Controls["pktTypeCombo"];
            // Item 0 is the all-types entry, followed by the packet names; "NA?" is left out.
            var names = combo.Items.Cast<string>().ToList();
            Assert.Equal("All RecTypes", names[0]);
            Assert.Contains("Stop", names);
            Assert.Contains("Custom Long Pkt", names);
            Assert.DoesNotContain("NA?", names);

            // Choosing Stop loads Stop's fields into the list box.
            combo.SelectedItem = "Stop";
            var list = (DisableListBox)dlg.Controls["columnListBox"];
            int lane = list.Items.IndexOf("Lane"), lpSeq = list.Items.IndexOf("LPSeq");
            Assert.False(list.GetItemEnable(lane));     // chosen for all types: shown checked, locked
            Assert.True(list.GetItemChecked(lane));
            Assert.False(list.GetItemChecked(lpSeq));
            // After OK, LPSeq is stored for Stop alone, while the all-types list keeps only Lane.
            list.SetItemChecked(lpSeq, true);
            ((Button)dlg.Controls["OKButton"]).PerformClick();
        }
        Assert.Equal(new[] { "LPSeq" }, mgr.FindPktDesc("Stop").mnemFields);
        Assert.Equal(new[] { "Lane" }, mgr.m_allPktDesc.mnemFields);

        int group = mgr.FindPktDesc("Stop").cmdGroup;      // Cancel hands back copies: each keeps its group
        Assert.NotEqual(0, group);
        using (var dlg = new MnemCfgDlg(mgr))
        {
            dlg.Show();
            ((Button)dlg.Controls["CnclButton"]).PerformClick();
        }
        // Stop is still found in its command group after Cancel.
        Assert.Contains("Stop", mgr.GetPktList(-1, group).Select(d => d.name));
    }

    [Fact]
    public void GotoDialogTakesHexAndRefusesValuesOutOfRange()
    {
        // closes the "Parse Error" box the refused value brings up
        using (var closer = new System.Windows.Forms.Timer { Interval = 100 })
        using (var dlg = new GetIntValueDlg("Goto Dlg", "Enter Sample#:", 1, 100))
        {
            // Every 100 ms, closes any open window titled "Parse Error", so the refused value does
            // not leave the box open.
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Text == "Parse Error").ToList().ForEach(f => f.Close());
            closer.Start();
            dlg.Show();
            var text = (TextBox)dlg.Controls["ValueTextBox"];
            var ok = (Button)dlg.Controls["OKButton"];
            // 200 is above the maximum of 100, so m_accept stays false.
            text.Text = "200";
            ok.PerformClick();
            Assert.False(dlg.m_accept);
            // The h suffix marks hex: 40h is 64, inside 1..100.
            text.Text = "40h";
            ok.PerformClick();
            Assert.True(dlg.m_accept);
            Assert.Equal(64, dlg.m_value);
        }
    }

    /// <summary>
    /// Builds a w×h frame of a single colour, three bytes per pixel in blue, green, red order; a
    /// 3x2 frame takes 18 bytes.
    /// </summary>
    static VideoInfoPerType Rgb888Frame(int w, int h, Color c)
    {
        var vipt = new VideoInfoPerType { dataType = 0x3E, pixPerLine = w, activeLineCnt = h, videoFormat = 4 };
        vipt.data = new byte[w * h * 3];
        for (int i = 0; i < w * h; i++)
        {
            vipt.data[3 * i] = c.B; vipt.data[3 * i + 1] = c.G; vipt.data[3 * i + 2] = c.R;
        }
        return vipt;
    }

    [Fact]
    public void VideoFrameViewerShowsTheFrameAndNextWrapsAround()
    {
        var vi = new VideoInfo(0) { frameStartHdrRecInx = 5, frameEndHdrRecInx = 9 };
        // The two entries become frames 1 and 2, of sizes 3x2 and 4x2.
        vi.vipt.Add(Rgb888Frame(3, 2, Color.FromArgb(200, 10, 20)));
        vi.vipt.Add(Rgb888Frame(4, 2, Color.FromArgb(0, 0, 255)));
        var disp = new FrameDisplay();
        disp.SetVideoInfo(new List<VideoInfo> { vi });
        try
        {
            // ShowFrame returns 0 and opens a visible ImageViewDlg titled with the frame number,
            // the count and the size.
            Assert.Equal(0, disp.ShowFrame(0));
            ImageViewDlg dlg = Application.OpenForms.OfType<ImageViewDlg>().Single(f => f.Visible);
            Assert.Contains("Frame 1 / 2 (3x2)", dlg.Text);
            var bmp = (Bitmap)((PictureBox)dlg.Controls.Find("ImageBox", true)[0]).Image;
            // (2, 1) is the last pixel of the 3x2 frame; reading back (200, 10, 20) shows the
            // blue, green, red bytes were turned into the right colour.
            Assert.Equal(Color.FromArgb(200, 10, 20).ToArgb(), bmp.GetPixel(2, 1).ToArgb());

            var next = (Button)dlg.Controls.Find("NextButton", true)[0];
            next.PerformClick();
            Assert.Contains("Frame 2 / 2 (4x2)", dlg.Text);
            // Next from the last frame wraps back to frame 1.
            next.PerformClick();
            Assert.Contains("Frame 1 / 2", dlg.Text);
        }
        finally
        {
            // Runs in finally so the viewer is hidden even when an assertion fails.
            disp.HideWindow();
        }
    }
}
