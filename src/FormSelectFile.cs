/*
 * Lets the user pick one FileItem from the selected feature's folder tree. Load builds the tree
 * and selects its first node, which fires AfterSelect to fill the file list. Choosing exactly one
 * file enables OK, and OK or a double-click stores that file in TargetFile and closes with OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;

namespace IBuilder
{
    /// <summary>
    /// Picks a file of the selected feature: its folders on the left (only topFolder's, when given),
    /// the folder's files on the right (only those with one of the extensions, when given).
    /// </summary>
    public class FormSelectFile : Form
    {
        string[] extensions;
        string topFolder;

        public FileItem TargetFile { get; private set; }

        private SplitContainer splitContainer1;
        private TreeView treeView1;
        private ListView listView1;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderSource;
        private Button buttonOK;
        private Button buttonCancel;

        public FormSelectFile(string[] extensions, string topFolder)
        {
            this.extensions = extensions;
            this.topFolder = topFolder;
            InitializeComponent();
        }

        private void FormSelectFile_Load(object sender, EventArgs e)
        {
            // With topFolder set, only top-level folders of that exact name are shown; AddFolder
            // brings in all their subfolders.
            foreach (DirItem d in GlobalConfig.SelectedFeature.DirItems.Where(d => topFolder == null || d.Name == topFolder))
                AddFolder(treeView1.Nodes, d);
            treeView1.ExpandAll();
            if (treeView1.Nodes.Count > 0)
                treeView1.SelectedNode = treeView1.Nodes[0];
        }

        void AddFolder(TreeNodeCollection nodes, DirItem dir)
        {
            // Each node's Tag keeps its DirItem, which AfterSelect reads back to list that
            // folder's files.
            TreeNode node = nodes.Add(dir.Name, dir.Name);
            node.Tag = dir;
            foreach (DirItem d in dir.DirItems)
                AddFolder(node.Nodes, d);
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            listView1.Items.Clear();
            // Filter entries are skipped. The end of the path is compared ignoring case, so an
            // extension such as ".exe" matches "Setup.EXE".
            foreach (FileItem file in ((DirItem)e.Node.Tag).FileItems.Where(f => !f.IsFilter))
            {
                if (extensions != null && !extensions.Any(x => file.Path.EndsWith(x, StringComparison.OrdinalIgnoreCase)))
                    continue;
                var item = listView1.Items.Add(Path.GetFileName(file.Path));
                item.SubItems.Add(file.Path);
                item.Tag = file;
            }
            // Refilling the list drops any selection, so OK waits for a new pick.
            buttonOK.Enabled = false;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = listView1.SelectedItems.Count == 1;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // A double-click also lands here, so the count is checked again.
            if (listView1.SelectedItems.Count != 1)
                return;
            TargetFile = (FileItem)listView1.SelectedItems[0].Tag;
            DialogResult = DialogResult.OK;
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            buttonOK_Click(sender, e);
        }

        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.treeView1 = new TreeView();
            this.listView1 = new ListView();
            this.columnHeaderName = new ColumnHeader();
            this.columnHeaderSource = new ColumnHeader();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer1.Location = new Point(12, 12);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel2.Controls.Add(this.listView1);
            this.splitContainer1.Size = new Size(560, 300);
            this.splitContainer1.SplitterDistance = 180;
            this.treeView1.Dock = DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Name = "treeView1";
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.listView1.Columns.AddRange(new ColumnHeader[] { this.columnHeaderName, this.columnHeaderSource });
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.View = View.Details;
            this.listView1.SelectedIndexChanged += new EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.DoubleClick += new EventHandler(this.listView1_DoubleClick);
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 150;
            this.columnHeaderSource.Text = "Source Path";
            this.columnHeaderSource.Width = 220;
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new Point(416, 322);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(497, 322);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(584, 355);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "FormSelectFile";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select file";
            this.Load += new EventHandler(this.FormSelectFile_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
