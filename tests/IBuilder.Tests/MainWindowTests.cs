/*
 * Tests the main window's package tree and how it is saved. The tests cover the first-start
 * example, the pane and toolbar state for each kind of node, new and copied packages getting
 * unique names and identities, renames, deletes, exported packages, and the Open Folder command.
 * Each test starts from NewDataDir and StartMain. Several close the form and start it again, then
 * read GlobalConfig.Config to check what was written to the package files and the saved selection.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;
using Xunit;
using static IBuilder.Tests.TestUtil;

namespace IBuilder.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void FirstStartShowsTheExampleAndARestartRestoresPackagesAndSelection()
        {
            NewDataDir();
            var form = StartMain();
            var tree = Tree(form);
            // On a first start the tree's root holds the example package, already expanded.
            var example = tree.Nodes[0].Nodes[0];
            Assert.Equal("Quick Start Example", example.Text);
            Assert.True(example.IsExpanded);
            // The selection made before closing is expected back after the restart, three levels
            // down under the example.
            tree.SelectedNode = example.Nodes[0].Nodes["Registry"];
            CloseMain(form);

            form = StartMain();
            tree = Tree(form);
            Assert.Equal("Registry", tree.SelectedNode.Name);
            Assert.Equal("Quick Start Example", tree.SelectedNode.Parent.Parent.Text);
            Assert.Equal(4, GlobalConfig.Config.SelectedNode);
            CloseMain(form);
        }

        [Fact]
        public void SelectingANodeShowsItsPaneStatusAndToolbar()
        {
            NewDataDir();
            var form = StartMain();
            var tree = Tree(form);
            var toolbarBuild = Get<ToolStripButton>(form, "toolStripButtonBuild");
            var toolbarDelete = Get<ToolStripButton>(form, "toolStripButtonDelete");

            // The root node shows PaneRoot, and there is nothing to build.
            tree.SelectedNode = tree.Nodes[0];
            Assert.IsType<PaneRoot>(Pane(form));
            Assert.False(toolbarBuild.Enabled);

            var feature = tree.Nodes[0].Nodes[0].Nodes[0];
            tree.SelectedNode = feature;
            Assert.IsType<PaneFeature>(Pane(form));
            Assert.True(toolbarBuild.Enabled && toolbarDelete.Enabled);
            // The status bar shows the package and feature names joined by a backslash.
            Assert.Equal("Quick Start Example\\Main Feature", Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);

            string[] names = { "Files", "Registry", "InstallActions", "UninstallActions" };
            System.Type[] panes = { typeof(PaneFiles), typeof(PaneRegistry), typeof(PaneActions), typeof(PaneActions) };
            for (int i = 0; i < names.Length; i++)
            {
                // Each child of a feature has its own pane. Build stays enabled, while Delete is
                // disabled for these nodes.
                tree.SelectedNode = feature.Nodes[names[i]];
                Assert.IsType(panes[i], Pane(form));
                Assert.True(toolbarBuild.Enabled);
                Assert.False(toolbarDelete.Enabled);
            }
            Assert.Same(GlobalConfig.SelectedPackage.Features[0], GlobalConfig.SelectedFeature);
            CloseMain(form);
        }

        [Fact]
        public void CtrlNAndTheExampleAddPackagesWithUniqueNamesAndIdentities()
        {
            NewDataDir();
            var form = StartMain();
            // Each Ctrl+N key-up adds a package. The second one gets the suffix #2 because New
            // Package is taken.
            Call(form, "FormMain_KeyUp", form, new KeyEventArgs(Keys.Control | Keys.N));
            Call(form, "FormMain_KeyUp", form, new KeyEventArgs(Keys.Control | Keys.N));
            var names = GlobalConfig.Config.PackageItems.Select(p => p.Package.Name).ToList();
            Assert.Equal(new[] { "Quick Start Example", "New Package", "New Package #2" }, names);
            var custom = GlobalConfig.Config.PackageItems[1].Package;
            Assert.Equal(@"ProgramFilesFolder\[ProductName]", custom.FindInstallDir());
            Assert.Single(custom.Features);
            var second = GlobalConfig.Config.PackageItems[2].Package;
            // Each new package gets its own Id and UpgradeCode, and the package file is written
            // with them at once.
            Assert.NotEqual(custom.Id, second.Id);
            Assert.NotEqual(custom.UpgradeCode, second.UpgradeCode);
            Assert.Contains("<UpgradeCode>" + custom.UpgradeCode + "</UpgradeCode>", File.ReadAllText(GlobalConfig.Config.PackageItems[1].Path));

            // The example can be added again from the root pane, and the copy gets #2, new
            // identities and its own file.
            Click(new PaneRoot(), "buttonExample_Click");
            var copies = GlobalConfig.Config.PackageItems.Where(p => p.Name.StartsWith("Quick Start Example")).Select(p => p.Package).ToList();
            Assert.Equal(2, copies.Count);
            Assert.Equal("Quick Start Example #2", copies[1].Name);
            Assert.NotEqual(copies[0].Id, copies[1].Id);
            Assert.NotEqual(copies[0].UpgradeCode, copies[1].UpgradeCode);
            Assert.True(File.Exists(GlobalConfig.Config.PackageItems.Last().Path));
            CloseMain(form);
        }

        [Fact]
        public void RootPaneStartsTheWizardInCustomMode()
        {
            NewDataDir();
            var form = StartMain();
            string title = null;
            // The wizard is advanced once with Next, which is expected to finish it in custom
            // mode. It then adds New Package and selects its Files node.
            Answer(w => { title = w.Text; Get<AeroWizard.WizardControl>(w, "wizardControl1").Next(); });
            Click(new PaneRoot(), "buttonCustom_Click");
            var package = GlobalConfig.Config.PackageItems.Last().Package;
            Assert.Equal("New Package", package.Name);
            Assert.Contains("<Id>" + package.Id + "</Id>", File.ReadAllText(GlobalConfig.Config.PackageItems.Last().Path));
            Assert.Equal(@"ProgramFilesFolder\[ProductName]", package.FindInstallDir());
            Assert.Equal("Files", Tree(form).SelectedNode.Name);
            CloseMain(form);
        }

        [Fact]
        public void PackageAndFeatureEditsFollowInTheTreeAndSurviveARestart()
        {
            NewDataDir();
            var form = StartMain();
            Call(form, "NewCustom");
            var tree = Tree(form);
            var pkgNode = tree.SelectedNode;
            // The package node is selected again so that the main window shows PanePackage for it.
            tree.SelectedNode = pkgNode;
            var pane = (PanePackage)Pane(form);
            Get<TextBox>(pane, "textBoxName").Text = "quick start example";
            // The name check ignores case: "quick start example" clashes with the example package
            // and becomes "quick start example #2".
            Call(pane, "textBoxName_Validated", null, System.EventArgs.Empty);
            Assert.Equal("quick start example #2", pkgNode.Text);
            Get<TextBox>(pane, "textBoxName").Text = "My App";
            Call(pane, "textBoxName_Validated", null, System.EventArgs.Empty);
            Get<TextBox>(pane, "textBoxVersion").Text = "2.1.0";
            Get<TextBox>(pane, "textBoxManufacturer").Text = "Me";
            Assert.Equal("My App", pkgNode.Text);

            var feature = ((PackageItem)pkgNode.Tag).Package.Features[0];
            feature.Name = "Second";
            ((PackageItem)pkgNode.Tag).Package.Features.Add(new FeatureItem { Name = "Main" });
            tree.SelectedNode = pkgNode.Nodes[0];
            var fpane = (PaneFeature)Pane(form);
            Get<TextBox>(fpane, "textBoxName").Text = "main";
            Call(fpane, "textBoxName_Validated", null, System.EventArgs.Empty);
            Assert.Equal("main #2", pkgNode.Nodes[0].Text);
            Get<TextBox>(fpane, "textBoxDescription").Text = "Docs";
            // Leaving the package for the root saves it.
            tree.SelectedNode = tree.Nodes[0];
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            // The description is in the package file before any restart.
            Assert.Contains("<Description>Docs</Description>", File.ReadAllText(((PackageItem)pkgNode.Tag).Path));
            CloseMain(form);

            form = StartMain();
            var item = GlobalConfig.Config.PackageItems.Single(p => p.Name == "My App");
            Assert.Equal("2.1.0", item.Package.Version);
            Assert.Equal("Me", item.Package.Manufacturer);
            Assert.Equal("main #2", item.Package.Features[0].Name);
            Assert.Equal("Docs", item.Package.Features[0].Description);
            CloseMain(form);
        }

        [Fact]
        public void DeleteRemovesAPackageForGoodAndAFeature()
        {
            NewDataDir();
            var form = StartMain();
            var tree = Tree(form);
            // Two new packages become items 1 and 2 after the example, and the last one created is
            // the selected item.
            Call(form, "NewCustom");
            Call(form, "NewCustom");
            var item = GlobalConfig.SelectedPackageItem;
            tree.SelectedNode = tree.Nodes[0].Nodes[1].Nodes[0];
            // OK confirms deleting the feature of package 1. Its package node is then empty but
            // stays.
            Answer(Reply(DialogResult.OK));
            Call(form, "Delete");
            Assert.Empty(GlobalConfig.Config.PackageItems[1].Package.Features);
            Assert.Empty(tree.Nodes[0].Nodes[1].Nodes);
            // The deleted feature's package is selected, not the package below it.
            Assert.Same(tree.Nodes[0].Nodes[1], tree.SelectedNode);
            Assert.Same(GlobalConfig.Config.PackageItems[1], GlobalConfig.SelectedPackageItem);

            tree.SelectedNode = tree.Nodes[0].Nodes[2];
            var seen = Answer(Reply(DialogResult.OK));
            Call(form, "Delete");
            Assert.Contains("Package 'New Package #2' will be deleted.", seen[0]);
            // Deleting a package removes its whole folder, not just its node.
            Assert.False(Directory.Exists(Path.GetDirectoryName(item.Path)));
            Assert.Equal(new[] { "Quick Start Example", "New Package" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            // The last package's parent is selected, so there is nothing to build.
            Assert.Same(tree.Nodes[0], tree.SelectedNode);
            Assert.False(Get<ToolStripButton>(form, "toolStripButtonBuild").Enabled);
            // The example's Registry node is selected before closing, and the restart must restore
            // it.
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0].Nodes["Registry"];
            CloseMain(form);

            form = StartMain();
            Assert.Equal(new[] { "Quick Start Example", "New Package" }, GlobalConfig.Config.PackageItems.Select(p => p.Name));
            Assert.Equal("Registry", Tree(form).SelectedNode.Name);
            Assert.Equal("Quick Start Example", Tree(form).SelectedNode.Parent.Parent.Text);
            CloseMain(form);
        }

        [Fact]
        public void AnExportedPackageOpensUnderAUniqueNameAndAFailedLoadIsKept()
        {
            string dir = NewDataDir();
            var form = StartMain();
            var export = Path.Combine(dir, "export.xml");
            Dorsalin.Tools.SerializeTools.ClassToXMLFile(GlobalConfig.Config.PackageItems[0].Package, export);

            // The export has the same name as the example, so it is loaded as "Quick Start Example
            // #2" and selected.
            Call(form, "LoadPackageItem", new PackageItem { Path = export }, true, true);
            Assert.Equal("Quick Start Example #2", Tree(form).SelectedNode.Text);
            Assert.Equal(2, Tree(form).SelectedNode.Nodes[0].Nodes.Count > 0 ? 2 : 0);

            var broken = new PackageItem { Name = "Broken", Path = Path.Combine(dir, "missing.xml") };
            // A file that is not there leaves Package null and records a load state, and the item
            // is kept.
            Call(form, "LoadPackageItem", broken, false, false);
            Assert.Null(broken.Package);
            Assert.False(string.IsNullOrEmpty(broken.LoadState));
            CloseMain(form);
        }

        [Fact]
        public void OpenContainingFolderShowsThePackageFile()
        {
            string dir = NewDataDir();
            var form = StartMain();
            Tree(form).SelectedNode = Tree(form).Nodes[0].Nodes[0];
            Click(form, "openFolderInExplorerToolStripMenuItem_Click");
            var path = GlobalConfig.SelectedPackageItem.GetPackagePath();
            // The log appears after the program finishes, so this polls for up to five seconds
            // before reading it.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "stubs.log")); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains("/select," + path, File.ReadAllText(Path.Combine(dir, "stubs.log")));
            CloseMain(form);
        }
    }
}
