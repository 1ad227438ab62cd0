using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using BelriTia;

namespace CustomControls
{
    /// <summary>
    /// Modeless viewer for one picture at a time (a video frame), with Prev/Next buttons and a
    /// frame number box that hand the browsing back to the owner through NextPrevHandler, and a
    /// status line. Closing the window only hides it.
    /// </summary>
    public class ImageViewDlg : Form
    {
        /// <summary>
        /// dir is a step (-1 or +1) when abs is false, or the frame index to show when abs is
        /// true. Returns the frame shown, or an error code below 0.
        /// </summary>
        public delegate int NextPrevHandler(int dir, bool abs);

        private const string BASE_TITLE = "Video Frame";
        private const int MIN_WIDTH = 440;     // room for the tool row

        private NextPrevHandler m_nextPrevHandler;
        /// <summary>
        /// The number shown for frame index 0 in the frame box (1 gives frames 1..N).
        /// </summary>
        private int m_firstFrameNum;
        private int m_frameCount;
        private bool m_nextEnabled = true;
        private bool m_prevEnabled = true;
        private bool m_controlsEnabled = true;
        private bool m_settingFrame = false;
        /// <summary>
        /// Picture size the window is to fit, at most m_fitMaxSize. A hidden window is fitted
        /// when it shows, since only then are its frame and bars laid out.
        /// </summary>
        private Size m_fitImageSize;
        private Size m_fitMaxSize;
        private bool m_fitPending = false;

        private System.ComponentModel.IContainer components = null;
        private Panel ToolPanel;
        private Button PrevButton;
        private Button NextButton;
        private Label FrameLabel;
        private NumericUpDown FrameUpDown;
        private Label FrameCountLabel;
        private Label PartialLabel;
        private Panel ImagePanel;
        private PictureBox ImageBox;
        private StatusStrip StatusBar;
        private ToolStripStatusLabel StatusLabel;

        public ImageViewDlg(int firstFrameNum)
        {
            m_firstFrameNum = firstFrameNum;
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
            Text = BASE_TITLE;
            SetFrameCount(0);
            ColorMgr.UpdateColors(this);
        }

        public void SetNextPrevHandler(NextPrevHandler handler)
        {
            m_nextPrevHandler = handler;
        }

        public void Status(string msg)
        {
            StatusLabel.Text = msg;
            StatusBar.Refresh();
        }

        public void SetTitle(string title)
        {
            Text = string.IsNullOrEmpty(title) ? BASE_TITLE : BASE_TITLE + " - " + title;
        }

        public void SetFrameCount(int frameCount)
        {
            m_frameCount = frameCount;
            m_settingFrame = true;
            FrameUpDown.Minimum = m_firstFrameNum;
            FrameUpDown.Maximum = m_firstFrameNum + Math.Max(frameCount - 1, 0);
            m_settingFrame = false;
            FrameCountLabel.Text = "of " + frameCount.ToString();
            UpdateControlState();
        }

        public void SetCurrentFrame(int frameInx)
        {
            m_settingFrame = true;
            decimal val = frameInx + m_firstFrameNum;
            if (val >= FrameUpDown.Minimum && val <= FrameUpDown.Maximum)
                FrameUpDown.Value = val;
            m_settingFrame = false;
        }

        public void EnableNextPrevButtons(bool nextEnabled, bool prevEnabled)
        {
            m_nextEnabled = nextEnabled;
            m_prevEnabled = prevEnabled;
            UpdateControlState();
        }

        /// <summary>
        /// false while a frame is being decoded, so no second request starts meanwhile.
        /// </summary>
        public void SetControlState(bool enabled)
        {
            m_controlsEnabled = enabled;
            UpdateControlState();
        }

        private void UpdateControlState()
        {
            PrevButton.Enabled = m_controlsEnabled && m_prevEnabled && m_frameCount > 0;
            NextButton.Enabled = m_controlsEnabled && m_nextEnabled && m_frameCount > 0;
            FrameUpDown.Enabled = m_controlsEnabled && m_nextEnabled && m_prevEnabled && m_frameCount > 0;
        }

        /// <summary>
        /// Shows bmp (null clears the view). partial marks a frame whose start was not captured.
        /// Unless keepWindowSize is set, the window is sized to the picture, at most maxWidth by
        /// maxHeight; a larger picture scrolls.
        /// </summary>
        public void ViewImage(Bitmap bmp, bool partial, int maxWidth, int maxHeight, bool keepWindowSize)
        {
            Image old = ImageBox.Image;
            ImageBox.Image = bmp;
            if (old != null && old != bmp)
                old.Dispose();
            ImageBox.Size = bmp != null ? bmp.Size : new Size(0, 0);
            PartialLabel.Visible = bmp != null && partial;

            if (bmp != null && !keepWindowSize)
            {
                m_fitImageSize = bmp.Size;
                m_fitMaxSize = new Size(maxWidth, maxHeight);
                m_fitPending = true;
                if (Visible)
                    FitWindow();
            }
            ImagePanel.AutoScrollPosition = new Point(0, 0);
            ImageBox.Refresh();
        }

        /// <summary>
        /// Turns an RGB888 frame (3 bytes per pixel in the order B, G, R, lines from the top, no
        /// padding: the memory order of a 24-bit bitmap, as FrameConvert makes it) into a bitmap, scaled down with its aspect kept to fit maxWidth by maxHeight. Returns
        /// null when the frame holds fewer bytes than its size needs.
        /// </summary>
        public static Bitmap BuildImage(FrameData fd, int maxWidth, int maxHeight)
        {
            if (fd == null || fd.pixels == null || fd.X <= 0 || fd.Y <= 0)
            {
                ERR.RErr(-1, "BuildImage: empty frame");
                return null;
            }
            long need = (long)fd.X * fd.Y * 3;
            if (fd.pixels.Length < need)
            {
                ERR.RErr(-1, string.Format("BuildImage: frame {0}x{1} needs {2} bytes, has {3}", fd.X, fd.Y, need, fd.pixels.Length));
                return null;
            }

            // 32 bits per pixel: Mono's picture box does not draw 24-bit bitmaps
            Bitmap bmp;
            try
            {
                bmp = new Bitmap(fd.X, fd.Y, PixelFormat.Format32bppArgb);
            }
            catch (Exception)
            {
                ERR.RErr(-1, "BuildImage: can't make a bitmap of " + fd.X.ToString() + "x" + fd.Y.ToString());
                return null;
            }
            byte[] buf = new byte[fd.X * 4 * fd.Y];
            int src = 0;
            for (int dst = 0; dst < buf.Length; dst += 4)
            {
                // B, G, R as in the frame, plus an opaque alpha byte
                buf[dst] = fd.pixels[src];
                buf[dst + 1] = fd.pixels[src + 1];
                buf[dst + 2] = fd.pixels[src + 2];
                buf[dst + 3] = 255;
                src += 3;
            }
            if (ImageHandling.SetBitmapBuffer(bmp, buf) < 0)
            {
                bmp.Dispose();
                return null;
            }

            if ((maxWidth > 0 && fd.X > maxWidth) || (maxHeight > 0 && fd.Y > maxHeight))
            {
                Size fit = new Size(maxWidth > 0 ? maxWidth : fd.X, maxHeight > 0 ? maxHeight : fd.Y);
                Image small = ImageHandling.ResizeImage(bmp, fit, 0, true);
                bmp.Dispose();
                if (small == null)
                    return null;
                Bitmap small32 = new Bitmap(small);
                small.Dispose();
                return small32;
            }
            return bmp;
        }

        private void PrevButton_Click(object sender, EventArgs e)
        {
            if (m_nextPrevHandler != null)
                m_nextPrevHandler(-1, false);
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            if (m_nextPrevHandler != null)
                m_nextPrevHandler(1, false);
        }

        private void FrameUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (m_settingFrame || m_nextPrevHandler == null)
                return;
            m_nextPrevHandler((int)FrameUpDown.Value - m_firstFrameNum, true);
        }

        private void FitWindow()
        {
            m_fitPending = false;
            Size frameSize = Size - ClientSize;
            int barsHeight = ClientSize.Height - ImagePanel.ClientSize.Height;
            int width = Math.Max(m_fitImageSize.Width + 4, MIN_WIDTH);
            int height = m_fitImageSize.Height + 4 + barsHeight;
            width = Math.Min(width + frameSize.Width, Math.Max(m_fitMaxSize.Width, 200)) - frameSize.Width;
            height = Math.Min(height + frameSize.Height, Math.Max(m_fitMaxSize.Height, 150)) - frameSize.Height;
            ClientSize = new Size(width, height);
        }

        private void ImageViewDlg_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible && m_fitPending)
                FitWindow();
        }

        private void ImageViewDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // the owner keeps this window for the next frame
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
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
            ToolPanel = new Panel();
            PrevButton = new Button();
            NextButton = new Button();
            FrameLabel = new Label();
            FrameUpDown = new NumericUpDown();
            FrameCountLabel = new Label();
            PartialLabel = new Label();
            ImagePanel = new Panel();
            ImageBox = new PictureBox();
            StatusBar = new StatusStrip();
            StatusLabel = new ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)FrameUpDown).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ImageBox).BeginInit();
            ToolPanel.SuspendLayout();
            ImagePanel.SuspendLayout();
            StatusBar.SuspendLayout();
            SuspendLayout();
            // 
            // PrevButton
            // 
            PrevButton.Location = new Point(6, 5);
            PrevButton.Name = "PrevButton";
            PrevButton.Size = new Size(70, 28);
            PrevButton.TabIndex = 0;
            PrevButton.Text = "< Prev";
            PrevButton.Click += new EventHandler(PrevButton_Click);
            // 
            // NextButton
            // 
            NextButton.Location = new Point(82, 5);
            NextButton.Name = "NextButton";
            NextButton.Size = new Size(70, 28);
            NextButton.TabIndex = 1;
            NextButton.Text = "Next >";
            NextButton.Click += new EventHandler(NextButton_Click);
            // 
            // FrameLabel
            // 
            FrameLabel.AutoSize = true;
            FrameLabel.Location = new Point(166, 11);
            FrameLabel.Name = "FrameLabel";
            FrameLabel.Text = "Frame";
            // 
            // FrameUpDown
            // 
            FrameUpDown.Location = new Point(214, 8);
            FrameUpDown.Name = "FrameUpDown";
            FrameUpDown.Size = new Size(70, 22);
            FrameUpDown.TabIndex = 2;
            FrameUpDown.ValueChanged += new EventHandler(FrameUpDown_ValueChanged);
            // 
            // FrameCountLabel
            // 
            FrameCountLabel.AutoSize = true;
            FrameCountLabel.Location = new Point(290, 11);
            FrameCountLabel.Name = "FrameCountLabel";
            FrameCountLabel.Text = "of 0";
            // 
            // PartialLabel
            // 
            PartialLabel.AutoSize = true;
            PartialLabel.ForeColor = Color.DarkRed;
            PartialLabel.Location = new Point(336, 11);
            PartialLabel.Name = "PartialLabel";
            PartialLabel.Text = "Partial frame";
            PartialLabel.Visible = false;
            // 
            // ToolPanel
            // 
            ToolPanel.Controls.Add(PrevButton);
            ToolPanel.Controls.Add(NextButton);
            ToolPanel.Controls.Add(FrameLabel);
            ToolPanel.Controls.Add(FrameUpDown);
            ToolPanel.Controls.Add(FrameCountLabel);
            ToolPanel.Controls.Add(PartialLabel);
            ToolPanel.Dock = DockStyle.Top;
            ToolPanel.Name = "ToolPanel";
            ToolPanel.Size = new Size(480, 38);
            ToolPanel.TabIndex = 0;
            // 
            // ImageBox
            // 
            ImageBox.Location = new Point(0, 0);
            ImageBox.Name = "ImageBox";
            ImageBox.Size = new Size(0, 0);
            ImageBox.SizeMode = PictureBoxSizeMode.AutoSize;
            ImageBox.TabStop = false;
            // 
            // ImagePanel
            // 
            ImagePanel.AutoScroll = true;
            ImagePanel.Controls.Add(ImageBox);
            ImagePanel.Dock = DockStyle.Fill;
            ImagePanel.Name = "ImagePanel";
            ImagePanel.TabIndex = 1;
            // 
            // StatusLabel
            // 
            StatusLabel.Name = "StatusLabel";
            StatusLabel.Spring = true;
            StatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // StatusBar
            // 
            StatusBar.Items.AddRange(new ToolStripItem[] { StatusLabel });
            StatusBar.Name = "StatusBar";
            StatusBar.SizingGrip = true;
            // 
            // ImageViewDlg
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(480, 360);
            Controls.Add(ImagePanel);
            Controls.Add(ToolPanel);
            Controls.Add(StatusBar);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            Name = "ImageViewDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(ImageViewDlg_FormClosing);
            VisibleChanged += new EventHandler(ImageViewDlg_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)FrameUpDown).EndInit();
            ((System.ComponentModel.ISupportInitialize)ImageBox).EndInit();
            ToolPanel.ResumeLayout(false);
            ToolPanel.PerformLayout();
            ImagePanel.ResumeLayout(false);
            StatusBar.ResumeLayout(false);
            StatusBar.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
