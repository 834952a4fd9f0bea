/*
 * Lists the applications under the Uninstall registry keys and, by two flags, only shows them,
 * returns the chosen one, or builds an uninstall action from it. GetInstalledApps fills one shared
 * list through ReadApps from three locations and sorts it by name. Load puts each app in the list
 * view with the app object as the item's Tag, and OK reads the single selected row back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;
using Microsoft.Win32;

namespace IBuilder
{
    /// <summary>
    /// The applications registered under the registry's Uninstall keys. With select, OK hands back
    /// the chosen one; with uninstall, its uninstall command becomes an Uninstall Application action.
    /// </summary>
    public class FormInstalledApps : Form
    {
        /// <summary>
        /// One row: AppKey is the subkey name; the other fields are its DisplayName,
        /// DisplayVersion, Publisher and UninstallString values, any of which except Name may be
        /// null.
        /// </summary>
        public class InstalledApp
        {
            public string AppKey;
            public string Name;
            public string Version;
            public string Publisher;
            public string UninstallString;
        }

        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// With select, OK returns SelectedApp; with uninstall, OK also builds Action; with
        /// neither, OK is hidden and Cancel reads Close.
        /// </summary>
        bool select;
        bool uninstall;

        public InstalledApp SelectedApp { get; private set; }
        public IntAction Action { get; private set; }

        private ListView listView1;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderVersion;
        private ColumnHeader columnHeaderPublisher;
        private ColumnHeader columnHeaderKey;
        private Button buttonOK;
        private Button buttonCancel;

        public FormInstalledApps(bool select, bool uninstall)
        {
            this.select = select;
            this.uninstall = uninstall;
            InitializeComponent();
            Icon = Icon.FromHandle(Properties.Resources.img_package2.GetHicon());
            buttonOK.Visible = select || uninstall;
            buttonCancel.Text = buttonOK.Visible ? "Cancel" : "Close";
        }

        /// <summary>The apps of HKLM (both views) and HKCU, each key once, by name.</summary>
        public static List<InstalledApp> GetInstalledApps()
        {
            var apps = new List<InstalledApp>();
            ReadApps(Registry.LocalMachine, UninstallKey, apps);
            // The WOW6432Node path holds the 32-bit entries on 64-bit Windows.
            ReadApps(Registry.LocalMachine, UninstallKey.Replace(@"SOFTWARE\", @"SOFTWARE\WOW6432Node\"), apps);
            ReadApps(Registry.CurrentUser, UninstallKey, apps);
            // The sort ignores case; the read order matters only for which duplicate is kept.
            return apps.OrderBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        static void ReadApps(RegistryKey hive, string path, List<InstalledApp> apps)
        {
            using (var key = hive.OpenSubKey(path))
            {
                if (key == null)
                    return;
                foreach (string name in key.GetSubKeyNames())
                {
                    using (var app = key.OpenSubKey(name))
                    {
                        string display = app == null ? null : app.GetValue("DisplayName") as string;
                        // Keys without a DisplayName are skipped, as is a key name already read
                        // from an earlier location, compared ignoring case, so HKLM wins over
                        // WOW6432Node and HKCU.
                        if (string.IsNullOrEmpty(display) || apps.Exists(a => string.Compare(a.AppKey, name, true) == 0))
                            continue;
                        apps.Add(new InstalledApp
                        {
                            AppKey = name,
                            Name = display,
                            Version = app.GetValue("DisplayVersion") as string,
                            Publisher = app.GetValue("Publisher") as string,
                            UninstallString = app.GetValue("UninstallString") as string
                        });
                    }
                }
            }
        }

        private void FormInstalledApps_Load(object sender, EventArgs e)
        {
            foreach (var app in GetInstalledApps())
            {
                var item = listView1.Items.Add(app.Name);
                item.SubItems.Add(app.Version);
                item.SubItems.Add(app.Publisher);
                item.SubItems.Add(app.AppKey);
                // The Tag carries the InstalledApp, so OK gets it back without reading the
                // registry again.
                item.Tag = app;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count != 1)
                return;
            SelectedApp = (InstalledApp)listView1.SelectedItems[0].Tag;
            if (uninstall)
            {
                // In uninstall mode an app without an uninstall command keeps the dialog open
                // after the warning, though SelectedApp is already set.
                if (string.IsNullOrWhiteSpace(SelectedApp.UninstallString))
                {
                    MessageBox.Show("The application has no uninstall command.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                Action = UninstallAction(SelectedApp);
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Splits the uninstall command into the program and its parameters: a quoted program,
        /// else the text up to ".exe", else up to the first space.
        /// </summary>
        static IntAction UninstallAction(InstalledApp app)
        {
            string cmd = app.UninstallString.Trim();
            int end;
            if (cmd.StartsWith("\""))
                end = cmd.IndexOf('"', 1) + 1;
            else
            {
                end = cmd.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                // C:\App\setup.exe /x finds ".exe" at 12, so end is 16; with no ".exe", msiexec /x
                // id splits at its first space, index 7.
                end = end >= 0 ? end + 4 : cmd.IndexOf(' ');
            }
            // With no split point (end of 0 or -1), the whole command is the program and there are
            // no parameters.
            if (end <= 0)
                end = cmd.Length;
            string parameters = cmd.Substring(end).Trim();
            return new IntAction
            {
                ActionType = IntActionType.UninstallApp,
                External = true,
                TargetPath = cmd.Substring(0, end).Trim('"'),
                Parameters = parameters.Length == 0 ? null : parameters,
                AppKey = app.AppKey,
                Version = app.Version
            };
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            // A double-click acts as OK only in the modes that show OK.
            if (buttonOK.Visible)
                buttonOK_Click(sender, e);
        }

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.columnHeaderName = new ColumnHeader();
            this.columnHeaderVersion = new ColumnHeader();
            this.columnHeaderPublisher = new ColumnHeader();
            this.columnHeaderKey = new ColumnHeader();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView1.Columns.AddRange(new ColumnHeader[] { this.columnHeaderName, this.columnHeaderVersion, this.columnHeaderPublisher, this.columnHeaderKey });
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(12, 12);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new Size(610, 330);
            this.listView1.Sorting = SortOrder.None;
            this.listView1.View = View.Details;
            this.listView1.DoubleClick += new EventHandler(this.listView1_DoubleClick);
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 230;
            this.columnHeaderVersion.Text = "Version";
            this.columnHeaderVersion.Width = 90;
            this.columnHeaderPublisher.Text = "Publisher";
            this.columnHeaderPublisher.Width = 140;
            this.columnHeaderKey.Text = "App Key";
            this.columnHeaderKey.Width = 140;
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(466, 352);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(547, 352);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(634, 385);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "FormInstalledApps";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Installed Applications";
            this.Load += new EventHandler(this.FormInstalledApps_Load);
            this.ResumeLayout(false);
        }
    }
}
