/*
 * Shows a form that asks for one floating-point value within inclusive bounds and reports the
 * outcome through public fields that the caller reads after the form closes. Both constructors go
 * through InitDlg, which builds the controls, applies colours and stores the bounds; the
 * five-argument constructor then pre-fills the text box. Pressing Enter in the text box and
 * clicking OK share one validation path. That path sets m_accept and closes only when the text
 * parses and lies in range, while Cancel or Escape closes with m_accept still false.
 */
using System;
using System.Drawing;
using BelriTia;
using System.Windows.Forms;

namespace CustomControls
{
    public class GetDoubleValueDlg : Form
    {
        /// <summary>
        /// Stays false unless OK validation passes, so callers should check it before using
        /// m_value.
        /// </summary>
        public bool m_accept;
        /// <summary>
        /// Passed by ref to the parser during OK validation and meaningful only once m_accept is
        /// true.
        /// </summary>
        public double m_value = -1;
        public double m_max;
        public double m_min;

        private System.ComponentModel.IContainer components;
        private Label PromptLabel;
        private TextBox ValueTextBox;
        private Button CnclButton;
        private Button OKButton;

        public GetDoubleValueDlg(String title, String prompt, double min, double max)
        {
            InitDlg(title, prompt, min, max);
        }

        public GetDoubleValueDlg(String title, String prompt, double init, double min, double max)
        {
           InitDlg(title, prompt, min, max);
           // E6 gives exponent form with six digits after the point, so 1234.5 shows as
           // 1.234500E+003 where the culture uses '.' as separator.
           ValueTextBox.Text = init.ToString("E6");
        }

        public void InitDlg(String title, String prompt, double min, double max)
        {
           // Must come first, because the lines below set properties on controls this creates.
           InitializeComponent();

           StartPosition = FormStartPosition.CenterParent;

           this.Text = title;
           PromptLabel.Text = prompt;

           ColorMgr.UpdateColors(this);

           // The form sets no AcceptButton, so this handler is what makes Enter submit.
           ValueTextBox.KeyDown += new KeyEventHandler(ValueTextBox_KeyDown);

           m_max = max;
           m_min = min;
        }

        private void ValueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
               // The OK handler ignores its arguments, so passing nulls is fine.
               OKButton_Click(null, null);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

 

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Bounds are formatted up front so both error messages can quote them.
            String minStr = m_min.ToString();
            String maxStr = m_max.ToString();
            if (!Util.ParseDouble(ValueTextBox.Text, 0, ref m_value))
            {
                MsgBox.OK(String.Format("Error: unable to parse value. Please enter a value between {0} and {1}.", minStr, maxStr), "Parse Error", 2);
                return;
            }

            // Bounds are inclusive: with min 0 and max 10, 10 is accepted and 10.5 is rejected,
            // and the dialog stays open for another try.
            if (m_value < m_min || m_value > m_max)
            {
                String str = String.Format("Error: value out of range. Please enter a value between {0} and {1}.", minStr, maxStr);
                MsgBox.OK(str, "Parse Error", 2);
                return;
            }
            m_accept = true;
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            PromptLabel = new System.Windows.Forms.Label();
            ValueTextBox = new System.Windows.Forms.TextBox();
            CnclButton = new System.Windows.Forms.Button();
            OKButton = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // PromptLabel
            // 
            PromptLabel.AutoSize = true;
            PromptLabel.Location = new System.Drawing.Point(32, 8);
            PromptLabel.Name = "PromptLabel";
            PromptLabel.Size = new System.Drawing.Size(63, 20);
            PromptLabel.TabIndex = 0;
            PromptLabel.Text = "Sample";
            // 
            // ValueTextBox
            // 
            ValueTextBox.Location = new System.Drawing.Point(34, 35);
            ValueTextBox.Name = "ValueTextBox";
            ValueTextBox.Size = new System.Drawing.Size(250, 26);
            ValueTextBox.TabIndex = 2;
            // 
            // CnclButton
            // 
            CnclButton.DialogResult = DialogResult.Cancel;
            CnclButton.Location = new System.Drawing.Point(170, 80);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new System.Drawing.Size(78, 54);
            CnclButton.TabIndex = 4;
            CnclButton.Text = "Cancel";
            CnclButton.UseVisualStyleBackColor = true;
            CnclButton.Click += new System.EventHandler(CancelButton_Click);
            // 
            // OKButton
            // 
            OKButton.Location = new System.Drawing.Point(72, 80);
            OKButton.Name = "OKButton";
            OKButton.Size = new System.Drawing.Size(78, 54);
            OKButton.TabIndex = 3;
            OKButton.Text = "OK";
            OKButton.UseVisualStyleBackColor = true;
            OKButton.Click += new System.EventHandler(OKButton_Click);
            // 
            // GetDoubleValueDlg
            // 
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = CnclButton;
            ClientSize = new System.Drawing.Size(333, 162);
            Controls.Add(CnclButton);
            Controls.Add(OKButton);
            Controls.Add(ValueTextBox);
            Controls.Add(PromptLabel);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
            Name = "GetDoubleValueDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "GotoDlg";
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
