using System;
using System.IO;
using System.Xml.Serialization;
using Dorsalin.Tools;
using IBuilder.Tools;

namespace IBuilder.Data
{
    /// <summary>
    /// An entry of the package list: the package's name and the XML file it is kept in. The
    /// package itself is loaded from that file, not stored in the list.
    /// </summary>
    public class PackageItem
    {
        public string Name { get; set; }
        public string Path { get; set; }

        [XmlIgnore]
        public Package Package { get; set; }

        /// <summary>The error met by LoadPackage, shown when the package is selected.</summary>
        [XmlIgnore]
        public string LoadState { get; set; }

        public PackageItem()
        {
        }

        /// <summary>
        /// A new package gets its own folder Packages\&lt;name&gt; in the data folder; a name whose
        /// folder is taken by a renamed package gets the next free "&lt;name&gt; N".
        /// </summary>
        public PackageItem(string name, Package package)
        {
            Name = name;
            Package = package;
            string root = System.IO.Path.Combine(GlobalConfig.DataDirectory, "Packages");
            string dirname = name.CleanupFileName();
            for (int n = 2; Directory.Exists(System.IO.Path.Combine(root, dirname)); n++)
                dirname = name.CleanupFileName() + " " + n;
            Path = System.IO.Path.Combine(root, dirname, dirname + ".xml");
        }

        public void LoadPackage()
        {
            Package = (Package)SerializeTools.ClassFromFile(Path, typeof(Package).ToString());
        }

        public void SavePackage()
        {
            if (Package == null)
                return;
            Name = Package.Name;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            SerializeTools.ClassToXMLFile(Package, Path);
        }

        /// <summary>
        /// Removes the package's own folder in the data folder; a package opened from elsewhere
        /// is only dropped from the list, its file stays.
        /// </summary>
        public void DeletePackage()
        {
            string dir = System.IO.Path.GetDirectoryName(Path);
            if (dir.StartsWith(System.IO.Path.Combine(GlobalConfig.DataDirectory, "Packages"), StringComparison.OrdinalIgnoreCase) && Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        public string GetPackagePath()
        {
            return Path;
        }

        /// <summary>The folder the built files go to, beside the package file.</summary>
        public string GetBuildOutDir()
        {
            string dir = System.IO.Path.GetDirectoryName(Path);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
