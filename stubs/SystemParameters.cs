// Stand-in for System.Windows.SystemParameters of WPF (PresentationFramework), which Mono does not
// have. Only the two properties the program reads, taken from the primary screen.
namespace System.Windows
{
    public static class SystemParameters
    {
        public static double PrimaryScreenWidth
        {
            get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width; }
        }

        public static double PrimaryScreenHeight
        {
            get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height; }
        }
    }
}
