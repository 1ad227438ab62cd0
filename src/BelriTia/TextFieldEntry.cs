/*
 * Prompts for one number in a modal dialog and hands it back through public fields. The
 * constructor fills in the captions and shows init in the text box. OK parses the trimmed text as
 * an integer for KIND_INT, or as a real number otherwise. Only a successful parse sets m_changed
 * and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Modal prompt for one number. kind 1 takes an integer (decimal, or hex with an h suffix),
    /// any other kind a real number. After it closes, m_changed tells whether OK was pressed with
    /// a value that parsed, and m_value holds that value.
    /// </summary>
    public class TextFieldEntry : Form
    {
        public const int KIND_INT = 1;

        public bool m_changed = false;
        public double m_value;
        private int m_kind;

        private System.ComponentModel.IContainer components = null;
        private Label PromptLabel;
        private Label FieldLabel;
        private TextBox ValueTextBox;
        private Button OKButton;
        private Button CnclButton;

        public TextFieldEntry(string title, string prompt, string label, int kind, int init)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            Text = title;
            PromptLabel.Text = prompt;
            FieldLabel.Text = label;
            m_kind = kind;
            // Starting m_value at init means that after Cancel or a failed parse m_value still
            // holds init.
            m_value = init;
            ValueTextBox.Text = init.ToString();
            ColorMgr.UpdateColors(this);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            string text = ValueTextBox.Text.Trim();
            bool ok;
            if (m_kind == KIND_INT)
            {
                int v = 0;
                // Text without a radix mark is read as decimal. ParseIntRadix overwrites radix
                // with the radix it used, which is ignored here. For example, "1Fh" and "0x1F"
                // both give 31.
                int radix = 10;
                ok = Util.ParseIntRadix(text, 0, ref v, ref radix);
                if (ok)
                    m_value = v;
            }
            else
            {
                double d = 0;
                ok = Util.ParseDouble(text, 0, ref d);
                if (ok)
                    m_value = d;
            }
            // A parse failure keeps the dialog open for another try and leaves m_value as it was.
            if (!ok)
            {
                MsgBox.OK("Error: unable to parse value (" + text + ")", "Parse Error", MsgBox.OK_DLG_TYPE.ERR);
                return;
            }
            // m_changed is set before Close so the caller sees it once the modal call returns.
            m_changed = true;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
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

        /// <summary>
        /// Setting AcceptButton and CancelButton lets Enter run the OK handler and Escape run
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            PromptLabel = new Label();
            FieldLabel = new Label();
            ValueTextBox = new TextBox();
            OKButton = new Button();
            CnclButton = new Button();
            SuspendLayout();
            // 
            // PromptLabel
            // 
            PromptLabel.AutoSize = true;
            PromptLabel.Location = new Point(16, 12);
            PromptLabel.Name = "PromptLabel";
            // 
            // FieldLabel
            // 
            FieldLabel.AutoSize = true;
            FieldLabel.Location = new Point(16, 44);
            FieldLabel.Name = "FieldLabel";
            // 
            // ValueTextBox
            // 
            ValueTextBox.Location = new Point(90, 41);
            ValueTextBox.Name = "ValueTextBox";
            ValueTextBox.Size = new Size(180, 22);
            ValueTextBox.TabIndex = 0;
            // 
            // OKButton
            // 
            OKButton.Location = new Point(108, 80);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(76, 30);
            OKButton.TabIndex = 1;
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            // 
            // CnclButton
            // 
            CnclButton.Location = new Point(194, 80);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new Size(76, 30);
            CnclButton.TabIndex = 2;
            CnclButton.Text = "Cancel";
            CnclButton.Click += new EventHandler(CancelButton_Click);
            // 
            // TextFieldEntry
            // 
            AcceptButton = OKButton;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = CnclButton;
            ClientSize = new Size(290, 124);
            Controls.Add(PromptLabel);
            Controls.Add(FieldLabel);
            Controls.Add(ValueTextBox);
            Controls.Add(OKButton);
            Controls.Add(CnclButton);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TextFieldEntry";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
