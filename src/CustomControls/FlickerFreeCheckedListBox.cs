using System;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    // Flickerfree checked list box
    // This flickerfree checked list box draws the selected item to the screen 
    // in a smoother fashion than the default implementation.
    //
    // The implementaion draws to an off screen bitmap, then that off
    // screen image is then copied to the actual client screen. In addition,
    // when drawing to the offscreen bitmap, it only draws the clipping rectangle
    // and only draws the remaining part of image once and avoids overlapping 
    // drawings, thus producing a much smoother and 
    // nonflickerish drawing on the client screen.
    //
    class FlickerFreeCheckedListBox : System.Windows.Forms.CheckedListBox
    {
        public FlickerFreeCheckedListBox()
            : base()
        {
            // UserPaint routes all painting through OnPaint below, and OptimizedDoubleBuffer lets
            // the framework composite it off screen before it reaches the window.
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            // Owner draw fixed is needed so OnDrawItem is used and every item shares one height
            // for GetItemRectangle.
            this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {

            // OnDrawItem is also raised with an index while the list may be empty, so indexing
            // Items is only done when it has entries.
            if (this.Items.Count > 0)
            {
                e.DrawBackground();
                e.Graphics.DrawString(this.Items[e.Index].ToString(),
                e.Font, new SolidBrush(this.ForeColor), new PointF(e.Bounds.X, e.Bounds.Y));
            }

            base.OnDrawItem(e);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The region starts as the whole clip rectangle and each painted item is cut from it
            // as it is drawn.
            System.Drawing.Region remainingRegion = new System.Drawing.Region(e.ClipRectangle);

            e.Graphics.FillRegion(new SolidBrush(this.BackColor), remainingRegion);

            if (this.Items.Count > 0)
                for (int index = 0; index < this.Items.Count; ++index)
                {
                    System.Drawing.Rectangle recItem = this.GetItemRectangle(index);

                    // Only items that touch the clip rectangle are redrawn, which keeps small
                    // invalidations cheap.
                    if (e.ClipRectangle.IntersectsWith(recItem))
                    {
                        // Each selection mode keeps its selection in a different place:
                        // SelectedIndex for One, SelectedIndices for the multi modes.
                        if (this.SelectionMode == System.Windows.Forms.SelectionMode.One
                            && this.SelectedIndex == index
                            || this.SelectionMode == System.Windows.Forms.SelectionMode.MultiSimple
                            && this.SelectedIndices.Contains(index)
                            || this.SelectionMode == System.Windows.Forms.SelectionMode.MultiExtended
                            && this.SelectedIndices.Contains(index)
                            )
                        {
                            this.OnDrawItem(new System.Windows.Forms.DrawItemEventArgs(e.Graphics
                            , this.Font, recItem, index, System.Windows.Forms.DrawItemState.Selected
                            , this.ForeColor, this.BackColor));
                        }
                        else
                        {
                            this.OnDrawItem(new System.Windows.Forms.DrawItemEventArgs(e.Graphics
                            , this.Font, recItem, index, System.Windows.Forms.DrawItemState.Default
                            , this.ForeColor, this.BackColor));
                        }
                        // Complement here replaces the region with the part of recItem lying
                        // outside it.
                        remainingRegion.Complement(recItem);
                    }
                }

            base.OnPaint(e);
        }
    }
}
