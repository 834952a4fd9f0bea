/*
 * Confirms taking in a folder tree. The constructor counts every file and subfolder below the
 * folder and shows the totals above the read-only path, and OK or Cancel set the result.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace IBuilder
{
    /// <summary>Asks before a whole folder, with its subfolders, is taken into the package.</summary>
    public class FormIncludeDir : Form
    {
        private Label labelText;
        private TextBox textBoxFolder;
        private Button buttonOK;
        private Button buttonCancel;

        public FormIncludeDir(string folder)
        {
            InitializeComponent();
            textBoxFolder.Text = folder;
            int files = 0, dirs = 0;
            // An error during the scan is ignored, and any count not yet taken stays at 0.
            try
            {
                files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Length;
                dirs = Directory.GetDirectories(folder, "*", SearchOption.AllDirectories).Length;
            }
            catch (System.Exception)
            {
            }
            // One is added for the root, so a folder with 3 files and no subfolders reads "3 files
            // in 1 folders".
            labelText.Text = string.Format("All {0} files in {1} folders of this directory will be included in the package:", files, dirs + 1);
        }

        private void InitializeComponent()
        {
            this.labelText = new Label();
            this.textBoxFolder = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelText.Location = new Point(12, 12);
            this.labelText.Name = "labelText";
            this.labelText.Size = new Size(420, 30);
            this.textBoxFolder.Location = new Point(12, 45);
            this.textBoxFolder.Name = "textBoxFolder";
            this.textBoxFolder.ReadOnly = true;
            this.textBoxFolder.Size = new Size(420, 20);
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(276, 80);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(357, 80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(445, 115);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.textBoxFolder);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormIncludeDir";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Include directory";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
