/*
 * Edits a Data.Shortcut in a modal dialog. Load copies the passed shortcut, or a fresh one, into
 * the controls and shows its icon, taken from stored IconBin bytes or extracted from the target's
 * source file at IconIndex. Picking a target fills the name and target and previews the file's
 * shell icon. The icon button and its menu set icon, iconindex and exeicon through
 * UpdateButtonIcon, and OK writes all of these back into the same shortcut object, which callers
 * read through NewShortcut.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IBuilder.PeTools;

namespace IBuilder
{
    public class FormShortcut : Form
    {
        /// <summary>
        /// Object being edited; OK writes into it in place, and Load creates it when the
        /// constructor got null.
        /// </summary>
        Data.Shortcut shortcut;
        Icon icon;
        int iconindex;
        /// <summary>
        /// True when the icon is taken from the target's own source exe, so OK stores only
        /// IconIndex and no bytes.
        /// </summary>
        bool exeicon;
        /// <summary>
        /// On-disk file behind the target; used to extract icons and as the picker's starting file,
        /// and may stay null.
        /// </summary>
        String sourcepath;

        private IContainer components;
        private Button buttonCancel;
        private Button buttonOK;
        private TextBox textBoxTarget;
        private Button buttonTarget;
        private TextBox textBoxDirectory;
        private Button buttonDirectory;
        private TextBox textBoxArguments;
        private Button buttonIcon;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox checkBoxAdvertised;
        private TextBox textBoxComment;
        private TextBox textBoxName;
        private ContextMenuStrip contextMenuIcon;
        private ToolStripMenuItem browseIconMenuItem;
        private ToolStripMenuItem removeIconMenuItem;

        public Data.Shortcut NewShortcut
        {
            get { return shortcut; }
        }

        public FormShortcut(Data.Shortcut shortcut = null)
        {
            this.shortcut = shortcut;
            InitializeComponent();
            this.Icon = Icon.FromHandle(Properties.Resources.img_shortcut.GetHicon());
        }

        private void FormShortcut_Load(object sender, EventArgs e)
        {
            // The size at load becomes the minimum, so the dialog cannot shrink below its designed
            // layout.
            this.MinimumSize = new Size(this.Width, this.Height);
            
            if (shortcut == null)
            {
                // Create new shortcut info
                shortcut = new Data.Shortcut();
                // OK starts disabled, and setting this text raises TextChanged, which enables it.
                textBoxName.Text = "New Shortcut #1";
            }
            else
            {
                textBoxName.Text = shortcut.Name;
                iconindex = shortcut.IconIndex;

                // When the target matches no file item, sourcepath stays null.
                Data.FileItem sourcefile = GlobalConfig.SelectedFeature.FindFileItem(shortcut.Path);
                if (sourcefile != null)
                    sourcepath = sourcefile.Path;
                
                // Any failure while loading the icon is swallowed so the dialog still opens, just
                // without an icon image.
                try
                {
                    if (shortcut.IconBin != null)
                    {
                        icon = IconExtractor.BytesToIcon(shortcut.IconBin);
                    }
                    else
                    {
                        IconExtractor iconext = new IconExtractor(sourcepath);
                        icon = iconext.GetIcon(shortcut.IconIndex);
                        exeicon = true;
                    }

                    if (icon != null)
                        buttonIcon.Image = icon.ToBitmap();
                }
                catch (Exception) { }
            }

            // An imageless button shows ".." in popup style as a browse hint.
            if (buttonIcon.Image == null)
            {
                buttonIcon.Text = ".."; 
                buttonIcon.FlatStyle = FlatStyle.Popup;
            }
            
            textBoxTarget.Text = shortcut.Path;
            textBoxDirectory.Text = shortcut.Directory;
            textBoxArguments.Text = shortcut.Arguments;
            textBoxComment.Text = shortcut.Description;
            checkBoxAdvertised.Checked = shortcut.Advertised;
        }

        private void buttonTarget_Click(object sender, EventArgs e)
        {
            FormSelectFile dlg = new FormSelectFile(null, null);
            if (dlg.ShowDialog() == DialogResult.Cancel) 
                return;

            // The target box holds the feature path from GetFilePath, while sourcepath keeps the
            // real file path.
            textBoxTarget.Text = GlobalConfig.SelectedFeature.GetFilePath( dlg.TargetFile );
            textBoxName.Text = System.IO.Path.GetFileNameWithoutExtension(textBoxTarget.Text);
            sourcepath = dlg.TargetFile.Path;

            if (System.IO.File.Exists(sourcepath))
            {
                // Only the button image changes here; icon, iconindex and exeicon keep their
                // earlier values.
                Icon iconbt = IconTools.GetIconForFile(sourcepath, ShellIconSize.LargeIcon);
                buttonIcon.Image = iconbt.ToBitmap();
            }
            else
            {
                buttonIcon.Image = null;
            }
        }

        private void buttonDirectory_Click(object sender, EventArgs e)
        {
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only names such as "   " keep OK disabled.
            buttonOK.Enabled = !String.IsNullOrWhiteSpace(textBoxName.Text);
        }

        private void buttonIcon_Click(object sender, EventArgs e)
        {
            if (buttonIcon.Image == null)
            {
                BrowseForIcon();
            }
            else
            {
                // Bottom-left corner of the button, converted to screen coordinates, so the menu
                // opens just below it.
                Point clickpt = new Point(buttonIcon.Location.X, buttonIcon.Location.Y + buttonIcon.Height);
                contextMenuIcon.Show(this.PointToScreen(clickpt));
            }
        }

        void BrowseForIcon()
        {
            IconPickerDialog dlg = new IconPickerDialog();
            dlg.FileName = sourcepath;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                UpdateButtonIcon(dlg.FileName, dlg.IconIndex);
            }
        }

        /// <summary>
        /// Loads a picked icon: .ico files are read whole, and any other file is opened with
        /// IconExtractor at icoidx.
        /// </summary>
        void UpdateButtonIcon(String filename, int icoidx)
        {
            // Reset first so that an index picked earlier is not saved with an .ico file or an
            // icon from another exe. A failed load restores it with the icon kept.
            int previousindex = iconindex;
            iconindex = 0;
            try
            {
                // Lowercased first, so "APP.ICO" is treated as an icon file too.
                if (System.IO.Path.GetExtension(filename.ToLower()) == ".ico")
                {
                    icon = new Icon(filename);
                    exeicon = false;
                }
                else
                {
                    IconExtractor iconext = new IconExtractor(filename);
                    icon = iconext.GetIcon(icoidx);

                    // Check if one of the builder exe's is selected.
                    // Set the 'exeicon' flag and use original exe icons.
                    string srcexepath = GlobalConfig.SelectedFeature.GetSourceFilePath(textBoxTarget.Text);
                    // Case-insensitive match with the target's source file; e.g. a target
                    // resolving to C:\b\App.exe and a pick of c:\b\app.exe at index 2 give exeicon
                    // true and iconindex 2, while a pick from another DLL keeps iconindex 0 so the
                    // bytes get embedded.
                    exeicon = (srcexepath != null  &&  filename.ToLower() == srcexepath.ToLower());
                    if (exeicon)
                    {
                        iconindex = icoidx;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the earlier index is restored and the button image is left unchanged.
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                iconindex = previousindex;
                return;
            }

            if (icon != null)
            {
                buttonIcon.Image = icon.ToBitmap();
            }

            if (buttonIcon.Image == null)
            {
                buttonIcon.Text = "..";
                buttonIcon.FlatStyle = FlatStyle.Popup;
            }
            else
            {
                buttonIcon.Text = "";
                buttonIcon.FlatStyle = FlatStyle.Flat;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // An empty target keeps the dialog open, because DialogResult is not set, and focuses
            // the target box.
            if (String.IsNullOrEmpty(textBoxTarget.Text))
            {
                textBoxTarget.Focus();
                return;
            }

            shortcut.Name = textBoxName.Text;
            shortcut.Path = textBoxTarget.Text;
            shortcut.Directory = textBoxDirectory.Text;
            shortcut.Arguments = textBoxArguments.Text;
            shortcut.Description = textBoxComment.Text;
            shortcut.Advertised = checkBoxAdvertised.Checked;

            shortcut.IconIndex = iconindex;

            // Custom icons are embedded as bytes; exe icons and no icon store null, leaving
            // IconIndex to locate the icon.
            if (!exeicon && icon != null)
            {
                shortcut.IconBin = IconExtractor.IconToBytes(icon);
            }
            else
            {
                shortcut.IconBin = null;
            }
            
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void browseIconMenuItem_Click(object sender, EventArgs e)
        {
            BrowseForIcon();
        }

        private void removeIconMenuItem_Click(object sender, EventArgs e)
        {
            // With icon null, a later OK writes IconBin null and IconIndex 0.
            icon = null;
            iconindex = 0;
            buttonIcon.Image = null;
            buttonIcon.Text = "..";
            buttonIcon.FlatStyle = FlatStyle.Popup;
        }

        /// <summary>
        /// Releases the designer container, which owns the icon context menu, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a three-column table with rows for Name, Target, Directory, Arguments,
        /// Comment, Icon and MSI options; OK starts disabled and is the AcceptButton, Cancel
        /// returns DialogResult.Cancel, and the directory button is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.textBoxTarget = new TextBox();
            this.buttonTarget = new Button();
            this.textBoxDirectory = new TextBox();
            this.buttonDirectory = new Button();
            this.textBoxArguments = new TextBox();
            this.buttonIcon = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.textBoxComment = new TextBox();
            this.textBoxName = new TextBox();
            this.checkBoxAdvertised = new CheckBox();
            this.contextMenuIcon = new ContextMenuStrip(this.components);
            this.browseIconMenuItem = new ToolStripMenuItem();
            this.removeIconMenuItem = new ToolStripMenuItem();
            Label label2 = new Label();
            Label label3 = new Label();
            Label label4 = new Label();
            Label label5 = new Label();
            Label label6 = new Label();
            Label label7 = new Label();
            Label label1 = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.contextMenuIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            label2.Anchor = AnchorStyles.Left;
            label2.AutoSize = true;
            label2.Location = new Point(10, 41);
            label2.Name = "label2";
            label2.Size = new Size(38, 13);
            label2.TabIndex = 4;
            label2.Text = "Target";
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Left;
            label3.AutoSize = true;
            label3.Location = new Point(10, 66);
            label3.Name = "label3";
            label3.Size = new Size(49, 13);
            label3.TabIndex = 4;
            label3.Text = "Directory";
            // 
            // label4
            // 
            label4.Anchor = AnchorStyles.Left;
            label4.AutoSize = true;
            label4.Location = new Point(10, 91);
            label4.Name = "label4";
            label4.Size = new Size(57, 13);
            label4.TabIndex = 4;
            label4.Text = "Arguments";
            // 
            // label5
            // 
            label5.Anchor = AnchorStyles.Left;
            label5.AutoSize = true;
            label5.Location = new Point(10, 148);
            label5.Name = "label5";
            label5.Size = new Size(28, 13);
            label5.TabIndex = 4;
            label5.Text = "Icon";
            // 
            // label6
            // 
            label6.Anchor = AnchorStyles.Left;
            label6.AutoSize = true;
            label6.Location = new Point(10, 181);
            label6.Name = "label6";
            label6.Size = new Size(63, 13);
            label6.TabIndex = 9;
            label6.Text = "MSI options";
            // 
            // label7
            // 
            label7.Anchor = AnchorStyles.Left;
            label7.AutoSize = true;
            label7.Location = new Point(10, 116);
            label7.Name = "label7";
            label7.Size = new Size(51, 13);
            label7.TabIndex = 4;
            label7.Text = "Comment";
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Left;
            label1.AutoSize = true;
            label1.Location = new Point(10, 16);
            label1.Name = "label1";
            label1.Size = new Size(35, 13);
            label1.TabIndex = 4;
            label1.Text = "Name";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(386, 203);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new Point(305, 203);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // textBoxTarget
            // 
            this.textBoxTarget.Dock = DockStyle.Fill;
            this.textBoxTarget.Location = new Point(93, 38);
            this.textBoxTarget.Name = "textBoxTarget";
            this.textBoxTarget.Size = new Size(337, 20);
            this.textBoxTarget.TabIndex = 1;
            // 
            // buttonTarget
            // 
            this.buttonTarget.Location = new Point(436, 38);
            this.buttonTarget.Name = "buttonTarget";
            this.buttonTarget.Size = new Size(25, 19);
            this.buttonTarget.TabIndex = 2;
            this.buttonTarget.Text = "...";
            this.buttonTarget.UseVisualStyleBackColor = true;
            this.buttonTarget.Click += new EventHandler(this.buttonTarget_Click);
            // 
            // textBoxDirectory
            // 
            this.textBoxDirectory.Dock = DockStyle.Fill;
            this.textBoxDirectory.Location = new Point(93, 63);
            this.textBoxDirectory.Name = "textBoxDirectory";
            this.textBoxDirectory.Size = new Size(337, 20);
            this.textBoxDirectory.TabIndex = 3;
            // 
            // buttonDirectory
            // 
            this.buttonDirectory.Location = new Point(436, 63);
            this.buttonDirectory.Name = "buttonDirectory";
            this.buttonDirectory.Size = new Size(25, 19);
            this.buttonDirectory.TabIndex = 4;
            this.buttonDirectory.Text = "...";
            this.buttonDirectory.UseVisualStyleBackColor = true;
            this.buttonDirectory.Visible = false;
            this.buttonDirectory.Click += new EventHandler(this.buttonDirectory_Click);
            // 
            // textBoxArguments
            // 
            this.textBoxArguments.Dock = DockStyle.Fill;
            this.textBoxArguments.Location = new Point(93, 88);
            this.textBoxArguments.Name = "textBoxArguments";
            this.textBoxArguments.Size = new Size(337, 20);
            this.textBoxArguments.TabIndex = 5;
            // 
            // buttonIcon
            // 
            this.buttonIcon.Anchor = AnchorStyles.Left;
            this.buttonIcon.FlatAppearance.BorderSize = 0;
            this.buttonIcon.FlatStyle = FlatStyle.Flat;
            this.buttonIcon.Location = new Point(93, 138);
            this.buttonIcon.Name = "buttonIcon";
            this.buttonIcon.Size = new Size(34, 34);
            this.buttonIcon.TabIndex = 7;
            this.buttonIcon.UseVisualStyleBackColor = true;
            this.buttonIcon.Click += new EventHandler(this.buttonIcon_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 19.66759F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 80.33241F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.textBoxComment, 1, 4);
            this.tableLayoutPanel1.Controls.Add(label6, 0, 6);
            this.tableLayoutPanel1.Controls.Add(label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxDirectory, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonDirectory, 2, 2);
            this.tableLayoutPanel1.Controls.Add(label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonTarget, 2, 1);
            this.tableLayoutPanel1.Controls.Add(label4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.textBoxTarget, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxArguments, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.buttonIcon, 1, 5);
            this.tableLayoutPanel1.Controls.Add(label5, 0, 5);
            this.tableLayoutPanel1.Controls.Add(label7, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxAdvertised, 1, 6);
            this.tableLayoutPanel1.Dock = DockStyle.Top;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new Padding(7, 10, 7, 0);
            this.tableLayoutPanel1.RowCount = 8;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.Size = new Size(472, 197);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // textBoxComment
            // 
            this.textBoxComment.Dock = DockStyle.Fill;
            this.textBoxComment.Location = new Point(93, 113);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new Size(337, 20);
            this.textBoxComment.TabIndex = 6;
            // 
            // textBoxName
            // 
            this.textBoxName.Dock = DockStyle.Fill;
            this.textBoxName.Location = new Point(93, 13);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(337, 20);
            this.textBoxName.TabIndex = 0;
            this.textBoxName.TextChanged += new EventHandler(this.textBoxName_TextChanged);
            // 
            // checkBoxAdvertised
            // 
            this.checkBoxAdvertised.AutoSize = true;
            this.checkBoxAdvertised.Location = new Point(93, 178);
            this.checkBoxAdvertised.Name = "checkBoxAdvertised";
            this.checkBoxAdvertised.Size = new Size(76, 17);
            this.checkBoxAdvertised.TabIndex = 8;
            this.checkBoxAdvertised.Text = "Advertised";
            this.checkBoxAdvertised.UseVisualStyleBackColor = true;
            // 
            // contextMenuIcon
            // 
            this.contextMenuIcon.Items.AddRange(new ToolStripItem[] {
            this.browseIconMenuItem,
            this.removeIconMenuItem});
            this.contextMenuIcon.Name = "contextMenuIcon";
            this.contextMenuIcon.RenderMode = ToolStripRenderMode.System;
            this.contextMenuIcon.ShowImageMargin = false;
            this.contextMenuIcon.Size = new Size(97, 48);
            // 
            // browseIconMenuItem
            // 
            this.browseIconMenuItem.Name = "browseIconMenuItem";
            this.browseIconMenuItem.Size = new Size(96, 22);
            this.browseIconMenuItem.Text = "Browse...";
            this.browseIconMenuItem.Click += new EventHandler(this.browseIconMenuItem_Click);
            // 
            // removeIconMenuItem
            // 
            this.removeIconMenuItem.Name = "removeIconMenuItem";
            this.removeIconMenuItem.Size = new Size(96, 22);
            this.removeIconMenuItem.Text = "Remove";
            this.removeIconMenuItem.Click += new EventHandler(this.removeIconMenuItem_Click);
            // 
            // FormShortcut
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(472, 234);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormShortcut";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Shortcut";
            this.Load += new EventHandler(this.FormShortcut_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.contextMenuIcon.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
