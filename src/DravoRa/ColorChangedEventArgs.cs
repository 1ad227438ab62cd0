/*
 * A subclass of EventArgs that adds no data of its own.
 */
using System;

namespace DravoRa
{
    public class ColorChangedEventArgs : EventArgs
    {
    }
}
