/*
 * Declares the color-change event delegate and enums that pick a color set, a color sort order and
 * which color channel maps to the Z axis.
 */
using System.Windows.Forms;


namespace DravoRa
{
    public delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);

    public enum ColorSet
    {
        System = 0,
        Web = 1,
        Custom = 2,
    }

    public enum ColorSortOrder
    {
        Name = 0,
        Brightness = 1,
        Hue = 2,
        Saturation = 3,
        Distance = 4,
        Unsorted = 5,
    }

    public enum ZAxis
    {
        red = 0,
        blue = 1,
        green = 2,
    }
}
