using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Applies the Clr scheme to a window and everything in it.
    /// </summary>
    public static class ColorMgr
    {
        /// <summary>
        /// Forms and containers take the form colours, buttons the button colours, menu and
        /// status strips the menu colours, tab pages the tab background. Grids keep the colours
        /// their owners give them, and edit boxes and lists keep the window colours.
        /// </summary>
        public static void UpdateColors(Control ctl)
        {
            if (ctl == null)
                return;

            if (ctl is Form)
            {
                ctl.BackColor = Clr.FormBgClr;
                ctl.ForeColor = Clr.FormFgClr;
            }
            else if (ctl is ButtonBase && !(ctl is CheckBox) && !(ctl is RadioButton))
            {
                ButtonBase b = (ButtonBase)ctl;
                b.BackColor = Clr.ButtonBgClr;
                b.ForeColor = Clr.ButtonFgClr;
                b.UseVisualStyleBackColor = false;
            }
            else if (ctl is ToolStrip)
            {
                UpdateToolStrip((ToolStrip)ctl);
            }
            else if (ctl is TabPage)
            {
                ctl.BackColor = Clr.TabBgClr;
                ctl.ForeColor = Clr.FormFgClr;
                ((TabPage)ctl).UseVisualStyleBackColor = false;
            }
            else if (ctl is TabControl)
            {
                ctl.Invalidate();
            }
            else if (ctl is DataGridView || ctl is TextBoxBase || ctl is ListControl || ctl is ListView ||
                     ctl is TreeView || ctl is UpDownBase || ctl is PictureBox)
            {
                // these keep their own colours
            }
            else
            {
                // labels, check boxes, group boxes and panels show the colour of what holds them
                ctl.BackColor = ctl.Parent != null ? ctl.Parent.BackColor : Clr.FormBgClr;
                ctl.ForeColor = Clr.FormFgClr;
            }

            foreach (Control child in ctl.Controls)
                UpdateColors(child);
        }

        private static void UpdateToolStrip(ToolStrip strip)
        {
            strip.BackColor = Clr.MenuBgClr;
            strip.ForeColor = Clr.MenuItemFgClr;
            foreach (ToolStripItem item in strip.Items)
                UpdateToolStripItem(item);
        }

        private static void UpdateToolStripItem(ToolStripItem item)
        {
            item.ForeColor = Clr.MenuItemFgClr;
            ToolStripDropDownItem dd = item as ToolStripDropDownItem;
            if (dd != null)
            {
                if (dd.DropDown != null)
                    dd.DropDown.BackColor = Clr.MenuItemBgClr;
                foreach (ToolStripItem sub in dd.DropDownItems)
                {
                    sub.BackColor = Clr.MenuItemBgClr;
                    UpdateToolStripItem(sub);
                }
            }
        }
    }
}
