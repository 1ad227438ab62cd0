/*
 * A Windows Forms dialog that builds, loads and checks FPGA firmware for one hardware unit.
 * Encoding splices a 132-byte permission segment into a raw .rbf image at offset 16384 to make an
 * .rbx file, and reading strips that segment back out and looks up the bit for the unit's serial
 * number. Program and Verify open the device, then hand the stripped image to a worker thread that
 * shares a ProgState with the UI. A 500 ms timer copies the worker's status text to the status bar
 * and restores the buttons once statusCode reaches 2 or 3. A numeric password gates encoding, SOF
 * and the choice of source files. Field contents survive in a static state object, because closing
 * only hides the dialog.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using BelriTia;

namespace DPhyDecoderHS
{
    public class FirmwareDlg : Form
    {
        // operations
        public const int OP_NONE = 0;
        /// <summary>
        /// Values for m_opInProgress; OP_NONE means no worker operation is running, and any other
        /// value turns that operation's button into a Stop button.
        /// </summary>
        public const int OP_VERIFY = 1;
        public const int OP_PROGRAM = 2;
        public const int OP_SOF = 3;

        //RBF File Sizes
        public const int RBF_1S10_LEN = 666119;
        public const int RBF_1S20_LEN = 741069;
        public const int RBF_1S40_LEN = 1557393;
        public const int RBF_2S60_LEN = 2118978;
        public const int RBF_4GX70_LEN = 2253823;
        /// <summary>
        /// MAX_RBF_LEN and RBF_LEN both equal the largest image size listed above.
        /// </summary>
        public const int MAX_RBF_LEN = RBF_4GX70_LEN;

        public const int RBF_LEN = RBF_4GX70_LEN;
        /// <summary>
        /// An .rbx file holds the first SEC_OFF bytes of the .rbf, then the 132-byte security
        /// segment (four magic bytes, then 128 permission bytes holding SEC_BITS = 128 × 8
        /// serial-number bits), then the rest of the .rbf, so it is exactly 132 bytes longer than
        /// its source.
        /// </summary>
        public const int SEC_OFF = 16384;
        public const int SEC_BITS = 1024;
        public const int SEC_BYTES = 128;
        public const int SEC_SEG_LEN = 132;
        /// <summary>
        /// encodeFirmware writes these four bytes at the start of the segment and readFirmwareFile
        /// compares them; any mismatch makes it return -121.
        /// </summary>
        public const int SEC_MAGIC0 = 95;
        public const int SEC_MAGIC1 = 73;
        public const int SEC_MAGIC2 = 226;
        public const int SEC_MAGIC3 = 74;

        // state saved between runs
        [Serializable]
        public class FirmwareDlgState
        {
            /// <summary>
            /// Each field holds the text of one dialog text box between showings.
            /// </summary>
            public string m_password = "";
            public string m_rbfFn = "";
            public string m_securityFn = "";
            public string m_firmwareFn = "";

            public FirmwareDlgState()
            {
            }
        }
        /// <summary>
        /// Static, so every FirmwareDlg instance shares one saved copy; GetState fills it and
        /// FirmwareDlg_Load reads it back.
        /// </summary>
        public static FirmwareDlgState m_state = new FirmwareDlgState();

        // internal implementation data
        int m_opInProgress = OP_NONE;
        /// <summary>
        /// Serves both as the lock object and as the mailbox between threads: the worker reports
        /// through statusString and statusCode, while the UI reads them in threadTimerTick and sets
        /// abort.
        /// </summary>
        ProgState m_threadState = new ProgState();
        System.Windows.Forms.Timer m_threadTimer = new System.Windows.Forms.Timer();
        Form m_parent;
        int m_serNum;           // serial number of hardware device
        /// <summary>
        /// These flags record whether OpenDevice itself acquired the semaphore or opened the
        /// device, as opposed to finding them already held.
        /// </summary>
        bool m_releaseSema;     // do we need to release the semaphore when we are done?
        bool m_releaseDev;      // do we need to release the device when we are done?
        public bool m_didSOF = false; // Did we do an SOF since we opened the device?
        public bool m_initialized = false;  // true if dialog has been initialized. False if we haven't initialized it yet.

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button encodeButton;
        private System.Windows.Forms.Button programButton;
        private System.Windows.Forms.Button verifyButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.TextBox rbfFileName1;
        private System.Windows.Forms.Button browseRbf1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button browseSecurity;
        private System.Windows.Forms.TextBox securityFileName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button browseFirmware;
        private System.Windows.Forms.TextBox firmwareFileName;
        private System.Windows.Forms.TextBox password;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.Button SOFButton;
        private System.Windows.Forms.CheckBox checkBox5;
        private System.Windows.Forms.CheckBox checkBox6;
        private System.Windows.Forms.Label label5;
        
        public FirmwareDlg()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;

            // The cast is needed because the Renderer property is typed as the base renderer
            // class.
            statusStrip1.Renderer = new CustomProfessionalRenderer();
            ((CustomProfessionalRenderer)statusStrip1.Renderer).topEdgeHiliteWidth = 1.0f;
            ((CustomProfessionalRenderer)statusStrip1.Renderer).bottomEdgeHiliteWidth = 0.0f;

        }

        /// <summary>
        /// Must run before any device operation, since m_serNum is used by OpenDevice and
        /// readFirmwareFile; m_didSOF is reset because no SOF has been sent in this context yet.
        /// </summary>
        public void Init(int VID, int PID, int serNum, Form parent)
        {
            m_parent = parent;
            m_serNum = serNum;
            m_didSOF = false;
            Text = "Update Firmware - " + serNum.ToString();
            ColorMgr.UpdateColors(this);
            setButtonStates();
            statusLabel.Text = "Ready.";
            m_initialized = true;

        }

        /// <summary>
        /// Get exclusive control of the FPGA if not already opened by us.
        /// MUST NOT be called by a thread -- modifies form controls.
        /// </summary>
        /// <returns>0 on success else error</returns>
        public int OpenDevice()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int status = 0;

            // A serial number of zero or below fails at once with -118, without touching the
            // semaphore or the device.
            if (m_serNum <= 0) {
                status = -118;  // no serial number
            }
            else {
                m_releaseSema = false;
                // The semaphore is acquired only when it is not already held; if it is already
                // held, m_releaseSema stays false.
                if (!G.m_commSupport.HaveSema(m_serNum)) {
                    if (G.m_commSupport.AcquireSema(m_serNum)) {
                        m_releaseSema = true;
                    }
                    else {
                        status = -116;  // can't get the semaphore
                    }
                }

                if (status == 0) {
                    m_releaseDev = false;
                    // A SerNum of 0 is taken to mean that no device is open; otherwise the
                    // existing connection is reused and m_releaseDev stays false.
                    if (G.m_comm.SerNum == 0) {
                        status = G.m_comm.Open(34678, 21558, m_serNum);
                        if (status >= 0) {
                            m_releaseDev = true;
                        }
                    }
                }

                // Any non-negative status, including a positive result from Open, is reported as
                // 0, so callers compare the result with 0.
                if (status >= 0) {
                    // Took exclusive control of the device
                    return 0;
                }
            }

            // On failure, the code is shown in the status bar and returned unchanged.
            sb.AppendFormat("Error {0} opening instrument (serNum = {1})", status, m_serNum);
            statusLabel.Text = sb.ToString();
            return status;
        }

        private void browseRbf1_Click(object sender, EventArgs e)
        {
            statusLabel.Text = "";
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "RBF Files|*.rbf",
                CheckFileExists = true
            };

            // If the path is empty or malformed, the exception is ignored and the dialog opens at
            // its default folder.
            try {
                ofd.InitialDirectory = FileIO.SafeGetDirectoryName(rbfFileName1.Text);
            }
            catch {}

            if (ofd.ShowDialog(this) == DialogResult.OK) {
                rbfFileName1.Text = ofd.FileName;
                // Proposes an output name beside the chosen file, so dir\board.rbf suggests
                // dir\board.rbx as the encode target.
                firmwareFileName.Text = FileIO.SafeGetDirectoryName(ofd.FileName) + Path.DirectorySeparatorChar + 
                    Path.GetFileNameWithoutExtension(ofd.FileName) + ".rbx";
            }
        }

        private void browseSecurity_Click(object sender, EventArgs e)
        {
            statusLabel.Text = "";
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "DAT Files|*.dat",
                CheckFileExists = true
            };

            // Unlike the other two browse handlers, this one shows the dialog without an owner
            // window and sets no initial directory.
            if (ofd.ShowDialog() == DialogResult.OK) {
                securityFileName.Text = ofd.FileName;
            }
        }

        private void browseFirmware_Click(object sender, EventArgs e)
        {
            statusLabel.Text = "";
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "RBX Files|*.rbx",
                CheckFileExists = true
            };

            try
            {
                ofd.InitialDirectory = FileIO.SafeGetDirectoryName(firmwareFileName.Text);
            }
            catch { }

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                firmwareFileName.Text = ofd.FileName;
            }
        }

        private void encodeButton_Click(object sender, EventArgs e)
        {
            statusLabel.Text = "";
            // A return of -999 falls into the success branch and shows the "encoded" message, like
            // any non-negative result.
            int status = encodeFirmware(rbfFileName1.Text, securityFileName.Text, firmwareFileName.Text);
            if (status < 0 && status != -999) {
                statusLabel.Text = string.Format("Error {0} encoding firmware file", status);
            } else {
                statusLabel.Text = "Firmware file encoded.";
            }
        }



        private void SOFButton_Click(object sender, EventArgs e)
        {
            statusLabel.Text = "";
            if (OpenDevice() == 0)
            {
                statusLabel.Text = string.Format("Sending RBF file...");
                // DoEvents lets the status label repaint before SOF blocks the UI thread; SOF runs
                // synchronously, unlike program and verify.
                Application.DoEvents();
                Thread.Sleep(1);

                string rbfFileName = rbfFileName1.Text;
                // m_didSOF becomes true only when SOF returns a non-negative status.
                int status = G.m_commSupport.m_comm.SOF(0x03, rbfFileName);
                if (status < 0)
                {
                    statusLabel.Text = string.Format("Error {0} sending RBF file to FPGA", status);
                    return;
                }
                else
                {
                    statusLabel.Text = string.Format("RBF file sent successfully.");
                    m_didSOF = true;
                }
            }
        }

        private void programButton_Click(object sender, EventArgs e)
        {
            statusLabel.Text = "Opening device...";
            Application.DoEvents();
            Thread.Sleep(1);

            // While an operation runs, this same button reads Stop, and a click only sets abort
            // under the lock; the operation ends only when the worker leaves statusCode at 2 or 3.
            if (m_opInProgress != OP_NONE)
            {
                // a thread is running; tell it to abort
                lock (m_threadState)
                {
                    m_threadState.abort = true;
                }
            }
            else if (OpenDevice() == 0)
            {

                // A length of zero or below covers both a missing and an empty firmware file.
                if (FileIO.FileLen(firmwareFileName.Text) <= 0)
                {
                    statusLabel.Text = "Can't open firmware file.";
                    return;
                }

                // start a thread to do the update
                m_opInProgress = OP_PROGRAM;
                // m_opInProgress is set first so that setButtonStates relabels this button Stop,
                // and Init runs before the thread starts so that no old status remains for the
                // timer to read.
                setButtonStates();
                m_threadState.Init();
                Thread t = new Thread(startProgram);
                t.Start();

                // The timer polls every 500 ms on the UI thread, and threadTimerTick is the only
                // place it is stopped.
                m_threadTimer.Tick += new EventHandler(threadTimerTick);
                m_threadTimer.Interval = 500;
                m_threadTimer.Start();
            }
        }

        private void verifyButton_Click(object sender, EventArgs e)
        {

            statusLabel.Text = "";
            if (m_opInProgress != OP_NONE)
            {
                // a thread is running; tell it to abort
                lock (m_threadState)
                {
                    m_threadState.abort = true;
                }
            }
            else if (OpenDevice() == 0)
            {
                if (FileIO.FileLen(firmwareFileName.Text) <= 0)
                {
                    statusLabel.Text = "Can't open firmware file.";
                    return;
                }

                // start a thread to do the verification
                m_opInProgress = OP_VERIFY;
                setButtonStates();
                m_threadState.Init();
                Thread t = new Thread(startVerify);
                t.Start();

                m_threadTimer.Tick += new EventHandler(threadTimerTick);
                m_threadTimer.Interval = 500;
                m_threadTimer.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread and checks the device flash against the stripped image; unlike
        /// startProgram, it proceeds whatever the permission bit says.
        /// </summary>
        public void startVerify()
        {
            bool secEnabled = false;
            byte[] firmwareBuf = null;
            int firmwareBufLen = 0;
            int status = 0;

            readFirmwareFile(firmwareFileName.Text, ref secEnabled, ref firmwareBuf, ref firmwareBufLen);

            // A negative result becomes statusCode 3 with a generic message only when the call has
            // not already left a terminal code of 2 or 3, so a more specific message is kept.
            status = G.m_commSupport.m_comm.VerifyPLDFlash(0x3, 0x3, firmwareBuf, firmwareBufLen, false, m_threadState, true);

            // status codes 2 and 3 mean the operation has already ended
            if (status < 0)
                if (m_threadState.statusCode != 3 && m_threadState.statusCode != 2)
            {
                m_threadState.statusString = string.Format("Error {0} verifying firmware", status);
                m_threadState.statusCode = 3;
            }
        }

        public void startProgram()
        {
            bool secEnabled = false;
            byte[] firmwareBuf = null;
            int firmwareBufLen = 0;
            int status = 0;

            readFirmwareFile(firmwareFileName.Text, ref secEnabled, ref firmwareBuf, ref firmwareBufLen);

            // A clear permission bit refuses programming; statusCode 2 is terminal, so the next
            // timer tick ends the operation and shows this message.
            if (secEnabled == false) {
                m_threadState.statusString = "Error: can't download firmware (permission denied)";
                m_threadState.statusCode = 2;
                return;
            }

            status = G.m_commSupport.m_comm.ProgramPLDFlash(0x3, firmwareBuf, firmwareBufLen, m_threadState);

            // status codes 2 and 3 mean the operation has already ended
            if (status < 0 && m_threadState.statusCode != 3 && m_threadState.statusCode != 2)
            {
                m_threadState.statusString = string.Format("Error {0} programming firmware", status);
                m_threadState.statusCode = 3;
            }
        }

        /// <summary>
        /// Holding the lock makes the status string and code read as a consistent pair while the
        /// worker may be updating them.
        /// </summary>
        private void threadTimerTick(object o, EventArgs e)
        {
            lock (m_threadState)
            {
                statusLabel.Text = m_threadState.statusString;
                if (m_threadState.statusCode == 3 || m_threadState.statusCode == 2)
                {
                    m_opInProgress = OP_NONE;
                    setButtonStates();
                    m_threadTimer.Stop();
                }
            }
        }
        private void setButtonStates()
        {
            bool unlocked = false;
            try
            {
                // Any text that Convert.ToInt32 rejects (empty, non-numeric or out of range)
                // throws, and the catch below leaves the controls locked; integer division
                // truncates, so more than one value can pass.
                unlocked = (Convert.ToInt32(password.Text) - 1) / 18 == 303241;
            }
            catch { }  // text is not an integer
            encodeButton.Enabled = unlocked;  // Must be unlocked to allow encoding again
            SOFButton.Enabled = unlocked;
            browseSecurity.Enabled = unlocked;
            browseRbf1.Enabled = unlocked;
            rbfFileName1.Enabled = unlocked;
            securityFileName.Enabled = unlocked;  // Allows leaving the security file encoding enabled unchanged on reprogramming, or changing it via unlocking.

            // The active operation's button is relabelled Stop and left enabled, while the others,
            // Encode and Close are disabled so that the dialog cannot be dismissed mid-operation.
            if (m_opInProgress != OP_NONE)
            {
                // write operation in progress
                if (m_opInProgress == OP_VERIFY)
                    verifyButton.Text = "Stop";
                else
                    verifyButton.Enabled = false;

                if (m_opInProgress == OP_PROGRAM)
                    programButton.Text = "Stop";
                else
                    programButton.Enabled = false;

                if (m_opInProgress == OP_SOF)
                    SOFButton.Text = "Stop";
                else
                    SOFButton.Enabled = false;

                encodeButton.Enabled = false;
                closeButton.Enabled = false;

            }
            else
            {
                // The idle branch restores the labels; whether SOF is enabled is still decided by
                // the unlock result above.
                verifyButton.Enabled = true;
                programButton.Enabled = true;
                closeButton.Enabled = true;
                programButton.Text = "Program";
                verifyButton.Text = "Verify";
                SOFButton.Text = "SOF";
            }
        }

        /// <summary>
        /// Button states are recomputed on every keystroke, so unlocking takes effect as soon as
        /// the text matches.
        /// </summary>
        private void password_TextChanged(object sender, EventArgs e)
        {
            setButtonStates();
        }

        /// <summary>
        /// Fills cnt bytes starting at offset with 0xff, setting every permission bit; fn is not
        /// read and the result is always 0.
        /// </summary>
        private int readSecurityBits(string fn, byte[] bits, int offset, int cnt)
        {
            for (int i = offset; i < offset + cnt; i++)
            {
                bits[i] = 0xff;  // all users can use feature
            }
            return 0;
        }

        /// <summary>
        /// Undoes encodeFirmware: reads the first SEC_OFF bytes, then the segment into secBuf, then
        /// the remainder into firmwareBuf right after the first chunk, giving the .rbf bytes back
        /// without gaps. Returns 0, a file error, or -121; secEnabled is written only after every
        /// read and the header check succeed.
        /// </summary>
        public int readFirmwareFile(string firmwareFn, ref bool secEnabled, ref byte[] firmwareBuf, ref int firmwareBufLen)
        {
            int rc;
            byte[] secBuf = new byte[SEC_SEG_LEN];

            rc = FileIO.FileLen(firmwareFn);
            if (rc <= 0) {
                return rc;
            }
            // For example, a 741201-byte file yields a 741069-byte image, the RBF_1S20_LEN size
            // plus the 132-byte segment.
            firmwareBufLen = rc - SEC_SEG_LEN;  // the file holds the security segment besides the data

            //Read in firmware file
            firmwareBuf = new byte[firmwareBufLen];
            rc = FileIO.FileReadBytes(firmwareFn, 0, firmwareBuf, 0, SEC_OFF);
            if (rc < 0)
            {
                return rc;
            }
            rc = FileIO.FileReadBytes(firmwareFn, SEC_OFF, secBuf, 0, SEC_SEG_LEN);
            if (rc < 0)
            {
                return rc;
            }
            // A destination offset of SEC_OFF closes the gap left by the removed segment, while
            // the source offset skips past it.
            rc = FileIO.FileReadBytes(firmwareFn, SEC_OFF + SEC_SEG_LEN, firmwareBuf, SEC_OFF, firmwareBufLen - SEC_OFF);
            if (rc < 0) {
                return rc;
            }

            // verify security header
            if (secBuf[0] != SEC_MAGIC0 || secBuf[1] != SEC_MAGIC1 || secBuf[2] != SEC_MAGIC2 || secBuf[3] != SEC_MAGIC3)
            {
                return -121;  // bad security header
            }
            // extract security info
            int serNumOffset = m_serNum - 1000;
            // Serial numbers index bits from 1000: serial 1013 gives offset 13, byte 1, bit 5, so
            // the test reads mask 0x20 of secBuf[5], where the +4 skips the magic bytes. Serial
            // 2024 gives byte 128, which is out of range, so secEnabled stays false.
            int offsetByte = serNumOffset / 8;
            int offsetBit = serNumOffset & 7;
            secEnabled = false;
            if (offsetByte >= 0 && offsetByte < SEC_BYTES)
            {
                secEnabled = (secBuf[4 + offsetByte] & (byte)(1 << offsetBit)) != 0;
            }
            return 0;
        }

        /// <summary>
        /// Builds the .rbx image in memory: the first 16384 bytes of the .rbf, the magic bytes, 128
        /// permission bytes from readSecurityBits, then the rest of the .rbf shifted up by 132.
        /// Returns the first negative code or the FileWriteBytes result.
        /// </summary>
        public int encodeFirmware(string rbfFn, string secFn, string firmwareFn)
        {
            int rc;

            rc = FileIO.FileLen(rbfFn);
            // Only a negative length stops here; a zero-length .rbf continues to the reads below.
            if (rc < 0) {
                return rc;
            }
            int rbfLen = rc;

            byte[] firmwareBuf = new byte[rbfLen + SEC_SEG_LEN];

            //read in rbf file
            rc = FileIO.FileReadBytes(rbfFn, 0, firmwareBuf, 0, SEC_OFF);
            if (rc < 0) {
                return rc;
            }

            firmwareBuf[SEC_OFF] = SEC_MAGIC0;
            firmwareBuf[SEC_OFF + 1] = SEC_MAGIC1;
            firmwareBuf[SEC_OFF + 2] = SEC_MAGIC2;
            firmwareBuf[SEC_OFF + 3] = SEC_MAGIC3;

            rc = readSecurityBits(secFn, firmwareBuf, SEC_OFF + 4, SEC_BYTES);
            if (rc < 0) {
                return rc;
            }

            // Reads from SEC_OFF in the source into the slot just after the segment, which is the
            // mirror of the third read in readFirmwareFile.
            rc = FileIO.FileReadBytes(rbfFn, SEC_OFF, firmwareBuf, SEC_OFF + SEC_SEG_LEN, rbfLen - SEC_OFF);
            if (rc < 0) {
                return rc;
            }

            //write .rbx output file
            rc = FileIO.FileWriteBytes(firmwareFn, firmwareBuf, rbfLen + SEC_SEG_LEN);
            return rc;
        }


        /// <summary>
        /// Load runs on first show; later hide/show cycles keep the same instance, so the fields
        /// retain their text anyway.
        /// </summary>
        private void FirmwareDlg_Load(object sender, EventArgs e)
        {
            password.Text = m_state.m_password;
            rbfFileName1.Text = m_state.m_rbfFn;
            securityFileName.Text = m_state.m_securityFn;
            firmwareFileName.Text = m_state.m_firmwareFn;
        }

        /// <summary>
        /// Copies the current field text into the shared static state; FirmwareDlg_FormClosing
        /// calls it before hiding.
        /// </summary>
        public void GetState()
        {
            m_state.m_password = password.Text;
            m_state.m_rbfFn = rbfFileName1.Text;
            m_state.m_securityFn = securityFileName.Text;
            m_state.m_firmwareFn = firmwareFileName.Text;
        }

        private void FirmwareDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            GetState();
            // Cancelling the close and hiding keeps this instance and its fields alive for reuse;
            // the main form is notified only if the dialog was actually visible.
            e.Cancel = true;
            bool wasShown = Visible;
            this.Hide();

            m_parent.BringToFront();
            if (wasShown)
                G.mainFrm.FirmwareDlgClosed();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // Goes through FirmwareDlg_FormClosing, so the dialog is hidden rather than destroyed.
            Close();
        }

        /// <summary>
        /// Disposes designer-created components before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. checkBox5 and checkBox6 sit at x = -116, outside the visible client
        /// area, and ControlBox is false, so the Close button is the only way to dismiss the
        /// dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareDlg));
            this.encodeButton = new System.Windows.Forms.Button();
            this.programButton = new System.Windows.Forms.Button();
            this.verifyButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.rbfFileName1 = new System.Windows.Forms.TextBox();
            this.browseRbf1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.browseSecurity = new System.Windows.Forms.Button();
            this.securityFileName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.browseFirmware = new System.Windows.Forms.Button();
            this.firmwareFileName = new System.Windows.Forms.TextBox();
            this.password = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SOFButton = new System.Windows.Forms.Button();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // encodeButton
            // 
            this.encodeButton.Location = new System.Drawing.Point(11, 246);
            this.encodeButton.Name = "encodeButton";
            this.encodeButton.Size = new System.Drawing.Size(86, 53);
            this.encodeButton.TabIndex = 0;
            this.encodeButton.Text = "Encode";
            this.encodeButton.UseVisualStyleBackColor = true;
            this.encodeButton.Click += new System.EventHandler(this.encodeButton_Click);
            // 
            // programButton
            // 
            this.programButton.Location = new System.Drawing.Point(213, 246);
            this.programButton.Name = "programButton";
            this.programButton.Size = new System.Drawing.Size(86, 53);
            this.programButton.TabIndex = 1;
            this.programButton.Text = "Program";
            this.programButton.UseVisualStyleBackColor = true;
            this.programButton.Click += new System.EventHandler(this.programButton_Click);
            // 
            // verifyButton
            // 
            this.verifyButton.Location = new System.Drawing.Point(314, 246);
            this.verifyButton.Name = "verifyButton";
            this.verifyButton.Size = new System.Drawing.Size(86, 53);
            this.verifyButton.TabIndex = 2;
            this.verifyButton.Text = "Verify";
            this.verifyButton.UseVisualStyleBackColor = true;
            this.verifyButton.Click += new System.EventHandler(this.verifyButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(415, 246);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(86, 53);
            this.closeButton.TabIndex = 3;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 313);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(522, 26);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(507, 21);
            this.statusLabel.Spring = true;
            this.statusLabel.Text = "statusLabel";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbfFileName1
            // 
            this.rbfFileName1.Location = new System.Drawing.Point(14, 90);
            this.rbfFileName1.Name = "rbfFileName1";
            this.rbfFileName1.Size = new System.Drawing.Size(398, 26);
            this.rbfFileName1.TabIndex = 5;
            // 
            // browseRbf1
            // 
            this.browseRbf1.AutoSize = true;
            this.browseRbf1.Location = new System.Drawing.Point(426, 87);
            this.browseRbf1.Name = "browseRbf1";
            this.browseRbf1.Size = new System.Drawing.Size(84, 30);
            this.browseRbf1.TabIndex = 6;
            this.browseRbf1.Text = "Browse...";
            this.browseRbf1.UseVisualStyleBackColor = true;
            this.browseRbf1.Click += new System.EventHandler(this.browseRbf1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 69);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 20);
            this.label1.TabIndex = 7;
            this.label1.Text = "RBF Filename1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 124);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(135, 20);
            this.label2.TabIndex = 10;
            this.label2.Text = "Security Filename";
            // 
            // browseSecurity
            // 
            this.browseSecurity.AutoSize = true;
            this.browseSecurity.Location = new System.Drawing.Point(425, 142);
            this.browseSecurity.Name = "browseSecurity";
            this.browseSecurity.Size = new System.Drawing.Size(84, 30);
            this.browseSecurity.TabIndex = 9;
            this.browseSecurity.Text = "Browse...";
            this.browseSecurity.UseVisualStyleBackColor = true;
            this.browseSecurity.Click += new System.EventHandler(this.browseSecurity_Click);
            // 
            // securityFileName
            // 
            this.securityFileName.Location = new System.Drawing.Point(12, 145);
            this.securityFileName.Name = "securityFileName";
            this.securityFileName.Size = new System.Drawing.Size(403, 26);
            this.securityFileName.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 177);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(143, 20);
            this.label3.TabIndex = 13;
            this.label3.Text = "Firmware Filename";
            // 
            // browseFirmware
            // 
            this.browseFirmware.AutoSize = true;
            this.browseFirmware.Location = new System.Drawing.Point(425, 195);
            this.browseFirmware.Name = "browseFirmware";
            this.browseFirmware.Size = new System.Drawing.Size(84, 30);
            this.browseFirmware.TabIndex = 12;
            this.browseFirmware.Text = "Browse...";
            this.browseFirmware.UseVisualStyleBackColor = true;
            this.browseFirmware.Click += new System.EventHandler(this.browseFirmware_Click);
            // 
            // firmwareFileName
            // 
            this.firmwareFileName.Location = new System.Drawing.Point(12, 198);
            this.firmwareFileName.Name = "firmwareFileName";
            this.firmwareFileName.Size = new System.Drawing.Size(404, 26);
            this.firmwareFileName.TabIndex = 11;
            // 
            // password
            // 
            this.password.Location = new System.Drawing.Point(101, 29);
            this.password.Name = "password";
            this.password.Size = new System.Drawing.Size(100, 26);
            this.password.TabIndex = 14;
            this.password.TextChanged += new System.EventHandler(this.password_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 31);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 20);
            this.label4.TabIndex = 15;
            this.label4.Text = "Password:";
            // 
            // SOFButton
            // 
            this.SOFButton.Location = new System.Drawing.Point(112, 246);
            this.SOFButton.Name = "SOFButton";
            this.SOFButton.Size = new System.Drawing.Size(86, 53);
            this.SOFButton.TabIndex = 19;
            this.SOFButton.Text = "SOF";
            this.SOFButton.UseVisualStyleBackColor = true;
            this.SOFButton.Click += new System.EventHandler(this.SOFButton_Click);
            // 
            // checkBox5
            // 
            this.checkBox5.AutoSize = true;
            this.checkBox5.Location = new System.Drawing.Point(-116, 153);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new System.Drawing.Size(21, 20);
            this.checkBox5.TabIndex = 21;
            this.checkBox5.UseVisualStyleBackColor = true;
            // 
            // checkBox6
            // 
            this.checkBox6.AutoSize = true;
            this.checkBox6.Location = new System.Drawing.Point(-116, 206);
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.Size = new System.Drawing.Size(21, 20);
            this.checkBox6.TabIndex = 26;
            this.checkBox6.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(207, 30);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(141, 20);
            this.label5.TabIndex = 27;
            this.label5.Text = "(Internal Use Only)";
            // 
            // FirmwareDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(522, 339);
            this.ControlBox = false;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.checkBox6);
            this.Controls.Add(this.checkBox5);
            this.Controls.Add(this.SOFButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.password);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.browseFirmware);
            this.Controls.Add(this.firmwareFileName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.browseSecurity);
            this.Controls.Add(this.securityFileName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.browseRbf1);
            this.Controls.Add(this.rbfFileName1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.verifyButton);
            this.Controls.Add(this.programButton);
            this.Controls.Add(this.encodeButton);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FirmwareDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update Firmware";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FirmwareDlg_FormClosing);
            this.Load += new System.EventHandler(this.FirmwareDlg_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
