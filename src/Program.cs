using System;
using System.Windows.Forms;

namespace MegamicrosACQ32
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée : ouvre la fenêtre principale.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Principale());
        }
    }
}
