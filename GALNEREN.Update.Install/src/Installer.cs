/*
 * Runs an update on the background worker thread. It first requires an install location in the
 * registry. Then, for each enabled package, it uses a zip beside the executable or downloads one
 * to the temp folder, and extracts it with the Windows Shell into the package's target folder.
 * When every stage succeeds, it records the assembly version in the registry. DownloadFile and
 * UnZip both block the worker by polling every 500 ms, so the stages run strictly in order.
 * Failures call CancelAsync, and OnDoWork checks CancellationPending between stages.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace GALNEREN.Update.Install
{
    /// <summary>
    /// Progress reaches ProgressChanged subscribers with a text message as UserState. The
    /// percentage is 0 when a download starts, -1 during extraction and 100 at the end.
    /// </summary>
    public class Installer : BackgroundWorker
    {
        /// <summary>
        /// Holds the client only while one DownloadFile call runs, and is reset to null afterwards.
        /// </summary>
        private WebClient downloader = null;
        /// <summary>
        /// Written by the completion handler and read by the polling loop on the worker thread;
        /// volatile so the loop sees the change.
        /// </summary>
        private volatile bool downloadCompleted = false;

        /// <summary>
        /// Both flags are required because this class calls ReportProgress and CancelAsync itself,
        /// and BackgroundWorker throws InvalidOperationException when either is used with its flag
        /// off.
        /// </summary>
        public Installer()
        {
            // Indicate that the component reports progress
            WorkerReportsProgress = true;

            // Indicate that the component supports cancellation
            WorkerSupportsCancellation = true;

            // Register the event handler that handles background processing.
            DoWork += new DoWorkEventHandler(OnDoWork);

        }

        /// <summary>
        /// Turns the asynchronous WebClient download into a blocking call, so OnDoWork can check
        /// CancellationPending right after it returns.
        /// </summary>
        private void DownloadFile(string url, string path)
        {
            downloader = new WebClient();

            // Register for the event that reports download progress updates.
            downloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
            downloader.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
            // Reset before starting, so a flag left by an earlier download cannot end this wait at
            // once.
            downloadCompleted = false;
            try
            {
                downloader.DownloadFileAsync(new Uri(url), path);

                while (!downloadCompleted)
                    Thread.Sleep(500);
            }
            catch (Exception)
            {
                // A failure raised while starting, such as a malformed URL, requests cancellation,
                // so the caller stops at its next check.
                CancelAsync();
            }

            downloader = null;
        }

        // Event handler that receives progress updates.
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Forwards only the percentage, so UserState is null for these updates.
            ReportProgress(e.ProgressPercentage);
        }

        // A failed download stops the installation.
        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Both an error and a cancelled download become a worker cancellation.
            if (e.Error != null || e.Cancelled)
                CancelAsync();

            // Set after any CancelAsync call, so CancellationPending is already true when the
            // polling loop wakes.
            downloadCompleted = true;
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            string testUrl = "https://setup-downloads.example/setup/Testdata.zip";
            string dataUrl = "https://setup-downloads.example/setup/ProgramData.zip";
            string programUrl = "https://setup-downloads.example/setup/ProgramFiles.zip";
            // Ends with a backslash so zip names can be appended directly.
            string workingDir = Path.GetDirectoryName(Application.ExecutablePath) + @"\";
            string tempDir = Path.GetTempPath();

            // Check if Installed before
            string programPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalriVan Systems Ltd\LSS v10", "InstallDir", null);
            // Used only as the target for test data.
            string dataPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalriVan Systems Ltd\LSS v10", "SurveyDir", null);
            string programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Not installed before, can't update if so
            if (String.IsNullOrEmpty(programPath))
                CancelAsync();

            // A missing or empty InstallDir was turned into a cancellation above, so the update
            // ends here before anything is downloaded.
            if (CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Data Folder
            bool installData = true;

            if (installData)
            {
                // A ProgramData.zip found beside the executable is extracted from there; otherwise
                // the file is downloaded to the temp folder and extracted from that path.
                bool dataDownload = !File.Exists(workingDir + "ProgramData.zip");

                if (dataDownload)
                {
                    ReportProgress(0, "Downloading Support Files...");
                    // download it
                    DownloadFile(dataUrl, tempDir + "ProgramData.zip");
                }

                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Support files are extracted into the common application data folder, overwriting
                // existing files.
                ReportProgress(-1, "Installing Support Files...");

                // Extract and Install it
                UnZip((dataDownload ? tempDir : workingDir) + "ProgramData.zip", programDataPath, true);
            }

            if (CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Test Folder
            bool installTest = false;

            if (installTest)
            {
                bool testDownload = !File.Exists(workingDir + "Testdata.zip");

                if (testDownload)
                {
                    ReportProgress(0, "Downloading Testdata...");
                    // download it
                    DownloadFile(testUrl, tempDir + "Testdata.zip");
                }

                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                ReportProgress(-1, "Installing Testdata...");
                // Extract and Install it, don't overwrite
                UnZip((testDownload ? tempDir : workingDir) + "Testdata.zip", dataPath, false);
            }

            if (CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Program Folder
            bool installProgram = true;

            if (installProgram)
            {
                // Program files are extracted into InstallDir with overwrite on, so existing files
                // are replaced.
                bool programDownload = !File.Exists(workingDir + "ProgramFiles.zip");

                if (programDownload)
                {
                    ReportProgress(0, "Downloading Program...");
                    // download it
                    DownloadFile(programUrl, tempDir + "ProgramFiles.zip");
                }

                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                ReportProgress(-1, "Installing Program...");
                // Extract and Install it
                UnZip((programDownload ? tempDir : workingDir) + "ProgramFiles.zip", programPath, true);
            }

            // Only an update that passes every check reaches the version write below.
            if (CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Done!
            ReportProgress(100, "Installation Complete");

            // Write new version to Registry
            Version installVersion = typeof(Installer).Assembly.GetName().Version;
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\DalriVan Systems Ltd\LSS v10", "Version", installVersion.ToString(3));
        }

        /// <summary>
        /// Shell32 COM objects run on a new thread set to STA, while the caller blocks by polling
        /// until that thread ends.
        /// </summary>
        private void UnZip(string zipFile, string folderPath, bool overwrite)
        {
            Thread extractThread = new Thread(new ThreadStart(delegate ()
            {
                Shell32.Shell shellObj = new Shell32.Shell();
                Shell32.Folder destination = shellObj.NameSpace(folderPath);
                // Opening the zip path as a Shell namespace lets its entries be enumerated and
                // copied like folder items.
                Shell32.Folder source = shellObj.NameSpace(zipFile);

                // Merges the source into the destination recursively. Folders missing at the
                // destination are copied whole; existing ones are descended into so each file
                // inside follows the overwrite rule.
                void ProcessExtract(Shell32.Folder fsrc, Shell32.Folder fdest, string fpath)
                {
                    foreach (Shell32.FolderItem item in fsrc.Items())
                    {
                        string itemPath = fpath + @"\" + item.Name;

                        if (item.IsFolder)
                        {
                            if (Directory.Exists(itemPath))
                            {
                                Shell32.Folder subFolder = shellObj.NameSpace(item.Path);
                                Shell32.Folder destSubFolder = shellObj.NameSpace(itemPath);

                                ProcessExtract(subFolder, destSubFolder, itemPath);
                            }
                            else
                                fdest.CopyHere(item, 0x04 | 0x10);
                        }
                        else
                        {
                            // With overwrite false, a file already at the destination is left
                            // untouched and the archive's copy is skipped.
                            if (overwrite || !File.Exists(itemPath))
                                fdest.CopyHere(item, 0x04 | 0x10);
                        }
                    }
                }

                // An archive or folder the Shell can't open stops the installation.
                if (source == null || destination == null)
                    CancelAsync();
                else
                    ProcessExtract(source, destination, folderPath);
            }));

            // Must be set before Start, because the apartment state cannot be changed once the
            // thread runs.
            extractThread.SetApartmentState(ApartmentState.STA);
            extractThread.Start();

            while (extractThread.IsAlive)
                Thread.Sleep(500);
        }
    }
}
