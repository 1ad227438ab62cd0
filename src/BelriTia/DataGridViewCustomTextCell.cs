/*
 * Draws a text cell as usual and then asks a delegate set by the owning grid whether its row and
 * column need a highlight; if so, it paints a two-pixel band in Clr.GridHiliteClr along the cell's
 * top. Clone copies the delegate so cloned cells keep asking the same owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// A text cell that asks its owner whether it borders left-out rows; if so a highlight line is
    /// drawn across its top edge.
    /// </summary>
    public class DataGridViewCustomTextCell : DataGridViewTextBoxCell
    {
        public delegate bool NeedHighlightHandler(int rowIndex, int colIndex);
        /// <summary>
        /// Callback the owner sets; while it is null no highlight is drawn.
        /// </summary>
        public NeedHighlightHandler NeedHighlight;

        public override object Clone()
        {
            DataGridViewCustomTextCell cell = (DataGridViewCustomTextCell)base.Clone();
            // Copies the delegate so that copies made from this cell keep the same callback.
            cell.NeedHighlight = NeedHighlight;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts);
            // A negative rowIndex is never handed to the delegate, so it only sees real row
            // numbers.
            if (NeedHighlight != null && rowIndex >= 0 && NeedHighlight(rowIndex, ColumnIndex))
            {
                using (SolidBrush brush = new SolidBrush(Clr.GridHiliteClr))
                {
                    // Example: with a width of 80 the band covers 79 pixels starting at the left
                    // edge, over the top two pixel rows.
                    graphics.FillRectangle(brush, cellBounds.Left, cellBounds.Top, cellBounds.Width - 1, 2);
                }
            }
        }
    }
}
