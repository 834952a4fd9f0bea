/*
 * Shows a folder tree of an install layout next to a virtual file list, and lets the user edit
 * both. Each tree node below the root carries its DirItem in Tag, and every edit changes the
 * shared DirItem model first, then the tree node and the list view. Selecting a node rebuilds
 * fileItems through PopulateListView, and the virtual list view then reads rows from fileItems on
 * demand. Sorting and search also work on fileItems, so its order is the order the rows show in.
 */
using IBuilder.Data;
using IBuilder.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WinApiTools;
using Shortcut = IBuilder.Data.Shortcut;

namespace IBuilder
{
    internal class PaneFiles : Dorsalin.Controls.PaneBase
    {
        /// <summary>
        /// Top-level folders of the model, supplied by the caller and edited in place. The pane
        /// also uses this list as its key in GlobalConfig.toupdate.
        /// </summary>
        List<DirItem> diritems = null;
        /// <summary>
        /// Rows behind the virtual list view. Row i of the view is always fileItems[i], so the two
        /// must be rebuilt together.
        /// </summary>
        List<FItem> fileItems = new List<FItem>();
        /// <summary>
        /// Text of the tree root. GetSelectedKey strips it back off node paths.
        /// </summary>
        const string rootname = "Target Computer";

        public PaneFiles(List<DirItem> diritems)
        {
            this.diritems = diritems;
            InitializeComponent();
            // AddStrip cuts the strip into 16x16 images, the size InitializeComponent has just
            // set, so this must run after it. The root uses image 0 and folder nodes use image 1.
            imageListTree.Images.AddStrip(Properties.Resources.img_targetcomp);
        }

        private void PaneFiles_Load(object sender, EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Rebuilds the whole tree from diritems. Selecting the root raises AfterSelect with a null
        /// Tag, which empties the list view.
        /// </summary>
        void LoadData()
        {
            treeView1.Nodes.Clear();
            TreeNode rootNode = treeView1.Nodes.Add(rootname);
            GetFolders(diritems, rootNode);
            rootNode.Expand();
            treeView1.SelectedNode = rootNode;
        }

        private void PaneFiles_Enter(object sender, EventArgs e)
        {
            // Another part of the program flags a stale model by putting this pane's list into
            // GlobalConfig.toupdate. The flag is cleared before reloading, so each flag causes one
            // rebuild.
            if (GlobalConfig.toupdate.Contains(diritems))
            {
                GlobalConfig.toupdate.Remove(diritems);
                LoadData();
            }
        }

        /// <summary>
        /// Builds one node per DirItem, recursing into its children. Each node's key and text are
        /// the folder name, and the node keeps the DirItem so handlers can reach the model.
        /// </summary>
        void GetFolders(List<DirItem> dirs, TreeNode node)
        {
            foreach (DirItem d in dirs)
            {
                TreeNode newnode = node.Nodes.Add(d.Name, d.Name, 1, 1);
                newnode.Tag = d;
                GetFolders(d.DirItems, newnode);
            }
        }

        /// <summary>
        /// Checks an in-place rename before the tree accepts it. Empty labels are rejected, and the
        /// root is never renamed. A top-level node may only be renamed to a name in
        /// GlobalConfig.sysfolders.
        /// </summary>
        private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Label))
            {
                e.CancelEdit = true;
                return;
            }
            string name = e.Label.CleanupFileName();
            if (e.Node.Level == 0 || (e.Node.Level == 1 && !GlobalConfig.sysfolders.Contains(name)))
            {
                e.CancelEdit = true;
                return;
            }
            DirItem d = e.Node.Tag as DirItem;
            // Looks for a sibling with the new name, ignoring case. Top-level nodes have the root
            // (Tag null) as parent, so their siblings come from diritems. The folder itself also
            // matches, so a rename that only changes case is cancelled.
            DirItem ds = ((e.Node.Parent.Tag as DirItem)?.DirItems ?? diritems).Find(dsc => string.Compare(name, dsc.Name, true) == 0);
            if (ds == null)
            {
                d.Name = name;
                e.Node.Name = name;
                // A label the cleanup changed is replaced by the name stored.
                if (name != e.Label) { e.CancelEdit = true; e.Node.Text = name; }
            }
            else
            {
                e.CancelEdit = true;
                return;
            }


        }

        /// <summary>
        /// The root has no DirItem, so selecting it shows an empty list. Any other node fills the
        /// list and reports its path, without the root, as the status text.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            DirItem dir = (DirItem)e.Node.Tag;
            if (dir == null)
            {
                fileItems.Clear();
                listView1.VirtualListSize = 0;
                return;
            }
            PopulateListView(dir);
            GlobalConfig.SetStatus(GetSelectedKey());
        }

        /// <summary>
        /// On right-click, first selects the node under the pointer so the menu handlers, which all
        /// read SelectedNode, act on that node. Folder nodes get the full folder menu. The root or
        /// empty space gets only a menu for adding system folders.
        /// </summary>
        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point screenp = new Point(e.X, e.Y);
                TreeNode node = treeView1.GetNodeAt(screenp);
                treeView1.SelectedNode = node;
                ContextMenuStrip mcms = new ContextMenuStrip();
                mcms.RenderMode = ToolStripRenderMode.System;

                if (node != null && node.Tag != null && node.Level != 0)
                {
                    mcms.Items.Add("New Folder", Properties.Resources.img_new_folder, NewFolderMenuItem_Click);
                    mcms.Items.Add("New Shortcut..", Properties.Resources.img_shortcut, NewShortcutMenuItem_Click);
                    mcms.Items.Add("-");
                    mcms.Items.Add("Add Files..", Properties.Resources.img_files1, AddFilesMenuItem_Click);
                    mcms.Items.Add("Add Folder..", Properties.Resources.img_folder_browse, AddDirectoryMenuItem_Click);
                    mcms.Items.Add("-");
                    mcms.Items.Add("Delete", Properties.Resources.img_delete1, DeleteFolderMenuItem_Click);
                    // Rename and the repackager entries appear only below the top level.
                    if (node.Level > 1)
                        mcms.Items.Add("Rename", null, RenameFolderMenuItem_Click);

                    if (node.Level > 1)
                    {
                        mcms.Items.Add("-");
                        var menurepack = (ToolStripMenuItem)mcms.Items.Add("Repackager");
                        menurepack.DropDownItems.Add("Add Folder to scan filter...", null, AddtoScanFilterMenuItem_Click);
                        menurepack.DropDownItems.Add("Options...", null, RepackagerOptionsMenuItem_Click);
                    }

                    mcms.Items.Add("Refresh", Properties.Resources.img_Refresh, RefreshMenuItem_Click);

                    mcms.Show(treeView1, screenp);
                }
                else
                {
                    var menusysf = (ToolStripMenuItem)mcms.Items.Add("Add System Folder");
                    AddSysFoldersMenu(menusysf);
                    mcms.Show(treeView1, screenp);
                }
            }
        }

        /// <summary>
        /// Passing null opens the repackager options with no folder preset.
        /// </summary>
        private void RepackagerOptionsMenuItem_Click(object sender, EventArgs e)
        {
            FormRepackagerOptions frm = new FormRepackagerOptions(null);
            frm.ShowDialog();
        }

        private void AddtoScanFilterMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            DirItem d = treeView1.SelectedNode.Tag as DirItem;
            if (d == null)
                return;

            // The folder's path inside the selected feature is passed to the options form as the
            // folder to add to the scan filter.
            FormRepackagerOptions frm = new FormRepackagerOptions(GlobalConfig.SelectedFeature.GetDirPath(d));
            frm.ShowDialog();

        }

        private void RenameFolderMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            treeView1.SelectedNode.BeginEdit();
        }

        /// <summary>
        /// Removes the selected folder from the model and then from the tree after the user
        /// confirms. The list is emptied because it showed the deleted folder's contents.
        /// </summary>
        private void DeleteFolderMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            if (System.Windows.Forms.MessageBox.Show(Properties.Resources.msgDeleteSelectedItems, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                return;
            DirItem d = (DirItem)treeView1.SelectedNode.Tag;
            RemoveDirItem(diritems, d);
            treeView1.SelectedNode.Remove();

            treeView1.SelectedNode = null;

            listView1.VirtualListSize = 0;
            fileItems.Clear();
        }

        /// <summary>
        /// Depth-first search for the exact DirItem instance. The list is changed only just before
        /// returning, so the loop never goes on over a list it has changed.
        /// </summary>
        private void RemoveDirItem(List<DirItem> diritems, DirItem dir)
        {
            foreach (DirItem d in diritems)
            {
                if (d == dir)
                {
                    diritems.Remove(dir);
                    return;
                }
                RemoveDirItem(d.DirItems, dir);
            }
        }

        /// <summary>
        /// Picks the first free name "New Folder #n" among the children. Names are compared
        /// ignoring case, so children "New Folder #1" and "new folder #2" lead to "New Folder #3".
        /// The new folder is added to the model and the tree, then selected.
        /// </summary>
        private void NewFolderMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            DirItem parent = (DirItem)treeView1.SelectedNode.Tag;
            string name = "";
            int i = 1;

            while (true)
            {
                name = string.Format("New Folder #{0}", i);
                if (parent.DirItems.Find(d => string.Compare(name, d.Name, true) == 0) == null)
                    break;
                i++;
            }
            DirItem dir = new DirItem();
            dir.Name = name;
            parent.DirItems.Add(dir);
            TreeNode node = treeView1.SelectedNode.Nodes.Add(name, name, 1, 1);
            node.Tag = dir;
            treeView1.SelectedNode = node;
        }

        /// <summary>
        /// Offers only system folders that have no top-level node yet, checked by node key, in
        /// alphabetical order.
        /// </summary>
        void AddSysFoldersMenu(ToolStripMenuItem mi)
        {
            foreach (string f in GlobalConfig.sysfolders.OrderBy(f => f))
            {
                if (treeView1.Nodes[0].Nodes.Find(f, false).Length == 0)
                {
                    ToolStripItem mif = new ToolStripMenuItem(f, null, SysFolderMenuItem_Click);
                    mi.DropDownItems.Add(mif);
                }
            }
        }

        /// <summary>
        /// A system folder is always added at the top level, whatever node is selected.
        /// </summary>
        private void SysFolderMenuItem_Click(object sender, EventArgs e)
        {
            string name = ((ToolStripMenuItem)sender).Text;
            DirItem dir = new DirItem();
            dir.Name = name;
            diritems.Add(dir);
            TreeNode node = treeView1.Nodes[0].Nodes.Add(name, name, 1, 1);
            node.Tag = dir;
            treeView1.SelectedNode = node;
        }

        /// <summary>
        /// Rebuilds fileItems for one folder, shortcuts first and then files. The image list is
        /// cleared and refilled with three fixed images. This also drops the per-file icons that
        /// RetrieveVirtualItem cached under file names.
        /// </summary>
        void PopulateListView(DirItem dir)
        {
            fileItems.Clear();
            listView1.ResetSort();
            imageListView.Images.Clear();
            imageListView.Images.Add("img_nofile", Properties.Resources.img_file_warning);
            imageListView.Images.Add("img_shortcut", Properties.Resources.img_shortcut);
            imageListView.Images.Add("img_shortcut_wrong", Properties.Resources.img_shortcut_wrong);

            foreach (Shortcut shct in dir.Shortcuts)
            {
                FItem fi = new FItem();
                fi.Name = shct.Name;
                fi.Type = "Shortcut";
                fi.Size = "";
                fi.SourcePath = shct.Path;
                // A shortcut's target is resolved through the selected feature. An unresolved or
                // missing target gets the warning image.
                string path = GlobalConfig.SelectedFeature.GetSourceFilePath(shct.Path);
                if (path == null || !File.Exists(path))
                    fi.ImgIndex = imageListView.Images.IndexOfKey("img_shortcut_wrong");
                else
                    fi.ImgIndex = imageListView.Images.IndexOfKey("img_shortcut");
                fi.Tag = shct;
                fileItems.Add(fi);
            }

            // Entries marked IsFilter are not shown as files.
            foreach (FileItem file in dir.FileItems.Where(fi => !fi.IsFilter))
            {
                FileInfo fi = new FileInfo(file.Path);
                FItem fitem = new FItem();
                fitem.Tag = file;
                if (fi.Exists)
                {
                    Version fv = null;
                    // Failures while reading version info are ignored. A file with no readable
                    // version gets an empty Version column but sorts as 0.0.0.0.
                    try
                    {
                        Version.TryParse(FileVersionInfo.GetVersionInfo(fi.FullName).FileVersion, out fv);
                    }
                    catch (Exception)
                    {
                    }

                    if (fv == null)
                        fv = new Version(0, 0, 0, 0);
                    else
                        fitem.Version = fv.ToString();

                    fitem.Name = fi.Name;
                    fitem.Type = "File";
                    fitem.Size = fi.Length.ToFileSizeApi();
                    fitem.LSize = fi.Length;
                    fitem.CVersion = fv;
                    fitem.SourcePath = fi.FullName;
                }
                else
                {
                    fitem.Type = "File";
                    fitem.Name = Path.GetFileName(file.Path);
                    fitem.SourcePath = file.Path;
                    fitem.CVersion = new Version(0, 0, 0, 0);
                    fitem.ImgIndex = imageListView.Images.IndexOfKey("img_nofile");
                }

                fileItems.Add(fitem);

            }




            // Setting the virtual size tells the view how many rows to request from
            // RetrieveVirtualItem.
            listView1.VirtualListSize = fileItems.Count;
            listView1.Refresh();
        }

        /// <summary>
        /// Builds the view row for index e.ItemIndex on demand. The constructor gives image 0, the
        /// missing-file image, as the default. File icons are fetched from the shell once and
        /// cached in imageListView under the file name. Shortcut rows use the image chosen in
        /// PopulateListView.
        /// </summary>
        private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            FItem fi = fileItems[e.ItemIndex];
            System.Windows.Forms.ListViewItem lv = new System.Windows.Forms.ListViewItem(fi.Name, 0);
            lv.SubItems.Add(fi.Type);
            lv.SubItems.Add(fi.Size);
            lv.SubItems.Add(fi.Version);
            lv.SubItems.Add(fi.SourcePath);
            string name = fi.Name;
            if (fi.Type == "File")
            {
                if (!imageListView.Images.ContainsKey(name))
                {
                    Icon newIcon = null;
                    try
                    {
                        newIcon = IconTools.GetIconForFile(fi.SourcePath, ShellIconSize.SmallIcon);
                    }
                    catch (FileNotFoundException)
                    {
                        lv.ImageIndex = imageListView.Images.IndexOfKey("img_nofile");
                        lv.ForeColor = Color.SteelBlue;
                    }
                    catch (Exception)
                    {
                    }
                    if (newIcon != null)
                    {
                        imageListView.Images.Add(name, newIcon);
                        lv.ImageIndex = imageListView.Images.IndexOfKey(name);
                    }
                }
                else
                {
                    lv.ImageIndex = imageListView.Images.IndexOfKey(name);
                }
            }
            else
            {
                lv.ImageIndex = fi.ImgIndex;
            }

            e.Item = lv;

        }

        /// <summary>
        /// No menu is shown for the root or when no node is selected. With no rows selected the
        /// menu offers folder actions. With one row selected it offers a row action based on the
        /// row's type, and Delete is offered for any selection.
        /// </summary>
        private void listView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            if (treeView1.SelectedNode.Level == 0)
                return;
            if (e.Button == MouseButtons.Right)
            {
                ContextMenuStrip mcms = new ContextMenuStrip();
                mcms.RenderMode = ToolStripRenderMode.System;
                if (listView1.SelectedIndices.Count == 0)
                {
                    mcms.Items.Add("New Folder", Properties.Resources.img_new_folder, NewFolderMenuItem_Click);
                    mcms.Items.Add("New Shortcut..", Properties.Resources.img_shortcut, NewShortcutMenuItem_Click);
                    mcms.Items.Add("-");
                    mcms.Items.Add("Add Files..", Properties.Resources.img_files1, AddFilesMenuItem_Click);
                    mcms.Items.Add("Add Folder..", Properties.Resources.img_folder_browse, AddDirectoryMenuItem_Click);
                    mcms.Items.Add("-");
                    mcms.Items.Add("Refresh", Properties.Resources.img_Refresh, RefreshMenuItem_Click);

                }
                else
                {
                    if (listView1.SelectedIndices.Count == 1)
                    {
                        if (fileItems[listView1.SelectedIndices[0]].Type == "Shortcut")
                            mcms.Items.Add("Edit", null, EditShortcutMenuItem_Click);
                        else
                            mcms.Items.Add("Open file location..", null, OpenFileInExplorerMenuItem_Click);
                        mcms.Items.Add("-");
                    }

                    mcms.Items.Add("Delete", Properties.Resources.img_delete1, DeleteFileMenuItem_Click);

                }

                mcms.Show(listView1, e.Location);
            }
        }

        private void RefreshMenuItem_Click(object sender, EventArgs e)
        {
            RefreshSelectedNode();
        }

        /// <summary>
        /// Adds each chosen file unless the folder already lists it, comparing paths ignoring case.
        /// Re-adding C:\A\x.dll as c:\a\X.DLL changes nothing.
        /// </summary>
        private void AddFilesMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            DirItem dir = (DirItem)treeView1.SelectedNode.Tag;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select files";
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.Cancel)
                return;
            foreach (string file in openFileDialog.FileNames)
            {
                if (dir.FileItems.Find(fi => string.Compare(fi.Path, file, true) == 0) == null)
                    dir.FileItems.Add(new FileItem() { Path = file });
            }
            PopulateListView(dir);
        }

        private void AddDirectoryMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            // The folder chosen here is imported into the selected DirItem only after
            // FormIncludeDir is confirmed. The node's children are then rebuilt from
            // dirsel.DirItems so the tree matches the model.
            DirItem dirsel = (DirItem)treeView1.SelectedNode.Tag;
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
            openFileDialog.InitialDirectory = @"C:\Users";
            openFileDialog.IsFolderPicker = true;
            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                FormIncludeDir frm = new FormIncludeDir(openFileDialog.FileName);
                if (frm.ShowDialog() != DialogResult.OK)
                    return;

                GlobalConfig.SelectedFeature.ImportDir(dirsel, openFileDialog.FileName);
                treeView1.SelectedNode.Nodes.Clear();
                GetFolders(dirsel.DirItems, treeView1.SelectedNode);
                PopulateListView(dirsel);

            }

        }

        private void OpenFileInExplorerMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            if (listView1.SelectedIndices.Count == 1)
            {
                try
                {
                    string file = fileItems[listView1.SelectedIndices[0]].SourcePath;
                    ShowSelectedInExplorer.FilesOrFolders(new[] { file });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Files", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Removes each selected row's model object from the folder, by its type, using the Tag set
        /// in PopulateListView. fileItems is not changed during the loop, so the selected indices
        /// stay valid until the list is rebuilt.
        /// </summary>
        void DeleteFileMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            DirItem dir = (DirItem)treeView1.SelectedNode.Tag;
            foreach (int i in listView1.SelectedIndices)
            {

                object delo = fileItems[i].Tag;

                if (delo is FileItem)
                    dir.FileItems.Remove((FileItem)delo);
                else if (delo is Shortcut)
                    dir.Shortcuts.Remove((Shortcut)delo);
            }
            listView1.SelectedIndices.Clear();
            PopulateListView(dir);
        }

        /// <summary>
        /// The form's NewShortcut is added to the selected folder only when the dialog returns OK.
        /// </summary>
        void NewShortcutMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode == null)
                return;
            FormShortcut frm = new FormShortcut(null);
            if (frm.ShowDialog() != DialogResult.OK)
                return;
            ((DirItem)treeView1.SelectedNode.Tag).Shortcuts.Add(frm.NewShortcut);
            RefreshSelectedNode();
        }

        /// <summary>
        /// Opens the form on the selected row's Shortcut. After OK the list is rebuilt from the
        /// folder's data.
        /// </summary>
        void EditShortcutMenuItem_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedIndices.Count != 1)
                return;
            Shortcut sct = fileItems[listView1.SelectedIndices[0]].Tag as Shortcut;
            if (sct == null)
                return;
            FormShortcut frm = new FormShortcut(sct);
            if (frm.ShowDialog() != DialogResult.OK)
                return;
            RefreshSelectedNode();
        }

        private void PaneFiles_Validated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the list for the selected folder. It does nothing when there is no selection or
        /// the root is selected.
        /// </summary>
        void RefreshSelectedNode()
        {
            if (treeView1.SelectedNode == null)
                return;
            DirItem dir = (DirItem)treeView1.SelectedNode.Tag;
            if (dir == null)
                return;
            PopulateListView(dir);
        }

        private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (listView1.SelectedIndices.Count != 1)
                return;
            // A double-click only edits shortcut rows. Null arguments are enough because
            // EditShortcutMenuItem_Click reads only the selection.
            if (fileItems[listView1.SelectedIndices[0]].Tag is Shortcut)
                EditShortcutMenuItem_Click(null, null);
        }

        /// <summary>
        /// Type-ahead search returns the first row whose name starts with the typed text, ignoring
        /// case. If no row matches, FindIndex gives -1.
        /// </summary>
        private void listView1_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
        {
            e.Index = fileItems.FindIndex(f => f.Name.StartsWith(e.Text, StringComparison.OrdinalIgnoreCase));
        }

        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Reorders fileItems itself, so row indices, and the Tag objects behind them, follow
            // the new order.
            fileItems.Sort(new FileItemComparer(e.Column, listView1.Sorting));
        }

        /// <summary>
        /// Orders rows by the clicked column. Column 2 compares LSize, not the formatted size text,
        /// and column 3 compares CVersion, not the version text.
        /// </summary>
        class FileItemComparer : IComparer<FItem>
        {
            int ncol;
            SortOrder order;
            public FileItemComparer(int ncol, SortOrder order)
            {
                this.ncol = ncol;
                this.order = order;
            }
            public int Compare(FItem x, FItem y)
            {
                // A column number outside 0 to 4 gives -1 for every pair.
                int res = -1;
                switch (ncol)
                {
                    case 0:
                        res = x.Name.CompareTo(y.Name);
                        break;
                    case 1:
                        res = x.Type.CompareTo(y.Type);
                        break;
                    case 2:
                        res = x.LSize.CompareTo(y.LSize);
                        break;
                    case 3:
                        res = Comparer<Version>.Default.Compare(x.CVersion, y.CVersion);
                        break;
                    case 4:
                        res = x.SourcePath.CompareTo(y.SourcePath);
                        break;
                }
                // Descending order flips the sign. Sizes 10 and 20 give -1 ascending and 1
                // descending.
                if (order == SortOrder.Descending)
                    res *= -1;
                return res;
            }
        }

        /// <summary>
        /// Collapsing the root is always cancelled, so top-level folders stay visible.
        /// </summary>
        private void treeView1_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Level == 0)
                e.Cancel = true;
        }

        /// <summary>
        /// Uses the tree's backslash path without the root prefix. "Target Computer\Folder\Sub"
        /// becomes "Folder\Sub". The root alone has no trailing backslash, so it stays "Target
        /// Computer".
        /// </summary>
        string GetSelectedKey()
        {
            if (treeView1.SelectedNode == null)
                return null;
            return treeView1.SelectedNode.FullPath.Replace(rootname + "\\", "");
        }

        /// <summary>
        /// One list row. Tag holds the FileItem or Shortcut it came from, and Type ("File" or
        /// "Shortcut") picks how rows are drawn and which menu entries appear. LSize and CVersion
        /// exist for sorting. ImgIndex is used only for shortcut rows.
        /// </summary>
        class FItem
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public string Size { get; set; }
            public long LSize { get; set; }
            public string Version { get; set; }
            public Version CVersion { get; set; }
            public string Path { get; set; }
            public string SourcePath { get; set; }
            public int ImgIndex { get; set; }
            public object Tag { get; set; }
        }

        private void listView1_KeyUp(object sender, KeyEventArgs e)
        {

            // Ctrl+A selects every row through the list view's own helper.
            if (e.Control && e.KeyCode == Keys.A)
                listView1.SelectAllItems();
        }

        private IContainer components = null;
        private ImageList imageListTree;
        private ImageList imageListView;
        private SplitContainer splitContainer1;
        private TreeView treeView1;
        private Dorsalin.Controls.ListViewBase listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout of the split view, with the tree on the left and the detail list on the right.
        /// The list runs in virtual mode, so it holds no items and asks the handlers wired here for
        /// each row. The tree allows in-place label editing, which treeView1_AfterLabelEdit checks.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.imageListTree = new ImageList(this.components);
            this.imageListView = new ImageList(this.components);
            this.splitContainer1 = new SplitContainer();
            this.treeView1 = new TreeView();
            this.listView1 = new Dorsalin.Controls.ListViewBase();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.columnHeader5 = new ColumnHeader();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            //
            // imageListTree
            //
            this.imageListTree.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListTree.ImageSize = new Size(16, 16);
            this.imageListTree.TransparentColor = Color.Magenta;
            //
            // imageListView
            //
            this.imageListView.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListView.ImageSize = new Size(16, 16);
            this.imageListView.TransparentColor = Color.Magenta;
            //
            // splitContainer1
            //
            this.splitContainer1.BackColor = SystemColors.ButtonFace;
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.BackColor = SystemColors.Window;
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel1.Padding = new Padding(10, 10, 0, 0);
            this.splitContainer1.Panel2.Controls.Add(this.listView1);
            this.splitContainer1.Size = new Size(800, 500);
            this.splitContainer1.SplitterDistance = 210;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 1;
            //
            // treeView1
            //
            this.treeView1.BorderStyle = BorderStyle.None;
            this.treeView1.Dock = DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageListTree;
            this.treeView1.Indent = 20;
            this.treeView1.ItemHeight = 20;
            this.treeView1.LabelEdit = true;
            this.treeView1.Location = new Point(10, 10);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.ShowLines = false;
            this.treeView1.ShowRootLines = false;
            this.treeView1.Size = new Size(200, 490);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterLabelEdit += new NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
            this.treeView1.BeforeCollapse += new TreeViewCancelEventHandler(this.treeView1_BeforeCollapse);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.MouseUp += new MouseEventHandler(this.treeView1_MouseUp);
            //
            // listView1
            //
            this.listView1.BorderStyle = BorderStyle.None;
            this.listView1.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.insorting = false;
            this.listView1.Location = new Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.SelectionBlocked = false;
            this.listView1.Size = new Size(585, 500);
            this.listView1.SmallImageList = this.imageListView;
            this.listView1.sortedColumn = 0;
            this.listView1.TabIndex = 0;
            this.listView1.ThreeStateSorting = false;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.listView1.VirtualMode = true;
            this.listView1.ColumnClick += new ColumnClickEventHandler(this.listView1_ColumnClick);
            this.listView1.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.listView1_RetrieveVirtualItem);
            this.listView1.SearchForVirtualItem += new SearchForVirtualItemEventHandler(this.listView1_SearchForVirtualItem);
            this.listView1.KeyUp += new KeyEventHandler(this.listView1_KeyUp);
            this.listView1.MouseDoubleClick += new MouseEventHandler(this.listView1_MouseDoubleClick);
            this.listView1.MouseUp += new MouseEventHandler(this.listView1_MouseUp);
            //
            // columnHeader1
            //
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 157;
            //
            // columnHeader2
            //
            this.columnHeader2.Text = "Type";
            this.columnHeader2.Width = 73;
            //
            // columnHeader3
            //
            this.columnHeader3.Text = "Size";
            this.columnHeader3.Width = 90;
            //
            // columnHeader4
            //
            this.columnHeader4.Text = "Version";
            this.columnHeader4.Width = 75;
            //
            // columnHeader5
            //
            this.columnHeader5.Text = "Source path";
            this.columnHeader5.Width = 181;
            //
            // PaneFiles
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "PaneFiles";
            this.Size = new Size(800, 500);
            this.Load += new EventHandler(this.PaneFiles_Load);
            this.Enter += new EventHandler(this.PaneFiles_Enter);
            this.Validated += new EventHandler(this.PaneFiles_Validated);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
