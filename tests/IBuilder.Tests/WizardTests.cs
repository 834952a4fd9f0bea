/*
 * Tests the new-package wizard and InstallerInfo by driving the real forms through TestUtil. Each
 * UI test first calls NewDataDir, so GlobalConfig and the data folder start fresh and the stubs
 * bin folder is on PATH. It then opens the main window with StartMain and ends with CloseMain,
 * which also saves the config. A wizard opened by a menu or button handler is shown modally, so
 * its answers are queued with Answer before the click. A wizard built directly is shown modelessly
 * and stepped with its WizardControl's Next.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AeroWizard;
using IBuilder.Data;
using IBuilder.Tools;
using Xunit;
using static IBuilder.Tests.TestUtil;

namespace IBuilder.Tests
{
    public class WizardTests
    {
        /// <summary>
        /// The wizard control is the private wizardControl1 field, read with Get, which searches
        /// the form's base types too.
        /// </summary>
        static WizardControl Wizard(Form w)
        {
            return Get<WizardControl>(w, "wizardControl1");
        }

        [Fact]
        public void WrapSilentAddsTheInstallerAndAnInstallAction()
        {
            NewDataDir();
            var form = StartMain();
            string exe = NsisInstaller(TempDir(), "setup");
            string type = null, parameters = null;
            // Registered before the click at the menu item, because that handler does not return
            // until the modal wizard closes. The second queued answer, ChooseFile, handles the
            // file dialog that buttonInstallerFile_Click opens from inside the first handler.
            Answer(w =>
            {
                Get<RadioButton>(w, "radioButtonWrap").Checked = true;
                Wizard(w).Next();
                Click(w, "buttonInstallerFile_Click");
                // Read after the file is chosen, because choosing the installer fills in its
                // detected type and its silent parameters.
                type = Get<LinkLabel>(w, "linkLabelInstaller").Text;
                parameters = Get<TextBox>(w, "textBoxInstallParameters").Text;
                Wizard(w).Next();
                Wizard(w).Next();
            }, ChooseFile(exe));
            Click(form, "newPackageToolStripMenuItem_Click");
            Assert.Equal("NSIS (Nullsoft Scriptable Install System)", type);
            Assert.Equal("/S", parameters);
            var feature = GlobalConfig.Config.PackageItems.Last().Package.Features.Single();
            Assert.Equal("setup", GlobalConfig.Config.PackageItems.Last().Name);
            var action = feature.IntActionsOnInstall.Single();
            // The installer is copied to TempFolder and run from there with the detected
            // parameters; GetSourceFilePath maps that target back to the file the user picked.
            Assert.Equal(@"TempFolder\setup.exe", action.TargetPath);
            Assert.Equal("/S", action.Parameters);
            Assert.Equal(exe, feature.GetSourceFilePath(action.TargetPath));
            Assert.Equal("InstallActions", Tree(form).SelectedNode.Name);
            CloseMain(form);
        }

        [Fact]
        public void IncludeAllFilesTakesTheFolderAfterTheQuestion()
        {
            NewDataDir();
            var form = StartMain();
            string dir = TempDir();
            string exe = NsisInstaller(dir, "setup");
            File.WriteAllText(Path.Combine(dir, "data.cab"), "cab");
            var w = new WizardNewPackage();
            w.Show();
            Get<RadioButton>(w, "radioButtonWrap").Checked = true;
            Wizard(w).Next();
            Get<TextBox>(w, "textBoxInstallerFile").Text = exe;
            Get<RadioButton>(w, "radioButtonSilent").Checked = true;
            var include = Get<CheckBox>(w, "checkBoxIncludeDir");
            // Checking the box opens FormIncludeDir modally; cancelling it must leave the box
            // unchecked.
            Answer(Reply(DialogResult.Cancel));
            include.Checked = true;
            Assert.False(include.Checked);
            // With OK the box stays checked, and seen must hold exactly one window, the
            // FormIncludeDir question.
            var seen = Answer(Reply(DialogResult.OK));
            include.Checked = true;
            Assert.True(include.Checked);
            Assert.Contains("FormIncludeDir", seen.Single());
            Wizard(w).Next();
            Wizard(w).Next();
            // Including the folder puts every file beside the installer into TempFolder, here
            // data.cab plus setup.exe.
            var temp = w.Feature.DirItems.Single(d => d.Name == "TempFolder");
            Assert.Equal(new[] { "data.cab", "setup.exe" }, temp.FileItems.Select(f => Path.GetFileName(f.Path)).OrderBy(n => n));
            Assert.Equal(DialogResult.OK, w.DialogResult);
            CloseMain(form);
        }

        [Fact]
        public void WrapWithAScriptRecordsItThroughScriptrec()
        {
            NewDataDir();
            var form = StartMain();
            string exe = NsisInstaller(TempDir(), "setup");
            var w = new WizardNewPackage();
            w.Show();
            Get<RadioButton>(w, "radioButtonWrap").Checked = true;
            Wizard(w).Next();
            Get<TextBox>(w, "textBoxInstallerFile").Text = exe;
            Get<RadioButton>(w, "radioButtonScript").Checked = true;
            // With the script method the next page is already the finish page, so one more Next
            // finishes.
            Wizard(w).Next();
            Assert.True(Wizard(w).SelectedPage.IsFinishPage);
            Wizard(w).Next();
            var action = w.Feature.IntActionsOnInstall.Single();
            Assert.True(action.UseScript);
            // Script is stored compressed. Once decompressed, it must be longer than the
            // INSTALLSCRIPT struct alone and contain the recorded "RUN setup.exe" step.
            byte[] script = Dorsalin.Tools.SerializeTools.Decompress(action.Script);
            Assert.True(script.Length > System.Runtime.InteropServices.Marshal.SizeOf(new CActNative.INSTALLSCRIPT()));
            Assert.Contains("RUN setup.exe", System.Text.Encoding.UTF8.GetString(script));
            Assert.Equal(WizardNewPackage.CreateMethod.Script, w.CMethod);
            CloseMain(form);
        }

        [Fact]
        public void RepackageImportsTheSnapshotAndLandsOnFiles()
        {
            NewDataDir();
            var form = StartMain();
            string exe = NsisInstaller(TempDir(), "setup");
            bool pastMethod = false;
            // Repackage must open the wizard past the method page, straight on the installer file
            // page.
            Answer(w =>
            {
                pastMethod = Wizard(w).SelectedPage.Name == "wizardPageInstallerFile";
                Get<TextBox>(w, "textBoxInstallerFile").Text = exe;
                Wizard(w).Next();
                Wizard(w).Next();
            });
            // PaneRoot is created without being shown; only its click handler is needed to open
            // the wizard.
            Click(new PaneRoot(), "buttonRepackage_Click");
            Assert.True(pastMethod);
            var feature = GlobalConfig.Config.PackageItems.Last().Package.Features.Single();
            // The snapshot taken while repackaging is kept under GlobalConfig.SnapshotDirectory,
            // and its files and single registry root are imported into the new feature.
            Assert.StartsWith(GlobalConfig.SnapshotDirectory, feature.SnapshotPath);
            Assert.NotNull(feature.FindFileItem(@"ProgramFilesFolder\setup\setup.exe"));
            Assert.Equal("HKEY_LOCAL_MACHINE", feature.RegKeyItems.Single().Name);
            Assert.Equal("Files", Tree(form).SelectedNode.Name);
            CloseMain(form);
        }

        [Fact]
        public void ImportSnapshotTakesFilesAndKeysAndRefusesAnEmptyFolder()
        {
            NewDataDir();
            var form = StartMain();
            string snap = TempDir();
            // Builds the folder layout the import expects: a Files folder that mirrors the target
            // folders, and Registry.xml holding a serialized list of RegKeyItem.
            Directory.CreateDirectory(Path.Combine(snap, "Files", "DesktopFolder", "Tools"));
            File.WriteAllText(Path.Combine(snap, "Files", "DesktopFolder", "Tools", "tool.exe"), "x");
            var keys = new System.Collections.Generic.List<RegKeyItem> { new RegKeyItem("HKEY_CURRENT_USER") };
            Dorsalin.Tools.SerializeTools.ClassToXMLFile(keys, Path.Combine(snap, "Registry.xml"));

            var w = new WizardNewPackage();
            w.Show();
            Get<RadioButton>(w, "radioButtonImportSnap").Checked = true;
            Wizard(w).Next();
            Assert.Equal("wizardPageImportSnap", Wizard(w).SelectedPage.Name);
            // A folder that does not exist keeps the wizard on the import page with no Answer
            // queued, so no message box is expected.
            Get<TextBox>(w, "textBoxDirectory").Text = Path.Combine(snap, "missing");
            Wizard(w).Next();
            Assert.Equal("wizardPageImportSnap", Wizard(w).SelectedPage.Name);
            Get<TextBox>(w, "textBoxDirectory").Text = TempDir();
            // An existing but empty folder shows one message box and also keeps the wizard on the
            // import page.
            var seen = Answer(Reply(DialogResult.OK));
            Wizard(w).Next();
            Assert.Contains("does not contain the snapshot data", seen.Single());
            Assert.Equal("wizardPageImportSnap", Wizard(w).SelectedPage.Name);
            Get<TextBox>(w, "textBoxDirectory").Text = snap;
            Wizard(w).Next();
            Wizard(w).Next();
            Assert.NotNull(w.Feature.FindFileItem(@"DesktopFolder\Tools\tool.exe"));
            Assert.Equal("HKEY_CURRENT_USER", w.Feature.RegKeyItems.Single().Name);
            CloseMain(form);
        }

        [Fact]
        public void AddNewFeatureAddsAUniquelyNamedCustomFeatureWithoutFolders()
        {
            NewDataDir();
            var form = StartMain();
            var tree = Tree(form);
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            // The first feature is renamed to the wizard's default name, so the new one must get a
            // numbered name: "New Feature" is taken, so it becomes "New Feature #2".
            var package = GlobalConfig.SelectedPackage;
            package.Features[0].Name = "New Feature";
            string title = null;
            Answer(w =>
            {
                title = Wizard(w).Title;
                Get<RadioButton>(w, "radioButtonCustom").Checked = true;
                Wizard(w).Next();
                Wizard(w).Next();
            });
            Click(form, "newFeatureToolStripMenuItem_Click");
            // The title names the selected package, here the first package in the fresh config.
            Assert.Equal("Add new Feature to the Quick Start Example", title);
            Assert.Equal(2, package.Features.Count);
            Assert.Equal("New Feature #2", package.Features[1].Name);
            // The custom method adds a feature with no folders, and the tree then selects its
            // Files node.
            Assert.Empty(package.Features[1].DirItems);
            Assert.Equal("Files", tree.SelectedNode.Name);
            CloseMain(form);
        }

        [Fact]
        public void NextWithoutAnInstallerStaysAndModesSkipTheMethodPage()
        {
            NewDataDir();
            var form = StartMain();
            // A mode other than the default skips the method page: the wizard opens on the
            // installer file page and Back is disabled.
            var w = new WizardNewPackage(null, WizardNewPackage.WizardMode.SilentInstall);
            w.Show();
            Assert.Equal("wizardPageInstallerFile", Wizard(w).SelectedPage.Name);
            Assert.False(Wizard(w).SelectedPage.AllowBack);
            // Next with an empty path, and then with a path to no file, must both leave the wizard
            // on the same page.
            Wizard(w).Next();
            Assert.Equal("wizardPageInstallerFile", Wizard(w).SelectedPage.Name);
            Get<TextBox>(w, "textBoxInstallerFile").Text = "/no/such/setup.exe";
            Wizard(w).Next();
            Assert.Equal("wizardPageInstallerFile", Wizard(w).SelectedPage.Name);
            w.Close();

            var exeToMsi = new WizardNewPackage(null, WizardNewPackage.WizardMode.ExeToMsi);
            exeToMsi.Show();
            Wizard(exeToMsi).Next();
            string types = null;
            // In ExeToMsi mode the file dialog offers only .exe files; the answer cancels it after
            // reading the filter.
            Answer(d => { types = FileTypes(d); d.DialogResult = DialogResult.Cancel; });
            Click(exeToMsi, "buttonInstallerFile_Click");
            Assert.Equal(".exe files (*.exe)", types);
            exeToMsi.Close();
            CloseMain(form);
        }

        [Fact]
        public void InstallerInfoNamesAnNsisExeAndAnMsi()
        {
            string dir = TempDir();
            var nsis = new InstallerInfo(NsisInstaller(dir, "setup"));
            Assert.Equal("NSIS (Nullsoft Scriptable Install System)", nsis.Name);
            Assert.Equal("/S", nsis.Parameters);
            File.WriteAllText(Path.Combine(dir, "tool.msi"), "msi");
            var msi = new InstallerInfo(Path.Combine(dir, "tool.msi"));
            Assert.Equal("Microsoft Windows Installer", msi.Name);
            Assert.Equal("/qn /norestart", msi.Parameters);
            // "tool.msi.txt" with ".msi" removed is "tool.txt", a file that was never written, so
            // InstallerInfo reports an empty Name for it.
            Assert.Equal("", new InstallerInfo(Path.Combine(dir, "tool.msi.txt").Replace(".msi", "")).Name);
        }
    }
}
