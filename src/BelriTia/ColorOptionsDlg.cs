/*
 * Lets the user pick new window, button, menu and tab colours for the shared scheme, reaching each
 * Clr field by name through reflection. It remembers every value when it opens and writes each
 * pick straight into Clr. After each pick it repaints itself and calls the owner's callback so the
 * other windows follow. On Cancel it writes the remembered values back. The colour list is
 * owner-drawn, with a swatch of the current value beside each label.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Edits the Clr colours that the app settings keep. Each change is written to Clr at once
    /// and the owner's callback repaints every window with it (argument true: still editing);
    /// Cancel puts the colours back as they were when the dialog opened.
    /// </summary>
    public class ColorOptionsDlg : Form
    {
        /// <summary>
        /// Must name public static Color fields of Clr exactly, in the same order as m_labels.
        /// Index i of this array matches index i of m_labels and row i of ColorList. A misspelt
        /// name makes ClrField return null, and GetClr or SetClr then fail.
        /// </summary>
        private static readonly string[] m_fieldNames = new string[]
        {
            "FormBgClr", "FormFgClr", "ButtonBgClr", "ButtonFgClr",
            "MenuBgClr", "MenuItemBgClr", "MenuItemFgClr", "MenuItemHiliteBgClr", "MenuItemHiliteFgClr",
            "TabTextClr", "TabBgClr", "TabHiliteBgClr", "TabHiliteTextClr",
        };
        private static readonly string[] m_labels = new string[]
        {
            "Window background", "Window text", "Button background", "Button text",
            "Menu bar", "Menu item background", "Menu item text", "Menu highlight background", "Menu highlight text",
            "Tab text", "Tab background", "Selected tab background", "Selected tab text",
        };

        private Util.CallbackB m_updateColors;
        /// <summary>
        /// Values as they were when the dialog opened, one per field, used by Cancel to restore
        /// them.
        /// </summary>
        private Color[] m_saved = new Color[m_fieldNames.Length];
        /// <summary>
        /// Set by any change, so Cancel can skip restoring and repainting when nothing was picked.
        /// </summary>
        private bool m_changed = false;

        private System.ComponentModel.IContainer components = null;
        private Label PromptLabel;
        private ListBox ColorList;
        private Button ChangeButton;
        private Button OKButton;
        private Button CnclButton;

        public ColorOptionsDlg(Form parent, Util.CallbackB updateColors)
        {
            m_updateColors = updateColors;
            InitializeComponent();

            for (int i = 0; i < m_fieldNames.Length; i++)
            {
                m_saved[i] = GetClr(i);
                ColorList.Items.Add(m_labels[i]);
            }
            ColorList.SelectedIndex = 0;

            if (parent != null)
            {
                StartPosition = FormStartPosition.Manual;
                // Centres the dialog over its parent but never left of or above the parent's
                // corner. An 800-wide parent and a 420-wide dialog give an offset of 190; a dialog
                // wider than its parent gets an offset of 0.
                Location = new Point(parent.Left + Math.Max((parent.Width - Width) / 2, 0),
                                     parent.Top + Math.Max((parent.Height - Height) / 2, 0));
            }
            else
                StartPosition = FormStartPosition.CenterScreen;

            ColorMgr.UpdateColors(this);
        }

        private static FieldInfo ClrField(int inx)
        {
            return typeof(Clr).GetField(m_fieldNames[inx], BindingFlags.Public | BindingFlags.Static);
        }

        private static Color GetClr(int inx)
        {
            return (Color)ClrField(inx).GetValue(null);
        }

        /// <summary>
        /// Writes one colour to Clr and lets the owner repaint with it.
        /// </summary>
        private void SetClr(int inx, Color c)
        {
            ClrField(inx).SetValue(null, c);
            m_changed = true;
            if (m_updateColors != null)
                m_updateColors(true);
            // The dialog itself is recoloured too. The list is invalidated because the owner-drawn
            // swatches are not redrawn on their own when a colour changes.
            ColorMgr.UpdateColors(this);
            ColorList.Invalidate();
        }

        private void ChangeButton_Click(object sender, EventArgs e)
        {
            int inx = ColorList.SelectedIndex;
            if (inx < 0)
                return;
            using (ColorDialog dlg = new ColorDialog())
            {
                // The picker opens on the colour currently held in Clr, and nothing changes if the
                // picker is cancelled.
                dlg.Color = GetClr(inx);
                dlg.FullOpen = true;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    SetClr(inx, dlg.Color);
            }
        }

        private void ColorList_DoubleClick(object sender, EventArgs e)
        {
            ChangeButton_Click(sender, e);
        }

        private void ColorList_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
                return;
            e.DrawBackground();
            // The swatch is 28 pixels wide and inset 2 pixels at top and bottom, so with the
            // 22-pixel item height it is 18 pixels tall. The label starts 6 pixels to its right.
            Rectangle swatch = new Rectangle(e.Bounds.Left + 3, e.Bounds.Top + 2, 28, e.Bounds.Height - 4);
            using (SolidBrush brush = new SolidBrush(GetClr(e.Index)))
            {
                e.Graphics.FillRectangle(brush, swatch);
            }
            e.Graphics.DrawRectangle(Pens.Black, swatch);
            TextRenderer.DrawText(e.Graphics, m_labels[e.Index], e.Font,
                new Point(swatch.Right + 6, e.Bounds.Top + 2), e.ForeColor);
            e.DrawFocusRectangle();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            if (m_changed)
            {
                for (int i = 0; i < m_fieldNames.Length; i++)
                    ClrField(i).SetValue(null, m_saved[i]);
                m_changed = false;
                if (m_updateColors != null)
                    m_updateColors(true);
            }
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
            PromptLabel = new Label();
            ColorList = new ListBox();
            ChangeButton = new Button();
            OKButton = new Button();
            CnclButton = new Button();
            SuspendLayout();
            // 
            // PromptLabel
            // 
            PromptLabel.AutoSize = true;
            PromptLabel.Location = new Point(12, 10);
            PromptLabel.Name = "PromptLabel";
            PromptLabel.Text = "Select a colour and press Change (or double-click it):";
            // 
            // ColorList
            // 
            ColorList.DrawMode = DrawMode.OwnerDrawFixed;
            ColorList.IntegralHeight = false;
            ColorList.ItemHeight = 22;
            ColorList.Location = new Point(12, 34);
            ColorList.Name = "ColorList";
            ColorList.Size = new Size(280, 300);
            ColorList.TabIndex = 0;
            ColorList.DrawItem += new DrawItemEventHandler(ColorList_DrawItem);
            ColorList.DoubleClick += new EventHandler(ColorList_DoubleClick);
            // 
            // ChangeButton
            // 
            ChangeButton.Location = new Point(306, 34);
            ChangeButton.Name = "ChangeButton";
            ChangeButton.Size = new Size(86, 30);
            ChangeButton.TabIndex = 1;
            ChangeButton.Text = "Change...";
            ChangeButton.Click += new EventHandler(ChangeButton_Click);
            // 
            // OKButton
            // 
            OKButton.Location = new Point(306, 262);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(86, 30);
            OKButton.TabIndex = 2;
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            // 
            // CnclButton
            // 
            CnclButton.Location = new Point(306, 302);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new Size(86, 30);
            CnclButton.TabIndex = 3;
            CnclButton.Text = "Cancel";
            CnclButton.Click += new EventHandler(CancelButton_Click);
            // 
            // ColorOptionsDlg
            // 
            AcceptButton = OKButton;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = CnclButton;
            ClientSize = new Size(406, 348);
            Controls.Add(PromptLabel);
            Controls.Add(ColorList);
            Controls.Add(ChangeButton);
            Controls.Add(OKButton);
            Controls.Add(CnclButton);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ColorOptionsDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Set Colors";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
