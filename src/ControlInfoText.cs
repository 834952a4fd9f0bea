/*
 * Shows a 32-pixel info icon at the top left with a label 8 pixels to its right. InfoText reads
 * and sets the label's text, and the label, anchored on all four sides, stretches as the control
 * resizes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace IBuilder
{
    /// <summary>An info icon beside a block of explanatory text, shown on the wizard's pages.</summary>
    public class ControlInfoText : UserControl
    {
        private PictureBox pictureBoxInfo;
        private Label labelInfo;

        public ControlInfoText()
        {
            InitializeComponent();
        }

        public string InfoText
        {
            get { return labelInfo.Text; }
            set { labelInfo.Text = value; }
        }

        private void InitializeComponent()
        {
            this.pictureBoxInfo = new PictureBox();
            this.labelInfo = new Label();
            this.SuspendLayout();
            this.pictureBoxInfo.Image = Properties.Resources.img_info32;
            this.pictureBoxInfo.Location = new Point(0, 0);
            this.pictureBoxInfo.Name = "pictureBoxInfo";
            this.pictureBoxInfo.Size = new Size(32, 32);
            this.labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelInfo.Location = new Point(40, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new Size(110, 150);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.pictureBoxInfo);
            this.Name = "ControlInfoText";
            this.Size = new Size(150, 150);
            this.ResumeLayout(false);
        }
    }
}
