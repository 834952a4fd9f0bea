/*
 * Shows one feature's name and description and writes edits straight back to the FeatureItem it
 * was given. The description is copied on every keystroke. The name is committed only when the box
 * loses focus and validates: it goes through the config's feature-naming call, and the result is
 * written to both the feature and its tree node.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBuilder.Data;

namespace IBuilder
{
    /// <summary>A feature's properties. A new name shows in the tree and stays unique in the package.</summary>
    internal class PaneFeature : Dorsalin.Controls.PaneBase
    {
        Package package;
        FeatureItem feature;
        TreeNode node;

        private Label labelName;
        private TextBox textBoxName;
        private Label labelDescription;
        private TextBox textBoxDescription;

        /// <summary>
        /// The fields must be assigned before the text boxes are filled, because setting the
        /// description text fires TextChanged, and that handler writes to the feature field.
        /// </summary>
        public PaneFeature(Package package, FeatureItem feature, TreeNode node)
        {
            this.package = package;
            this.feature = feature;
            this.node = node;
            InitializeComponent();
            textBoxName.Text = feature.Name;
            textBoxDescription.Text = feature.Description;
        }

        private void textBoxName_Validated(object sender, EventArgs e)
        {
            // A blank or whitespace-only entry changes nothing.
            if (!string.IsNullOrWhiteSpace(textBoxName.Text))
            {
                // The trimmed text is passed along with the package and this feature; for example,
                // "  Core  " is passed as "Core".
                feature.Name = GlobalConfig.Config.NewFeatureName(textBoxName.Text.Trim(), package, feature);
                node.Text = feature.Name;
            }
            // This runs in every case, so the box shows what was actually kept: the adjusted name,
            // or the old name when the entry was blank.
            textBoxName.Text = feature.Name;
        }

        private void textBoxDescription_TextChanged(object sender, EventArgs e)
        {
            feature.Description = textBoxDescription.Text;
        }

        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.labelDescription = new Label();
            this.textBoxDescription = new TextBox();
            this.SuspendLayout();
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(20, 33);
            this.labelName.Name = "labelName";
            this.labelName.Text = "Name:";
            this.textBoxName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxName.Location = new Point(120, 30);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(440, 20);
            this.textBoxName.TabIndex = 0;
            this.textBoxName.Validated += new EventHandler(this.textBoxName_Validated);
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new Point(20, 65);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Text = "Description:";
            this.textBoxDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxDescription.Location = new Point(120, 62);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new Size(440, 60);
            this.textBoxDescription.TabIndex = 1;
            this.textBoxDescription.TextChanged += new EventHandler(this.textBoxDescription_TextChanged);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.textBoxDescription);
            this.Name = "PaneFeature";
            this.Size = new Size(600, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
