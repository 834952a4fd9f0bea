using System;
using System.Collections.Generic;
using System.Threading;

namespace IBuilder.Data
{
    /// <summary>
    /// One installer package: what the builders write into the MSI or the setup EXE. The bool
    /// options are bound to FormBuild's check boxes, so they are properties. A new package gets its
    /// own identity; a loaded one keeps the one in its file.
    /// </summary>
    public class Package
    {
        public string Id { get; set; } = Guid.NewGuid().ToString("B").ToUpper();
        public string UpgradeCode { get; set; } = Guid.NewGuid().ToString("B").ToUpper();
        public string Language { get; set; } = Thread.CurrentThread.CurrentCulture.Name;
        public string Name { get; set; }
        public string Version { get; set; } = "1.0.0";
        public string Manufacturer { get; set; } = "My Company";
        public string Description { get; set; }
        public List<FeatureItem> Features { get; set; } = new List<FeatureItem>();

        public bool DoNotRegister { get; set; }
        public bool PerUser { get; set; }
        public bool Is64bit { get; set; }
        public bool DlgCustomize { get; set; }
        public bool DlgSelectFolder { get; set; }
        public bool MinimalUI { get; set; }
        public bool InstallPrompt { get; set; }
        public bool Debug { get; set; }

        /// <summary>
        /// The package path of the first folder named [ProductName] (the install folder), for
        /// example "ProgramFilesFolder\[ProductName]", or null when no feature has one.
        /// </summary>
        public string FindInstallDir()
        {
            foreach (var feature in Features)
            {
                foreach (var dir in feature.EnumerateDirs())
                {
                    if (dir.Name == "[ProductName]")
                        return feature.GetDirPath(dir);
                }
            }
            return null;
        }
    }
}
