/*
 * Edits a script action in place. The constructor copies the action's script, condition and
 * fail-on-error flag into the controls, and OK writes them back to the same IntAction only when
 * the script is not blank. Cancel writes nothing.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using IBuilder.Data;

namespace IBuilder
{
    /// <summary>Edits a Run Command Script or Run VBScript action: the script text, its condition and fail on error.</summary>
    public class FormActScript : Form
    {
        IntAction _action;
        public IntAction Action { get { return _action; } }

        private Label labelScript;
        private TextBox textBoxScript;
        private Label labelCondition;
        private TextBox textBoxCondition;
        private CheckBox checkBoxFailOnError;
        private Button buttonOK;
        private Button buttonCancel;

        public FormActScript(IntAction action)
        {
            _action = action;
            InitializeComponent();
            Text = action.ActionType == IntActionType.RunScript ? "Run VBScript" : "Run Command Script";
            Icon = Icon.FromHandle((action.ActionType == IntActionType.RunScript ? Properties.Resources.img_script : Properties.Resources.img_batch).GetHicon());
            // The script is stored as UTF-8 bytes; a null script shows as an empty box.
            textBoxScript.Text = action.Script == null ? "" : Encoding.UTF8.GetString(action.Script);
            textBoxCondition.Text = action.Condition;
            checkBoxFailOnError.Checked = action.FailOnError;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // A blank script keeps the dialog open with focus on the box; no message is shown and
            // nothing is saved.
            if (string.IsNullOrWhiteSpace(textBoxScript.Text))
            {
                textBoxScript.Focus();
                return;
            }
            _action.Script = Encoding.UTF8.GetBytes(textBoxScript.Text);
            // A blank condition is stored as null, otherwise trimmed, so "  x > 1 " becomes "x >
            // 1".
            _action.Condition = string.IsNullOrWhiteSpace(textBoxCondition.Text) ? null : textBoxCondition.Text.Trim();
            _action.FailOnError = checkBoxFailOnError.Checked;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelScript = new Label();
            this.textBoxScript = new TextBox();
            this.labelCondition = new Label();
            this.textBoxCondition = new TextBox();
            this.checkBoxFailOnError = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelScript.AutoSize = true;
            this.labelScript.Location = new Point(12, 9);
            this.labelScript.Name = "labelScript";
            this.labelScript.Text = "Script:";
            this.textBoxScript.AcceptsReturn = true;
            this.textBoxScript.AcceptsTab = true;
            this.textBoxScript.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxScript.Font = new Font(FontFamily.GenericMonospace, 9F);
            this.textBoxScript.Location = new Point(12, 27);
            this.textBoxScript.Multiline = true;
            this.textBoxScript.Name = "textBoxScript";
            this.textBoxScript.ScrollBars = ScrollBars.Both;
            this.textBoxScript.Size = new Size(500, 220);
            this.textBoxScript.WordWrap = false;
            this.labelCondition.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.labelCondition.AutoSize = true;
            this.labelCondition.Location = new Point(12, 260);
            this.labelCondition.Name = "labelCondition";
            this.labelCondition.Text = "Execute condition:";
            this.textBoxCondition.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxCondition.Location = new Point(120, 257);
            this.textBoxCondition.Name = "textBoxCondition";
            this.textBoxCondition.Size = new Size(392, 20);
            this.checkBoxFailOnError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBoxFailOnError.AutoSize = true;
            this.checkBoxFailOnError.Location = new Point(12, 290);
            this.checkBoxFailOnError.Name = "checkBoxFailOnError";
            this.checkBoxFailOnError.Text = "Fail on error";
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(356, 288);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(437, 288);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(524, 322);
            this.Controls.Add(this.labelScript);
            this.Controls.Add(this.textBoxScript);
            this.Controls.Add(this.labelCondition);
            this.Controls.Add(this.textBoxCondition);
            this.Controls.Add(this.checkBoxFailOnError);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "FormActScript";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
