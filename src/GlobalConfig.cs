using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Dorsalin.Tools;
using IBuilder.Data;
using IBuilder.Data.Config;
using IBuilder.Properties;
using IBuilder.Tools;

namespace IBuilder
{
    /// <summary>The program's shared state: the settings, the data folders and the selection.</summary>
    static class GlobalConfig
    {
        public static AppConfig Config;
        public static FormMain FormMain;
        public static PackageItem SelectedPackageItem;
        public static Package SelectedPackage;
        public static FeatureItem SelectedFeature;

        /// <summary>Lists changed outside their pane; the pane reloads when it is entered.</summary>
        public static List<object> toupdate = new List<object>();

        /// <summary>The MSI system folders a feature's top-level folders may be.</summary>
        public static List<string> sysfolders = new List<string> {
            "AdminToolsFolder", "AppDataFolder", "CommonAppDataFolder", "CommonFiles64Folder", "CommonFilesFolder",
            "DesktopFolder", "FavoritesFolder", "FontsFolder", "LocalAppDataFolder", "MyPicturesFolder",
            "PersonalFolder", "ProgramFiles64Folder", "ProgramFilesFolder", "ProgramMenuFolder", "SendToFolder",
            "StartMenuFolder", "StartupFolder", "System64Folder", "SystemFolder", "TempFolder", "TemplateFolder",
            "WindowsFolder" };

        /// <summary>Installer name → its silent parameters, from InstallerInfo's table.</summary>
        public static Dictionary<string, string> silentinstalls = new[] {
            "msi", "innosetup", "nsis", "installshield", "setupfactory", "winzipsfx", "winrarsfx", "sfxcab", "sevenzipsfx" }
            .Select(t => { var i = new InstallerInfo(); i.ParseType(t); return i; })
            .ToDictionary(i => i.Name, i => i.Parameters);

        public static string DataDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IBuilder"); }
        }

        public static string SnapshotDirectory
        {
            get { return Path.Combine(DataDirectory, "Snapshots"); }
        }

        static string ConfigPath
        {
            get { return Path.Combine(DataDirectory, "config.xml"); }
        }

        /// <summary>
        /// Reads the settings; on the first start (no settings yet) the list gets the Quick Start
        /// Example package.
        /// </summary>
        public static void LoadConfig()
        {
            if (File.Exists(ConfigPath))
            {
                Config = (AppConfig)SerializeTools.ClassFromFile(ConfigPath, typeof(AppConfig).ToString());
                return;
            }
            Config = new AppConfig();
            var example = ExamplePackage();
            var item = new PackageItem(example.Name, example);
            item.SavePackage();
            Config.PackageItems.Add(item);
        }

        /// <summary>Writes the settings, and with savePackages every loaded package too.</summary>
        public static void SaveConfig(bool savePackages)
        {
            Directory.CreateDirectory(DataDirectory);
            SerializeTools.ClassToXMLFile(Config, ConfigPath);
            if (savePackages)
            {
                foreach (var item in Config.PackageItems)
                    item.SavePackage();
            }
        }

        /// <summary>The Quick Start Example, with a fresh identity.</summary>
        public static Package ExamplePackage()
        {
            var package = (Package)new XmlSerializer(typeof(Package)).Deserialize(new StringReader(Resources.examples));
            package.Id = Guid.NewGuid().ToString("B").ToUpper();
            package.UpgradeCode = Guid.NewGuid().ToString("B").ToUpper();
            return package;
        }

        public static void SetStatus(string text)
        {
            if (FormMain != null)
                FormMain.SetStatus(text);
        }
    }
}
