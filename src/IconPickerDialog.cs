/*
 * Lets the user pick one icon from a file. FileName and IconIndex are both input and output: when
 * set beforehand, Load lists that file's icons and preselects the index. Browse loads another file
 * starting from the first icon. OK, or a double-click on the list, writes back the file and the
 * chosen index.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using IBuilder.PeTools;

namespace IBuilder
{
    /// <summary>Chooses an icon: a file (.exe, .dll or .ico), then one of its icons.</summary>
    public class IconPickerDialog : Form
    {
        public string FileName { get; set; }
        public int IconIndex { get; set; }

        private TextBox textBoxFile;
        private Button buttonBrowse;
        private ListView listViewIcons;
        private ImageList imageListIcons;
        private Button buttonOK;
        private Button buttonCancel;

        public IconPickerDialog()
        {
            InitializeComponent();
        }

        private void IconPickerDialog_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
                LoadIcons(FileName);
        }

        /// <summary>Lists the file's icons; a file with none, or that cannot be read, lists nothing.</summary>
        void LoadIcons(string file)
        {
            textBoxFile.Text = file;
            listViewIcons.Items.Clear();
            imageListIcons.Images.Clear();
            try
            {
                // An .ico file gives a single 32×32 image; other files give every icon the
                // extractor finds, in its order.
                if (file.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
                    imageListIcons.Images.Add(new Icon(file, 32, 32));
                else
                {
                    var extractor = new IconExtractor(file);
                    for (int i = 0; i < extractor.Count; i++)
                        imageListIcons.Images.Add(new Icon(extractor.GetIcon(i), 32, 32));
                }
            }
            catch (Exception ex)
            {
                // Images added before the failure are still listed below.
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            for (int i = 0; i < imageListIcons.Images.Count; i++)
                listViewIcons.Items.Add(i.ToString(), i);
            if (listViewIcons.Items.Count > 0)
                listViewIcons.Items[Math.Min(IconIndex, listViewIcons.Items.Count - 1)].Selected = true;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = "Icon files (*.ico;*.exe;*.dll)|*.ico;*.exe;*.dll|All files (*.*)|*.*";
            dlg.Title = "Select the icon file";
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            IconIndex = 0;
            LoadIcons(dlg.FileName);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (listViewIcons.SelectedIndices.Count != 1)
                return;
            // The file comes from the read-only box, which the last LoadIcons call set.
            FileName = textBoxFile.Text;
            IconIndex = listViewIcons.SelectedIndices[0];
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.textBoxFile = new TextBox();
            this.buttonBrowse = new Button();
            this.listViewIcons = new ListView();
            this.imageListIcons = new ImageList();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.textBoxFile.Location = new Point(12, 12);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.ReadOnly = true;
            this.textBoxFile.Size = new Size(320, 20);
            this.buttonBrowse.Location = new Point(338, 10);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new Size(75, 23);
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            this.imageListIcons.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListIcons.ImageSize = new Size(32, 32);
            this.listViewIcons.HideSelection = false;
            this.listViewIcons.LargeImageList = this.imageListIcons;
            this.listViewIcons.Location = new Point(12, 40);
            this.listViewIcons.MultiSelect = false;
            this.listViewIcons.Name = "listViewIcons";
            this.listViewIcons.Size = new Size(401, 200);
            this.listViewIcons.DoubleClick += new EventHandler(this.buttonOK_Click);
            this.buttonOK.Location = new Point(257, 250);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(338, 250);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(425, 285);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.listViewIcons);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IconPickerDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Change Icon";
            this.Load += new EventHandler(this.IconPickerDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
