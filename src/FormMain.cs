/*
 * Main window of a package-authoring tool. A tree on the left mirrors
 * GlobalConfig.Config.PackageItems as a root, then packages, then features, then fixed Files,
 * Registry and Actions nodes. Selecting a node shows an editor pane on the right whose Tag is the
 * same object as the node's Tag. Node Names decide which pane, toolbar state and menu entries
 * appear. Each selection is copied into GlobalConfig's selected package and feature fields, which
 * Build, Delete, export and the wizard read, and moving away from a package saves it. The selected
 * node is stored as a depth-first index when the form closes and restored on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Dorsalin.Tools;
using IBuilder.Data;
using IBuilder.Data.Config;
using IBuilder.Properties;
using IBuilder.Tools;

namespace IBuilder
{
    public class FormMain : Form
    {
        private IContainer components;
        private MenuStrip menuStrip1;
        private StatusStrip statusStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private SplitContainer splitContainer1;
        private TreeView treeView1;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem installedAppsToolStripMenuItem;
        private ContextMenuStrip contextMenuTree;
        private ToolStripMenuItem newFeatureToolStripMenuItem;
        private ToolStripMenuItem buildPackageToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ContextMenuStrip contextMenuTreeRoot;
        private ToolStripMenuItem addNewPackageToolStripMenuItem;
        private ToolStripMenuItem repackagerOptionsToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem viewHelpToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem openPackageToolStripMenuItem;
        private ToolStripMenuItem savePackageAsToolStripMenuItem;
        private ToolStripMenuItem openFolderInExplorerToolStripMenuItem;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripMenuItem repackagerToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem scriptRecorderToolStripMenuItem;
        private ToolStripMenuItem actionToolStripMenuItem;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButtonNewPackage;
        private ToolStripButton toolStripButtonBuild;
        private ToolStripButton toolStripButtonDelete;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButtonOpenPackage;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripButtonInstApps;
        private ToolStripButton toolStripButtonHelp;
        private ToolStripSeparator toolStripSeparator6;

        /// <summary>
        /// Image order matters: LoadData and LoadFeature use index 0 for packages, 1 for features,
        /// 2 for Files, 3 for Registry, 4 for install actions, 5 for uninstall actions and 6 for
        /// the root node.
        /// </summary>
        ImageList imgListTree = new ImageList();
        /// <summary>
        /// Stays true until FormMain_Load has built the tree. While it is true, SelectPane does not
        /// prompt about packages that failed to load during the startup restore of the selection.
        /// </summary>
        bool loading = true;

        public FormMain()
        {
            InitializeComponent();

            // Appends a suffix to the title that the designer code has already set.
            this.Text += " " + "(evaluation version)";

            imgListTree.ColorDepth = ColorDepth.Depth32Bit;
            imgListTree.Images.Add(Resources.img_package1);
            imgListTree.Images.Add(Resources.img_feature1);
            imgListTree.Images.Add(Resources.img_files1);
            imgListTree.Images.Add(Resources.img_registry);
            imgListTree.Images.Add(Resources.img_install);
            imgListTree.Images.Add(Resources.img_uninstall);
            imgListTree.Images.Add(Resources.img_package_folder);
            treeView1.ImageList = imgListTree;
        }

        void FormMain_Load(object sender, EventArgs e)
        {
            // The config must be loaded before LoadData, because the tree is built from
            // Config.PackageItems. The loading flag is cleared only after the tree exists, so
            // selections made during the restore raise no dialogs.
            GlobalConfig.LoadConfig();
            GlobalConfig.FormMain = this;
            LoadData();
            loading = false;
        }

        /// <summary>
        /// With empty text, shows the selected node's path relative to the root. For example, root
        /// "Packages" and node "Packages\App\Feature 1" give "App\Feature 1". With no selection the
        /// label is cleared, and non-empty text is shown as given.
        /// </summary>
        internal void SetStatus(string stext)
        {
            var node = treeView1.SelectedNode;
            string str = "";
            if (node != null)
            {
                str = node.FullPath.Replace(treeView1.Nodes[0].FullPath + "\\", "");
            }
            if (string.IsNullOrEmpty(stext))
            {
                toolStripStatusLabel1.Text = str;
            }
            else
            {
                toolStripStatusLabel1.Text = stext;
            }

            // Repaints the strip now instead of waiting for the next message loop pass.
            statusStrip1.Refresh();
        }

        /// <summary>
        /// Builds the root node and its PaneRoot first. Both share the same Tag, the package list,
        /// so SelectPane later finds this pane by reference instead of creating one.
        /// </summary>
        void LoadData()
        {
            var npackages = treeView1.Nodes.Add("Packages", "Packages");
            npackages.ImageIndex = npackages.SelectedImageIndex = 6;
            PaneRoot paneRoot = new PaneRoot();
            npackages.Tag =
                paneRoot.Tag = GlobalConfig.Config.PackageItems;
            splitContainer1.Panel2.Controls.Add(paneRoot);

            foreach (PackageItem itm in GlobalConfig.Config.PackageItems)
            {
                LoadPackageItem(itm);
            }

            // A saved index of 0 is the root itself, since root is the first node in the
            // depth-first count, so the root is only expanded.
            if (GlobalConfig.Config.SelectedNode == 0)
            {
                npackages.Expand();
            }
            else
            {
                int idx = 0;
                // Setting SelectedNode inside this call raises AfterSelect, which runs the normal
                // pane selection while the loading flag is still set.
                SelectNodeByIndex(treeView1.Nodes, GlobalConfig.Config.SelectedNode, ref idx);
                // If the restored node is a package that failed to load, the selection falls back
                // to the root, so no empty package stays selected.
                if (treeView1.SelectedNode != null && treeView1.SelectedNode.Tag is PackageItem && ((PackageItem)treeView1.SelectedNode.Tag).Package == null)
                {
                    treeView1.SelectedNode = treeView1.Nodes[0];
                }
            }
            
            //Expand the example package for new users only
            if (GlobalConfig.Config.PackageItems.Count == 1 && GlobalConfig.Config.PackageItems[0].Name == "Quick Start Example")
            {
                npackages.Nodes[0].Expand();
            }
        }

        /// <summary>
        /// The tree node is added and tagged before loading, so a package that fails to load still
        /// appears in the list. Its exception message is kept in LoadState and shown later by
        /// SelectPane.
        /// </summary>
        void LoadPackageItem(PackageItem pkgitem, bool selectandexpand = false, bool import = false)
        {
            var npackages = treeView1.Nodes["Packages"];
            var npackage = npackages.Nodes.Add("Package", pkgitem.Name);
            npackage.ImageIndex = npackage.SelectedImageIndex = 0;
            npackage.Tag = pkgitem;

            try
            {
                pkgitem.LoadPackage();
            }
            catch (Exception ex)
            {
                pkgitem.LoadState = ex.Message;
            }

            var package = pkgitem.Package;
            if (package == null)
            {
                return;
            }
            // On import the package is renamed through NewPackageName, so an opened file does not
            // clash with an existing name. The node text then switches from the item name to the
            // package name.
            if (import)
            {
                package.Name = GlobalConfig.Config.NewPackageName(package.Name, package);
            }
            npackage.Text = package.Name;
            foreach (FeatureItem feature in package.Features)
            {
                LoadFeature(npackage, feature);
            }
            npackages.Expand();
            if (selectandexpand)
            {
                npackage.Expand();
                treeView1.SelectedNode = npackage;
            }
        }

        /// <summary>
        /// Order matters here. Globals are updated first, which also saves the package being left.
        /// Then the pane is shown, and finally the toolbar and status label are refreshed for the
        /// new node.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var node = treeView1.SelectedNode;

            SetGlobalSelectedItem(node);

            SelectPane(node);
                         
            BuildToolbar();

            SetStatus("");
        }

        /// <summary>
        /// Walks from the node up to the root, so selecting Files under a feature sets both the
        /// feature and its package. All three globals are cleared first, so selecting the root
        /// leaves them null.
        /// </summary>
        private static void SetGlobalSelectedItem(TreeNode node)
        {
            var selectedPkgItem = GlobalConfig.SelectedPackageItem;

            GlobalConfig.SelectedPackageItem = null;
            GlobalConfig.SelectedPackage = null;
            GlobalConfig.SelectedFeature = null;
            for (; node != null; node = node.Parent)
            {
                if (node.Tag is PackageItem)
                {
                    GlobalConfig.SelectedPackageItem = (PackageItem)node.Tag;
                    GlobalConfig.SelectedPackage = ((PackageItem)node.Tag).Package;
                }
                else if (node.Tag is FeatureItem)
                {
                    GlobalConfig.SelectedFeature = (FeatureItem)node.Tag;
                }
            }

            // save changes, also when the root is selected
            if (selectedPkgItem != null && selectedPkgItem != GlobalConfig.SelectedPackageItem)
            {
                selectedPkgItem.SavePackage();
            }
        }

        /// <summary>
        /// Adds a feature node with four fixed children whose Tags are the feature's own lists, so
        /// each pane edits those lists in place. The child Names are matched by SelectPane and
        /// BuildActionsMenu, and New looks up the Files and InstallActions nodes by these keys.
        /// </summary>
        void LoadFeature(TreeNode npackage, FeatureItem feature, bool expand = false)
        {
            var nfeature = npackage.Nodes.Add("Feature", feature.Name);
            nfeature.ImageIndex = nfeature.SelectedImageIndex = 1;
            nfeature.Tag = feature;
            TreeNode ndirs = nfeature.Nodes.Add("Files", "Files");
            ndirs.ImageIndex = ndirs.SelectedImageIndex = 2;
            ndirs.Tag = feature.DirItems;
            TreeNode nreg = nfeature.Nodes.Add("Registry", "Registry");
            nreg.ImageIndex = nreg.SelectedImageIndex = 3;
            nreg.Tag = feature.RegKeyItems;
            TreeNode ninststeps = nfeature.Nodes.Add("InstallActions", "Actions on Install");
            ninststeps.ImageIndex = ninststeps.SelectedImageIndex = 4;
            ninststeps.Tag = feature.IntActionsOnInstall;
            TreeNode nuninststeps = nfeature.Nodes.Add("UninstallActions", "Actions on Uninstall");
            nuninststeps.ImageIndex = nuninststeps.SelectedImageIndex = 5;
            nuninststeps.Tag = feature.IntActionsOnUninstall;

            if (expand)
            {
                treeView1.SelectedNode = nfeature;
                nfeature.Expand();
            }
        }

        /// <summary>
        /// Panes are created once per data object and then reused. An existing pane is found by
        /// reference equality between its Tag and the node's Tag, and is brought to the front.
        /// </summary>
        void SelectPane(TreeNode node)
        {
            foreach (Control c in splitContainer1.Panel2.Controls)
            {
                if (c.Tag == node.Tag)
                {
                    c.BringToFront();
                    c.Select();
                    this.ActiveControl = c;
                    return;
                }
            }

            Control cpanel = null;

            // A node whose Name matches no case, or a package that failed during loading, adds no
            // pane and leaves the current one in front.
            switch (node.Name)
            {
                case "Package":
                    var pkgitem = node.Tag as PackageItem;
                    // After startup, selecting a package that failed to load offers to drop it
                    // from the list. Either way, selection returns to the root and no pane is
                    // made.
                    if (!loading && pkgitem.Package == null)
                    {
                        if (pkgitem.Package == null)
                        {
                            if(MessageBox.Show(string.Format("Failed to load {1}. {0}. Remove {1} from list?", pkgitem.LoadState, pkgitem.Name), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                            {
                                GlobalConfig.Config.PackageItems.Remove(pkgitem);
                                node.Remove();
                            }
                            treeView1.SelectedNode = treeView1.Nodes[0];
                            return;
                        }
                    }
                    if (pkgitem.Package == null)
                    {
                        break;
                    }

                    cpanel = new PanePackage(pkgitem.Package, node);
                    cpanel.Tag = node.Tag;
                    splitContainer1.Panel2.Controls.Add(cpanel);
                    break;
                case "Feature":
                    var feature = node.Tag as FeatureItem;
                    // The feature pane also needs the owning package, taken from the parent node's
                    // Tag.
                    cpanel = new PaneFeature((node.Parent.Tag as PackageItem).Package, feature, node);
                    cpanel.Tag = node.Tag;
                    splitContainer1.Panel2.Controls.Add(cpanel);
                    break;
                case "Files":
                    cpanel = new PaneFiles(node.Tag as List<DirItem>);
                    cpanel.Tag = node.Tag;
                    splitContainer1.Panel2.Controls.Add(cpanel);
                    break;
                case "Registry":
                    cpanel = new PaneRegistry(node.Tag as List<RegKeyItem>);
                    cpanel.Tag = node.Tag;
                    splitContainer1.Panel2.Controls.Add(cpanel);
                    break;
                case "InstallActions":
                    cpanel = new PaneActions(node.Tag as List<IntAction>, true);
                    cpanel.Tag = node.Tag;
                    splitContainer1.Panel2.Controls.Add(cpanel);
                    break;
                case "UninstallActions":
                    cpanel = new PaneActions(node.Tag as List<IntAction>, false);
                    cpanel.Tag = node.Tag;
                    splitContainer1.Panel2.Controls.Add(cpanel);
                    break;
            }

            if (cpanel != null)
            {
                cpanel.BringToFront();
                cpanel.Select();
                this.ActiveControl = cpanel;
            }
        }

        private void toolStripButtonBuild_Click(object sender, EventArgs e)
        {
            Build();
        }

        /// <summary>
        /// Opens the wizard with the currently selected package. New then decides from the wizard
        /// result whether a package or a feature was created.
        /// </summary>
        public void NewFeature()
        {
            if (treeView1.SelectedNode == null)
            {
                return;
            }
            var pkg = GlobalConfig.SelectedPackage;

            New(pkg, WizardNewPackage.WizardMode.Default);
        }

        /// <summary>
        /// Gives the example fresh identifiers. The "B" format wraps a GUID in braces, and ToUpper
        /// makes it uppercase. The language comes from the current culture name, such as "en-US",
        /// and the name is made unique. The package file is saved before the tree node is built,
        /// and the config is saved last.
        /// </summary>
        public void NewExample(Package package)
        {
            package.Id = Guid.NewGuid().ToString("B").ToUpper();
            package.UpgradeCode = Guid.NewGuid().ToString("B").ToUpper();
            package.Language = Thread.CurrentThread.CurrentCulture.Name;
            package.Name = GlobalConfig.Config.NewPackageName(package.Name, null);
            
            var pkgItem = new PackageItem(package.Name, package);
            
            GlobalConfig.Config.PackageItems.Add(pkgItem);
            pkgItem.SavePackage();

            LoadPackageItem(pkgItem);
            treeView1.SelectedNode = FindNode(treeView1.Nodes[0], pkgItem);
            if (treeView1.SelectedNode != null)
                treeView1.SelectedNode.ExpandAll();

            GlobalConfig.SaveConfig(false);
        }

        /// <summary>
        /// Creates a package without the wizard: one feature whose files start at a
        /// ProgramFilesFolder directory with a "[ProductName]" subfolder. The bracketed text is
        /// stored as written. Ctrl+N reaches this method through FormMain_KeyUp.
        /// </summary>
        public void NewCustom()
        {
            Package package = new Package();
            package.Name = "New Package";
            package.Name = GlobalConfig.Config.NewPackageName(package.Name, package);
            package.Description = "This setup package will Install [ProductName] version [ProductVersion]";
            var feature = new FeatureItem(); feature.Name = "New Feature"; package.Features.Add(feature);
            var dirsc = new DirItem("ProgramFilesFolder");
            dirsc.DirItems.Add(new DirItem("[ProductName]"));
            feature.DirItems.Add(dirsc);

            PackageItem pkgItem = new PackageItem(package.Name, package);

            GlobalConfig.Config.PackageItems.Add(pkgItem);
            pkgItem.SavePackage();

            LoadPackageItem(pkgItem);
            treeView1.SelectedNode = FindNode(treeView1.Nodes[0], pkgItem);
            if (treeView1.SelectedNode != null)
                treeView1.SelectedNode.ExpandAll();

            GlobalConfig.SaveConfig(false);
        }

        /// <summary>
        /// Shows the wizard and does nothing on cancel. The config is saved once right after OK and
        /// again after the tree is updated.
        /// </summary>
        public void New(Package pkg = null, WizardNewPackage.WizardMode wizardMode = WizardNewPackage.WizardMode.Default)
        {
            var wizForm = new WizardNewPackage(pkg, wizardMode);
            DialogResult dr = wizForm.ShowDialog();
            if (dr != DialogResult.OK)
                return;

            GlobalConfig.SaveConfig(false);
            if (wizForm.NewPackage)
            {
                PackageItem pkgItem = new PackageItem(wizForm.Package.Name, wizForm.Package);
                GlobalConfig.Config.PackageItems.Add(pkgItem);
                pkgItem.SavePackage();

                LoadPackageItem(pkgItem);
                treeView1.SelectedNode = FindNode(treeView1.Nodes[0], pkgItem);
                if (treeView1.SelectedNode != null)
                    treeView1.SelectedNode.ExpandAll();

                // Script and Silent creations land on the first feature's install actions, and
                // other methods land on its Files node. Nodes[0] is the first feature under the
                // new package node.
                if (wizForm.CMethod == WizardNewPackage.CreateMethod.Script || wizForm.CMethod == WizardNewPackage.CreateMethod.Silent)
                {
                    treeView1.SelectedNode = treeView1.SelectedNode.Nodes[0].Nodes["InstallActions"];
                }
                else
                {
                    treeView1.SelectedNode = treeView1.SelectedNode.Nodes[0].Nodes["Files"];
                }
            }
            else
            {
                // Adding a feature places it under the node of the selected package, selects it,
                // and then moves to one of its child nodes by the same rule as for packages.
                var npackage = FindNode(treeView1.Nodes[0], GlobalConfig.SelectedPackageItem);
                LoadFeature(npackage, wizForm.Feature, true);
                treeView1.SelectedNode = FindNode(npackage, wizForm.Feature);
                if (treeView1.SelectedNode != null)
                    treeView1.SelectedNode.ExpandAll();

                if (wizForm.CMethod == WizardNewPackage.CreateMethod.Script || wizForm.CMethod == WizardNewPackage.CreateMethod.Silent)
                {
                    treeView1.SelectedNode = treeView1.SelectedNode.Nodes["InstallActions"];
                }
                else
                {
                    treeView1.SelectedNode = treeView1.SelectedNode.Nodes["Files"];
                }
            }
            GlobalConfig.SaveConfig(false);
        }

        /// <summary>
        /// Depth-first search that compares Tags by reference and returns the first match, or null
        /// when nothing matches.
        /// </summary>
        TreeNode FindNode(TreeNode node, object tag)
        {
            if (node.Tag == tag)
            {
                return node;
            }
            foreach (TreeNode n in node.Nodes)
            {
                TreeNode r = FindNode(n, tag);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            Delete();
        }

        /// <summary>
        /// Asks for confirmation, then removes the package or feature from the data before removing
        /// its node. Packages are also deleted through DeletePackage.
        /// </summary>
        void Delete()
        {
            if (treeView1.SelectedNode==null)
            {
                return;
            }
            if (treeView1.SelectedNode.Tag is PackageItem)
            {
                var pkgi = treeView1.SelectedNode.Tag as PackageItem;
                if (MessageBox.Show(string.Format("Package '{0}' will be deleted.", pkgi.Name), Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    return;
                }
                pkgi.DeletePackage();
                GlobalConfig.Config.PackageItems.Remove(pkgi);
                // Clearing SelectedPackageItem before the selection moves matters. The AfterSelect
                // raised by SelectAfterDelete then sees no previous item, so the deleted package
                // is not saved back.
                GlobalConfig.SelectedPackageItem = null;
                GlobalConfig.SelectedFeature = null;
                SelectAfterDelete(treeView1.SelectedNode);
                
            }
            else if (treeView1.SelectedNode.Tag is FeatureItem)
            {
                if (MessageBox.Show(string.Format("Feature '{0}' will be deleted.", treeView1.SelectedNode.Text), Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    return;
                }
                GlobalConfig.SelectedPackage.Features.Remove(GlobalConfig.SelectedFeature);
                GlobalConfig.SelectedFeature = null;
                SelectAfterDelete(treeView1.SelectedNode);
            }
        }

        /// <summary>
        /// Selects the next sibling, else the parent, as the Windows tree does, then removes the node.
        /// </summary>
        void SelectAfterDelete(TreeNode node)
        {
            // The new selection is set while the node still exists, so AfterSelect runs against an
            // intact tree before the node is removed.
            treeView1.SelectedNode = node.NextNode ?? node.Parent;
            node.Remove();
        }

        /// <summary>
        /// Stores the pre-order position of the selected node. For example, root is 0, the first
        /// package is 1, its first feature is 2, and that feature's Files through Uninstall nodes
        /// are 3 to 6. With no selection the count ends past the last node, so nothing is selected
        /// on the next start.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            GlobalConfig.Config.SelectedNode = 0;
            int index = 0;
            GetSelectedNodeIndex(treeView1.Nodes, treeView1.SelectedNode, ref index);
            GlobalConfig.Config.SelectedNode = index;
        }

        private void installedAppsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormInstalledApps frm = new FormInstalledApps(false, false);
            frm.ShowDialog();
        }

        /// <summary>
        /// A right-click first selects the node under the pointer, so the menu is built for that
        /// node. The same strip is cleared and refilled each time. A ToolStripItem belongs to one
        /// strip at a time, so adding shared items here takes them out of wherever they were
        /// before.
        /// </summary>
        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var p = new Point(e.X, e.Y);

                var node = treeView1.GetNodeAt(p);
                if (node != null)
                {
                    treeView1.SelectedNode = node;

                    this.contextMenuTreeRoot.Items.Clear();
                    this.contextMenuTreeRoot.Items.AddRange(this.BuildActionsMenu());

                    this.contextMenuTreeRoot.Show(this.treeView1, p);
                }
            }
        }

        private void buildPackageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Build();
        }

        private void newFeatureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewFeature();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Delete();
        }

        private void addNewPackageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            New(null, WizardNewPackage.WizardMode.Default);
        }

        /// <summary>
        /// Returns without action when no package is selected, for example at the root. Otherwise
        /// it saves the config and the package file before opening the build dialog.
        /// </summary>
        internal void Build()
        {
            var package = GlobalConfig.SelectedPackage;

            if (package == null)
            {
                return;
            }

            GlobalConfig.SaveConfig(false);
            GlobalConfig.SelectedPackageItem.SavePackage();

            treeView1.Focus();
            FormBuild frm = new FormBuild(package, null);
            frm.ShowDialog();
        }

        private void repackagerOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormRepackagerOptions frm = new FormRepackagerOptions(null);
            frm.ShowDialog();
        }

        /// <summary>
        /// Counts nodes in pre-order through a counter shared across recursion by ref, and selects
        /// the node whose count equals sidx. With sidx 3 and the layout described at FormClosing,
        /// the walk stops at the first feature's Files node.
        /// </summary>
        bool SelectNodeByIndex(TreeNodeCollection nodes, int sidx, ref int idx)
        {
            foreach (TreeNode node in nodes)
            {
                if (idx == sidx)
                {
                    treeView1.SelectedNode = node;
                    return true;
                }
                idx++;
                if (SelectNodeByIndex(node.Nodes, sidx, ref idx))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of SelectNodeByIndex. It leaves idx at the selected node's pre-order position and
        /// returns true when the node is found.
        /// </summary>
        bool GetSelectedNodeIndex(TreeNodeCollection nodes, TreeNode snode, ref int idx)
        {
            foreach (TreeNode node in nodes)
            {
                if (node==snode)
                {
                    return true;
                }
                idx++;
                if (GetSelectedNodeIndex(node.Nodes, snode, ref idx))
                {
                    return true;
                }
            }
            return false;
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormAbout frm = new FormAbout();
            frm.ShowDialog();
        }

        private void viewHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A Russian installed UI culture opens an online guide. Other cultures open the local
            // PDF under Docs through the shell, and if starting it throws, a web page opens
            // instead.
            if (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "ru")
            {
                Process.Start("http://www.vendor-ru.example/Download/Getting_Started_SIB_RU.pdf");
                return;
            }
            string docpath = Path.Combine(Application.StartupPath, "Docs", "Getting_Started_SIB.pdf");
           
            try
            {
                Process p = new Process();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = docpath;
                p.Start();
            }
            catch (Exception)
            {
                Process.Start("http://www.vendor.example/SilentInstallBuilder");
            }
        }

        internal void openPackageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var ofDialog = new OpenFileDialog();
            ofDialog.Filter = "XML files (*.xml;)|*.xml;";
            ofDialog.Title = "Select the package file";
            DialogResult r = ofDialog.ShowDialog();
            if (r != DialogResult.OK)
            {
                return;
            }
            try
            {
                // Used only to check that the file deserializes as a Package. The result is
                // discarded, and LoadPackageItem reads the file again.
                SerializeTools.ClassFromFile(ofDialog.FileName, typeof(Package).ToString());
            }
            catch(Exception)
            {
                MessageBox.Show("Selected .xml file is not a Package file!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Paths are compared case-insensitively. Opening a file that is already listed just
            // selects its node.
            var pkgi = GlobalConfig.Config.PackageItems.Find(p => string.Compare(ofDialog.FileName, p.Path, true) == 0);
            if (pkgi != null)
            {
                var np = FindNode(treeView1.Nodes[0], pkgi);
                treeView1.SelectedNode = np;
                return;
            }

            var pkgitem = new PackageItem { Path = ofDialog.FileName };
            GlobalConfig.Config.PackageItems.Add(pkgitem);
            // Import mode gives the package a unique name, and the new node is selected and
            // expanded.
            LoadPackageItem(pkgitem, true, true);
        }

        private void savePackageAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var sfDialog = new SaveFileDialog();
            sfDialog.Filter = "XML files (*.xml;)|*.xml;";
            sfDialog.Title = "Export the package to file";
            sfDialog.FileName = GlobalConfig.SelectedPackageItem.Name;
            DialogResult r = sfDialog.ShowDialog();
            if (r != DialogResult.OK)
            {
                return;
            }
            try
            {
                // Writes the in-memory package to the chosen file. The PackageItem keeps its own
                // path, so later saves still go to the original location.
                SerializeTools.ClassToXMLFile(GlobalConfig.SelectedPackageItem.Package, sfDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Export package failed: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
        }

        private void treeView1_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Level 0 is the root, so the Packages node cannot be collapsed.
            if (e.Node.Level == 0)
            {
                e.Cancel = true;
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void newPackageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            New(null, WizardNewPackage.WizardMode.Default);
        }

        private void openFolderInExplorerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Failures while showing the folder are ignored.
            var path = GlobalConfig.SelectedPackageItem.GetPackagePath();
            try
            {
                ShowSelectedInExplorer.FilesOrFolders(new[] { path });
            }
            catch (Exception)
            {
            }
        }

        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.vendor.example/SilentInstallBuilder/Video");
        }

        private void repackagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ProcessStartInfo procInfo = new ProcessStartInfo(Path.Combine(Application.StartupPath, "repackager.exe"));
            procInfo.UseShellExecute = true;
            // The "runas" verb asks for elevation. A declined prompt or a missing executable
            // throws, which is ignored. The menu items that run these two handlers are hidden by
            // the designer code.
            procInfo.Verb = "runas";
            try
            {
                Process.Start(procInfo);
            }
            catch (Exception)
            {
            }
        }

        private void scriptRecorderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ProcessStartInfo procInfo = new ProcessStartInfo(Path.Combine(Application.StartupPath, "scriptrec.exe"));
            procInfo.UseShellExecute = true;
            procInfo.Verb = "runas";
            try
            {
                Process.Start(procInfo);
            }
            catch (Exception)
            {
            }
        }

        private void actionToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            this.actionToolStripMenuItem.DropDownItems.Clear();
            this.actionToolStripMenuItem.DropDownItems.AddRange(this.BuildActionsMenu());
        }

        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            this.fileToolStripMenuItem.DropDownItems.Clear();
            this.fileToolStripMenuItem.DropDownItems.AddRange(this.BuildFileMenu());
        }

        /// <summary>
        /// Build is enabled for every node except the root. Delete is enabled only on package and
        /// feature nodes, the two types that Delete handles.
        /// </summary>
        private void BuildToolbar()
        {
            toolStripButtonBuild.Enabled = treeView1.SelectedNode.Name != "Packages";
            toolStripButtonDelete.Enabled = treeView1.SelectedNode.Name == "Package" || treeView1.SelectedNode.Name == "Feature";
        }

        /// <summary>
        /// Returns the designer's shared items for the selected node type, so the Action menu and
        /// the tree context menu offer the same commands. The separator is created fresh on each
        /// call.
        /// </summary>
        private ToolStripItem[] BuildActionsMenu()
        {
            List<ToolStripItem> arr = new List<ToolStripItem>();
            if (treeView1.SelectedNode == null)
                return arr.ToArray();

            switch (treeView1.SelectedNode.Name)
            {
                case "Packages":
                    arr.Add(addNewPackageToolStripMenuItem);
                    break;
                case "Package":
                    arr.Add(buildPackageToolStripMenuItem);
                    arr.Add(newFeatureToolStripMenuItem);
                    arr.Add(openFolderInExplorerToolStripMenuItem);
                    arr.Add(new ToolStripSeparator());
                    arr.Add(deleteToolStripMenuItem);
                    break;
                case "Feature":
                    arr.Add(buildPackageToolStripMenuItem);
                    arr.Add(deleteToolStripMenuItem);
                    break;
                case "Files":
                case "Registry":
                case "InstallActions":
                case "UninstallActions":
                    arr.Add(buildPackageToolStripMenuItem);
                    break;
                
                default:
                    break;
            }

            return arr.ToArray();
        }

        /// <summary>
        /// Export appears only when a package is selected, and its text is renamed to include that
        /// package's name.
        /// </summary>
        private ToolStripItem[] BuildFileMenu()
        {
            List<ToolStripItem> arr = new List<ToolStripItem>();
            
            arr.Add(openPackageToolStripMenuItem);
            if (GlobalConfig.SelectedPackageItem!=null)
            {
                savePackageAsToolStripMenuItem.Text = string.Format("Export {0} ..", GlobalConfig.SelectedPackageItem.Name);
                arr.Add(savePackageAsToolStripMenuItem);
            }
            arr.Add(new ToolStripSeparator());
            arr.Add(exitToolStripMenuItem);

            return arr.ToArray();
        }

        private void FormMain_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer code, so these shortcuts reach the form even while
            // a child control has focus.
            if(e.Control && e.KeyCode == Keys.N)
            {
                NewCustom();
            }
            else if (e.Control && e.KeyCode == Keys.B)
            {
                Build();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, which owns both context menus, before
            // the base form is disposed.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The File and Action menus are refilled each time they open by their
        /// DropDownOpening handlers. The toolbar buttons share handlers with the matching menu
        /// items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.openPackageToolStripMenuItem = new ToolStripMenuItem();
            this.savePackageAsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.actionToolStripMenuItem = new ToolStripMenuItem();
            this.toolsToolStripMenuItem = new ToolStripMenuItem();
            this.installedAppsToolStripMenuItem = new ToolStripMenuItem();
            this.repackagerToolStripMenuItem = new ToolStripMenuItem();
            this.scriptRecorderToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.repackagerOptionsToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.viewHelpToolStripMenuItem = new ToolStripMenuItem();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.splitContainer1 = new SplitContainer();
            this.treeView1 = new TreeView();
            this.contextMenuTree = new ContextMenuStrip(this.components);
            this.buildPackageToolStripMenuItem = new ToolStripMenuItem();
            this.newFeatureToolStripMenuItem = new ToolStripMenuItem();
            this.openFolderInExplorerToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.deleteToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuTreeRoot = new ContextMenuStrip(this.components);
            this.addNewPackageToolStripMenuItem = new ToolStripMenuItem();
            this.toolStrip1 = new ToolStrip();
            this.toolStripButtonNewPackage = new ToolStripButton();
            this.toolStripButtonOpenPackage = new ToolStripButton();
            this.toolStripButtonDelete = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripButtonBuild = new ToolStripButton();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.toolStripButtonInstApps = new ToolStripButton();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.toolStripButtonHelp = new ToolStripButton();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuTree.SuspendLayout();
            this.contextMenuTreeRoot.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.actionToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.RenderMode = ToolStripRenderMode.System;
            this.menuStrip1.Size = new Size(1044, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.openPackageToolStripMenuItem,
            this.savePackageAsToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            this.fileToolStripMenuItem.DropDownOpening += new EventHandler(this.fileToolStripMenuItem_DropDownOpening);
            // 
            // openPackageToolStripMenuItem
            // 
            this.openPackageToolStripMenuItem.Image = Resources.img_open;
            this.openPackageToolStripMenuItem.Name = "openPackageToolStripMenuItem";
            this.openPackageToolStripMenuItem.ShowShortcutKeys = false;
            this.openPackageToolStripMenuItem.Size = new Size(156, 22);
            this.openPackageToolStripMenuItem.Text = "Open Package...";
            this.openPackageToolStripMenuItem.Click += new EventHandler(this.openPackageToolStripMenuItem_Click);
            // 
            // savePackageAsToolStripMenuItem
            // 
            this.savePackageAsToolStripMenuItem.Image = Resources.img_save;
            this.savePackageAsToolStripMenuItem.Name = "savePackageAsToolStripMenuItem";
            this.savePackageAsToolStripMenuItem.ShowShortcutKeys = false;
            this.savePackageAsToolStripMenuItem.Size = new Size(156, 22);
            this.savePackageAsToolStripMenuItem.Text = "Export Package...";
            this.savePackageAsToolStripMenuItem.Click += new EventHandler(this.savePackageAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(153, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = Resources.img_close1;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeys = Keys.Alt | Keys.F4;
            this.exitToolStripMenuItem.ShowShortcutKeys = false;
            this.exitToolStripMenuItem.Size = new Size(156, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // actionToolStripMenuItem
            // 
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            this.actionToolStripMenuItem.Size = new Size(54, 20);
            this.actionToolStripMenuItem.Text = "&Action";
            this.actionToolStripMenuItem.DropDownOpening += new EventHandler(this.actionToolStripMenuItem_DropDownOpening);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.installedAppsToolStripMenuItem,
            this.repackagerToolStripMenuItem,
            this.scriptRecorderToolStripMenuItem,
            this.toolStripSeparator4,
            this.repackagerOptionsToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new Size(47, 20);
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // installedAppsToolStripMenuItem
            // 
            this.installedAppsToolStripMenuItem.Image = Resources.img_package2;
            this.installedAppsToolStripMenuItem.Name = "installedAppsToolStripMenuItem";
            this.installedAppsToolStripMenuItem.ShowShortcutKeys = false;
            this.installedAppsToolStripMenuItem.Size = new Size(189, 22);
            this.installedAppsToolStripMenuItem.Text = "&Installed Apps..";
            this.installedAppsToolStripMenuItem.Click += new EventHandler(this.installedAppsToolStripMenuItem_Click);
            // 
            // repackagerToolStripMenuItem
            // 
            this.repackagerToolStripMenuItem.Image = Resources.img_repackager;
            this.repackagerToolStripMenuItem.Name = "repackagerToolStripMenuItem";
            this.repackagerToolStripMenuItem.Size = new Size(189, 22);
            this.repackagerToolStripMenuItem.Text = "Repackager";
            this.repackagerToolStripMenuItem.Visible = false;
            this.repackagerToolStripMenuItem.Click += new EventHandler(this.repackagerToolStripMenuItem_Click);
            // 
            // scriptRecorderToolStripMenuItem
            // 
            this.scriptRecorderToolStripMenuItem.Image = (Image)resources.GetObject("scriptRecorderToolStripMenuItem.Image");
            this.scriptRecorderToolStripMenuItem.Name = "scriptRecorderToolStripMenuItem";
            this.scriptRecorderToolStripMenuItem.Size = new Size(189, 22);
            this.scriptRecorderToolStripMenuItem.Text = "Script Recorder";
            this.scriptRecorderToolStripMenuItem.Visible = false;
            this.scriptRecorderToolStripMenuItem.Click += new EventHandler(this.scriptRecorderToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(186, 6);
            // 
            // repackagerOptionsToolStripMenuItem
            // 
            this.repackagerOptionsToolStripMenuItem.Image = Resources.img_settings;
            this.repackagerOptionsToolStripMenuItem.Name = "repackagerOptionsToolStripMenuItem";
            this.repackagerOptionsToolStripMenuItem.Size = new Size(189, 22);
            this.repackagerOptionsToolStripMenuItem.Text = "&Repackager Options...";
            this.repackagerOptionsToolStripMenuItem.Click += new EventHandler(this.repackagerOptionsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.viewHelpToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(155, 22);
            this.aboutToolStripMenuItem.Text = "&About...";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // viewHelpToolStripMenuItem
            // 
            this.viewHelpToolStripMenuItem.Image = Resources.img_help;
            this.viewHelpToolStripMenuItem.Name = "viewHelpToolStripMenuItem";
            this.viewHelpToolStripMenuItem.ShortcutKeys = Keys.F1;
            this.viewHelpToolStripMenuItem.Size = new Size(155, 22);
            this.viewHelpToolStripMenuItem.Text = "&View Help...";
            this.viewHelpToolStripMenuItem.Click += new EventHandler(this.viewHelpToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new Point(0, 559);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(1044, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new Size(0, 17);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 49);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = SystemColors.ButtonHighlight;
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel1.Padding = new Padding(0, 10, 0, 0);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = SystemColors.ButtonHighlight;
            this.splitContainer1.Size = new Size(1044, 510);
            this.splitContainer1.SplitterDistance = 209;
            this.splitContainer1.SplitterWidth = 6;
            this.splitContainer1.TabIndex = 2;
            // 
            // treeView1
            // 
            this.treeView1.BorderStyle = BorderStyle.None;
            this.treeView1.Dock = DockStyle.Fill;
            this.treeView1.Font = new Font("Microsoft Sans Serif", 9.5F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.treeView1.ForeColor = Color.FromArgb(64, 64, 64);
            this.treeView1.FullRowSelect = true;
            this.treeView1.HideSelection = false;
            this.treeView1.Indent = 22;
            this.treeView1.ItemHeight = 22;
            this.treeView1.Location = new Point(0, 10);
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowLines = false;
            this.treeView1.Size = new Size(209, 500);
            this.treeView1.TabIndex = 0;
            this.treeView1.BeforeCollapse += new TreeViewCancelEventHandler(this.treeView1_BeforeCollapse);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.MouseUp += new MouseEventHandler(this.treeView1_MouseUp);
            // 
            // contextMenuTree
            // 
            this.contextMenuTree.Items.AddRange(new ToolStripItem[] {
            this.buildPackageToolStripMenuItem,
            this.newFeatureToolStripMenuItem,
            this.openFolderInExplorerToolStripMenuItem,
            this.toolStripSeparator2,
            this.deleteToolStripMenuItem});
            this.contextMenuTree.Name = "contextMenuTree";
            this.contextMenuTree.RenderMode = ToolStripRenderMode.System;
            this.contextMenuTree.Size = new Size(202, 98);
            // 
            // buildPackageToolStripMenuItem
            // 
            this.buildPackageToolStripMenuItem.Image = Resources.img_build1;
            this.buildPackageToolStripMenuItem.Name = "buildPackageToolStripMenuItem";
            this.buildPackageToolStripMenuItem.Size = new Size(201, 22);
            this.buildPackageToolStripMenuItem.Text = "Build Package...";
            this.buildPackageToolStripMenuItem.Click += new EventHandler(this.buildPackageToolStripMenuItem_Click);
            // 
            // newFeatureToolStripMenuItem
            // 
            this.newFeatureToolStripMenuItem.Image = Resources.img_new_feature1;
            this.newFeatureToolStripMenuItem.Name = "newFeatureToolStripMenuItem";
            this.newFeatureToolStripMenuItem.Size = new Size(201, 22);
            this.newFeatureToolStripMenuItem.Text = "Add New Feature...";
            this.newFeatureToolStripMenuItem.Click += new EventHandler(this.newFeatureToolStripMenuItem_Click);
            // 
            // openFolderInExplorerToolStripMenuItem
            // 
            this.openFolderInExplorerToolStripMenuItem.Image = Resources.img_open_package_folder;
            this.openFolderInExplorerToolStripMenuItem.Name = "openFolderInExplorerToolStripMenuItem";
            this.openFolderInExplorerToolStripMenuItem.Size = new Size(201, 22);
            this.openFolderInExplorerToolStripMenuItem.Text = "&Open Containing Folder";
            this.openFolderInExplorerToolStripMenuItem.Click += new EventHandler(this.openFolderInExplorerToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(198, 6);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = Resources.img_delete1;
            this.deleteToolStripMenuItem.ImageTransparentColor = Color.Magenta;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new Size(201, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // contextMenuTreeRoot
            // 
            this.contextMenuTreeRoot.Items.AddRange(new ToolStripItem[] {
            this.addNewPackageToolStripMenuItem});
            this.contextMenuTreeRoot.Name = "contextMenuTreeRoot";
            this.contextMenuTreeRoot.RenderMode = ToolStripRenderMode.System;
            this.contextMenuTreeRoot.Size = new Size(155, 26);
            // 
            // addNewPackageToolStripMenuItem
            // 
            this.addNewPackageToolStripMenuItem.Image = Resources.img_new_package;
            this.addNewPackageToolStripMenuItem.Name = "addNewPackageToolStripMenuItem";
            this.addNewPackageToolStripMenuItem.Size = new Size(154, 22);
            this.addNewPackageToolStripMenuItem.Text = "New Package...";
            this.addNewPackageToolStripMenuItem.Click += new EventHandler(this.addNewPackageToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonNewPackage,
            this.toolStripButtonOpenPackage,
            this.toolStripButtonDelete,
            this.toolStripSeparator3,
            this.toolStripButtonBuild,
            this.toolStripSeparator5,
            this.toolStripButtonInstApps,
            this.toolStripSeparator6,
            this.toolStripButtonHelp});
            this.toolStrip1.Location = new Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = ToolStripRenderMode.System;
            this.toolStrip1.Size = new Size(1044, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButtonNewPackage
            // 
            this.toolStripButtonNewPackage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNewPackage.Image = Resources.img_new_package;
            this.toolStripButtonNewPackage.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonNewPackage.Margin = new Padding(15, 1, 0, 2);
            this.toolStripButtonNewPackage.Name = "toolStripButtonNewPackage";
            this.toolStripButtonNewPackage.Size = new Size(23, 22);
            this.toolStripButtonNewPackage.Text = "New Package Wizard";
            this.toolStripButtonNewPackage.ToolTipText = "New Package Wizard";
            this.toolStripButtonNewPackage.Click += new EventHandler(this.newPackageToolStripMenuItem_Click);
            // 
            // toolStripButtonOpenPackage
            // 
            this.toolStripButtonOpenPackage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonOpenPackage.Image = Resources.img_open;
            this.toolStripButtonOpenPackage.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonOpenPackage.Name = "toolStripButtonOpenPackage";
            this.toolStripButtonOpenPackage.Size = new Size(23, 22);
            this.toolStripButtonOpenPackage.Text = "Open Package...";
            this.toolStripButtonOpenPackage.ToolTipText = "Open Package...";
            this.toolStripButtonOpenPackage.Click += new EventHandler(this.openPackageToolStripMenuItem_Click);
            // 
            // toolStripButtonDelete
            // 
            this.toolStripButtonDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDelete.Image = Resources.img_delete1;
            this.toolStripButtonDelete.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Size = new Size(23, 22);
            this.toolStripButtonDelete.Text = "Delete";
            this.toolStripButtonDelete.ToolTipText = "Delete";
            this.toolStripButtonDelete.Click += new EventHandler(this.toolStripButtonDelete_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(6, 25);
            // 
            // toolStripButtonBuild
            // 
            this.toolStripButtonBuild.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBuild.Image = Resources.img_build1;
            this.toolStripButtonBuild.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonBuild.Name = "toolStripButtonBuild";
            this.toolStripButtonBuild.Size = new Size(23, 22);
            this.toolStripButtonBuild.Text = "Build Package...";
            this.toolStripButtonBuild.ToolTipText = "Build Package...";
            this.toolStripButtonBuild.Click += new EventHandler(this.buildPackageToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new Size(6, 25);
            // 
            // toolStripButtonInstApps
            // 
            this.toolStripButtonInstApps.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonInstApps.Image = Resources.img_package2;
            this.toolStripButtonInstApps.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonInstApps.Name = "toolStripButtonInstApps";
            this.toolStripButtonInstApps.Size = new Size(23, 22);
            this.toolStripButtonInstApps.Text = "Installed Apps";
            this.toolStripButtonInstApps.Click += new EventHandler(this.installedAppsToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new Size(6, 25);
            // 
            // toolStripButtonHelp
            // 
            this.toolStripButtonHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHelp.Image = (Image)resources.GetObject("toolStripButtonHelp.Image");
            this.toolStripButtonHelp.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonHelp.Name = "toolStripButtonHelp";
            this.toolStripButtonHelp.Size = new Size(23, 22);
            this.toolStripButtonHelp.Text = "View Help";
            this.toolStripButtonHelp.Click += new EventHandler(this.viewHelpToolStripMenuItem_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1044, 581);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormMain";
            this.Text = "Silent Install Builder";
            this.FormClosing += new FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new EventHandler(this.FormMain_Load);
            this.KeyUp += new KeyEventHandler(this.FormMain_KeyUp);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuTree.ResumeLayout(false);
            this.contextMenuTreeRoot.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
