/*
 * The dialog lets the user edit four lists of hex byte codes and turn them into int arrays for the
 * caller. The caller fills the four string fields, and may fill the arrays, then shows the dialog.
 * Load copies the strings into the text boxes. OK trims each box back into its string field and
 * runs ParseStrings. If parsing fails, the error is shown and the dialog stays open; if it
 * succeeds, m_changed is set and the dialog closes. Cancel only closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Config/Define Custom Commands: four lists of byte codes the user adds to the packet set
    /// (short and long packet data types, short and long DCS commands). Each list is kept as the
    /// text typed (hex bytes such as "1Ah 2Ch", separated by spaces or commas) and as the int[]
    /// ParseStrings makes of it. m_changed is set when OK closes the dialog with all four parsed.
    /// </summary>
    public class CustomDlg : Form
    {
        /// <summary>
        /// These strings are both the dialog's input, shown by Load, and its output, overwritten by
        /// OK.
        /// </summary>
        public string m_customShortDataTypesString = "";
        public string m_customLongDataTypesString = "";
        public string m_customShortDCSCmdsString = "";
        public string m_customLongDCSCmdsString = "";
        /// <summary>
        /// The arrays start empty rather than null, so a caller can read them before any parse has
        /// run.
        /// </summary>
        public int[] m_customShortDataTypes = new int[0];
        public int[] m_customLongDataTypes = new int[0];
        public int[] m_customShortDCSCmds = new int[0];
        public int[] m_customLongDCSCmds = new int[0];
        /// <summary>
        /// Only a successful OK sets this, and nothing in the class clears it, so a caller reusing
        /// the dialog must reset it.
        /// </summary>
        public bool m_changed = false;

        private System.ComponentModel.IContainer components = null;
        private Label PromptLabel;
        private Label ShortDataTypesLabel;
        private Label LongDataTypesLabel;
        private Label ShortDCSCmdsLabel;
        private Label LongDCSCmdsLabel;
        private TextBox ShortDataTypesTextBox;
        private TextBox LongDataTypesTextBox;
        private TextBox ShortDCSCmdsTextBox;
        private TextBox LongDCSCmdsTextBox;
        private Button OKButton;
        private Button CnclButton;

        public CustomDlg()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);
        }

        /// <summary>
        /// Parses the four strings into the four arrays. Returns 0, or an error code with
        /// ERR.m_errorMsg naming the list and the token that failed; the arrays are set only when
        /// all four parse.
        /// </summary>
        public int ParseStrings()
        {
            // The lists are parsed into locals, so a failure in any list leaves all four member
            // arrays unchanged. They are checked in a fixed order, and the error message names the
            // first list that fails.
            int[] shortDataTypes = null, longDataTypes = null, shortDCSCmds = null, longDCSCmds = null;
            int res;
            if ((res = ParseCodes(m_customShortDataTypesString, "custom short packet data types", ref shortDataTypes)) < 0)
                return res;
            if ((res = ParseCodes(m_customLongDataTypesString, "custom long packet data types", ref longDataTypes)) < 0)
                return res;
            if ((res = ParseCodes(m_customShortDCSCmdsString, "custom short DCS commands", ref shortDCSCmds)) < 0)
                return res;
            if ((res = ParseCodes(m_customLongDCSCmdsString, "custom long DCS commands", ref longDCSCmds)) < 0)
                return res;
            // This is reached only when all four lists returned 0, so the four arrays are always
            // replaced together.
            m_customShortDataTypes = shortDataTypes;
            m_customLongDataTypes = longDataTypes;
            m_customShortDCSCmds = shortDCSCmds;
            m_customLongDCSCmds = longDCSCmds;
            return 0;
        }

        /// <summary>
        /// Each token is a hex byte, with or without an h suffix or a 0x prefix.
        /// </summary>
        private static int ParseCodes(string s, string what, ref int[] codes)
        {
            // A null, empty or separator-only string gives an empty array and returns 0.
            List<int> list = new List<int>();
            if (s != null)
            {
                // RemoveEmptyEntries lets repeated separators count as one, so "1Ah,  2Ch" gives
                // the two tokens "1Ah" and "2Ch".
                foreach (string token in s.Split(new char[] { ' ', ',', ';', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string hex = token;
                    // The h suffix is checked before the 0x prefix, so only one of them is
                    // removed: "2Ch" becomes "2C", which parses to 44, and a lone "h" becomes
                    // empty, which is reported as a parse error.
                    if (hex.EndsWith("h") || hex.EndsWith("H"))
                        hex = hex.Substring(0, hex.Length - 1);
                    else if (hex.StartsWith("0x") || hex.StartsWith("0X"))
                        hex = hex.Substring(2);
                    int v;
                    if (hex.Length == 0 || !int.TryParse(hex, System.Globalization.NumberStyles.AllowHexSpecifier, null, out v))
                        return ERR.RErr(ERR.PARSE_ERROR, "Error: can't parse \"" + token + "\" in the " + what + " (hex bytes, e.g. 1Ah 2Ch)");
                    // Values above one byte are rejected: "100h" parses to 256 and fails here,
                    // while leading zeros pass, so "00FF" gives 255.
                    if (v > 0xFF)
                        return ERR.RErr(ERR.OUT_OF_RANGE, "Error: \"" + token + "\" in the " + what + " is larger than FFh");
                    list.Add(v);
                }
            }
            // codes is assigned only on success; on an error it keeps the value the caller passed
            // in.
            codes = list.ToArray();
            return 0;
        }

        private void CustomDlg_Load(object sender, EventArgs e)
        {
            ShortDataTypesTextBox.Text = m_customShortDataTypesString;
            LongDataTypesTextBox.Text = m_customLongDataTypesString;
            ShortDCSCmdsTextBox.Text = m_customShortDCSCmdsString;
            LongDCSCmdsTextBox.Text = m_customLongDCSCmdsString;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // The string fields are overwritten before parsing, so after a failed OK they hold the
            // new text while the arrays keep their old values.
            m_customShortDataTypesString = ShortDataTypesTextBox.Text.Trim();
            m_customLongDataTypesString = LongDataTypesTextBox.Text.Trim();
            m_customShortDCSCmdsString = ShortDCSCmdsTextBox.Text.Trim();
            m_customLongDCSCmdsString = LongDCSCmdsTextBox.Text.Trim();
            // Returning without Close keeps the dialog open, so the user can correct the text and
            // press OK again.
            if (ParseStrings() < 0)
            {
                MsgBox.OK(ERR.m_errorMsg, "Parse Error", MsgBox.OK_DLG_TYPE.ERR);
                return;
            }
            m_changed = true;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves m_changed as it was.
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
        /// Controls sit at fixed pixel positions with AutoScaleMode.None and a font sized in
        /// pixels, so the layout does not scale. AcceptButton and CancelButton make Enter run
        /// OKButton_Click and Esc run CancelButton_Click.
        /// </summary>
        private void InitializeComponent()
        {
            PromptLabel = new Label();
            ShortDataTypesLabel = new Label();
            LongDataTypesLabel = new Label();
            ShortDCSCmdsLabel = new Label();
            LongDCSCmdsLabel = new Label();
            ShortDataTypesTextBox = new TextBox();
            LongDataTypesTextBox = new TextBox();
            ShortDCSCmdsTextBox = new TextBox();
            LongDCSCmdsTextBox = new TextBox();
            OKButton = new Button();
            CnclButton = new Button();
            SuspendLayout();
            // 
            // PromptLabel
            // 
            PromptLabel.AutoSize = true;
            PromptLabel.Location = new Point(16, 12);
            PromptLabel.Name = "PromptLabel";
            PromptLabel.Text = "Enter hex byte codes separated by spaces (e.g. 1Ah 2Ch):";
            // 
            // labels
            // 
            ShortDataTypesLabel.AutoSize = true;
            ShortDataTypesLabel.Location = new Point(16, 46);
            ShortDataTypesLabel.Name = "ShortDataTypesLabel";
            ShortDataTypesLabel.Text = "Short packet data types:";
            LongDataTypesLabel.AutoSize = true;
            LongDataTypesLabel.Location = new Point(16, 80);
            LongDataTypesLabel.Name = "LongDataTypesLabel";
            LongDataTypesLabel.Text = "Long packet data types:";
            ShortDCSCmdsLabel.AutoSize = true;
            ShortDCSCmdsLabel.Location = new Point(16, 114);
            ShortDCSCmdsLabel.Name = "ShortDCSCmdsLabel";
            ShortDCSCmdsLabel.Text = "Short DCS commands:";
            LongDCSCmdsLabel.AutoSize = true;
            LongDCSCmdsLabel.Location = new Point(16, 148);
            LongDCSCmdsLabel.Name = "LongDCSCmdsLabel";
            LongDCSCmdsLabel.Text = "Long DCS commands:";
            // 
            // text boxes
            // 
            ShortDataTypesTextBox.Location = new Point(190, 43);
            ShortDataTypesTextBox.Name = "ShortDataTypesTextBox";
            ShortDataTypesTextBox.Size = new Size(260, 22);
            ShortDataTypesTextBox.TabIndex = 0;
            LongDataTypesTextBox.Location = new Point(190, 77);
            LongDataTypesTextBox.Name = "LongDataTypesTextBox";
            LongDataTypesTextBox.Size = new Size(260, 22);
            LongDataTypesTextBox.TabIndex = 1;
            ShortDCSCmdsTextBox.Location = new Point(190, 111);
            ShortDCSCmdsTextBox.Name = "ShortDCSCmdsTextBox";
            ShortDCSCmdsTextBox.Size = new Size(260, 22);
            ShortDCSCmdsTextBox.TabIndex = 2;
            LongDCSCmdsTextBox.Location = new Point(190, 145);
            LongDCSCmdsTextBox.Name = "LongDCSCmdsTextBox";
            LongDCSCmdsTextBox.Size = new Size(260, 22);
            LongDCSCmdsTextBox.TabIndex = 3;
            // 
            // OKButton
            // 
            OKButton.Location = new Point(288, 186);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(76, 30);
            OKButton.TabIndex = 4;
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            // 
            // CnclButton
            // 
            CnclButton.Location = new Point(374, 186);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new Size(76, 30);
            CnclButton.TabIndex = 5;
            CnclButton.Text = "Cancel";
            CnclButton.Click += new EventHandler(CancelButton_Click);
            // 
            // CustomDlg
            // 
            AcceptButton = OKButton;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = CnclButton;
            ClientSize = new Size(470, 230);
            Controls.Add(PromptLabel);
            Controls.Add(ShortDataTypesLabel);
            Controls.Add(LongDataTypesLabel);
            Controls.Add(ShortDCSCmdsLabel);
            Controls.Add(LongDCSCmdsLabel);
            Controls.Add(ShortDataTypesTextBox);
            Controls.Add(LongDataTypesTextBox);
            Controls.Add(ShortDCSCmdsTextBox);
            Controls.Add(LongDCSCmdsTextBox);
            Controls.Add(OKButton);
            Controls.Add(CnclButton);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CustomDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Define Custom Commands";
            Load += new EventHandler(CustomDlg_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
