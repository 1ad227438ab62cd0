/*
 * Shows a fixed-size dialog with the running assembly's name, its version and a one-line
 * description. OK, Enter and Escape all close it, because OK is both the accept button and the
 * cancel button.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Help/About: the program's name and the version of the running assembly.
    /// </summary>
    public class AboutBox : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label NameLabel;
        private Label VersionLabel;
        private Label DescriptionLabel;
        private Button OKButton;

        public AboutBox()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;

            Assembly asm = Assembly.GetExecutingAssembly();
            string name = asm.GetName().Name;
            Text = "About " + name;
            NameLabel.Text = name;
            VersionLabel.Text = "Version " + asm.GetName().Version.ToString();

            // Colours are applied after the labels are filled, so the form and every control in it
            // take the shared scheme.
            ColorMgr.UpdateColors(this);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            Close();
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
            NameLabel = new Label();
            VersionLabel = new Label();
            DescriptionLabel = new Label();
            OKButton = new Button();
            SuspendLayout();
            // 
            // NameLabel
            // 
            NameLabel.AutoSize = true;
            NameLabel.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            NameLabel.Location = new Point(20, 18);
            NameLabel.Name = "NameLabel";
            // 
            // VersionLabel
            // 
            VersionLabel.AutoSize = true;
            VersionLabel.Location = new Point(22, 52);
            VersionLabel.Name = "VersionLabel";
            // 
            // DescriptionLabel
            // 
            DescriptionLabel.Location = new Point(22, 80);
            DescriptionLabel.Name = "DescriptionLabel";
            DescriptionLabel.Size = new Size(330, 40);
            DescriptionLabel.Text = "Control program of the USB MIPI D-PHY high-speed decoder.";
            // 
            // OKButton
            // 
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Location = new Point(276, 128);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(76, 30);
            OKButton.TabIndex = 0;
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            // 
            // AboutBox
            // 
            AcceptButton = OKButton;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = OKButton;
            ClientSize = new Size(372, 172);
            Controls.Add(NameLabel);
            Controls.Add(VersionLabel);
            Controls.Add(DescriptionLabel);
            Controls.Add(OKButton);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutBox";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
