using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BelriTia;

namespace Disassembly
{
    partial class DisassemblyForm
    {
        /// <summary>
        /// Required designer variable. Dispose (DisassemblyForm.EventHandlers.cs) releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.disassemblyMenuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportAllToCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportSelectionToCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exportAllToPDFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportSelectionToPDFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.exportAllToPKTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportSelectionToPKTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.saveSelectionToCfgToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.trimDisassemblyToSelectedLinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearDisassemblyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.RunStopButton = new System.Windows.Forms.Button();
			this.ReanalyzeButton = new System.Windows.Forms.Button();
			this.configMnemButton = new System.Windows.Forms.Button();
			this.fontSizeLabel = new System.Windows.Forms.Label();
			this.FontSizeUpDown = new System.Windows.Forms.NumericUpDown();
			this.cursor1Check = new System.Windows.Forms.CheckBox();
			this.cursor2Check = new System.Windows.Forms.CheckBox();
			this.trigCheck = new System.Windows.Forms.CheckBox();
			this.cursorStatusGrid = new System.Windows.Forms.DataGridView();
			this.cursorStatusCurs1Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cursorStatusCurs2Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cursorStatusDeltaColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cursorStatusSelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Grid = new BelriTia.DataGridViewExt();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.cursorPanel = new CustomControls.CursorPanel();
			this.tabCtrl = new BelriTia.CustomTabControl();
			this.filterPage = new System.Windows.Forms.TabPage();
			this.FilterListBox = new CustomControls.FlickerFreeCheckedListBox();
			this.FilterSelectedButton = new System.Windows.Forms.RadioButton();
			this.ShowSelectedButton = new System.Windows.Forms.RadioButton();
			this.DisableButton = new System.Windows.Forms.RadioButton();
			this.SetAllButton = new System.Windows.Forms.Button();
			this.ClearAllButton = new System.Windows.Forms.Button();
			this.filterGrid = new CustomControls.FilterGrid();
			this.filterOpColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.filterFieldColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.filterCompColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.filterValueColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.FilterApplyButton = new System.Windows.Forms.Button();
			this.FilterClearButton = new System.Windows.Forms.Button();
			this.searchPage = new System.Windows.Forms.TabPage();
			this.searchGrid = new CustomControls.FilterGrid();
			this.searchOpColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.searchFieldColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.searchCompColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.searchValueColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.SearchApplyButton = new System.Windows.Forms.Button();
			this.SearchClearButton = new System.Windows.Forms.Button();
			this.NextSearchButton = new System.Windows.Forms.Button();
			this.PrevSearchButton = new System.Windows.Forms.Button();
			this.NextPktButton = new System.Windows.Forms.Button();
			this.PrevPktButton = new System.Windows.Forms.Button();
			this.HighlightCheckBox = new System.Windows.Forms.CheckBox();
			this.statusGrid = new System.Windows.Forms.DataGridView();
			this.statusNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.statusCountColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.statusPctColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.UpdateSearchCntButton = new System.Windows.Forms.Button();
			this.videoPage = new System.Windows.Forms.TabPage();
			this.videoGrid = new System.Windows.Forms.DataGridView();
			this.VideoCheckAllButton = new System.Windows.Forms.Button();
			this.VideoCheckNoneButton = new System.Windows.Forms.Button();
			this.VideoSaveButton = new System.Windows.Forms.Button();
			this.packetsPage = new System.Windows.Forms.TabPage();
			this.packetsGrid = new System.Windows.Forms.DataGridView();
			this.optionsPage = new System.Windows.Forms.TabPage();
			this.memDepthLabel = new System.Windows.Forms.Label();
			this.MemoryDepthComboBox = new System.Windows.Forms.ComboBox();
			this.prefillPctLabel = new System.Windows.Forms.Label();
			this.PrefillPctUpDown = new System.Windows.Forms.NumericUpDown();
			this.AllowTrigBeforePrefillCheckBox = new System.Windows.Forms.CheckBox();
			this.rawDecodeFmtLabel = new System.Windows.Forms.Label();
			this.RawDecodeFmtComboBox = new System.Windows.Forms.ComboBox();
			this.display3DOrientationLabel = new System.Windows.Forms.Label();
			this.Display3DOrientationComboBox = new System.Windows.Forms.ComboBox();
			this.ToggleHostButton = new System.Windows.Forms.Button();
			this.writeMemPixFmtLabel = new System.Windows.Forms.Label();
			this.WriteMemPixFmtComboBox = new System.Windows.Forms.ComboBox();
			this.writeMemRGBBitOrderLabel = new System.Windows.Forms.Label();
			this.WriteMemRGBBitOrderComboBox = new System.Windows.Forms.ComboBox();
			this.writeMemPixPerLineLabel = new System.Windows.Forms.Label();
			this.WriteMemPixPerLineTextBox = new System.Windows.Forms.TextBox();
			this.WriteMemIsVideoCheckBox = new System.Windows.Forms.CheckBox();
			this.UseFilePPSCheckBox = new System.Windows.Forms.CheckBox();
			this.PPSFilenameTextBox = new System.Windows.Forms.TextBox();
			this.PPSFilenameBrowseButton = new System.Windows.Forms.Button();
			this.SearchOnlyPktHdrCheckBox = new System.Windows.Forms.CheckBox();
			this.ShowLPHSSignalingCheckbox = new System.Windows.Forms.CheckBox();
			this.DisablePktDecodeCheckBox = new System.Windows.Forms.CheckBox();
			this.DisableDisassemblyCheckBox = new System.Windows.Forms.CheckBox();
			this.CollapseZeroTrailCheckBox = new System.Windows.Forms.CheckBox();
			this.DisplaySkippedHighlightCheckBox = new System.Windows.Forms.CheckBox();
			this.DisplayPixelDataCheckBox = new System.Windows.Forms.CheckBox();
			this.ShowPktFieldsOnPayloadCheckbox = new System.Windows.Forms.CheckBox();
			this.collapsePage = new System.Windows.Forms.TabPage();
			this.debugPage = new System.Windows.Forms.TabPage();
			this.mainStatus = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.RunStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.disassemblyMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.FontSizeUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cursorStatusGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.tabCtrl.SuspendLayout();
			this.filterPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.filterGrid)).BeginInit();
			this.searchPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.searchGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusGrid)).BeginInit();
			this.videoPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.videoGrid)).BeginInit();
			this.packetsPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.packetsGrid)).BeginInit();
			this.optionsPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.PrefillPctUpDown)).BeginInit();
			this.mainStatus.SuspendLayout();
			this.SuspendLayout();
			// 
			// disassemblyMenuStrip
			// 
			this.disassemblyMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem});
			this.disassemblyMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.disassemblyMenuStrip.Name = "disassemblyMenuStrip";
			this.disassemblyMenuStrip.Size = new System.Drawing.Size(1200, 24);
			this.disassemblyMenuStrip.TabIndex = 0;
			this.disassemblyMenuStrip.Text = "disassemblyMenuStrip";
			this.disassemblyMenuStrip.MenuActivate += new System.EventHandler(this.disassemblyMenuStrip_MenuActivate);
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportAllToCSVToolStripMenuItem,
            this.exportSelectionToCSVToolStripMenuItem,
            this.toolStripSeparator1,
            this.exportAllToPDFToolStripMenuItem,
            this.exportSelectionToPDFToolStripMenuItem,
            this.toolStripSeparator2,
            this.exportAllToPKTToolStripMenuItem,
            this.exportSelectionToPKTToolStripMenuItem,
            this.toolStripSeparator3,
            this.saveSelectionToCfgToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// exportAllToCSVToolStripMenuItem
			// 
			this.exportAllToCSVToolStripMenuItem.Name = "exportAllToCSVToolStripMenuItem";
			this.exportAllToCSVToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.exportAllToCSVToolStripMenuItem.Text = "Export All to CSV...";
			this.exportAllToCSVToolStripMenuItem.Click += new System.EventHandler(this.exportAllToCSVToolStripMenuItem_Click);
			// 
			// exportSelectionToCSVToolStripMenuItem
			// 
			this.exportSelectionToCSVToolStripMenuItem.Name = "exportSelectionToCSVToolStripMenuItem";
			this.exportSelectionToCSVToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.exportSelectionToCSVToolStripMenuItem.Text = "Export Selection to CSV...";
			this.exportSelectionToCSVToolStripMenuItem.Click += new System.EventHandler(this.exportSelectionToCSVToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(237, 6);
			// 
			// exportAllToPDFToolStripMenuItem
			// 
			this.exportAllToPDFToolStripMenuItem.Name = "exportAllToPDFToolStripMenuItem";
			this.exportAllToPDFToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.exportAllToPDFToolStripMenuItem.Text = "Export All to PDF...";
			this.exportAllToPDFToolStripMenuItem.Click += new System.EventHandler(this.exportAllToPDFToolStripMenuItem_Click);
			// 
			// exportSelectionToPDFToolStripMenuItem
			// 
			this.exportSelectionToPDFToolStripMenuItem.Name = "exportSelectionToPDFToolStripMenuItem";
			this.exportSelectionToPDFToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.exportSelectionToPDFToolStripMenuItem.Text = "Export Selection to PDF...";
			this.exportSelectionToPDFToolStripMenuItem.Click += new System.EventHandler(this.exportSelectionToPDFToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(237, 6);
			// 
			// exportAllToPKTToolStripMenuItem
			// 
			this.exportAllToPKTToolStripMenuItem.Name = "exportAllToPKTToolStripMenuItem";
			this.exportAllToPKTToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.exportAllToPKTToolStripMenuItem.Text = "Export All to PKT...";
			this.exportAllToPKTToolStripMenuItem.Click += new System.EventHandler(this.exportAllToPKTToolStripMenuItem_Click);
			// 
			// exportSelectionToPKTToolStripMenuItem
			// 
			this.exportSelectionToPKTToolStripMenuItem.Name = "exportSelectionToPKTToolStripMenuItem";
			this.exportSelectionToPKTToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.exportSelectionToPKTToolStripMenuItem.Text = "Export Selection to PKT...";
			this.exportSelectionToPKTToolStripMenuItem.Click += new System.EventHandler(this.exportSelectionToPKTToolStripMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(237, 6);
			// 
			// saveSelectionToCfgToolStripMenuItem
			// 
			this.saveSelectionToCfgToolStripMenuItem.Name = "saveSelectionToCfgToolStripMenuItem";
			this.saveSelectionToCfgToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.saveSelectionToCfgToolStripMenuItem.Text = "Save Selection to Cfg...";
			this.saveSelectionToCfgToolStripMenuItem.Click += new System.EventHandler(this.saveSelectionToCfgToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllToolStripMenuItem,
            this.trimDisassemblyToSelectedLinesToolStripMenuItem,
            this.clearDisassemblyToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editToolStripMenuItem.Text = "Edit";
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+A";
			this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(260, 22);
			this.selectAllToolStripMenuItem.Text = "Select All";
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
			// 
			// trimDisassemblyToSelectedLinesToolStripMenuItem
			// 
			this.trimDisassemblyToSelectedLinesToolStripMenuItem.Name = "trimDisassemblyToSelectedLinesToolStripMenuItem";
			this.trimDisassemblyToSelectedLinesToolStripMenuItem.Size = new System.Drawing.Size(260, 22);
			this.trimDisassemblyToSelectedLinesToolStripMenuItem.Text = "Trim Disassembly to Selected Lines";
			this.trimDisassemblyToSelectedLinesToolStripMenuItem.Click += new System.EventHandler(this.trimDisassemblyToSelectedLinesToolStripMenuItem_Click);
			// 
			// clearDisassemblyToolStripMenuItem
			// 
			this.clearDisassemblyToolStripMenuItem.Name = "clearDisassemblyToolStripMenuItem";
			this.clearDisassemblyToolStripMenuItem.Size = new System.Drawing.Size(260, 22);
			this.clearDisassemblyToolStripMenuItem.Text = "Clear Disassembly";
			this.clearDisassemblyToolStripMenuItem.Click += new System.EventHandler(this.clearDisassemblyToolStripMenuItem_Click);
			// 
			// RunStopButton
			// 
			this.RunStopButton.Location = new System.Drawing.Point(6, 29);
			this.RunStopButton.Name = "RunStopButton";
			this.RunStopButton.Size = new System.Drawing.Size(75, 26);
			this.RunStopButton.TabIndex = 1;
			this.RunStopButton.Text = "Run";
			this.RunStopButton.UseVisualStyleBackColor = true;
			this.RunStopButton.Click += new System.EventHandler(this.RunStopButton_Click);
			// 
			// ReanalyzeButton
			// 
			this.ReanalyzeButton.Location = new System.Drawing.Point(87, 29);
			this.ReanalyzeButton.Name = "ReanalyzeButton";
			this.ReanalyzeButton.Size = new System.Drawing.Size(85, 26);
			this.ReanalyzeButton.TabIndex = 2;
			this.ReanalyzeButton.Text = "Reanalyze";
			this.ReanalyzeButton.UseVisualStyleBackColor = true;
			this.ReanalyzeButton.Click += new System.EventHandler(this.ReanalyzeButton_Click);
			// 
			// configMnemButton
			// 
			this.configMnemButton.Location = new System.Drawing.Point(178, 29);
			this.configMnemButton.Name = "configMnemButton";
			this.configMnemButton.Size = new System.Drawing.Size(110, 26);
			this.configMnemButton.TabIndex = 3;
			this.configMnemButton.Text = "Mnemonics...";
			this.configMnemButton.UseVisualStyleBackColor = true;
			this.configMnemButton.Click += new System.EventHandler(this.configMnemButton_Click);
			// 
			// fontSizeLabel
			// 
			this.fontSizeLabel.AutoSize = true;
			this.fontSizeLabel.Location = new System.Drawing.Point(300, 35);
			this.fontSizeLabel.Name = "fontSizeLabel";
			this.fontSizeLabel.Size = new System.Drawing.Size(58, 15);
			this.fontSizeLabel.TabIndex = 4;
			this.fontSizeLabel.Text = "Font Size";
			// 
			// FontSizeUpDown
			// 
			this.FontSizeUpDown.Location = new System.Drawing.Point(364, 32);
			this.FontSizeUpDown.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
			this.FontSizeUpDown.Minimum = new decimal(new int[] {
            8,
            0,
            0,
            0});
			this.FontSizeUpDown.Name = "FontSizeUpDown";
			this.FontSizeUpDown.Size = new System.Drawing.Size(50, 21);
			this.FontSizeUpDown.TabIndex = 5;
			this.FontSizeUpDown.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
			this.FontSizeUpDown.ValueChanged += new System.EventHandler(this.FontSizeUpDown_ValueChanged);
			// 
			// cursor1Check
			// 
			this.cursor1Check.AutoSize = true;
			this.cursor1Check.Location = new System.Drawing.Point(440, 33);
			this.cursor1Check.Name = "cursor1Check";
			this.cursor1Check.Size = new System.Drawing.Size(70, 19);
			this.cursor1Check.TabIndex = 6;
			this.cursor1Check.Text = "Cursor1";
			this.cursor1Check.UseVisualStyleBackColor = true;
			this.cursor1Check.CheckedChanged += new System.EventHandler(this.cursor1Check_CheckedChanged);
			// 
			// cursor2Check
			// 
			this.cursor2Check.AutoSize = true;
			this.cursor2Check.Location = new System.Drawing.Point(520, 33);
			this.cursor2Check.Name = "cursor2Check";
			this.cursor2Check.Size = new System.Drawing.Size(70, 19);
			this.cursor2Check.TabIndex = 7;
			this.cursor2Check.Text = "Cursor2";
			this.cursor2Check.UseVisualStyleBackColor = true;
			this.cursor2Check.CheckedChanged += new System.EventHandler(this.cursor2Check_CheckedChanged);
			// 
			// trigCheck
			// 
			this.trigCheck.AutoSize = true;
			this.trigCheck.Location = new System.Drawing.Point(600, 33);
			this.trigCheck.Name = "trigCheck";
			this.trigCheck.Size = new System.Drawing.Size(70, 19);
			this.trigCheck.TabIndex = 8;
			this.trigCheck.Text = "Trigger";
			this.trigCheck.UseVisualStyleBackColor = true;
			this.trigCheck.CheckedChanged += new System.EventHandler(this.trigCheck_CheckedChanged);
			// 
			// cursorStatusGrid
			// 
			this.cursorStatusGrid.AllowUserToAddRows = false;
			this.cursorStatusGrid.AllowUserToDeleteRows = false;
			this.cursorStatusGrid.AllowUserToResizeColumns = false;
			this.cursorStatusGrid.AllowUserToResizeRows = false;
			this.cursorStatusGrid.ColumnHeadersVisible = false;
			this.cursorStatusGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cursorStatusCurs1Column,
            this.cursorStatusCurs2Column,
            this.cursorStatusDeltaColumn,
            this.cursorStatusSelColumn});
			this.cursorStatusGrid.Location = new System.Drawing.Point(6, 60);
			this.cursorStatusGrid.MultiSelect = false;
			this.cursorStatusGrid.Name = "cursorStatusGrid";
			this.cursorStatusGrid.ReadOnly = true;
			this.cursorStatusGrid.RowHeadersVisible = false;
			this.cursorStatusGrid.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.cursorStatusGrid.Size = new System.Drawing.Size(802, 26);
			this.cursorStatusGrid.TabIndex = 9;
			this.cursorStatusGrid.TabStop = false;
			// 
			// cursorStatusCurs1Column
			// 
			this.cursorStatusCurs1Column.HeaderText = "Curs1";
			this.cursorStatusCurs1Column.Name = "cursorStatusCurs1Column";
			this.cursorStatusCurs1Column.ReadOnly = true;
			// 
			// cursorStatusCurs2Column
			// 
			this.cursorStatusCurs2Column.HeaderText = "Curs2";
			this.cursorStatusCurs2Column.Name = "cursorStatusCurs2Column";
			this.cursorStatusCurs2Column.ReadOnly = true;
			// 
			// cursorStatusDeltaColumn
			// 
			this.cursorStatusDeltaColumn.HeaderText = "Delta";
			this.cursorStatusDeltaColumn.Name = "cursorStatusDeltaColumn";
			this.cursorStatusDeltaColumn.ReadOnly = true;
			// 
			// cursorStatusSelColumn
			// 
			this.cursorStatusSelColumn.HeaderText = "Sel";
			this.cursorStatusSelColumn.Name = "cursorStatusSelColumn";
			this.cursorStatusSelColumn.ReadOnly = true;
			// 
			// Grid
			// 
			this.Grid.AllowUserToAddRows = false;
			this.Grid.AllowUserToDeleteRows = false;
			this.Grid.AllowUserToResizeRows = false;
			this.Grid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.Grid.Location = new System.Drawing.Point(6, 90);
			this.Grid.Name = "Grid";
			this.Grid.RowHeadersVisible = false;
			this.Grid.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			this.Grid.Size = new System.Drawing.Size(1135, 432);
			this.Grid.TabIndex = 10;
			this.Grid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellClick);
			this.Grid.CellContextMenuStripNeeded += new System.Windows.Forms.DataGridViewCellContextMenuStripNeededEventHandler(this.Grid_CellContextMenuStripNeeded);
			this.Grid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellDoubleClick);
			this.Grid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.Grid_CellFormatting);
			this.Grid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.Grid_CellMouseDown);
			this.Grid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.Grid_CellPainting);
			this.Grid.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.Grid_CellValueNeeded);
			this.Grid.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.Grid_ColumnDisplayIndexChanged);
			this.Grid.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.Grid_ColumnHeaderMouseClick);
			this.Grid.ColumnHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.Grid_ColumnHeaderMouseDoubleClick);
			this.Grid.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.Grid_ColumnWidthChanged);
			this.Grid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.Grid_DataError);
			this.Grid.RowHeightInfoNeeded += new System.Windows.Forms.DataGridViewRowHeightInfoNeededEventHandler(this.Grid_RowHeightInfoNeeded);
			this.Grid.Paint += new System.Windows.Forms.PaintEventHandler(this.Grid_Paint);
			this.Grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Grid_KeyDown);
			this.Grid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grid_MouseDown);
			this.Grid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grid_MouseMove);
			this.Grid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grid_MouseUp);
			// 
			// vScrollBar
			// 
			this.vScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.vScrollBar.LargeChange = 1;
			this.vScrollBar.Location = new System.Drawing.Point(1143, 90);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(17, 432);
			this.vScrollBar.TabIndex = 11;
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
			// 
			// cursorPanel
			// 
			this.cursorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cursorPanel.Location = new System.Drawing.Point(1162, 90);
			this.cursorPanel.Name = "cursorPanel";
			this.cursorPanel.Size = new System.Drawing.Size(32, 432);
			this.cursorPanel.TabIndex = 12;
			// 
			// tabCtrl
			// 
			this.tabCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabCtrl.Controls.Add(this.filterPage);
			this.tabCtrl.Controls.Add(this.searchPage);
			this.tabCtrl.Controls.Add(this.videoPage);
			this.tabCtrl.Controls.Add(this.packetsPage);
			this.tabCtrl.Controls.Add(this.optionsPage);
			this.tabCtrl.Controls.Add(this.collapsePage);
			this.tabCtrl.Controls.Add(this.debugPage);
			this.tabCtrl.CollapseTabIndex = 5;
			this.tabCtrl.Location = new System.Drawing.Point(6, 526);
			this.tabCtrl.Name = "tabCtrl";
			this.tabCtrl.SelectedIndex = 0;
			this.tabCtrl.Size = new System.Drawing.Size(1188, 268);
			this.tabCtrl.TabIndex = 13;
			this.tabCtrl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabCtrl_Selected);
			// 
			// filterPage
			// 
			this.filterPage.Controls.Add(this.FilterListBox);
			this.filterPage.Controls.Add(this.FilterSelectedButton);
			this.filterPage.Controls.Add(this.ShowSelectedButton);
			this.filterPage.Controls.Add(this.DisableButton);
			this.filterPage.Controls.Add(this.SetAllButton);
			this.filterPage.Controls.Add(this.ClearAllButton);
			this.filterPage.Controls.Add(this.filterGrid);
			this.filterPage.Controls.Add(this.FilterApplyButton);
			this.filterPage.Controls.Add(this.FilterClearButton);
			this.filterPage.Location = new System.Drawing.Point(4, 24);
			this.filterPage.Name = "filterPage";
			this.filterPage.Padding = new System.Windows.Forms.Padding(3);
			this.filterPage.Size = new System.Drawing.Size(1180, 240);
			this.filterPage.TabIndex = 0;
			this.filterPage.Text = "Filter";
			this.filterPage.UseVisualStyleBackColor = true;
			// 
			// FilterListBox
			// 
			this.FilterListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.FilterListBox.FormattingEnabled = true;
			this.FilterListBox.IntegralHeight = false;
			this.FilterListBox.Location = new System.Drawing.Point(6, 6);
			this.FilterListBox.Name = "FilterListBox";
			this.FilterListBox.Size = new System.Drawing.Size(360, 228);
			this.FilterListBox.TabIndex = 0;
			this.FilterListBox.SelectedIndexChanged += new System.EventHandler(this.FilterListBox_SelectedIndexChanged);
			// 
			// FilterSelectedButton
			// 
			this.FilterSelectedButton.AutoSize = true;
			this.FilterSelectedButton.Location = new System.Drawing.Point(374, 8);
			this.FilterSelectedButton.Name = "FilterSelectedButton";
			this.FilterSelectedButton.Size = new System.Drawing.Size(170, 19);
			this.FilterSelectedButton.TabIndex = 1;
			this.FilterSelectedButton.Text = "Filter Out Selected Types";
			this.FilterSelectedButton.UseVisualStyleBackColor = true;
			this.FilterSelectedButton.CheckedChanged += new System.EventHandler(this.FilterSelectedButton_CheckedChanged);
			// 
			// ShowSelectedButton
			// 
			this.ShowSelectedButton.AutoSize = true;
			this.ShowSelectedButton.Location = new System.Drawing.Point(374, 32);
			this.ShowSelectedButton.Name = "ShowSelectedButton";
			this.ShowSelectedButton.Size = new System.Drawing.Size(170, 19);
			this.ShowSelectedButton.TabIndex = 2;
			this.ShowSelectedButton.Text = "Show Only Selected Types";
			this.ShowSelectedButton.UseVisualStyleBackColor = true;
			this.ShowSelectedButton.CheckedChanged += new System.EventHandler(this.ShowSelectedButton_CheckedChanged);
			// 
			// DisableButton
			// 
			this.DisableButton.AutoSize = true;
			this.DisableButton.Checked = true;
			this.DisableButton.Location = new System.Drawing.Point(374, 56);
			this.DisableButton.Name = "DisableButton";
			this.DisableButton.Size = new System.Drawing.Size(170, 19);
			this.DisableButton.TabIndex = 3;
			this.DisableButton.TabStop = true;
			this.DisableButton.Text = "Disable Type Filter";
			this.DisableButton.UseVisualStyleBackColor = true;
			this.DisableButton.CheckedChanged += new System.EventHandler(this.DisableButton_CheckedChanged);
			// 
			// SetAllButton
			// 
			this.SetAllButton.Location = new System.Drawing.Point(374, 88);
			this.SetAllButton.Name = "SetAllButton";
			this.SetAllButton.Size = new System.Drawing.Size(80, 26);
			this.SetAllButton.TabIndex = 4;
			this.SetAllButton.Text = "Set All";
			this.SetAllButton.UseVisualStyleBackColor = true;
			this.SetAllButton.Click += new System.EventHandler(this.SetAllButton_Click);
			// 
			// ClearAllButton
			// 
			this.ClearAllButton.Location = new System.Drawing.Point(460, 88);
			this.ClearAllButton.Name = "ClearAllButton";
			this.ClearAllButton.Size = new System.Drawing.Size(80, 26);
			this.ClearAllButton.TabIndex = 5;
			this.ClearAllButton.Text = "Clear All";
			this.ClearAllButton.UseVisualStyleBackColor = true;
			this.ClearAllButton.Click += new System.EventHandler(this.ClearAllButton_Click);
			// 
			// filterGrid
			// 
			this.filterGrid.AllowUserToAddRows = false;
			this.filterGrid.AllowUserToDeleteRows = false;
			this.filterGrid.AllowUserToResizeRows = false;
			this.filterGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.filterOpColumn,
            this.filterFieldColumn,
            this.filterCompColumn,
            this.filterValueColumn});
			this.filterGrid.Location = new System.Drawing.Point(560, 6);
			this.filterGrid.Name = "filterGrid";
			this.filterGrid.RowHeadersVisible = false;
			this.filterGrid.Size = new System.Drawing.Size(522, 190);
			this.filterGrid.TabIndex = 6;
			// 
			// filterOpColumn
			// 
			this.filterOpColumn.HeaderText = "Op";
			this.filterOpColumn.Items.AddRange(new object[] {
            "IF",
            "OR",
            "  AND"});
			this.filterOpColumn.Name = "filterOpColumn";
			this.filterOpColumn.Width = 80;
			// 
			// filterFieldColumn
			// 
			this.filterFieldColumn.HeaderText = "Field";
			this.filterFieldColumn.Name = "filterFieldColumn";
			this.filterFieldColumn.Width = 110;
			// 
			// filterCompColumn
			// 
			this.filterCompColumn.HeaderText = "Comp";
			this.filterCompColumn.Items.AddRange(new object[] {
            "==",
            "!=",
            "<",
            "<=",
            ">",
            ">=",
            "HAS",
            "!HAS"});
			this.filterCompColumn.Name = "filterCompColumn";
			this.filterCompColumn.Width = 80;
			// 
			// filterValueColumn
			// 
			this.filterValueColumn.HeaderText = "Value";
			this.filterValueColumn.Name = "filterValueColumn";
			this.filterValueColumn.Width = 250;
			// 
			// FilterApplyButton
			// 
			this.FilterApplyButton.Location = new System.Drawing.Point(560, 204);
			this.FilterApplyButton.Name = "FilterApplyButton";
			this.FilterApplyButton.Size = new System.Drawing.Size(80, 26);
			this.FilterApplyButton.TabIndex = 7;
			this.FilterApplyButton.Text = "Apply";
			this.FilterApplyButton.UseVisualStyleBackColor = true;
			this.FilterApplyButton.Click += new System.EventHandler(this.FilterApplyButton_Click);
			// 
			// FilterClearButton
			// 
			this.FilterClearButton.Location = new System.Drawing.Point(646, 204);
			this.FilterClearButton.Name = "FilterClearButton";
			this.FilterClearButton.Size = new System.Drawing.Size(80, 26);
			this.FilterClearButton.TabIndex = 8;
			this.FilterClearButton.Text = "Clear";
			this.FilterClearButton.UseVisualStyleBackColor = true;
			this.FilterClearButton.Click += new System.EventHandler(this.FilterClearButton_Click);
			// 
			// searchPage
			// 
			this.searchPage.Controls.Add(this.searchGrid);
			this.searchPage.Controls.Add(this.SearchApplyButton);
			this.searchPage.Controls.Add(this.SearchClearButton);
			this.searchPage.Controls.Add(this.NextSearchButton);
			this.searchPage.Controls.Add(this.PrevSearchButton);
			this.searchPage.Controls.Add(this.NextPktButton);
			this.searchPage.Controls.Add(this.PrevPktButton);
			this.searchPage.Controls.Add(this.HighlightCheckBox);
			this.searchPage.Controls.Add(this.statusGrid);
			this.searchPage.Controls.Add(this.UpdateSearchCntButton);
			this.searchPage.Location = new System.Drawing.Point(4, 24);
			this.searchPage.Name = "searchPage";
			this.searchPage.Padding = new System.Windows.Forms.Padding(3);
			this.searchPage.Size = new System.Drawing.Size(1180, 240);
			this.searchPage.TabIndex = 1;
			this.searchPage.Text = "Search";
			this.searchPage.UseVisualStyleBackColor = true;
			// 
			// searchGrid
			// 
			this.searchGrid.AllowUserToAddRows = false;
			this.searchGrid.AllowUserToDeleteRows = false;
			this.searchGrid.AllowUserToResizeRows = false;
			this.searchGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.searchOpColumn,
            this.searchFieldColumn,
            this.searchCompColumn,
            this.searchValueColumn});
			this.searchGrid.Location = new System.Drawing.Point(6, 6);
			this.searchGrid.Name = "searchGrid";
			this.searchGrid.RowHeadersVisible = false;
			this.searchGrid.Size = new System.Drawing.Size(522, 190);
			this.searchGrid.TabIndex = 0;
			// 
			// searchOpColumn
			// 
			this.searchOpColumn.HeaderText = "Op";
			this.searchOpColumn.Items.AddRange(new object[] {
            "IF",
            "OR",
            "  AND"});
			this.searchOpColumn.Name = "searchOpColumn";
			this.searchOpColumn.Width = 80;
			// 
			// searchFieldColumn
			// 
			this.searchFieldColumn.HeaderText = "Field";
			this.searchFieldColumn.Name = "searchFieldColumn";
			this.searchFieldColumn.Width = 110;
			// 
			// searchCompColumn
			// 
			this.searchCompColumn.HeaderText = "Comp";
			this.searchCompColumn.Items.AddRange(new object[] {
            "==",
            "!=",
            "<",
            "<=",
            ">",
            ">=",
            "HAS",
            "!HAS"});
			this.searchCompColumn.Name = "searchCompColumn";
			this.searchCompColumn.Width = 80;
			// 
			// searchValueColumn
			// 
			this.searchValueColumn.HeaderText = "Value";
			this.searchValueColumn.Name = "searchValueColumn";
			this.searchValueColumn.Width = 250;
			// 
			// SearchApplyButton
			// 
			this.SearchApplyButton.Location = new System.Drawing.Point(6, 204);
			this.SearchApplyButton.Name = "SearchApplyButton";
			this.SearchApplyButton.Size = new System.Drawing.Size(80, 26);
			this.SearchApplyButton.TabIndex = 1;
			this.SearchApplyButton.Text = "Apply";
			this.SearchApplyButton.UseVisualStyleBackColor = true;
			this.SearchApplyButton.Click += new System.EventHandler(this.SearchApplyButton_Click);
			// 
			// SearchClearButton
			// 
			this.SearchClearButton.Location = new System.Drawing.Point(92, 204);
			this.SearchClearButton.Name = "SearchClearButton";
			this.SearchClearButton.Size = new System.Drawing.Size(80, 26);
			this.SearchClearButton.TabIndex = 2;
			this.SearchClearButton.Text = "Clear";
			this.SearchClearButton.UseVisualStyleBackColor = true;
			this.SearchClearButton.Click += new System.EventHandler(this.SearchClearButton_Click);
			// 
			// NextSearchButton
			// 
			this.NextSearchButton.Location = new System.Drawing.Point(540, 6);
			this.NextSearchButton.Name = "NextSearchButton";
			this.NextSearchButton.Size = new System.Drawing.Size(110, 26);
			this.NextSearchButton.TabIndex = 3;
			this.NextSearchButton.Text = "Next Search";
			this.NextSearchButton.UseVisualStyleBackColor = true;
			this.NextSearchButton.Click += new System.EventHandler(this.NextSearchButton_Click);
			// 
			// PrevSearchButton
			// 
			this.PrevSearchButton.Location = new System.Drawing.Point(540, 36);
			this.PrevSearchButton.Name = "PrevSearchButton";
			this.PrevSearchButton.Size = new System.Drawing.Size(110, 26);
			this.PrevSearchButton.TabIndex = 4;
			this.PrevSearchButton.Text = "Prev Search";
			this.PrevSearchButton.UseVisualStyleBackColor = true;
			this.PrevSearchButton.Click += new System.EventHandler(this.PrevSearchButton_Click);
			// 
			// NextPktButton
			// 
			this.NextPktButton.Location = new System.Drawing.Point(540, 66);
			this.NextPktButton.Name = "NextPktButton";
			this.NextPktButton.Size = new System.Drawing.Size(110, 26);
			this.NextPktButton.TabIndex = 5;
			this.NextPktButton.Text = "Next Packet";
			this.NextPktButton.UseVisualStyleBackColor = true;
			this.NextPktButton.Click += new System.EventHandler(this.NextPktButton_Click);
			// 
			// PrevPktButton
			// 
			this.PrevPktButton.Location = new System.Drawing.Point(540, 96);
			this.PrevPktButton.Name = "PrevPktButton";
			this.PrevPktButton.Size = new System.Drawing.Size(110, 26);
			this.PrevPktButton.TabIndex = 6;
			this.PrevPktButton.Text = "Prev Packet";
			this.PrevPktButton.UseVisualStyleBackColor = true;
			this.PrevPktButton.Click += new System.EventHandler(this.PrevPktButton_Click);
			// 
			// HighlightCheckBox
			// 
			this.HighlightCheckBox.AutoSize = true;
			this.HighlightCheckBox.Location = new System.Drawing.Point(540, 130);
			this.HighlightCheckBox.Name = "HighlightCheckBox";
			this.HighlightCheckBox.Size = new System.Drawing.Size(120, 19);
			this.HighlightCheckBox.TabIndex = 7;
			this.HighlightCheckBox.Text = "Highlight Matches";
			this.HighlightCheckBox.UseVisualStyleBackColor = true;
			this.HighlightCheckBox.CheckedChanged += new System.EventHandler(this.HighlightCheckBox_CheckedChanged);
			// 
			// statusGrid
			// 
			this.statusGrid.AllowUserToAddRows = false;
			this.statusGrid.AllowUserToDeleteRows = false;
			this.statusGrid.AllowUserToResizeColumns = false;
			this.statusGrid.AllowUserToResizeRows = false;
			this.statusGrid.ColumnHeadersVisible = false;
			this.statusGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.statusNameColumn,
            this.statusCountColumn,
            this.statusPctColumn});
			this.statusGrid.Location = new System.Drawing.Point(680, 6);
			this.statusGrid.MultiSelect = false;
			this.statusGrid.Name = "statusGrid";
			this.statusGrid.ReadOnly = true;
			this.statusGrid.RowHeadersVisible = false;
			this.statusGrid.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.statusGrid.Size = new System.Drawing.Size(360, 158);
			this.statusGrid.TabIndex = 8;
			this.statusGrid.TabStop = false;
			this.statusGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.statusGrid_CellClick);
			// 
			// statusNameColumn
			// 
			this.statusNameColumn.HeaderText = "Count";
			this.statusNameColumn.MinimumWidth = 110;
			this.statusNameColumn.Name = "statusNameColumn";
			this.statusNameColumn.ReadOnly = true;
			// 
			// statusCountColumn
			// 
			this.statusCountColumn.HeaderText = "Records";
			this.statusCountColumn.MinimumWidth = 80;
			this.statusCountColumn.Name = "statusCountColumn";
			this.statusCountColumn.ReadOnly = true;
			// 
			// statusPctColumn
			// 
			this.statusPctColumn.HeaderText = "Percent";
			this.statusPctColumn.Name = "statusPctColumn";
			this.statusPctColumn.ReadOnly = true;
			// 
			// UpdateSearchCntButton
			// 
			this.UpdateSearchCntButton.Location = new System.Drawing.Point(680, 170);
			this.UpdateSearchCntButton.Name = "UpdateSearchCntButton";
			this.UpdateSearchCntButton.Size = new System.Drawing.Size(120, 26);
			this.UpdateSearchCntButton.TabIndex = 9;
			this.UpdateSearchCntButton.Text = "Update Counts";
			this.UpdateSearchCntButton.UseVisualStyleBackColor = true;
			this.UpdateSearchCntButton.Click += new System.EventHandler(this.UpdateSearchCntButton_Click);
			// 
			// videoPage
			// 
			this.videoPage.Controls.Add(this.videoGrid);
			this.videoPage.Controls.Add(this.VideoCheckAllButton);
			this.videoPage.Controls.Add(this.VideoCheckNoneButton);
			this.videoPage.Controls.Add(this.VideoSaveButton);
			this.videoPage.Location = new System.Drawing.Point(4, 24);
			this.videoPage.Name = "videoPage";
			this.videoPage.Padding = new System.Windows.Forms.Padding(3);
			this.videoPage.Size = new System.Drawing.Size(1180, 240);
			this.videoPage.TabIndex = 2;
			this.videoPage.Text = "Video";
			this.videoPage.UseVisualStyleBackColor = true;
			// 
			// videoGrid
			// 
			this.videoGrid.AllowUserToAddRows = false;
			this.videoGrid.AllowUserToDeleteRows = false;
			this.videoGrid.AllowUserToResizeRows = false;
			this.videoGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.videoGrid.Location = new System.Drawing.Point(6, 6);
			this.videoGrid.Name = "videoGrid";
			this.videoGrid.ReadOnly = true;
			this.videoGrid.RowHeadersVisible = false;
			this.videoGrid.Size = new System.Drawing.Size(700, 228);
			this.videoGrid.TabIndex = 0;
			// 
			// VideoCheckAllButton
			// 
			this.VideoCheckAllButton.Location = new System.Drawing.Point(720, 6);
			this.VideoCheckAllButton.Name = "VideoCheckAllButton";
			this.VideoCheckAllButton.Size = new System.Drawing.Size(120, 26);
			this.VideoCheckAllButton.TabIndex = 1;
			this.VideoCheckAllButton.Text = "Check All";
			this.VideoCheckAllButton.UseVisualStyleBackColor = true;
			this.VideoCheckAllButton.Click += new System.EventHandler(this.VideoCheckAllButton_Click);
			// 
			// VideoCheckNoneButton
			// 
			this.VideoCheckNoneButton.Location = new System.Drawing.Point(720, 36);
			this.VideoCheckNoneButton.Name = "VideoCheckNoneButton";
			this.VideoCheckNoneButton.Size = new System.Drawing.Size(120, 26);
			this.VideoCheckNoneButton.TabIndex = 2;
			this.VideoCheckNoneButton.Text = "Check None";
			this.VideoCheckNoneButton.UseVisualStyleBackColor = true;
			this.VideoCheckNoneButton.Click += new System.EventHandler(this.VideoCheckNoneButton_Click);
			// 
			// VideoSaveButton
			// 
			this.VideoSaveButton.Location = new System.Drawing.Point(720, 66);
			this.VideoSaveButton.Name = "VideoSaveButton";
			this.VideoSaveButton.Size = new System.Drawing.Size(120, 26);
			this.VideoSaveButton.TabIndex = 3;
			this.VideoSaveButton.Text = "Save Checked...";
			this.VideoSaveButton.UseVisualStyleBackColor = true;
			this.VideoSaveButton.Click += new System.EventHandler(this.VideoSaveButton_Click);
			// 
			// packetsPage
			// 
			this.packetsPage.Controls.Add(this.packetsGrid);
			this.packetsPage.Location = new System.Drawing.Point(4, 24);
			this.packetsPage.Name = "packetsPage";
			this.packetsPage.Padding = new System.Windows.Forms.Padding(3);
			this.packetsPage.Size = new System.Drawing.Size(1180, 240);
			this.packetsPage.TabIndex = 3;
			this.packetsPage.Text = "Packets";
			this.packetsPage.UseVisualStyleBackColor = true;
			// 
			// packetsGrid
			// 
			this.packetsGrid.AllowUserToAddRows = false;
			this.packetsGrid.AllowUserToDeleteRows = false;
			this.packetsGrid.AllowUserToResizeRows = false;
			this.packetsGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.packetsGrid.Location = new System.Drawing.Point(6, 6);
			this.packetsGrid.Name = "packetsGrid";
			this.packetsGrid.ReadOnly = true;
			this.packetsGrid.RowHeadersVisible = false;
			this.packetsGrid.Size = new System.Drawing.Size(600, 228);
			this.packetsGrid.TabIndex = 0;
			// 
			// optionsPage
			// 
			this.optionsPage.Controls.Add(this.memDepthLabel);
			this.optionsPage.Controls.Add(this.MemoryDepthComboBox);
			this.optionsPage.Controls.Add(this.prefillPctLabel);
			this.optionsPage.Controls.Add(this.PrefillPctUpDown);
			this.optionsPage.Controls.Add(this.AllowTrigBeforePrefillCheckBox);
			this.optionsPage.Controls.Add(this.rawDecodeFmtLabel);
			this.optionsPage.Controls.Add(this.RawDecodeFmtComboBox);
			this.optionsPage.Controls.Add(this.display3DOrientationLabel);
			this.optionsPage.Controls.Add(this.Display3DOrientationComboBox);
			this.optionsPage.Controls.Add(this.ToggleHostButton);
			this.optionsPage.Controls.Add(this.writeMemPixFmtLabel);
			this.optionsPage.Controls.Add(this.WriteMemPixFmtComboBox);
			this.optionsPage.Controls.Add(this.writeMemRGBBitOrderLabel);
			this.optionsPage.Controls.Add(this.WriteMemRGBBitOrderComboBox);
			this.optionsPage.Controls.Add(this.writeMemPixPerLineLabel);
			this.optionsPage.Controls.Add(this.WriteMemPixPerLineTextBox);
			this.optionsPage.Controls.Add(this.WriteMemIsVideoCheckBox);
			this.optionsPage.Controls.Add(this.UseFilePPSCheckBox);
			this.optionsPage.Controls.Add(this.PPSFilenameTextBox);
			this.optionsPage.Controls.Add(this.PPSFilenameBrowseButton);
			this.optionsPage.Controls.Add(this.SearchOnlyPktHdrCheckBox);
			this.optionsPage.Controls.Add(this.ShowLPHSSignalingCheckbox);
			this.optionsPage.Controls.Add(this.DisablePktDecodeCheckBox);
			this.optionsPage.Controls.Add(this.DisableDisassemblyCheckBox);
			this.optionsPage.Controls.Add(this.CollapseZeroTrailCheckBox);
			this.optionsPage.Controls.Add(this.DisplaySkippedHighlightCheckBox);
			this.optionsPage.Controls.Add(this.DisplayPixelDataCheckBox);
			this.optionsPage.Controls.Add(this.ShowPktFieldsOnPayloadCheckbox);
			this.optionsPage.Location = new System.Drawing.Point(4, 24);
			this.optionsPage.Name = "optionsPage";
			this.optionsPage.Padding = new System.Windows.Forms.Padding(3);
			this.optionsPage.Size = new System.Drawing.Size(1180, 240);
			this.optionsPage.TabIndex = 4;
			this.optionsPage.Text = "Options";
			this.optionsPage.UseVisualStyleBackColor = true;
			// 
			// memDepthLabel
			// 
			this.memDepthLabel.AutoSize = true;
			this.memDepthLabel.Location = new System.Drawing.Point(6, 11);
			this.memDepthLabel.Name = "memDepthLabel";
			this.memDepthLabel.Size = new System.Drawing.Size(90, 15);
			this.memDepthLabel.TabIndex = 0;
			this.memDepthLabel.Text = "Memory Depth";
			// 
			// MemoryDepthComboBox
			// 
			this.MemoryDepthComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MemoryDepthComboBox.FormattingEnabled = true;
			this.MemoryDepthComboBox.Location = new System.Drawing.Point(170, 8);
			this.MemoryDepthComboBox.Name = "MemoryDepthComboBox";
			this.MemoryDepthComboBox.Size = new System.Drawing.Size(100, 23);
			this.MemoryDepthComboBox.TabIndex = 1;
			// 
			// prefillPctLabel
			// 
			this.prefillPctLabel.AutoSize = true;
			this.prefillPctLabel.Location = new System.Drawing.Point(6, 39);
			this.prefillPctLabel.Name = "prefillPctLabel";
			this.prefillPctLabel.Size = new System.Drawing.Size(70, 15);
			this.prefillPctLabel.TabIndex = 2;
			this.prefillPctLabel.Text = "Prefill (%)";
			// 
			// PrefillPctUpDown
			// 
			this.PrefillPctUpDown.Location = new System.Drawing.Point(170, 36);
			this.PrefillPctUpDown.Maximum = new decimal(new int[] {
            95,
            0,
            0,
            0});
			this.PrefillPctUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.PrefillPctUpDown.Name = "PrefillPctUpDown";
			this.PrefillPctUpDown.Size = new System.Drawing.Size(60, 21);
			this.PrefillPctUpDown.TabIndex = 3;
			this.PrefillPctUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// AllowTrigBeforePrefillCheckBox
			// 
			this.AllowTrigBeforePrefillCheckBox.AutoSize = true;
			this.AllowTrigBeforePrefillCheckBox.Location = new System.Drawing.Point(9, 63);
			this.AllowTrigBeforePrefillCheckBox.Name = "AllowTrigBeforePrefillCheckBox";
			this.AllowTrigBeforePrefillCheckBox.Size = new System.Drawing.Size(200, 19);
			this.AllowTrigBeforePrefillCheckBox.TabIndex = 4;
			this.AllowTrigBeforePrefillCheckBox.Text = "Allow Trigger Before Prefill";
			this.AllowTrigBeforePrefillCheckBox.UseVisualStyleBackColor = true;
			// 
			// rawDecodeFmtLabel
			// 
			this.rawDecodeFmtLabel.AutoSize = true;
			this.rawDecodeFmtLabel.Location = new System.Drawing.Point(6, 92);
			this.rawDecodeFmtLabel.Name = "rawDecodeFmtLabel";
			this.rawDecodeFmtLabel.Size = new System.Drawing.Size(120, 15);
			this.rawDecodeFmtLabel.TabIndex = 5;
			this.rawDecodeFmtLabel.Text = "Raw Decode Format";
			// 
			// RawDecodeFmtComboBox
			// 
			this.RawDecodeFmtComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RawDecodeFmtComboBox.FormattingEnabled = true;
			this.RawDecodeFmtComboBox.Location = new System.Drawing.Point(170, 89);
			this.RawDecodeFmtComboBox.Name = "RawDecodeFmtComboBox";
			this.RawDecodeFmtComboBox.Size = new System.Drawing.Size(140, 23);
			this.RawDecodeFmtComboBox.TabIndex = 6;
			this.RawDecodeFmtComboBox.SelectedIndexChanged += new System.EventHandler(this.RawDecodeFmtComboBox_SelectedIndexChanged);
			// 
			// display3DOrientationLabel
			// 
			this.display3DOrientationLabel.AutoSize = true;
			this.display3DOrientationLabel.Location = new System.Drawing.Point(6, 121);
			this.display3DOrientationLabel.Name = "display3DOrientationLabel";
			this.display3DOrientationLabel.Size = new System.Drawing.Size(140, 15);
			this.display3DOrientationLabel.TabIndex = 7;
			this.display3DOrientationLabel.Text = "3D Display Orientation";
			// 
			// Display3DOrientationComboBox
			// 
			this.Display3DOrientationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Display3DOrientationComboBox.FormattingEnabled = true;
			this.Display3DOrientationComboBox.Location = new System.Drawing.Point(170, 118);
			this.Display3DOrientationComboBox.Name = "Display3DOrientationComboBox";
			this.Display3DOrientationComboBox.Size = new System.Drawing.Size(140, 23);
			this.Display3DOrientationComboBox.TabIndex = 8;
			this.Display3DOrientationComboBox.SelectedIndexChanged += new System.EventHandler(this.Display3DOrientationComboBox_SelectedIndexChanged);
			// 
			// ToggleHostButton
			// 
			this.ToggleHostButton.Location = new System.Drawing.Point(9, 150);
			this.ToggleHostButton.Name = "ToggleHostButton";
			this.ToggleHostButton.Size = new System.Drawing.Size(180, 26);
			this.ToggleHostButton.TabIndex = 9;
			this.ToggleHostButton.Text = "Swap Host/Peripheral";
			this.ToggleHostButton.UseVisualStyleBackColor = true;
			this.ToggleHostButton.Click += new System.EventHandler(this.ToggleHostButton_Click);
			// 
			// writeMemPixFmtLabel
			// 
			this.writeMemPixFmtLabel.AutoSize = true;
			this.writeMemPixFmtLabel.Location = new System.Drawing.Point(340, 11);
			this.writeMemPixFmtLabel.Name = "writeMemPixFmtLabel";
			this.writeMemPixFmtLabel.Size = new System.Drawing.Size(140, 15);
			this.writeMemPixFmtLabel.TabIndex = 10;
			this.writeMemPixFmtLabel.Text = "WriteMem Pixel Format";
			// 
			// WriteMemPixFmtComboBox
			// 
			this.WriteMemPixFmtComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.WriteMemPixFmtComboBox.FormattingEnabled = true;
			this.WriteMemPixFmtComboBox.Location = new System.Drawing.Point(510, 8);
			this.WriteMemPixFmtComboBox.Name = "WriteMemPixFmtComboBox";
			this.WriteMemPixFmtComboBox.Size = new System.Drawing.Size(200, 23);
			this.WriteMemPixFmtComboBox.TabIndex = 11;
			this.WriteMemPixFmtComboBox.SelectedIndexChanged += new System.EventHandler(this.WriteMemPixFmtComboBox_SelectedIndexChanged);
			// 
			// writeMemRGBBitOrderLabel
			// 
			this.writeMemRGBBitOrderLabel.AutoSize = true;
			this.writeMemRGBBitOrderLabel.Location = new System.Drawing.Point(340, 39);
			this.writeMemRGBBitOrderLabel.Name = "writeMemRGBBitOrderLabel";
			this.writeMemRGBBitOrderLabel.Size = new System.Drawing.Size(150, 15);
			this.writeMemRGBBitOrderLabel.TabIndex = 12;
			this.writeMemRGBBitOrderLabel.Text = "WriteMem RGB Bit Order";
			// 
			// WriteMemRGBBitOrderComboBox
			// 
			this.WriteMemRGBBitOrderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.WriteMemRGBBitOrderComboBox.FormattingEnabled = true;
			this.WriteMemRGBBitOrderComboBox.Location = new System.Drawing.Point(510, 36);
			this.WriteMemRGBBitOrderComboBox.Name = "WriteMemRGBBitOrderComboBox";
			this.WriteMemRGBBitOrderComboBox.Size = new System.Drawing.Size(200, 23);
			this.WriteMemRGBBitOrderComboBox.TabIndex = 13;
			this.WriteMemRGBBitOrderComboBox.SelectedIndexChanged += new System.EventHandler(this.WriteMemRGBBitOrderComboBox_SelectedIndexChanged);
			// 
			// writeMemPixPerLineLabel
			// 
			this.writeMemPixPerLineLabel.AutoSize = true;
			this.writeMemPixPerLineLabel.Location = new System.Drawing.Point(340, 67);
			this.writeMemPixPerLineLabel.Name = "writeMemPixPerLineLabel";
			this.writeMemPixPerLineLabel.Size = new System.Drawing.Size(140, 15);
			this.writeMemPixPerLineLabel.TabIndex = 14;
			this.writeMemPixPerLineLabel.Text = "WriteMem Pix Per Line";
			// 
			// WriteMemPixPerLineTextBox
			// 
			this.WriteMemPixPerLineTextBox.Location = new System.Drawing.Point(510, 64);
			this.WriteMemPixPerLineTextBox.Name = "WriteMemPixPerLineTextBox";
			this.WriteMemPixPerLineTextBox.Size = new System.Drawing.Size(80, 21);
			this.WriteMemPixPerLineTextBox.TabIndex = 15;
			this.WriteMemPixPerLineTextBox.Leave += new System.EventHandler(this.WriteMemPixPerLineTextBox_Leave);
			// 
			// WriteMemIsVideoCheckBox
			// 
			this.WriteMemIsVideoCheckBox.AutoSize = true;
			this.WriteMemIsVideoCheckBox.Location = new System.Drawing.Point(343, 92);
			this.WriteMemIsVideoCheckBox.Name = "WriteMemIsVideoCheckBox";
			this.WriteMemIsVideoCheckBox.Size = new System.Drawing.Size(200, 19);
			this.WriteMemIsVideoCheckBox.TabIndex = 16;
			this.WriteMemIsVideoCheckBox.Text = "Interpret WriteMem as Video";
			this.WriteMemIsVideoCheckBox.UseVisualStyleBackColor = true;
			this.WriteMemIsVideoCheckBox.CheckedChanged += new System.EventHandler(this.WriteMemIsVideo_CheckedChanged);
			// 
			// UseFilePPSCheckBox
			// 
			this.UseFilePPSCheckBox.AutoSize = true;
			this.UseFilePPSCheckBox.Location = new System.Drawing.Point(343, 118);
			this.UseFilePPSCheckBox.Name = "UseFilePPSCheckBox";
			this.UseFilePPSCheckBox.Size = new System.Drawing.Size(160, 19);
			this.UseFilePPSCheckBox.TabIndex = 17;
			this.UseFilePPSCheckBox.Text = "Use PPS From File";
			this.UseFilePPSCheckBox.UseVisualStyleBackColor = true;
			this.UseFilePPSCheckBox.CheckedChanged += new System.EventHandler(this.UseFilePPSCheckBox_CheckedChanged);
			// 
			// PPSFilenameTextBox
			// 
			this.PPSFilenameTextBox.Location = new System.Drawing.Point(343, 144);
			this.PPSFilenameTextBox.Name = "PPSFilenameTextBox";
			this.PPSFilenameTextBox.Size = new System.Drawing.Size(300, 21);
			this.PPSFilenameTextBox.TabIndex = 18;
			this.PPSFilenameTextBox.Leave += new System.EventHandler(this.PPSFilenameTextBox_Leave);
			// 
			// PPSFilenameBrowseButton
			// 
			this.PPSFilenameBrowseButton.Location = new System.Drawing.Point(649, 142);
			this.PPSFilenameBrowseButton.Name = "PPSFilenameBrowseButton";
			this.PPSFilenameBrowseButton.Size = new System.Drawing.Size(80, 26);
			this.PPSFilenameBrowseButton.TabIndex = 19;
			this.PPSFilenameBrowseButton.Text = "Browse...";
			this.PPSFilenameBrowseButton.UseVisualStyleBackColor = true;
			this.PPSFilenameBrowseButton.Click += new System.EventHandler(this.PPSFilenameBrowseButton_Click);
			// 
			// SearchOnlyPktHdrCheckBox
			// 
			this.SearchOnlyPktHdrCheckBox.AutoSize = true;
			this.SearchOnlyPktHdrCheckBox.Location = new System.Drawing.Point(760, 8);
			this.SearchOnlyPktHdrCheckBox.Name = "SearchOnlyPktHdrCheckBox";
			this.SearchOnlyPktHdrCheckBox.Size = new System.Drawing.Size(220, 19);
			this.SearchOnlyPktHdrCheckBox.TabIndex = 20;
			this.SearchOnlyPktHdrCheckBox.Text = "Search Packet Headers Only";
			this.SearchOnlyPktHdrCheckBox.UseVisualStyleBackColor = true;
			this.SearchOnlyPktHdrCheckBox.CheckedChanged += new System.EventHandler(this.SearchOnlyPktHdrCheckBox_CheckedChanged);
			// 
			// ShowLPHSSignalingCheckbox
			// 
			this.ShowLPHSSignalingCheckbox.AutoSize = true;
			this.ShowLPHSSignalingCheckbox.Location = new System.Drawing.Point(760, 34);
			this.ShowLPHSSignalingCheckbox.Name = "ShowLPHSSignalingCheckbox";
			this.ShowLPHSSignalingCheckbox.Size = new System.Drawing.Size(220, 19);
			this.ShowLPHSSignalingCheckbox.TabIndex = 21;
			this.ShowLPHSSignalingCheckbox.Text = "Show LP/HS Signaling";
			this.ShowLPHSSignalingCheckbox.UseVisualStyleBackColor = true;
			this.ShowLPHSSignalingCheckbox.CheckedChanged += new System.EventHandler(this.ShowLPHSSignalingCheckbox_CheckedChanged);
			// 
			// DisablePktDecodeCheckBox
			// 
			this.DisablePktDecodeCheckBox.AutoSize = true;
			this.DisablePktDecodeCheckBox.Location = new System.Drawing.Point(760, 60);
			this.DisablePktDecodeCheckBox.Name = "DisablePktDecodeCheckBox";
			this.DisablePktDecodeCheckBox.Size = new System.Drawing.Size(220, 19);
			this.DisablePktDecodeCheckBox.TabIndex = 22;
			this.DisablePktDecodeCheckBox.Text = "Disable Packet Decode";
			this.DisablePktDecodeCheckBox.UseVisualStyleBackColor = true;
			this.DisablePktDecodeCheckBox.CheckedChanged += new System.EventHandler(this.DisablePktDecodeCheckBox_CheckedChanged);
			// 
			// DisableDisassemblyCheckBox
			// 
			this.DisableDisassemblyCheckBox.AutoSize = true;
			this.DisableDisassemblyCheckBox.Location = new System.Drawing.Point(760, 86);
			this.DisableDisassemblyCheckBox.Name = "DisableDisassemblyCheckBox";
			this.DisableDisassemblyCheckBox.Size = new System.Drawing.Size(220, 19);
			this.DisableDisassemblyCheckBox.TabIndex = 23;
			this.DisableDisassemblyCheckBox.Text = "Disable Disassembly";
			this.DisableDisassemblyCheckBox.UseVisualStyleBackColor = true;
			this.DisableDisassemblyCheckBox.CheckedChanged += new System.EventHandler(this.DisableDisassemblyCheckBox_CheckedChanged);
			// 
			// CollapseZeroTrailCheckBox
			// 
			this.CollapseZeroTrailCheckBox.AutoSize = true;
			this.CollapseZeroTrailCheckBox.Location = new System.Drawing.Point(760, 112);
			this.CollapseZeroTrailCheckBox.Name = "CollapseZeroTrailCheckBox";
			this.CollapseZeroTrailCheckBox.Size = new System.Drawing.Size(220, 19);
			this.CollapseZeroTrailCheckBox.TabIndex = 24;
			this.CollapseZeroTrailCheckBox.Text = "Collapse HS-Zero/HS-Trail";
			this.CollapseZeroTrailCheckBox.UseVisualStyleBackColor = true;
			this.CollapseZeroTrailCheckBox.CheckedChanged += new System.EventHandler(this.CollapseZeroTrailCheckBox_CheckedChanged);
			// 
			// DisplaySkippedHighlightCheckBox
			// 
			this.DisplaySkippedHighlightCheckBox.AutoSize = true;
			this.DisplaySkippedHighlightCheckBox.Location = new System.Drawing.Point(760, 138);
			this.DisplaySkippedHighlightCheckBox.Name = "DisplaySkippedHighlightCheckBox";
			this.DisplaySkippedHighlightCheckBox.Size = new System.Drawing.Size(220, 19);
			this.DisplaySkippedHighlightCheckBox.TabIndex = 25;
			this.DisplaySkippedHighlightCheckBox.Text = "Highlight Filter Gaps";
			this.DisplaySkippedHighlightCheckBox.UseVisualStyleBackColor = true;
			this.DisplaySkippedHighlightCheckBox.CheckedChanged += new System.EventHandler(this.DisplaySkippedHighlightCheckBox_CheckedChanged);
			// 
			// DisplayPixelDataCheckBox
			// 
			this.DisplayPixelDataCheckBox.AutoSize = true;
			this.DisplayPixelDataCheckBox.Location = new System.Drawing.Point(760, 164);
			this.DisplayPixelDataCheckBox.Name = "DisplayPixelDataCheckBox";
			this.DisplayPixelDataCheckBox.Size = new System.Drawing.Size(220, 19);
			this.DisplayPixelDataCheckBox.TabIndex = 26;
			this.DisplayPixelDataCheckBox.Text = "Show Video Payload as Pixels";
			this.DisplayPixelDataCheckBox.UseVisualStyleBackColor = true;
			this.DisplayPixelDataCheckBox.CheckedChanged += new System.EventHandler(this.DisplayPixelDataCheckBox_CheckedChanged);
			// 
			// ShowPktFieldsOnPayloadCheckbox
			// 
			this.ShowPktFieldsOnPayloadCheckbox.AutoSize = true;
			this.ShowPktFieldsOnPayloadCheckbox.Location = new System.Drawing.Point(760, 190);
			this.ShowPktFieldsOnPayloadCheckbox.Name = "ShowPktFieldsOnPayloadCheckbox";
			this.ShowPktFieldsOnPayloadCheckbox.Size = new System.Drawing.Size(240, 19);
			this.ShowPktFieldsOnPayloadCheckbox.TabIndex = 27;
			this.ShowPktFieldsOnPayloadCheckbox.Text = "Show Packet Fields on Payload Bytes";
			this.ShowPktFieldsOnPayloadCheckbox.UseVisualStyleBackColor = true;
			this.ShowPktFieldsOnPayloadCheckbox.CheckedChanged += new System.EventHandler(this.ShowPktFieldsOnPayloadCheckbox_CheckedChanged);
			// 
			// collapsePage
			// 
			this.collapsePage.Location = new System.Drawing.Point(4, 24);
			this.collapsePage.Name = "collapsePage";
			this.collapsePage.Padding = new System.Windows.Forms.Padding(3);
			this.collapsePage.Size = new System.Drawing.Size(1180, 240);
			this.collapsePage.TabIndex = 5;
			this.collapsePage.Text = "Hide/Show";
			this.collapsePage.UseVisualStyleBackColor = true;
			// 
			// debugPage
			// 
			this.debugPage.Location = new System.Drawing.Point(4, 24);
			this.debugPage.Name = "debugPage";
			this.debugPage.Padding = new System.Windows.Forms.Padding(3);
			this.debugPage.Size = new System.Drawing.Size(1180, 240);
			this.debugPage.TabIndex = 6;
			this.debugPage.Text = "Debug";
			this.debugPage.UseVisualStyleBackColor = true;
			// 
			// mainStatus
			// 
			this.mainStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel,
            this.RunStatusLabel});
			this.mainStatus.Location = new System.Drawing.Point(0, 798);
			this.mainStatus.Name = "mainStatus";
			this.mainStatus.Size = new System.Drawing.Size(1200, 22);
			this.mainStatus.TabIndex = 14;
			this.mainStatus.Text = "mainStatus";
			// 
			// statusLabel
			// 
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(1085, 17);
			this.statusLabel.Spring = true;
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// RunStatusLabel
			// 
			this.RunStatusLabel.AutoSize = false;
			this.RunStatusLabel.Name = "RunStatusLabel";
			this.RunStatusLabel.Size = new System.Drawing.Size(100, 17);
			this.RunStatusLabel.Visible = false;
			// 
			// DisassemblyForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(1200, 820);
			this.Controls.Add(this.disassemblyMenuStrip);
			this.Controls.Add(this.RunStopButton);
			this.Controls.Add(this.ReanalyzeButton);
			this.Controls.Add(this.configMnemButton);
			this.Controls.Add(this.fontSizeLabel);
			this.Controls.Add(this.FontSizeUpDown);
			this.Controls.Add(this.cursor1Check);
			this.Controls.Add(this.cursor2Check);
			this.Controls.Add(this.trigCheck);
			this.Controls.Add(this.cursorStatusGrid);
			this.Controls.Add(this.Grid);
			this.Controls.Add(this.vScrollBar);
			this.Controls.Add(this.cursorPanel);
			this.Controls.Add(this.tabCtrl);
			this.Controls.Add(this.mainStatus);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.MainMenuStrip = this.disassemblyMenuStrip;
			this.MinimumSize = new System.Drawing.Size(900, 600);
			this.Name = "DisassemblyForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
			this.Text = "Disassembly";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DisassemblyForm_FormClosing);
			this.Resize += new System.EventHandler(this.Form_Resize);
			this.disassemblyMenuStrip.ResumeLayout(false);
			this.disassemblyMenuStrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.FontSizeUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cursorStatusGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.tabCtrl.ResumeLayout(false);
			this.filterPage.ResumeLayout(false);
			this.filterPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.filterGrid)).EndInit();
			this.searchPage.ResumeLayout(false);
			this.searchPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.searchGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusGrid)).EndInit();
			this.videoPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.videoGrid)).EndInit();
			this.packetsPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.packetsGrid)).EndInit();
			this.optionsPage.ResumeLayout(false);
			this.optionsPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.PrefillPctUpDown)).EndInit();
			this.mainStatus.ResumeLayout(false);
			this.mainStatus.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        #region controls
        private System.Windows.Forms.MenuStrip disassemblyMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportAllToCSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportSelectionToCSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exportAllToPDFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportSelectionToPDFToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exportAllToPKTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportSelectionToPKTToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem saveSelectionToCfgToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trimDisassemblyToSelectedLinesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearDisassemblyToolStripMenuItem;
        private System.Windows.Forms.Button RunStopButton;
        private System.Windows.Forms.Button ReanalyzeButton;
        private System.Windows.Forms.Button configMnemButton;
        private System.Windows.Forms.Label fontSizeLabel;
        private System.Windows.Forms.NumericUpDown FontSizeUpDown;
        private System.Windows.Forms.CheckBox cursor1Check;
        private System.Windows.Forms.CheckBox cursor2Check;
        private System.Windows.Forms.CheckBox trigCheck;
        private System.Windows.Forms.DataGridView cursorStatusGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn cursorStatusCurs1Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn cursorStatusCurs2Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn cursorStatusDeltaColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cursorStatusSelColumn;
        private System.Windows.Forms.DataGridView Grid;
        private System.Windows.Forms.VScrollBar vScrollBar;
        private CustomControls.CursorPanel cursorPanel;
        private BelriTia.CustomTabControl tabCtrl;
        private System.Windows.Forms.TabPage filterPage;
        private CustomControls.FlickerFreeCheckedListBox FilterListBox;
        private System.Windows.Forms.RadioButton FilterSelectedButton;
        private System.Windows.Forms.RadioButton ShowSelectedButton;
        private System.Windows.Forms.RadioButton DisableButton;
        private System.Windows.Forms.Button SetAllButton;
        private System.Windows.Forms.Button ClearAllButton;
        private CustomControls.FilterGrid filterGrid;
        private System.Windows.Forms.DataGridViewComboBoxColumn filterOpColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn filterFieldColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn filterCompColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn filterValueColumn;
        private System.Windows.Forms.Button FilterApplyButton;
        private System.Windows.Forms.Button FilterClearButton;
        private System.Windows.Forms.TabPage searchPage;
        private CustomControls.FilterGrid searchGrid;
        private System.Windows.Forms.DataGridViewComboBoxColumn searchOpColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn searchFieldColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn searchCompColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn searchValueColumn;
        private System.Windows.Forms.Button SearchApplyButton;
        private System.Windows.Forms.Button SearchClearButton;
        private System.Windows.Forms.Button NextSearchButton;
        private System.Windows.Forms.Button PrevSearchButton;
        private System.Windows.Forms.Button NextPktButton;
        private System.Windows.Forms.Button PrevPktButton;
        private System.Windows.Forms.CheckBox HighlightCheckBox;
        private System.Windows.Forms.DataGridView statusGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn statusNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn statusCountColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn statusPctColumn;
        private System.Windows.Forms.Button UpdateSearchCntButton;
        private System.Windows.Forms.TabPage videoPage;
        private System.Windows.Forms.DataGridView videoGrid;
        private System.Windows.Forms.Button VideoCheckAllButton;
        private System.Windows.Forms.Button VideoCheckNoneButton;
        private System.Windows.Forms.Button VideoSaveButton;
        private System.Windows.Forms.TabPage packetsPage;
        private System.Windows.Forms.DataGridView packetsGrid;
        private System.Windows.Forms.TabPage optionsPage;
        private System.Windows.Forms.Label memDepthLabel;
        private System.Windows.Forms.ComboBox MemoryDepthComboBox;
        private System.Windows.Forms.Label prefillPctLabel;
        private System.Windows.Forms.NumericUpDown PrefillPctUpDown;
        private System.Windows.Forms.CheckBox AllowTrigBeforePrefillCheckBox;
        private System.Windows.Forms.Label rawDecodeFmtLabel;
        private System.Windows.Forms.ComboBox RawDecodeFmtComboBox;
        private System.Windows.Forms.Label display3DOrientationLabel;
        private System.Windows.Forms.ComboBox Display3DOrientationComboBox;
        private System.Windows.Forms.Button ToggleHostButton;
        private System.Windows.Forms.Label writeMemPixFmtLabel;
        private System.Windows.Forms.ComboBox WriteMemPixFmtComboBox;
        private System.Windows.Forms.Label writeMemRGBBitOrderLabel;
        private System.Windows.Forms.ComboBox WriteMemRGBBitOrderComboBox;
        private System.Windows.Forms.Label writeMemPixPerLineLabel;
        private System.Windows.Forms.TextBox WriteMemPixPerLineTextBox;
        private System.Windows.Forms.CheckBox WriteMemIsVideoCheckBox;
        private System.Windows.Forms.CheckBox UseFilePPSCheckBox;
        private System.Windows.Forms.TextBox PPSFilenameTextBox;
        private System.Windows.Forms.Button PPSFilenameBrowseButton;
        private System.Windows.Forms.CheckBox SearchOnlyPktHdrCheckBox;
        private System.Windows.Forms.CheckBox ShowLPHSSignalingCheckbox;
        private System.Windows.Forms.CheckBox DisablePktDecodeCheckBox;
        private System.Windows.Forms.CheckBox DisableDisassemblyCheckBox;
        private System.Windows.Forms.CheckBox CollapseZeroTrailCheckBox;
        private System.Windows.Forms.CheckBox DisplaySkippedHighlightCheckBox;
        private System.Windows.Forms.CheckBox DisplayPixelDataCheckBox;
        private System.Windows.Forms.CheckBox ShowPktFieldsOnPayloadCheckbox;
        // Clicking its tab folds the tab control down to its tabs (CollapseTabIndex) or unfolds it.
        private System.Windows.Forms.TabPage collapsePage;
        private System.Windows.Forms.TabPage debugPage;
        private System.Windows.Forms.StatusStrip mainStatus;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripStatusLabel RunStatusLabel;
        #endregion

        #region form state
        // The control form reads the decoder and display manager (RPC pass-through), and sets
        // m_exportPktVisible before an RPC PKT export.
        public DPhyMgr m_dphyMgr;
        public DPhyData m_dphyData;
        public bool m_exportPktVisible = false;

        private DPhyDecoderHS.DPhyDecoderHSCtlForm m_preprocCtrlForm;
        private Form m_parent;
        private CustomTabControl m_customTabCtrl;

        private bool m_lock = false;
        private bool m_updating = false;
        private bool m_initialized = false;
        private bool m_writeFileAbort = false;
        private bool m_settingCursors = false;
        private bool m_updatePktInx = false;
        private bool m_changingDisplayIndex = false;
        private bool m_inMultiKeyStroke = false;
        private Keys m_firstKeyStroke = Keys.None;

        // Current cell of the main grid: a record index and a grid column (-1 = none).
        private int m_currentCellRecInx = 0;
        private int m_currentCellColInx = -1;
        // Grid cell the last context menu was opened on.
        private int m_contextGridRow = 0;
        private int m_contextGridCol = 0;
        private int m_mouseX = 0;
        private int m_mouseY = 0;
        private DataGridView.HitTestInfo m_mouseDownHTI;
        private List<int> m_dragColumns = null;
        // Gap between the bottom of the grid and the top of the tab control, kept by Form_Resize.
        private int m_GridToTabCtrlDist = 0;

        private DataTable m_videoGridDataTable = new DataTable();
        private DataTable m_packetsGridDataTable = new DataTable();

        // Shortcut keys of the "Modify Filter/Search From Current Cell" submenus (none).
        private Keys[] m_filterSubMenuKeys = new Keys[] { Keys.None, Keys.None, Keys.None };
        private Keys[] m_searchSubMenuKeys = new Keys[] { Keys.None, Keys.None, Keys.None };

        // Arguments of the file write started by StartWriteFileThread (m_threadFn holds the name).
        private int m_threadStartRecInx = 0;
        private int m_threadEndRecInx = 0;
        private int m_threadFileType = 0;
        #endregion
    }
}
