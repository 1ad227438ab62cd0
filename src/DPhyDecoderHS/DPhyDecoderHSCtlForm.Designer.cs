using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BelriTia;

namespace DPhyDecoderHS
{
    public partial class DPhyDecoderHSCtlForm : Form
    {
        
        private void InitializeComponent()
        {
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node0");
			this.cursor1Check = new System.Windows.Forms.CheckBox();
			this.cursor2Check = new System.Windows.Forms.CheckBox();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.EscapeModeCheckBox = new System.Windows.Forms.CheckBox();
			this.MIPIStandardComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.StatusGroupBox = new System.Windows.Forms.GroupBox();
			this.SendButton = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.IdleTimeoutComboBox = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.LaneCntComboBox = new System.Windows.Forms.ComboBox();
			this.HSBitRateTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ConfigGroupBox = new System.Windows.Forms.GroupBox();
			this.HSRespSupportComboBox = new System.Windows.Forms.ComboBox();
			this.label21 = new System.Windows.Forms.Label();
			this.CSI2ScramblingCB = new System.Windows.Forms.CheckBox();
			this.DSI2ScramblingCB = new System.Windows.Forms.CheckBox();
			this.TrigShowDisasmButton = new System.Windows.Forms.Button();
			this.TrigOutOnCaptureOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.LaneMapCombo = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.ReceiveModeCheckBox = new System.Windows.Forms.CheckBox();
			this.DisableSyncDetCheckBox = new System.Windows.Forms.CheckBox();
			this.CalConfigButton = new System.Windows.Forms.Button();
			this.CalDlyButton = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.HSClockAdjustUpDown = new System.Windows.Forms.NumericUpDown();
			this.AutoHSFreqCheckBox = new System.Windows.Forms.CheckBox();
			this.ModifiedLabel = new System.Windows.Forms.Label();
			this.TabCtl = new BelriTia.CustomTabControl();
			this.TriggerPage = new System.Windows.Forms.TabPage();
			this.HSClkResetButton = new System.Windows.Forms.Button();
			this.TriggerExpandButton = new System.Windows.Forms.Button();
			this.TriggerCollapseButton = new System.Windows.Forms.Button();
			this.TriggerTreeView = new System.Windows.Forms.TreeView();
			this.DefaultTriggerButton = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.TriggerEqTextBox = new System.Windows.Forms.TextBox();
			this.SetAllTriggerPktsButton = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.ClearAllTriggerPktsButton = new System.Windows.Forms.Button();
			this.TriggerTypeCombo = new System.Windows.Forms.ComboBox();
			this.ReceivePage = new System.Windows.Forms.TabPage();
			this.label20 = new System.Windows.Forms.Label();
			this.LPStatePeriodUpDown = new System.Windows.Forms.NumericUpDown();
			this.label19 = new System.Windows.Forms.Label();
			this.AutoLPDTCheckBox = new System.Windows.Forms.CheckBox();
			this.ResponseMsgTextBox = new System.Windows.Forms.TextBox();
			this.label18 = new System.Windows.Forms.Label();
			this.CustomTerminationCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.label16 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.radioButton6 = new System.Windows.Forms.RadioButton();
			this.radioButton5 = new System.Windows.Forms.RadioButton();
			this.radioButton4 = new System.Windows.Forms.RadioButton();
			this.label15 = new System.Windows.Forms.Label();
			this.panel4 = new System.Windows.Forms.Panel();
			this.radioButton9 = new System.Windows.Forms.RadioButton();
			this.radioButton8 = new System.Windows.Forms.RadioButton();
			this.radioButton7 = new System.Windows.Forms.RadioButton();
			this.label14 = new System.Windows.Forms.Label();
			this.panel5 = new System.Windows.Forms.Panel();
			this.radioButton12 = new System.Windows.Forms.RadioButton();
			this.radioButton11 = new System.Windows.Forms.RadioButton();
			this.radioButton10 = new System.Windows.Forms.RadioButton();
			this.label13 = new System.Windows.Forms.Label();
			this.panel6 = new System.Windows.Forms.Panel();
			this.radioButton15 = new System.Windows.Forms.RadioButton();
			this.radioButton14 = new System.Windows.Forms.RadioButton();
			this.radioButton13 = new System.Windows.Forms.RadioButton();
			this.label8 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.ConfigGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.HSClockAdjustUpDown)).BeginInit();
			this.TabCtl.SuspendLayout();
			this.TriggerPage.SuspendLayout();
			this.ReceivePage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.LPStatePeriodUpDown)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// cursor1Check
			// 
			this.cursor1Check.Location = new System.Drawing.Point(0, 0);
			this.cursor1Check.Name = "cursor1Check";
			this.cursor1Check.Size = new System.Drawing.Size(104, 24);
			this.cursor1Check.TabIndex = 0;
			// 
			// cursor2Check
			// 
			this.cursor2Check.Location = new System.Drawing.Point(0, 0);
			this.cursor2Check.Name = "cursor2Check";
			this.cursor2Check.Size = new System.Drawing.Size(104, 24);
			this.cursor2Check.TabIndex = 0;
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Location = new System.Drawing.Point(0, 0);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(20, 80);
			this.vScrollBar1.TabIndex = 0;
			// 
			// EscapeModeCheckBox
			// 
			this.EscapeModeCheckBox.AutoSize = true;
			this.EscapeModeCheckBox.Location = new System.Drawing.Point(243, 12);
			this.EscapeModeCheckBox.Name = "EscapeModeCheckBox";
			this.EscapeModeCheckBox.Size = new System.Drawing.Size(108, 20);
			this.EscapeModeCheckBox.TabIndex = 8;
			this.EscapeModeCheckBox.Text = "Escape Mode";
			this.EscapeModeCheckBox.UseVisualStyleBackColor = true;
			this.EscapeModeCheckBox.CheckedChanged += new System.EventHandler(this.EscapeModeCheckBox_CheckedChanged);
			// 
			// MIPIStandardComboBox
			// 
			this.MIPIStandardComboBox.AllowDrop = true;
			this.MIPIStandardComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MIPIStandardComboBox.FormattingEnabled = true;
			this.MIPIStandardComboBox.Items.AddRange(new object[] {
            "DSI",
            "CSI"});
			this.MIPIStandardComboBox.Location = new System.Drawing.Point(118, 16);
			this.MIPIStandardComboBox.Name = "MIPIStandardComboBox";
			this.MIPIStandardComboBox.Size = new System.Drawing.Size(93, 23);
			this.MIPIStandardComboBox.TabIndex = 0;
			this.MIPIStandardComboBox.SelectedIndexChanged += new System.EventHandler(this.MIPIStandardComboBox_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(32, 19);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(85, 15);
			this.label2.TabIndex = 54;
			this.label2.Text = "MIPI Standard";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// StatusGroupBox
			// 
			this.StatusGroupBox.Location = new System.Drawing.Point(7, 225);
			this.StatusGroupBox.Name = "StatusGroupBox";
			this.StatusGroupBox.Size = new System.Drawing.Size(412, 392);
			this.StatusGroupBox.TabIndex = 60;
			this.StatusGroupBox.TabStop = false;
			this.StatusGroupBox.Text = "Status";
			// 
			// SendButton
			// 
			this.SendButton.Location = new System.Drawing.Point(332, 135);
			this.SendButton.Name = "SendButton";
			this.SendButton.Size = new System.Drawing.Size(69, 38);
			this.SendButton.TabIndex = 15;
			this.SendButton.Text = "Send";
			this.SendButton.UseVisualStyleBackColor = true;
			this.SendButton.Click += new System.EventHandler(this.SendButton_Click);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(42, 69);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(75, 15);
			this.label5.TabIndex = 74;
			this.label5.Text = "Idle Timeout";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// IdleTimeoutComboBox
			// 
			this.IdleTimeoutComboBox.AllowDrop = true;
			this.IdleTimeoutComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.IdleTimeoutComboBox.FormattingEnabled = true;
			this.IdleTimeoutComboBox.Items.AddRange(new object[] {
            "DSI",
            "CSI"});
			this.IdleTimeoutComboBox.Location = new System.Drawing.Point(118, 64);
			this.IdleTimeoutComboBox.Name = "IdleTimeoutComboBox";
			this.IdleTimeoutComboBox.Size = new System.Drawing.Size(93, 23);
			this.IdleTimeoutComboBox.TabIndex = 2;
			this.IdleTimeoutComboBox.SelectedIndexChanged += new System.EventHandler(this.IdleTimeoutComboBox_SelectedIndexChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(20, 44);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(97, 15);
			this.label7.TabIndex = 76;
			this.label7.Text = "Max Lane Count";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LaneCntComboBox
			// 
			this.LaneCntComboBox.AllowDrop = true;
			this.LaneCntComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LaneCntComboBox.FormattingEnabled = true;
			this.LaneCntComboBox.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4"});
			this.LaneCntComboBox.Location = new System.Drawing.Point(118, 40);
			this.LaneCntComboBox.Name = "LaneCntComboBox";
			this.LaneCntComboBox.Size = new System.Drawing.Size(93, 23);
			this.LaneCntComboBox.TabIndex = 1;
			this.LaneCntComboBox.SelectedIndexChanged += new System.EventHandler(this.LaneCntComboBox_SelectedIndexChanged);
			// 
			// HSBitRateTextBox
			// 
			this.HSBitRateTextBox.Location = new System.Drawing.Point(118, 136);
			this.HSBitRateTextBox.Name = "HSBitRateTextBox";
			this.HSBitRateTextBox.Size = new System.Drawing.Size(93, 21);
			this.HSBitRateTextBox.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(2, 139);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(115, 15);
			this.label1.TabIndex = 78;
			this.label1.Text = "HS Clk Rate (Mbps)";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ConfigGroupBox
			// 
			this.ConfigGroupBox.Controls.Add(this.HSRespSupportComboBox);
			this.ConfigGroupBox.Controls.Add(this.label21);
			this.ConfigGroupBox.Controls.Add(this.CSI2ScramblingCB);
			this.ConfigGroupBox.Controls.Add(this.DSI2ScramblingCB);
			this.ConfigGroupBox.Controls.Add(this.TrigShowDisasmButton);
			this.ConfigGroupBox.Controls.Add(this.TrigOutOnCaptureOnlyCheckBox);
			this.ConfigGroupBox.Controls.Add(this.LaneMapCombo);
			this.ConfigGroupBox.Controls.Add(this.label11);
			this.ConfigGroupBox.Controls.Add(this.ReceiveModeCheckBox);
			this.ConfigGroupBox.Controls.Add(this.DisableSyncDetCheckBox);
			this.ConfigGroupBox.Controls.Add(this.CalConfigButton);
			this.ConfigGroupBox.Controls.Add(this.CalDlyButton);
			this.ConfigGroupBox.Controls.Add(this.label6);
			this.ConfigGroupBox.Controls.Add(this.HSClockAdjustUpDown);
			this.ConfigGroupBox.Controls.Add(this.AutoHSFreqCheckBox);
			this.ConfigGroupBox.Controls.Add(this.ModifiedLabel);
			this.ConfigGroupBox.Controls.Add(this.SendButton);
			this.ConfigGroupBox.Controls.Add(this.label1);
			this.ConfigGroupBox.Controls.Add(this.EscapeModeCheckBox);
			this.ConfigGroupBox.Controls.Add(this.HSBitRateTextBox);
			this.ConfigGroupBox.Controls.Add(this.MIPIStandardComboBox);
			this.ConfigGroupBox.Controls.Add(this.label7);
			this.ConfigGroupBox.Controls.Add(this.label2);
			this.ConfigGroupBox.Controls.Add(this.LaneCntComboBox);
			this.ConfigGroupBox.Controls.Add(this.IdleTimeoutComboBox);
			this.ConfigGroupBox.Controls.Add(this.label5);
			this.ConfigGroupBox.Location = new System.Drawing.Point(6, 29);
			this.ConfigGroupBox.Name = "ConfigGroupBox";
			this.ConfigGroupBox.Size = new System.Drawing.Size(412, 195);
			this.ConfigGroupBox.TabIndex = 0;
			this.ConfigGroupBox.TabStop = false;
			this.ConfigGroupBox.Text = "Config";
			// 
			// HSRespSupportComboBox
			// 
			this.HSRespSupportComboBox.AllowDrop = true;
			this.HSRespSupportComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.HSRespSupportComboBox.FormattingEnabled = true;
			this.HSRespSupportComboBox.Items.AddRange(new object[] {
            "Full rate",
            "1/4 rate ph0",
            "1/4 rate ph1"});
			this.HSRespSupportComboBox.Location = new System.Drawing.Point(118, 88);
			this.HSRespSupportComboBox.Name = "HSRespSupportComboBox";
			this.HSRespSupportComboBox.Size = new System.Drawing.Size(93, 23);
			this.HSRespSupportComboBox.TabIndex = 97;
			this.HSRespSupportComboBox.SelectedIndexChanged += new System.EventHandler(this.HSRespSupportComboBox_SelectedIndexChanged);
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(15, 93);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(102, 15);
			this.label21.TabIndex = 98;
			this.label21.Text = "HS Resp Support";
			this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// CSI2ScramblingCB
			// 
			this.CSI2ScramblingCB.AutoSize = true;
			this.CSI2ScramblingCB.Location = new System.Drawing.Point(243, 112);
			this.CSI2ScramblingCB.Name = "CSI2ScramblingCB";
			this.CSI2ScramblingCB.Size = new System.Drawing.Size(166, 20);
			this.CSI2ScramblingCB.TabIndex = 96;
			this.CSI2ScramblingCB.Text = "Enable CSI2 Scrambling";
			this.CSI2ScramblingCB.UseVisualStyleBackColor = true;
			this.CSI2ScramblingCB.CheckedChanged += new System.EventHandler(this.CSI2ScramblingCB_CheckedChanged);
			// 
			// DSI2ScramblingCB
			// 
			this.DSI2ScramblingCB.AutoSize = true;
			this.DSI2ScramblingCB.Location = new System.Drawing.Point(243, 95);
			this.DSI2ScramblingCB.Name = "DSI2ScramblingCB";
			this.DSI2ScramblingCB.Size = new System.Drawing.Size(167, 20);
			this.DSI2ScramblingCB.TabIndex = 13;
			this.DSI2ScramblingCB.Text = "Enable DSI2 Scrambling";
			this.DSI2ScramblingCB.UseVisualStyleBackColor = true;
			this.DSI2ScramblingCB.CheckedChanged += new System.EventHandler(this.DSI2ScramblingCB_CheckedChanged);
			// 
			// TrigShowDisasmButton
			// 
			this.TrigShowDisasmButton.Location = new System.Drawing.Point(257, 135);
			this.TrigShowDisasmButton.Name = "TrigShowDisasmButton";
			this.TrigShowDisasmButton.Size = new System.Drawing.Size(69, 38);
			this.TrigShowDisasmButton.TabIndex = 14;
			this.TrigShowDisasmButton.Text = "Show Disasm";
			this.TrigShowDisasmButton.UseVisualStyleBackColor = true;
			this.TrigShowDisasmButton.Click += new System.EventHandler(this.TrigShowDisasmButton_Click);
			// 
			// TrigOutOnCaptureOnlyCheckBox
			// 
			this.TrigOutOnCaptureOnlyCheckBox.AutoSize = true;
			this.TrigOutOnCaptureOnlyCheckBox.Location = new System.Drawing.Point(243, 78);
			this.TrigOutOnCaptureOnlyCheckBox.Name = "TrigOutOnCaptureOnlyCheckBox";
			this.TrigOutOnCaptureOnlyCheckBox.Size = new System.Drawing.Size(167, 20);
			this.TrigOutOnCaptureOnlyCheckBox.TabIndex = 12;
			this.TrigOutOnCaptureOnlyCheckBox.Text = "Trig Out On Capture Only";
			this.TrigOutOnCaptureOnlyCheckBox.UseVisualStyleBackColor = true;
			this.TrigOutOnCaptureOnlyCheckBox.CheckedChanged += new System.EventHandler(this.TrigOutOnCaptureOnlyCheckBox_CheckedChanged);
			// 
			// LaneMapCombo
			// 
			this.LaneMapCombo.AllowDrop = true;
			this.LaneMapCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LaneMapCombo.FormattingEnabled = true;
			this.LaneMapCombo.Items.AddRange(new object[] {
            "DSI",
            "CSI"});
			this.LaneMapCombo.Location = new System.Drawing.Point(118, 112);
			this.LaneMapCombo.Name = "LaneMapCombo";
			this.LaneMapCombo.Size = new System.Drawing.Size(93, 23);
			this.LaneMapCombo.TabIndex = 3;
			this.LaneMapCombo.SelectedIndexChanged += new System.EventHandler(this.LaneMapCombo_SelectedIndexChanged);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(54, 117);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(63, 15);
			this.label11.TabIndex = 95;
			this.label11.Text = "Lane Map";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ReceiveModeCheckBox
			// 
			this.ReceiveModeCheckBox.AutoSize = true;
			this.ReceiveModeCheckBox.Location = new System.Drawing.Point(243, 29);
			this.ReceiveModeCheckBox.Name = "ReceiveModeCheckBox";
			this.ReceiveModeCheckBox.Size = new System.Drawing.Size(111, 20);
			this.ReceiveModeCheckBox.TabIndex = 9;
			this.ReceiveModeCheckBox.Text = "Receive Mode";
			this.ReceiveModeCheckBox.UseVisualStyleBackColor = true;
			this.ReceiveModeCheckBox.CheckedChanged += new System.EventHandler(this.ReceiveModeCheckBox_CheckedChanged);
			// 
			// DisableSyncDetCheckBox
			// 
			this.DisableSyncDetCheckBox.AutoSize = true;
			this.DisableSyncDetCheckBox.Location = new System.Drawing.Point(243, 61);
			this.DisableSyncDetCheckBox.Name = "DisableSyncDetCheckBox";
			this.DisableSyncDetCheckBox.Size = new System.Drawing.Size(161, 20);
			this.DisableSyncDetCheckBox.TabIndex = 11;
			this.DisableSyncDetCheckBox.Text = "Disable HS Sync Detect";
			this.DisableSyncDetCheckBox.UseVisualStyleBackColor = true;
			this.DisableSyncDetCheckBox.CheckedChanged += new System.EventHandler(this.DisableSyncDetCheckBox_CheckedChanged);
			// 
			// CalConfigButton
			// 
			this.CalConfigButton.Enabled = false;
			this.CalConfigButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.CalConfigButton.Location = new System.Drawing.Point(216, 160);
			this.CalConfigButton.Name = "CalConfigButton";
			this.CalConfigButton.Size = new System.Drawing.Size(33, 22);
			this.CalConfigButton.TabIndex = 7;
			this.CalConfigButton.Text = "...";
			this.CalConfigButton.UseVisualStyleBackColor = true;
			this.CalConfigButton.Visible = false;
			this.CalConfigButton.Click += new System.EventHandler(this.CalConfigButton_Click);
			// 
			// CalDlyButton
			// 
			this.CalDlyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.CalDlyButton.Location = new System.Drawing.Point(179, 160);
			this.CalDlyButton.Name = "CalDlyButton";
			this.CalDlyButton.Size = new System.Drawing.Size(34, 22);
			this.CalDlyButton.TabIndex = 6;
			this.CalDlyButton.Text = "Cal";
			this.CalDlyButton.UseVisualStyleBackColor = true;
			this.CalDlyButton.Click += new System.EventHandler(this.CalDlyButton_Click);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(13, 163);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(104, 15);
			this.label6.TabIndex = 82;
			this.label6.Text = "HS Clk Adjust (ps)";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// HSClockAdjustUpDown
			// 
			this.HSClockAdjustUpDown.Increment = new decimal(new int[] {
            20,
            0,
            0,
            0});
			this.HSClockAdjustUpDown.Location = new System.Drawing.Point(118, 160);
			this.HSClockAdjustUpDown.Name = "HSClockAdjustUpDown";
			this.HSClockAdjustUpDown.Size = new System.Drawing.Size(58, 21);
			this.HSClockAdjustUpDown.TabIndex = 5;
			this.HSClockAdjustUpDown.ValueChanged += new System.EventHandler(this.HSClkAdjustUpDown_ValueChanged);
			// 
			// AutoHSFreqCheckBox
			// 
			this.AutoHSFreqCheckBox.AutoSize = true;
			this.AutoHSFreqCheckBox.Location = new System.Drawing.Point(243, 45);
			this.AutoHSFreqCheckBox.Name = "AutoHSFreqCheckBox";
			this.AutoHSFreqCheckBox.Size = new System.Drawing.Size(104, 20);
			this.AutoHSFreqCheckBox.TabIndex = 10;
			this.AutoHSFreqCheckBox.Text = "Auto HS Freq";
			this.AutoHSFreqCheckBox.UseVisualStyleBackColor = true;
			this.AutoHSFreqCheckBox.CheckedChanged += new System.EventHandler(this.AutoHSFreqCheckBox_CheckedChanged);
			// 
			// ModifiedLabel
			// 
			this.ModifiedLabel.AutoSize = true;
			this.ModifiedLabel.Location = new System.Drawing.Point(341, 177);
			this.ModifiedLabel.Name = "ModifiedLabel";
			this.ModifiedLabel.Size = new System.Drawing.Size(55, 15);
			this.ModifiedLabel.TabIndex = 79;
			this.ModifiedLabel.Text = "Modified";
			// 
			// TabCtl
			// 
			this.TabCtl.CollapseTabIndex = 5;
			this.TabCtl.Controls.Add(this.TriggerPage);
			this.TabCtl.Controls.Add(this.ReceivePage);
			this.TabCtl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
			this.TabCtl.HotTrack = true;
			this.TabCtl.ItemSize = new System.Drawing.Size(0, 20);
			this.TabCtl.Location = new System.Drawing.Point(427, 10);
			this.TabCtl.Name = "TabCtl";
			this.TabCtl.SelectedIndex = 0;
			this.TabCtl.Size = new System.Drawing.Size(416, 610);
			this.TabCtl.TabIndex = 79;
			// 
			// TriggerPage
			// 
			this.TriggerPage.Controls.Add(this.HSClkResetButton);
			this.TriggerPage.Controls.Add(this.TriggerExpandButton);
			this.TriggerPage.Controls.Add(this.TriggerCollapseButton);
			this.TriggerPage.Controls.Add(this.TriggerTreeView);
			this.TriggerPage.Controls.Add(this.DefaultTriggerButton);
			this.TriggerPage.Controls.Add(this.label9);
			this.TriggerPage.Controls.Add(this.label3);
			this.TriggerPage.Controls.Add(this.TriggerEqTextBox);
			this.TriggerPage.Controls.Add(this.SetAllTriggerPktsButton);
			this.TriggerPage.Controls.Add(this.label4);
			this.TriggerPage.Controls.Add(this.ClearAllTriggerPktsButton);
			this.TriggerPage.Controls.Add(this.TriggerTypeCombo);
			this.TriggerPage.Location = new System.Drawing.Point(4, 24);
			this.TriggerPage.Name = "TriggerPage";
			this.TriggerPage.Padding = new System.Windows.Forms.Padding(3);
			this.TriggerPage.Size = new System.Drawing.Size(408, 582);
			this.TriggerPage.TabIndex = 0;
			this.TriggerPage.Text = "Trigger";
			this.TriggerPage.UseVisualStyleBackColor = true;
			// 
			// HSClkResetButton
			// 
			this.HSClkResetButton.Location = new System.Drawing.Point(8, 244);
			this.HSClkResetButton.Name = "HSClkResetButton";
			this.HSClkResetButton.Size = new System.Drawing.Size(63, 39);
			this.HSClkResetButton.TabIndex = 4;
			this.HSClkResetButton.Text = "HS Clk Reset";
			this.HSClkResetButton.UseVisualStyleBackColor = true;
			this.HSClkResetButton.Visible = false;
			this.HSClkResetButton.Click += new System.EventHandler(this.HSClkResetButton_Click_1);
			// 
			// TriggerExpandButton
			// 
			this.TriggerExpandButton.Location = new System.Drawing.Point(8, 173);
			this.TriggerExpandButton.Name = "TriggerExpandButton";
			this.TriggerExpandButton.Size = new System.Drawing.Size(63, 39);
			this.TriggerExpandButton.TabIndex = 3;
			this.TriggerExpandButton.Text = "Expand All";
			this.TriggerExpandButton.UseVisualStyleBackColor = true;
			this.TriggerExpandButton.Click += new System.EventHandler(this.TriggerExpandButton_Click);
			// 
			// TriggerCollapseButton
			// 
			this.TriggerCollapseButton.Location = new System.Drawing.Point(8, 132);
			this.TriggerCollapseButton.Name = "TriggerCollapseButton";
			this.TriggerCollapseButton.Size = new System.Drawing.Size(63, 39);
			this.TriggerCollapseButton.TabIndex = 2;
			this.TriggerCollapseButton.Text = "Collapse All";
			this.TriggerCollapseButton.UseVisualStyleBackColor = true;
			this.TriggerCollapseButton.Click += new System.EventHandler(this.TriggerCollapseButton_Click);
			// 
			// TriggerTreeView
			// 
			this.TriggerTreeView.CheckBoxes = true;
			this.TriggerTreeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.TriggerTreeView.ItemHeight = 20;
			this.TriggerTreeView.Location = new System.Drawing.Point(74, 35);
			this.TriggerTreeView.Name = "TriggerTreeView";
			treeNode1.Name = "Node0";
			treeNode1.Text = "Node0";
			this.TriggerTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
			this.TriggerTreeView.Size = new System.Drawing.Size(321, 271);
			this.TriggerTreeView.TabIndex = 5;
			this.TriggerTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeCheck);
			this.TriggerTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TriggerTreeView_AfterCheck);
			this.TriggerTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TriggerTreeView_AfterSelect);
			// 
			// DefaultTriggerButton
			// 
			this.DefaultTriggerButton.Location = new System.Drawing.Point(17, 499);
			this.DefaultTriggerButton.Name = "DefaultTriggerButton";
			this.DefaultTriggerButton.Size = new System.Drawing.Size(63, 39);
			this.DefaultTriggerButton.TabIndex = 6;
			this.DefaultTriggerButton.Text = "Default";
			this.DefaultTriggerButton.UseVisualStyleBackColor = true;
			this.DefaultTriggerButton.Click += new System.EventHandler(this.DefaultTriggerButton_Click);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(90, 488);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(98, 15);
			this.label9.TabIndex = 69;
			this.label9.Text = "Trigger Equation";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(183, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(98, 15);
			this.label3.TabIndex = 48;
			this.label3.Text = "Trigger PktTypes";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TriggerEqTextBox
			// 
			this.TriggerEqTextBox.Location = new System.Drawing.Point(94, 506);
			this.TriggerEqTextBox.Name = "TriggerEqTextBox";
			this.TriggerEqTextBox.Size = new System.Drawing.Size(151, 21);
			this.TriggerEqTextBox.TabIndex = 7;
			// 
			// SetAllTriggerPktsButton
			// 
			this.SetAllTriggerPktsButton.Location = new System.Drawing.Point(8, 35);
			this.SetAllTriggerPktsButton.Name = "SetAllTriggerPktsButton";
			this.SetAllTriggerPktsButton.Size = new System.Drawing.Size(63, 39);
			this.SetAllTriggerPktsButton.TabIndex = 0;
			this.SetAllTriggerPktsButton.Text = "Set All";
			this.SetAllTriggerPktsButton.UseVisualStyleBackColor = true;
			this.SetAllTriggerPktsButton.Click += new System.EventHandler(this.SetAllTriggerPktsButton_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(258, 488);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(75, 15);
			this.label4.TabIndex = 61;
			this.label4.Text = "Trigger Type";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ClearAllTriggerPktsButton
			// 
			this.ClearAllTriggerPktsButton.Location = new System.Drawing.Point(8, 76);
			this.ClearAllTriggerPktsButton.Name = "ClearAllTriggerPktsButton";
			this.ClearAllTriggerPktsButton.Size = new System.Drawing.Size(63, 39);
			this.ClearAllTriggerPktsButton.TabIndex = 1;
			this.ClearAllTriggerPktsButton.Text = "Clr All";
			this.ClearAllTriggerPktsButton.UseVisualStyleBackColor = true;
			this.ClearAllTriggerPktsButton.Click += new System.EventHandler(this.ClearAllTriggerPktsButton_Click);
			// 
			// TriggerTypeCombo
			// 
			this.TriggerTypeCombo.DropDownHeight = 200;
			this.TriggerTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TriggerTypeCombo.IntegralHeight = false;
			this.TriggerTypeCombo.Items.AddRange(new object[] {
            "Skew Calibration",
            "Packet Fields",
            "LP Signal State",
            "LP Sequence State",
            "Escape Command",
            "CRC Error",
            "ECC Error",
            "Burst Error",
            "Any Error",
            "Immediately"});
			this.TriggerTypeCombo.Location = new System.Drawing.Point(261, 505);
			this.TriggerTypeCombo.Name = "TriggerTypeCombo";
			this.TriggerTypeCombo.Size = new System.Drawing.Size(121, 23);
			this.TriggerTypeCombo.TabIndex = 8;
			this.TriggerTypeCombo.SelectedIndexChanged += new System.EventHandler(this.TriggerTypeCombo_SelectedIndexChanged);
			// 
			// ReceivePage
			// 
			this.ReceivePage.Controls.Add(this.label20);
			this.ReceivePage.Controls.Add(this.LPStatePeriodUpDown);
			this.ReceivePage.Controls.Add(this.label19);
			this.ReceivePage.Controls.Add(this.AutoLPDTCheckBox);
			this.ReceivePage.Controls.Add(this.ResponseMsgTextBox);
			this.ReceivePage.Controls.Add(this.label18);
			this.ReceivePage.Controls.Add(this.CustomTerminationCheckBox);
			this.ReceivePage.Controls.Add(this.groupBox1);
			this.ReceivePage.Location = new System.Drawing.Point(4, 24);
			this.ReceivePage.Name = "ReceivePage";
			this.ReceivePage.Size = new System.Drawing.Size(408, 582);
			this.ReceivePage.TabIndex = 1;
			this.ReceivePage.Text = "Receive";
			this.ReceivePage.UseVisualStyleBackColor = true;
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(24, 156);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(116, 15);
			this.label20.TabIndex = 20;
			this.label20.Text = "LP State Period (ns)";
			// 
			// LPStatePeriodUpDown
			// 
			this.LPStatePeriodUpDown.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.LPStatePeriodUpDown.Location = new System.Drawing.Point(145, 152);
			this.LPStatePeriodUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.LPStatePeriodUpDown.Minimum = new decimal(new int[] {
            40,
            0,
            0,
            0});
			this.LPStatePeriodUpDown.Name = "LPStatePeriodUpDown";
			this.LPStatePeriodUpDown.Size = new System.Drawing.Size(66, 21);
			this.LPStatePeriodUpDown.TabIndex = 2;
			this.LPStatePeriodUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.LPStatePeriodUpDown.ValueChanged += new System.EventHandler(this.LPBitTimeUpDown_ValueChanged);
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(19, 67);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(372, 46);
			this.label19.TabIndex = 18;
			this.label19.Text = "(Values are always in hex.  Use 00-FF to send bytes as spaced one-hot encoded val" +
    "ues.  Use 100, 101, 102, 103  to send LP00, LP01, LP10, LP11 states respectively" +
    ".)";
			// 
			// AutoLPDTCheckBox
			// 
			this.AutoLPDTCheckBox.AutoSize = true;
			this.AutoLPDTCheckBox.Location = new System.Drawing.Point(22, 129);
			this.AutoLPDTCheckBox.Name = "AutoLPDTCheckBox";
			this.AutoLPDTCheckBox.Size = new System.Drawing.Size(149, 20);
			this.AutoLPDTCheckBox.TabIndex = 1;
			this.AutoLPDTCheckBox.Text = "Auto LPDT Response";
			this.AutoLPDTCheckBox.UseVisualStyleBackColor = true;
			this.AutoLPDTCheckBox.CheckedChanged += new System.EventHandler(this.AutoLPDTCheckBox_CheckedChanged);
			// 
			// ResponseMsgTextBox
			// 
			this.ResponseMsgTextBox.Location = new System.Drawing.Point(20, 38);
			this.ResponseMsgTextBox.Name = "ResponseMsgTextBox";
			this.ResponseMsgTextBox.Size = new System.Drawing.Size(371, 21);
			this.ResponseMsgTextBox.TabIndex = 0;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(18, 22);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(90, 15);
			this.label18.TabIndex = 15;
			this.label18.Text = "Response Msg";
			// 
			// CustomTerminationCheckBox
			// 
			this.CustomTerminationCheckBox.AutoSize = true;
			this.CustomTerminationCheckBox.Location = new System.Drawing.Point(21, 201);
			this.CustomTerminationCheckBox.Name = "CustomTerminationCheckBox";
			this.CustomTerminationCheckBox.Size = new System.Drawing.Size(149, 20);
			this.CustomTerminationCheckBox.TabIndex = 14;
			this.CustomTerminationCheckBox.Text = "Custom Terminations";
			this.CustomTerminationCheckBox.UseVisualStyleBackColor = true;
			this.CustomTerminationCheckBox.CheckedChanged += new System.EventHandler(this.CustomTerminationsCheckBox_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.label17);
			this.groupBox1.Controls.Add(this.panel2);
			this.groupBox1.Controls.Add(this.label16);
			this.groupBox1.Controls.Add(this.panel3);
			this.groupBox1.Controls.Add(this.label15);
			this.groupBox1.Controls.Add(this.panel4);
			this.groupBox1.Controls.Add(this.label14);
			this.groupBox1.Controls.Add(this.panel5);
			this.groupBox1.Controls.Add(this.label13);
			this.groupBox1.Controls.Add(this.panel6);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Location = new System.Drawing.Point(20, 214);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(233, 107);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(6, 35);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(56, 15);
			this.label12.TabIndex = 5;
			this.label12.Text = "Force Off";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(190, 15);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(24, 15);
			this.label17.TabIndex = 4;
			this.label17.Text = "Clk";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.radioButton3);
			this.panel2.Controls.Add(this.radioButton2);
			this.panel2.Controls.Add(this.radioButton1);
			this.panel2.Location = new System.Drawing.Point(63, 32);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(27, 54);
			this.panel2.TabIndex = 1;
			// 
			// radioButton3
			// 
			this.radioButton3.AutoSize = true;
			this.radioButton3.Location = new System.Drawing.Point(8, 38);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(20, 19);
			this.radioButton3.TabIndex = 2;
			this.radioButton3.TabStop = true;
			this.radioButton3.UseVisualStyleBackColor = true;
			// 
			// radioButton2
			// 
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new System.Drawing.Point(8, 21);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(20, 19);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// radioButton1
			// 
			this.radioButton1.AutoSize = true;
			this.radioButton1.Location = new System.Drawing.Point(8, 4);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(20, 19);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(159, 15);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(21, 15);
			this.label16.TabIndex = 3;
			this.label16.Text = "L3";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.radioButton6);
			this.panel3.Controls.Add(this.radioButton5);
			this.panel3.Controls.Add(this.radioButton4);
			this.panel3.Location = new System.Drawing.Point(94, 32);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(27, 54);
			this.panel3.TabIndex = 2;
			// 
			// radioButton6
			// 
			this.radioButton6.AutoSize = true;
			this.radioButton6.Location = new System.Drawing.Point(8, 38);
			this.radioButton6.Name = "radioButton6";
			this.radioButton6.Size = new System.Drawing.Size(20, 19);
			this.radioButton6.TabIndex = 2;
			this.radioButton6.TabStop = true;
			this.radioButton6.UseVisualStyleBackColor = true;
			// 
			// radioButton5
			// 
			this.radioButton5.AutoSize = true;
			this.radioButton5.Location = new System.Drawing.Point(8, 21);
			this.radioButton5.Name = "radioButton5";
			this.radioButton5.Size = new System.Drawing.Size(20, 19);
			this.radioButton5.TabIndex = 1;
			this.radioButton5.TabStop = true;
			this.radioButton5.UseVisualStyleBackColor = true;
			// 
			// radioButton4
			// 
			this.radioButton4.AutoSize = true;
			this.radioButton4.Location = new System.Drawing.Point(8, 4);
			this.radioButton4.Name = "radioButton4";
			this.radioButton4.Size = new System.Drawing.Size(20, 19);
			this.radioButton4.TabIndex = 0;
			this.radioButton4.TabStop = true;
			this.radioButton4.UseVisualStyleBackColor = true;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(128, 15);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(21, 15);
			this.label15.TabIndex = 2;
			this.label15.Text = "L2";
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.radioButton9);
			this.panel4.Controls.Add(this.radioButton8);
			this.panel4.Controls.Add(this.radioButton7);
			this.panel4.Location = new System.Drawing.Point(125, 32);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(27, 54);
			this.panel4.TabIndex = 3;
			// 
			// radioButton9
			// 
			this.radioButton9.AutoSize = true;
			this.radioButton9.Location = new System.Drawing.Point(8, 38);
			this.radioButton9.Name = "radioButton9";
			this.radioButton9.Size = new System.Drawing.Size(20, 19);
			this.radioButton9.TabIndex = 2;
			this.radioButton9.TabStop = true;
			this.radioButton9.UseVisualStyleBackColor = true;
			// 
			// radioButton8
			// 
			this.radioButton8.AutoSize = true;
			this.radioButton8.Location = new System.Drawing.Point(8, 21);
			this.radioButton8.Name = "radioButton8";
			this.radioButton8.Size = new System.Drawing.Size(20, 19);
			this.radioButton8.TabIndex = 1;
			this.radioButton8.TabStop = true;
			this.radioButton8.UseVisualStyleBackColor = true;
			// 
			// radioButton7
			// 
			this.radioButton7.AutoSize = true;
			this.radioButton7.Location = new System.Drawing.Point(8, 4);
			this.radioButton7.Name = "radioButton7";
			this.radioButton7.Size = new System.Drawing.Size(20, 19);
			this.radioButton7.TabIndex = 0;
			this.radioButton7.TabStop = true;
			this.radioButton7.UseVisualStyleBackColor = true;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(97, 15);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(21, 15);
			this.label14.TabIndex = 1;
			this.label14.Text = "L1";
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.radioButton12);
			this.panel5.Controls.Add(this.radioButton11);
			this.panel5.Controls.Add(this.radioButton10);
			this.panel5.Location = new System.Drawing.Point(156, 32);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(27, 54);
			this.panel5.TabIndex = 3;
			// 
			// radioButton12
			// 
			this.radioButton12.AutoSize = true;
			this.radioButton12.Location = new System.Drawing.Point(8, 38);
			this.radioButton12.Name = "radioButton12";
			this.radioButton12.Size = new System.Drawing.Size(20, 19);
			this.radioButton12.TabIndex = 2;
			this.radioButton12.TabStop = true;
			this.radioButton12.UseVisualStyleBackColor = true;
			// 
			// radioButton11
			// 
			this.radioButton11.AutoSize = true;
			this.radioButton11.Location = new System.Drawing.Point(8, 21);
			this.radioButton11.Name = "radioButton11";
			this.radioButton11.Size = new System.Drawing.Size(20, 19);
			this.radioButton11.TabIndex = 1;
			this.radioButton11.TabStop = true;
			this.radioButton11.UseVisualStyleBackColor = true;
			// 
			// radioButton10
			// 
			this.radioButton10.AutoSize = true;
			this.radioButton10.Location = new System.Drawing.Point(8, 4);
			this.radioButton10.Name = "radioButton10";
			this.radioButton10.Size = new System.Drawing.Size(20, 19);
			this.radioButton10.TabIndex = 0;
			this.radioButton10.TabStop = true;
			this.radioButton10.UseVisualStyleBackColor = true;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(66, 15);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(21, 15);
			this.label13.TabIndex = 0;
			this.label13.Text = "L0";
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.radioButton15);
			this.panel6.Controls.Add(this.radioButton14);
			this.panel6.Controls.Add(this.radioButton13);
			this.panel6.Location = new System.Drawing.Point(187, 32);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(27, 54);
			this.panel6.TabIndex = 3;
			// 
			// radioButton15
			// 
			this.radioButton15.AutoSize = true;
			this.radioButton15.Location = new System.Drawing.Point(8, 38);
			this.radioButton15.Name = "radioButton15";
			this.radioButton15.Size = new System.Drawing.Size(20, 19);
			this.radioButton15.TabIndex = 2;
			this.radioButton15.TabStop = true;
			this.radioButton15.UseVisualStyleBackColor = true;
			// 
			// radioButton14
			// 
			this.radioButton14.AutoSize = true;
			this.radioButton14.Location = new System.Drawing.Point(8, 21);
			this.radioButton14.Name = "radioButton14";
			this.radioButton14.Size = new System.Drawing.Size(20, 19);
			this.radioButton14.TabIndex = 1;
			this.radioButton14.TabStop = true;
			this.radioButton14.UseVisualStyleBackColor = true;
			// 
			// radioButton13
			// 
			this.radioButton13.AutoSize = true;
			this.radioButton13.Location = new System.Drawing.Point(8, 4);
			this.radioButton13.Name = "radioButton13";
			this.radioButton13.Size = new System.Drawing.Size(20, 19);
			this.radioButton13.TabIndex = 0;
			this.radioButton13.TabStop = true;
			this.radioButton13.UseVisualStyleBackColor = true;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(26, 70);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(31, 15);
			this.label8.TabIndex = 7;
			this.label8.Text = "Auto";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(6, 52);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(57, 15);
			this.label10.TabIndex = 6;
			this.label10.Text = "Force On";
			// 
			// DPhyDecoderHSCtlForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(858, 642);
			this.ControlBox = false;
			this.Controls.Add(this.ConfigGroupBox);
			this.Controls.Add(this.TabCtl);
			this.Controls.Add(this.StatusGroupBox);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DPhyDecoderHSCtlForm";
			this.Text = "Form";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.DPhyPreprocCtlForm_Load);
			this.Resize += new System.EventHandler(this.aDPhyPreprocCtlForm_Resize);
			this.ConfigGroupBox.ResumeLayout(false);
			this.ConfigGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.HSClockAdjustUpDown)).EndInit();
			this.TabCtl.ResumeLayout(false);
			this.TriggerPage.ResumeLayout(false);
			this.TriggerPage.PerformLayout();
			this.ReceivePage.ResumeLayout(false);
			this.ReceivePage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.LPStatePeriodUpDown)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panel5.ResumeLayout(false);
			this.panel5.PerformLayout();
			this.panel6.ResumeLayout(false);
			this.panel6.PerformLayout();
			this.ResumeLayout(false);

        }
    }
}
