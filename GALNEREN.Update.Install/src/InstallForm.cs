using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALNEREN.Update.Install
{
    /// <summary>
    /// Starts the Installer when it loads and shows its status text and progress. It stays open
    /// until the user closes it.
    /// </summary>
    public class InstallForm : Form
    {
        private Label statusLabel = new Label { Dock = DockStyle.Top };
        private ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top };
        private Installer installer = new Installer();

        public InstallForm()
        {
            Text = "GALNEREN Update";
            ClientSize = new Size(400, 60);
            Controls.Add(progressBar);
            Controls.Add(statusLabel);

            installer.ProgressChanged += OnProgressChanged;
            installer.RunWorkerCompleted += OnRunWorkerCompleted;
            Load += (sender, e) => installer.RunWorkerAsync();
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
                statusLabel.Text = (string)e.UserState;

            // -1 is reported while a zip is unpacked, for which no percentage is known
            if (e.ProgressPercentage == -1)
                progressBar.Style = ProgressBarStyle.Marquee;
            else
            {
                progressBar.Style = ProgressBarStyle.Continuous;
                progressBar.Value = e.ProgressPercentage;
            }
        }

        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
                statusLabel.Text = "The update did not complete.";
        }
    }
}
