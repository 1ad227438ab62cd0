using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DPhyDecoderHS
{
    /// <summary>
    /// Bit tests, clamping and copies on plain values, and drawing helpers on controls.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// True when any bit of mask is set in v.
        /// </summary>
        public static bool IsFlagSet(this int v, long mask)
        {
            return (v & mask) != 0;
        }

        public static bool IsFlagSet(this long v, long mask)
        {
            return (v & mask) != 0;
        }

        /// <summary>
        /// True when bit pos (0 = least significant) of v is set.
        /// </summary>
        public static bool IsBitSet(this int v, int pos)
        {
            return ((v >> pos) & 1) != 0;
        }

        /// <summary>
        /// v limited to min..max; when max is below min, max wins.
        /// </summary>
        public static int Clip(this int v, int min, int max)
        {
            if (v < min)
                v = min;
            if (v > max)
                v = max;
            return v;
        }

        /// <summary>
        /// A copy of the array (null stays null).
        /// </summary>
        public static int[] Dup(this int[] a)
        {
            return a == null ? null : (int[])a.Clone();
        }

        public static T Min<T>(T a, T b) where T : IComparable<T>
        {
            return a.CompareTo(b) <= 0 ? a : b;
        }

        /// <summary>
        /// The 4 bytes of a float, least significant first.
        /// </summary>
        public static byte[] GetBytes(float v)
        {
            return LittleEndian(BitConverter.GetBytes(v));
        }

        /// <summary>
        /// The 8 bytes of a ulong, least significant first.
        /// </summary>
        public static byte[] GetBytes(ulong v)
        {
            return LittleEndian(BitConverter.GetBytes(v));
        }

        static byte[] LittleEndian(byte[] b)
        {
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(b);
            return b;
        }

        /// <summary>
        /// Turns the protected DoubleBuffered property of a control on or off.
        /// </summary>
        public static void DoubleBuffered(this Control c, bool enable)
        {
            PropertyInfo pi = typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(c, enable, null);
        }

        const int WM_SETREDRAW = 0x000B;

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        static bool OnWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// Stops the control repainting until ResumeDrawing (on Windows through WM_SETREDRAW,
        /// elsewhere by suspending its layout).
        /// </summary>
        public static void SuspendDrawing(this Control c)
        {
            if (OnWindows)
                SendMessage(c.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            else
                c.SuspendLayout();
        }

        /// <summary>
        /// Lets the control repaint again and repaints it.
        /// </summary>
        public static void ResumeDrawing(this Control c)
        {
            if (OnWindows)
                SendMessage(c.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
            else
                c.ResumeLayout(true);
            c.Invalidate(true);
            c.Update();
        }
    }
}
