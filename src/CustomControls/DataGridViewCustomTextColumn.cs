/*
 * Declares a delegate that reports a cursor index, a new position and whether a double-click
 * caused the change.
 */
using System.Windows.Forms;
using BelriTia;


namespace CustomControls
{
    public delegate void PosChangedEventHandler(int cursorInx, int newPos, bool viaDoubleClick);
}
