using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelriTia;
using CustomControls;
using DPhyDecoderHS;
using static DPhyDecoderHS.RPCDefs;

namespace Disassembly
{
public partial class DisassemblyForm : Form
    {
    //
    // Vertical scroll bar control handling.
    //
    #region Vertical Scroll Bar Control Handling
    //
    // Set scroll bar bounds based on record count.
    //
    private void SetScrollBounds()
        {
        int logRowCount = m_dphyMgr.GetLogRowCount();
        vScrollBar.Minimum = 0;
        //
        // If the log row count is greater than the max row count for the grid,
        // it doesn't make sense to have the scroll bar move the last row in the grid to
        // the first row of the grid since there are ancestor rows that are not visible.
        // Therefore it maxes more sense for the scrollbar to get to a max of 1 row
        // less than the log count -- 2 rows from the end of the grid is displayed at the
        // end of the grid, with just the row from the grid visible 2 rows from the bottom.
        //
        // Number of rows in the control is 0 based.
        //
        vScrollBar.Maximum = logRowCount - 2;
        // Log row 0 is the hidden header, so the cursor range starts at 1; the upper bound is the
        // full log row count because log rows are 1-based.
        cursorPanel.SetCursorMinPos(1);  // Ignore the hidden header row
        cursorPanel.SetCursorMaxPos(logRowCount);
        cursorPanel.SetViewPos(FirstRowInView(), LastRowInView());
        }
    //
    // Move the grid based on vertical scroll bar changes.
    //
    private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
        // The scroll value is offset by one from the log row because log row 0 is the hidden
        // header; the cursor panel must be told the new view range before the grid is redrawn.
        m_dphyMgr.SetFirstLogInxInView(ScrollValueTologRow(vScrollBar.Value));
        cursorPanel.SetViewPos(FirstRowInView(), LastRowInView());
        SafeGridRefresh();
        }
    //
    // Handle scroll events so that we can update the scroll bar position and
    // actual top row of the grid view in a manner that conforms to the expected
    // behavior of the typewheel. This code implements "Page Up" and "Page Down"
    // operations as a single scroller step will treat the rows dynamically taking
    // into account the one row where the entire row isn't visible.
    //
    private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
        int val = 0;
        // Only page steps are replaced; small steps and thumb drags keep the scroll bar's own
        // NewValue. Setting e.NewValue makes the scroll bar raise ValueChanged with the computed
        // page position.
        if (e.Type == ScrollEventType.LargeDecrement)
            {
            ComputeNewVScrollValue(Keys.Prior, false,false,ref val);
            e.NewValue = val;
            }
        else if (e.Type == ScrollEventType.LargeIncrement)
            {
            ComputeNewVScrollValue(Keys.Next, false, false,ref val);
            e.NewValue = val;
            }
        return;
        }
    //
    // Update the vertical scroll bar to the specified log row.
    //
    private void VScrollGrid(int logRow)
        {
        int val = logRowToScrollValue(logRow);
        // Clipping keeps the assignment from throwing ArgumentOutOfRangeException when the target
        // row lies outside the scroll range, such as row 0 or a row past the end.
        vScrollBar.Value = Util.ClipVal<int>(vScrollBar.Minimum, vScrollBar.Maximum, val);
        }
    //
    // Update the vertical scroll bar to bring the specified logRow into view (if necessary).
    //
    private void VScrolllogRowIntoView(int logRow)
        {
        // Scroll down if necessary
        if (logRow < FirstRowInView())
            {
            // The target row becomes the first row in view.
            VScrollGrid(logRow);
            return;
            }
        // Scroll up if necessary
        if (logRow > LastRowInView())
            {
            // The target row also becomes the first row here, not the last, so a row below the
            // view ends up at the top.
            VScrollGrid(logRow);
            return;
            }
        }
    //
    //
    // Horizontal main grid scrolling.
    //
    private void HScrollGrid(int col)
        {
        // Column 0 is never made the first scrolling column, and the index is kept within the
        // existing columns.
        Grid.FirstDisplayedScrollingColumnIndex = Util.ClipVal(1, Grid.Columns.Count - 1, col);
        Grid.Invalidate();
        }

    //
    // Utility routines for TVS grid scrolling support.
    //
    //
    // Convert from value of scroll bar to log row.
    //
    private int ScrollValueTologRow(int scrollVal)
        {
        // Since the row data scrolling will be relative to a row 0 (which isn't visible),
        // the row component of the relative address needs to start from 1 (the first
        // visible row), and therefore the scrollbar value needs to be incremented to
        // get to the relative row.
        return scrollVal + 1;
        }
    /// <summary>
    /// Inverse of ScrollValueTologRow: log row 1 maps to scroll value 0.
    /// </summary>
    private int logRowToScrollValue(int logRow)
        {
        return logRow - 1;
        }
    //
    // Calculate a new value of the scroll bar based on user action.
    // Return true if the scroll bar value needs to change.
    //
    private bool ComputeNewVScrollValue(Keys k, bool ctl, bool alt, ref int scrollVal)
        {
        if (k == Keys.Down)
            {
            scrollVal = vScrollBar.Value + 1;
            }
        else if (k == Keys.Up)
            {
            scrollVal = vScrollBar.Value - 1;
            }
        else if (k == Keys.Next)
            {
            // If the next page does not start at least on the second entry to the
            // last visible in the older page, then set the next page row to
            // the entry 1 less than the last entry in the older page.  This allows
            // you to see what the next is, and avoids the large black "display missing"
            // mode for the next page if the cursor wasn't moved with page up/page down.

            // Save the time of the last row in the view.
            //
            int lastLogRow = LastRowInView();

            // Page Down makes the last visible row the new first row, so one row of context
            // carries over. The scroll value is one less than that log row.
            scrollVal = lastLogRow - 1;
            }
        else if (k == Keys.Prior)
            {
            // Get number of rows in the grid.
            int displayHeight = VisibleGridHeight();
            // Find the last row index in the current view to page up second. Minimum index is 1.
            int lastLogRow = FirstRowInView() - 1;
            // At the top of the log there is no previous page, so paging up anchors on row 1.
            if (lastLogRow < 1 ) { lastLogRow = 1; }
            // Get first row of the previous page.
            int prevFirstLogRow = m_dphyMgr.GetFirstRowInView(lastLogRow, displayHeight, Grid.Font);
            // The previous page is found by fitting rows of the current font into the visible
            // pixel height, ending at lastLogRow, because row heights vary.
            scrollVal = prevFirstLogRow - 1;
            }
        else if (k == Keys.Home)
            {
            scrollVal = vScrollBar.Minimum;
            }
        else if (k == Keys.End)
            {
            scrollVal = vScrollBar.Maximum;
            }
        else
            {
            // Keys that are not navigation keys leave scrollVal unchanged and report no change.
            return false;
            }

        // Make sure it's in bounds.
        if (scrollVal > vScrollBar.Maximum)
            {
            // Clamping here keeps the caller's assignment within range; Page Down near the end of
            // the log would otherwise overshoot.
            scrollVal = vScrollBar.Maximum;
            }
        else if (scrollVal < vScrollBar.Minimum)
            {
            scrollVal = vScrollBar.Minimum;
            }

        // Caller now needs to set the new value in the scroll bar after decoding key strokes.
        return true;
        }
    //
    // Returns the row for the first row of the grid. Grid values are 0-based.
    // If the entire grid isn't visible (no leading partial-display row), then
    // this row will be a leading ancestor row.
    //
    private int FirstRowInView()
        {
        //
        // It's OK if the first row is a leading ancestor, so just
        // return the first row in the view in the global table.
        //
        return m_dphyMgr.GetFirstLogInxInView();
        }
    //
    // Return the last row number in the grid.
    // If the last row is a trailing ancestor row, it won't actually be visible.
    //
    private int LastRowInView()
        {
        //
        // Find the row number for the last row.
        //
        int lastGridRow = LastGridRowInView();
        //
        // The last row in view can't be beyond the last row of the log.
        //
        if (lastGridRow > m_dphyMgr.GetLogRowCount())
            {
            // Past the end of the log the grid keeps showing empty rows, so the result is capped
            // at the log row count.
            lastGridRow = m_dphyMgr.GetLogRowCount();
            }
        return lastGridRow;
        }
    //
    // Return the last fully visible row in the grid.
    // If the last row is a trailing ancestor row, it won't actually be visible.
    //
    private int LastGridRowInView()
        {
        // Find the most recently viewable row (should be no more than one less than the
        // last displayed row).
        int row = FirstRowInView();
        // Rows are tested one at a time from the first row in view until one has no visible
        // height. The result is the last row that still has a display rectangle.
        while (IsRowInView(row))
            {
            row++;
            }
        return row-1;
        }
    //
    // Determintes if the specified row in the global table is visible
    // by last examining the height of the row in the main grid where the
    // bigger the height, the more obvious the answer is. The extreme case
    // is a height of zero (so if GetCrellDisplayRectangle() method returns
    // a rectangle with a height of 0, the cell isn't visible and this for
    // loop will terminate.
    //
    private bool IsRowInView(int row)
        {
        //
        // A row before the first row in the view isn't visible.
        //
        int fd = m_dphyMgr.GetFirstLogInxInView();
        if (row < fd)
            {
            // Rows above the first row in view have no grid row, so they are never visible.
            return false;
            }
        //
        //
        // Check boundary -- only the rows in view up to ScrollValueTologRow()==Grid.RowCount-2
        // inclusive can be visible, so this row is given it is WITHIN range.
        //
        if (row - fd >= Grid.RowCount - 1)
            {
            return false;
            }
        // Grid row 1 holds the first log row in view, so a log row's grid row is 1 plus its offset
        // from that row. With cutOverflow true, a row outside the client area returns a
        // zero-height rectangle.
        Rectangle r = Grid.GetCellDisplayRectangle(0,1 + (row-fd), true);
        return r.Height > 0;
        }
    //
    // Find the number of rows that are visible in the main grid
    // starting from the first visible row in the main grid.
    //
    private int VisibleGridHeight()
        {
        //
        // Until there's a way to obtain this information from the
        // grid directly, do the work to count the visible grid rows
        // from the rectangle height of the cells in the 0th (hidden)
        // grid.
        //
        int h = 0;
        // Start at grid row 1; grid row 0 is the hidden header.
        int row = 1;  // Counts in first-visible cell
        while (row < Grid.RowCount)
            {
            Rectangle r = Grid.GetCellDisplayRectangle(0, row,true);
            // A zero height marks the first row past the visible area, and that ends the loop.
            // The loop condition also stops at the grid's row count, because an out-of-range row index throws.
            if (r.Height == 0)
                {
                break;
                }
            // The result is a pixel height, not a row count. GetFirstRowInView uses it to fit rows
            // of varying height.
            h += r.Height;
            row++;
            }
        return h;
        }
    #endregion

    //
    // Cursor controls
    //
    private void SetCursorEnable(int cursorInx, bool enable)
        {
        cursorPanel.SetCursorEn(cursorInx, enable);
        SafeGridRefresh();
        }
    private void cursor1Check_CheckedChanged(object sender, EventArgs e)
        {
        SetCursorEnable(1, cursor1Check.Checked);
        }
    private void cursor2Check_CheckedChanged(object sender, EventArgs e)
        {
        SetCursorEnable(2, cursor2Check.Checked);
        }
    private void trigCheck_CheckedChanged(object sender, EventArgs e)
        {
        SetCursorEnable(0, trigCheck.Checked);
        }
    //
    // Regenerate the cursor information and refresh the screen when a cursor position changes.
    // 
    public void CursorPanel_PosChanged(int cursorInx, int newPos, bool viaDoubleClick)
        {
        bool isBoost = false;
        bool ignoreGridUpdate = false;
        bool needTimeUpdate = false;
        int oldPos = 0;

        if (cursorInx == 0)
            {
            // Holding Shift while moving a cursor also scrolls the grid to the cursor, the same as
            // a double-click.
            isBoost = (ModifierKeys & Keys.Shift) == Keys.Shift;
            oldPos = m_dphyMgr.m_triggerLogInx;
            m_dphyMgr.m_triggerLogInx = newPos;
            // The displayed times are relative to the trigger only in trigger mode, so only then
            // does moving the trigger require the time column to be redrawn.
            needTimeUpdate = m_dphyMgr.m_timeDispMode == TimeRef.Triggermark;
            }
        else if (cursorInx == 1)
            {
            isBoost = (ModifierKeys & Keys.Shift) == Keys.Shift;
            oldPos = m_dphyMgr.m_cursor1LogInx;
            m_dphyMgr.m_cursor1LogInx = newPos;
            // Update record index when cursor is dragged or ruler is double clicked
            if (m_updatePktInx || !m_settingCursors)
                {
                m_dphyMgr.m_cursor1RecInx = m_dphyMgr.LogRowInxToRecInx(newPos);
                needTimeUpdate = m_dphyMgr.m_timeDispMode == TimeRef.Cursor1mark;
                }
            }
        else if (cursorInx == 2)
            {
            isBoost = (ModifierKeys & Keys.Shift) == Keys.Shift;
            oldPos = m_dphyMgr.m_cursor2LogInx;
            m_dphyMgr.m_cursor2LogInx = newPos;
            if (m_updatePktInx || !m_settingCursors)
                {
                m_dphyMgr.m_cursor2RecInx = m_dphyMgr.LogRowInxToRecInx(newPos);
                needTimeUpdate = m_dphyMgr.m_timeDispMode == TimeRef.Cursor2mark;
                }
            }

        //
        // Utilize trailing 2nd grid boost mechanism to effectively move the row
        // nearest the clicked point to be the last one in view when clicking on
        // the ruler to move the cursor around (which should help the visibility
        // in terms of moving it fast to the bottom). This should only happen
        // when double-clicked, not via any normal cursor dragging.
        //
        if (!m_settingCursors && viaDoubleClick | isBoost)
            {
            VScrollGrid(newPos);
            Refresh();
            ignoreGridUpdate = true;
            }
        else
            {
            //
            // Redraw the grid if the old cursor position or the new cursor position is on the
            // visible part of the grid.
            //
            int firstRow = FirstRowInView();
            int lastRow = LastRowInView();
            // A cursor drawn in the grid needs a full repaint only when its old or new row is on
            // screen.
            if (Util.InRange(firstRow, lastRow, oldPos) ||
                Util.InRange(firstRow, lastRow, newPos))
                {
                Refresh();
                ignoreGridUpdate = true;
                }

            }

        //
        // If a grid rendering didn't already occur, it needs to occur so
        // query the time or Index reference for the cursor currently causing
        // the time displayed time units
        //
        if (!ignoreGridUpdate && needTimeUpdate)
            {
            // In a cursor-relative time mode every displayed time changes, so a full refresh is
            // needed even when the cursor rows are off screen.
            Refresh();
            }
        else
            {
            Update();
            }

        //
        // Perform second cursor update on transaction cursor panel (which
        // will become swap to new time mode and show data.
        //
        UpdateCursorStatusGrid();
        }

    //
    // Configuration controls.
    //
    //
    // Config mnemonic button.
    //
    private void configMnemButton_Click(object sender, EventArgs e)
        {
        MnemCfgDlg mnemCfgDlg = new MnemCfgDlg(m_dphyMgr);
        mnemCfgDlg.ShowDialog(this);
        UpdateAllColumnProperties(true);
        UpdateDisplay(false, true);
        SafeGridRefresh();
        }

    private void SetFontSize(int fontSize)
        {
        // The value is read from the control, not from the fontSize argument. The two match only
        // because the one caller passes that same control value.
        m_options.m_fontSize = (int) FontSizeUpDown.Value;
        Grid.ColumnHeadersDefaultCellStyle.Font = new Font(m_hdrFontName, (float)m_options.m_fontSize,
            FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);
        UpdateAllColumnProperties(true);
        // Row heights depend on the font, so cached heights become stale after a font change.
        m_dphyMgr.m_rowHeightCache.Reset();
        UpdateGridColorsAndFonts();
        SafeGridRefresh();
        }
    private void FontSizeUpDown_ValueChanged(object sender, EventArgs e)
        {
        SetFontSize((int)FontSizeUpDown.Value);
        }
    //
    // Update the filter listbox from the passed filter packet type list.
    //
    private void UpdateFilterListBox(bool toControl)
        {
        List<string> filterList = m_dphyMgr.GetFilterPktList();
        // Bit prtlInx of a descriptor's viewMask selects which list a packet type appears in.
        // Index 0 is used with LP/HS signaling shown and index 1 without it.
        int prtlInx = m_options.m_showLPHSSignaling ? 0 : 1;

        int[] pktTypes = null;
        string[] titles = null;
        if (G.m_isDSI)
            {
            // The order of the two arrays matters: pktTypes[i] is the group listed under
            // titles[i], so the two must stay the same length and in the same order.
            pktTypes = new int[] { 3, 4, 5, 6, 2, 1, 18, 0, 17 };
                
            titles = new string[] { "Generic Pkt Types", "DCS Pkt Types", "DCS Read Pkt Types",
                "Pixel Stream Pkt Types","Read Response Pkt Types","Custom Pkt Types",
                "Misc Pkt Types","LP Escape Pkt Types","Low-Level Record Types"};
            }
        else if (G.m_isCSI)
            {
            pktTypes = new int[] { 7, 9, 8, 10, 11, 1, 18, 0, 17 };
            titles = new string[] { "Generic Pkt Types", "RGB Pkt Types", "YUV Pkt Types", "Raw Pkt Types",
                "User Pkt Types","Custom Pkt Types","Misc Pkt Types","LP Escape Pkt Types",
                "Low-level Record Types"};
            }
        else
            {
            // With neither DSI nor CSI there are no packet groups, so both the list box and the
            // filter state stay as they are.
            return;
            }

        if (toControl)
            {
            FilterListBox.Items.Clear();
            for (int i = 0; i < pktTypes.Length; i++)
                {
                List<PktDesc> pl = m_dphyMgr.GetPktList(prtlInx, pktTypes[i]);
                // The low-level record group is shown only when LP/HS signaling is shown.
                if (m_options.m_showLPHSSignaling || pktTypes[i] != DPhyDecoderHS.CmdDefs.GROUP_SIGNALING)
                    {
                    pl.Sort();
                    // Title lines begin with "-". When the list is read back, that prefix is how
                    // titles are told apart from packet names.
                    FilterListBox.Items.Add("---------------------------- " + titles[i] + "---------------------------- ");
                    for (int j = 0; j < pl.Count; j++)
                        {
                        if ((pl[j].viewMask & (1 << prtlInx)) != 0)
                            {
                            //
                            // Exclude the status fields
                            //
                            if (!m_dphyMgr.m_pktComponentNames.Contains<string>(pl[j].name))
                                {
                                FilterListBox.Items.Add(pl[j].name);
                                }
                            }
                        }
                    }
                }

            for (int i = 0; i < FilterListBox.Items.Count; i++)
                {
                string item = (string)FilterListBox.Items[i];
                if (filterList.Contains(item))
                    {
                    FilterListBox.SetItemChecked(i, true);
                    }
                }
            // m_lock stops the radio button CheckedChanged handlers from starting a display
            // rebuild while the controls are loaded from the stored mode.
            m_lock = true;
            // Filter modes: 0 disables filtering, 1 shows the selected types, 2 filters out the
            // selected types.
            FilterSelectedButton.Checked = (m_dphyMgr.GetFilterMode() == 2);
            ShowSelectedButton.Checked = (m_dphyMgr.GetFilterMode() == 1);
            DisableButton.Checked = (m_dphyMgr.GetFilterMode() == 0);
            m_lock = false;
            }
        else
            {
            //
            // See if all entries were selected (this will really help performance).
            //
            bool allSelected = true;
            for (int i = 0; i < FilterListBox.Items.Count; i++)
                {
                string item = (string)FilterListBox.Items[i];
                //
                // Ignore the "Title" lines.
                //
                if (item.StartsWith("-")) { FilterListBox.SetItemChecked(i, false); continue; }
                //
                // Check the rest of the fields.
                //
                bool itemChecked = FilterListBox.GetItemChecked(i);
                // allSelected lets the manager skip per-type matching when every type is checked.
                allSelected = allSelected && itemChecked;
                // The stored list is edited in place, so names it holds that are no longer in the
                // list box are kept.
                if (filterList.Contains(item))
                    {
                    if (!itemChecked)
                        {
                        filterList.Remove(item);
                        }
                    }
                else if (itemChecked)
                    {
                       filterList.Add(item);
                     }
                }
            m_dphyMgr.SetFilterPktList(filterList, allSelected);
            if (DisableButton.Checked)
                {
                m_dphyMgr.SetFilterMode(0);
                }
            else if (FilterSelectedButton.Checked)
                {
                m_dphyMgr.SetFilterMode(2);
                }
            else
                {
                m_dphyMgr.SetFilterMode(1);
                }
            }
        }
    //
    // Callbacks
    //
    //
    // Progress callback.
    //
    public int LogMapStatus(object o)
        {
        // The progress object is unboxed directly and must be a boxed int, or the cast throws.
        int pct = (int)o;
        Status(string.Format("Building records... ({0}%)", pct), true);
        RunStatusLabel.Text = "Proc " + pct.ToString() + "%";
        return 0;
        }
    //
    // Search status callback.
    //
    public int SearchStatus(object o)
        {
        int pct = (int)o;
        Status(string.Format("Evaluating search criteria... ({0}%)", pct), true);
        RunStatusLabel.Text = "Eval " + pct.ToString() + "%";
        return 0;
        }
    //
    // Assign field types to filter term list FROM the current
    // packet descriptor field types.
    //
    public void SetFilterTermListFieldTypes(List<FilterTerm> list)
        {
        foreach (FilterTerm term in list)
            {
            ColDesc cd = m_dphyMgr.FindColDesc(term.field);
            if (cd != null)
                {
                // Symbolic radices are compared as text even when the column holds numbers,
                // because the user types the symbol names.
                if (!cd.isNumeric ||
                    cd.radix == Radix.SymDef ||
                    cd.radix == Radix.SymFile)
                    {
                    term.fieldType = typeof(string);
                    }
                else
                    {
                    term.fieldType = typeof(Int64);
                    }
                }
            }
        }
    //
    // Methods operating on whole display.
    //
    //
    // Enable or disable display filering based on filter controls.
    // If toControl is true, sets the filter controls from the filtering
    // packet descriptor data.
    // Also repopulate the entire view if recomputeLogMap is true.
    //
    public void UpdateDisplay(bool toControl,bool recomputeLogMap)
        {
        UpdateDisplay(toControl, recomputeLogMap, false);
        }
    public void UpdateDisplay(bool toControl, bool recomputeLogMap,bool haveLock)
        {
        List<int> invalidFilterLines = new List<int>();
        List<int> invalidSearchLines = new List<int>();

        // Nothing to do if called in an improper state
        if (!haveLock && !IsIdle()) { return; }

        // The abort flag is cleared before each run, so an abort from an earlier run does not show
        // up as "Update aborted." here.
        m_dphyMgr.m_abort = false;
        Status("Updating disassembly...");

        try
            {
            //
            // Suspend all drawing and updating until the end of the
            // operation to avoid race conditions.
            //
            if (recomputeLogMap) { Grid.SuspendDrawing(); }

            if (toControl)
                {
                filterGrid.SetFilterTermList(m_dphyMgr.GetFilterTermList());
                searchGrid.SetFilterTermList(m_dphyMgr.GetSearchTermList());
                }
            else
                {
                List <FilterTerm> ftl = filterGrid.GetFilterTermList();
                SetFilterTermListFieldTypes(ftl);
                m_dphyMgr.SetFilterTermList(ftl);
                ftl = searchGrid.GetFilterTermList();
                SetFilterTermListFieldTypes(ftl);
                m_dphyMgr.SetSearchTermList(ftl);
                }
            UpdateFilterListBox(toControl);
            //
            // Interpret radio switches to get visibility mode.
            //
            if (toControl)
                {
                HighlightCheckBox.Checked = m_dphyMgr.GetHighlightSelected();
                }
            else
                {
                m_dphyMgr.SetHighlightSelected(HighlightCheckBox.Checked);
                }
            
            //
            // Reset row height cache and field value caches (necessary since
            // cells may be changing mnemonics/other data types (which will
            // impact hte row height).
            //
            m_dphyMgr.m_rowHeightCache.Reset();
            m_dphyMgr.m_pktInfoCache.Reset();
            m_dphyMgr.m_pktSupportCache.Reset();
            //
            // Recompute row map (or display if toControl has filtering, since
            // we only want to update the signaling if we click on the button.
            //
            recomputeLogMap = FilterApplyButton.Enabled || recomputeLogMap;
            if (recomputeLogMap)
                {
                if (!haveLock) {SetControlState(true); }
                //
                // Save and restore selection if requested. This only works when the filtering changes,
                // otherwise we just move away, since the result could become none of the terms
                // are aremoved, and do the filtering again when reapplying.
                //
                invalidFilterLines = m_dphyMgr.InitFilterTermEval();

                //
                // Save previous position and find the record number at that position.
                //
                int oldLogFd = m_dphyMgr.GetFirstLogInxInView();
                // The top row is saved as a record index because log row numbers change when the
                // filtering changes.
                int oldCurRec = m_dphyMgr.LogRowInxToRecInx(oldLogFd);
                 
                //
                // Apply filters and highlights, regenerating display controls and positions.
                //
                m_dphyMgr.BuildLogMapping(
                    new Util.CallbackORetI(LogMapStatus));

                UpdateAllColumnProperties(true);

                //
                // Restore drawing and updating.
                //
                Grid.ResumeDrawing();

                //
                //
                // Update scroll bar.
                //
                //
                SetScrollBounds();

                //
                // Set v scroll and cursors if necessary.
                //
                if (m_currentCellRecInx >= 0)
                    {
                    // First position the top left cell, then the current cell
                    int newLogInx = m_dphyMgr.RecInxToLogRowInx(m_currentCellRecInx);
                    // The current cell is resolved again, because a record hidden by the new
                    // filter maps to a different visible row.
                    m_currentCellRecInx = m_dphyMgr.LogRowInxToRecInx(newLogInx);
                    ScrollToCenter(newLogInx);
                    }
                else
                    {
                    m_dphyMgr.SetFirstLogInxInView(
                        m_dphyMgr.RecInxToLogRowInx(oldCurRec));
                    }


                // Cursors are stored as record indexes, so their log rows must be recomputed after
                // the mapping changes.
                UpdateCursorPos();

                FilterApplyButton.Enabled = false;
                if (!haveLock) { SetControlState(false); }
                }

            //
            // Clear Search result stats to indicate they are being updated if there is a
            // non-empty search criteria.
            //
            invalidSearchLines = m_dphyMgr.InitSearchTermEval();
            SearchApplyButton.Enabled = false;
            //
            // Update the location of the vertical scrollbar relative to the top of view
            // in case cursors or other scrolling happened.
            //
            VScrollGrid(m_dphyMgr.GetFirstLogInxInView());

            // The previous control state is restored, not forced off, so a caller that holds the
            // lock keeps it.
            bool oldLock = SetControlState(true);
            UpdateSearchCnts(500,true);
            SetControlState(oldLock);

            //
            // Print status.
            //
            if (invalidFilterLines.Count > 0)
                {
                // Filter errors are reported ahead of search errors; only one kind is shown.
                PrintUpdateDisplayStatus("filter", invalidFilterLines);
                }
            else
                {
                PrintUpdateDisplayStatus("search",invalidSearchLines);
                }
            //
            // Update all cursor data and displays at the end.
            UpdateCursorStatusGrid();
            //
            // Update the display
            UpdateRowHeights();
            Refresh();
            }
        catch (Exception)
            {
            Status("Internal error generating disassembly.");
            // The catch leaves the grid drawable and the controls enabled so the form is not stuck
            // after a failure.
            Grid.ResumeDrawing();
            if (!haveLock) { SetControlState(false);  }
            }
        }
    //
    // Update positions of the cursors due to changes in the
    // record numbers (e.g. trigger, cursor values updated.
    //
    private void UpdateCursorPos()
        {
        // The trigger position comes from the data's trigger record, not from the manager's stored
        // trigger row.
        int tmpCursor1Pos = m_dphyMgr.RecInxToLogRowInx(m_dphyData.m_trigRecInx);
        int tmpCursor2Pos = m_dphyMgr.RecInxToLogRowInx(m_dphyMgr.m_cursor1RecInx);
        int tmpCursor3Pos = m_dphyMgr.RecInxToLogRowInx(m_dphyMgr.m_cursor2RecInx);

        // Passing false keeps the stored record indexes from being rewritten from the new rows in
        // the position-changed callback.
        SetCursorPos(0, tmpCursor1Pos, false);
        SetCursorPos(1, tmpCursor2Pos, false);
        SetCursorPos(2, tmpCursor3Pos, false);
        }

    //
    // Set the controls for the search encode status readouts.
    //
    private void UpdateStatusGrid(int eccErrs, int crcErrs,int burstErrs)
        {
        int searchCnt = m_dphyMgr.GetSearchCount();
        int recCount = m_dphyMgr.GetRecInxCount();
        int logCnt = m_dphyMgr.GetLogRowCount();
        // Hidden count is total records minus those left visible by filtering.
        int hiddenCnt = recCount - logCnt;
        // With zero records these divisions give NaN rather than throwing, since they are done in
        // double.
        double searchPct = (100.0 * searchCnt) / recCount;
        double visiblePct = (100.0 * logCnt) / recCount;
        double hiddenPct = 100.0 - visiblePct;
        statusGrid[0,0].Value = "ECC Err Cnt: ";
        statusGrid[0,1].Value = "CRC Err Cnt: ";
        statusGrid[0,2].Value = "Burst Err Cnt: ";
        statusGrid[0,3].Value = "Search Cnt: ";
        statusGrid[0,4].Value = "Visible Cnt: ";
        statusGrid[0,5].Value = "Hidden Cnt: ";
        statusGrid[0,6].Value = "Total Cnt: ";

         // Fix centered label hot spots.
        Color linkColor = Color.FromArgb(0x0DC, 0x0F0, 0x0FF);
        for (int ci = 0; ci < 3; ci++ )
            {
            FontStyle s = statusGrid[0, ci].InheritedStyle.Font.Style | FontStyle.Underline;
            statusGrid[0,ci].Style.ForeColor = linkColor;
            statusGrid[0, ci].Style.SelectionForeColor = linkColor;
            statusGrid[0,ci].Style.Font= new Font(statusGrid[0,ci].InheritedStyle.Font, s);
            }

        // -1 means the count is still being computed, so a placeholder is shown instead.
        if (eccErrs == -1)
            {
            statusGrid[1,0].Value = "    <update>";
            }
        else
            {
            statusGrid[1,0].Value = eccErrs.ToString() + " rec";
            }
        if (crcErrs == -1)
            {
            statusGrid[1, 1].Value = "    <update>";
            }
        else
            {
            statusGrid[1, 1].Value = crcErrs.ToString() + " rec";
            }
        if (burstErrs == -1)
            {
            statusGrid[1, 2].Value = "    <update>";
            }
        else
            {
            statusGrid[1, 2].Value = burstErrs.ToString() + " rec";
            }

        if (searchCnt == -1)
            {
            statusGrid[1, 3].Value = "    <update>";
            }
        else
            {
            statusGrid[1, 3].Value = searchCnt.ToString() + " rec";
            }

        statusGrid[1, 4].Value = logCnt.ToString() + " rec";
        statusGrid[1, 5].Value = hiddenCnt.ToString() + " rec";
        statusGrid[1, 6].Value = recCount.ToString() + " rec";
        // The search percentage is left as it was while the search count is pending.
        if (searchCnt >= 0)
            {
            statusGrid[2, 3].Value = "(" + searchPct.ToString("##0.0") + "%)";
            }
        statusGrid[2, 4].Value = "(" + visiblePct.ToString("##0.0") + "%)";
        statusGrid[2, 5].Value = "(" + hiddenPct.ToString("##0.0") + "%)";
        statusGrid.Refresh();
        }
    //
    // Update all cursor data
    //
    private void UpdateCursorStatusGrid()
        {
        int tmpInx1 = m_dphyMgr.m_cursor1RecInx;
        int tmpInx2 = m_dphyMgr.m_cursor2RecInx;
        //
        // Make sure we have a valid transaction so we can compute the
        // time difference
        //
        ColDesc cd = m_dphyMgr.FindColDesc("Time");
        //
        // Handle transaction experiment case
        //
        double[] results = new double[3];
        // In delta mode the times are read with the extra argument 1, also used for the selection
        // span below.
        if (m_dphyMgr.m_timeDispMode == TimeRef.Cursor12Delta)
            {
            results[0] = m_dphyMgr.GetTimeFieldValue(tmpInx1, 1) ;
            results[1] = m_dphyMgr.GetTimeFieldValue(tmpInx2, 1);
            }
        else
            {
            results[0] = m_dphyMgr.GetTimeFieldValue(tmpInx1);
            results[1] = m_dphyMgr.GetTimeFieldValue(tmpInx2);
            }
        results[2] = results[1] - results[0];
        cursorStatusGrid[0, 0].Value = "Curs1:  " + Util.BuildTimeString(results[0], 1e-10);
        cursorStatusGrid[1, 0].Value = "Curs2:  " + Util.BuildTimeString(results[1], 1e-10);
        cursorStatusGrid[2, 0].Value = "Delta:  " + Util.BuildTimeString(results[2], 1e-10);

        // Show delta as well.
        int selStartLr = m_dphyMgr.GetRowSelectStart();
        int selEndLr = m_dphyMgr.GetRowSelectEnd();
        // A value of 0 or less from either selection end means there is no selection, so the field
        // is cleared.
        if (selStartLr > 0 && selEndLr > 0)
            {
            double selStart = m_dphyMgr.GetTimeFieldValue(selStartLr, 1);
            double selEnd = m_dphyMgr.GetTimeFieldValue(selEndLr, 1);
            cursorStatusGrid[3, 0].Value = "Sel:  " + Util.BuildTimeString((selEnd - selStart), 1e-10);
            }
        else
            {
            cursorStatusGrid[3, 0].Value = "";
            }
        cursorStatusGrid.Refresh();
        }
    //
    // Print the result status of a display update.
    //
    private void PrintUpdateDisplayStatus(string lineType,List<int> invalidLines)
        {
        //
        // Show update results.
        //
        if (invalidLines.Count > 0)
            {
            string errText;
            if (invalidLines.Count > 1)
                {
                errText = "Errors in " + lineType + " specification: lines ";
                }
            else
                {
                errText = "Error in " + lineType + " specification: line ";
                }
            // Example: lines [2, 5] give "Errors in filter specification: lines 2, 5".
            for (int l = 0; l < invalidLines.Count; l++)
                {
                if (l != 0) { errText += ", "; }
                errText += invalidLines[l].ToString();
                }
            Status(errText);
            }
        else if (m_dphyMgr.m_abort)
            {
            Status("Update aborted.");
            }
        else
            {
            Status("Update complete.");
            }
        }
    //
    // Programmatically set cursor positions when the updatePktInx flag is and setting
    // cursors is set. The rule for not programmatically updating the recordd on
    // the index of the cursor is if the we are selecting (updatePktInx==true)
    // or resizing (m_settingCursors==false)), we requency need to
    // not update the record number to avoid recurence errors.
    //
    // This routine detects these cases and disables the updating.
    //
    private void SetCursorPos(int cursorInx,int pos,bool updatePktInx)
        {
        //
        // Suppress regenerating of mark positions if setting the cursor.
        //
        m_settingCursors = true;
        m_updatePktInx = updatePktInx;
        cursorPanel.SetCursorPos(cursorInx, pos);
        m_settingCursors = false;
        m_updatePktInx = false;
        }
    //
    // Filter controls
    //
    private void FilterListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        FilterApplyButton.Enabled = true;
        }
    private void FilterSelectedButton_CheckedChanged(object sender, EventArgs e)
        {
        // The lock skips rebuilds while UpdateFilterListBox sets the radio buttons.
        if (m_lock) { return; }
        // A radio button also raises CheckedChanged when it is unchecked; only the newly checked
        // one triggers the rebuild.
        if (FilterSelectedButton.Checked)
            {
            UpdateDisplay(false,true);
            }
        }
    private void ShowSelectedButton_CheckedChanged(object sender, EventArgs e)
        {
        if (m_lock) { return; }
        if (ShowSelectedButton.Checked)
            {
            UpdateDisplay(false,true);
            int ci = 0;
            for (int i = 0; i < FilterListBox.Items.Count; i++)
                {
                if (FilterListBox.GetItemChecked(i)) { ci++;  }
                }
            if (ci == 0)
                {
                  Status("Update complete (no records are visible since no record types are selected).");
                }
            }
        }
    private void DisableButton_CheckedChanged(object sender, EventArgs e)
        {
        if (m_lock) { return; }
        if (DisableButton.Checked)
            {
            UpdateDisplay(false,true);
            }
        }

    //
    // Filter Term Functions
    //
    //
    // Returns true if the 2 list are the same:
    //
    private bool EqFilterTermLists(List<FilterTerm> list1,List<FilterTerm> list2)
        {
        //
        // If the lists aren't the same size, they aren't equal
        //
        if (list1.Count != list2.Count) return false;
        //
        // If any terms don't match, the lists don't match
        // (since everything else is the same if we reach
        // inside the loop.
        for (int i = 0; i < list1.Count; i++)
            {
            // Terms are compared in order, so the same terms in a different order count as
            // different.
            if (!list1[i].IsEqual(list2[i]))
                {
                return false;
                }
            }
        return true;
        }
    //
    // Handle enabling load response for custom controls.
    //
    private int FilterGridNotifyEvent()
        {
        FilterApplyButton.Enabled = true;
        return 0;
        }
    private int SearchGridNotifyEvent()
        {
        SearchApplyButton.Enabled = true;
        return 0;
        }
    //
    // Check all record types
    //
    private void SetAllButton_Click(object sender, EventArgs e)
        {
        for (int i = 0; i < FilterListBox.Items.Count; i++)
            {
            FilterListBox.SetItemChecked(i, true);
            }
        FilterApplyButton.Enabled = true;
        }
    //
    // Clear all record types
    //
    private void ClearAllButton_Click(object sender, EventArgs e)
        {
        for (int i = 0; i < FilterListBox.Items.Count; i++)
            {
            FilterListBox.SetItemChecked(i, false);
            }
        FilterApplyButton.Enabled = true;
        }
    //
    // Clear filter button
    //
    private void FilterClearButton_Click(object sender, EventArgs e)
        {
        m_dphyMgr.InitFilterTermList();
        m_dphyMgr.SetFilterMode(0);
        UpdateDisplay(true, true);
        }
    //
    // Apply search/filter criteria.
    //
    private void FilterApplyButton_Click(object sender, EventArgs e)
        {
        //
        // Always call this to enforce all settings becoming effective, since the filter
        // criteria could get switched causing the indexing to change.
        //
        UpdateDisplay(false, true);
        //
        //
        // Provide more information as to the results of disable display
        // filtering or hiding all records.
        //
        int ci = 0;
        for (int i = 0; i < FilterListBox.Items.Count; i++)
            {
            if (FilterListBox.GetItemChecked(i)) { ci++; }
            }
        if (DisableButton.Checked)
            {
            Status("Update complete (no effect since filtering is disabled).");
            }
        else if (ShowSelectedButton.Checked && ci == 0)
            {
            Status("Update complete (no records are visible since no record types are selected).");
            }
        FilterApplyButton.Enabled = false;
        }
    //
    // Scrolling Utility Functions. These provide functions that can be accessed
    // from other forms, since the delegate system isn't sufficient.
    //
    //
    // Scroll to center the specified index.
    //
    public void ScrollToCenter(int dstLogInx)
        {
        // Get number of rows in the grid
        int displayHeight = LastRowInView() - FirstRowInView();
        // Compute scroll amount needed.
        int mid = displayHeight/2;
        VScrollGrid(dstLogInx - mid);
        }
    //
    // Scroll based on selected packet with respect to the specified
    // run-time index. This has been cumbersome because of the switch to
    // indirection. It takes into account if the just packet selected is
    // in the passed view before determining if the passed packet is scrolled
    // by the height of that record.
    //
    public void ScrollRelSelected(int dstLogInx,bool makeFirstRow)
        {
        // Find how far the currently selected packet is from the packet to be
        // positioned.
        int oldLogInx = m_dphyMgr.RecInxToLogRowInx(m_currentCellRecInx);
        // delta is the selected row's offset from the top of the view. It is used to keep that
        // offset after the jump.
        int delta = oldLogInx - FirstRowInView();
        //
        // If the delta is not within the current view (e.g. a search transferred the current packet selection
        // out of view, the delta will default back to 0 (allow default positioning - 3 positions up).
        //
        if (oldLogInx < FirstRowInView() || oldLogInx > LastRowInView())
            {
            delta = 0;
            }
        if (makeFirstRow)
            {
            int maxLog = m_dphyMgr.GetLogRowCount();
            int newLog = dstLogInx + delta;
            // Example: dstLogInx 50 with delta 3 selects row 53. The row is capped at the last log
            // row.
            m_currentCellRecInx = m_dphyMgr.LogRowInxToRecInx(ExtensionMethods.Min(newLog, maxLog));
            }
        else
            {
            m_currentCellRecInx = m_dphyMgr.LogRowInxToRecInx(dstLogInx);
            }

        //
        // It was at the top already when searched, it should simply just stay there.
        // The searching algorithm will automatically
        //
        if (!makeFirstRow && dstLogInx < delta && m_dphyMgr.GetFirstLogInxInView() == 1)
            {
            SafeGridRefresh();
            return;  // No scrolling needed.
            }

        if (makeFirstRow)
            {
            VScrollGrid(dstLogInx);
            }
        else
            {
            // Subtract difference from current target, so the previously selected line
            // stays about the same within the grid.
            VScrollGrid(dstLogInx - delta);
            }
        }

    public int ScrollRelSelectedFromRecInx(int dstRecInx, bool makeFirstRow)
        {
        if (!m_dphyMgr.ValidRecInx(dstRecInx))
            {
            // An invalid index is reported and leaves the view unchanged.
            return ERR.RErr(-108, "Invalid record index: " + dstRecInx.ToString());
            }
        int dstLogInx = m_dphyMgr.RecInxToLogRowInx(dstRecInx);
        // makeFirstRow is not passed through; this always uses relative positioning.
        ScrollRelSelected(dstLogInx, false);
        return 0;
        }



    //
    // Build the filter descriptor list based on the passed search or filter grid.
    // While the raw strings should have been incorporated if the filter or
    // search is performed on the current panels, if the user clicks on a term
    // and then searches or filters without doing file I/O, it the new term list
    // will be invisible unless we refresh the raw strings from the operative filter
    // term descriptor.
    // Perform the update.
    //
    private bool BuildAndAssignTermList(int opCode, FilterGrid grid)
        {
        List<FilterTerm> newTermList = null;
        bool isOK = BuildTermList(opCode, ref newTermList);
        grid.SetFilterTermList(newTermList);
        return isOK;
        }
    
    //
    // Parse the raw text in the editor window to build the termList. This
    // raw text shouldn't be empty.
    //
    public int ParseStringAsTermList(string termString, ref List<FilterTerm> termList)
        {
        // Order matters: two-character operators come before their one-character prefixes, and
        // "!HAS" before "HAS". The first code found anywhere in the line wins, so "<=" is not read
        // as "<".
        string[] codes = new string[] { "==", "!=", "<=", "<", ">=", ">", "!HAS", "HAS" };
        termList = new List<FilterTerm>();
        string[] terms = termString.Split(new char [] { '\n' });
        // tu is declared outside the loop so the catch can quote the row being parsed.
        string tu = "";
        for (int row = 0; row < terms.Length; row++)
            {
            try
                {
                FilterTerm term = new FilterTerm();
                term.rowInx = 0;
                //
                // Trim the string and convert it to uppercase.
                //
                tu = terms[row].Trim().ToUpper();
                if (tu.Length == 0) { continue; }
                //
                // Check leading IF or MIN (knock off first 3 chars). Every field has the first three
                // or four characters as IF, AND or OR, and similar from the file i/o VERIFY() routines
                //
                string tStart = tu.Substring(0, 3).TrimEnd();
                // IF and OR start a new term group; AND continues the current group.
                term.startTerm = tStart == "IF" || tStart == "OR";
                if (!term.startTerm && tStart != "AND")
                    {
                    return ERR.RErr(-1, "Expected IF, AND, or OR: " + tStart);
                    }
                tu = tu.Substring(3);
                //
                // Parse the body
                //
                int iCode = 0;
                int iMatch = 0;
                for (iCode = 0; iCode < codes.Length; iCode++)
                    {
                    // The search covers the whole rest of the line, so an operator string inside
                    // the field name would be matched first.
                    iMatch = tu.IndexOf(codes[iCode]);
                    if (iMatch >= 0)
                        {
                        break;
                        }
                    }
                //
                // No match found, return undefined parameter.
                //
                if (iMatch < 0)
                    {
                    return ERR.RErr(-1, "Can't find operator in term: " + terms[row]);
                    }
                //
                // Get the new term descriptor data from the match.
                //
                term.field = tu.Substring(0, iMatch).Trim();
                term.comp = codes[iCode];
                int tlen = iMatch + codes[iCode].Length;
                term.value = tu.Substring(tlen, tu.Length - tlen).Trim();
                termList.Add(term);
                }
            catch
                {
                // Any exception while parsing a line, such as a Substring out of range, is
                // reported as an invalid term, and the partial list is left in termList.
                return ERR.RErr(-1, "Invalid term string: " + tu);
                }
            }
        return 0;
        }
    private int BuildTermListForMnem(string mnem,ref List<FilterTerm>termList)
        {
        //
        // Empty the current filtering.
        //
        ColDesc cd = m_dphyMgr.FindColDesc("Mnem");
        termList = new List<FilterTerm>();
        FilterTerm term = new FilterTerm();
        term.rowInx = 0;
        term.startTerm = true;
        // FindColDesc is not null-checked here, so a missing Mnem column throws.
        term.field = cd.name;
        term.comp = "==";
        term.value = mnem;
        termList.Add(term);
        SetFilterTermListFieldTypes(termList);
        return 0;
        }
    private int BuildTermListForErrors(bool ECCErr, bool CRCErr,bool burstErr,ref List<FilterTerm>termList)
        {
        //
        // Empty the current filtering.
        //
        //
        termList = new List<FilterTerm>();
        ColDesc cd;
        int tA = 0;
        if (ECCErr)
            {
            cd = m_dphyMgr.FindColDesc("ECCOk");
            if (cd == null)
                {
                // A missing status column aborts the build, and termList keeps any terms already
                // added.
                return -1;
                }
            FilterTerm term = new FilterTerm();
            // Each error condition becomes its own starting term, so they combine as OR: records
            // with any selected error match.
            term.rowInx = tA++;
            term.startTerm = true;
            term.field = "ECCOk";
            term.comp = "!=";
            // A symbolic column stores the text "Ok", a numeric one stores 1; the "!=" test
            // matches records that are not OK.
            term.value = cd.radix == Radix.SymDef ? "Ok" : "1";
            termList.Add(term);
            }
        // For Bursting CRC Checks
        if (CRCErr)
            {
            cd = m_dphyMgr.FindColDesc("CRCOk");
            if (cd == null)
                {
                return -1;
                }
            FilterTerm term = new FilterTerm();
            term.rowInx = tA++;
            term.startTerm = true;
            term.field = "CRCOk";
            term.comp = "!=";
            term.value = cd.radix == Radix.SymDef ? "Ok" : "1";
            termList.Add(term);
            }
        //for Burst Word Error check
        if (burstErr)
            {
            cd = m_dphyMgr.FindColDesc("BurstErr");
            if (cd == null)
                {
                return -1;
                }
            FilterTerm term = new FilterTerm();
            term.rowInx = tA++;
            term.startTerm = true;
            term.field = "BurstErr";
            term.comp = "==";
            // BurstErr is inverted compared with the Ok flags: it flags an error directly, so it
            // is tested with "==".
            term.value = cd.radix == Radix.SymDef ? "Err" : "1";
            termList.Add(term);
            }
        SetFilterTermListFieldTypes(termList);
        return 0;
        }
    }
}
