/*
 * End-to-end build tests drive the FormBuild window as its menu does and inspect what it produces:
 * an MSI, a merge module and an NSIS-based EXE with its script, then the install, uninstall and
 * open-folder commands. MakePackage writes source files into a fresh data folder, builds a
 * two-feature package and saves it as the selected package item in GlobalConfig; the tests rely on
 * that shared state for the output folder. Build answers the dialogs, clicks a handler and waits
 * for the background worker to finish. The msiinfo tool then reads back the tables, streams and
 * summary information of the results.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;
using Shortcut = IBuilder.Data.Shortcut;
using Xunit;
using static IBuilder.Tests.TestUtil;

namespace IBuilder.Tests
{
    public class PackagingTests
    {
        /// <summary>
        /// Two features, files in two folders, a shortcut, registry values, an install and an
        /// uninstall action; in a package item of the data folder.
        /// </summary>
        static Package MakePackage(string dir)
        {
            // Real files are written first because the builders read each FileItem's source path;
            // deleting one of them is how the failure test makes a build fail.
            File.WriteAllText(Path.Combine(dir, "app.exe"), "app");
            File.WriteAllText(Path.Combine(dir, "readme.txt"), "readme");
            File.WriteAllText(Path.Combine(dir, "tool.dll"), "tool");
            File.WriteAllText(Path.Combine(dir, "setup.exe"), "setup");
            // The tree nests [ProductName] inside ProgramFilesFolder, and the shortcut's Path uses
            // the same install-side names rather than a source path.
            var app = new DirItem("[ProductName]");
            app.FileItems.Add(new FileItem { Path = Path.Combine(dir, "app.exe") });
            app.FileItems.Add(new FileItem { Path = Path.Combine(dir, "readme.txt") });
            var bin = new DirItem("bin");
            bin.FileItems.Add(new FileItem { Path = Path.Combine(dir, "tool.dll") });
            app.DirItems.Add(bin);
            var pf = new DirItem("ProgramFilesFolder");
            pf.DirItems.Add(app);
            var menu = new DirItem("ProgramMenuFolder");
            menu.Shortcuts.Add(new Shortcut { Name = "My App", Path = @"ProgramFilesFolder\[ProductName]\app.exe", Arguments = "-x", Description = "Starts it" });
            var main = new FeatureItem { Name = "Main" };
            main.DirItems.Add(pf);
            main.DirItems.Add(menu);
            // Each value type is covered once so that both the MSI Registry table encoding and the
            // NSIS registry commands are exercised; "#1 pick" starts with the character that MSI
            // uses as a type prefix.
            var key = new RegKeyItem("Example");
            key.Values.Add(new RegValueItem { Name = "Path", Type = RegValueType.String, Data = "[ProductName]" });
            key.Values.Add(new RegValueItem { Name = "Count", Type = RegValueType.DWord, Data = "7" });
            key.Values.Add(new RegValueItem { Name = "Home", Type = RegValueType.ExpandString, Data = @"%USERPROFILE%\acme" });
            key.Values.Add(new RegValueItem { Name = "Bytes", Type = RegValueType.Binary, Data = "0A 0B 0C" });
            key.Values.Add(new RegValueItem { Name = "Pick", Type = RegValueType.String, Data = "#1 pick" });
            key.Values.Add(new RegValueItem { Name = "List", Type = RegValueType.MultiString, Data = "a\r\nb" });
            var software = new RegKeyItem("Software");
            software.RegKeyItems.Add(key);
            var hklm = new RegKeyItem("HKEY_LOCAL_MACHINE");
            hklm.RegKeyItems.Add(software);
            main.RegKeyItems.Add(hklm);

            var extra = new FeatureItem { Name = "Extra" };
            // The Extra feature carries one imported file plus two install and two uninstall
            // actions, so the sequence checks can take exactly two actions after each anchor.
            extra.ImportFileToTempFolder(Path.Combine(dir, "setup.exe"), false);
            extra.IntActionsOnInstall.Add(new IntAction { ActionType = IntActionType.InstallApp, TargetPath = @"TempFolder\setup.exe", Parameters = "/S", FailOnError = true });
            extra.IntActionsOnInstall.Add(new IntAction { ActionType = IntActionType.InstallApp, External = true, TargetPath = @"C:\Tools\more.exe" });
            extra.IntActionsOnUninstall.Add(new IntAction { ActionType = IntActionType.UninstallApp, External = true, TargetPath = @"C:\Tools\remove.exe", Parameters = "/quiet", AppKey = "Other", Version = "2.0" });
            extra.IntActionsOnUninstall.Add(new IntAction { ActionType = IntActionType.UninstallApp, External = true, TargetPath = @"C:\Tools\clean.exe" });
            var package = new Package { Name = "My App", Language = "en-US", Version = "1.2.3", Manufacturer = "Me" };
            package.Features.Add(main);
            package.Features.Add(extra);
            // A fresh AppConfig replaces any state left by another test; the package item is
            // selected and saved because the build output folder is taken from
            // GlobalConfig.SelectedPackageItem.
            GlobalConfig.Config = new Data.Config.AppConfig();
            GlobalConfig.SelectedPackageItem = new PackageItem(package.Name, package);
            GlobalConfig.Config.PackageItems.Add(GlobalConfig.SelectedPackageItem);
            GlobalConfig.SelectedPackageItem.SavePackage();
            return package;
        }

        /// <summary>Builds through FormBuild as its menu does, answering the evaluation notice; returns the log.</summary>
        static string Build(FormBuild form, string handler, params Action<Form>[] more)
        {
            // The current Console writer is kept so it can be restored after FormBuild redirects
            // output.
            var stdout = Console.Out;
            // Clicking the build button takes the focus, which writes the options to the package.
            form.ValidateChildren();
            // The first dialog handler accepts the evaluation notice; any extra handlers answer
            // later dialogs in the order given.
            Answer(new Action<Form>[] { Reply(DialogResult.OK) }.Concat(more).ToArray());
            Click(form, handler);
            var progress = Get<ProgressBar>(form, "progressBar1");
            // Polls for at most 1200 × 50 ms = 60 seconds while the progress bar is shown or the
            // worker is still busy, pumping messages so the worker's completion events reach the
            // form.
            for (int i = 0; i < 1200 && (progress.Visible || Get<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // FormBuild sends Console to its log for good; the runner's output goes back to it.
            Console.SetOut(stdout);
            Console.SetError(stdout);
            // The log text box holds everything the build wrote, and the tests use it as the
            // assertion message.
            return Get<TextBox>(form, "textBox1").Text;
        }

        /// <summary>
        /// Runs msiinfo with the given arguments and returns its whole standard output; reading to
        /// the end before WaitForExit keeps a full output pipe from blocking the child.
        /// </summary>
        static string Msiinfo(string args)
        {
            var p = Process.Start(new ProcessStartInfo("msiinfo", args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>The MSI's ProductCode and UpgradeCode rows.</summary>
        static string Identity(string msi)
        {
            // Keeps only the lines of the exported Property table that start with ProductCode or
            // UpgradeCode, so two builds can be compared by identity alone.
            return string.Join("\n", Msiinfo("export \"" + msi + "\" Property").Split('\n').Where(l => l.StartsWith("ProductCode") || l.StartsWith("UpgradeCode")));
        }

        /// <summary>
        /// Showing the form and pumping messages once lets its load handling run before a test
        /// touches controls; buildnow is passed through unchanged.
        /// </summary>
        static FormBuild Open(Package package, string buildnow = null)
        {
            var form = new FormBuild(package, buildnow);
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void MsiHoldsTheFeaturesFilesShortcutRegistryAndActions()
        {
            // Each test gets a new data folder, and MakePackage writes its sources there.
            string dir = NewDataDir();
            var package = MakePackage(dir);
            var form = Open(package);
            string log = Build(form, "buildMSI_Click");
            string msi = Path.Combine(GlobalConfig.SelectedPackageItem.GetBuildOutDir(), "My_App_sib.msi");
            Assert.True(File.Exists(msi), log);
            string files = Msiinfo("export \"" + msi + "\" File");
            Assert.Contains("app.exe", files);
            Assert.Contains("tool.dll", files);
            Assert.Contains("setup.exe", files);
            // Four files, the shortcut's and the registry key's components.
            Assert.Equal(6, Msiinfo("export \"" + msi + "\" Component").Split('\n').Skip(3).Count(l => l.Length > 0));
            Assert.Contains("My App", Msiinfo("export \"" + msi + "\" Directory"));
            Assert.Contains("bin", Msiinfo("export \"" + msi + "\" Directory"));
            string registry = Msiinfo("export \"" + msi + "\" Registry");
            // These lines check the Windows Installer Registry table encodings: "#7" for a DWORD,
            // "#%" before expandable text, "#x" before hex bytes, a doubled "#" escaping a literal
            // leading "#", and "[~]" between and after multi-string parts.
            Assert.Contains("Software\\Example\tCount\t#7", registry);
            Assert.Contains("Software\\Example\tPath\t[ProductName]", registry);
            foreach (var data in new[] { "Home\t#%%USERPROFILE%\\acme", "Bytes\t#x0A0B0C", "Pick\t##1 pick", "List\t[~]a[~]b[~]" })
                Assert.Contains("Software\\Example\t" + data + "\t", registry);
            Assert.Contains("My App", Msiinfo("export \"" + msi + "\" Shortcut"));
            string actions = Msiinfo("export \"" + msi + "\" CustomAction");
            Assert.Contains("/S", actions);
            Assert.Contains("/quiet", actions);
            string sequence = Msiinfo("export \"" + msi + "\" InstallExecuteSequence");
            // The Extra feature is added second, so its install actions depend on its install
            // state and its uninstall actions on the feature being installed and now being
            // removed, with an APPVERSION test appended.
            Assert.Contains("&Feature2=3", sequence);
            Assert.Contains("!Feature2=3 AND &Feature2=2 AND (NOT APPVERSION", sequence);
            // Install actions right after InstallFiles, uninstall actions right after InstallInitialize, each in its order.
            var names = sequence.Split('\n').Skip(3).Select(l => l.Split('\t')).Where(r => r.Length == 3).OrderBy(r => int.Parse(r[2])).Select(r => r[0]).ToList();
            // Takes the two actions right after InstallFiles (install) and the two right after
            // InstallInitialize (uninstall); comparing the list with its own order by numeric
            // suffix requires CA numbering to follow that same install-then-uninstall order.
            var ids = names.Skip(names.IndexOf("InstallFiles") + 1).Take(2).Concat(names.Skip(names.IndexOf("InstallInitialize") + 1).Take(2)).ToList();
            Assert.All(ids, id => Assert.StartsWith("CA", id));
            Assert.Equal(ids.OrderBy(id => int.Parse(id.Substring(2))), ids);
            Assert.True(names.FindLastIndex(a => a.StartsWith("CA")) < names.IndexOf("InstallFinalize"));
            Assert.DoesNotContain("ARPSYSTEMCOMPONENT", Msiinfo("export \"" + msi + "\" Property"));
            Assert.Contains("Intel;1033", Msiinfo("suminfo \"" + msi + "\""));
            string identity = Identity(msi);
            Assert.Contains("ProductCode\t" + package.Id, identity);

            // Rebuilding with 64-bit, per-user and no-registration options must keep the same
            // ProductCode and UpgradeCode. The options must also hide the product from Programs
            // and Features, drop ALLUSERS and switch the summary platform to x64.
            foreach (var option in new[] { "checkBox64bit", "checkBoxPerUser", "checkBoxDoNotRegister" })
                Get<CheckBox>(form, option).Checked = true;
            log = Build(form, "buildMSI_Click");
            Assert.True(log.Contains("Done"), log);
            Assert.Equal(identity, Identity(msi));
            Assert.Contains("ARPSYSTEMCOMPONENT\t1", Msiinfo("export \"" + msi + "\" Property"));
            Assert.DoesNotContain("ALLUSERS", Msiinfo("export \"" + msi + "\" Property"));
            Assert.Contains("x64;1033", Msiinfo("suminfo \"" + msi + "\""));
            form.Close();
        }

        [Fact]
        public void MergeModuleHoldsTheModuleTablesAndCabinet()
        {
            string dir = NewDataDir();
            var package = MakePackage(dir);
            string strasse = Path.Combine(dir, "straße.txt");
            File.WriteAllText(strasse, "s");
            package.Features[0].DirItems[0].DirItems[0].FileItems.Add(new FileItem { Path = strasse });
            package.Features[0].RegKeyItems[0].RegKeyItems[0].RegKeyItems[0].Values.Add(new RegValueItem { Name = "Lang", Type = RegValueType.String, Data = "Grüße" });
            // A file named straße.txt and the registry data "Grüße" are added before the build so
            // that non-ASCII text must survive into the module's File and Registry tables.
            var form = Open(package);
            string log = Build(form, "buildMSM_Click");
            string msm = Path.Combine(GlobalConfig.SelectedPackageItem.GetBuildOutDir(), "My_App_sib.msm");
            Assert.True(File.Exists(msm), log);
            Assert.Contains("straße.txt", Msiinfo("export \"" + msm + "\" File"));
            Assert.Contains("Lang\tGrüße", Msiinfo("export \"" + msm + "\" Registry"));
            Assert.Contains("ModuleSignature", Msiinfo("tables \"" + msm + "\""));
            Assert.Contains("My_App.", Msiinfo("export \"" + msm + "\" ModuleSignature"));
            Assert.Contains("tool.dll", Msiinfo("export \"" + msm + "\" File"));
            Assert.Contains("MergeModule.CABinet", Msiinfo("streams \"" + msm + "\""));
            Assert.Contains("InstallFiles", Msiinfo("export \"" + msm + "\" ModuleInstallExecuteSequence"));
            form.Close();
        }

        [Fact]
        public void ExeBuildsForEachDialogChoice()
        {
            string dir = NewDataDir();
            var package = MakePackage(dir);
            string exe = Path.Combine(GlobalConfig.SelectedPackageItem.GetBuildOutDir(), "My_App_sib.exe");
            // Each row sets MinimalUI, DlgSelectFolder, DlgCustomize and InstallPrompt in that
            // order. For example, the third row gives a silent installer with no
            // MUI_PAGE_INSTFILES page and with INSTALL_PROMPT defined.
            foreach (var choice in new[] { new[] { false, true, true, false }, new[] { false, false, false, false }, new[] { true, false, false, true }, new[] { true, false, false, false } })
            {
                package.MinimalUI = choice[0];
                package.DlgSelectFolder = choice[1];
                package.DlgCustomize = choice[2];
                package.InstallPrompt = choice[3];
                var form = Open(package);
                // The form writes its options back to the package before building, so
                // InstallPrompt only stays true when its check box is ticked as well.
                if (choice[3])
                    Get<CheckBox>(form, "checkBoxInstallPrompt").Checked = true;
                string log = Build(form, "buildEXE_Click");
                Assert.True(File.Exists(exe), log);
                Assert.StartsWith("MZ", File.ReadAllText(exe).Substring(0, 2));
                Assert.Equal(choice[3], package.InstallPrompt);
                string script = File.ReadAllText(Path.ChangeExtension(exe, ".nsi"));
                Assert.Equal(choice[0], script.Contains("SilentInstall silent"));
                Assert.Equal(!choice[0], script.Contains("MUI_PAGE_INSTFILES"));
                Assert.Equal(choice[1], script.Contains("!define DLG_SELECT_FOLDER"));
                Assert.Equal(choice[2], script.Contains("!define DLG_CUSTOMIZE"));
                Assert.Equal(choice[3], script.Contains("!define INSTALL_PROMPT"));
                form.Close();
            }

            string full = File.ReadAllText(Path.ChangeExtension(exe, ".nsi"));
            Assert.Contains("Section \"Main\" SEC1", full);
            Assert.Contains("Section \"Extra\" SEC2", full);
            Assert.Contains("SetOutPath \"$INSTDIR\\bin\"", full);
            Assert.Contains("CreateShortCut \"$SMPROGRAMS\\My App.lnk\" \"$INSTDIR\\app.exe\" \"-x\"", full);
            Assert.Contains("WriteRegDWORD HKLM \"Software\\Example\" \"Count\" 7", full);
            Assert.Contains("ExecWait '\"$TEMP\\setup.exe\" /S' $0", full);
            Assert.Contains("ExecWait '\"C:\\Tools\\remove.exe\" /quiet' $0", full);
            Assert.Contains("WriteRegStr SHCTX \"${UNINST_KEY}\" \"UninstallString\"", full);

            package.Features.RemoveAt(1);
            // With Extra removed only one feature is left. Choosing the setup wizard and ticking
            // the customize dialog is refused with a message, and the box is unticked again.
            var single = Open(package);
            var seen = Answer(Reply(DialogResult.OK));
            Get<RadioButton>(single, "radioButtonSetupWizard").Checked = true;
            Get<CheckBox>(single, "checkBoxDlgCustomize").Checked = true;
            Assert.False(Get<CheckBox>(single, "checkBoxDlgCustomize").Checked);
            Assert.Contains("more than one feature", seen.Single());
            single.Close();
        }

        [Fact]
        public void AMissingSourceFileOrNoFeatureFailsTheBuild()
        {
            string dir = NewDataDir();
            var package = MakePackage(dir);
            File.Delete(Path.Combine(dir, "tool.dll"));
            var form = Open(package);
            var seen = new System.Collections.Generic.List<string>();
            string log = Build(form, "buildMSI_Click", f => { seen.Add(MessageText(f)); f.DialogResult = DialogResult.OK; });
            Assert.Contains("Failed! The source file of ProgramFilesFolder\\[ProductName]\\bin\\tool.dll", log);
            Assert.Contains("Build failed", seen.Single());
            form.Close();

            // A recorded script that cannot be unpacked fails the build too.
            File.WriteAllText(Path.Combine(dir, "tool.dll"), "tool");
            package.Features[1].IntActionsOnInstall[0].UseScript = true;
            package.Features[1].IntActionsOnInstall[0].Script = new byte[] { 1, 2, 3 };
            // tool.dll is written back first so that the unreadable script bytes are the only
            // cause of this failure.
            form = Open(package);
            seen.Clear();
            log = Build(form, "buildMSI_Click", f => { seen.Add(MessageText(f)); f.DialogResult = DialogResult.OK; });
            Assert.Contains("Build Failed: ", log);
            Assert.Contains("Build failed", seen.Single());
            form.Close();

            package.Features.Clear();
            // The builders are called directly here and throw ValidationException instead of going
            // through the form.
            Assert.Equal("The package has no features.", Assert.Throws<ValidationException>(() => new BuildNsis(package, Path.Combine(dir, "x.exe")).DoBuild()).Message);
            package.Features.Add(new FeatureItem { Name = "F" });
            package.Version = "one";
            // A feature is added so the empty-feature check no longer throws; the non-numeric
            // version "one" is then expected to be refused.
            Assert.Throws<ValidationException>(() => new BuildMsi(package, Path.Combine(dir, "x.msi")).DoBuild());
        }

        /// <summary>
        /// Polls stubs.log in the data folder for up to 100 × 100 ms = 10 seconds until it contains
        /// the text. It returns the file's contents, or an empty string if the file never appears,
        /// so a timeout shows up as a failed Contains assertion.
        /// </summary>
        static string WaitForLog(string dir, string text)
        {
            string log = Path.Combine(dir, "stubs.log");
            for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains(text)); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        [Fact]
        public void InstallAndUninstallRunMsiexecAndTheLogOpensInNotepad()
        {
            string dir = NewDataDir();
            var form = Open(MakePackage(dir));
            Build(form, "buildMSI_Click");
            string msi = Path.Combine(GlobalConfig.SelectedPackageItem.GetBuildOutDir(), "My_App_sib.msi");
            Click(form, "installMSIWithLogging_Click");
            string log = WaitForLog(dir, "notepad.exe");
            Assert.Contains("msiexec.exe /i " + msi + " /l ", log);
            // The logging install opens its MSI log in notepad; cutting the 12 characters of
            // "notepad.exe " from that logged line leaves the path of the log file.
            string msilog = log.Split('\n').First(l => l.StartsWith("notepad.exe")).Substring(12).Trim();
            Assert.Contains("Installing " + msi, File.ReadAllText(msilog));
            Assert.Contains("ProductName\tMy App", File.ReadAllText(msilog));
            Click(form, "uninstallMSI_Click");
            Assert.Contains("msiexec.exe /x " + msi, WaitForLog(dir, "/x"));
            Click(form, "openMSI_Click");
            Assert.Contains("explorer.exe " + Path.GetDirectoryName(msi), WaitForLog(dir, "explorer.exe"));
            form.Close();
        }

        [Fact]
        public void PackagePaneBuildsAtOnceAndShowsTheFile()
        {
            string dir = NewDataDir();
            var package = MakePackage(dir);
            var node = new TreeNode(package.Name) { Tag = GlobalConfig.SelectedPackageItem };
            var pane = new PanePackage(package, node);
            var stdout = Console.Out;
            // The pane's button opens the build form itself, so the second handler starts a 100 ms
            // timer that closes that form once its worker is idle and its progress bar is hidden.
            // That close lets the Click call return.
            Answer(Reply(DialogResult.OK), f =>
            {
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    if (!Get<System.ComponentModel.BackgroundWorker>(f, "backgroundWorker1").IsBusy && !Get<ProgressBar>(f, "progressBar1").Visible)
                    {
                        timer.Stop();
                        f.Close();
                    }
                };
                timer.Start();
            });
            Click(pane, "buttonBuildExe_Click");
            // The build form redirected Console, so the test runner's writer is put back before
            // asserting.
            Console.SetOut(stdout);
            Console.SetError(stdout);
            string exe = Path.Combine(GlobalConfig.SelectedPackageItem.GetBuildOutDir(), "My_App_sib.exe");
            Assert.True(File.Exists(exe));
            Assert.Contains("explorer.exe " + Path.GetDirectoryName(exe), WaitForLog(dir, "explorer.exe"));
        }
    }
}
