/*
 * Edits a package's name, version, manufacturer and description in place, and starts MSI or EXE
 * builds. Version and manufacturer are trimmed and stored on every change, while the description
 * is stored as typed. The name is committed only on validation and is written to three places: the
 * package, the PackageItem held in the tree node's Tag, and the node's text. Both build buttons go
 * through the same Build path with a different extension.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBuilder.Data;

namespace IBuilder
{
    /// <summary>A package's properties. A new name shows in the tree and stays unique.</summary>
    internal class PanePackage : Dorsalin.Controls.PaneBase
    {
        Package package;
        TreeNode node;

        private Label labelName;
        private TextBox textBoxName;
        private Label labelVersion;
        private TextBox textBoxVersion;
        private Label labelManufacturer;
        private TextBox textBoxManufacturer;
        private Label labelDescription;
        private TextBox textBoxDescription;
        private Button buttonBuildMsi;
        private Button buttonBuildExe;

        public PanePackage(Package package, TreeNode node)
        {
            this.package = package;
            this.node = node;
            InitializeComponent();
            textBoxName.Text = package.Name;
            textBoxVersion.Text = package.Version;
            textBoxManufacturer.Text = package.Manufacturer;
            textBoxDescription.Text = package.Description;
        }

        private void textBoxName_Validated(object sender, EventArgs e)
        {
            // A blank entry is ignored, and the name box is then reset to the stored name.
            if (!string.IsNullOrWhiteSpace(textBoxName.Text))
            {
                package.Name = GlobalConfig.Config.NewPackageName(textBoxName.Text.Trim(), package);
                ((PackageItem)node.Tag).Name = package.Name;
                // The same name goes to the Package, the node's PackageItem and the visible node
                // text, so that all three agree.
                node.Text = package.Name;
            }
            textBoxName.Text = package.Name;
        }

        private void textBoxVersion_TextChanged(object sender, EventArgs e)
        {
            package.Version = textBoxVersion.Text.Trim();
        }

        private void textBoxManufacturer_TextChanged(object sender, EventArgs e)
        {
            package.Manufacturer = textBoxManufacturer.Text.Trim();
        }

        private void textBoxDescription_TextChanged(object sender, EventArgs e)
        {
            package.Description = textBoxDescription.Text;
        }

        private void buttonBuildMsi_Click(object sender, EventArgs e)
        {
            Build(".msi");
        }

        private void buttonBuildExe_Click(object sender, EventArgs e)
        {
            Build(".exe");
        }

        /// <summary>Saves the package and opens the build window, which builds at once.</summary>
        void Build(string ext)
        {
            // The global config and the package are saved before the build window opens.
            // ShowDialog then blocks this pane until that window closes.
            GlobalConfig.SaveConfig(false);
            ((PackageItem)node.Tag).SavePackage();
            FormBuild frm = new FormBuild(package, ext);
            frm.ShowDialog();
        }

        /// <summary>
        /// The loop places four label and box rows 32 pixels apart. Row i puts its label at y = 33
        /// + 32i and its box at y = 30 + 32i, so the description box (i = 3) starts at y = 126.
        /// After the loop that box is resized to 60 pixels high, ending at 186, just above the
        /// buttons at y = 200. The boxes take tab indexes 0 to 3 from the loop, and the buttons
        /// take 4 and 5.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.labelVersion = new Label();
            this.textBoxVersion = new TextBox();
            this.labelManufacturer = new Label();
            this.textBoxManufacturer = new TextBox();
            this.labelDescription = new Label();
            this.textBoxDescription = new TextBox();
            this.buttonBuildMsi = new Button();
            this.buttonBuildExe = new Button();
            this.SuspendLayout();
            Label[] labels = { labelName, labelVersion, labelManufacturer, labelDescription };
            TextBox[] boxes = { textBoxName, textBoxVersion, textBoxManufacturer, textBoxDescription };
            string[] texts = { "Name:", "Version:", "Manufacturer:", "Description:" };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].AutoSize = true;
                labels[i].Location = new Point(20, 33 + i * 32);
                labels[i].Text = texts[i];
                boxes[i].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                boxes[i].Location = new Point(120, 30 + i * 32);
                boxes[i].Size = new Size(440, 20);
                boxes[i].TabIndex = i;
                this.Controls.Add(labels[i]);
                this.Controls.Add(boxes[i]);
            }
            this.labelName.Name = "labelName";
            this.labelVersion.Name = "labelVersion";
            this.labelManufacturer.Name = "labelManufacturer";
            this.labelDescription.Name = "labelDescription";
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Validated += new EventHandler(this.textBoxName_Validated);
            this.textBoxVersion.Name = "textBoxVersion";
            this.textBoxVersion.TextChanged += new EventHandler(this.textBoxVersion_TextChanged);
            this.textBoxManufacturer.Name = "textBoxManufacturer";
            this.textBoxManufacturer.TextChanged += new EventHandler(this.textBoxManufacturer_TextChanged);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Size = new Size(440, 60);
            this.textBoxDescription.TextChanged += new EventHandler(this.textBoxDescription_TextChanged);
            this.buttonBuildMsi.Image = Properties.Resources.img_build1;
            this.buttonBuildMsi.ImageAlign = ContentAlignment.MiddleLeft;
            this.buttonBuildMsi.Location = new Point(120, 200);
            this.buttonBuildMsi.Name = "buttonBuildMsi";
            this.buttonBuildMsi.Size = new Size(120, 28);
            this.buttonBuildMsi.TabIndex = 4;
            this.buttonBuildMsi.Text = "Build MSI";
            this.buttonBuildMsi.Click += new EventHandler(this.buttonBuildMsi_Click);
            this.buttonBuildExe.Image = Properties.Resources.img_build1;
            this.buttonBuildExe.ImageAlign = ContentAlignment.MiddleLeft;
            this.buttonBuildExe.Location = new Point(250, 200);
            this.buttonBuildExe.Name = "buttonBuildExe";
            this.buttonBuildExe.Size = new Size(120, 28);
            this.buttonBuildExe.TabIndex = 5;
            this.buttonBuildExe.Text = "Build EXE";
            this.buttonBuildExe.Click += new EventHandler(this.buttonBuildExe_Click);
            this.Controls.Add(this.buttonBuildMsi);
            this.Controls.Add(this.buttonBuildExe);
            this.Name = "PanePackage";
            this.Size = new Size(600, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
