using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorsalin.Tools;

namespace IBuilder.Data
{
    /// <summary>
    /// A feature of a package: its folders and files, registry keys and actions. Files and folders
    /// are named by package paths, the DirItem names from the system folder down joined by '\', as
    /// "ProgramFilesFolder\[ProductName]\bin\app.exe".
    /// </summary>
    public class FeatureItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<DirItem> DirItems { get; set; } = new List<DirItem>();
        public List<RegKeyItem> RegKeyItems { get; set; } = new List<RegKeyItem>();
        public List<IntAction> IntActionsOnInstall { get; set; } = new List<IntAction>();
        public List<IntAction> IntActionsOnUninstall { get; set; } = new List<IntAction>();

        /// <summary>The snapshot folder the feature was imported from, if any.</summary>
        public string SnapshotPath { get; set; }

        /// <summary>Every folder of the feature, parents before children.</summary>
        public IEnumerable<DirItem> EnumerateDirs()
        {
            var stack = new Stack<DirItem>(Enumerable.Reverse(DirItems));
            while (stack.Count > 0)
            {
                var d = stack.Pop();
                yield return d;
                foreach (var sub in Enumerable.Reverse(d.DirItems))
                    stack.Push(sub);
            }
        }

        public FileItem[] GetAllFileItems()
        {
            return EnumerateDirs().SelectMany(d => d.FileItems).ToArray();
        }

        /// <summary>The package path of the folder, or null when it is not in this feature.</summary>
        public string GetDirPath(DirItem dir)
        {
            return FindPath(DirItems, dir, null);
        }

        static string FindPath(List<DirItem> dirs, DirItem dir, string parent)
        {
            foreach (var d in dirs)
            {
                string path = parent == null ? d.Name : parent + "\\" + d.Name;
                if (d == dir)
                    return path;
                string found = FindPath(d.DirItems, dir, path);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The package path of the file, or null when it is not in this feature.</summary>
        public string GetFilePath(FileItem file)
        {
            var dir = EnumerateDirs().FirstOrDefault(d => d.FileItems.Contains(file));
            if (dir == null)
                return null;
            return GetDirPath(dir) + "\\" + Path.GetFileName(file.Path);
        }

        /// <summary>The file at the package path (names compared ignoring case), or null.</summary>
        public FileItem FindFileItem(string packagePath)
        {
            if (string.IsNullOrEmpty(packagePath))
                return null;
            int sep = packagePath.LastIndexOf('\\');
            if (sep < 0)
                return null;
            var dir = FindDir(packagePath.Substring(0, sep));
            if (dir == null)
                return null;
            string name = packagePath.Substring(sep + 1);
            return dir.FileItems.Find(f => string.Compare(Path.GetFileName(f.Path), name, true) == 0);
        }

        DirItem FindDir(string packagePath)
        {
            DirItem dir = null;
            var dirs = DirItems;
            foreach (string name in packagePath.Split('\\'))
            {
                dir = dirs.Find(d => string.Compare(d.Name, name, true) == 0);
                if (dir == null)
                    return null;
                dirs = dir.DirItems;
            }
            return dir;
        }

        /// <summary>The source file on disk of the file at the package path, or null.</summary>
        public string GetSourceFilePath(string packagePath)
        {
            var file = FindFileItem(packagePath);
            return file == null ? null : file.Path;
        }

        /// <summary>
        /// Adds the file (with includeDir, the whole of its folder too) to the feature's TempFolder
        /// and returns its FileItem. An open Files pane of the feature reloads.
        /// </summary>
        public FileItem ImportFileToTempFolder(string path, bool includeDir)
        {
            var temp = DirItems.Find(d => d.Name == "TempFolder");
            if (temp == null)
            {
                temp = new DirItem("TempFolder");
                DirItems.Add(temp);
            }
            if (includeDir)
                ImportDir(temp, Path.GetDirectoryName(path));
            var file = temp.FileItems.Find(f => string.Compare(f.Path, path, true) == 0);
            if (file == null)
            {
                file = new FileItem { Path = path };
                temp.FileItems.Add(file);
            }
            if (!GlobalConfig.toupdate.Contains(DirItems))
                GlobalConfig.toupdate.Add(DirItems);
            return file;
        }

        /// <summary>
        /// Takes in the folder's contents: its files go into dir (a file already there is not added
        /// twice) and its subfolders become folders under dir.
        /// </summary>
        public void ImportDir(DirItem dir, string folder)
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                if (dir.FileItems.Find(f => string.Compare(f.Path, file, true) == 0) == null)
                    dir.FileItems.Add(new FileItem { Path = file });
            }
            foreach (string sub in Directory.GetDirectories(folder))
            {
                string name = Path.GetFileName(sub);
                var subdir = dir.DirItems.Find(d => string.Compare(d.Name, name, true) == 0);
                if (subdir == null)
                {
                    subdir = new DirItem(name);
                    dir.DirItems.Add(subdir);
                }
                ImportDir(subdir, sub);
            }
        }

        /// <summary>
        /// Reads a snapshot folder: Files\&lt;SystemFolder&gt;\... become the feature's folders and
        /// files, Registry.xml its keys. A folder with neither leaves the feature empty.
        /// </summary>
        public void ImportSnapshot(string folder)
        {
            SnapshotPath = folder;
            string files = Path.Combine(folder, "Files");
            if (Directory.Exists(files))
            {
                foreach (string sysfolder in Directory.GetDirectories(files))
                {
                    string name = Path.GetFileName(sysfolder);
                    var dir = DirItems.Find(d => d.Name == name);
                    if (dir == null)
                    {
                        dir = new DirItem(name);
                        DirItems.Add(dir);
                    }
                    ImportDir(dir, sysfolder);
                }
            }
            string registry = Path.Combine(folder, "Registry.xml");
            if (File.Exists(registry))
                RegKeyItems.AddRange((List<RegKeyItem>)SerializeTools.ClassFromFile(registry, typeof(List<RegKeyItem>).ToString()));
        }
    }
}
