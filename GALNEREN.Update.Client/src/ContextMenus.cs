/*
 * Builds a WPF context menu holding a single Exit item.
 */
using System;
using System.Windows.Controls;

namespace GALNEREN.Update.Client
{
    class ContextMenus
    {
        public ContextMenu Create()
        {
            var contextMenu = new ContextMenu();

            var ExitMI = new MenuItem();
            ExitMI.Header = "Exit";
            ExitMI.Click += Exit_Click;
            contextMenu.Items.Add(ExitMI);
            return contextMenu;
        }

        void Exit_Click(System.Object sender, System.EventArgs e)
        {
            // Uses the WinForms Application rather than the WPF one, so it closes all WinForms
            // forms and stops their message loops.
            System.Windows.Forms.Application.Exit();
        }
    }
}
