/*
 * A tool window that passes five capture settings to a callback the owner hands to Init, then
 * shows the returned FIFO words as a hex listing. The settings live in the static m_state.
 * SetState clamps them into the controls during Init, and GetState copies them back, including
 * when the user closes the window, which only hides it. Until Init supplies the callback, Run does
 * nothing. MemTest is separate from the capture: it calls G.m_comm.RunDDRTest and reports its
 * outcome through ERR.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using BelriTia;

namespace DPhyDecoderHS
{
    /// <summary>
    /// The debug window (Ctrl+D): runs a processing capture on the unit through the owner's
    /// ProcCaptCallback and lists the FIFO words it returns. Also runs the DDR memory test for
    /// Diagnostics/Test DDR Memory. Closing the window only hides it.
    /// </summary>
    public class DebugDlg : Form
    {
        /// <summary>
        /// mode 0 arms the capture, 1 arms it and reads the FIFO back, 2 only reads the FIFO back.
        /// </summary>
        public delegate int ProcCaptCallback(int captSel, int mode, int trigSel, int trigCnt, int prefill, out uint[] fifo);

        // state saved between runs
        [Serializable]
        public class DebugDlgState
        {
            public int m_captSel = 0;
            public int m_mode = 1;
            public int m_trigSel = 0;
            public int m_trigCnt = 0;
            public int m_prefill = 0;

            public DebugDlgState()
            {
            }
        }
        /// <summary>
        /// Static, so the settings outlive the window, and every instance reads and writes the same
        /// object.
        /// </summary>
        public static DebugDlgState m_state = new DebugDlgState();

        /// <summary>
        /// Words per line of the FIFO listing (one register row of the readout).
        /// </summary>
        private const int WORDS_PER_LINE = 10;

        Form m_parent;
        ProcCaptCallback m_procCapt;
        public bool m_initialized = false;  // true once Init has run

        private System.ComponentModel.IContainer components = null;
        private Label captSelLabel;
        private Label modeLabel;
        private Label trigSelLabel;
        private Label trigCntLabel;
        private Label prefillLabel;
        private NumericUpDown captSelUpDown;
        private ComboBox modeCombo;
        private NumericUpDown trigSelUpDown;
        private NumericUpDown trigCntUpDown;
        private NumericUpDown prefillUpDown;
        private Button runButton;
        private TextBox fifoTextBox;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel statusLabel;

        public DebugDlg()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void Init(Form parent, ProcCaptCallback procCapt)
        {
            m_parent = parent;
            m_procCapt = procCapt;
            // Loads the controls before m_initialized is set, so GetState cannot copy designer
            // defaults over the loaded settings.
            SetState();
            ColorMgr.UpdateColors(this);
            statusLabel.Text = "Ready.";
            m_initialized = true;
        }

        private void SetState()
        {
            captSelUpDown.Value = Clip(m_state.m_captSel, captSelUpDown);
            // An out-of-range saved mode falls back to 1. For example, 5 with three items becomes
            // index 1, "Arm and read".
            modeCombo.SelectedIndex = m_state.m_mode >= 0 && m_state.m_mode < modeCombo.Items.Count ? m_state.m_mode : 1;
            trigSelUpDown.Value = Clip(m_state.m_trigSel, trigSelUpDown);
            trigCntUpDown.Value = Clip(m_state.m_trigCnt, trigCntUpDown);
            prefillUpDown.Value = Clip(m_state.m_prefill, prefillUpDown);
        }

        /// <summary>
        /// NumericUpDown.Value throws when set outside Minimum..Maximum, so loaded values are
        /// clamped first. For example, a saved trigSel of 7 against a maximum of 3 gives 3.
        /// </summary>
        private static decimal Clip(int v, NumericUpDown ud)
        {
            return Math.Min(Math.Max(v, ud.Minimum), ud.Maximum);
        }

        /// <summary>
        /// Copies the settings shown into m_state (before the app settings are written). Until
        /// Init has run the controls hold nothing of the user's, so m_state is left as loaded.
        /// </summary>
        public void GetState()
        {
            if (!m_initialized)
                return;
            m_state.m_captSel = (int)captSelUpDown.Value;
            m_state.m_mode = modeCombo.SelectedIndex;
            m_state.m_trigSel = (int)trigSelUpDown.Value;
            m_state.m_trigCnt = (int)trigCntUpDown.Value;
            m_state.m_prefill = (int)prefillUpDown.Value;
        }

        public void Restore()
        {
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Runs the unit's DDR memory test over size bytes from address 0 with test pattern
        /// testPat. The result, good or bad, is left as text in ERR.m_errorMsg; returns 0 when the
        /// memory passed, else an error code.
        /// </summary>
        public int MemTest(int FPGAInx, int size, int testPat)
        {
            // Two slots, indexed 0 and 1 by memory, which the check loop below reads.
            uint[] counts = new uint[2];
            uint[] masks = new uint[2];
            bool[] testsPassed = new bool[2];

            int status = G.m_comm.RunDDRTest(FPGAInx, 0, size, testPat, counts, masks, testsPassed);
            if (status < 0)
                return ERR.RErr(status, "DDR memory test could not run (" + ERR.ErrID(status) + ")");

            // FPGAInx -1 tests both memories (results 0 and 1)
            for (int i = (FPGAInx < 0 ? 0 : FPGAInx); i <= (FPGAInx < 0 ? 1 : FPGAInx); i++)
            {
                // Returns at the first failed memory. With FPGAInx 1 only slot 1 is checked, and
                // with -1 slots 0 then 1 are checked.
                if (!testsPassed[i])
                    return ERR.RErr(ERR.VERIFY_MISMATCH, string.Format("DDR memory test FAILED (count 0x{0:X8}, bit mask 0x{1:X8}).", counts[i], masks[i]));
            }

            ERR.m_errorCode = 0;
            // Integer division: 536870912 bytes shows as 512 MB, and any size under 1 MB shows as
            // 0.
            ERR.m_errorMsg = string.Format("DDR memory test passed ({0} MB).", size / (1024 * 1024));
            return 0;
        }

        private void runButton_Click(object sender, EventArgs e)
        {
            if (m_procCapt == null)
                return;

            uint[] fifo;
            int mode = modeCombo.SelectedIndex;
            statusLabel.Text = "Running...";
            // The callback runs on the UI thread, so without this forced repaint "Running..."
            // would not appear until the callback returned.
            statusStrip1.Refresh();
            int res = m_procCapt((int)captSelUpDown.Value, mode, (int)trigSelUpDown.Value,
                (int)trigCntUpDown.Value, (int)prefillUpDown.Value, out fifo);
            // On a negative result the listing from the previous run stays in the text box.
            if (res < 0)
            {
                statusLabel.Text = "Error " + ERR.ErrID(res) + " " + ERR.m_errorMsg;
                return;
            }

            // A null FIFO is reported as armed only, whatever mode was selected.
            if (fifo == null)
            {
                statusLabel.Text = "Capture armed.";
                return;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fifo.Length; i++)
            {
                if (i % WORDS_PER_LINE == 0)
                    sb.Append((i / WORDS_PER_LINE).ToString("D3")).Append(':');
                sb.Append(' ').Append(fifo[i].ToString("X8"));
                if (i % WORDS_PER_LINE == WORDS_PER_LINE - 1 || i == fifo.Length - 1)
                    sb.Append("\r\n");
            }
            fifoTextBox.Text = sb.ToString();
            statusLabel.Text = fifo.Length.ToString() + " FIFO words read.";
        }

        private void DebugDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is cancelled and turned into a hide. Other close reasons, such as
            // the application exiting, let the form close, and the settings are not copied here.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                GetState();
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.captSelLabel = new System.Windows.Forms.Label();
            this.modeLabel = new System.Windows.Forms.Label();
            this.trigSelLabel = new System.Windows.Forms.Label();
            this.trigCntLabel = new System.Windows.Forms.Label();
            this.prefillLabel = new System.Windows.Forms.Label();
            this.captSelUpDown = new System.Windows.Forms.NumericUpDown();
            this.modeCombo = new System.Windows.Forms.ComboBox();
            this.trigSelUpDown = new System.Windows.Forms.NumericUpDown();
            this.trigCntUpDown = new System.Windows.Forms.NumericUpDown();
            this.prefillUpDown = new System.Windows.Forms.NumericUpDown();
            this.runButton = new System.Windows.Forms.Button();
            this.fifoTextBox = new System.Windows.Forms.TextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.captSelUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trigSelUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trigCntUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.prefillUpDown)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.captSelLabel.AutoSize = true;
            this.captSelLabel.Location = new System.Drawing.Point(12, 14);
            this.captSelLabel.Text = "Capture select";
            this.modeLabel.AutoSize = true;
            this.modeLabel.Location = new System.Drawing.Point(12, 44);
            this.modeLabel.Text = "Mode";
            this.trigSelLabel.AutoSize = true;
            this.trigSelLabel.Location = new System.Drawing.Point(12, 74);
            this.trigSelLabel.Text = "Trigger select";
            this.trigCntLabel.AutoSize = true;
            this.trigCntLabel.Location = new System.Drawing.Point(12, 104);
            this.trigCntLabel.Text = "Trigger count";
            this.prefillLabel.AutoSize = true;
            this.prefillLabel.Location = new System.Drawing.Point(12, 134);
            this.prefillLabel.Text = "Prefill count";
            // 
            // captSelUpDown
            // 
            this.captSelUpDown.Location = new System.Drawing.Point(120, 11);
            this.captSelUpDown.Maximum = new decimal(15);
            this.captSelUpDown.Name = "captSelUpDown";
            this.captSelUpDown.Size = new System.Drawing.Size(110, 22);
            this.captSelUpDown.TabIndex = 0;
            // 
            // modeCombo
            // 
            this.modeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modeCombo.Items.AddRange(new object[] { "Arm", "Arm and read", "Read" });
            this.modeCombo.Location = new System.Drawing.Point(120, 41);
            this.modeCombo.Name = "modeCombo";
            this.modeCombo.Size = new System.Drawing.Size(110, 22);
            this.modeCombo.TabIndex = 1;
            // 
            // trigSelUpDown
            // 
            this.trigSelUpDown.Location = new System.Drawing.Point(120, 71);
            this.trigSelUpDown.Maximum = new decimal(3);
            this.trigSelUpDown.Name = "trigSelUpDown";
            this.trigSelUpDown.Size = new System.Drawing.Size(110, 22);
            this.trigSelUpDown.TabIndex = 2;
            // 
            // trigCntUpDown
            // 
            this.trigCntUpDown.Location = new System.Drawing.Point(120, 101);
            this.trigCntUpDown.Maximum = new decimal(65535);
            this.trigCntUpDown.Name = "trigCntUpDown";
            this.trigCntUpDown.Size = new System.Drawing.Size(110, 22);
            this.trigCntUpDown.TabIndex = 3;
            // 
            // prefillUpDown
            // 
            this.prefillUpDown.Location = new System.Drawing.Point(120, 131);
            this.prefillUpDown.Maximum = new decimal(int.MaxValue);
            this.prefillUpDown.Name = "prefillUpDown";
            this.prefillUpDown.Size = new System.Drawing.Size(110, 22);
            this.prefillUpDown.TabIndex = 4;
            // 
            // runButton
            // 
            this.runButton.Location = new System.Drawing.Point(120, 166);
            this.runButton.Name = "runButton";
            this.runButton.Size = new System.Drawing.Size(110, 30);
            this.runButton.TabIndex = 5;
            this.runButton.Text = "Run";
            this.runButton.Click += new System.EventHandler(this.runButton_Click);
            // 
            // fifoTextBox
            // 
            this.fifoTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.fifoTextBox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.fifoTextBox.Location = new System.Drawing.Point(246, 11);
            this.fifoTextBox.Multiline = true;
            this.fifoTextBox.Name = "fifoTextBox";
            this.fifoTextBox.ReadOnly = true;
            this.fifoTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.fifoTextBox.Size = new System.Drawing.Size(660, 360);
            this.fifoTextBox.TabIndex = 6;
            this.fifoTextBox.WordWrap = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.statusLabel });
            this.statusStrip1.Name = "statusStrip1";
            this.statusLabel.Name = "statusLabel";
            // 
            // DebugDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(920, 406);
            this.Controls.Add(this.captSelLabel);
            this.Controls.Add(this.modeLabel);
            this.Controls.Add(this.trigSelLabel);
            this.Controls.Add(this.trigCntLabel);
            this.Controls.Add(this.prefillLabel);
            this.Controls.Add(this.captSelUpDown);
            this.Controls.Add(this.modeCombo);
            this.Controls.Add(this.trigSelUpDown);
            this.Controls.Add(this.trigCntUpDown);
            this.Controls.Add(this.prefillUpDown);
            this.Controls.Add(this.runButton);
            this.Controls.Add(this.fifoTextBox);
            this.Controls.Add(this.statusStrip1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "DebugDlg";
            this.ShowIcon = false;
            this.Text = "Debug";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DebugDlg_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.captSelUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trigSelUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trigCntUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.prefillUpDown)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
