using System;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// The grid the program's own grids derive from; it paints through a back buffer so that
    /// rebuilding rows does not flicker.
    /// </summary>
    public class DataGridViewExt : DataGridView
    {
        public DataGridViewExt()
        {
            DoubleBuffered = true;
        }

        /// <summary>
        /// Mono hands the wheel a plain MouseEventArgs and scrolls the rows even where no vertical
        /// scroll bar may show; there such a grid keeps its rows and leaves the wheel to its parent,
        /// as on .NET.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if ((ScrollBars & ScrollBars.Vertical) != 0 || e is HandledMouseEventArgs)
                base.OnMouseWheel(e);
        }
    }
}
