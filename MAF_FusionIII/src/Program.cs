using System;
using System.Windows.Forms;

namespace MAF_FusionIII
{
    static class Program
    {
        /// <summary>
        /// The program's start: one main window that hosts the parts.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
