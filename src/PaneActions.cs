/*
 * Lists a feature's install or uninstall actions and edits that same list in place, so adds,
 * deletes and moves reach the feature without a save step here. Every change ends in LoadData,
 * which rebuilds the rows from the list, reselects the affected action and refreshes the buttons.
 * Adding goes through FormActInstall, FormInstalledApps or FormActScript and appends the result at
 * the end. Editing opens the script or install dialog according to the action's type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using IBuilder.Data;

namespace IBuilder
{
    /// <summary>
    /// A feature's actions on install or on uninstall, in the order they run. The list is the
    /// feature's own and is edited in place.
    /// </summary>
    internal class PaneActions : Dorsalin.Controls.PaneBase
    {
        /// <summary>
        /// Shared with the caller; the order of this list is the order shown.
        /// </summary>
        List<IntAction> actions;

        private ToolStrip toolStrip1;
        private ToolStripDropDownButton toolStripButtonAdd;
        private ToolStripMenuItem installAppToolStripMenuItem;
        private ToolStripMenuItem uninstallAppToolStripMenuItem;
        private ToolStripMenuItem cmdScriptToolStripMenuItem;
        private ToolStripMenuItem vbScriptToolStripMenuItem;
        private ToolStripButton toolStripButtonEdit;
        private ToolStripButton toolStripButtonDelete;
        private ToolStripButton toolStripButtonUp;
        private ToolStripButton toolStripButtonDown;
        private ListView listView1;
        private ColumnHeader columnHeaderType;
        private ColumnHeader columnHeaderTarget;
        private ColumnHeader columnHeaderParameters;
        private ColumnHeader columnHeaderCondition;

        public PaneActions(List<IntAction> actions, bool onInstall)
        {
            this.actions = actions;
            InitializeComponent();
            LoadData();
        }

        /// <summary>
        /// Rows follow list order. The select argument is matched by reference, so after an edit or
        /// a move the same object stays selected.
        /// </summary>
        void LoadData(IntAction select = null)
        {
            listView1.Items.Clear();
            foreach (var action in actions)
            {
                var item = listView1.Items.Add(TypeName(action.ActionType));
                // Script actions show their script's first line; other actions show their target
                // path.
                bool script = action.ActionType == IntActionType.RunCmdScript || action.ActionType == IntActionType.RunScript;
                item.SubItems.Add(script ? FirstLine(action.Script) : action.TargetPath);
                // Actions that use a recorded script show a marker instead of their parameters.
                item.SubItems.Add(action.UseScript ? "(recorded script)" : action.Parameters);
                item.SubItems.Add(ConditionText(action));
                item.Tag = action;
                item.Selected = action == select;
            }
            UpdateButtons();
        }

        static string TypeName(IntActionType type)
        {
            switch (type)
            {
                case IntActionType.InstallApp: return "Install Application";
                case IntActionType.UninstallApp: return "Uninstall Application";
                case IntActionType.RunCmdScript: return "Run Command Script";
                case IntActionType.RunScript: return "Run VBScript";
                default: return type.ToString();
            }
        }

        static string FirstLine(byte[] script)
        {
            // The UTF-8 bytes are split on line feeds and the carriage return is trimmed, so "echo
            // hi", CR LF, "exit" shows "echo hi". A missing script shows as empty.
            return script == null ? "" : Encoding.UTF8.GetString(script).Split('\n')[0].Trim();
        }

        /// <summary>The action's condition and its app condition, as FormActInstall shows them.</summary>
        static string ConditionText(IntAction a)
        {
            var parts = new List<string>();
            // Each part that is present is joined with AND. An app key K with version 2.0, a
            // non-Any platform and a condition C give "Not installed (K) OR Installed version 2.0
            // AND <platform> AND C". With no parts the text is empty.
            if (!string.IsNullOrEmpty(a.AppKey))
                parts.Add(string.Format("Not installed ({0})", a.AppKey) + (string.IsNullOrEmpty(a.Version) ? "" : " OR Installed version " + a.Version));
            if (a.OsPlatform != eOSPlatform.Any)
                parts.Add(a.OsPlatform.ToString());
            if (!string.IsNullOrEmpty(a.Condition))
                parts.Add(a.Condition);
            return string.Join(" AND ", parts);
        }

        IntAction Selected
        {
            // Null unless exactly one row is selected.
            get { return listView1.SelectedItems.Count == 1 ? (IntAction)listView1.SelectedItems[0].Tag : null; }
        }

        void UpdateButtons()
        {
            var a = Selected;
            toolStripButtonEdit.Enabled = toolStripButtonDelete.Enabled = a != null;
            // Up is off for the first action and Down for the last, matching the bounds that
            // MoveAction enforces.
            toolStripButtonUp.Enabled = a != null && actions.IndexOf(a) > 0;
            toolStripButtonDown.Enabled = a != null && actions.IndexOf(a) < actions.Count - 1;
        }

        private void installAppToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var frm = new FormActInstall(null);
            if (frm.ShowDialog() != DialogResult.OK)
                return;
            // New actions go at the end, so they run last until moved.
            actions.Add(frm.Action);
            LoadData(frm.Action);
        }

        private void uninstallAppToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var frm = new FormInstalledApps(false, true);
            if (frm.ShowDialog() != DialogResult.OK)
                return;
            actions.Add(frm.Action);
            LoadData(frm.Action);
        }

        private void cmdScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddScript(IntActionType.RunCmdScript);
        }

        private void vbScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddScript(IntActionType.RunScript);
        }

        void AddScript(IntActionType type)
        {
            var frm = new FormActScript(new IntAction { ActionType = type });
            if (frm.ShowDialog() != DialogResult.OK)
                return;
            actions.Add(frm.Action);
            LoadData(frm.Action);
        }

        private void toolStripButtonEdit_Click(object sender, EventArgs e)
        {
            var a = Selected;
            if (a == null)
                return;
            Form frm;
            if (a.ActionType == IntActionType.RunCmdScript || a.ActionType == IntActionType.RunScript)
                frm = new FormActScript(a);
            else
                frm = new FormActInstall(a);
            // Rows are rebuilt only on OK, and the same action object is reselected.
            if (frm.ShowDialog() == DialogResult.OK)
                LoadData(a);
        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            var a = Selected;
            if (a == null)
                return;
            // The action is removed only after Yes.
            if (MessageBox.Show(Properties.Resources.msgDeleteSelectedItems, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                return;
            actions.Remove(a);
            LoadData();
        }

        private void toolStripButtonUp_Click(object sender, EventArgs e)
        {
            MoveAction(-1);
        }

        private void toolStripButtonDown_Click(object sender, EventArgs e)
        {
            MoveAction(1);
        }

        void MoveAction(int by)
        {
            var a = Selected;
            if (a == null)
                return;
            int i = actions.IndexOf(a);
            // A move past either end does nothing.
            if (i + by < 0 || i + by >= actions.Count)
                return;
            // Remove, then insert: in [A, B, C], moving B up takes i = 1, leaves [A, C], and
            // inserts at 0 to give [B, A, C].
            actions.RemoveAt(i);
            actions.Insert(i + by, a);
            LoadData(a);
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void InitializeComponent()
        {
            this.toolStrip1 = new ToolStrip();
            this.toolStripButtonAdd = new ToolStripDropDownButton();
            this.installAppToolStripMenuItem = new ToolStripMenuItem();
            this.uninstallAppToolStripMenuItem = new ToolStripMenuItem();
            this.cmdScriptToolStripMenuItem = new ToolStripMenuItem();
            this.vbScriptToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripButtonEdit = new ToolStripButton();
            this.toolStripButtonDelete = new ToolStripButton();
            this.toolStripButtonUp = new ToolStripButton();
            this.toolStripButtonDown = new ToolStripButton();
            this.listView1 = new ListView();
            this.columnHeaderType = new ColumnHeader();
            this.columnHeaderTarget = new ColumnHeader();
            this.columnHeaderParameters = new ColumnHeader();
            this.columnHeaderCondition = new ColumnHeader();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripButtonAdd, this.toolStripButtonEdit, this.toolStripButtonDelete, this.toolStripButtonUp, this.toolStripButtonDown });
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = ToolStripRenderMode.System;
            this.toolStripButtonAdd.DropDownItems.AddRange(new ToolStripItem[] { this.installAppToolStripMenuItem, this.uninstallAppToolStripMenuItem, this.cmdScriptToolStripMenuItem, this.vbScriptToolStripMenuItem });
            this.toolStripButtonAdd.Image = Properties.Resources.img_install;
            this.toolStripButtonAdd.Name = "toolStripButtonAdd";
            this.toolStripButtonAdd.Text = "Add";
            this.installAppToolStripMenuItem.Image = Properties.Resources.img_install;
            this.installAppToolStripMenuItem.Name = "installAppToolStripMenuItem";
            this.installAppToolStripMenuItem.Text = "Install Application...";
            this.installAppToolStripMenuItem.Click += new EventHandler(this.installAppToolStripMenuItem_Click);
            this.uninstallAppToolStripMenuItem.Image = Properties.Resources.img_uninstall;
            this.uninstallAppToolStripMenuItem.Name = "uninstallAppToolStripMenuItem";
            this.uninstallAppToolStripMenuItem.Text = "Uninstall Application...";
            this.uninstallAppToolStripMenuItem.Click += new EventHandler(this.uninstallAppToolStripMenuItem_Click);
            this.cmdScriptToolStripMenuItem.Image = Properties.Resources.img_batch;
            this.cmdScriptToolStripMenuItem.Name = "cmdScriptToolStripMenuItem";
            this.cmdScriptToolStripMenuItem.Text = "Run Command Script...";
            this.cmdScriptToolStripMenuItem.Click += new EventHandler(this.cmdScriptToolStripMenuItem_Click);
            this.vbScriptToolStripMenuItem.Image = Properties.Resources.img_script;
            this.vbScriptToolStripMenuItem.Name = "vbScriptToolStripMenuItem";
            this.vbScriptToolStripMenuItem.Text = "Run VBScript...";
            this.vbScriptToolStripMenuItem.Click += new EventHandler(this.vbScriptToolStripMenuItem_Click);
            this.toolStripButtonEdit.Name = "toolStripButtonEdit";
            this.toolStripButtonEdit.Text = "Edit";
            this.toolStripButtonEdit.Click += new EventHandler(this.toolStripButtonEdit_Click);
            this.toolStripButtonDelete.Image = Properties.Resources.img_delete1;
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Text = "Delete";
            this.toolStripButtonDelete.Click += new EventHandler(this.toolStripButtonDelete_Click);
            this.toolStripButtonUp.Image = Properties.Resources.img_up;
            this.toolStripButtonUp.Name = "toolStripButtonUp";
            this.toolStripButtonUp.Text = "Move Up";
            this.toolStripButtonUp.Click += new EventHandler(this.toolStripButtonUp_Click);
            this.toolStripButtonDown.Image = Properties.Resources.img_down;
            this.toolStripButtonDown.Name = "toolStripButtonDown";
            this.toolStripButtonDown.Text = "Move Down";
            this.toolStripButtonDown.Click += new EventHandler(this.toolStripButtonDown_Click);
            this.listView1.Columns.AddRange(new ColumnHeader[] { this.columnHeaderType, this.columnHeaderTarget, this.columnHeaderParameters, this.columnHeaderCondition });
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.View = View.Details;
            this.listView1.SelectedIndexChanged += new EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.DoubleClick += new EventHandler(this.toolStripButtonEdit_Click);
            this.columnHeaderType.Text = "Action";
            this.columnHeaderType.Width = 140;
            this.columnHeaderTarget.Text = "Target";
            this.columnHeaderTarget.Width = 200;
            this.columnHeaderParameters.Text = "Parameters";
            this.columnHeaderParameters.Width = 120;
            this.columnHeaderCondition.Text = "Condition";
            this.columnHeaderCondition.Width = 200;
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "PaneActions";
            this.Size = new Size(700, 500);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
