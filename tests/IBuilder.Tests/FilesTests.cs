/*
 * Tests the Files pane of a new custom package. It covers adding and renaming folders, adding
 * files and shortcuts, sorting and deleting rows, the scan filter, and reading icons from an
 * executable. OpenFiles prepares a fresh data folder and main window and selects the feature's
 * Files node. Node and FolderTree walk the pane's folder tree, and Rows and RowName read the
 * pane's private fileItems list by reflection. Most tests check the feature's DirItem objects
 * directly through the tree nodes' Tag. One test restarts the main form to check what was saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;
using IBuilder.PeTools;
using Xunit;
using static IBuilder.Tests.TestUtil;
using Shortcut = IBuilder.Data.Shortcut;

namespace IBuilder.Tests
{
    public class FilesTests
    {
        /// <summary>A new package (Ctrl+N) with its Files pane shown.</summary>
        static PaneFiles OpenFiles(out FormMain form)
        {
            NewDataDir();
            form = StartMain();
            Call(form, "NewCustom");
            var tree = Tree(form);
            tree.SelectedNode = tree.SelectedNode.Nodes[0].Nodes["Files"];
            var pane = (PaneFiles)Pane(form);
            // Processes pending window messages so that the pane has handled the selection before
            // the test uses it.
            Application.DoEvents();
            return pane;
        }

        static TreeView FolderTree(PaneFiles pane)
        {
            return Get<TreeView>(pane, "treeView1");
        }

        static TreeNode Node(PaneFiles pane, params string[] path)
        {
            // Starts at the tree's first root node and follows children by key. A name that is not
            // found yields null, so a later step throws.
            var node = FolderTree(pane).Nodes[0];
            foreach (var name in path)
                node = node.Nodes[name];
            return node;
        }

        /// <summary>Edits the node's label as a user does: types the name and presses Enter.</summary>
        public static void Rename(TreeNode node, string label)
        {
            node.BeginEdit();
            Application.DoEvents();
            // During BeginEdit the TreeView hosts a TextBox as the label editor. EndEdit(false)
            // then commits the typed text instead of cancelling it.
            node.TreeView.Controls.OfType<TextBox>().First().Text = label;
            node.EndEdit(false);
            Application.DoEvents();
        }

        static IList<object> Rows(PaneFiles pane)
        {
            // fileItems is private, and its row type is not public here, so RowName reads each
            // row's Name property by reflection.
            return Get<System.Collections.IList>(pane, "fileItems").Cast<object>().ToList();
        }

        static string RowName(object row)
        {
            return (string)row.GetType().GetProperty("Name").GetValue(row);
        }

        [Fact]
        public void FoldersAreAddedRenamedAndDeletedByTheRules()
        {
            FormMain form;
            var pane = OpenFiles(out form);
            var tree = FolderTree(pane);
            var menu = new ToolStripMenuItem();
            Call(pane, "AddSysFoldersMenu", menu);
            var offered = menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList();
            // ProgramFilesFolder is already in the tree, so only system folders that are not yet
            // present are offered.
            Assert.DoesNotContain("ProgramFilesFolder", offered);
            Assert.Contains("DesktopFolder", offered);
            Call(pane, "SysFolderMenuItem_Click", menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "DesktopFolder"), EventArgs.Empty);
            // The added folder becomes the feature's second top folder, after the one at index 0.
            Assert.Equal("DesktopFolder", GlobalConfig.SelectedFeature.DirItems[1].Name);

            tree.SelectedNode = Node(pane, "ProgramFilesFolder", "[ProductName]");
            Click(pane, "NewFolderMenuItem_Click");
            // The parent is selected again so the second new folder is created beside the first
            // rather than inside it.
            tree.SelectedNode = Node(pane, "ProgramFilesFolder", "[ProductName]");
            Click(pane, "NewFolderMenuItem_Click");
            var app = (DirItem)Node(pane, "ProgramFilesFolder", "[ProductName]").Tag;
            Assert.Equal(new[] { "New Folder #1", "New Folder #2" }, app.DirItems.Select(d => d.Name));

            // The root cannot be renamed, and its label stays Target Computer.
            Rename(tree.Nodes[0], "Computer");
            Assert.Equal("Target Computer", tree.Nodes[0].Text);
            // A system folder cannot take a name that is not a system folder name, but it can take
            // another one. After the rename, DesktopFolder is offered again and StartupFolder is
            // not.
            Rename(Node(pane, "DesktopFolder"), "MyFolder");
            Assert.Equal("DesktopFolder", GlobalConfig.SelectedFeature.DirItems[1].Name);
            Rename(Node(pane, "DesktopFolder"), "StartupFolder");
            Assert.Equal("StartupFolder", GlobalConfig.SelectedFeature.DirItems[1].Name);
            menu = new ToolStripMenuItem();
            Call(pane, "AddSysFoldersMenu", menu);
            offered = menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList();
            Assert.Contains("DesktopFolder", offered);
            Assert.DoesNotContain("StartupFolder", offered);
            var second = Node(pane, "ProgramFilesFolder", "[ProductName]").Nodes[1];
            // The name matches the first sibling except for case, so the rename is refused and the
            // folder keeps New Folder #2.
            Rename(second, "new folder #1");
            Assert.Equal("New Folder #2", app.DirItems[1].Name);
            // The slash is dropped from the new name, giving bin.
            Rename(second, "b/in");
            Assert.Equal("bin", app.DirItems[1].Name);

            tree.SelectedNode = second;
            // No keeps the folder, and Yes removes it from both the DirItem list and the tree.
            Answer(Reply(DialogResult.No));
            Click(pane, "DeleteFolderMenuItem_Click");
            Assert.Equal(2, app.DirItems.Count);
            Answer(Reply(DialogResult.Yes));
            Click(pane, "DeleteFolderMenuItem_Click");
            Assert.Equal(new[] { "New Folder #1" }, app.DirItems.Select(d => d.Name));
            Assert.Single(Node(pane, "ProgramFilesFolder", "[ProductName]").Nodes);
            CloseMain(form);
        }

        [Fact]
        public void AddedFilesListOnceAndAMissingSourceShowsTheWarning()
        {
            FormMain form;
            var pane = OpenFiles(out form);
            string dir = TempDir();
            string exe = NsisInstaller(dir, "tool");
            File.WriteAllText(Path.Combine(dir, "gone.txt"), "x");
            FolderTree(pane).SelectedNode = Node(pane, "ProgramFilesFolder", "[ProductName]");
            // The same exe is chosen twice but listed once. gone.txt is the second item, so the
            // total is 2.
            Answer(ChooseFile(exe));
            Click(pane, "AddFilesMenuItem_Click");
            Answer(ChooseFile(exe));
            Click(pane, "AddFilesMenuItem_Click");
            Answer(ChooseFile(Path.Combine(dir, "gone.txt")));
            Click(pane, "AddFilesMenuItem_Click");
            var app = (DirItem)FolderTree(pane).SelectedNode.Tag;
            Assert.Equal(2, app.FileItems.Count);

            // After the source is deleted, refreshing marks its row with the img_nofile image.
            File.Delete(Path.Combine(dir, "gone.txt"));
            Click(pane, "RefreshMenuItem_Click");
            var list = Get<ListView>(pane, "listView1");
            var images = Get<ImageList>(pane, "imageListView");
            var row = list.Items[0];
            // Expected columns: name, type File, size, an empty column and the full source path.
            // The size text is checked on its own by its KB suffix.
            Assert.Equal(new[] { "tool.exe", "File", new FileInfo(exe).Length.ToString().Length > 0 ? row.SubItems[2].Text : "", "", exe }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.EndsWith("KB", row.SubItems[2].Text);
            Assert.Equal(images.Images.IndexOfKey("img_nofile"), list.Items[1].ImageIndex);
            CloseMain(form);
        }

        [Fact]
        public void RowsSortBothWaysSelectAllDeleteAndShowTheirFolder()
        {
            FormMain form;
            var pane = OpenFiles(out form);
            string dir = TempDir();
            var app = (DirItem)Node(pane, "ProgramFilesFolder", "[ProductName]").Tag;
            foreach (var name in new[] { "b.txt", "a.txt", "c.txt" })
            {
                // Each file holds as many x's as the code of its first letter, so a.txt is 97
                // bytes, b.txt 98 and c.txt 99. Sorting by size therefore gives the same order as
                // sorting by name.
                File.WriteAllText(Path.Combine(dir, name), new string('x', name[0]));
                app.FileItems.Add(new FileItem { Path = Path.Combine(dir, name) });
            }
            FolderTree(pane).SelectedNode = Node(pane, "ProgramFilesFolder", "[ProductName]");
            var list = Get<Dorsalin.Controls.ListViewBase>(pane, "listView1");
            // The first click on a column sorts it ascending, and a second click on the same
            // column reverses it. Clicking the size column then starts ascending again: 97, 98, 99
            // gives a, b, c.
            Call(list, "OnColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, Rows(pane).Select(RowName));
            Call(list, "OnColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "c.txt", "b.txt", "a.txt" }, Rows(pane).Select(RowName));
            Call(list, "OnColumnClick", new ColumnClickEventArgs(2));
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, Rows(pane).Select(RowName));
            Assert.Equal("a.txt", list.Items[0].Text);

            // Ctrl+A on key-up selects every row.
            Call(pane, "listView1_KeyUp", list, new KeyEventArgs(Keys.Control | Keys.A));
            Assert.Equal(3, list.SelectedIndices.Count);
            list.SelectedIndices.Clear();
            // Row 1 of the sorted view is b.txt. Deleting it removes b.txt from FileItems, which
            // keep their own insertion order: b, a, c without b.
            list.SelectedIndices.Add(1);
            Click(pane, "DeleteFileMenuItem_Click");
            Assert.Equal(new[] { "b.txt", "a.txt", "c.txt" }.Where(n => n != "b.txt"), app.FileItems.Select(f => Path.GetFileName(f.Path)));

            list.SelectedIndices.Add(0);
            Click(pane, "OpenFileInExplorerMenuItem_Click");
            // The log file sits beside the path in STUBS_LOG. The poll waits up to 50 × 100 ms,
            // five seconds, because the program is started without waiting for it.
            string log = Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("STUBS_LOG")), "stubs.log");
            for (int i = 0; i < 50 && !File.Exists(log); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains("/select," + Path.Combine(dir, "a.txt"), File.ReadAllText(log));
            CloseMain(form);
        }

        [Fact]
        public void AShortcutTakesItsTargetIconAndEditsAndShowsABrokenTarget()
        {
            FormMain form;
            var pane = OpenFiles(out form);
            string dir = TempDir();
            // A second icon, so the exe's own icon is picked at index 1.
            string exe = NsisInstaller(dir, "app", "PEAddResource \"/usr/share/nsis/Contrib/Graphics/Icons/llama-blue.ico\" \"#Icon\" \"#200\"");
            var app = (DirItem)Node(pane, "ProgramFilesFolder", "[ProductName]").Tag;
            app.FileItems.Add(new FileItem { Path = exe });
            FolderTree(pane).SelectedNode = Node(pane, "ProgramFilesFolder", "[ProductName]");

            bool stayed = false;
            int icons = 0;
            // Three windows are answered in order: the shortcut dialog, the target picker opened
            // by buttonTarget, and the icon list opened by BrowseForIcon.
            var seen = Answer(f =>
            {
                Click(f, "buttonOK_Click");
                // OK before a target is chosen must leave the dialog open with DialogResult None.
                stayed = f.Visible && f.DialogResult == DialogResult.None;
                Click(f, "buttonTarget_Click");
                Get<TextBox>(f, "textBoxArguments").Text = "-go";
                Get<TextBox>(f, "textBoxComment").Text = "Starts the app";
                Call(f, "BrowseForIcon");
                Click(f, "buttonOK_Click");
            }, f =>
            {
                var tree = Get<TreeView>(f, "treeView1");
                // The first folder under the root is chosen, and its first file, app.exe, becomes
                // the target.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Get<ListView>(f, "listView1").Items[0].Selected = true;
                Click(f, "buttonOK_Click");
            }, f =>
            {
                var iconList = Get<ListView>(f, "listViewIcons");
                icons = iconList.Items.Count;
                iconList.Items[1].Selected = true;
                Click(f, "buttonOK_Click");
            });
            Click(pane, "NewShortcutMenuItem_Click");
            Assert.Equal(3, seen.Count);
            var shortcut = app.Shortcuts.Single();
            Assert.True(stayed);
            Assert.Equal(2, icons);
            Assert.Equal(1, shortcut.IconIndex);
            // The shortcut takes the target's file name without its extension, and its path is
            // given relative to the install folder.
            Assert.Equal("app", shortcut.Name);
            Assert.Equal(@"ProgramFilesFolder\[ProductName]\app.exe", shortcut.Path);
            Assert.Equal("-go", shortcut.Arguments);
            Assert.Equal("Starts the app", shortcut.Description);
            // Only the chosen icon index is kept, and no icon bytes are stored.
            Assert.Null(shortcut.IconBin);

            var list = Get<ListView>(pane, "listView1");
            var images = Get<ImageList>(pane, "imageListView");
            Assert.Equal(images.Images.IndexOfKey("img_shortcut"), list.Items[0].ImageIndex);
            list.SelectedIndices.Add(0);
            Answer(f => { Get<TextBox>(f, "textBoxName").Text = "Start"; Click(f, "buttonOK_Click"); });
            // A double-click opens the editor on the selected shortcut. Only the name is changed,
            // and the arguments and icon index must survive.
            Call(pane, "listView1_MouseDoubleClick", list, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.Equal("Start", shortcut.Name);
            Assert.Equal("-go", shortcut.Arguments);
            Assert.Equal(1, shortcut.IconIndex);

            // A shortcut whose target file has gone shows the img_shortcut_wrong image after a
            // refresh.
            File.Delete(exe);
            Click(pane, "RefreshMenuItem_Click");
            Assert.Equal(images.Images.IndexOfKey("img_shortcut_wrong"), list.Items[0].ImageIndex);
            CloseMain(form);
        }

        [Fact]
        public void TheScanFilterTakesAFolderAndTheFiltersAndFilesAreKept()
        {
            FormMain form;
            var pane = OpenFiles(out form);
            string dir = TempDir();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            var app = (DirItem)Node(pane, "ProgramFilesFolder", "[ProductName]").Tag;
            app.FileItems.Add(new FileItem { Path = Path.Combine(dir, "a.txt") });
            FolderTree(pane).SelectedNode = Node(pane, "ProgramFilesFolder", "[ProductName]");
            string filters = null;
            Answer(f => { filters = Get<TextBox>(f, "textBoxFileFilters").Text; Click(f, "buttonOK_Click"); });
            Click(pane, "AddtoScanFilterMenuItem_Click");
            // The dialog text starts with the first line of the default file filters and ends with
            // the selected folder's install path.
            Assert.EndsWith(@"ProgramFilesFolder\[ProductName]", filters.TrimEnd());
            Assert.StartsWith(Properties.Resources.ffilters.Split('\n')[0], filters);
            CloseMain(form);

            // After the restart, the edited file filters are kept, and the registry filters still
            // equal their defaults.
            form = StartMain();
            Assert.EndsWith(@"ProgramFilesFolder\[ProductName]", GlobalConfig.Config.FileFilters.TrimEnd());
            Assert.Equal(Properties.Resources.rfilters, GlobalConfig.Config.RegistryFilters);
            var package = GlobalConfig.Config.PackageItems.Last().Package;
            // The package maps an install path back to the source file it was added from.
            Assert.Equal(Path.Combine(dir, "a.txt"), package.Features[0].GetSourceFilePath(@"ProgramFilesFolder\[ProductName]\a.txt"));
            CloseMain(form);
        }

        [Fact]
        public void IconExtractorReadsTheIconOfAMakensisExe()
        {
            string exe = NsisInstaller(TempDir(), "app");
            var extractor = new IconExtractor(exe);
            Assert.True(extractor.Count > 0);
            var icon = extractor.GetIcon(0);
            Assert.True(icon.Width > 0);
            byte[] bytes = IconExtractor.IconToBytes(icon);
            // Icon bytes must load back as an icon of the same width.
            Assert.Equal(icon.Width, IconExtractor.BytesToIcon(bytes).Width);
            // The path is not expected to be a PE image, so the extractor must throw
            // BadImageFormatException.
            Assert.Throws<BadImageFormatException>(() => new IconExtractor(Path.Combine(Path.GetDirectoryName(exe), "..", Path.GetFileName(Path.GetTempFileName()))));
        }
    }
}
