using System;
using System.Drawing;

namespace BelriTia
{
    /// <summary>
    /// The colour scheme shared by every window. The fields are plain static fields, not
    /// properties, because the app settings pass them by ref to SerialCfg.Xfer.
    /// </summary>
    public static class Clr
    {
        // forms, buttons, menus and tabs (kept in the app settings, edited by ColorOptionsDlg)
        public static Color FormBgClr = Color.FromArgb(240, 240, 240);
        public static Color FormFgClr = Color.Black;
        public static Color ButtonBgClr = Color.FromArgb(225, 225, 225);
        public static Color ButtonFgClr = Color.Black;
        public static Color MenuBgClr = Color.FromArgb(230, 234, 240);
        public static Color MenuItemBgClr = Color.FromArgb(245, 246, 248);
        public static Color MenuItemFgClr = Color.Black;
        public static Color MenuItemHiliteBgClr = Color.FromArgb(180, 205, 235);
        public static Color MenuItemHiliteFgClr = Color.Black;
        public static Color TabTextClr = Color.Black;
        public static Color TabBgClr = Color.FromArgb(228, 232, 238);
        public static Color TabHiliteBgClr = Color.FromArgb(250, 250, 250);
        public static Color TabHiliteTextClr = Color.FromArgb(0, 60, 140);

        // grids
        public static Color GridHdrBgClr = Color.FromArgb(210, 216, 226);
        public static Color GridHdrFgClr = Color.Black;
        public static Color GridBg1Clr = Color.White;
        public static Color GridFgClr = Color.Black;
        public static Color GridHiliteClr = Color.FromArgb(170, 200, 240);
        public static Color GridSelectClr = Color.FromArgb(250, 200, 110);
        public static Color GridTriggerBgClr = Color.FromArgb(190, 40, 40);
        public static Color GridTriggerFgClr = Color.White;
        public static Color GridCursor1BgClr = Color.FromArgb(30, 90, 200);
        public static Color GridCursor1FgClr = Color.White;
        public static Color GridCursor2BgClr = Color.FromArgb(20, 130, 60);
        public static Color GridCursor2FgClr = Color.White;

        // cursor panel beside the disassembly grid
        public static Color CursorPanelBgClr = Color.FromArgb(200, 200, 200);
        public static Color CursorPanelFgClr = Color.FromArgb(150, 150, 150);

        // status indicators
        public static Color DullRed = Color.FromArgb(205, 90, 90);
        public static Color LightGreenBlue = Color.FromArgb(170, 230, 215);

        /// <summary>
        /// Luminance of a colour from 0 (black) to 1 (white), with the Rec. 601 weights.
        /// </summary>
        public static double Y(Color c)
        {
            return (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255.0;
        }

        /// <summary>
        /// Multiplies each component by scale, clipped to 0..255; alpha is kept.
        /// </summary>
        public static Color ScaleClr(Color c, double scale)
        {
            return Color.FromArgb(c.A, ScaleComponent(c.R, scale), ScaleComponent(c.G, scale), ScaleComponent(c.B, scale));
        }

        private static int ScaleComponent(int v, double scale)
        {
            int s = (int)Math.Round(v * scale);
            if (s < 0)
                return 0;
            if (s > 255)
                return 255;
            return s;
        }
    }
}
