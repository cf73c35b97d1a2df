/*
 * Runs the Installer with a real registry key and zips written beside the test host, then checks
 * the files it unpacks, the progress it reports and the Version it writes. Dispose removes the
 * key, the zips and each test's own directories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GALNEREN.Update.Install;
using Microsoft.Win32;
using Xunit;

// The installer's tests share the registry key and the zips beside the test host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALNEREN.Update.Tests
{
    public class InstallerTests : IDisposable
    {
        private const string LssKey = @"Software\DalriVan Systems Ltd\LSS v10";
        private const string LssPath = @"HKEY_LOCAL_MACHINE\" + LssKey;
        /// <summary>
        /// MakeZip writes the zips into this folder, where the tests expect the Installer to find
        /// them.
        /// </summary>
        private readonly string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
        private readonly string installDir = Path.Combine(Path.GetTempPath(), "GALNEREN-" + Guid.NewGuid());
        /// <summary>
        /// Only a folder name: it is the top folder inside ProgramData.zip, and the tests look for
        /// it unpacked under the common application data folder.
        /// </summary>
        private readonly string dataFolder = "GALNEREN-" + Guid.NewGuid();
        private readonly string dataDir;

        public InstallerTests()
        {
            dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), dataFolder);
            Directory.CreateDirectory(installDir);
        }

        public void Dispose()
        {
            // Passing false lets the delete go ahead when a test never made the key.
            Registry.LocalMachine.DeleteSubKeyTree(LssKey, false);
            File.Delete(Path.Combine(exeDir, "ProgramData.zip"));
            File.Delete(Path.Combine(exeDir, "ProgramFiles.zip"));
            File.Delete(Path.Combine(Path.GetTempPath(), "ProgramData.zip"));
            Directory.Delete(installDir, true);
            if (Directory.Exists(dataDir))
                Directory.Delete(dataDir, true);
        }

        [Fact]
        public void UpdateUnpacksBothZipsAndWritesTheVersion()
        {
            Registry.SetValue(LssPath, "InstallDir", installDir);
            Directory.CreateDirectory(Path.Combine(installDir, "Sub"));
            // An old file at a path that ProgramFiles.zip also holds, so the test shows that
            // unpacking overwrites it.
            File.WriteAllText(Path.Combine(installDir, "Sub", "Library.txt"), "old");
            MakeZip("ProgramData.zip", dataFolder + "/Data.txt");
            // Each entry holds its own name as text, so an assert can tell which entry a file came
            // from.
            MakeZip("ProgramFiles.zip", "Program.txt", "Sub/Library.txt");

            List<string> reports = RunInstaller();

            Assert.Equal(dataFolder + "/Data.txt", File.ReadAllText(Path.Combine(dataDir, "Data.txt")));
            Assert.Equal("Program.txt", File.ReadAllText(Path.Combine(installDir, "Program.txt")));
            Assert.Equal("Sub/Library.txt", File.ReadAllText(Path.Combine(installDir, "Sub", "Library.txt")));
            Assert.Equal("100 Installation Complete", reports.Last());
            // ToString(3) keeps major.minor.build, for example 1.2.3 for 1.2.3.0.
            Assert.Equal(typeof(Installer).Assembly.GetName().Version.ToString(3), Registry.GetValue(LssPath, "Version", null));
        }

        [Fact]
        public void FormSaysTheUpdateDidNotCompleteWhenLssIsNotInstalled()
        {
            // No InstallDir value is set, so the run is expected to end in the form's failure text
            // with nothing unpacked.
            MakeZip("ProgramData.zip", dataFolder + "/Data.txt");
            MakeZip("ProgramFiles.zip", "Program.txt");

            string status = null;
            ManualResetEventSlim changed = new ManualResetEventSlim();
            UiThread.Control.Invoke((MethodInvoker)(() =>
            {
                InstallForm form = new InstallForm();
                Label label = form.Controls.OfType<Label>().Single();
                // The first text the label gets is taken as the result; the handler closes the
                // form and releases the wait below.
                label.TextChanged += (sender, e) =>
                {
                    status = label.Text;
                    form.Close();
                    changed.Set();
                };
                form.Show();
            }));

            Assert.True(changed.Wait(60000));
            Assert.Equal("The update did not complete.", status);
            Assert.False(Directory.Exists(dataDir));
            Assert.Null(Registry.GetValue(LssPath, "Version", null));
        }

        [Fact]
        public void FailedDownloadStopsTheUpdate()
        {
            Registry.SetValue(LssPath, "InstallDir", installDir);
            // No ProgramData.zip is made, so the support files step is expected to fail and cancel
            // the run before anything is installed.
            MakeZip("ProgramFiles.zip", "Program.txt");

            List<string> reports = RunInstaller();

            Assert.Contains("0 Downloading Support Files...", reports);
            Assert.DoesNotContain(reports, report => report.Contains("Installing"));
            Assert.Equal("Cancelled", reports.Last());
            Assert.Empty(Directory.GetFileSystemEntries(installDir));
            Assert.Null(Registry.GetValue(LssPath, "Version", null));
        }

        /// <summary>
        /// Runs the Installer to its end, its events raised in order as the form's thread gets
        /// them, and gives the progress it reported, with the status text where there was one, and
        /// "Cancelled" last when it reported its end as cancelled.
        /// </summary>
        private static List<string> RunInstaller()
        {
            List<string> reports = new List<string>();
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Installer installer = new Installer();
            // A report is the percent and the status, trimmed when the status is null, for example
            // "-1" instead of "-1 ".
            installer.ProgressChanged += (sender, e) => reports.Add((e.ProgressPercentage + " " + e.UserState).Trim());
            installer.RunWorkerCompleted += (sender, e) =>
            {
                error = e.Error;
                if (e.Cancelled)
                    reports.Add("Cancelled");
                done.Set();
            };

            // RunWorkerAsync captures the current SynchronizationContext. With InlineContext in
            // place, ProgressChanged and RunWorkerCompleted therefore run on the worker thread in
            // the order they are raised, so no message loop is needed here. The old context is
            // restored right after the start.
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            installer.RunWorkerAsync();
            SynchronizationContext.SetSynchronizationContext(previous);

            Assert.True(done.Wait(60000));
            Assert.Null(error);
            return reports;
        }

        private void MakeZip(string name, params string[] entries)
        {
            // File.Create replaces any zip of that name, and disposing the archive writes it out
            // and closes the file.
            using (ZipArchive zip = new ZipArchive(File.Create(Path.Combine(exeDir, name)), ZipArchiveMode.Create))
                foreach (string entry in entries)
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                        writer.Write(entry);
        }

        /// <summary>
        /// Runs each posted callback at once on the posting thread instead of queueing it.
        /// </summary>
        private class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state)
            {
                callback(state);
            }
        }
    }
}
