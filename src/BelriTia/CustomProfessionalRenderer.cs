/*
 * Subclasses the standard professional strip renderer and replaces how it paints strip
 * backgrounds, strip edges, item backgrounds, item text and the image margin. Every paint reads
 * the static Clr colours afresh, so a changed scheme shows on the next repaint without a new
 * renderer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Draws menu and status strips in the Clr colours: the strip in its own back colour with a
    /// highlight line along its top and bottom edges (0 = none), and hovered or opened items in
    /// the menu highlight colours.
    /// </summary>
    public class CustomProfessionalRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Band heights in pixels. The owner sets them before painting, and they are read on each
        /// border paint.
        /// </summary>
        public float topEdgeHiliteWidth = 0.0f;
        public float bottomEdgeHiliteWidth = 0.0f;

        public CustomProfessionalRenderer()
        {
            // Keeps the corners square, so the plain fill below covers the strip's full rectangle.
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(e.ToolStrip.BackColor))
            {
                // Fills only the area being repainted, not the whole strip.
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            Rectangle r = new Rectangle(Point.Empty, e.ToolStrip.Size);
            using (SolidBrush brush = new SolidBrush(Clr.MenuItemHiliteBgClr))
            {
                if (topEdgeHiliteWidth > 0)
                    e.Graphics.FillRectangle(brush, 0, 0, r.Width, topEdgeHiliteWidth);
                // The bottom band starts at Height minus its width: a 24-pixel strip with width 2
                // is filled over rows 22 to 23.
                if (bottomEdgeHiliteWidth > 0)
                    e.Graphics.FillRectangle(brush, 0, r.Height - bottomEdgeHiliteWidth, r.Width, bottomEdgeHiliteWidth);
            }
            // drop-down menus also get a thin frame so they stand off the window below
            if (e.ToolStrip is ToolStripDropDown)
            {
                // The frame is the drop-down item colour darkened to 60%, so (245,246,248) becomes
                // (147,148,149).
                using (Pen pen = new Pen(Clr.ScaleClr(Clr.MenuItemBgClr, 0.6)))
                {
                    // One pixel is taken off each side because a 1-pixel pen covers width+1
                    // pixels.
                    e.Graphics.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
                }
            }
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            Rectangle r = new Rectangle(Point.Empty, e.Item.Size);
            Color back = e.Item.BackColor;
            // Disabled items never take the highlight. Unhighlighted drop-down items share one
            // colour, while top-level items keep their own BackColor.
            if (e.Item.Enabled && (e.Item.Selected || e.Item.Pressed))
                back = Clr.MenuItemHiliteBgClr;
            else if (e.Item.IsOnDropDown)
                back = Clr.MenuItemBgClr;
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, r);
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Only menu items switch to the highlight text colour, and the base class then draws
            // the text in that colour.
            if (e.Item.Enabled && (e.Item.Selected || e.Item.Pressed) && e.Item is ToolStripMenuItem)
                e.TextColor = Clr.MenuItemHiliteFgClr;
            base.OnRenderItemText(e);
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            // Paints the image column in the drop-down item colour so it blends with the items.
            using (SolidBrush brush = new SolidBrush(Clr.MenuItemBgClr))
            {
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }
    }
}
