/*
 * Sets up and styles the main virtual-mode Grid and the videoGrid and packetsGrid, and turns
 * keyboard and mouse input on Grid into commands, selections and column moves. InitGrid builds
 * Grid's columns from m_dphyMgr, fills a fixed set of rows, then applies colors and scroll bounds;
 * after that, cell text and row heights are pulled on demand from m_dphyMgr through the
 * CellValueNeeded and RowHeightInfoNeeded handlers. Grid_MouseDown records the hit in
 * m_mouseDownHTI, sets m_currentCellRecInx and m_currentCellColInx, and picks columns or rows. It
 * also fills m_dragColumns, which the arrow keys in HandleKeyPress and the move in Grid_MouseUp
 * use. HandleKeyPress maps key chords to ColMenuCmd and keeps a two-stroke Ctrl+X sequence in
 * m_inMultiKeyStroke and m_firstKeyStroke. Most entry points do nothing while IsIdle() is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using CustomControls;
using System.Data.SqlClient;
using Microsoft.Win32;
using BelriTia;
using DPhyDecoderHS;
using static DPhyDecoderHS.RPCDefs;

namespace Disassembly
{
    public partial class DisassemblyForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Applies colors and fonts to all three grids and reapplies the per-column settings from
        /// m_dphyMgr. The main grid's fonts use m_options.m_fontSize, while videoGrid and
        /// packetsGrid always get a fixed 12-pixel header font. Re-running this after a font size
        /// change therefore resizes only the main grid's text.
        /// </summary>
        public void UpdateGridColorsAndFonts()
        {
            this.Grid.GridColor = Color.Black;
            this.Grid.BackgroundColor = Clr.FormBgClr;
            // Numeric default style
            this.Grid.DefaultCellStyle.Font = new Font(m_numericFontName, m_options.m_fontSize, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);
            // Row Headers
            this.Grid.RowHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            this.Grid.RowHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            // Column Headers
            this.Grid.ColumnHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            this.Grid.ColumnHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            // Header selection uses the highlight color passed through Clr.ScaleClr with factor
            // 0.4, with white text on top.
            this.Grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Clr.ScaleClr(Clr.GridHiliteClr, 0.4);
            this.Grid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.White;
            this.Grid.ColumnHeadersDefaultCellStyle.Font = new Font(m_hdrFontName, m_options.m_fontSize, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);

            // When m_dphyMgr is still null the column loop is skipped and only the grid-wide
            // styles are set, so this can run before a manager exists. Otherwise Grid must already
            // hold at least GetColCount() columns, because each index is looked up directly.
            int ncols = (m_dphyMgr == null ? 0 : m_dphyMgr.GetColCount());
            for (int ci = 0; ci < ncols; ci++)
            {
                DataGridViewColumn gcol = Grid.Columns[ci];
                UpdateColumnProperties(ci, true);
                // Columns are kept at a fixed width and unsortable, and each takes its name from
                // the manager on every call, so a renamed manager column shows its new name here.
                gcol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                gcol.SortMode = DataGridViewColumnSortMode.NotSortable;
                gcol.Name = m_dphyMgr.GetColName(ci);
                // Only multi-line columns are switched to wrapping. A column that is not
                // multi-line keeps whatever wrap mode it already had, because nothing resets it.
                if (m_dphyMgr.GetColMultiLine(ci) == true)
                {
                    gcol.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                }
            }
            // Row 0 is drawn in header colors and the header font because it serves as the packet
            // header row (see Grid_MouseDown). The check avoids indexing Rows[0] on an empty grid.
            if (this.Grid.RowCount > 0)
            {
                DataGridViewRow row0 = this.Grid.Rows[0];
                row0.DefaultCellStyle.BackColor = Clr.GridHdrBgClr;
                row0.DefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
                row0.DefaultCellStyle.SelectionBackColor = Clr.GridHdrBgClr;
                row0.DefaultCellStyle.SelectionForeColor = Clr.GridHdrFgClr;
                // These two lines replace the selection colors set just above, so a selected row 0
                // shows white text on black.
                row0.DefaultCellStyle.SelectionBackColor = Color.Black;
                row0.DefaultCellStyle.SelectionForeColor = Color.White;
                row0.DefaultCellStyle.Font = new Font(m_hdrFontName, m_options.m_fontSize, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);
            }

            // Video Grid
            this.videoGrid.GridColor = Color.Black;
            this.videoGrid.BackgroundColor = Clr.FormBgClr;
            // videoGrid and packetsGrid use the header font at a fixed 12 pixels for their cells,
            // on a white background.
            this.videoGrid.DefaultCellStyle.Font = new Font(m_hdrFontName, 12, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);
            this.videoGrid.DefaultCellStyle.BackColor = Color.White;
            this.videoGrid.DefaultCellStyle.ForeColor = Clr.GridFgClr;
            // Row Headers
            this.videoGrid.RowHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            this.videoGrid.RowHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            // Column Headers
            this.videoGrid.ColumnHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            this.videoGrid.ColumnHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            this.videoGrid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Clr.ScaleClr(Clr.GridHiliteClr, 0.4);
            this.videoGrid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.White;
            this.videoGrid.ColumnHeadersDefaultCellStyle.Font = new Font(m_hdrFontName, 12, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);

            // Packets Grid
            this.packetsGrid.GridColor = Color.Black;
            this.packetsGrid.BackgroundColor = Clr.FormBgClr;
            this.packetsGrid.DefaultCellStyle.Font = new Font(m_hdrFontName, 12, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);
            this.packetsGrid.DefaultCellStyle.BackColor = Color.White;
            this.packetsGrid.DefaultCellStyle.ForeColor = Clr.GridFgClr;
            // Row Headers
            this.packetsGrid.RowHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            this.packetsGrid.RowHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            // Column Headers
            this.packetsGrid.ColumnHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            this.packetsGrid.ColumnHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            this.packetsGrid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Clr.ScaleClr(Clr.GridHiliteClr, 0.4);
            this.packetsGrid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.White;
            this.packetsGrid.ColumnHeadersDefaultCellStyle.Font = new Font(m_hdrFontName, 12, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);
        }
        /// <summary>
        /// Returns 0 without doing anything while the form is busy, so callers cannot tell a
        /// skipped call from a successful one. A negative result from m_dphyData is passed straight
        /// back, and the grid is not refreshed in that case.
        /// </summary>
        public int SetHdrViewStateForRecInxRange(int startRecInx, int endRecInx, int viewState)
        {
            int rslt;

            if (IsIdle() == false)
            {
                return 0;
            }

            rslt = m_dphyData.SetHdrViewStateForRecInxRange(startRecInx, endRecInx, viewState);

            if (rslt < 0)
            {
                return rslt;
            }

            // After the view state changes, the scroll bounds are recomputed first, then the
            // cursor position, and the display is redrawn last with its second argument true.
            SetScrollBounds();
            UpdateCursorPos();
            UpdateDisplay(false, true);

            return 0;
        }

        // This method executes in the UI thread
        private void GridCellClick(object sender, DataGridViewCellEventArgs e)
        {
            int ci;
            int ri;

            ci = e.ColumnIndex;
            ri = e.RowIndex;
            // Only clicks in column 1 do anything, and only while idle. Row 0 of that column
            // cycles the global mnemonic view. Any other row goes to m_dphyMgr.DispCol_Click with
            // its grid row index, followed by the same bounds, cursor and display refresh used
            // elsewhere.
            if (ci == 1)  // Global Mnem Field
            {
                if (IsIdle() == false)
                {
                    return;
                }
                if (ri == 0) // Are we clicking on the "P Mnem" column (the common field-mnem column?
                {
                    CycleMnemView();
                }
                else
                {
                    m_dphyMgr.DispCol_Click(ri);
                    SetScrollBounds();
                    UpdateCursorPos();
                    UpdateDisplay(false, false); 
                }
            }
        }
        /// <summary>
        /// Cycles m_options.m_globalMnemView through 0, 1, 2 and back to 0. When
        /// m_allPktDesc.mnemFields is empty, 1 is skipped, so the cycle is 0, 2, 0; any value other
        /// than 0 or 1 goes to 0. The new value is pushed to m_dphyData and the display is redrawn.
        /// For example, with no mnemonic fields and a view of 0, one call sets the view to 2.
        /// </summary>
        private void CycleMnemView()
        {
            bool disasmAvailable;

            if (IsIdle() == false)
            {
                return;
            }
            disasmAvailable = (m_dphyMgr.m_allPktDesc.mnemFields.Count == 0 ? false : true);
            if (m_options.m_globalMnemView == 0)
            {
                if (disasmAvailable == false)
                {
                    m_options.m_globalMnemView = 2;
                }
                else
                {
                    m_options.m_globalMnemView = 1;
                } 
            }
            else if (m_options.m_globalMnemView == 1)
            {
                m_options.m_globalMnemView = 2;
            }
            else
            {
                m_options.m_globalMnemView = 0;
            }
            m_dphyData.SetGlobalHdrViewState(m_options.m_globalMnemView);
            UpdateDisplay(false, true); 
        }

        // This method executes in the UI thread
        public void InitGrid()
        {
            int ci;
            int i;
            int j;

            DataGridViewRow row;
            DataGridViewCell cell;
            DataGridViewCustomButtonCell bcell;
            DataGridViewCustomTextCell tcell;
            DataGridViewColumn gcol;
            int ncols;

            // Create Columns
            ncols = m_dphyMgr.GetColCount();

            // Columns are rebuilt from scratch, one per manager column that is either a button or
            // a text column. Grid column ci lines up with manager column ci only while every index
            // is one of these two kinds, because an index that is neither adds no column.
            this.Grid.Columns.Clear();
            for (ci = 0; ci < ncols; ci++)
            {
                if (m_dphyMgr.IsButtonColumn(ci) == true)
                {
                    this.Grid.Columns.Add(new DataGridViewCustomButtonColumn());
                }
                else if (m_dphyMgr.IsTextColumn(ci) == true)
                {
                    this.Grid.Columns.Add(new DataGridViewCustomTextColumn());
                }
            }
            // The grid gets a fixed 100 rows. In virtual mode their text comes from
            // Grid_CellValueNeeded rather than from stored cell values, and moving through the
            // data is done by the form's scroll logic, not by adding rows.
            this.Grid.RowCount = 100;

            // Create Rows
            this.Grid.VirtualMode = true;

            this.Grid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;

            // Every cell of every column is visited. Each custom cell is handed the form's
            // NeedHighlight member, and each button cell shows "+".
            for (i = 0; i < this.Grid.RowCount; i++)
            {
                for (j = 0; j < ncols; j++)
                {
                    cell = this.Grid.Rows[i].Cells[j];
                    if (cell is DataGridViewCustomButtonCell)
                    {
                        bcell = (DataGridViewCustomButtonCell)(cell);
                    
                        bcell.NeedHighlight = NeedHighlight;
                        bcell.Value = "+";
                    }
                    else if (cell is DataGridViewCustomTextCell)
                    {
                        tcell = (DataGridViewCustomTextCell)(cell);
                        tcell.NeedHighlight = NeedHighlight;
                    }
                }
            }
            this.Grid.CellClick += GridCellClick;

            this.Grid.DoubleBuffered(true);
            this.Grid.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            // Only a horizontal scroll bar is shown. Vertical movement goes through
            // ComputeNewVScrollValue and ScrollRelSelected in HandleKeyPress.
            this.Grid.ScrollBars = ScrollBars.Horizontal;
            this.Grid.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;

            this.Grid.MultiSelect = false;
            this.Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            this.Grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            this.Grid.AllowUserToAddRows = false;
            this.Grid.AllowUserToDeleteRows = false;
            this.Grid.AllowUserToResizeRows = false;
            // Users may drag columns into a new order and resize them. Column moves made by this
            // form's own code are copied back to the manager in MoveColumns.
            this.Grid.AllowUserToOrderColumns = true;
            this.Grid.AllowUserToResizeColumns = true;
            this.Grid.ShowCellToolTips = false;

            this.Grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            // Row headers are hidden, so the frozen column 0 and the frozen row 0 set up below act
            // as the grid's labels.
            this.Grid.RowHeadersVisible = false;
            this.Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;

            this.Grid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.Grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            for (ci = 0; ci < ncols; ci++)
            {
                gcol = this.Grid.Columns[ci];
                UpdateColumnProperties(ci, true);
                gcol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                gcol.SortMode = DataGridViewColumnSortMode.NotSortable;
                gcol.Name = m_dphyMgr.GetColName(ci);
                if (m_dphyMgr.GetColMultiLine(ci) == true)
                {
                    gcol.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                }
                // Only column 0 is frozen, so it stays in place while the other columns scroll
                // horizontally.
                gcol.Frozen = (ci == 0 ? true : false);
            }

            // Row 0 stays pinned at the top and is centered. UpdateGridColorsAndFonts then styles
            // it as the header row.
            row = this.Grid.Rows[0];
            row.Frozen = true;
            row.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // Styling runs only after the columns and rows exist, because UpdateGridColorsAndFonts
            // indexes Grid.Columns and Rows[0].
            UpdateGridColorsAndFonts();

            ClearSelection();

            InitContextMenus();
            SetScrollBounds();
            UpdateAllColumnProperties(false);

            this.Refresh();
        }
        // This method executes in the UI thread
        private void InitTimerTick(System.Object o, System.EventArgs e)
        {
            // The handler only stops the timer, so a started m_initTimer fires at most once per
            // start.
            m_initTimer.Stop();
        }

        // This method executes in the UI thread
        private void InitializeDataGridView()
        {
            // Set customization options for data grid view
            this.Grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            // This sets column resizing to false while InitGrid sets it to true, so whichever of
            // the two runs last decides it. The row colors here alternate between light and dark
            // gray.
            this.Grid.AllowUserToResizeColumns = false;
            this.Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Grid.AllowUserToResizeRows = false;
            this.Grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.Grid.RowsDefaultCellStyle.BackColor = Color.LightGray;
            this.Grid.AlternatingRowsDefaultCellStyle.BackColor = Color.DarkGray;
            this.Grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            this.Grid.ColumnHeadersDefaultCellStyle.BackColor = Color.Black;
            this.Grid.RowHeadersDefaultCellStyle.BackColor = Color.Black;
        }

        // This method executes in the UI thread
        private bool HandleKeyPress(Keys kmod)
        {
            int newColInx;
            bool isControl;
            bool isAlt;
            bool isKeyMsg;
            bool ctrlC;
            Keys key;
            Keys firstKey;

            // Scrolling control vars...
            int numRows;
            int newTopLogIndex;

            // Returns true when the keystroke was consumed. kmod holds the modifier flags together
            // with the key code, and the key code alone is split out with the Keys.KeyCode mask.
            isControl = ((kmod & Keys.Control) == Keys.Control);
            isAlt = ((kmod & Keys.Alt) == Keys.Alt);

            key = (kmod & Keys.KeyCode);
            numRows = 0;
            // While busy, the key is not consumed and any pending Ctrl+X sequence stays armed.
            if (IsIdle() == false)
            {
                return false;
            }

            // The status line is cleared on each keystroke that gets this far, so an earlier
            // message or prompt disappears.
            Status("");

            // Keys are handled only when Grid or tabCtrl has focus; anything else is left for
            // normal processing.
            if ((this.ActiveControl != this.Grid) && (this.ActiveControl != tabCtrl))
            {
                return false;
            }

            // A keystroke that is only Control or Shift returns before the pending sequence is
            // touched, so pressing a modifier between the two strokes of Ctrl+X does not cancel
            // it.
            if (key == Keys.Alt || key == Keys.ControlKey || key == Keys.ShiftKey)
            {
                return false;
            }

            // This is the second stroke after Ctrl+X. The pending flag is cleared first, so any
            // key ends the sequence. F, M, V and B choose an exclude command; any other key only
            // reports that the sequence was canceled. The method returns true either way, so this
            // key never reaches the single-stroke checks. For example, Ctrl+X followed by M runs
            // EXCLUDE_ALL_BUT_SAME_MNEM.
            if (m_inMultiKeyStroke == true)
            {
                m_inMultiKeyStroke = false;

                ctrlC = ((m_firstKeyStroke & Keys.Control) == Keys.Control);

                firstKey = (m_firstKeyStroke & Keys.KeyCode);

                isKeyMsg = false;
                if (ctrlC && firstKey == Keys.X)
                {
                    if (key == Keys.F)
                    {
                        ColMenuCmd(EXCLUDE_ALL_BUT_FRAME_START);
                        isKeyMsg = true;
                    }
                    else if (key == Keys.M)
                    {
                        ColMenuCmd(EXCLUDE_ALL_BUT_SAME_MNEM);
                        isKeyMsg = true;
                    }
                    else if (key == Keys.V)
                    {
                        ColMenuCmd(EXCLUDE_ALL_BUT_SAME_VAL);
                        isKeyMsg = true;
                    }
                    else if (key == Keys.B)
                    {
                        ColMenuCmd(EXCLUDE_ALL_BUT_SAME_MNEM_AND_VAL);
                        isKeyMsg = true;
                    }
                }
                if (isKeyMsg == false)
                {
                    Status("Unrecognized key sequence (command canceled).");
                }
                return true;
            }
            // Every first stroke is remembered in m_firstKeyStroke, but only Ctrl+X (further down)
            // arms the second-stroke branch above.
            m_inMultiKeyStroke = false;
            m_firstKeyStroke = kmod;

            // ========================== INITIAL KEY SEQUENCE =============================
            if (isControl == true)
            {

                // Ctrl with either the main-keyboard plus key or the keypad plus key cycles the
                // mnemonic view.
                if (key == Keys.Oemplus ||
                    key == Keys.Add)
                {
                    ColMenuCmd(CYCLE_MNEM_VIEW);
                    return true;
                }
            }
            if (isControl == true && key == Keys.A)
            {
                ColMenuCmd(3);
                return true;
            }
            if (isControl == true && key == Keys.D)
            {
                ColMenuCmd(DISABLE_DISASSEMBLY_FILTER);
                return true;
            }
            if (isAlt == true && key == Keys.D1)
            {
                ColMenuCmd(10);
                return true;
            }
            if (isAlt == true && key == Keys.D2)
            {
                ColMenuCmd(11);
                return true;
            }
            if (isControl == true && key == Keys.G)
            {
                ColMenuCmd(8);
                return true;
            }
            if (isControl == true && key == Keys.D1)
            {
                ColMenuCmd(5);
                return true;
            }
            if (isControl == true && key == Keys.D2)
            {
                ColMenuCmd(6);
                return true;
            }
            if (isControl == true && key == Keys.T)
            {
                ColMenuCmd(7);
                return true;
            }


            // The Ctrl+Alt chords are tested before the Ctrl-only and Alt-only F, M, V and B
            // checks below. Those checks test one modifier without ruling out the other, so they
            // would otherwise catch these chords first.
            if (isControl == true && isAlt == true && key == Keys.F)
            {
                ColMenuCmd(13);
                return true;
            }
            if (isControl == true && isAlt == true && key == Keys.M)
            {
                ColMenuCmd(14);
                return true;
            }
            if (isControl == true && isAlt == true && key == Keys.V)
            {
                ColMenuCmd(15);
                return true;
            }
            if (isControl == true && isAlt == true && key == Keys.B)
            {
                ColMenuCmd(16);
                return true;
            }
            if (isControl == true && key == Keys.S)
            {
                ColMenuCmd(NEXT_SEARCH);
                return true;
            }
            if (isControl == true && key == Keys.Up)
            {
                ColMenuCmd(PREV_PACKET);
                return true;
            }
            if (isControl == true && key == Keys.Down)
            {
                ColMenuCmd(NEXT_PACKET);
                return true;
            }
            if (isControl == true && key == Keys.P)
            {
                ColMenuCmd(NEXT_PACKET);
                return true;
            }
            if (isControl == true && key == Keys.F)
            {
                ColMenuCmd(NEXT_FRAME_START);
                return true;
            }
            if (isControl == true && key == Keys.M)
            {
                ColMenuCmd(NEXT_SAME_MNEM);
                return true;
            }
            if (isControl == true && key == Keys.V)
            {
                ColMenuCmd(NEXT_SAME_VAL);
                return true;
            }
            if (isControl == true && key == Keys.B)
            {
                ColMenuCmd(NEXT_SAME_MNEM_AND_VAL);
                return true;
            }
            if (isAlt == true && key == Keys.S)
            {
                ColMenuCmd(PREV_SEARCH);
                return true;
            }
            if (isAlt == true && key == Keys.P)
            {
                ColMenuCmd(PREV_PACKET);
                return true;
            }
            if (isAlt == true && key == Keys.F)
            {
                ColMenuCmd(PREV_FRAME_START);
                return true;
            }
            if (isAlt == true && key == Keys.M)
            {
                ColMenuCmd(PREV_SAME_MNEM);
                return true;
            }
            if (isAlt == true && key == Keys.V)
            {
                ColMenuCmd(PREV_SAME_VAL);
                return true;
            }
            if (isAlt == true && key == Keys.B)
            {
                ColMenuCmd(PREV_SAME_MNEM_AND_VAL);
                return true;
            }
            if (isControl == true && key == Keys.Down)
            {
                ColMenuCmd(NEXT_NONNULL_FIELD_VAL);
                return true;
            }
            if (isControl == true && key == Keys.Up)
            {
                ColMenuCmd(PREV_NONNULL_FIELD_VAL);
                return true;
            }
            if (isControl == true && key == Keys.L)
            {
                ColMenuCmd(CENTER_DISASSEMBLY);
                return true;
            }

            // Ctrl+X arms the two-stroke sequence and prompts for the second key, which the branch
            // at the top of this method handles on the next call.
            if (isControl == true && key == Keys.X)
            {
                Status("Exclude (filter) all but... (f, m, v, b)");
                m_inMultiKeyStroke = true;
                return true;
            }
            // ========================== END OF INITIAL KEY SEQUENCE =============================

            if (isControl == true && key == Keys.C)
            {
                int sampleRecInx;
                int endSampleRecInx;
                int startLogRowInx;
                int endLogRowInx;
                string msg;

                // Ctrl+C copies the selected record range. Record index 0 or less, or an end
                // before the start, counts as no selection. For example, selected records 5 to 9
                // copy the logical rows from the row of record 5 through the row of record 9.
                sampleRecInx = m_dphyMgr.GetRowSelectStart();
                endSampleRecInx = m_dphyMgr.GetRowSelectEnd();

                startLogRowInx = m_dphyMgr.RecInxToLogRowInx(sampleRecInx);
                endLogRowInx = m_dphyMgr.RecInxToLogRowInx(endSampleRecInx);

                if (sampleRecInx < 1 || endSampleRecInx < 1 || endSampleRecInx < sampleRecInx)
                {
                    msg = string.Format("No copy region is defined.");
                }
                else
                {
                    // The copy end is exclusive, so the row after the last selected one is passed.
                    CopyRowsToClipboard(startLogRowInx, endLogRowInx + 1);
                    msg = string.Format("Selected Rows Copied " +
                                            "(Sample rows {0}-{1})",
                                            sampleRecInx, endSampleRecInx);
                }
                Status(msg);
                return true;
            }

            // Left and Right always return true. When header columns are picked up in
            // m_dragColumns, they are shifted one place in that direction; otherwise the current
            // cell column moves to the next visible column.
            if (key == Keys.Right || key == Keys.Left)
            {
                int adj = (key == Keys.Right ? 1 : -1);
                if (m_dragColumns != null)
                {
                    int newIndex;
                    List<int> sourceDisplayIndexes;

                    sourceDisplayIndexes = new List<int>();

                    for (int i = 0; i < m_dragColumns.Count; i++)
                    {
                        sourceDisplayIndexes.Add(Grid.Columns[m_dragColumns[i]].DisplayIndex);
                    }

                    // The target starts one display slot past the first dragged column and skips
                    // slots the dragged set already holds. Moving right adds one more, because
                    // MoveColumns subtracts the dragged columns that sit before the target. For
                    // example, dragged columns at display indexes 3 and 4 moving right give 5,
                    // then 6; MoveColumns subtracts 2 and inserts at 4, so they land at 4 and 5.
                    // Moving left from 3 and 4 gives 2 directly.
                    newIndex = Grid.Columns[m_dragColumns[0]].DisplayIndex + adj;
                    while (sourceDisplayIndexes.Contains(newIndex) == true)
                    {
                        newIndex += adj;
                    }
                    if (adj > 0)
                    {
                        newIndex++;
                    }
                    MoveColumns(m_dragColumns, newIndex);

                    // If column was dragged to the right, the scrolling must be based on the right-most
                    // column; otherwise left-most column...
                    if (adj > 0)
                    {
                        ScrollToMakeColumnVisible(m_dragColumns[m_dragColumns.Count - 1]);
                    }
                    else
                    {
                        ScrollToMakeColumnVisible(m_dragColumns[0]);
                    }

                }
                else
                {
                    // FindNextVisibleDisplayedColumn returns -1 when there is no column in that
                    // direction. Only a result above 0 becomes the current column, so column 0 is
                    // never made current here, although a result of 0 is still scrolled to.
                    newColInx = m_dphyMgr.FindNextVisibleDisplayedColumn(m_currentCellColInx, adj);
                    if (newColInx > 0)
                    {
                        m_currentCellColInx = newColInx;
                    }

                    if (newColInx >= 0)
                    {
                        ScrollToMakeColumnVisible(newColInx);
                    }
                }

                return true;
            }
            if (key == Keys.Delete)
            {
                DeleteSelectedColumns();
                return true;
            }
            // Any other key is offered to ComputeNewVScrollValue, which fills numRows by
            // reference. When it accepts the key, the row count is converted to a new top logical
            // row and the view scrolls with the selection.
            if (ComputeNewVScrollValue(key, isControl, isAlt, ref numRows) == true)
            {
                newTopLogIndex = ScrollValueTologRow(numRows);
                ScrollRelSelected(newTopLogIndex, true);
                return true;
            }

            // Not Handled
            return false;
        }

        /// <summary>
        /// If the target column is already in view, the grid is only refreshed. If nothing is in
        /// view or the target lies left of the first column in view, the target becomes the first
        /// displayed column. Otherwise the widths of the columns after the last one in view, up to
        /// and including the target, are summed. Columns are then taken from the left of the view
        /// until that sum drops below zero, and the next column becomes the first displayed.
        /// </summary>
        private void ScrollToMakeColumnVisible(int tgtColInx)
        {
            List<int> gridColsInView;
            List<int> visDispOrderCols;

            gridColsInView = GridColumnsInView();

            visDispOrderCols = VisibleGridColumnsInDisplayOrder();

            if (gridColsInView.Contains(tgtColInx) == false)
            {
                if (gridColsInView.Count == 0 || this.Grid.Columns[tgtColInx].DisplayIndex < this.Grid.Columns[gridColsInView[0]].DisplayIndex)
                {
                    HScrollGrid(tgtColInx);
                }
                else
                {
                    // Example with every column 50 wide, A, B and C in view and target E: D and E
                    // give remWidth 100. The second loop subtracts A, B and C (50, 0, -50) and
                    // stops at D, so D is scrolled to the front.
                    int poss = gridColsInView[gridColsInView.Count- 1];
                    int posi = visDispOrderCols.IndexOf(poss) + 1;
                    int remWidth = 0;
                    for (;posi < visDispOrderCols.Count; posi++)
                    {
                        poss = visDispOrderCols[posi];
                        remWidth += this.Grid.Columns[poss].Width;
                        if (poss == tgtColInx)
                        {
                            break;
                        }
                    }
                    poss = gridColsInView[0];
                    posi = visDispOrderCols.IndexOf(poss);
                    for (; posi < visDispOrderCols.Count; posi++)
                    {
                        if (remWidth < 0)
                        {
                            break;
                        }
                        poss = visDispOrderCols[posi];
                        remWidth -= this.Grid.Columns[poss].Width;
                    }
                    // When the walk runs past the last visible column, no scroll position is found
                    // and the grid is only refreshed.
                    if (posi < visDispOrderCols.Count)
                    {
                        HScrollGrid(visDispOrderCols[posi]);
                    }
                    else
                    {
                        SafeGridRefresh();
                    }
                }
            }
            else
            {
                SafeGridRefresh();
            }
        }

        /// <summary>
        /// Column 0 is always listed first, whatever its visibility. The rest follow by chaining
        /// FindNextVisibleDisplayedColumn from it, and the loop ends only when that call returns
        /// -1.
        /// </summary>
        private List<int> VisibleGridColumnsInDisplayOrder()
        {
            List<int> result;
            int i;

            result = new List<int>();

            i = 0;
            result.Add(i);
            while (true)
            {
                i = m_dphyMgr.FindNextVisibleDisplayedColumn(i, 1);
                if (i == -1)
                {
                    break;
                }
                result.Add(i);                
            }

            return result;
        }

        private List<int> GridColumnsInView()
        {
            List<int> result;
            int firstColInx;
            int colCount;

            int tgtColInx;

            result = new List<int>();

            firstColInx = Grid.FirstDisplayedScrollingColumnIndex;
            // The count is one fewer than DisplayedColumnCount(false), which counts only fully
            // shown columns. For example, 5 fully shown columns give up to 4 indexes, starting at
            // the first scrolling column and stepping through visible columns. A count of 1 or
            // less gives an empty list.
            colCount = Grid.DisplayedColumnCount(false) - 1;

            if (colCount > 0)
            {
                tgtColInx = firstColInx;
                result.Add(tgtColInx);
                for (int i = 1; i < colCount; i++)
                {
                    tgtColInx = m_dphyMgr.FindNextVisibleDisplayedColumn(tgtColInx, 1);
                    if (tgtColInx == -1)
                    {
                        break;
                    }
                    result.Add(tgtColInx);
                }     
            }

            return result;
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// In virtual mode every cell's value is fetched from m_dphyMgr by grid row and column each
        /// time the grid needs it, so nothing is stored in the cells.
        /// </summary>
        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            e.Value = m_dphyMgr.GetCellData(e.RowIndex, e.ColumnIndex);
        }

        private void Grid_RowHeightInfoNeeded(object sender, DataGridViewRowHeightInfoNeededEventArgs e)
        {
            // Row heights are measured with the numeric font at the current option size, and a new
            // Font is built on every call.
            Font f = new Font(m_numericFontName, m_options.m_fontSize, FontStyle.Regular, GraphicsUnit.Pixel, (byte)0);

            e.Height = m_dphyMgr.GetRowHeight(e.RowIndex, f, false);
        }

        /// <summary>
        /// Handles each press on the grid. It records the hit and maps the row to a record, then
        /// resets the scheduled selection, scheduled drag and dragged columns. After that it picks
        /// columns or rows according to the button, the area hit and the modifier keys held.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseEventArgs e)
        {
            int ci;
            int startDi;
            int endDi;
            int incDi;
            bool hitShift;
            bool alreadySelected;

            hitShift = ((Control.ModifierKeys & Keys.Shift) != 0);

            m_mouseDownHTI = this.Grid.HitTest(e.X, e.Y);
            m_currentCellRecInx = m_dphyMgr.GridRowInxToRecInx(m_mouseDownHTI.RowIndex);
            // Row 0 keeps its column index even without a record behind it. Any other row with no
            // record leaves no current column.
            if (m_mouseDownHTI.RowIndex > 0 && m_currentCellRecInx == -1) // Row 0 is the packet header...
            {
                m_currentCellColInx = -1;
            }
            else
            {
                m_currentCellColInx = m_mouseDownHTI.ColumnIndex;
            }

            m_scheduleColSel = -1;
            m_scheduleColDrag = -1;
            m_dragColumns = null;

            if (e.Button == MouseButtons.Right)
            {
                // Right-clicking a header that is not already selected makes it the only selected
                // column. Right-clicking inside an existing selection keeps the whole selection
                // for the menu.
                if (m_mouseDownHTI.Type == DataGridViewHitTestType.ColumnHeader)
                {
                    if (m_dphyMgr.GetSelectedCols().Contains(m_mouseDownHTI.ColumnIndex) == false)
                    {
                        ClearSelection();
                        SelectColumn(m_mouseDownHTI.ColumnIndex, true);
                    }
                }
                // The menu Grid_CellContextMenuStripNeeded chooses for the cell under the mouse becomes
                // the grid's menu, which opens as the button goes up: Mono never raises that event, and
                // on .NET the strip it gives, the same one, wins over the grid's.
                DataGridViewCellContextMenuStripNeededEventArgs menuArgs = new DataGridViewCellContextMenuStripNeededEventArgs(m_mouseDownHTI.ColumnIndex, m_mouseDownHTI.RowIndex);
                // For a press on empty grid area the handler is not called and the args keep no
                // strip, so the grid is left without a context menu.
                if (m_mouseDownHTI.Type != DataGridViewHitTestType.None)
                    Grid_CellContextMenuStripNeeded(Grid, menuArgs);
                Grid.ContextMenuStrip = menuArgs.ContextMenuStrip;
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (m_mouseDownHTI.Type == DataGridViewHitTestType.ColumnHeader)
                {
                    if (hitShift == true)
                    {
                        int tgtUnselectedColInx;
                        int tgtUnselectedDisplayInx;

                        // Shift-click selects a range anchored at m_firstSelectedColumn, or only
                        // the clicked column when there is no anchor. The walk steps through
                        // display indexes from the anchor to the clicked column in either
                        // direction, selecting only visible columns. For example, with the anchor
                        // at display 2 and a click at display 5, displays 2, 3, 4 and 5 are
                        // selected. The anchor itself is not moved, so further Shift-clicks stay
                        // anchored at the same column.
                        tgtUnselectedColInx = m_firstSelectedColumn;

                        if (tgtUnselectedColInx == -1)
                        {
                            tgtUnselectedColInx = m_mouseDownHTI.ColumnIndex;
                        }
                        startDi = Grid.Columns[tgtUnselectedColInx].DisplayIndex;

                        tgtUnselectedDisplayInx = Grid.Columns[m_mouseDownHTI.ColumnIndex].DisplayIndex;
                        endDi = tgtUnselectedDisplayInx;
                        incDi = (endDi >= startDi) ? 1 : -1;

                        ClearSelection();
                        while (true)
                        {
                            ci = m_dphyMgr.DisplayIndexToColInx(startDi);
                            if (ci >= 0)
                            {
                                if (m_dphyMgr.GetColVisible(ci) == true)
                                {
                                    SelectColumn(ci, true);
                                }
                            }
                            if (startDi == endDi)
                            {
                                break;
                            }
                            startDi += incDi;
                        }
                    }
                    else
                    {
                        alreadySelected = m_dphyMgr.GetColSelected(m_mouseDownHTI.ColumnIndex);
                        // Ctrl-click toggles just the clicked column and keeps the rest of the
                        // selection and the anchor.
                        if ((Control.ModifierKeys & Keys.Control) != 0)
                        {
                            SelectColumn(m_mouseDownHTI.ColumnIndex, !alreadySelected);
                        }
                        else if (alreadySelected == true)
                        {
                            // Plain-clicking a column that is already selected only schedules the
                            // change. Grid_MouseUp then makes it the sole selection, unless
                            // Grid_MouseMove cancels it first, so the whole selected group can
                            // still be dragged.
                            m_scheduleColSel = m_mouseDownHTI.ColumnIndex;
                        }
                        else
                        {
                            ClearSelection();
                            m_firstSelectedColumn = m_mouseDownHTI.ColumnIndex;
                            SelectColumn(m_mouseDownHTI.ColumnIndex, true);
                        }
                    }
                    // Every left-click on a header fills m_dragColumns with the selected columns
                    // in visible order. The arrow keys in HandleKeyPress and Grid_MouseUp move
                    // this set.
                    m_dragColumns = m_dphyMgr.GetSelectedColsInVisibleOrder();
                    m_dragTimer.Start();
                    for (int i = 0; i < m_dragColumns.Count; i++)
                    {
                        // Frozen columns move REALLY fast
                        if (this.Grid.Columns[m_dragColumns[i]].Frozen == true)
                        {
                            m_dragTimer.Stop();
                            break;
                        }
                    }
                    SafeGridRefresh();
                }
                else if (m_mouseDownHTI.Type == DataGridViewHitTestType.Cell && m_mouseDownHTI.ColumnIndex == 0)
                {
                    // A click in a column 0 cell selects rows by record index. With Shift held and
                    // an existing start above 0, the start is kept and the end becomes the clicked
                    // record. The end can then fall before the start, and Ctrl+C treats that as no
                    // copy region.
                    int posStart = m_dphyMgr.GetRowSelectStart();
                    ClearSelection();
                    if (posStart > 0 && hitShift == true)
                    {
                        int posREnd = m_dphyMgr.GridRowInxToRecInx(m_mouseDownHTI.RowIndex);
                        m_dphyMgr.SetRowSelectStart(posStart);
                        m_dphyMgr.SetRowSelectEnd(posREnd);
                    }
                    else
                    {
                        int posR = m_dphyMgr.GridRowInxToRecInx(m_mouseDownHTI.RowIndex);
                        m_dphyMgr.SetRowSelectStart(posR);
                        m_dphyMgr.SetRowSelectEnd(posR);
                    }
                }
                else if (m_mouseDownHTI.Type == DataGridViewHitTestType.Cell)
                {
                    ClearSelection();
                }
                else if (m_mouseDownHTI.Type == DataGridViewHitTestType.None)
                {
                    // A press on empty area clears the selection and returns without updating the
                    // cursor status or repainting.
                    ClearSelection();
                    return;
                }
            }
            UpdateCursorStatusGrid();
            this.Refresh();
        }

        /// <summary>
        /// Moves the given columns as one block so that the first starts at dstDisplayIndex,
        /// keeping their relative order. Targets below 1 or at or after the last display index are
        /// ignored, so nothing is ever moved into display slot 0. A null list changes nothing.
        /// </summary>
        private void MoveColumns(List<int> cols, int dstDisplayIndex)
        {
            int i;
            int ndisp;
            if (dstDisplayIndex < 1 || dstDisplayIndex >= this.Grid.Columns.Count - 1)
            {
                return;
            }

            if (cols != null)
            {
                int countUnder;
                // If we are moving columns to the right, we must adjust the insert point to account for the columns
                // that are being moved to the left comprising the selecting set
                countUnder = 0;
                for (i = 0; i < cols.Count; i++)
                {
                    if (this.Grid.Columns[cols[i]].DisplayIndex < dstDisplayIndex)
                    {
                        countUnder++;
                    }
                }
                // Each moved column that sits before the target frees one slot once it is taken
                // out, so the target shifts left by that count.
                dstDisplayIndex -= countUnder;

                m_changingDisplayIndex = true;

                ndisp = this.Grid.Columns.Count - 1;
                // Each column is first parked at the last display index and then inserted at the
                // target, both in reverse list order. Each insert pushes the columns already
                // placed one slot to the right, so the block keeps its order.
                for (i = cols.Count - 1; i >= 0; i--)
                {
                    this.Grid.Columns[cols[i]].DisplayIndex = ndisp;
                }
                for (i = cols.Count - 1; i >= 0; i--)
                {
                    this.Grid.Columns[cols[i]].DisplayIndex = dstDisplayIndex;
                }
                m_changingDisplayIndex = false;
                SafeGridRefresh();
                // Setting one column's DisplayIndex shifts others, so after the moves every
                // column's display index is copied back to the manager, not only the moved ones.
                for (i = 0; i < this.Grid.Columns.Count; i++)
                {
                    m_dphyMgr.SetColDisplayIndex(i, this.Grid.Columns[i].DisplayIndex);
                }                
            }
        }

        private void Grid_MouseUp(object sender, MouseEventArgs e)
        {
            // A selection scheduled in Grid_MouseDown and not canceled by mouse movement is
            // applied here. The column becomes the only selection and the new Shift-range anchor.
            if (m_scheduleColSel >= 0)
            {
                int sel;
                sel = m_scheduleColSel;
                ClearSelection();
                m_firstSelectedColumn = sel;
                SelectColumn(sel, true);
                this.Refresh();
            }
            // A scheduled drag target of 0 or more moves the columns collected at mouse down to
            // that display index.
            if (m_scheduleColDrag >= 0)
            {
                MoveColumns(m_dragColumns, m_scheduleColDrag);
            }
        }
        /// <summary>
        /// Selects records 1 through GetRecInxCount() minus 1, leaving record 0 out. For example,
        /// 50 records give a selection from 1 to 49.
        /// </summary>
        private void SelectAll()
        {
            int numRows;
            int recInxCnt;

            ClearSelection();

            numRows = m_dphyMgr.GetLogRowCount();
            recInxCnt = m_dphyMgr.LogRowInxToRecInx(numRows - 1);

            recInxCnt = m_dphyMgr.GetRecInxCount();
            m_dphyMgr.SetRowSelectStart(1);
            m_dphyMgr.SetRowSelectEnd(recInxCnt - 1);
            UpdateDisplay(false, false);
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse movement cancels a pending single-column selection, so dragging from an
            // already selected column keeps the whole group selected. The pointer position is kept
            // in m_mouseX and m_mouseY.
            m_scheduleColSel = -1;
            m_mouseX = e.X;
            m_mouseY = e.Y;
        }



    }
}
