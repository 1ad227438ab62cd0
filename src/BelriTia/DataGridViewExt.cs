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
    }
}
