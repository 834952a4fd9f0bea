/*
 * Shows and edits the repackager's two exclusion lists held in GlobalConfig.Config. The
 * constructor copies them into the boxes, and Defaults replaces the boxes from resources without
 * saving. OK writes both lists back and saves the settings only, not the packages.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace IBuilder
{
    /// <summary>
    /// The repackager's scan filters: folders and registry keys whose changes it leaves out, one a
    /// line. A folder given to the form is added to the file filters.
    /// </summary>
    public class FormRepackagerOptions : Form
    {
        private Label labelFiles;
        private TextBox textBoxFileFilters;
        private Label labelRegistry;
        private TextBox textBoxRegFilters;
        private Button buttonDefaults;
        private Button buttonOK;
        private Button buttonCancel;

        public FormRepackagerOptions(string folder)
        {
            InitializeComponent();
            textBoxFileFilters.Text = GlobalConfig.Config.FileFilters;
            textBoxRegFilters.Text = GlobalConfig.Config.RegistryFilters;
            // The folder is added only when no existing line equals it, ignoring case. TrimEnd
            // drops trailing line breaks so that no blank line comes before it.
            if (folder != null && !textBoxFileFilters.Lines.Contains(folder, StringComparer.OrdinalIgnoreCase))
                textBoxFileFilters.Text = textBoxFileFilters.Text.TrimEnd() + Environment.NewLine + folder;
        }

        private void buttonDefaults_Click(object sender, EventArgs e)
        {
            textBoxFileFilters.Text = Properties.Resources.ffilters;
            textBoxRegFilters.Text = Properties.Resources.rfilters;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Text is stored as typed, one filter a line.
            GlobalConfig.Config.FileFilters = textBoxFileFilters.Text;
            GlobalConfig.Config.RegistryFilters = textBoxRegFilters.Text;
            GlobalConfig.SaveConfig(false);
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelFiles = new Label();
            this.textBoxFileFilters = new TextBox();
            this.labelRegistry = new Label();
            this.textBoxRegFilters = new TextBox();
            this.buttonDefaults = new Button();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelFiles.AutoSize = true;
            this.labelFiles.Location = new Point(12, 9);
            this.labelFiles.Name = "labelFiles";
            this.labelFiles.Text = "Folders excluded from the scan:";
            this.textBoxFileFilters.Location = new Point(12, 27);
            this.textBoxFileFilters.Multiline = true;
            this.textBoxFileFilters.Name = "textBoxFileFilters";
            this.textBoxFileFilters.ScrollBars = ScrollBars.Both;
            this.textBoxFileFilters.Size = new Size(460, 130);
            this.textBoxFileFilters.WordWrap = false;
            this.labelRegistry.AutoSize = true;
            this.labelRegistry.Location = new Point(12, 165);
            this.labelRegistry.Name = "labelRegistry";
            this.labelRegistry.Text = "Registry keys excluded from the scan:";
            this.textBoxRegFilters.Location = new Point(12, 183);
            this.textBoxRegFilters.Multiline = true;
            this.textBoxRegFilters.Name = "textBoxRegFilters";
            this.textBoxRegFilters.ScrollBars = ScrollBars.Both;
            this.textBoxRegFilters.Size = new Size(460, 130);
            this.textBoxRegFilters.WordWrap = false;
            this.buttonDefaults.Location = new Point(12, 325);
            this.buttonDefaults.Name = "buttonDefaults";
            this.buttonDefaults.Size = new Size(90, 23);
            this.buttonDefaults.Text = "Defaults";
            this.buttonDefaults.Click += new EventHandler(this.buttonDefaults_Click);
            this.buttonOK.Location = new Point(316, 325);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(397, 325);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(485, 360);
            this.Controls.Add(this.labelFiles);
            this.Controls.Add(this.textBoxFileFilters);
            this.Controls.Add(this.labelRegistry);
            this.Controls.Add(this.textBoxRegFilters);
            this.Controls.Add(this.buttonDefaults);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRepackagerOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Repackager Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
