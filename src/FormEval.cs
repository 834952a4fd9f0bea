/*
 * Shows a fixed evaluation notice with an info icon; the Continue button is the accept button and
 * closes with DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace IBuilder
{
    /// <summary>The evaluation notice shown before every build.</summary>
    public class FormEval : Form
    {
        private PictureBox pictureBoxInfo;
        private Label labelText;
        private Button buttonOK;

        public FormEval()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.pictureBoxInfo = new PictureBox();
            this.labelText = new Label();
            this.buttonOK = new Button();
            this.SuspendLayout();
            this.pictureBoxInfo.Image = Properties.Resources.img_info32;
            this.pictureBoxInfo.Location = new Point(15, 15);
            this.pictureBoxInfo.Name = "pictureBoxInfo";
            this.pictureBoxInfo.Size = new Size(32, 32);
            this.labelText.Location = new Point(60, 15);
            this.labelText.Name = "labelText";
            this.labelText.Size = new Size(300, 60);
            this.labelText.Text = "This is an evaluation version of " + Application.ProductName + ".\r\nPackages built with it are for evaluation only.";
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(285, 85);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "Continue";
            this.AcceptButton = this.buttonOK;
            this.ClientSize = new Size(375, 120);
            this.Controls.Add(this.pictureBoxInfo);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEval";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Evaluation version";
            this.ResumeLayout(false);
        }
    }
}
