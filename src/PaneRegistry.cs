/*
 * Edits a list of registry keys, mirroring it as a tree. The root node "Registry" sits at level 0,
 * hives at level 1, and keys below them, and the selected key's values are listed on the right.
 * Every action changes the RegKeyItem lists and the tree nodes together, so the two stay in step
 * without a full reload. The value list is rebuilt from the selected key after each value change.
 * Right-click menus are built fresh each time, based on the clicked node's level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;

namespace IBuilder
{
    /// <summary>
    /// Edits a feature's registry keys in place, in the manner of PaneFiles: the keys under their
    /// hives on the left (each node's Tag is its RegKeyItem, the root's null), the selected key's
    /// values on the right.
    /// </summary>
    internal class PaneRegistry : Dorsalin.Controls.PaneBase
    {
        /// <summary>
        /// The "Add Hive" submenu offers only the names here that are not already top-level keys.
        /// Once all four are present, the submenu is empty.
        /// </summary>
        static readonly string[] hives = { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS" };
        /// <summary>
        /// This name is also removed from the path shown in the status bar.
        /// </summary>
        const string rootname = "Registry";
        /// <summary>
        /// The caller's list, which is changed directly when hives are added or deleted.
        /// </summary>
        List<RegKeyItem> regkeys;

        private SplitContainer splitContainer1;
        private TreeView treeView1;
        private ListView listView1;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderType;
        private ColumnHeader columnHeaderData;

        public PaneRegistry(List<RegKeyItem> regkeys)
        {
            this.regkeys = regkeys;
            InitializeComponent();
        }

        /// <summary>
        /// The tree is built on Load rather than in the constructor.
        /// </summary>
        private void PaneRegistry_Load(object sender, EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Rebuilds the whole tree. Image 0 (registry) marks the root and image 1 (key) marks every
        /// key.
        /// </summary>
        void LoadData()
        {
            treeView1.Nodes.Clear();
            TreeNode root = treeView1.Nodes.Add(rootname, rootname, 0, 0);
            AddKeys(regkeys, root);
            root.Expand();
            treeView1.SelectedNode = root;
        }

        /// <summary>
        /// Depth-first recursion, one node per key. The node's Name is the key name, so keyed
        /// lookups in Nodes work.
        /// </summary>
        void AddKeys(List<RegKeyItem> keys, TreeNode node)
        {
            foreach (var k in keys)
            {
                TreeNode n = node.Nodes.Add(k.Name, k.Name, 1, 1);
                n.Tag = k;
                AddKeys(k.RegKeyItems, n);
            }
        }

        /// <summary>
        /// Null when nothing is selected or when the root is selected, because the root's Tag is
        /// null.
        /// </summary>
        RegKeyItem SelectedKey
        {
            get { return treeView1.SelectedNode == null ? null : treeView1.SelectedNode.Tag as RegKeyItem; }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            PopulateValues();
            // For example, "Registry\HKEY_CURRENT_USER\Software" is shown as
            // "HKEY_CURRENT_USER\Software". The root itself has no separator after it, so it shows
            // as "Registry".
            GlobalConfig.SetStatus(treeView1.SelectedNode.FullPath.Replace(rootname + "\\", ""));
        }

        void PopulateValues()
        {
            listView1.Items.Clear();
            var key = SelectedKey;
            if (key == null)
                return;
            foreach (var v in key.Values)
            {
                // An empty or null name is the key's default value.
                var item = listView1.Items.Add(string.IsNullOrEmpty(v.Name) ? "(Default)" : v.Name);
                item.SubItems.Add(v.Type.ToString());
                // Null data shows as empty, and line breaks are flattened to spaces so each value
                // fits on one row.
                item.SubItems.Add((v.Data ?? "").Replace("\r\n", " "));
                // The Tag holds the RegValueItem itself, so the edit and delete actions work on
                // the model object.
                item.Tag = v;
            }
        }

        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            // The node under the pointer is selected first so the menu handlers act on it.
            // Clicking empty space selects nothing.
            TreeNode node = treeView1.GetNodeAt(e.Location);
            treeView1.SelectedNode = node;
            var menu = new ContextMenuStrip();
            menu.RenderMode = ToolStripRenderMode.System;
            if (node == null || node.Level == 0)
            {
                var add = (ToolStripMenuItem)menu.Items.Add("Add Hive");
                foreach (string h in hives.Where(h => !regkeys.Exists(k => k.Name == h)))
                    add.DropDownItems.Add(h, null, AddHiveMenuItem_Click);
            }
            else
            {
                menu.Items.Add("New Key", Properties.Resources.img_key, NewKeyMenuItem_Click);
                menu.Items.Add("New Value...", Properties.Resources.img_reg_list, NewValueMenuItem_Click);
                menu.Items.Add("-");
                // Hives (level 1) cannot be renamed, which matches the level check in
                // AfterLabelEdit.
                if (node.Level > 1)
                    menu.Items.Add("Rename", null, RenameKeyMenuItem_Click);
                menu.Items.Add("Delete", Properties.Resources.img_delete1, DeleteKeyMenuItem_Click);
            }
            menu.Show(treeView1, e.Location);
        }

        private void listView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || SelectedKey == null)
                return;
            var menu = new ContextMenuStrip();
            menu.RenderMode = ToolStripRenderMode.System;
            menu.Items.Add("New Value...", Properties.Resources.img_reg_list, NewValueMenuItem_Click);
            // Edit needs exactly one selected row, while Delete accepts any number.
            if (listView1.SelectedItems.Count == 1)
                menu.Items.Add("Edit...", null, EditValueMenuItem_Click);
            if (listView1.SelectedItems.Count > 0)
                menu.Items.Add("Delete", Properties.Resources.img_delete1, DeleteValueMenuItem_Click);
            menu.Show(listView1, e.Location);
        }

        private void AddHiveMenuItem_Click(object sender, EventArgs e)
        {
            // The hive name comes from the text of the clicked submenu item.
            var hive = new RegKeyItem(((ToolStripItem)sender).Text);
            regkeys.Add(hive);
            TreeNode node = treeView1.Nodes[0].Nodes.Add(hive.Name, hive.Name, 1, 1);
            node.Tag = hive;
            treeView1.SelectedNode = node;
        }

        /// <summary>Adds "New Key #N" (the lowest free N) under the selected key and starts its rename.</summary>
        private void NewKeyMenuItem_Click(object sender, EventArgs e)
        {
            var parent = SelectedKey;
            if (parent == null)
                return;
            string name;
            // The search tries #1, #2 and so on, ignoring case. For example, with "New Key #1" and
            // "new key #2" present, the result is "New Key #3".
            int i = 1;
            do
                name = string.Format("New Key #{0}", i++);
            while (parent.RegKeyItems.Exists(k => string.Compare(k.Name, name, true) == 0));
            var key = new RegKeyItem(name);
            parent.RegKeyItems.Add(key);
            TreeNode node = treeView1.SelectedNode.Nodes.Add(name, name, 1, 1);
            node.Tag = key;
            treeView1.SelectedNode = node;
            // Starts in-place editing; the typed name is then checked in AfterLabelEdit.
            node.BeginEdit();
        }

        private void RenameKeyMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null && treeView1.SelectedNode.Level > 1)
                treeView1.SelectedNode.BeginEdit();
        }

        /// <summary>
        /// Hives and the root keep their names, and a sibling's name is refused. A name with '\'
        /// ("Software\Example") becomes that path of keys.
        /// </summary>
        private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // The control is always stopped from applying the label itself. On success this
            // handler sets the node text, and every early return keeps the old text.
            e.CancelEdit = true;
            if (string.IsNullOrWhiteSpace(e.Label) || e.Node.Level < 2)
                return;
            // Splits on '\', drops empty segments and trims each part. For example,
            // "Software\Example\" gives ["Software", "Example"].
            string[] parts = e.Label.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
            var key = (RegKeyItem)e.Node.Tag;
            var parent = (RegKeyItem)e.Node.Parent.Tag;
            // Only the first part is checked against the siblings, ignoring case and skipping the
            // key itself, so changing only the case of the name is allowed.
            if (parts.Length == 0 || parent.RegKeyItems.Exists(k => k != key && string.Compare(k.Name, parts[0], true) == 0))
                return;
            key.Name = parts[0];
            var last = key;
            // For "Software\Example", the key becomes "Software" and gets a new child "Example"
            // added beside any children it already has.
            foreach (string part in parts.Skip(1))
            {
                var sub = new RegKeyItem(part);
                last.RegKeyItems.Add(sub);
                last = sub;
            }
            e.Node.Text = e.Node.Name = key.Name;
            // The node's children are rebuilt from the model so that the new chain of keys
            // appears.
            e.Node.Nodes.Clear();
            AddKeys(key.RegKeyItems, e.Node);
            e.Node.ExpandAll();
        }

        private void DeleteKeyMenuItem_Click(object sender, EventArgs e)
        {
            var key = SelectedKey;
            if (key == null)
                return;
            if (MessageBox.Show(Properties.Resources.msgDeleteSelectedItems, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                return;
            // For a hive, the parent is the root, whose Tag is null, so the hive is removed from
            // the top-level list.
            var parent = treeView1.SelectedNode.Parent.Tag as RegKeyItem;
            (parent == null ? regkeys : parent.RegKeyItems).Remove(key);
            treeView1.SelectedNode.Remove();
            // The deleted key's values no longer belong to any selection, so the list is cleared.
            listView1.Items.Clear();
        }

        private void NewValueMenuItem_Click(object sender, EventArgs e)
        {
            var key = SelectedKey;
            if (key == null)
                return;
            var frm = new FormRegValue(new RegValueItem());
            if (frm.ShowDialog() != DialogResult.OK)
                return;
            // Any value with the same name, ignoring case and with a null name counting as empty,
            // is replaced rather than duplicated.
            key.Values.RemoveAll(v => string.Compare(v.Name ?? "", frm.Value.Name, true) == 0);
            key.Values.Add(frm.Value);
            PopulateValues();
        }

        private void EditValueMenuItem_Click(object sender, EventArgs e)
        {
            // This handler is also wired to DoubleClick, so this check skips double-clicks with no
            // selection or several rows selected.
            if (listView1.SelectedItems.Count != 1)
                return;
            // The listed RegValueItem itself is passed to the form, and the list is rebuilt only
            // on OK.
            var frm = new FormRegValue((RegValueItem)listView1.SelectedItems[0].Tag);
            if (frm.ShowDialog() == DialogResult.OK)
                PopulateValues();
        }

        private void DeleteValueMenuItem_Click(object sender, EventArgs e)
        {
            var key = SelectedKey;
            if (key == null || listView1.SelectedItems.Count == 0)
                return;
            if (MessageBox.Show(Properties.Resources.msgDeleteSelectedItems, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                return;
            foreach (ListViewItem item in listView1.SelectedItems)
                key.Values.Remove((RegValueItem)item.Tag);
            PopulateValues();
        }

        private void treeView1_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // The root can never collapse, so the hives stay visible.
            if (e.Node.Level == 0)
                e.Cancel = true;
        }

        /// <summary>
        /// The image order, registry then key, matches the indexes 0 and 1 used when nodes are
        /// added. LabelEdit lets editing start on any node, but AfterLabelEdit discards edits to
        /// the root and to hives.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.treeView1 = new TreeView();
            this.listView1 = new ListView();
            this.columnHeaderName = new ColumnHeader();
            this.columnHeaderType = new ColumnHeader();
            this.columnHeaderData = new ColumnHeader();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel2.Controls.Add(this.listView1);
            this.splitContainer1.Size = new Size(700, 500);
            this.splitContainer1.SplitterDistance = 250;
            var images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.Images.Add(Properties.Resources.img_registry);
            images.Images.Add(Properties.Resources.img_key);
            this.treeView1.BorderStyle = BorderStyle.None;
            this.treeView1.Dock = DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageList = images;
            this.treeView1.LabelEdit = true;
            this.treeView1.Name = "treeView1";
            this.treeView1.AfterLabelEdit += new NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.BeforeCollapse += new TreeViewCancelEventHandler(this.treeView1_BeforeCollapse);
            this.treeView1.MouseUp += new MouseEventHandler(this.treeView1_MouseUp);
            this.listView1.BorderStyle = BorderStyle.None;
            this.listView1.Columns.AddRange(new ColumnHeader[] { this.columnHeaderName, this.columnHeaderType, this.columnHeaderData });
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Name = "listView1";
            this.listView1.View = View.Details;
            this.listView1.DoubleClick += new EventHandler(this.EditValueMenuItem_Click);
            this.listView1.MouseUp += new MouseEventHandler(this.listView1_MouseUp);
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 150;
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 90;
            this.columnHeaderData.Text = "Data";
            this.columnHeaderData.Width = 200;
            this.Controls.Add(this.splitContainer1);
            this.Name = "PaneRegistry";
            this.Size = new Size(700, 500);
            this.Load += new EventHandler(this.PaneRegistry_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
