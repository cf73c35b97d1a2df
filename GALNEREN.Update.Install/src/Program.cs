/*
 * Runs the install form on this thread until the form closes.
 */
using System;
using System.Windows.Forms;

namespace GALNEREN.Update.Install
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new InstallForm());
        }
    }
}
