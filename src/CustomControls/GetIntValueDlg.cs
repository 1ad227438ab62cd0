/*
 * Shows a form that asks for one integer and reports the outcome through public fields that the
 * caller reads after the form closes. Both constructors go through InitDlg, which builds the
 * controls, applies colours and stores the bounds; the six-argument constructor pre-fills the text
 * box in decimal or in hex with an h suffix. Enter in the text box and the OK button share one
 * validation path, which parses with ParseIntRadix and checks the bounds. Setting min equal to max
 * turns off the range check. Cancel or Escape closes with m_accept still false.
 */
using System;
using System.Drawing;
using BelriTia;
using System.Windows.Forms;

namespace CustomControls
{
    public class GetIntValueDlg : Form
    {
        /// <summary>
        /// Stays false unless validation passes, so callers should check it before reading m_value.
        /// </summary>
        public bool m_accept;
        /// <summary>
        /// Passed by ref to the parser and meaningful only once m_accept is true.
        /// </summary>
        public int m_value = -1;
        public int m_max;
        public int m_min;

        private System.ComponentModel.IContainer components;
        private Label PromptLabel;
        private TextBox ValueTextBox;
        private Button CnclButton;
        private Button OKButton;

        public GetIntValueDlg(String title, String prompt, int min, int max)
        {
            InitDlg(title, prompt, min, max);
        }

        public GetIntValueDlg(String title, String prompt, int init, bool hex, int min, int max)
        {
           InitDlg(title, prompt, min, max);
           if (hex)
           {
              // X8 pads to eight uppercase hex digits before the h, so 255 shows as 000000FFh and
              // -1 shows as FFFFFFFFh.
              ValueTextBox.Text = init.ToString("X8") + "h";
           }
           else
           {
              ValueTextBox.Text = init.ToString();
           }
        }

        public void InitDlg(String title, String prompt, int min, int max)
        {
           // Must come first, because the lines below set properties on controls this creates.
           InitializeComponent();

           StartPosition = FormStartPosition.CenterParent;

           this.Text = title;
           PromptLabel.Text = prompt;

           ColorMgr.UpdateColors(this);

           // No AcceptButton is set, so this handler is what makes Enter submit.
           ValueTextBox.KeyDown += new KeyEventHandler(ValueTextBox_KeyDown);

           m_max = max;
           m_min = min;
        }

        private void ValueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
               OKButton_Click(null, null);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

 

        private void OKButton_Click(object sender, EventArgs e)
        {
            String str;
            // Passed by ref to ParseIntRadix together with the text.
            Int32 radix = 10;

            String minStr = m_min.ToString();
            String maxStr = m_max.ToString();
            if (radix == 16)
            {
               minStr = Convert.ToString(m_min, radix) + "h";
               maxStr = Convert.ToString(m_max, radix) + "h";
            }

            String text = ValueTextBox.Text;
            if (!Util.ParseIntRadix(text, 0, ref m_value, ref radix))
            {
                // Equal bounds mean no range is enforced, so the message quotes the rejected text
                // instead of bounds that would mean nothing.
                if (m_min != m_max)
                {
                    str = String.Format("Error: unable to parse value. Please enter an integer between {0} and {1}.", minStr, maxStr);
                }
                else
                {
                    str = "Error: unable to parse value (" + text + ")";
                }
                MsgBox.OK(str, "Parse Error", 2);
                return;
            }


            // The check is inclusive and skipped when the bounds are equal: min 1, max 5 rejects
            // 6, while min 0, max 0 accepts any integer that parses.
            if (m_min != m_max)
            {
                if (m_value < m_min || m_value > m_max)
                {
                    str = String.Format("Error: value out of range. Please enter an integer between {0} and {1}.", minStr, maxStr);
                    MsgBox.OK(str, "Parse Error", 2);
                    return;
                }
                // else ok
            }
            // Reached only after a successful parse and, when bounds differ, an in-range value.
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
            PromptLabel.Location = new System.Drawing.Point(32, 9);
            PromptLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            PromptLabel.Name = "PromptLabel";
            PromptLabel.Size = new System.Drawing.Size(63, 20);
            PromptLabel.TabIndex = 0;
            PromptLabel.Text = "Sample";
            // 
            // ValueTextBox
            // 
            ValueTextBox.Location = new System.Drawing.Point(34, 36);
            ValueTextBox.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            ValueTextBox.Name = "ValueTextBox";
            ValueTextBox.Size = new System.Drawing.Size(225, 26);
            ValueTextBox.TabIndex = 2;
            // 
            // CnclButton
            // 
            CnclButton.DialogResult = DialogResult.Cancel;
            CnclButton.Location = new System.Drawing.Point(157, 80);
            CnclButton.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new System.Drawing.Size(77, 49);
            CnclButton.TabIndex = 4;
            CnclButton.Text = "Cancel";
            CnclButton.UseVisualStyleBackColor = true;
            CnclButton.Click += new System.EventHandler(CancelButton_Click);
            // 
            // OKButton
            // 
            OKButton.Location = new System.Drawing.Point(64, 80);
            OKButton.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            OKButton.Name = "OKButton";
            OKButton.Size = new System.Drawing.Size(77, 49);
            OKButton.TabIndex = 3;
            OKButton.Text = "OK";
            OKButton.UseVisualStyleBackColor = true;
            OKButton.Click += new System.EventHandler(OKButton_Click);
            // 
            // GetIntValueDlg
            // 
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = CnclButton;
            ClientSize = new System.Drawing.Size(302, 162);
            Controls.Add(CnclButton);
            Controls.Add(OKButton);
            Controls.Add(ValueTextBox);
            Controls.Add(PromptLabel);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
            Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            Name = "GetIntValueDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "GotoDlg";
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
