// Stand-in for the Windows Shell's COM library (Shell32), which is not to be had here. It holds
// only what Installer.UnZip calls: a folder for a directory, a .zip file or a folder inside a zip,
// the items of a zip folder, and CopyHere, which unpacks a file, or a folder with everything in it,
// into a directory, replacing what is there. System.IO.Compression does the zip work.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Shell32
{
    public class Shell
    {
        /// <summary>
        /// A directory, a .zip file, or a path inside a zip as FolderItem.Path gives it; null when
        /// there is none.
        /// </summary>
        public Folder NameSpace(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            if (Directory.Exists(path))
                return new Folder(path, null, null);

            int end = path.IndexOf(".zip", StringComparison.OrdinalIgnoreCase) + 4;
            if (end < 4 || !File.Exists(path.Substring(0, end)))
                return null;

            string inner = path.Substring(end).Replace(Path.DirectorySeparatorChar, '/').Trim('/');
            return new Folder(null, path.Substring(0, end), inner.Length == 0 ? "" : inner + "/");
        }
    }

    public class Folder
    {
        private readonly string directory;
        private readonly string zipFile;
        private readonly string prefix;

        internal Folder(string directory, string zipFile, string prefix)
        {
            this.directory = directory;
            this.zipFile = zipFile;
            this.prefix = prefix;
        }

        /// <summary>
        /// The files and folders that stand directly in this folder of the zip.
        /// </summary>
        public IEnumerable<FolderItem> Items()
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipFile))
                return zip.Entries.Select(entry => entry.FullName.Replace('\\', '/'))
                    .Where(name => name.StartsWith(prefix) && name.Length > prefix.Length)
                    .Select(name => name.Substring(prefix.Length))
                    .GroupBy(rest => rest.Split('/')[0])
                    .Select(group => new FolderItem(zipFile, prefix + group.Key, group.Any(rest => rest.Contains("/"))))
                    .ToList();
        }

        /// <summary>
        /// Unpacks the item, and for a folder all that is in it, into this directory, overwriting
        /// what is there. The options are those of the Shell (0x04 | 0x10: no progress, yes to all),
        /// which this folder always follows.
        /// </summary>
        public void CopyHere(FolderItem item, int options)
        {
            int parentLength = item.Entry.Length - item.Name.Length;
            using (ZipArchive zip = ZipFile.OpenRead(item.ZipFile))
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string name = entry.FullName.Replace('\\', '/');
                    if (name != item.Entry && !(item.IsFolder && name.StartsWith(item.Entry + "/")))
                        continue;

                    string target = Path.Combine(directory, name.Substring(parentLength).Replace('/', Path.DirectorySeparatorChar));
                    if (name.EndsWith("/"))
                        Directory.CreateDirectory(target);
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
        }
    }

    public class FolderItem
    {
        internal FolderItem(string zipFile, string entry, bool isFolder)
        {
            ZipFile = zipFile;
            Entry = entry;
            IsFolder = isFolder;
        }

        internal string ZipFile { get; }
        internal string Entry { get; }

        public string Name { get { return Entry.Substring(Entry.LastIndexOf('/') + 1); } }
        public string Path { get { return ZipFile + System.IO.Path.DirectorySeparatorChar + Entry.Replace('/', System.IO.Path.DirectorySeparatorChar); } }
        public bool IsFolder { get; }
    }
}
