/*
 * Builds each box at run time as a plain Form. The public overloads turn their type or
 * default-button arguments into an icon and a button list, and all of them end in Show, which
 * returns the index of the pressed button. Show reads the static colour fields each time it runs,
 * so a change to them applies to the next box. With m_autoResponseEnable set, Show returns the
 * default index at once, so YesNo and OKCancel report true whenever the default is the first
 * button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Modal message boxes in the program's colours. While m_autoResponseEnable is set (during an
    /// RPC command) nothing is shown and each box answers with its default button.
    /// </summary>
    public static class MsgBox
    {
        /// <summary>
        /// The int passed instead of a type means the same: 1 warning, 2 error.
        /// </summary>
        public enum OK_DLG_TYPE
        {
            INFO = 0,
            WARN = 1,
            ERR = 2,
        }

        /// <summary>
        /// Numbered like OK_DLG_TYPE, so IconFor handles both types the same way, with QUESTION in
        /// place of INFO.
        /// </summary>
        public enum YESNO_DLG_TYPE
        {
            QUESTION = 0,
            WARN = 1,
            ERR = 2,
        }

        /// <summary>
        /// Default button of a Yes/No box.
        /// </summary>
        public enum btn
        {
            btnYES = 0,
            btnNO = 1,
        }

        /// <summary>
        /// Default button by position: Btn1 is Yes (or OK), Btn2 is No (or Cancel).
        /// </summary>
        public enum DefBtn
        {
            Btn1 = 0,
            Btn2 = 1,
        }

        public static Color m_backColor = SystemColors.Control;
        public static Color m_foreColor = SystemColors.ControlText;
        public static Color m_buttonBackColor = SystemColors.Control;
        public static Color m_buttonForeColor = SystemColors.ControlText;
        public static bool m_autoResponseEnable = false;

        private const string TITLE = "DPhyDecoderHSCtl";

        public static void OK(string msg)
        {
            OK(msg, TITLE, OK_DLG_TYPE.INFO);
        }

        public static void OK(string msg, string title, int type)
        {
            // The cast accepts any int; any value other than 1 or 2 gets the information icon from
            // IconFor.
            OK(msg, title, (OK_DLG_TYPE)type);
        }

        public static void OK(string msg, string title, OK_DLG_TYPE type)
        {
            Show(msg, title, IconFor((int)type, false), new string[] { "OK" }, 0);
        }

        public static bool YesNo(string msg)
        {
            return YesNo(msg, TITLE, YESNO_DLG_TYPE.QUESTION);
        }

        public static bool YesNo(string msg, string title)
        {
            return YesNo(msg, title, YESNO_DLG_TYPE.QUESTION);
        }

        public static bool YesNo(string msg, string title, int type)
        {
            return YesNo(msg, title, (YESNO_DLG_TYPE)type);
        }

        public static bool YesNo(string msg, string title, YESNO_DLG_TYPE type)
        {
            // Returns true only for Yes, which is index 0; under auto response the default 0 also
            // gives true.
            return Show(msg, title, IconFor((int)type, true), new string[] { "Yes", "No" }, 0) == 0;
        }

        public static bool YesNo(string msg, string title, btn defaultButton)
        {
            // Yes and No are indices 0 and 1, so only btnNO makes No the default. This overload
            // and the next always use the question icon.
            int def = defaultButton == btn.btnNO ? 1 : 0;
            return Show(msg, title, SystemIcons.Question, new string[] { "Yes", "No" }, def) == 0;
        }

        public static bool YesNo(string msg, string title, DefBtn defaultButton)
        {
            int def = defaultButton == DefBtn.Btn2 ? 1 : 0;
            return Show(msg, title, SystemIcons.Question, new string[] { "Yes", "No" }, def) == 0;
        }

        public static bool OKCancel(string msg)
        {
            // OK is the default button, so under auto response this returns true.
            return Show(msg, TITLE, SystemIcons.Question, new string[] { "OK", "Cancel" }, 0) == 0;
        }

        private static Icon IconFor(int type, bool question)
        {
            if (type == 1)
                return SystemIcons.Warning;
            if (type == 2)
                return SystemIcons.Error;
            return question ? SystemIcons.Question : SystemIcons.Information;
        }

        /// <summary>
        /// Shows the box and returns the index of the button pressed. Closing the window counts
        /// as the last button (No, Cancel, or the only OK).
        /// </summary>
        private static int Show(string msg, string title, Icon icon, string[] buttons, int defaultInx)
        {
            if (m_autoResponseEnable)
                return defaultInx;

            if (msg == null)
                msg = "";
            // Starting at the last index means that closing the window, or pressing Escape through
            // CancelButton, counts as the last button.
            int result = buttons.Length - 1;
            using (Form dlg = new Form())
            {
                dlg.Text = title;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.MinimizeBox = false;
                dlg.MaximizeBox = false;
                dlg.ShowIcon = false;
                dlg.ShowInTaskbar = false;
                dlg.StartPosition = FormStartPosition.CenterParent;
                // With scaling off and a pixel-sized font, all of the layout below is in fixed
                // pixels.
                dlg.AutoScaleMode = AutoScaleMode.None;
                dlg.BackColor = m_backColor;
                dlg.ForeColor = m_foreColor;
                dlg.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);

                PictureBox pic = new PictureBox();
                pic.Location = new Point(16, 16);
                pic.Size = new Size(32, 32);
                pic.Image = icon.ToBitmap();
                dlg.Controls.Add(pic);

                // Word-wraps the message at 520 pixels wide. The label is made at least 32 pixels
                // high so that it is never shorter than the icon.
                Size textSize = TextRenderer.MeasureText(msg, dlg.Font, new Size(520, 0), TextFormatFlags.WordBreak);
                Label label = new Label();
                label.AutoSize = false;
                label.Location = new Point(60, 16);
                label.Size = new Size(textSize.Width + 8, Math.Max(textSize.Height + 4, 32));
                label.Text = msg;
                dlg.Controls.Add(label);

                int btnWidth = 80, btnHeight = 30, gap = 8;
                int btnTop = label.Bottom + 16;
                // Takes the larger of the label's right edge plus margin and the button row. For
                // two buttons the row gives 2*(80+8)+24 = 200.
                int clientWidth = Math.Max(label.Right + 16, buttons.Length * (btnWidth + gap) + 24);
                // Right-aligns the buttons with a 16-pixel margin: for clientWidth 200 and two
                // buttons, x = 200-16-160-8 = 16.
                int x = clientWidth - 16 - buttons.Length * btnWidth - (buttons.Length - 1) * gap;
                for (int i = 0; i < buttons.Length; i++)
                {
                    Button b = new Button();
                    b.Text = buttons[i];
                    b.Size = new Size(btnWidth, btnHeight);
                    b.Location = new Point(x, btnTop);
                    b.BackColor = m_buttonBackColor;
                    b.ForeColor = m_buttonForeColor;
                    b.UseVisualStyleBackColor = false;
                    b.TabIndex = i;
                    // A per-iteration copy, so each handler captures its own index and not the
                    // loop variable's final value.
                    int inx = i;
                    b.Click += delegate (object sender, EventArgs e)
                    {
                        result = inx;
                        dlg.Close();
                    };
                    dlg.Controls.Add(b);
                    if (i == defaultInx)
                    {
                        // Enter presses the default button, and ActiveControl gives it the initial
                        // focus.
                        dlg.AcceptButton = b;
                        dlg.ActiveControl = b;
                    }
                    // Escape presses the last button, which matches the initial value of result.
                    if (i == buttons.Length - 1)
                        dlg.CancelButton = b;
                    x += btnWidth + gap;
                }
                dlg.ClientSize = new Size(clientWidth, btnTop + btnHeight + 12);
                // Blocks until a button or the close box closes the form; the using block then
                // disposes the form and its controls.
                dlg.ShowDialog();
            }
            return result;
        }
    }
}
