using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IBuilder.Data;
using IBuilder.Properties;
using IBuilder.Tools;

namespace IBuilder
{
    /// <summary>
    /// Builds a setup EXE from the package: an NSIS script from Resources.NsisPart (with
    /// Resources.UIpart for the Setup Wizard), compiled by makensis. Each feature is a section;
    /// the uninstaller takes back what the sections put down.
    /// </summary>
    public class BuildNsis : BuildBase
    {
        /// <summary>
        /// Several names share one constant; SystemFolder and System64Folder both give $SYSDIR.
        /// </summary>
        static readonly Dictionary<string, string> folders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ProgramFilesFolder", "$PROGRAMFILES32" }, { "ProgramFiles64Folder", "$PROGRAMFILES64" },
            { "CommonFilesFolder", "$COMMONFILES32" }, { "CommonFiles64Folder", "$COMMONFILES64" },
            { "DesktopFolder", "$DESKTOP" }, { "ProgramMenuFolder", "$SMPROGRAMS" }, { "StartMenuFolder", "$STARTMENU" },
            { "StartupFolder", "$SMSTARTUP" }, { "AppDataFolder", "$APPDATA" }, { "LocalAppDataFolder", "$LOCALAPPDATA" },
            { "CommonAppDataFolder", "$APPDATA" }, { "SystemFolder", "$SYSDIR" }, { "System64Folder", "$SYSDIR" },
            { "WindowsFolder", "$WINDIR" }, { "TempFolder", "$TEMP" }, { "FontsFolder", "$FONTS" },
            { "PersonalFolder", "$DOCUMENTS" }, { "FavoritesFolder", "$FAVORITES" }, { "SendToFolder", "$SENDTO" },
            { "TemplateFolder", "$TEMPLATES" }, { "MyPicturesFolder", "$PICTURES" }, { "AdminToolsFolder", "$ADMINTOOLS" }
        };

        readonly StringBuilder uninstall = new StringBuilder();
        readonly List<string> removeDirs = new List<string>();
        string installDir;
        int files;

        public BuildNsis(Package package, string outPath) : base(package, outPath)
        {
        }

        /// <summary>The path a package path installs to: the install folder is $INSTDIR.</summary>
        string Target(string packagePath)
        {
            // Installing to "ProgramFilesFolder\App" maps "ProgramFilesFolder\App\bin" to
            // "$INSTDIR\bin". Matching is case-sensitive, and the added "\" keeps "App2" from
            // matching.
            if (installDir != null && (packagePath == installDir || packagePath.StartsWith(installDir + "\\")))
                return "$INSTDIR" + Resolve(packagePath.Substring(installDir.Length));
            return Folder(packagePath);
        }

        /// <summary>The path a package path names: its system folder's NSIS variable and the folders under it.</summary>
        string Folder(string packagePath)
        {
            int sep = packagePath.IndexOf('\\');
            string root = sep < 0 ? packagePath : packagePath.Substring(0, sep);
            string var;
            if (!folders.TryGetValue(root, out var))
                throw new ValidationException(root + " is not a system folder.");
            // "DesktopFolder\Tools" becomes "$DESKTOP\Tools"; an unknown root throws.
            return var + (sep < 0 ? "" : Resolve(packagePath.Substring(sep)));
        }

        static string Quote(string s)
        {
            // Existing $\ is doubled before quotes become $\", so the escape added for a quote is
            // not rewritten. Null becomes "".
            return "\"" + (s ?? "").Replace("$\\", "$\\$\\").Replace("\"", "$\\\"") + "\"";
        }

        protected override void Compile()
        {
            installDir = package.FindInstallDir();
            var sections = new StringBuilder();
            int n = 0;
            foreach (var feature in package.Features)
            {
                sections.AppendFormat("Section {0} SEC{1}\r\n", Quote(feature.Name), ++n);
                var unfeature = new StringBuilder();
                // Uninstall actions come before the deletes in the feature's block, so they run
                // while the files still exist.
                foreach (var action in feature.IntActionsOnUninstall)
                    AddAction(feature, action, unfeature);
                foreach (var d in feature.EnumerateDirs())
                    AddDir(feature, d, sections, unfeature);
                AddRegistry(feature.RegKeyItems, null, null, sections, unfeature);
                // Install actions come after the files and registry values, so the installers they
                // run are already on disk.
                foreach (var action in feature.IntActionsOnInstall)
                    AddAction(feature, action, sections);
                sections.Append("SectionEnd\r\n\r\n");
                // Each feature's block goes in front of the earlier ones, so later features are
                // undone first.
                uninstall.Insert(0, unfeature.ToString());
            }
            // Longest paths first, so subfolders go before their parents. RMDir without /r removes
            // only empty folders.
            foreach (var dir in removeDirs.OrderByDescending(d => d.Length))
                uninstall.AppendFormat("  RMDir {0}\r\n", Quote(dir));

            var defines = new StringBuilder();
            if (package.PerUser) defines.AppendLine("!define PER_USER");
            if (package.Is64bit) defines.AppendLine("!define IS64BIT");
            if (package.DoNotRegister) defines.AppendLine("!define DO_NOT_REGISTER");
            if (package.MinimalUI && package.InstallPrompt) defines.AppendLine("!define INSTALL_PROMPT");
            if (!package.MinimalUI && package.DlgSelectFolder) defines.AppendLine("!define DLG_SELECT_FOLDER");
            if (!package.MinimalUI && package.DlgCustomize) defines.AppendLine("!define DLG_CUSTOMIZE");
            var version = Version.Parse(package.Version);
            string script = Resources.NsisPart
                .Replace("%PRODUCT_NAME%", package.Name.Replace("\"", "'"))
                .Replace("%PRODUCT_VERSION%", package.Version)
                .Replace("%PRODUCT_PUBLISHER%", (package.Manufacturer ?? "").Replace("\"", "'"))
                .Replace("%DEFINES%", defines.ToString())
                .Replace("%OUTFILE%", outPath)
                .Replace("%INSTALLDIR%", installDir != null ? Folder(installDir) : "$PROGRAMFILES32\\${PRODUCT_NAME}")
                .Replace("%VIVERSION%", string.Join(".", version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision)))
                .Replace("%DESCRIPTION%", (Resolve(package.Description) ?? "").Replace("\"", "'").Replace("\r", " ").Replace("\n", " "))
                .Replace("%UI%", package.MinimalUI ? "SilentInstall silent\r\nSilentUnInstall silent" : Resources.UIpart)
                .Replace("%SECTIONS%", sections.ToString())
                .Replace("%UNINSTALL%", uninstall.ToString());
            // The script stays beside the setup it made.
            string nsi = Path.ChangeExtension(outPath, ".nsi");
            // Written with a BOM so makensis reads the script as UTF-8.
            File.WriteAllText(nsi, script, new UTF8Encoding(true));
            // -NOCD keeps the current folder, so relative File paths are not resolved against the
            // script's folder.
            Run("makensis", string.Format("-V2 -NOCD \"{0}\"", nsi));
        }

        void AddDir(FeatureItem feature, DirItem d, StringBuilder sections, StringBuilder unfeature)
        {
            string path = feature.GetDirPath(d);
            string target = Target(path);
            // SetOutPath only where something is written. A bare root without a backslash is never
            // added for removal.
            if (d.FileItems.Any(f => !f.IsFilter) || d.Shortcuts.Count > 0)
            {
                sections.AppendFormat("  SetOutPath {0}\r\n", Quote(target));
                if (!removeDirs.Contains(target) && target.Contains("\\"))
                    removeDirs.Add(target);
            }
            foreach (var file in d.FileItems.Where(f => !f.IsFilter))
            {
                sections.AppendFormat("  File {0}\r\n", Quote(file.Path));
                unfeature.AppendFormat("  Delete {0}\r\n", Quote(target + "\\" + Path.GetFileName(file.Path)));
            }
            foreach (var sc in d.Shortcuts)
            {
                var source = feature.FindFileItem(sc.Path);
                if (source == null)
                    throw new ValidationException(string.Format("The target of the shortcut {0}, {1}, is not a file of the feature {2}.", sc.Name, sc.Path, feature.Name));
                string lnk = target + "\\" + Resolve(sc.Name) + ".lnk";
                string icon = "";
                if (sc.IconBin != null)
                {
                    string ico = Path.Combine(workDir, "icon" + (++files) + ".ico");
                    File.WriteAllBytes(ico, sc.IconBin);
                    sections.AppendFormat("  File {0}\r\n", Quote(ico));
                    icon = target + "\\" + Path.GetFileName(ico);
                    unfeature.AppendFormat("  Delete {0}\r\n", Quote(icon));
                }
                else
                    icon = Target(sc.Path);
                if (!string.IsNullOrEmpty(sc.Directory))
                    sections.AppendFormat("  SetOutPath {0}\r\n", Quote(Target(sc.Directory)));
                sections.AppendFormat("  CreateShortCut {0} {1} {2} {3} {4} SW_SHOWNORMAL \"\" {5}\r\n", Quote(lnk), Quote(Target(sc.Path)),
                    Quote(sc.Arguments), Quote(icon), sc.IconBin != null ? 0 : sc.IconIndex, Quote(sc.Description));
                unfeature.AppendFormat("  Delete {0}\r\n", Quote(lnk));
            }
        }

        void AddRegistry(List<RegKeyItem> keys, string root, string parent, StringBuilder sections, StringBuilder unfeature)
        {
            foreach (var key in keys)
            {
                // Top-level keys are hives; any hive not listed here is written under HKCC.
                if (root == null)
                {
                    switch (SystemTools.GetHive(key.Name))
                    {
                        case Microsoft.Win32.RegistryHive.LocalMachine: AddRegistry(key.RegKeyItems, "HKLM", null, sections, unfeature); break;
                        case Microsoft.Win32.RegistryHive.CurrentUser: AddRegistry(key.RegKeyItems, "HKCU", null, sections, unfeature); break;
                        case Microsoft.Win32.RegistryHive.ClassesRoot: AddRegistry(key.RegKeyItems, "HKCR", null, sections, unfeature); break;
                        case Microsoft.Win32.RegistryHive.Users: AddRegistry(key.RegKeyItems, "HKU", null, sections, unfeature); break;
                        default: AddRegistry(key.RegKeyItems, "HKCC", null, sections, unfeature); break;
                    }
                    continue;
                }
                string path = Resolve(parent == null ? key.Name : parent + "\\" + key.Name);
                foreach (var v in key.Values)
                {
                    string data = v.Data ?? "";
                    string name = Quote(Resolve(v.Name));
                    switch (v.Type)
                    {
                        case RegValueType.DWord:
                            sections.AppendFormat("  WriteRegDWORD {0} {1} {2} {3}\r\n", root, Quote(path), name, data.Trim());
                            break;
                        case RegValueType.ExpandString:
                            sections.AppendFormat("  WriteRegExpandStr {0} {1} {2} {3}\r\n", root, Quote(path), name, Quote(data));
                            break;
                        case RegValueType.Binary:
                            // "01, 0a" becomes "010a".
                            sections.AppendFormat("  WriteRegBin {0} {1} {2} {3}\r\n", root, Quote(path), name, data.Replace(" ", "").Replace(",", ""));
                            break;
                        case RegValueType.MultiString:
                            // "a\nb" becomes "a\0b\0\0", which is 61,00,00,00,62,00,00,00,00,00 in
                            // UTF-16LE.
                            sections.AppendFormat("  WriteRegMultiStr /REGEDIT5 {0} {1} {2} {3}\r\n", root, Quote(path), name, MultiStringHex(data));
                            break;
                        default:
                            sections.AppendFormat("  WriteRegStr {0} {1} {2} {3}\r\n", root, Quote(path), name, Quote(Resolve(data)));
                            break;
                    }
                    unfeature.AppendFormat("  DeleteRegValue {0} {1} {2}\r\n", root, Quote(path), name);
                }
                // The key is deleted only if empty, so values from other sources keep it.
                if (key.Values.Count > 0)
                    unfeature.AppendFormat("  DeleteRegKey /ifempty {0} {1}\r\n", root, Quote(path));
                AddRegistry(key.RegKeyItems, root, path, sections, unfeature);
            }
        }

        /// <summary>A multi-string as the comma-separated UTF-16 bytes /REGEDIT5 takes.</summary>
        static string MultiStringHex(string data)
        {
            string joined = string.Join("\0", data.Replace("\r\n", "\n").Split('\n')) + "\0\0";
            return string.Join(",", Encoding.Unicode.GetBytes(joined).Select(b => b.ToString("x2")));
        }

        /// <summary>The action as ExecWait in the order of its list, under its app and platform conditions.</summary>
        void AddAction(FeatureItem feature, IntAction action, StringBuilder sb)
        {
            if (action.ActionType == IntActionType.None)
                return;
            string file = ActionFile(action, ++files);
            string target = action.TargetPath ?? "";
            string command;
            var conditions = new List<string>();
            if (!string.IsNullOrEmpty(action.AppKey))
            {
                // $1 is empty when the app has no DisplayVersion, and it is overwritten for each
                // action.
                sb.AppendFormat("  ReadRegStr $1 HKLM {0} \"DisplayVersion\"\r\n", Quote(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + action.AppKey));
                conditions.Add(string.IsNullOrEmpty(action.Version) ? "$1 == \"\"" : string.Format("$1 == \"\"\r\n  ${{OrIf}} $1 == {0}", Quote(action.Version)));
            }
            if (action.OsPlatform != eOSPlatform.Any)
                conditions.Add(action.OsPlatform == eOSPlatform.x64 ? "${RunningX64}" : "! ${RunningX64}");
            if (action.ActionType == IntActionType.RunCmdScript || action.ActionType == IntActionType.RunScript)
            {
                // Scripts are unpacked into $PLUGINSDIR and run from there.
                sb.AppendFormat("  SetOutPath \"$PLUGINSDIR\"\r\n  File {0}\r\n", Quote(file));
                string run = "$PLUGINSDIR\\" + Path.GetFileName(file);
                // Single quotes wrap the command so its double quotes pass into ExecWait.
                command = action.ActionType == IntActionType.RunCmdScript ? "'\"$SYSDIR\\cmd.exe\" /c \"" + run + "\"'" : "'\"$SYSDIR\\wscript.exe\" //B \"" + run + "\"'";
            }
            else
            {
                // A non-external installer must be a file this feature installs.
                if (!action.External && feature.FindFileItem(target) == null)
                    throw new ValidationException(string.Format("The installer {0} is not a file of the feature {1}.", target, feature.Name));
                string installer = action.External ? target : Target(target);
                if (action.UseScript && file != null)
                {
                    string dir = action.External ? "$PLUGINSDIR" : installer.Substring(0, installer.LastIndexOf('\\'));
                    sb.AppendFormat("  SetOutPath {0}\r\n  File {1}\r\n  File {2}\r\n", Quote(dir), Quote(ScriptPlayer), Quote(file));
                    command = string.Format("'\"{0}\\scriptrec.exe\" -r \"{0}\\{1}\"{2}'", dir, Path.GetFileName(file), package.Debug ? " -v" : "");
                }
                else if (target.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
                    command = string.Format("'msiexec.exe {0} \"{1}\" {2}'", action.ActionType == IntActionType.UninstallApp ? "/x" : "/i", installer, action.Parameters);
                else
                    command = string.Format("'\"{0}\" {1}'", installer, action.Parameters);
            }
            if (conditions.Count > 0)
                sb.AppendFormat("  ${{If}} {0}\r\n", string.Join("\r\n  ${AndIf} ", conditions));
            sb.AppendFormat("  ExecWait {0} $0\r\n", command.Replace("''", "'"));
            // On a nonzero exit code the setup shows the file name and aborts.
            if (action.FailOnError)
                sb.AppendFormat("  ${{If}} $0 != 0\r\n    MessageBox MB_ICONSTOP \"{0} failed with exit code $0.\"\r\n    Abort\r\n  ${{EndIf}}\r\n", Path.GetFileName(target.Length > 0 ? target : file).Replace("\"", "'"));
            if (conditions.Count > 0)
                sb.Append("  ${EndIf}\r\n");
        }
    }
}
