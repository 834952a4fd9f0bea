/*
 * Collects an install condition of app key, version and OS platform, handed back through read-only
 * properties after OK. The constructor fills the text boxes and keeps the platform, which Load
 * then selects once the combo box is bound to the enum values. The "..." button fills key and
 * version from the installed apps list. OK warns when a typed key is not found in the registry but
 * lets the user keep it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBuilder.Data;
using IBuilder.Properties;
using IBuilder.Tools;

namespace IBuilder
{
    /// <summary>
    /// When an install action runs: only if the application (its key under the registry's
    /// Uninstall key) is not installed, or is installed in another version, and on which platform.
    /// </summary>
    public class FormAppInstallCondition : Form
    {
        public string AppKey { get; private set; }
        public string Version { get; private set; }
        public eOSPlatform OsPlatform { get; private set; }

        private Label labelAppKey;
        private TextBox textBoxAppKey;
        private Button buttonApps;
        private Label labelVersion;
        private TextBox textBoxVersion;
        private Label labelPlatform;
        private ComboBox comboBoxPlatform;
        private Button buttonOK;
        private Button buttonCancel;

        public FormAppInstallCondition(string appkey, string version, eOSPlatform osplatform)
        {
            InitializeComponent();
            comboBoxPlatform.DataSource = Enum.GetValues(typeof(eOSPlatform));
            textBoxAppKey.Text = appkey;
            textBoxVersion.Text = version;
            OsPlatform = osplatform;
        }

        private void FormAppInstallCondition_Load(object sender, EventArgs e)
        {
            // The platform is selected here, not in the constructor, so the bound items of the
            // combo box are in place when it is applied.
            comboBoxPlatform.SelectedItem = OsPlatform;
        }

        private void buttonApps_Click(object sender, EventArgs e)
        {
            // Opens the list in select mode only; the chosen app supplies both key and version.
            var frm = new FormInstalledApps(true, false);
            if (frm.ShowDialog() != DialogResult.OK)
                return;
            textBoxAppKey.Text = frm.SelectedApp.AppKey;
            textBoxVersion.Text = frm.SelectedApp.Version;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string key = textBoxAppKey.Text.Trim();
            // An empty key skips the check; a non-empty key found in none of the Uninstall
            // locations needs a Yes on the warning, otherwise focus returns to the box and nothing
            // is saved.
            if (key.Length > 0 && !AppKeyExists(key) &&
                MessageBox.Show(string.Format(Resources.msgAppKeyNotFound, key), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                textBoxAppKey.Focus();
                return;
            }
            // An empty key and a blank version become null; the platform is read from the combo
            // box even if it was never changed.
            AppKey = key.Length == 0 ? null : key;
            Version = string.IsNullOrWhiteSpace(textBoxVersion.Text) ? null : textBoxVersion.Text.Trim();
            OsPlatform = (eOSPlatform)comboBoxPlatform.SelectedItem;
            DialogResult = DialogResult.OK;
        }

        static bool AppKeyExists(string key)
        {
            // Checks three places and stops at the first hit: HKLM, then the same path under
            // WOW6432Node, then HKCU, e.g.
            // HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\key.
            const string uninstall = @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            return SystemTools.RegistryKeyExists("HKEY_LOCAL_MACHINE" + uninstall + key)
                || SystemTools.RegistryKeyExists("HKEY_LOCAL_MACHINE" + uninstall.Replace(@"\SOFTWARE\", @"\SOFTWARE\WOW6432Node\") + key)
                || SystemTools.RegistryKeyExists("HKEY_CURRENT_USER" + uninstall + key);
        }

        private void InitializeComponent()
        {
            this.labelAppKey = new Label();
            this.textBoxAppKey = new TextBox();
            this.buttonApps = new Button();
            this.labelVersion = new Label();
            this.textBoxVersion = new TextBox();
            this.labelPlatform = new Label();
            this.comboBoxPlatform = new ComboBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelAppKey.AutoSize = true;
            this.labelAppKey.Location = new Point(12, 15);
            this.labelAppKey.Name = "labelAppKey";
            this.labelAppKey.Text = "Not installed (app key):";
            this.textBoxAppKey.Location = new Point(150, 12);
            this.textBoxAppKey.Name = "textBoxAppKey";
            this.textBoxAppKey.Size = new Size(220, 20);
            this.buttonApps.Location = new Point(376, 11);
            this.buttonApps.Name = "buttonApps";
            this.buttonApps.Size = new Size(30, 22);
            this.buttonApps.Text = "...";
            this.buttonApps.Click += new EventHandler(this.buttonApps_Click);
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(12, 45);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Text = "OR installed version:";
            this.textBoxVersion.Location = new Point(150, 42);
            this.textBoxVersion.Name = "textBoxVersion";
            this.textBoxVersion.Size = new Size(120, 20);
            this.labelPlatform.AutoSize = true;
            this.labelPlatform.Location = new Point(12, 75);
            this.labelPlatform.Name = "labelPlatform";
            this.labelPlatform.Text = "AND platform:";
            this.comboBoxPlatform.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPlatform.Location = new Point(150, 72);
            this.comboBoxPlatform.Name = "comboBoxPlatform";
            this.comboBoxPlatform.Size = new Size(120, 21);
            this.buttonOK.Location = new Point(250, 110);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(331, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(420, 145);
            this.Controls.Add(this.labelAppKey);
            this.Controls.Add(this.textBoxAppKey);
            this.Controls.Add(this.buttonApps);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.textBoxVersion);
            this.Controls.Add(this.labelPlatform);
            this.Controls.Add(this.comboBoxPlatform);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAppInstallCondition";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Install condition";
            this.Load += new EventHandler(this.FormAppInstallCondition_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
