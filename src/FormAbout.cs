/*
 * Shows a fixed-size About dialog with the logo, the product name marked as an evaluation version
 * and the version; OK closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IBuilder
{
    public class FormAbout : Form
    {
        private PictureBox pictureBoxLogo;
        private Label labelProduct;
        private Label labelVersion;
        private Button buttonOK;

        public FormAbout()
        {
            InitializeComponent();
            labelProduct.Text = Application.ProductName + " (evaluation version)";
            labelVersion.Text = "Version " + Application.ProductVersion;
        }

        private void InitializeComponent()
        {
            this.pictureBoxLogo = new PictureBox();
            this.labelProduct = new Label();
            this.labelVersion = new Label();
            this.buttonOK = new Button();
            this.SuspendLayout();
            this.pictureBoxLogo.Image = Properties.Resources.qib48;
            this.pictureBoxLogo.Location = new Point(20, 20);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new Size(48, 48);
            this.labelProduct.AutoSize = true;
            this.labelProduct.Font = new Font("Microsoft Sans Serif", 11F);
            this.labelProduct.Location = new Point(85, 22);
            this.labelProduct.Name = "labelProduct";
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(86, 50);
            this.labelVersion.Name = "labelVersion";
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(245, 90);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.AcceptButton = this.buttonOK;
            this.ClientSize = new Size(335, 125);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
