/*
 * Edits one RegValueItem in place. The constructor fills the name and data boxes and the type
 * list, and Load selects the current type. OK runs CheckData before writing anything back. A
 * refused check shows a warning and keeps the dialog open with the data box focused, so Cancel or
 * a refusal leaves the item unchanged.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;

namespace IBuilder
{
    /// <summary>Edits a registry value: name, type and data; data that does not fit the type is refused.</summary>
    public class FormRegValue : Form
    {
        /// <summary>
        /// The item passed in; OK writes into this same object, which Value hands back.
        /// </summary>
        RegValueItem value;

        private Label labelName;
        private TextBox textBoxName;
        private Label labelType;
        private ComboBox comboBoxType;
        private Label labelData;
        private TextBox textBoxData;
        private Button buttonOK;
        private Button buttonCancel;

        public RegValueItem Value { get { return value; } }

        public FormRegValue(RegValueItem value)
        {
            this.value = value;
            InitializeComponent();
            comboBoxType.DataSource = Enum.GetValues(typeof(RegValueType));
            textBoxName.Text = value.Name;
            textBoxData.Text = value.Data;
        }

        private void FormRegValue_Load(object sender, EventArgs e)
        {
            comboBoxType.SelectedItem = value.Type;
        }

        /// <summary>
        /// Null when the data fits the type, else the reason: a DWord is a 32-bit number (decimal
        /// or 0x hex), Binary an even count of hex digits.
        /// </summary>
        public static string CheckData(RegValueType type, string data)
        {
            // Null becomes empty. After trimming, empty data fails as a DWord but passes as
            // Binary, and every other type passes unchecked.
            data = (data ?? "").Trim();
            if (type == RegValueType.DWord)
            {
                uint n;
                // "0x1F" parses as hex to 31. "4294967296" overflows uint and fails.
                // NumberStyles.None refuses signs, so "-1" fails too, and a bare "0x" leaves
                // nothing to parse.
                bool ok = data.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    ? uint.TryParse(data.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n)
                    : uint.TryParse(data, NumberStyles.None, CultureInfo.InvariantCulture, out n);
                if (!ok)
                    return "A DWORD value must be a number from 0 to 4294967295, or 0x followed by hex digits.";
            }
            else if (type == RegValueType.Binary)
            {
                // Spaces and commas only separate bytes: "01 A0,FF" becomes "01A0FF", which is six
                // digits, or three bytes.
                string hex = data.Replace(" ", "").Replace(",", "");
                if (hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit))
                    return "Binary data must be pairs of hex digits, such as 01 A0 FF.";
            }
            return null;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            var type = (RegValueType)comboBoxType.SelectedItem;
            string error = CheckData(type, textBoxData.Text);
            if (error != null)
            {
                MessageBox.Show(error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxData.Focus();
                return;
            }
            value.Name = textBoxName.Text.Trim();
            value.Type = type;
            // Multi-string data keeps its leading and trailing lines; other types are trimmed, as
            // CheckData saw them.
            value.Data = type == RegValueType.MultiString ? textBoxData.Text : textBoxData.Text.Trim();
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.labelType = new Label();
            this.comboBoxType = new ComboBox();
            this.labelData = new Label();
            this.textBoxData = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(12, 15);
            this.labelName.Name = "labelName";
            this.labelName.Text = "Name:";
            this.textBoxName.Location = new Point(80, 12);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(300, 20);
            this.labelType.AutoSize = true;
            this.labelType.Location = new Point(12, 45);
            this.labelType.Name = "labelType";
            this.labelType.Text = "Type:";
            this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxType.Location = new Point(80, 42);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new Size(150, 21);
            this.labelData.AutoSize = true;
            this.labelData.Location = new Point(12, 75);
            this.labelData.Name = "labelData";
            this.labelData.Text = "Data:";
            this.textBoxData.AcceptsReturn = true;
            this.textBoxData.Location = new Point(80, 72);
            this.textBoxData.Multiline = true;
            this.textBoxData.Name = "textBoxData";
            this.textBoxData.ScrollBars = ScrollBars.Vertical;
            this.textBoxData.Size = new Size(300, 60);
            this.buttonOK.Location = new Point(224, 145);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(305, 145);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(395, 180);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelData);
            this.Controls.Add(this.textBoxData);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRegValue";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Registry value";
            this.Load += new EventHandler(this.FormRegValue_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
