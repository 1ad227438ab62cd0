using System;
using System.Windows.Forms;

namespace DPhyDecoderHS
    {
    static class Program
        {
        /// <summary>
        /// Entry point: the main window, which hosts the control form.
        /// </summary>
        [STAThread]
        static void Main()
            {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
            }
        }
    }
