/*
 * Builds and wires up the disassembly window. The constructor only stores the parent form and the
 * preprocessor control form; Init must run afterwards. Init creates the decode data and its
 * manager, hooks up the cursor panel, tab control, filter and search grids, sizes the list and
 * status grids, applies options and menus, and only then marks the form initialized so
 * UpdateColors can act. XferSettings reads or writes window placement, options, cursor enables and
 * the manager's settings in one fixed order, which loading and saving share. Column looks come
 * from the manager's per-column descriptors, and context menus are built from parallel text and
 * shortcut arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

using BelriTia;
using CustomControls;
using DPhyDecoderHS;
using static DPhyDecoderHS.RPCDefs;

namespace Disassembly
{
    public unsafe partial class DisassemblyForm : Form
    {

        #region Init Tables
        /// <summary>
        /// Page orientation for PDF export, set to landscape to begin with.
        /// </summary>
        public bool m_exportPdfLandscape = true;

        private System.Windows.Forms.Timer m_writeFileTimer = new System.Windows.Forms.Timer();
        private string m_threadFn = "";

        public int[] m_writeMemDecodeFormats = new int[] { 14, 30, 46, 62, 13, 29, 12, 44, 28, 11 };
        public string[] RAW_DECODE_NAMES = new string[] { "Bayer GRBG", "Bayer RGGB", "Bayer BGGR", "Bayer GBRG", "Monochrome" };

        private FrameDisplay m_frameDisp = new FrameDisplay();

        /// <summary>
        /// These start as empty arrays, not null, so their length is zero before any frames are
        /// known.
        /// </summary>
        private double[] m_frameTime = new double[0];
        private bool[] m_videoRowSel = new bool[0];

        DisassemblyOptions m_options = new DisassemblyOptions();

        /// <summary>
        /// UpdateColumnProperties gives symbolic-radix columns the text font and every other column
        /// the fixed-width numeric font.
        /// </summary>
        string m_textFontName = "Arial";
        string m_numericFontName = "Courier New";
        string m_hdrFontName = "Microsoft Sans Serif";

        /// <summary>
        /// Init attaches DragTimerTick and sets a 100 ms interval; Init does not start this timer.
        /// </summary>
        private System.Windows.Forms.Timer m_dragTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer m_initTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// -1 means nothing is scheduled. ClearColSelection puts both fields back to -1.
        /// </summary>
        private int m_scheduleColSel = -1;
        private int m_scheduleColDrag = -1;

        private ContextMenuStrip m_radixStrip = new ContextMenuStrip();
        private ContextMenuStrip m_columnStrip = new ContextMenuStrip();
        private ContextMenuStrip m_filterSubStrip = new ContextMenuStrip();
        private ContextMenuStrip m_radixTimeStrip = new ContextMenuStrip();

        /// <summary>
        /// -1 means no column is selected; ClearColSelection restores this value.
        /// </summary>
        private int m_firstSelectedColumn = -1;
        /// <summary>
        /// Stays -1 until InitVideoGrid sets it to 11, the position of "View" in that method's
        /// column names.
        /// </summary>
        private int m_videoGridFrameDisplayCol = -1;
        private object m_updateLock = new object();

        public DisassemblyForm(Form parent, DPhyDecoderHS.DPhyDecoderHSCtlForm dphyPreprocCtlForm)
        {
            InitializeComponent();
            // Runs after the designer code so the laid-out control sizes are kept instead of being
            // rescaled to the system font or DPI. Everything else is set up later by Init.
            this.AutoScaleMode = AutoScaleMode.None;
            m_parent = parent;
            m_preprocCtrlForm = dphyPreprocCtlForm;
        }
        /// <summary>
        /// The settings the video and packets grids share: a read-only, bound list of one-line rows
        /// with no row headers, sized to its cells.
        /// </summary>
        private static void InitListGrid(DataGridView grid)
        {
            // Rows come from bound data, not from CellValueNeeded callbacks.
            grid.VirtualMode = false;
            grid.ReadOnly = true;
            grid.ScrollBars = ScrollBars.Vertical;
            grid.DoubleBuffered(true);
            grid.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            grid.MultiSelect = false;
            // Columns size themselves to their content, but rows keep the fixed template height
            // set below.
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            // + 5: Mono draws a cell's text only if the font's whole line fits the cell.
            grid.RowTemplate.Height = grid.DefaultCellStyle.Font.Height + 5;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.AllowUserToOrderColumns = false;
            grid.ShowCellToolTips = false;
            grid.BorderStyle = BorderStyle.None;
            grid.RowHeadersVisible = false;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            grid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // The caller starts from an empty column set, so the columns InitVideoGrid styles
            // exist only after BuildVideoGridDataTable runs.
            grid.Columns.Clear();
        }
        public void InitVideoGrid()
        {
            // The loop below looks up column positions in this array, so the order here must match
            // the column order BuildVideoGridDataTable creates.
            string[] vidCols = { "Frame", "Sel", "Time", "VC", "Type", "HAct", "VAct", "Complete", "LineTime", "FrameTime", "Hz", "View" };
            // Index 11 is "View", the last entry of vidCols.
            m_videoGridFrameDisplayCol = 11;

            InitListGrid(videoGrid);
            videoGrid.MouseDown += new MouseEventHandler(VideoGridMouseDown);
            videoGrid.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            videoGrid.AllowUserToResizeColumns = false;
            // Must come after InitListGrid has cleared the columns and before the styling loop,
            // which only sees the columns this call creates.
            BuildVideoGridDataTable();

            for (int i = 0; i < videoGrid.ColumnCount; i++)
            {
                DataGridViewColumn col = videoGrid.Columns[i];
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                col.DefaultCellStyle.WrapMode = DataGridViewTriState.False;

                // The Complete, Sel, VC and View columns are centered, and every other column is
                // right-aligned. For example, "Time" at index 2 matches none of the four lookups
                // and ends up right-aligned.
                if (i == Array.IndexOf(vidCols, "Complete") ||
                    i == Array.IndexOf(vidCols, "Sel")   ||
                    i == Array.IndexOf(vidCols, "VC") ||
                    i == Array.IndexOf(vidCols, "View"))
                {
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                }
                else
                {
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }

                // The Frame column and the View column get header-like colors: the header
                // background scaled by 1.2 and the header foreground.
                if (i == 0 || i == m_videoGridFrameDisplayCol)
                {
                    col.DefaultCellStyle.BackColor = Clr.ScaleClr(Clr.GridHdrBgClr, 1.2);
                    col.DefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
                }
            }

            RefreshVideoGrid();
        }
        public void InitGridFields()
        {
            // Both the filter grid and the search grid get the same field list, made of the names
            // of every field in the "All" category. Lookups of symbolic values for a field are
            // passed on to the manager.
            List<ColDesc> filterFields = m_dphyMgr.GetFieldsInCategory("All", true, false);
            List<string> filterFieldNames = new List<string>();
            foreach (ColDesc f in filterFields)
            {
                filterFieldNames.Add(f.name);
            }

            filterGrid.SetFields(filterFieldNames);
            searchGrid.SetFields(filterFieldNames);

            filterGrid.SetFieldValuesDelegate(m_dphyMgr.GetSymbolicFieldValues);
            searchGrid.SetFieldValuesDelegate(m_dphyMgr.GetSymbolicFieldValues);
        }
        public void Init(string title, Icon icon, bool dpi96)
        {
            Text = title;

            // Taking the debug page's parent away removes it from the tab control.
            debugPage.Parent = null;

            // The data object must be attached to the manager before m_dphyMgr.Init binds the
            // manager to Grid.
            m_dphyData = new DPhyData();


            m_dphyMgr = new DPhyMgr();
            m_dphyMgr.m_dphyData = m_dphyData;
            m_dphyMgr.Init(Grid, dpi96);


            cursorPanel.SetDPI96(dpi96);

            cursorPanel.PosChangedEvent += new PosChangedEventHandler(CursorPanel_PosChanged);
            cursorPanel.SetCursorPositionToTipTextCallback(CursorPanelToolTipCallback);
            // Cursor 0 is the one mirrored by trigCheck below. It is enabled here before the check
            // boxes are synced.
            cursorPanel.SetCursorEn(0, true);

            m_customTabCtrl = tabCtrl;
            m_customTabCtrl.collapseEvent += new CustomTabControl.CollapseEventHandler(TabCollapseEvent);

            // Runs after the manager exists, and before the other grids and InitGridFields, which
            // read from the manager.
            InitGrid();

            InitVideoGrid();
            InitPacketsGrid();
            InitStatusGrid();
            InitCursorStatusGrid();

            filterGrid.Init("Terminal");
            filterGrid.SetNotify(FilterGridNotifyEvent);
            filterGrid.LostFocus += new EventHandler(filterGrid_LostFocus);
            filterGrid.CellEnter += new DataGridViewCellEventHandler(filterGrid_CellEnter);

            searchGrid.Init("Terminal");
            searchGrid.SetNotify(SearchGridNotifyEvent);
            searchGrid.LostFocus += new EventHandler(searchGrid_LostFocus);
            searchGrid.CellEnter += new DataGridViewCellEventHandler(searchGrid_CellEnter);
            InitGridFields();
            SetDisassemblyOptions();

            SetControlState();

            FilterListBox.CheckOnClick = true;
            FilterListBox.MultiColumn = false;

            DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // The font size is clamped to the up-down control's range first, because NumericUpDown
            // throws ArgumentOutOfRangeException for a Value outside Minimum..Maximum.
            Util.Clip((int)FontSizeUpDown.Minimum, (int)FontSizeUpDown.Maximum, ref m_options.m_fontSize);
            FontSizeUpDown.Value = m_options.m_fontSize;

            // The check boxes mirror the panel: cursors 1 and 2 map to their own boxes, and cursor
            // 0 maps to the trigger box.
            cursor1Check.Checked = cursorPanel.GetCursorEn(1);
            cursor2Check.Checked = cursorPanel.GetCursorEn(2);
            trigCheck.Checked = cursorPanel.GetCursorEn(0);
            UpdateCursorPos();

            // Records the designer's gap between the grid and the tab control. Form_Resize keeps
            // this gap when it changes the grid height.
            m_GridToTabCtrlDist = tabCtrl.Top - Grid.Bottom;

            FilterApplyButton.Enabled = false;

            // Reinitializes the manager instance, reapplies options and reprocesses the data, so
            // the grid shows the current standard before the menus and colors are applied.
            StandardChanged();

            InitMenus(disassemblyMenuStrip);

            // Must be set before UpdateColors, which returns at once while m_initialized is false.
            m_initialized = true;
            UpdateColors();

            m_dragTimer.Tick += new EventHandler(DragTimerTick);
            m_dragTimer.Interval = 100;
        }
        private void InitMenus(MenuStrip strip)
        {
            // Same renderer settings as BuildContextMenu: no highlight on the top edge and a
            // 2-pixel highlight on the bottom edge.
            strip.Renderer = new CustomProfessionalRenderer();

            CustomProfessionalRenderer r = ((CustomProfessionalRenderer)strip.Renderer);
            r.topEdgeHiliteWidth = 0.0f;
            r.bottomEdgeHiliteWidth = 2.0f;

            SetMenuColors(strip);
        }
        private void SetMenuColors(MenuStrip strip)
        {
            strip.BackColor = Clr.MenuBgClr;

            ToolStripItemCollection menus = strip.Items;
            for (int i = 0; i < menus.Count; i++)
            {
                // Casts directly, so every top-level item must be a ToolStripMenuItem.
                // Second-level items are type-checked, so separators are skipped. Only these two
                // levels get colored.
                ToolStripMenuItem item = (ToolStripMenuItem)menus[i];
                item.BackColor = Clr.MenuItemBgClr;
                item.ForeColor = Clr.MenuItemFgClr;

                ToolStripDropDownMenu menu = (ToolStripDropDownMenu)item.DropDown;
                menu.ShowCheckMargin = false;

                ToolStripItemCollection items = menu.Items;
                for (int j = 0; j < items.Count; j++)
                {
                    if (items[j] is ToolStripMenuItem)
                    {
                        ToolStripMenuItem item2 = (ToolStripMenuItem)items[j];
                        item2.BackColor = Clr.MenuItemBgClr;
                        item2.ForeColor = Clr.MenuItemFgClr;
                    }
                }
            }
        }
        #endregion

        #region Events and Callbacks
        // called after the standard has been changed
        public void StandardChanged()
        {
            // The instance is rebuilt first, then the options are pushed to it, then the data is
            // processed and displayed again with all three flags set.
            m_dphyMgr.InitInstance(false);

            SetDisassemblyOptions();
            ProcessAndDisplayData(true, true, true);
        }
        #region Memory Access
        public DisassemblyForm Dup()
        {
            return null;
        }

        #endregion
        #region Save/Export
        public void XferSettings(int version, SerialCfg cfg, bool toFile, bool appSettings)
        {
            // Loading and saving run the same sequence of transfers: window state, Left, Top,
            // Width, Height, options, three cursor enables, then the manager's settings. A change
            // to one direction must be made to the other too.
            if (!toFile)
            {
                FormWindowState state = WindowState;
                cfg.XferFrom<FormWindowState>(ref state);
                // A saved minimized state is restored as Normal, so loading settings never opens
                // the window minimized.
                if (state == FormWindowState.Minimized)
                    state = FormWindowState.Normal;
                WindowState = state;

                int left = Left;
                cfg.XferFrom<int>(ref left);
                Left = left;

                int top = Top;
                cfg.XferFrom<int>(ref top);
                Top = top;

                int width = Width;
                cfg.XferFrom<int>(ref width);
                Width = width;

                int height = Height;
                cfg.XferFrom<int>(ref height);
                Height = height;
            }
            else
            {
                // The form is restored before saving, so the stored position and size are those of
                // the normal window, not the minimized one.
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Normal;

                cfg.XferTo<FormWindowState>(WindowState);
                cfg.XferTo<int>(Left);
                cfg.XferTo<int>(Top);
                cfg.XferTo<int>(Width);
                cfg.XferTo<int>(Height);
            }

            // Copies the current UI choices into m_options so the saved options match what is on
            // screen.
            if (toFile)
                GetDisassemblyOptions(false);

            cfg.Xfer<DisassemblyOptions>(ref m_options);

            bool cursorEn = false;
            // Index 0 is the trigger cursor and 1 and 2 are the two cursors, in that order in both
            // directions.
            for (int i = 0; i < 3; i++)
            {
                if (toFile)
                {
                    cfg.XferTo<bool>(cursorPanel.GetCursorEn(i));
                }
                else
                {
                    cfg.XferFrom<bool>(ref cursorEn);
                    cursorPanel.SetCursorEn(i, cursorEn);
                }
            }

            m_dphyMgr.XferSettings(version, cfg, toFile, appSettings);

            // Before Init has run, the controls are not synced here; Init reads the cursor enables
            // into the check boxes itself.
            if (!toFile && m_initialized)
            {
                cursor1Check.Checked = cursorPanel.GetCursorEn(1);
                cursor2Check.Checked = cursorPanel.GetCursorEn(2);
                trigCheck.Checked = cursorPanel.GetCursorEn(0);
                SetDisassemblyOptions();
            }
        }
        /// <summary>
        /// Builds tab-separated text: one line of column names, one line of radix labels, then one
        /// line per log row from logRowStart up to but not including logRowEnd. Only visible
        /// columns are included, in column-index order. If logRowStart &gt;= logRowEnd, only the
        /// two header lines are copied.
        /// </summary>
        public void CopyRowsToClipboard(int logRowStart, int logRowEnd)
        {
            string s = "";
            string str;
            int len;

            for (int i = 0; i < Grid.Columns.Count; i++)
            {
                if (Grid.Columns[i].Visible)
                {
                    // The pixel width is turned into a character count for padding. For example, a
                    // 70-pixel column with m_charWidth 10 gives 70 / 7 = 10 characters.
                    len = (int)(m_dphyMgr.GetColWidth(i) / (0.7 * m_dphyMgr.m_charWidth));
                    str = Grid.Columns[i].Name;
                    s = s + m_dphyMgr.SpacePadString(str, len) + "\t";
                }
            }
            s += "\n";

            for (int i = 0; i < Grid.Columns.Count; i++)
            {
                if (Grid.Columns[i].Visible)
                {
                    len = (int)(m_dphyMgr.GetColWidth(i) / (0.7 * m_dphyMgr.m_charWidth));
                    str = m_dphyMgr.GetRadixCellData(i);
                    s = s + m_dphyMgr.SpacePadString(str, len) + "\t";
                }
            }
            s += "\n";

            for (int i = logRowStart; i < logRowEnd; i++)
            {
                for (int j = 0; j < Grid.Columns.Count; j++)
                {
                    if (Grid.Columns[j].Visible)
                    {
                        len = (int)(m_dphyMgr.GetColWidth(j) / (0.7 * m_dphyMgr.m_charWidth));
                        str = m_dphyMgr.GetLogCellText(i, j);
                        s = s + m_dphyMgr.SpacePadString(str, len) + "\t";
                    }
                }
                s += "\n";
            }
            Clipboard.Clear();
            Clipboard.SetText(s);
        }
        #endregion
        private void filterGrid_LostFocus(object sender, System.EventArgs e)
        {
        }
        private void filterGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Entering any filter cell enables Apply, which Init turned off.
            FilterApplyButton.Enabled = true;
        }
        private void searchGrid_LostFocus(object sender, System.EventArgs e)
        {
        }
        private void searchGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            SearchApplyButton.Enabled = true;
        }

        private void Form_Resize(object sender, System.EventArgs e)
        {
            // Layout is skipped while minimized, when the client area has no usable height.
            if (WindowState != FormWindowState.Minimized)
            {
                cursorPanel.Refresh();

                // The grid's height absorbs the resize, keeping the recorded gap above the tab
                // control. The scroll bar and cursor panel are then set to the same height so they
                // stay aligned with the grid.
                Grid.Height = tabCtrl.Top - m_GridToTabCtrlDist - Grid.Top;
                vScrollBar.Height = Grid.Height;
                cursorPanel.Height = Grid.Height;

                SafeGridRefresh();
            }
        }
        public bool ProcessKey(Keys keyData)
        {
            // Clears the status text on every key. The form's own handler gets the key first;
            // unhandled keys go to the main form's ProcessCmdKey, and its result becomes this
            // method's result.
            Status("");
            bool isKeyConsumed = false;

            if (HandleKeyPress(keyData))
            {
                isKeyConsumed = true;
            }
            else
            {
                isKeyConsumed = G.mainFrm.ProcessCmdKey(keyData);
            }
            return isKeyConsumed;
        }
        public void TabCollapseEvent(bool collapsed)
        {
            // Re-runs the resize layout so the grid fills or gives up the space the tab control
            // frees or takes. Form_Resize does not use its arguments, so nulls are passed.
            Form_Resize(null, null);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            try
            {
                // wParam is read before base.WndProc handles the message. The high word of a
                // mouse-wheel wParam holds the signed wheel delta, so the sign of the low 32 bits
                // as an int gives the direction.
                int wParamVal = unchecked((int)m.WParam.ToInt64());

                base.WndProc(ref m);
                if (m.Msg == 0x20A)//Mouse wheel
                {
                    // A negative delta (wheel turned toward the user) scrolls down 11 rows from
                    // the first row in view; a positive delta scrolls up 11 rows.
                    if (wParamVal < 0)
                        VScrollGrid(FirstRowInView() + 11);
                    else
                        VScrollGrid(FirstRowInView() - 11);
                }
            }
            catch
            {
            }
        }
        public override bool PreProcessMessage(ref Message msg)
        {
            return base.PreProcessMessage(ref msg);
        }
        //================================================================================
        // Input Handling
        //================================================================================
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Every command key is routed through ProcessKey instead of the base handling.
            return ProcessKey(keyData);
        }
        #region Init Funcs
        private void InitContextMenus()
        {
            // The radix menu has no shortcuts. The column menu's keys are matched to its strings
            // by index.
            BuildContextMenu(m_radixStrip, m_radixMenuStrings, null, radixMenu_Click);
            BuildContextMenu(m_columnStrip, m_columnMenuStrings, m_columnMenuKeys, columnMenu_Click);
        }
        #endregion
        #region Update Funcs
        public void UpdateAllColumnProperties(bool autoUpdateWidth)
        {
            for (int i = 0; i < Grid.Columns.Count; i++)
            {
                UpdateColumnProperties(i, autoUpdateWidth);
            }
        }
        private void UpdateColumnProperties(int colInx, bool autoUpdateWidth)
        {
            UpdateColumnProperties(m_dphyMgr.GetColDesc(colInx), autoUpdateWidth);
        }
        private void UpdateColumnProperties(ColDesc desc, bool autoUpdateWidth)
        {
            if (desc == null)
            {
                return;
            }

            int colInx = desc.columnIndex;
            DataGridViewColumn col = Grid.Columns[colInx];

            // Both symbolic radixes use the text font and all others use the numeric font. The
            // size is in pixels, so m_fontSize is a pixel height.
            if (desc.radix == Radix.SymDef || desc.radix == Radix.SymFile)
                col.DefaultCellStyle.Font = new Font(m_textFontName, m_options.m_fontSize, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            else
                col.DefaultCellStyle.Font = new Font(m_numericFontName, m_options.m_fontSize, FontStyle.Regular, GraphicsUnit.Pixel, 0);

            // When asked, the manager recomputes the width first, and the column then takes
            // whatever width the manager holds.
            if (autoUpdateWidth)
                m_dphyMgr.UpdateColWidth(colInx);

            col.Width = m_dphyMgr.GetColWidth(colInx);
            col.Visible = m_dphyMgr.GetColVisible(colInx);
            col.ReadOnly = m_dphyMgr.GetColReadOnly(colInx);

            // The flag is true only while DisplayIndex is being set from the manager's stored
            // order.
            m_changingDisplayIndex = true;
            col.DisplayIndex = m_dphyMgr.GetColDisplayIndex(colInx);
            m_changingDisplayIndex = false;

            // 1 gives right alignment, 2 gives center, and any other value gives left. Every
            // choice is top-aligned.
            int alignment = m_dphyMgr.GetFieldAlignment(desc);
            if (alignment == 1) //right
                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;
            else if (alignment == 2) // center
                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
            else
                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
        }
        public string CursorPanelToolTipCallback(object logRow)
        {
            // logRow must be a boxed int, or the cast throws. The tooltip shows the record index
            // that log row maps to.
            return m_dphyMgr.LogRowInxToRecInx((int)logRow).ToString() ;
        }
        #endregion
        #region Grid Helper Funcs
        public Color GetColBgColor(int colInx)
        {
            m_dphyMgr.GetColDesc(colInx);
            return Clr.GridBg1Clr;
        }
        private void ClearRowSelection()
        {
            // An empty row selection is stored as start and end both 0.
            m_dphyMgr.SetRowSelectStart(0);
            m_dphyMgr.SetRowSelectEnd(0);
        }
        private void ClearColSelection()
        {
            for (int i = 0; i < m_dphyMgr.GetColCount(); i++)
            {
                m_dphyMgr.SetColSelected(i, false);
            }
            // Along with the per-column flags, the first-selected marker, the scheduled selection
            // and drag, and the dragged-column list are all reset.
            m_firstSelectedColumn = -1;

            m_scheduleColSel = -1;
            m_scheduleColDrag = -1;
            m_dragColumns = null;
        }
        private void ClearSelection()
        {
            ClearRowSelection();
            ClearColSelection();
        }
        private void SelectColumn(int colInx, bool select)
        {
            // Column 0 and negative indexes are ignored, so column 0 can never be selected.
            if (colInx <= 0)
            {
                return;
            }

            m_dphyMgr.SetColSelected(colInx, select);
        }
        #endregion
        #region Context Menus
        public ToolStripItem BuildToolStripItem(string itemName, Keys shortcut, EventHandler handler)
        {
            // An empty name yields null, which callers skip. "-" yields a separator, which ignores
            // the shortcut and handler.
            if (itemName == "")
                return null;
            else if (itemName == "-")
                return new ToolStripSeparator();

            ToolStripMenuItem mi = new ToolStripMenuItem();
            mi.Text = itemName;
            mi.Click += handler;
            mi.ShortcutKeys = shortcut;
            return mi;
        }
        private void BuildContextMenu(ContextMenuStrip strip, string[] strings, Keys[] shortcuts, EventHandler handler)
        {
            strip.Items.Clear();

            for (int i = 0; i < strings.Length; i++)
            {
                // When shortcuts is given, it must be at least as long as strings. For example,
                // m_columnMenuKeys pairs "Select All" at index 3 with Ctrl+A and "Next Search" at
                // index 18 with Ctrl+S.
                Keys shortcut = shortcuts != null ? shortcuts[i] : Keys.None;
                ToolStripItem item = BuildToolStripItem(strings[i], shortcut, handler);
                if (item != null)
                    strip.Items.Add(item);
            }

            strip.Renderer = new CustomProfessionalRenderer();

            CustomProfessionalRenderer r = ((CustomProfessionalRenderer)strip.Renderer);
            r.topEdgeHiliteWidth = 0.0f;
            r.bottomEdgeHiliteWidth = 2.0f;
        }
        private void AddContextSubMenu(ContextMenuStrip strip, string topMenuString, string[] strings, Keys[] shortcuts, EventHandler handler)
        {
            // Each top-level item whose text matches has its drop-down replaced. If no item
            // matches, the strip is left unchanged.
            for (int i = 0; i < strip.Items.Count; i++)
            {
                ToolStripMenuItem topMenuItem = strip.Items[i] as ToolStripMenuItem;
                if (topMenuItem != null && topMenuItem.Text == topMenuString)
                {
                    topMenuItem.DropDownItems.Clear();
                    for (int j = 0; j < strings.Length; j++)
                    {
                        Keys shortcut = shortcuts != null ? shortcuts[j] : Keys.None;
                        ToolStripItem item2 = BuildToolStripItem(strings[j], shortcut, handler);
                        if (item2 != null)
                            topMenuItem.DropDownItems.Add(item2);
                    }
                }
            }
        }
        public string[] m_radixMenuStrings = new string[] { "Hexadecimal", "Decimal", "Binary", "Symbolic (Default)", "Symbolic (File)", "-", "<New Symbolic File>", "-", "Relative to Start", "Relative to Previous", "Relative to Trigger", "Relative to Cursor1", "Relative to Cursor2" };
        private string[] m_columnMenuStrings = new string[] { "Configure Columns...","Delete Column(s)", "Restore Selected Column Width(s)", "Select All", "-", "Goto Cursor1", "Goto Cursor2", "Goto Trigger", "Goto...", "-", "Move Cursor1 Here", "Move Cursor2 Here", "-", "Search Frame Start", "Search Same Mnem", "Search Same Val", "Search Same Mnem and Val", "-", "Next Search", "Next Packet", "Next Frame Start", "Next Same Mnem", "Next Same Val", "Next Same Mnem and Val", "-", "Prev Search", "Prev Packet", "Prev Frame Start", "Prev Same Mnem", "Prev Same Val", "Prev Same Mnem and Val", "-", "Exclude All But Frame Start", "Exclude All But Same Mnem", "Exclude All But Same Val", "Exclude All But Same Mnem And Val", "-", "Modify Filter From Current Cell", "Modify Search From Current Cell" };
        /// <summary>
        /// Matched to m_columnMenuStrings by position, separators included; the final entry has no
        /// string to pair with.
        /// </summary>
        private Keys[] m_columnMenuKeys = new Keys[] { Keys.None, Keys.None, Keys.None, Keys.Control | Keys.A, Keys.None, Keys.Control | Keys.Space | Keys.ShiftKey | Keys.LButton, Keys.Control | Keys.Space | Keys.ShiftKey | Keys.RButton, Keys.Control | Keys.T, Keys.Control | Keys.G, Keys.None, Keys.None, Keys.None, Keys.None, Keys.Control | Keys.Alt | Keys.F, Keys.Control | Keys.Alt | Keys.M, Keys.Control | Keys.Alt | Keys.V, Keys.Control | Keys.Alt | Keys.B, Keys.None, Keys.Control | Keys.S, Keys.Control | Keys.P, Keys.Control | Keys.F, Keys.Control | Keys.M, Keys.Control | Keys.V, Keys.Control | Keys.B, Keys.None, Keys.Alt | Keys.S, Keys.Alt | Keys.P, Keys.Alt | Keys.F, Keys.Alt | Keys.M, Keys.Alt | Keys.V, Keys.Alt | Keys.B, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None };
        private string[] m_columnMenuAlternateStrings = new string[] { "Modify Search From Current Cell" };
        private string[] m_filterSubMenuStrings = new string[] { "Replace Filter Term", "Add OR Filter Term", "Add AND Filter Term" };
        private string[] m_searchSubMenuStrings = new string[] { "Replace Search Term", "Add OR Search Term", "Add AND Search Term" };
        #endregion
        private bool NeedHighlight(int rowIndex, int colIndex)
        {
            // No row is highlighted while the skipped-lines option is off.
            if (!m_options.m_displaySkippedLinesHighlight)
                return false;

            int logRowInx = m_dphyMgr.GridRowInxToLogRowInx(rowIndex);
            // Log rows 0 and 1 are never highlighted; every other row follows the manager's
            // per-row flag.
            if (logRowInx < 2)
                return false;

            bool highlight = m_dphyMgr.GetLogRowHighlight(logRowInx);
            return highlight;
        }
        private void InitStatusGrid()
        {
            // Both status grids use one shared row height so their rows line up. Mono draws a
            // cell's text only if a whole line of the font fits the row, so the row also grows to
            // the font's line height plus the cell's margins where the font is taller.
            statusGrid.DefaultCellStyle.Font = new Font("Terminal", 12, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            statusGrid.RowTemplate.Height = Math.Max(20, statusGrid.DefaultCellStyle.Font.Height + 5);
            // Seven fixed rows. Columns 0 and 1 size to their content, and column 2 takes the
            // remaining width.
            statusGrid.RowCount = 7;
            statusGrid.BorderStyle = BorderStyle.None;

            statusGrid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            statusGrid.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            statusGrid.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            statusGrid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            statusGrid.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }
        private void InitCursorStatusGrid()
        {
            cursorStatusGrid.DefaultCellStyle.Font = new Font("Microsoft Sans Serif", 16, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            // Uses the same row-height rule as statusGrid: at least 20 pixels, or the font height
            // plus 5.
            cursorStatusGrid.RowTemplate.Height = Math.Max(20, cursorStatusGrid.DefaultCellStyle.Font.Height + 5);
            cursorStatusGrid.RowCount = 1;
            cursorStatusGrid.ColumnCount = 4;
            cursorStatusGrid.BorderStyle = BorderStyle.None;

            cursorStatusGrid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            for (int i = 0; i < cursorStatusGrid.ColumnCount; i++)
            {
                cursorStatusGrid.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                // Four fixed 200-pixel columns in a single row.
                cursorStatusGrid.Columns[i].Width = 200;
            }
        }
        //================================================================================
        // Color schemes
        //================================================================================
        public void UpdateColors()
        {
            // Nothing runs until Init has set m_initialized, so early calls have no effect.
            if (!m_initialized)
                return;
            ColorMgr.UpdateColors(this);

            m_frameDisp.UpdateColors();
            Color formBgClr = BackColor;

            cursorStatusGrid.GridColor = Color.Black;
            cursorStatusGrid.BackgroundColor = formBgClr;
            cursorStatusGrid.ForeColor = Clr.FormFgClr;
            // Setting the selection background equal to the cell background keeps selected cells
            // looking unselected in these status and filter grids.
            cursorStatusGrid.DefaultCellStyle.BackColor = formBgClr;
            cursorStatusGrid.DefaultCellStyle.SelectionBackColor = formBgClr;

            statusGrid.GridColor = formBgClr;
            statusGrid.BackgroundColor = formBgClr;
            statusGrid.DefaultCellStyle.BackColor = formBgClr;
            statusGrid.DefaultCellStyle.SelectionBackColor = formBgClr;

            filterGrid.GridColor = formBgClr;
            filterGrid.BackgroundColor = formBgClr;
            filterGrid.DefaultCellStyle.BackColor = formBgClr;
            filterGrid.DefaultCellStyle.SelectionBackColor = formBgClr;

            // Only the grid lines and background of the search grid are set; its cell styles keep
            // whatever ColorMgr gave them.
            searchGrid.GridColor = formBgClr;
            searchGrid.BackgroundColor = formBgClr;

            // The main grid's colors and fonts are updated last, after the shared scheme has been
            // applied.
            UpdateGridColorsAndFonts();
        }

        #endregion
    }
}
