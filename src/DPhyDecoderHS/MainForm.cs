/*
 * Main MDI window of the instrument control program: it hosts the decoder control form as an MDI
 * child, owns the disassembly window and the debug and firmware dialogs, and manages connecting to
 * the instrument. The constructor sets up the shared communication objects. Load builds the child
 * forms and the recent-file menu, reads the application settings, and starts a one-shot timer.
 * That timer's tick loads a configuration file and then connects. Application settings and
 * configuration files are both read and written by XferSettings, whose sequence of Xfer calls
 * defines the file layout in both directions. Closing writes the application settings, disconnects
 * and saves the recent-file list.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.Win32;

using BelriTia;
using Disassembly;

namespace DPhyDecoderHS
    {
    /// <summary>
    /// Fixed-border MDI container; its size is taken from the hosted control form in Init, not from
    /// the designer size.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
        {
        private System.ComponentModel.IContainer components;
        private StatusStrip mainStatus;
        private MenuStrip mainMenuStrip;
        private ToolStripMenuItem fileMenu;
        /// <summary>
        /// Empty means no named configuration is active, either because none was loaded or because
        /// default.cfg was loaded. This value decides whether Save is enabled, what the title
        /// shows, and whether startup loads a file.
        /// </summary>
        private string m_configFileName = "";
        private string m_traceFileName = "";
        private ToolStripMenuItem fileOpenMenu;
        private ToolStripMenuItem fileSaveMenu;
        private ToolStripMenuItem aboutMenu;
        private ToolStripMenuItem aboutAboutMenu;
        private ToolStripMenuItem fileExitMenu;
        private ToolStripStatusLabel statusLabel;
        private ToolStripStatusLabel PELNOFENLabel;
        private ToolStripMenuItem fileSaveAsMenu;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripMenuItem choosePGToolStripMenuItem;
        private ToolStripMenuItem disconnectFromPGToolStripMenuItem;
        private ToolStripMenuItem clearMRUFilesToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem updateFirmwareToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem debugToolStripMenuItem1;
        private ToolStripMenuItem generateTestToolStripMenuItem;
        private ToolStripMenuItem readCaptureDataInToolStripMenuItem;
        private ToolStripMenuItem configToolStripMenuItem;
        private ToolStripMenuItem defineCustomCommandsToolStripMenuItem;
        private ToolStripStatusLabel devLabel;
        /// <summary>
        /// Both dialogs are created with the form. OnClosing closes and disposes them and sets the
        /// fields to null.
        /// </summary>
        public DebugDlg m_debugDlg = new DebugDlg();
        public FirmwareDlg m_firmwareDlg = new FirmwareDlg();
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem setColorsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem enableRPCToolStripMenuItem;
        private ToolStripMenuItem fileRecentMenu;
        public const int DPHY_DECODER_HS_CTL_ID = 160;
        public const int CONFIG_FILE_VERSION = 1;
        public const int TRACE_FILE_VERSION = 1;
        /// <summary>
        /// Key under HKEY_CURRENT_USER; the recent-file list is stored in its "\\MRU" subkey.
        /// </summary>
        private static string mruRegKey = "SOFTWARE\\DPhyDecoderHSCtl";
        /// <summary>
        /// Zero means offline. The value comes from the application settings at startup and is then
        /// replaced with the first device-list entry in UpdatePostConnect.
        /// </summary>
        public int m_serNum = 0;
        /// <summary>
        /// Used once, to defer the config load and connect until after the form is shown.
        /// </summary>
        private System.Windows.Forms.Timer m_schedTimer = new System.Windows.Forms.Timer();
        protected BelriTia.MruStripMenuInline mruMenu;
        /// <summary>
        /// True when the probe form's AutoScaleDimensions width is 96; it is handed to the
        /// disassembly window's Init.
        /// </summary>
        public bool m_dpi96;
        private ToolStripMenuItem simulateAcquisitionToolStripMenuItem;
        /// <summary>
        /// Set only at the end of OnClosing.
        /// </summary>
        public bool m_closedAlready = false;
        public DPhyDecoderHSCtlForm m_dphyDecoderHSCtlForm;
        public DisassemblyForm m_asmForm;
        private ToolStripMenuItem helpRPCToolStripMenuItem;
        private ToolStripStatusLabel versionLabel;
        private ToolStripMenuItem diagnosticsToolStripMenuItem;
        private ToolStripMenuItem testDDRMemoryToolStripMenuItem;

        public MainForm()
            {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
            // The communication support object must exist before any form is built, and G.m_comm
            // is taken from it.
            G.m_commSupport = new PELNOFENCommSupport();
            G.m_comm = G.m_commSupport.m_comm;
            // Throwaway form used only to read the DPI scale factor; the hosted instance is
            // created separately in MainForm_Load.
            DPhyDecoderHSCtlForm form = new DPhyDecoderHSCtlForm();
            form.AutoScaleMode = AutoScaleMode.Dpi;
            m_dpi96 = (form.AutoScaleDimensions.Width == 96F);
            m_schedTimer.Tick += new EventHandler(MsgTimerTick);
            }

        private void MainForm_Load(object sender, EventArgs e)
            {
            // Assigned before the child forms are constructed.
            G.mainFrm = this;
            m_dphyDecoderHSCtlForm = new DPhyDecoderHSCtlForm();
            m_asmForm = new DisassemblyForm(this, m_dphyDecoderHSCtlForm);

            RegistryKey key = Registry.CurrentUser.OpenSubKey(mruRegKey);
            if (key != null)
                key.Close();
            // Recent-file entries are loaded from and saved to mruRegKey\MRU, and a click on one
            // is routed to OnMruFile.
            mruMenu = new BelriTia.MruStripMenuInline(fileMenu, fileRecentMenu, new BelriTia.MruStripMenu.ClickedHandler(OnMruFile), mruRegKey + "\\MRU", 16);

            InitMenus();

            // Colors are applied before Init sizes and shows the control form.
            UpdateColors(false);
            Init("");
            m_asmForm.Init("DPhy Dissassembly", Icon, m_dpi96);

            // If App.Config in the shared data folder is missing or fails to read,
            // DefaultApp.Config next to the executable is tried instead.
            if (ReadAppSettings(false) < 0)
                ReadAppSettings(true);

            m_asmForm.StandardChanged();

            // A 1 ms interval makes the tick fire as soon as the message loop runs, so loading and
            // connecting happen with the window already visible.
            m_schedTimer.Interval = 1;
            m_schedTimer.Start();
            Status("Initializing...");
            }

        void MsgTimerTick(object o, EventArgs e)
            {
            int res = 0;

            // Stopped first so the tick body runs only once.
            m_schedTimer.Stop();
            // From here on, a standard change in the control form refreshes the disassembly
            // window.
            m_dphyDecoderHSCtlForm.m_standardChangedHandler = new DPhyDecoderHSCtlForm.StandardChangedHandler(m_asmForm.StandardChanged);

            string defaultFileName = Application.StartupPath + "\\default.cfg";

            // Holding Ctrl at startup loads only default.cfg and skips both the saved config and
            // the connection.
            if (Util.IsControlKeyPressed())
                {
                LoadCfg(defaultFileName, false);
                Status("Suppressing auto-initialization because control key is pressed.");
                return;
                }

            // With no saved config name, res stays 0, so the default.cfg fallback is skipped and
            // only Connect runs. A failed load of a named file gives a negative res and falls back
            // to default.cfg.
            if (m_configFileName != "")
                {
                res = LoadCfg(m_configFileName, false);
                }

            if (res < 0)
                {
                if (LoadCfg(defaultFileName, false) < 0)
                    Status("Can't open default.cfg");
                else
                    Status("Can't open config file. Using default.cfg");
                }

            // A saved serial number of 0 makes Connect show the connection dialog instead of
            // connecting silently.
            Connect(m_serNum);
            }

        private void InitMenus()
            {
            MenuStrip strip = mainMenuStrip;
            strip.BackColor = Clr.MenuBgClr;
            // The menu strip gets a 2-pixel bottom edge highlight and the status strip gets a
            // 1-pixel top edge.
            strip.Renderer = new CustomProfessionalRenderer();
            (strip.Renderer as CustomProfessionalRenderer).topEdgeHiliteWidth = 0;
            (strip.Renderer as CustomProfessionalRenderer).bottomEdgeHiliteWidth = 2;

            mainStatus.Renderer = new CustomProfessionalRenderer();
            (mainStatus.Renderer as CustomProfessionalRenderer).topEdgeHiliteWidth = 1;
            (mainStatus.Renderer as CustomProfessionalRenderer).bottomEdgeHiliteWidth = 0;

            SetMenuColors(strip);
            }

        /// <summary>
        /// Every top-level item is cast to ToolStripMenuItem and its drop-down to
        /// ToolStripDropDownMenu, so top-level items must be of those types. Sub-items of other
        /// types, such as separators, are skipped.
        /// </summary>
        private void SetMenuColors(MenuStrip strip)
            {
            strip.BackColor = Clr.MenuBgClr;
            ToolStripItemCollection items = strip.Items;
            for (int i = 0; i < items.Count; i++)
                {
                ToolStripMenuItem item = (ToolStripMenuItem)items[i];
                item.BackColor = Clr.MenuItemBgClr;
                item.ForeColor = Clr.MenuItemFgClr;
                ToolStripDropDownMenu dd = (ToolStripDropDownMenu)item.DropDown;
                dd.ShowCheckMargin = false;
                ToolStripItemCollection subItems = dd.Items;
                for (int j = 0; j < subItems.Count; j++)
                    {
                    if (subItems[j] is ToolStripMenuItem)
                        {
                        ToolStripMenuItem subItem = (ToolStripMenuItem)subItems[j];
                        subItem.BackColor = Clr.MenuItemBgClr;
                        subItem.ForeColor = Clr.MenuItemFgClr;
                        }
                    }
                }
            }

        public void Status(string text)
            {
            Status(text, true);
            }

        /// <summary>
        /// If the new text changes the status strip height, the form grows by the difference so the
        /// client area keeps its size. For example, 23 to 41 pixels adds 18 to the form height.
        /// DoEvents lets the label repaint during long operations, but it can also run other queued
        /// handlers.
        /// </summary>
        public void Status(string text, bool doEvents)
            {
            int origHeight = mainStatus.Height;
            statusLabel.Text = text;
            if (mainStatus.Height != origHeight)
                this.Height += (mainStatus.Height - origHeight);
            if (doEvents)
                Application.DoEvents();
            }

        public string GetStatus()
            {
            return statusLabel.Text;
            }

        private void Init(string titleBase)
            {
            // The main window is sized from the control form plus a fixed margin, so designer size
            // changes to MainForm have no lasting effect.
            this.Width = m_dphyDecoderHSCtlForm.Width + 10;
            this.Height = m_dphyDecoderHSCtlForm.Height + 40;

            debugToolStripMenuItem1.Visible = false;

            // The control form becomes an MDI child before its own Init and Show.
            m_dphyDecoderHSCtlForm.MdiParent = this;
            m_dphyDecoderHSCtlForm.Init(titleBase, null);
            m_dphyDecoderHSCtlForm.Show();
            this.Height -= 1;
            // The status bar shows the executing assembly's version.
            versionLabel.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            SetMenuColors(mainMenuStrip);
            }

        public void UpdateColors(bool colorEditing)
            {
            // During live color editing, drawing is suspended while every form is recolored and
            // resumed at the end.
            if (colorEditing)
                this.SuspendDrawing();

            ColorMgr.UpdateColors(this);
            m_dphyDecoderHSCtlForm.UpdateColors();
            m_asmForm.UpdateColors();
            // MsgBox colors are static, so every message box shown afterwards matches the current
            // scheme.
            MsgBox.m_backColor = Clr.FormBgClr;
            MsgBox.m_foreColor = Clr.FormFgClr;
            MsgBox.m_buttonBackColor = Clr.ButtonBgClr;
            MsgBox.m_buttonForeColor = Clr.ButtonFgClr;
            mainStatus.ForeColor = Clr.MenuItemFgClr;
            mainStatus.BackColor = Clr.MenuBgClr;
            SetMenuColors(mainMenuStrip);

            if (colorEditing)
                this.ResumeDrawing();
            }

        private void aboutHelpMenu_Click(object sender, EventArgs e)
            {
            }

        private void aboutAboutMenu_Click(object sender, EventArgs e)
            {
            AboutBox about = new AboutBox();
            about.ShowDialog(this);
            }


        private void SetAppTitle()
            {
            // With no named config the title ends in "- " with nothing after it.
            this.Text = "DPhyDecoderHSCtl - " + Path.GetFileName(m_configFileName);
            }



        #region Configurations

        private void fileOpenCfgMenu_Click(object sender, EventArgs e)
            {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "DPhyDecoderHSCtl Config Files|*.cfg";
            dlg.CheckFileExists = true;
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            // Only files opened through this dialog are added to the recent list here; OnMruFile
            // reorders entries instead.
            LoadCfg(dlg.FileName, true);
            }

        private void fileSaveCfgMenu_Click(object sender, EventArgs e)
            {
            // Without a named config, Save acts as Save As.
            if (m_configFileName == "")
                fileSaveAsCfgMenu_Click(null, null);
            else
                SaveCfg(m_configFileName);
            }

        private void fileSaveAsCfgMenu_Click(object sender, EventArgs e)
            {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "DPhyDecoderHSCtl Config Files (*.cfg)|*.cfg|All Files (*.*)|*.*";
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            string fileName = dlg.FileName;
            // The check is case-sensitive, so "setup.CFG" becomes "setup.CFG.cfg".
            if (!fileName.EndsWith(".cfg"))
                fileName += ".cfg";
            SaveCfg(fileName);
            }
        #endregion

        private void fileExitMenu_Click(object sender, EventArgs e)
            {
            Close();
            }

        /// <summary>
        /// Returns true unconditionally; both OnClosing and LoadCfg consult it.
        /// </summary>
        private bool OkayToClose()
            {
            return true;
            }

        protected override void OnClosing(CancelEventArgs e)
            {
            if (!OkayToClose())
                {
                e.Cancel = true;
                return;
                }

            // Holding Ctrl while closing asks whether to skip saving. Answering No still writes
            // the settings.
            bool skipSave = Util.IsControlKeyPressed();
            if (skipSave)
                skipSave = MsgBox.YesNo("Because the control key is pressed, do you want to exit without saving the current application configuration?");
            if (!skipSave)
                WriteAppSettings();
            // Settings are written before disconnecting, because UpdatePostConnect reassigns
            // m_serNum. This way the saved serial number is the one used during the session.
            disconnectFromPGToolStripMenuItem_Click(null, null);

            mruMenu.SaveToRegistry(mruRegKey + "\\MRU");

            if (m_debugDlg != null)
                {
                m_debugDlg.Close();
                m_debugDlg.Dispose();
                m_debugDlg = null;
                }

            if (m_firmwareDlg != null)
                {
                m_firmwareDlg.Close();
                m_firmwareDlg.Dispose();
                m_firmwareDlg = null;
                }

            m_closedAlready = true;
            base.OnClosing(e);
            }

        private void fileMenu_DropDownOpened(object sender, EventArgs e)
            {
            // Save is enabled only for a named config, and both labels show its file name.
            fileSaveMenu.Enabled = m_configFileName != "";
            string filename = Path.GetFileName(m_configFileName);
            fileSaveMenu.Text = "Save Cfg " + filename;
            fileSaveAsMenu.Text = "Save Cfg " + filename + " As...";
            }

        private void OnMruFile(int number, String filename)
            {
            // A failed load offers to drop the entry at that index. A successful load moves it to
            // the top of the list.
            if (LoadCfg(filename, false) < 0)
                {
                if (MsgBox.YesNo("Error reading " + filename + "\nOkay to remove filename from recent list?", "Error", 2))
                    mruMenu.RemoveFile(number);
                }
            else
                {
                mruMenu.SetFirstFile(number);
                }
            }

        // this mainly sets the colors and fonts
        public int ReadAppSettings(bool useDefault)
            {
            // Without the default, the file is App.Config in the parent of CommonAppDataPath,
            // which is one level above the version folder. That location is therefore shared
            // across program versions.
            string fn;
            if (useDefault)
                fn = Application.StartupPath + "\\DefaultApp.Config";
            else
                fn = Directory.GetParent(Application.CommonAppDataPath).FullName + "\\App.Config";
            // Colors are reapplied even when reading fails, and the negative result is passed
            // back.
            int res = XferSettings(fn, false, true);
            UpdateColors(false);
            return res;
            }

        public int WriteAppSettings()
            {
            string fn = Directory.GetParent(Application.CommonAppDataPath).FullName + "\\App.Config";
            int res = XferSettings(fn, true, true);
            FileIO.GrantFullAccess(fn);
            return res;
            }

        /// <summary>
        /// A single routine handles both directions. toFile selects write or read, and appSettings
        /// selects between the application settings file and a configuration file. Every field must
        /// be written and read at the same position, so a new field has to be inserted in the same
        /// place for both directions.
        /// </summary>
        public int XferSettings(string fn, bool toFile, bool appSettings)
            {
            // Passed by reference, so on read it carries the file's version into the child forms'
            // XferSettings.
            int version = 11;
            if (!toFile)
                {	// trying to load
                // A missing file is reported before any state is touched, returning -1 with a
                // message.
                if (!File.Exists(fn))
                    {
                    return ERR.RErr(-1, "Can't read settings file " + fn);
                    }
                }
            SerialCfg xf = new SerialCfg(fn, toFile);
            xf.m_fmt.Binder = new GenericBinder();
            try	// to
                {
                // save state of some modeless classes
                if (toFile)
                    {
                    // Before writing, the dialogs copy their live state into their static m_state.
                    // The firmware dialog does this only if it has been initialized.
                    m_debugDlg.GetState();
                    if (m_firmwareDlg.m_initialized)
                        m_firmwareDlg.GetState();
                    }
                else
                    {
                    // Before reading, the disassembly window releases its buffers.
                    m_asmForm.DeallocBufs();
                    }

                xf.Xfer(ref version);
                // The serial number always occupies its slot in the file, but it changes m_serNum
                // only for application settings. Loading a config file therefore does not change
                // the instrument choice.
                int serNum = m_serNum;
                xf.Xfer(ref serNum);
                if (appSettings)
                    m_serNum = serNum;
                xf.Xfer(ref DebugDlg.m_state);
                xf.Xfer(ref FirmwareDlg.m_state);
                FirmwareDlg.m_state.m_password = "";

                xf.Xfer(ref Clr.FormBgClr);
                xf.Xfer(ref Clr.FormFgClr);
                xf.Xfer(ref Clr.ButtonBgClr);
                xf.Xfer(ref Clr.ButtonFgClr);
                xf.Xfer(ref Clr.MenuBgClr);
                xf.Xfer(ref Clr.MenuItemBgClr);
                xf.Xfer(ref Clr.MenuItemFgClr);
                xf.Xfer(ref Clr.MenuItemHiliteBgClr);
                xf.Xfer(ref Clr.MenuItemHiliteFgClr);
                xf.Xfer(ref Clr.TabTextClr);
                xf.Xfer(ref Clr.TabBgClr);
                xf.Xfer(ref Clr.TabHiliteBgClr);
                xf.Xfer(ref Clr.TabHiliteTextClr);

                // Colors just read are applied before the child forms transfer their own settings.
                UpdateColors(false);

                m_dphyDecoderHSCtlForm.XferSettings(version, xf, toFile, appSettings);
                m_asmForm.XferSettings(version, xf, toFile, appSettings);
                // Only the application settings file stores the last config name, so the two file
                // kinds differ at their end.
                if (appSettings)
                    xf.Xfer(ref m_configFileName);

                // m_error is checked once after all transfers, so a failure in any Xfer call
                // returns -1 here.
                if (xf.m_error)
                    {
                    if (toFile)
                        return ERR.RErr(-1, "Error writing settings to " + fn.ToString());
                    else
                        return ERR.RErr(-1, "Error reading settings from " + fn.ToString());
                    }

                if (!toFile)
                    {
                    // After a successful read, the disassembly view is refreshed for the loaded
                    // standard.
                    m_asmForm.StandardChanged();
                    }
                }
            finally
                {
                // Runs on every exit, including the early error returns.
                xf.Close();
                }
            return 0;
            }

        public int LoadCfg(string fn, bool addToMRU)
            {
            // If closing the current state is refused, 0 is returned and nothing is loaded.
            if (!OkayToClose())
                return 0;

            Status("");
            int res = XferSettings(fn, false, false);
            if (res < 0)
                {
                Status(ERR.m_errorMsg);
                return res;
                }

            // The comparison uses only the file name. For example, "C:\\cfg\\default.cfg" clears
            // the name, so a later Save asks for a new file, while "C:\\cfg\\bench.cfg" is kept.
            if (Path.GetFileName(fn) != "default.cfg")
                m_configFileName = fn;
            else
                m_configFileName = "";
            SetAppTitle();
            if (addToMRU)
                mruMenu.AddFile(fn);
            Status(string.Format("{0} loaded.", fn));
            return res;
            }

        public int SaveCfg(string fn)
            {
            Status("");
            // An existing file is deleted before writing. If the deletion throws, the exception
            // text is shown and -1 is returned.
            if (File.Exists(fn))
                {
                try
                    {
                    File.Delete(fn);
                    }
                catch (Exception e)
                    {
                    Status("Error overwriting configuration file: " + e.ToString());
                    return -1;
                    }
                }
            int res = XferSettings(fn, true, false);
            if (res < 0)
                {
                Status(ERR.m_errorMsg);
                return res;
                }

            // A successful save makes this file the named config and puts it first in the recent
            // list.
            m_configFileName = fn;
            SetAppTitle();
            mruMenu.AddFile(m_configFileName);
            Status(string.Format("{0} saved.", fn));
            return res;
            }
        public int Connect(int serNum)
            {
            ConnectDlg dlg = new ConnectDlg(34678, 21558, true);
            // A nonzero serial number is tried silently. On failure only a status message is
            // shown, and UpdatePostConnect then works with whatever device list results. Zero
            // shows the dialog modally.
            if (serNum != 0)
                {
                Status("Connecting to instrument serial #" + serNum.ToString() + "...");
                if (!dlg.ValidateAndAcquireSerNum(serNum))
                    Status("Connection to instrument serial #" + serNum.ToString() + " failed... setting offline");
                }
            else
                dlg.ShowDialog();
            return UpdatePostConnect(dlg.m_fwUpdateOnly);
            }

        public void Disconnect()
            {
            // new int[1] holds a single 0, so UpdatePostConnect then reads serial number 0 and
            // goes offline.
            G.m_commSupport.AcquireCurDevList(new int[1]);
            UpdatePostConnect(false);
            }

        public int UpdatePostConnect(bool fwUpdateOnly)
            {
            int res = 0;

            if (fwUpdateOnly)
                Status("Connecting to instrument only for firmware update...");
            else
                Status("Initializing communication to instrument...");

            // The comm object is opened with the first device-list entry even when that entry is
            // 0.
            m_serNum = G.m_commSupport.GetCurDevList()[0];
            G.m_comm.Open(34678, 21558, m_serNum);
            if (m_serNum == 0)
                {
                devLabel.Text = "Offline";
                }
            else
                {
                devLabel.Text = m_serNum.ToString();
                res = G.m_comm.InitComm(fwUpdateOnly, false, "");
                float fpgaVersion = 0F;
                string suffix = "";
                if (!fwUpdateOnly && res == 0)
                    {
                    res = G.m_comm.GetFPGAVersion(0, ref fpgaVersion);
                    if (res == 0 && m_dphyDecoderHSCtlForm.IsRevBHW())
                        suffix = "b";
                    }

                // For serial 1234, FPGA version 2.5 and rev B hardware, the label reads "1234 --
                // v2.50b". Any nonzero res gives "1234 -- ???". Offline, res stays 0.
                if (res == 0)
                    devLabel.Text += " -- v" + fpgaVersion.ToString("F2") + suffix;
                else
                    devLabel.Text += " -- ???";
                }

            // A firmware-only connection or a negative result marks the connection as unusable,
            // and the control form gets ConnectionEvent only when it is usable.
            m_dphyDecoderHSCtlForm.m_errorConnection = fwUpdateOnly || res < 0;
            if (!m_dphyDecoderHSCtlForm.m_errorConnection)
                m_dphyDecoderHSCtlForm.ConnectionEvent();
            m_asmForm.ConnectionEvent(m_serNum > 0);
            m_asmForm.SetControlState();

            // Any nonzero res, positive or negative, is reported as a communication error.
            if (res == 0)
                Status("Ready.");
            else
                Status(ERR.ErrID(res) + " communicating with instrument");
            return res;
            }

        public void ShowConnectDlg(bool enableCancel)
            {
            ConnectDlg dlg = new ConnectDlg(34678, 21558, enableCancel);
            dlg.ShowDialog(this);
            UpdatePostConnect(dlg.m_fwUpdateOnly);
            }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
            {
            m_dphyDecoderHSCtlForm.Status("");
            }

        private void choosePGToolStripMenuItem_Click(object sender, EventArgs e)
            {
            ShowConnectDlg(true);
            }

        private void disconnectFromPGToolStripMenuItem_Click(object sender, EventArgs e)
            {
            Disconnect();
            }

        private void connectToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
            {
            // The Control menu's items are refreshed each time it opens: Disconnect and firmware
            // update need an instrument, and the RPC check and port come from the control form.
            m_dphyDecoderHSCtlForm.Status("");
            choosePGToolStripMenuItem.Enabled = true;
            disconnectFromPGToolStripMenuItem.Enabled = m_serNum != 0;
            updateFirmwareToolStripMenuItem.Enabled = m_serNum != 0;
            enableRPCToolStripMenuItem.Checked = m_dphyDecoderHSCtlForm.GetRPCEnable();
            enableRPCToolStripMenuItem.Text = string.Format("Enable RPC... (port {0})", m_dphyDecoderHSCtlForm.GetRPCPort());
            }

        private void fileMenu_Click(object sender, EventArgs e)
            {
            m_dphyDecoderHSCtlForm.Status("");
            }

        private void aboutMenu_Click(object sender, EventArgs e)
            {
            m_dphyDecoderHSCtlForm.Status("");
            }

        private void clearMRUFilesToolStripMenuItem_Click(object sender, EventArgs e)
            {
            if (!MsgBox.YesNo("Are you sure you want to clear the most-recently used file list?", "Warning", 1))
                return;
            mruMenu.RemoveAll();
            }

        private void updateFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // Uses the current device list rather than m_serNum.
            int serNum = G.m_commSupport.GetCurDevList()[0];
            if (serNum == 0)
                {
                MsgBox.OK("Please connect to an instrument to update its firmware");
                return;
                }

            // Status polling is paused while the firmware dialog is open; FirmwareDlgClosed starts
            // it again.
            m_dphyDecoderHSCtlForm.m_statusTimer.Stop();

            // Initialized on every opening, so it works on the unit connected now.
            if (!m_firmwareDlg.Visible)
                m_firmwareDlg.Init(34678, 21558, serNum, this);
            m_firmwareDlg.Owner = this;
            m_firmwareDlg.Show();
            m_firmwareDlg.Activate();
            }

        // Called when the (modeless) firmware dialog is closed: after an SOF the instrument is
        // initialized again, and the status polling stopped above resumes.
        public void FirmwareDlgClosed()
            {
            if (m_firmwareDlg.m_didSOF)
                UpdatePostConnect(false);
            m_dphyDecoderHSCtlForm.m_statusTimer.Start();
            }

        private void ShowDebugDialog()
            {
            if (m_serNum == 0)
                {
                Status("Can't bring up debug dialog as no instrument is connected");
                return;
                }

            // Initialized only once, with the control form's ProcCapt as its capture callback.
            if (!m_debugDlg.m_initialized)
                m_debugDlg.Init(this,
                    new DebugDlg.ProcCaptCallback(m_dphyDecoderHSCtlForm.ProcCapt));

            if (!m_debugDlg.Visible)
                m_debugDlg.Show();

            if (m_debugDlg.WindowState == FormWindowState.Minimized)
                m_debugDlg.Restore();

            m_debugDlg.Activate();
            m_debugDlg.BringToFront();
            // Without an owner, the dialog neither stays above the main window nor minimizes with
            // it.
            m_debugDlg.Owner = null;
            }


        // Call this procedure when the application's main form is to
        // process a command key.
        public bool ProcessCmdKey(Keys keyData)
            {
            bool result = false;
            // Ctrl+A opens the disassembly window, Ctrl+H calls the help handler, and Ctrl+D opens
            // the debug dialog. True marks the key as handled.
            if (keyData == (Keys.Control | Keys.A))
                {
                ShowDisassembly();
                result = true;
                }
            else if (keyData == (Keys.Control | Keys.H))
                {
                aboutHelpMenu_Click(null, null);
                result = true;
                }
            if (keyData == (Keys.Control | Keys.D))
                {
                ShowDebugDialog();
                result = true;
                }
            return result;
            }

        // parse window keys. Needed if form has no controls. 
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
            {
            // Every key is forwarded and base.ProcessCmdKey is never called. A false result lets
            // the key continue through normal dispatch.
            return ProcessCmdKey(keyData);
            }

        private void defineCustomCommandsToolStripMenuItem_Click(object sender, EventArgs e)
            {
            m_dphyDecoderHSCtlForm.ShowCustomCommandDlg();
            }

        private void mainStatus_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
            {

            }

        private void generateTestToolStripMenuItem_Click(object sender, EventArgs e)
            {
            m_dphyDecoderHSCtlForm.DebugTest();
            }

        private void readCaptureDataInToolStripMenuItem_Click(object sender, EventArgs e)
            {
            }

        private void setColorsToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // The dialog calls UpdateColors through the callback while it is open. Colors are
            // applied once more, without suspending drawing, after it closes.
            ColorOptionsDlg dlg = new ColorOptionsDlg(this, new Util.CallbackB(UpdateColors));
            dlg.ShowDialog();
            UpdateColors(false);
            }

        public void ShowDisassembly()
            {
            m_asmForm.Show();
            m_asmForm.Activate();
            if (m_asmForm.WindowState == FormWindowState.Minimized)
                m_asmForm.WindowState = FormWindowState.Normal;
            }

        private void enableRPCToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // The new state is the inverse of the current check mark.
            bool newOn = !enableRPCToolStripMenuItem.Checked;
            if (newOn)
                {
                TextFieldEntry dlg = new TextFieldEntry("Define Port", "Enter RPC server port number:", "Port", 1, m_dphyDecoderHSCtlForm.GetRPCPort());
                dlg.ShowDialog(this);
                // Cancelling the port dialog returns with the check mark unchanged. A failed
                // enable leaves it cleared and shows the error.
                if (dlg.m_changed)
                    {
                    if (m_dphyDecoderHSCtlForm.SetRPCEnable(true, (int)dlg.m_value) < 0)
                        {
                        newOn = false;
                        Status(ERR.m_errorMsg);
                        }
                    else
                        Status(string.Format("RPC enabled on port {0} .", dlg.m_value));
                    }
                else
                    return;
                }
            else
                {
                m_dphyDecoderHSCtlForm.SetRPCEnable(false);
                Status("RPC disabled.");
                }

            enableRPCToolStripMenuItem.Checked = newOn;
            }

        private void simulateAcquisitionToolStripMenuItem_Click(object sender, EventArgs e)
            {
            m_dphyDecoderHSCtlForm.SimSendProgram();
            }

        private void helpRPCToolStripMenuItem_Click(object sender, EventArgs e)
            {
            Help.ShowHelp(this, ".\\DPhyDecoderHSCtlRPC.chm", HelpNavigator.TableOfContents);
            }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
            {
            Help.ShowHelp(this, ".\\DPhyDecoderHSCtlUsersManual.chm", HelpNavigator.TableOfContents);
            }

        private void testDDRMemoryToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // 1024 * 1024 * 1024 is 1,073,741,824, which fits in an int. The test goes through the
            // debug dialog and is offered only while an instrument is connected.
            int memorySize = 1024 * 1024 * 1024;
            if (m_serNum > 0)
                {
                Status("Testing DPhyHSDecoder DDR memory...");
                int res = m_debugDlg.MemTest(0, memorySize, 0);
                Status(ERR.m_errorMsg);
                }
            else
                Status("No DPhyHSDecoder connected.");
            }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
            }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainStatus = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.devLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.versionLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.PELNOFENLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fileOpenMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSaveMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSaveAsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.fileRecentMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.clearMRUFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.fileExitMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.choosePGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectFromPGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.enableRPCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.updateFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defineCustomCommandsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.setColorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.diagnosticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testDDRMemoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpRPCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutAboutMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.debugToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.generateTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readCaptureDataInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.simulateAcquisitionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainStatus.SuspendLayout();
            this.mainMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainStatus
            // 
            this.mainStatus.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.mainStatus.GripMargin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.mainStatus.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.mainStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel,
            this.devLabel,
            this.versionLabel,
            this.PELNOFENLabel});
            this.mainStatus.Location = new System.Drawing.Point(0, 367);
            this.mainStatus.Name = "mainStatus";
            this.mainStatus.Size = new System.Drawing.Size(815, 23);
            this.mainStatus.SizingGrip = false;
            this.mainStatus.TabIndex = 0;
            this.mainStatus.Text = "statusStrip1";
            this.mainStatus.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mainStatus_ItemClicked);
            // 
            // statusLabel
            // 
            this.statusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.statusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.statusLabel.Size = new System.Drawing.Size(601, 18);
            this.statusLabel.Spring = true;
            this.statusLabel.Text = "Status";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // devLabel
            // 
            this.devLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
            this.devLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.devLabel.Name = "devLabel";
            this.devLabel.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.devLabel.Size = new System.Drawing.Size(58, 18);
            this.devLabel.Text = "Offline";
            // 
            // versionLabel
            // 
            this.versionLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
            this.versionLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(52, 18);
            this.versionLabel.Text = "Ver 0.0";
            // 
            // PELNOFENLabel
            // 
            this.PELNOFENLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.PELNOFENLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.PELNOFENLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.PELNOFENLabel.Name = "PELNOFENLabel";
            this.PELNOFENLabel.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.PELNOFENLabel.Size = new System.Drawing.Size(89, 18);
            this.PELNOFENLabel.Text = "Contoso Labs";
            // 
            // mainMenuStrip
            // 
            this.mainMenuStrip.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.mainMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.connectToolStripMenuItem,
            this.configToolStripMenuItem,
            this.diagnosticsToolStripMenuItem,
            this.aboutMenu,
            this.debugToolStripMenuItem1});
            this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.mainMenuStrip.Name = "mainMenuStrip";
            this.mainMenuStrip.Size = new System.Drawing.Size(815, 28);
            this.mainMenuStrip.TabIndex = 1;
            this.mainMenuStrip.Text = "menuStrip1";
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileOpenMenu,
            this.fileSaveMenu,
            this.fileSaveAsMenu,
            this.toolStripMenuItem4,
            this.fileRecentMenu,
            this.toolStripSeparator2,
            this.clearMRUFilesToolStripMenuItem,
            this.toolStripMenuItem2,
            this.fileExitMenu});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(36, 24);
            this.fileMenu.Text = "&File";
            this.fileMenu.DropDownOpened += new System.EventHandler(this.fileMenu_DropDownOpened);
            this.fileMenu.Click += new System.EventHandler(this.fileMenu_Click);
            // 
            // fileOpenMenu
            // 
            this.fileOpenMenu.Name = "fileOpenMenu";
            this.fileOpenMenu.Size = new System.Drawing.Size(186, 22);
            this.fileOpenMenu.Text = "Load Cfg...";
            this.fileOpenMenu.Click += new System.EventHandler(this.fileOpenCfgMenu_Click);
            // 
            // fileSaveMenu
            // 
            this.fileSaveMenu.Name = "fileSaveMenu";
            this.fileSaveMenu.Size = new System.Drawing.Size(186, 22);
            this.fileSaveMenu.Text = "Save Cfg";
            this.fileSaveMenu.Click += new System.EventHandler(this.fileSaveCfgMenu_Click);
            // 
            // fileSaveAsMenu
            // 
            this.fileSaveAsMenu.Name = "fileSaveAsMenu";
            this.fileSaveAsMenu.Size = new System.Drawing.Size(186, 22);
            this.fileSaveAsMenu.Text = "Save Cfg As...";
            this.fileSaveAsMenu.Click += new System.EventHandler(this.fileSaveAsCfgMenu_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(183, 6);
            // 
            // fileRecentMenu
            // 
            this.fileRecentMenu.Name = "fileRecentMenu";
            this.fileRecentMenu.Size = new System.Drawing.Size(186, 22);
            this.fileRecentMenu.Text = "Recent Files";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(183, 6);
            // 
            // clearMRUFilesToolStripMenuItem
            // 
            this.clearMRUFilesToolStripMenuItem.Name = "clearMRUFilesToolStripMenuItem";
            this.clearMRUFilesToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.clearMRUFilesToolStripMenuItem.Text = "Clear Recent File List";
            this.clearMRUFilesToolStripMenuItem.Click += new System.EventHandler(this.clearMRUFilesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(183, 6);
            // 
            // fileExitMenu
            // 
            this.fileExitMenu.Name = "fileExitMenu";
            this.fileExitMenu.Size = new System.Drawing.Size(186, 22);
            this.fileExitMenu.Text = "Exit";
            this.fileExitMenu.Click += new System.EventHandler(this.fileExitMenu_Click);
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.AutoSize = false;
            this.connectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.choosePGToolStripMenuItem,
            this.disconnectFromPGToolStripMenuItem,
            this.toolStripMenuItem3,
            this.enableRPCToolStripMenuItem,
            this.toolStripMenuItem5,
            this.updateFirmwareToolStripMenuItem});
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(94, 24);
            this.connectToolStripMenuItem.Text = "Control";
            this.connectToolStripMenuItem.DropDownOpening += new System.EventHandler(this.connectToolStripMenuItem_DropDownOpening);
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // choosePGToolStripMenuItem
            // 
            this.choosePGToolStripMenuItem.Name = "choosePGToolStripMenuItem";
            this.choosePGToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
            this.choosePGToolStripMenuItem.Text = "Connect to DPhy Decoder HS...";
            this.choosePGToolStripMenuItem.Click += new System.EventHandler(this.choosePGToolStripMenuItem_Click);
            // 
            // disconnectFromPGToolStripMenuItem
            // 
            this.disconnectFromPGToolStripMenuItem.Name = "disconnectFromPGToolStripMenuItem";
            this.disconnectFromPGToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
            this.disconnectFromPGToolStripMenuItem.Text = "Disconnect from DPhy Decoder HS";
            this.disconnectFromPGToolStripMenuItem.Click += new System.EventHandler(this.disconnectFromPGToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(261, 6);
            // 
            // enableRPCToolStripMenuItem
            // 
            this.enableRPCToolStripMenuItem.Name = "enableRPCToolStripMenuItem";
            this.enableRPCToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
            this.enableRPCToolStripMenuItem.Text = "Enable RPC...";
            this.enableRPCToolStripMenuItem.Click += new System.EventHandler(this.enableRPCToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(261, 6);
            // 
            // updateFirmwareToolStripMenuItem
            // 
            this.updateFirmwareToolStripMenuItem.Name = "updateFirmwareToolStripMenuItem";
            this.updateFirmwareToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
            this.updateFirmwareToolStripMenuItem.Text = "Update Firmware...";
            this.updateFirmwareToolStripMenuItem.Click += new System.EventHandler(this.updateFirmwareToolStripMenuItem_Click);
            // 
            // configToolStripMenuItem
            // 
            this.configToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.defineCustomCommandsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.setColorsToolStripMenuItem});
            this.configToolStripMenuItem.Name = "configToolStripMenuItem";
            this.configToolStripMenuItem.Size = new System.Drawing.Size(53, 24);
            this.configToolStripMenuItem.Text = "Config";
            // 
            // defineCustomCommandsToolStripMenuItem
            // 
            this.defineCustomCommandsToolStripMenuItem.Name = "defineCustomCommandsToolStripMenuItem";
            this.defineCustomCommandsToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.defineCustomCommandsToolStripMenuItem.Text = "Define Custom Commands...";
            this.defineCustomCommandsToolStripMenuItem.Click += new System.EventHandler(this.defineCustomCommandsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(226, 6);
            // 
            // setColorsToolStripMenuItem
            // 
            this.setColorsToolStripMenuItem.Name = "setColorsToolStripMenuItem";
            this.setColorsToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.setColorsToolStripMenuItem.Text = "Set Colors...";
            this.setColorsToolStripMenuItem.Click += new System.EventHandler(this.setColorsToolStripMenuItem_Click);
            // 
            // diagnosticsToolStripMenuItem
            // 
            this.diagnosticsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.testDDRMemoryToolStripMenuItem});
            this.diagnosticsToolStripMenuItem.Name = "diagnosticsToolStripMenuItem";
            this.diagnosticsToolStripMenuItem.Size = new System.Drawing.Size(79, 24);
            this.diagnosticsToolStripMenuItem.Text = "Diagnostics";
            // 
            // testDDRMemoryToolStripMenuItem
            // 
            this.testDDRMemoryToolStripMenuItem.Name = "testDDRMemoryToolStripMenuItem";
            this.testDDRMemoryToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.testDDRMemoryToolStripMenuItem.Text = "Test DDR Memory";
            this.testDDRMemoryToolStripMenuItem.Click += new System.EventHandler(this.testDDRMemoryToolStripMenuItem_Click);
            // 
            // aboutMenu
            // 
            this.aboutMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem,
            this.helpRPCToolStripMenuItem,
            this.aboutAboutMenu});
            this.aboutMenu.Name = "aboutMenu";
            this.aboutMenu.Size = new System.Drawing.Size(53, 24);
            this.aboutMenu.Text = "&About";
            this.aboutMenu.Click += new System.EventHandler(this.aboutMenu_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.helpToolStripMenuItem.Text = "Help...";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // helpRPCToolStripMenuItem
            // 
            this.helpRPCToolStripMenuItem.Name = "helpRPCToolStripMenuItem";
            this.helpRPCToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.helpRPCToolStripMenuItem.Text = "Help RPC...";
            this.helpRPCToolStripMenuItem.Click += new System.EventHandler(this.helpRPCToolStripMenuItem_Click);
            // 
            // aboutAboutMenu
            // 
            this.aboutAboutMenu.Name = "aboutAboutMenu";
            this.aboutAboutMenu.Size = new System.Drawing.Size(135, 22);
            this.aboutAboutMenu.Text = "About...";
            this.aboutAboutMenu.Click += new System.EventHandler(this.aboutAboutMenu_Click);
            // 
            // debugToolStripMenuItem1
            // 
            this.debugToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generateTestToolStripMenuItem,
            this.readCaptureDataInToolStripMenuItem,
            this.simulateAcquisitionToolStripMenuItem});
            this.debugToolStripMenuItem1.Name = "debugToolStripMenuItem1";
            this.debugToolStripMenuItem1.Size = new System.Drawing.Size(55, 24);
            this.debugToolStripMenuItem1.Text = "Debug";
            // 
            // generateTestToolStripMenuItem
            // 
            this.generateTestToolStripMenuItem.Name = "generateTestToolStripMenuItem";
            this.generateTestToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.generateTestToolStripMenuItem.Text = "Generate Test";
            this.generateTestToolStripMenuItem.Click += new System.EventHandler(this.generateTestToolStripMenuItem_Click);
            // 
            // readCaptureDataInToolStripMenuItem
            // 
            this.readCaptureDataInToolStripMenuItem.Name = "readCaptureDataInToolStripMenuItem";
            this.readCaptureDataInToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.readCaptureDataInToolStripMenuItem.Text = "Read Capture Data In";
            this.readCaptureDataInToolStripMenuItem.Click += new System.EventHandler(this.readCaptureDataInToolStripMenuItem_Click);
            // 
            // simulateAcquisitionToolStripMenuItem
            // 
            this.simulateAcquisitionToolStripMenuItem.Name = "simulateAcquisitionToolStripMenuItem";
            this.simulateAcquisitionToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.simulateAcquisitionToolStripMenuItem.Text = "Simulate Acquisition";
            this.simulateAcquisitionToolStripMenuItem.Click += new System.EventHandler(this.simulateAcquisitionToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(815, 390);
            this.Controls.Add(this.mainStatus);
            this.Controls.Add(this.mainMenuStrip);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mainMenuStrip;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "DPhyDecoderHSCtl";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.mainStatus.ResumeLayout(false);
            this.mainStatus.PerformLayout();
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

            }
        #endregion
        }
    }
