using System;
using System.Windows.Forms;

namespace IBuilder
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
            // FormMain_FormClosing has set the selected node; the list and the packages are
            // written once the window is gone.
            if (GlobalConfig.Config != null)
                GlobalConfig.SaveConfig(true);
        }
    }
}
