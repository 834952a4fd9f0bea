using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using IBuilder.Data;
using IBuilder.PeTools;
using IBuilder.Tools;

namespace IBuilder
{
    /// <summary>
    /// Builds an MSI (or, for an .msm path, a merge module) from the package: writes WiX source and
    /// compiles it with msitools' wixl. A merge module is made from the same tables with msibuild.
    /// </summary>
    public class BuildMsi : BuildBase
    {
        static readonly XNamespace wix = "http://schemas.microsoft.com/wix/2006/wi";
        /// <summary>
        /// This counter is shared by every generated id and by Stage's folders, so none repeat
        /// within a build.
        /// </summary>
        int ids;
        XElement product;
        XElement targetDir;
        /// <summary>
        /// Paths differing only in case share one Directory element.
        /// </summary>
        readonly Dictionary<string, XElement> dirs = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled as files are added. Shortcuts and actions look here afterwards, so they must come
        /// after AddDirs for their feature.
        /// </summary>
        readonly Dictionary<FileItem, string> fileIds = new Dictionary<FileItem, string>();
        /// <summary>
        /// These are the Property ids this build wrote; BuildModule keeps only these rows.
        /// </summary>
        readonly HashSet<string> ownProperties = new HashSet<string>();
        // Each custom action with the action it follows and its condition, for the module's sequence.
        readonly List<string[]> sequence = new List<string[]>();

        public BuildMsi(Package package, string outPath) : base(package, outPath)
        {
        }

        string NewId(string prefix)
        {
            return prefix + (++ids);
        }

        /// <summary>A component GUID that stays the same from build to build of the package.</summary>
        string ComponentGuid(string key)
        {
            // MD5 only turns the text into the 16 bytes a Guid needs. The same package id and key
            // give the same component GUID on every build, and a different package path gives a
            // different one.
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(package.Id + "|" + key))).ToString().ToUpper();
        }

        static string Guid(string id)
        {
            // An empty id gives a fresh GUID on every build. Braces are trimmed so "{X}" and "X"
            // both work.
            return string.IsNullOrEmpty(id) ? System.Guid.NewGuid().ToString().ToUpper() : id.Trim('{', '}');
        }

        int Lcid
        {
            get
            {
                try
                {
                    int lcid = new CultureInfo(package.Language ?? "").LCID;
                    // 127 is the invariant culture and 4096 a culture with no LCID of its own;
                    // both fall back to 1033.
                    return lcid == 127 || lcid == 4096 ? 1033 : lcid;
                }
                catch (CultureNotFoundException)
                {
                    return 1033;
                }
            }
        }

        bool IsModule
        {
            get { return outPath.EndsWith(".msm", StringComparison.OrdinalIgnoreCase); }
        }

        protected override void Compile()
        {
            product = new XElement(wix + "Product",
                new XAttribute("Id", Guid(package.Id)),
                new XAttribute("Name", package.Name),
                new XAttribute("Language", Lcid),
                new XAttribute("Version", package.Version),
                new XAttribute("Manufacturer", package.Manufacturer ?? ""),
                new XAttribute("UpgradeCode", Guid(package.UpgradeCode)),
                new XElement(wix + "Package",
                    new XAttribute("InstallerVersion", 200),
                    new XAttribute("Compressed", "yes"),
                    new XAttribute("InstallScope", package.PerUser ? "perUser" : "perMachine"),
                    new XAttribute("Description", Resolve(package.Description) ?? package.Name)),
                new XElement(wix + "Media", new XAttribute("Id", 1), new XAttribute("Cabinet", "product.cab"), new XAttribute("EmbedCab", "yes")));
            // ARPSYSTEMCOMPONENT=1 keeps the product out of Add/Remove Programs.
            if (package.DoNotRegister)
                product.Add(Property("ARPSYSTEMCOMPONENT", "1"));
            targetDir = new XElement(wix + "Directory", new XAttribute("Id", "TARGETDIR"), new XAttribute("Name", "SourceDir"));
            product.Add(targetDir);

            // Install actions follow InstallFiles so the files they run are already in place.
            // Uninstall actions follow InstallInitialize, which is before any file is removed.
            // Each new action is chained after the previous one, so list order holds across
            // features.
            string prevInstall = "InstallFiles", prevUninstall = "InstallInitialize";
            int n = 0;
            foreach (var feature in package.Features)
            {
                var xfeature = new XElement(wix + "Feature", new XAttribute("Id", "Feature" + (++n)), new XAttribute("Title", feature.Name),
                    new XAttribute("Description", feature.Description ?? ""), new XAttribute("Level", 1));
                product.Add(xfeature);
                AddDirs(feature, feature.DirItems, null, xfeature);
                foreach (var d in feature.EnumerateDirs())
                    AddShortcuts(feature, d, xfeature);
                AddRegistry(feature, xfeature);
                // The install condition means the feature is going local now and was not installed
                // locally before. The uninstall condition means it was local and is being removed
                // (2 = absent).
                foreach (var action in feature.IntActionsOnInstall)
                    prevInstall = AddAction(feature, action, xfeature, prevInstall, string.Format("&{0}=3 AND NOT !{0}=3", xfeature.Attribute("Id").Value)) ?? prevInstall;
                foreach (var action in feature.IntActionsOnUninstall)
                    prevUninstall = AddAction(feature, action, xfeature, prevUninstall, string.Format("!{0}=3 AND &{0}=2", xfeature.Attribute("Id").Value)) ?? prevUninstall;
            }

            string wxs = Path.Combine(workDir, "package.wxs");
            new XDocument(new XElement(wix + "Wix", product)).Save(wxs);
            // A merge module is first built as a whole MSI in the work folder, and its tables are
            // taken from it.
            string msi = IsModule ? Path.Combine(workDir, "module.msi") : outPath;
            // wixl runs in the work folder, so the output path is made absolute first.
            Run("wixl", string.Format("-a {0} -o \"{1}\" \"{2}\"", package.Is64bit ? "x64" : "x86", Path.GetFullPath(msi), wxs), workDir);
            // This must run after wixl and before BuildModule, which exports its Registry table
            // from this MSI.
            FixRegistry(msi);
            if (IsModule)
                BuildModule(msi);
        }

        XElement Property(string id, string value)
        {
            ownProperties.Add(id);
            return new XElement(wix + "Property", new XAttribute("Id", id), new XAttribute("Value", value));
        }

        /// <summary>The Directory element of a package path, made with its parents as needed.</summary>
        XElement Dir(string path)
        {
            XElement dir;
            if (dirs.TryGetValue(path, out dir))
                return dir;
            // Parents are made first by recursion. "ProgramFilesFolder\App\bin" gives
            // ProgramFilesFolder (a root; its name is its Id and it has no Name), then D1 "App",
            // then D2 "bin".
            int sep = path.LastIndexOf('\\');
            var parent = sep < 0 ? targetDir : Dir(path.Substring(0, sep));
            string name = path.Substring(sep + 1);
            dir = sep < 0 ? new XElement(wix + "Directory", new XAttribute("Id", name))
                          : new XElement(wix + "Directory", new XAttribute("Id", NewId("D")), new XAttribute("Name", Resolve(name)));
            parent.Add(dir);
            dirs[path] = dir;
            return dir;
        }

        void AddDirs(FeatureItem feature, List<DirItem> items, string parent, XElement xfeature)
        {
            foreach (var d in items)
            {
                string path = parent == null ? d.Name : parent + "\\" + d.Name;
                var dir = Dir(path);
                foreach (var file in d.FileItems.Where(f => !f.IsFilter))
                    AddFile(dir, file, feature.GetFilePath(file), xfeature);
                AddDirs(feature, d.DirItems, path, xfeature);
            }
        }

        string AddFile(XElement dir, FileItem file, string packagePath, XElement xfeature)
        {
            string id = NewId("F");
            string cid = NewId("C");
            dir.Add(new XElement(wix + "Component", new XAttribute("Id", cid), new XAttribute("Guid", ComponentGuid(packagePath)),
                new XElement(wix + "File", new XAttribute("Id", id), new XAttribute("Name", Path.GetFileName(file.Path)),
                    new XAttribute("Source", Stage(file.Path)), new XAttribute("KeyPath", "yes"))));
            xfeature.Add(new XElement(wix + "ComponentRef", new XAttribute("Id", cid)));
            // Shortcuts and custom actions find the file id here.
            fileIds[file] = id;
            return id;
        }

        /// <summary>
        /// wixl takes sources by paths relative to its folder, so each file is copied under the
        /// work folder; returns that relative path.
        /// </summary>
        string Stage(string source)
        {
            // Each staged file gets its own numbered folder, so equal file names from different
            // sources never collide.
            string relative = Path.Combine("files", (++ids).ToString(), Path.GetFileName(source));
            Directory.CreateDirectory(Path.Combine(workDir, Path.GetDirectoryName(relative)));
            File.Copy(source, Path.Combine(workDir, relative));
            return relative;
        }

        /// <summary>A file the build itself adds (a script, the script player) into the package path's folder.</summary>
        string AddHiddenFile(string dirPath, string source, XElement xfeature)
        {
            // The counter is appended to the key so two copies of one file in the same folder get
            // different component GUIDs. The key stays the same while the package's content and
            // order do.
            return AddFile(Dir(dirPath), new FileItem { Path = source }, dirPath + "\\" + Path.GetFileName(source) + "#" + ids, xfeature);
        }

        string FileId(FeatureItem feature, string packagePath, string what)
        {
            var file = feature.FindFileItem(packagePath);
            // The file must belong to this feature and have been added already.
            if (file == null || !fileIds.ContainsKey(file))
                throw new ValidationException(string.Format("{0} {1} is not a file of the feature {2}.", what, packagePath, feature.Name));
            return fileIds[file];
        }

        void AddShortcuts(FeatureItem feature, DirItem d, XElement xfeature)
        {
            foreach (var sc in d.Shortcuts)
            {
                string dirPath = feature.GetDirPath(d);
                var dir = Dir(dirPath);
                var shortcut = new XElement(wix + "Shortcut", new XAttribute("Id", NewId("S")), new XAttribute("Name", Resolve(sc.Name)),
                    new XAttribute("Target", "[#" + FileId(feature, sc.Path, "The target of the shortcut " + sc.Name + ",") + "]"));
                if (!string.IsNullOrEmpty(sc.Arguments))
                    shortcut.Add(new XAttribute("Arguments", sc.Arguments));
                if (!string.IsNullOrEmpty(sc.Description))
                    shortcut.Add(new XAttribute("Description", sc.Description));
                // A working folder is set only when that package path is already a Directory;
                // otherwise it is left out with no error.
                if (!string.IsNullOrEmpty(sc.Directory) && dirs.ContainsKey(sc.Directory))
                    shortcut.Add(new XAttribute("WorkingDirectory", dirs[sc.Directory].Attribute("Id").Value));
                // With no icon bytes and index 0, no Icon is added and the shortcut keeps its
                // target's own icon.
                if (sc.IconBin != null || sc.IconIndex > 0)
                {
                    // The icon id ends in the extension of the file it is taken from.
                    string icon = NewId("icon") + (sc.IconBin != null ? ".ico" : ".exe");
                    string iconFile = sc.IconBin != null ? Path.Combine(workDir, icon) : feature.GetSourceFilePath(sc.Path);
                    if (sc.IconBin != null)
                        File.WriteAllBytes(iconFile, sc.IconBin);
                    product.Add(new XElement(wix + "Icon", new XAttribute("Id", icon), new XAttribute("SourceFile", Stage(iconFile))));
                    shortcut.Add(new XAttribute("Icon", icon));
                    if (sc.IconBin == null)
                        shortcut.Add(new XAttribute("IconIndex", sc.IconIndex));
                }
                string cid = NewId("C");
                // A shortcut cannot be a component's key path, so an HKCU value named after the
                // component serves as one. RemoveFolder takes the shortcut's folder away on
                // uninstall.
                dir.Add(new XElement(wix + "Component", new XAttribute("Id", cid), new XAttribute("Guid", ComponentGuid(dirPath + "|" + sc.Name)),
                    shortcut,
                    new XElement(wix + "RemoveFolder", new XAttribute("Id", NewId("RF")), new XAttribute("On", "uninstall")),
                    new XElement(wix + "RegistryValue", new XAttribute("Root", "HKCU"), new XAttribute("Key", @"Software\[Manufacturer]\[ProductName]"),
                        new XAttribute("Name", cid), new XAttribute("Type", "integer"), new XAttribute("Value", 1), new XAttribute("KeyPath", "yes"))));
                xfeature.Add(new XElement(wix + "ComponentRef", new XAttribute("Id", cid)));
            }
        }

        void AddRegistry(FeatureItem feature, XElement xfeature)
        {
            foreach (var hive in feature.RegKeyItems)
            {
                string root;
                // Only these four hives map to an MSI Registry root; any other hive throws.
                switch (SystemTools.GetHive(hive.Name))
                {
                    case Microsoft.Win32.RegistryHive.LocalMachine: root = "HKLM"; break;
                    case Microsoft.Win32.RegistryHive.CurrentUser: root = "HKCU"; break;
                    case Microsoft.Win32.RegistryHive.ClassesRoot: root = "HKCR"; break;
                    case Microsoft.Win32.RegistryHive.Users: root = "HKU"; break;
                    default: throw new ValidationException(hive.Name + " cannot be written by an MSI.");
                }
                AddKeys(root, hive.RegKeyItems, null, xfeature);
            }
        }

        void AddKeys(string root, List<RegKeyItem> keys, string parent, XElement xfeature)
        {
            foreach (var key in keys)
            {
                string path = parent == null ? key.Name : parent + "\\" + key.Name;
                // A key with no values gets no component, but its subkeys are still walked.
                if (key.Values.Count > 0)
                {
                    string cid = NewId("C");
                    var component = new XElement(wix + "Component", new XAttribute("Id", cid), new XAttribute("Guid", ComponentGuid(root + "\\" + path)));
                    foreach (var v in key.Values)
                    {
                        var value = new XElement(wix + "RegistryValue", new XAttribute("Root", root), new XAttribute("Key", path),
                            new XAttribute("Type", v.Type == RegValueType.DWord ? "integer" : "string"), new XAttribute("Value", RegistryData(v)));
                        if (!string.IsNullOrEmpty(v.Name))
                            value.Add(new XAttribute("Name", v.Name));
                        // The first value is the component's key path.
                        if (v == key.Values[0])
                            value.Add(new XAttribute("KeyPath", "yes"));
                        component.Add(value);
                    }
                    targetDir.Add(component);
                    xfeature.Add(new XElement(wix + "ComponentRef", new XAttribute("Id", cid)));
                }
                AddKeys(root, key.RegKeyItems, path, xfeature);
            }
        }

        /// <summary>The Registry table's text for a value: #% expandable, #x binary, [~] multi-string, # escaped.</summary>
        static string RegistryData(RegValueItem v)
        {
            string data = v.Data ?? "";
            switch (v.Type)
            {
                case RegValueType.DWord:
                    // Hex input is turned into decimal, so "0x1F" becomes "31". Bad hex digits or
                    // more than 8 of them make uint.Parse throw. Decimal input is passed on
                    // trimmed and not checked.
                    return data.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? uint.Parse(data.Substring(2), NumberStyles.HexNumber).ToString() : data.Trim();
                case RegValueType.ExpandString:
                    return "#%" + data;
                case RegValueType.Binary:
                    // Separators are dropped, so "01, 02 ff" becomes "#x0102ff".
                    return "#x" + data.Replace(" ", "").Replace(",", "");
                case RegValueType.MultiString:
                    // A line break separates items: "a\r\nb" becomes "[~]a[~]b[~]", and empty data
                    // becomes "[~][~]".
                    return "[~]" + string.Join("[~]", data.Replace("\r\n", "\n").Split('\n')) + "[~]";
                default:
                    // A leading # is doubled so a literal "#5" is not read as a typed value.
                    return data.StartsWith("#") ? "#" + data : data;
            }
        }

        /// <summary>
        /// wixl puts a # before every string value that begins with #, RegistryData's forms too:
        /// the Registry table is exported, that # taken off, and imported back.
        /// </summary>
        void FixRegistry(string msi)
        {
            var lines = ExportTable(msi, "Registry");
            // Only the three header lines means there are no rows to fix.
            if (lines.Count <= 3)
                return;
            var rows = lines.Skip(3).Select(l => l.Split('\t')).ToList();
            // Column 4 is the Registry table's Value. wixl adds one # to a value that starts with
            // #, so one # is taken off again. "#%x" came out as "##%x" and goes back to "#%x"; a
            // literal "#5" came out as "###5" and goes back to "##5".
            foreach (var row in rows.Where(r => r[4].StartsWith("##")))
                row[4] = row[4].Substring(1);
            string idt = Path.Combine(workDir, "Registry.idt");
            // Written as Latin-1 to match how the export was read, so bytes round-trip.
            File.WriteAllText(idt, string.Join("\r\n", lines.Take(3).Concat(rows.Select(r => string.Join("\t", r)))) + "\r\n", Encoding.GetEncoding("ISO-8859-1"));
            Run("msibuild", string.Format("\"{0}\" -i \"{1}\"", msi, idt));
        }

        /// <summary>
        /// The action as a deferred custom action after the one before it, run on the feature's
        /// install (or removal) under its conditions. Returns its id; null for an empty action.
        /// </summary>
        string AddAction(FeatureItem feature, IntAction action, XElement xfeature, string after, string when)
        {
            if (action.ActionType == IntActionType.None)
                return null;
            string id = NewId("CA");
            var ca = new XElement(wix + "CustomAction", new XAttribute("Id", id), new XAttribute("Execute", "deferred"),
                new XAttribute("Impersonate", "no"), new XAttribute("Return", action.FailOnError ? "check" : "ignore"));
            string file = ActionFile(action, ids);
            string target = action.TargetPath ?? "";
            bool msi = target.EndsWith(".msi", StringComparison.OrdinalIgnoreCase);
            if (action.ActionType == IntActionType.RunCmdScript || action.ActionType == IntActionType.RunScript)
            {
                bool cmd = action.ActionType == IntActionType.RunCmdScript;
                product.Add(Property(cmd ? "CMDEXE" : "WSCRIPTEXE", cmd ? "cmd.exe" : "wscript.exe"));
                string fid = AddHiddenFile("TempFolder", file, xfeature);
                ca.Add(new XAttribute("Property", cmd ? "CMDEXE" : "WSCRIPTEXE"), new XAttribute("ExeCommand", (cmd ? "/c \"[#" : "//B \"[#") + fid + "]\""));
            }
            else if (action.UseScript && file != null)
            {
                // External scripts go to TempFolder. Others go to the installer's own folder, the
                // text before its last backslash.
                string dir = action.External ? "TempFolder" : target.Substring(0, Math.Max(0, target.LastIndexOf('\\')));
                string player = AddHiddenFile(dir, ScriptPlayer, xfeature);
                string script = AddHiddenFile(dir, file, xfeature);
                ca.Add(new XAttribute("FileKey", player), new XAttribute("ExeCommand", "-r \"[#" + script + "]\"" + (package.Debug ? " -v" : "")));
            }
            else
            {
                string installer = action.External ? target : "[#" + FileId(feature, target, "The installer") + "]";
                string parameters = action.Parameters ?? "";
                if (msi)
                {
                    product.Add(Property("MSIEXEC", "msiexec.exe"));
                    // Trim drops the trailing space when there are no parameters.
                    ca.Add(new XAttribute("Property", "MSIEXEC"), new XAttribute("ExeCommand", ((action.ActionType == IntActionType.UninstallApp ? "/x \"" : "/i \"") + installer + "\" " + parameters).Trim()));
                }
                else if (action.External)
                {
                    // An external program is named by a property, and ExeCommand holds only its
                    // parameters.
                    string prop = NewId("EXT");
                    product.Add(Property(prop, target));
                    ca.Add(new XAttribute("Property", prop), new XAttribute("ExeCommand", parameters));
                }
                else
                    ca.Add(new XAttribute("FileKey", installer.Substring(2, installer.Length - 3)), new XAttribute("ExeCommand", parameters));
            }
            product.Add(ca);

            var conditions = new List<string> { when };
            if (!string.IsNullOrEmpty(action.AppKey))
            {
                string prop = NewId("APPVERSION");
                ownProperties.Add(prop);
                product.Add(new XElement(wix + "Property", new XAttribute("Id", prop),
                    new XElement(wix + "RegistrySearch", new XAttribute("Id", NewId("Search")), new XAttribute("Root", "HKLM"),
                        new XAttribute("Key", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + action.AppKey),
                        new XAttribute("Name", "DisplayVersion"), new XAttribute("Type", "raw"))));
                // The action runs when the app is absent, or when its DisplayVersion text equals
                // the version exactly.
                conditions.Add(string.IsNullOrEmpty(action.Version) ? "NOT " + prop : string.Format("(NOT {0} OR {0} = \"{1}\")", prop, action.Version));
            }
            if (action.OsPlatform == eOSPlatform.x64)
                conditions.Add("VersionNT64");
            else if (action.OsPlatform == eOSPlatform.x86)
                conditions.Add("NOT VersionNT64");
            if (!string.IsNullOrEmpty(action.Condition))
                conditions.Add("(" + action.Condition + ")");
            string condition = string.Join(" AND ", conditions);

            var seq = product.Element(wix + "InstallExecuteSequence");
            if (seq == null)
                product.Add(seq = new XElement(wix + "InstallExecuteSequence"));
            // wixl puts a chain after InstallInitialize behind one after InstallFiles, so each action gets its number.
            var prev = seq.Elements().FirstOrDefault(c => (string)c.Attribute("Action") == after);
            // Inside a chain each action takes the number after the one before it, so three
            // install actions get 4001, 4002 and 4003. The first action in a chain takes the
            // anchor's standard number plus one.
            int number = prev != null ? (int)prev.Attribute("Sequence") + 1 : after == "InstallFiles" ? 4001 : 1501;
            seq.Add(new XElement(wix + "Custom", new XAttribute("Action", id), new XAttribute("Sequence", number), condition));
            // Kept so BuildModule can write the module's sequence table.
            sequence.Add(new[] { id, after, condition });
            return id;
        }

        /// <summary>
        /// A merge module from the MSI's tables: the module's own signature, components and
        /// sequence tables, and the cabinet under the name a module carries it.
        /// </summary>
        void BuildModule(string msi)
        {
            // A new GUID on every build, so each build's module has a different ModuleID and
            // package code.
            string guid = System.Guid.NewGuid().ToString().ToUpper();
            // The module id is the name with every character outside [A-Za-z0-9_] turned to "_",
            // then "." and the GUID with "_": "My App" becomes "My_App.<GUID>".
            string module = Regex.Replace(package.Name, "[^A-Za-z0-9_]", "_") + "." + guid.Replace('-', '_');
            var tables = new List<string>();
            // Tables with no rows are skipped.
            foreach (string table in new[] { "Directory", "Component", "File", "Registry", "Shortcut", "CustomAction", "Property", "AppSearch", "RegLocator", "RemoveFile" })
            {
                var lines = ExportTable(msi, table);
                if (lines.Count <= 3)
                    continue;
                if (table == "Property")
                    lines = lines.Take(3).Concat(lines.Skip(3).Where(l => ownProperties.Contains(l.Split('\t')[0]))).ToList();
                string idt = Path.Combine(workDir, table + ".idt");
                File.WriteAllText(idt, string.Join("\r\n", lines) + "\r\n", Encoding.GetEncoding("ISO-8859-1"));
                tables.Add(idt);
            }
            var components = ExportTable(msi, "Component").Skip(3).Select(l => l.Split('\t')[0]);
            tables.Add(Idt("ModuleSignature", "ModuleID\tLanguage\tVersion", "s72\ti2\ts32", "ModuleSignature\tModuleID\tLanguage",
                new[] { string.Join("\t", module, Lcid, package.Version) }));
            tables.Add(Idt("ModuleComponents", "Component\tModuleID\tLanguage", "s72\ts72\ti2", "ModuleComponents\tComponent\tModuleID\tLanguage",
                components.Select(c => string.Join("\t", c, module, Lcid))));
            // Module sequence rows are placed relative to a base action, with After = 1 and an
            // empty Sequence. The first row's base is InstallFiles or InstallInitialize.
            tables.Add(Idt("ModuleInstallExecuteSequence", "Action\tSequence\tBaseAction\tAfter\tCondition", "s72\tI2\tS72\tI2\tS255", "ModuleInstallExecuteSequence\tAction",
                sequence.Select(s => string.Join("\t", s[0], "", s[1], 1, s[2]))));

            string cab = Path.Combine(workDir, "MergeModule.CABinet");
            // Latin-1 maps each byte to one char and back, so the cabinet bytes pass through
            // stdout unchanged.
            File.WriteAllBytes(cab, Encoding.GetEncoding("ISO-8859-1").GetBytes(Capture("msiinfo", string.Format("extract \"{0}\" product.cab", msi))));
            if (File.Exists(outPath))
                File.Delete(outPath);
            // The summary's template is "<platform>;<lcid>", with Intel for 32-bit. The module
            // GUID in braces is the revision number.
            Run("msibuild", string.Format("\"{0}\" -s \"{1}\" \"{2}\" \"{3};{4}\" \"{{{5}}}\"", outPath, package.Name, package.Manufacturer, package.Is64bit ? "x64" : "Intel", Lcid, guid));
            // MergeModule.CABinet is the stream name a merge module carries its files in.
            Run("msibuild", string.Format("\"{0}\" {1} -a MergeModule.CABinet \"{2}\"", outPath, string.Join(" ", tables.Select(t => "-i \"" + t + "\"")), cab));
        }

        string Idt(string name, string columns, string types, string keys, IEnumerable<string> rows)
        {
            string idt = Path.Combine(workDir, name + ".idt");
            File.WriteAllText(idt, string.Join("\r\n", new[] { columns, types, keys }.Concat(rows)) + "\r\n");
            return idt;
        }

        /// <summary>A table of the MSI as msiinfo exports it: the three header lines, then a line a row.</summary>
        static List<string> ExportTable(string msi, string table)
        {
            // Carriage returns and blank lines are dropped; the first three lines are the IDT
            // header.
            return Capture("msiinfo", string.Format("export \"{0}\" {1}", msi, table)).Replace("\r", "").Split('\n').Where(l => l.Length > 0).ToList();
        }

        /// <summary>A tool's standard output, byte for byte (as Latin-1 text).</summary>
        static string Capture(string program, string arguments)
        {
            var p = Process.Start(new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.GetEncoding("ISO-8859-1")
            });
            // The output is read to the end before waiting; otherwise a full pipe would block the
            // tool.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }
}
