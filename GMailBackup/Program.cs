using System;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>The program's start: the unlicensed demo.</summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FrmMain objMain = new FrmMain("DEMO", "100");
            // The constructor can leave the form already disposed. Application.Run on a disposed
            // form would throw, so in that case the program just ends.
            if (!objMain.IsDisposed)
                Application.Run(objMain);
        }
    }
}
