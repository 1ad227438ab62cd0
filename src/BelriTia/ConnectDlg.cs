/*
 * Builds a list whose first entry is Offline (serial 0), followed by the attached units found on
 * the USB bus, and preselects the unit in use. On Connect it asks the shared communication support
 * to claim the chosen serial. m_serNums runs parallel to the list box, so list index i is serial
 * m_serNums[i]. ValidateAndAcquireSerNum claims a known serial without user input and falls back
 * to Offline. The dialog result is OK only after a successful claim.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CyUSB;

namespace BelriTia
{
    /// <summary>
    /// Control/Choose instrument: lists the units with the given VID/PID that the USB layer finds,
    /// plus Offline, and claims the one chosen through G.m_commSupport.AcquireCurDevList. "Firmware
    /// update only" is handed back in m_fwUpdateOnly. Without enableCancel a choice must be made.
    /// </summary>
    public class ConnectDlg : Form
    {
        public bool m_fwUpdateOnly = false;
        private int m_vid;
        private int m_pid;
        /// <summary>
        /// Once FillDevList has run, index 0 holds 0 for Offline. The rest are in the order the USB
        /// device list returned them.
        /// </summary>
        private List<int> m_serNums = new List<int>();

        private System.ComponentModel.IContainer components = null;
        private Label PromptLabel;
        private ListBox DevListBox;
        private CheckBox FwUpdateOnlyCheckBox;
        private Button ConnectButton;
        private Button CnclButton;

        public ConnectDlg(int vid, int pid, bool enableCancel)
        {
            m_vid = vid;
            m_pid = pid;
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            // Without Cancel the close box is hidden as well, and ConnectDlg_FormClosing blocks
            // closing by the user, so the dialog ends only through Connect.
            CnclButton.Enabled = enableCancel;
            ControlBox = enableCancel;
            ColorMgr.UpdateColors(this);
            FillDevList();
        }

        /// <summary>
        /// Serial numbers (decimal) of the attached units with this VID/PID.
        /// </summary>
        private List<int> FindSerNums()
        {
            List<int> serNums = new List<int>();
            using (USBDeviceList devList = new USBDeviceList(CyConst.DEVICES_CYUSB))
            {
                for (int i = 0; i < devList.Count; i++)
                {
                    CyUSBDevice dev = devList[i] as CyUSBDevice;
                    int serNum;
                    // Units whose serial number is not a decimal integer above zero are skipped,
                    // and so are repeats, which keeps 0 free for Offline.
                    if (dev != null && dev.VendorID == m_vid && dev.ProductID == m_pid &&
                        int.TryParse(dev.SerialNumber, out serNum) && serNum > 0 && !serNums.Contains(serNum))
                    {
                        serNums.Add(serNum);
                    }
                }
            }
            return serNums;
        }

        private void FillDevList()
        {
            int curSerNum = G.m_commSupport.GetSerNum();
            m_serNums = FindSerNums();
            m_serNums.Insert(0, 0);

            DevListBox.Items.Clear();
            // Stays at 0 (Offline) when the connected serial is no longer attached.
            int select = 0;
            for (int i = 0; i < m_serNums.Count; i++)
            {
                if (m_serNums[i] == 0)
                    DevListBox.Items.Add("Offline");
                else
                    DevListBox.Items.Add("Serial #" + m_serNums[i].ToString() + (m_serNums[i] == curSerNum ? "  (connected)" : ""));
                if (m_serNums[i] == curSerNum)
                    select = i;
            }
            // with one unit and nothing connected, the unit is the likely choice
            if (curSerNum == 0 && m_serNums.Count == 2)
                select = 1;
            DevListBox.SelectedIndex = select;
        }

        /// <summary>
        /// Claims unit serNum without showing the dialog. When it is not attached or is held
        /// elsewhere, the program is set offline and false returned.
        /// </summary>
        public bool ValidateAndAcquireSerNum(int serNum)
        {
            // Cleared first so that a flag left from an earlier Connect does not carry over.
            m_fwUpdateOnly = false;
            if (serNum > 0 && FindSerNums().Contains(serNum) && G.m_commSupport.AcquireCurDevList(serNum))
                return true;
            // The one-element array holds just serial 0, the value the list uses for Offline.
            G.m_commSupport.AcquireCurDevList(new int[1]);
            return false;
        }

        private void ConnectButton_Click(object sender, EventArgs e)
        {
            int inx = DevListBox.SelectedIndex;
            if (inx < 0)
                return;
            int serNum = m_serNums[inx];
            // Offline (serial 0) is claimed through the same call. On failure the dialog stays
            // open so another choice can be made.
            if (!G.m_commSupport.AcquireCurDevList(serNum))
            {
                MsgBox.OK("Instrument serial #" + serNum.ToString() + " is in use by another program.", "Connect", MsgBox.OK_DLG_TYPE.ERR);
                return;
            }
            // The firmware-only flag is never set for Offline.
            m_fwUpdateOnly = serNum != 0 && FwUpdateOnlyCheckBox.Checked;
            // DialogResult is set before Close so that ConnectDlg_FormClosing lets the close
            // through.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ConnectDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // without Cancel the dialog stays until a unit (or Offline) is chosen
            if (!CnclButton.Enabled && DialogResult != DialogResult.OK && e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;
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
            PromptLabel = new Label();
            DevListBox = new ListBox();
            FwUpdateOnlyCheckBox = new CheckBox();
            ConnectButton = new Button();
            CnclButton = new Button();
            SuspendLayout();
            // 
            // PromptLabel
            // 
            PromptLabel.AutoSize = true;
            PromptLabel.Location = new Point(12, 10);
            PromptLabel.Name = "PromptLabel";
            PromptLabel.Text = "Choose an instrument:";
            // 
            // DevListBox
            // 
            DevListBox.IntegralHeight = false;
            DevListBox.Location = new Point(12, 32);
            DevListBox.Name = "DevListBox";
            DevListBox.Size = new Size(240, 150);
            DevListBox.TabIndex = 0;
            DevListBox.DoubleClick += new EventHandler(ConnectButton_Click);
            // 
            // FwUpdateOnlyCheckBox
            // 
            FwUpdateOnlyCheckBox.AutoSize = true;
            FwUpdateOnlyCheckBox.Location = new Point(12, 192);
            FwUpdateOnlyCheckBox.Name = "FwUpdateOnlyCheckBox";
            FwUpdateOnlyCheckBox.TabIndex = 1;
            FwUpdateOnlyCheckBox.Text = "Connect for firmware update only";
            // 
            // ConnectButton
            // 
            ConnectButton.Location = new Point(264, 112);
            ConnectButton.Name = "ConnectButton";
            ConnectButton.Size = new Size(80, 30);
            ConnectButton.TabIndex = 3;
            ConnectButton.Text = "Connect";
            ConnectButton.Click += new EventHandler(ConnectButton_Click);
            // 
            // CnclButton
            // 
            CnclButton.Location = new Point(264, 152);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new Size(80, 30);
            CnclButton.TabIndex = 4;
            CnclButton.Text = "Cancel";
            CnclButton.Click += new EventHandler(CancelButton_Click);
            // 
            // ConnectDlg
            // 
            AcceptButton = ConnectButton;
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(360, 226);
            Controls.Add(PromptLabel);
            Controls.Add(DevListBox);
            Controls.Add(FwUpdateOnlyCheckBox);
            Controls.Add(ConnectButton);
            Controls.Add(CnclButton);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConnectDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Choose Instrument";
            FormClosing += new FormClosingEventHandler(ConnectDlg_FormClosing);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
