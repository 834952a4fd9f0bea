/*
 * Edits one install-application action in a dialog. Load copies the action's fields into the
 * controls and into private working fields. The user then picks an installer, chooses silent
 * parameters or a recorded automation script, and sets install conditions. Only a validated OK
 * runs SaveData, which writes everything back into the same IntAction object, so Cancel leaves the
 * action as it was. Recording a script starts scriptrec.exe elevated and waits with the UI hidden.
 * Its output file is then read and compressed into the script field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Dorsalin.Tools;
using IBuilder.Data;
using IBuilder.Properties;
using IBuilder.Tools;

namespace IBuilder
{
    public class FormActInstall : Form
    {
        /// <summary>
        /// The action being edited in place. Callers read the result through Action after the
        /// dialog returns OK.
        /// </summary>
        IntAction _action;
        public IntAction Action { get{ return _action; } }

        /// <summary>
        /// Compressed recorded script, or null when there is none. It is loaded from the action and
        /// replaced only by ImportScript.
        /// </summary>
        byte[] script;
        /// <summary>
        /// Stays true until Load finishes, so radioButtonScript_CheckedChanged does not wipe stored
        /// parameters while Load sets the radio buttons from the action.
        /// </summary>
        bool onload = true;
        /// <summary>
        /// Compared both with a failed launch's NativeErrorCode, when elevation is declined, and
        /// with the recorder's exit code.
        /// </summary>
        const int ERROR_CANCELLED = 1223; //Windows Vista UAC

        /// <summary>
        /// Working copies of the install condition. buttonConditions_Click changes them,
        /// DisplayCondition shows them and SaveData stores them.
        /// </summary>
        string appkey;
        string version;
        eOSPlatform osplatform;
        /// <summary>
        /// Recomputed by CheckPathScheme on every change of the file text. EditScript downloads the
        /// installer when it is set.
        /// </summary>
        bool iswebpath;
        bool isunc;

        private IContainer components;
        private Button buttonCancel;
        private Button buttonOK;
        private TextBox textBoxParameters;
        private RadioButton radioButtonScript;
        private RadioButton radioButtonParams;
        private Label label4;
        private Label label2;
        private Button buttonVersionCheck;
        private Button buttonBrowse;
        private TextBox textBoxFile;
        private Button buttonEditScript;
        private FlowLayoutPanel panelInstallerInfo;
        private LinkLabel linkLabelInstaller;
        private ContextMenuStrip contextMenuStripBrowse;
        private ToolStripMenuItem selectFileToolStripMenuItem;
        private ToolStripMenuItem importFileToolStripMenuItem;
        private ToolStripMenuItem selectExternalFileToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private TextBox textBoxVersionCheck;
        private ToolTip toolTip1;
        private RadioButton radioButtonAttachedFile;
        private RadioButton radioButtonExternalFile;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TextBox textBoxCondition;
        private Label label3;
        private CheckBox checkBoxFailOnError;
        private Button buttonParams;

        /// <summary>
        /// A null action is replaced by a new InstallApp action, so _action is never null. The
        /// shield mark is added when not running as admin because EditScript starts the recorder
        /// with the runas verb.
        /// </summary>
        public FormActInstall(IntAction action = null)
        {
            if (action == null)
                action = new IntAction { ActionType = IntActionType.InstallApp };

            _action = action;
            InitializeComponent();
            Icon = Icon.FromHandle(Resources.img_package2.GetHicon());

            if (!IBuilder.Tools.SystemTools.IsAdmin())
                WinApiTools.AddShieldToButton(buttonEditScript);

            // With no links, the label is not clickable and buttonParams_Click offers the preset
            // menu until UpdateInstallerInfo adds a link.
            linkLabelInstaller.Links.Clear();
        }

        /// <summary>
        /// The designed size becomes the minimum, so the form can grow but not shrink. The working
        /// fields are copied before DisplayCondition, which reads them, and onload is cleared last.
        /// </summary>
        private void FormActInstall_Load(object sender, EventArgs e)
        {
            this.MinimumSize = new Size(this.Width, this.Height);

            radioButtonAttachedFile.Checked = !_action.External;
            radioButtonExternalFile.Checked = _action.External;

            // The radio buttons are set before the text boxes. Parameters that the params handler
            // may fill from installer info are therefore overwritten by the stored value below.
            // Setting textBoxFile also runs CheckPathScheme, which can switch to external mode.
            radioButtonScript.Checked = _action.UseScript;
            radioButtonParams.Checked = !_action.UseScript;
            textBoxFile.Text = _action.TargetPath;
            textBoxParameters.Text = _action.Parameters;

            appkey = _action.AppKey;
            version = _action.Version;
            osplatform = _action.OsPlatform;
            script = _action.Script;

            textBoxCondition.Text = _action.Condition;
            checkBoxFailOnError.Checked = _action.FailOnError;

            DisplayCondition();
            UpdateInstallerInfo();
            ValidateData();
            onload = false;
        }

        /// <summary>
        /// The path is resolved as a real file first, otherwise as a package file item's Path, and
        /// the method returns without changes if neither exists. When InstallerInfo has a Link, it
        /// spans the whole label text. With updateparams, the parameter box is overwritten by the
        /// installer's suggested parameters.
        /// </summary>
        void UpdateInstallerInfo(bool updateparams = false)
        {
            var msipath = textBoxFile.Text;
            if (!File.Exists(msipath))
            {
                var mfile = GlobalConfig.SelectedFeature.FindFileItem(textBoxFile.Text);
                if (mfile == null)
                    return;

                msipath = mfile.Path;
            }

            var installerinfo = new InstallerInfo(msipath);

            linkLabelInstaller.Links.Clear();

            linkLabelInstaller.Text = installerinfo.Name;
            if (!string.IsNullOrEmpty(installerinfo.Link))
                linkLabelInstaller.Links.Add(0, linkLabelInstaller.Text.Length, installerinfo.Link);

            if (updateparams)
                textBoxParameters.Text = installerinfo.Parameters;
        }

        private void buttonEditScript_Click(object sender, EventArgs e)
        {
            EditScript();
        }

        /// <summary>
        /// Starts the script recorder for the chosen installer, then imports its output. The method
        /// returns early on a missing path, a failed download, a missing local file or declined
        /// elevation.
        /// </summary>
        private void EditScript()
        {
            if (String.IsNullOrWhiteSpace(textBoxFile.Text))
            {
                MessageBox.Show("Select the installer file!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxFile.Focus();
                return;
            }

            // Package-relative names map to their source file. Any other text is used as typed.
            var filepath = GlobalConfig.SelectedFeature.GetSourceFilePath(textBoxFile.Text);
            if (filepath == null)
                filepath = textBoxFile.Text;

            // Web installers are cached under the action's Id. Other paths must exist locally
            // before the recorder is started.
            if (iswebpath)
            {
                filepath = DownloadTools.CacheDownloadedInstaller(textBoxFile.Text, _action.Id);
                if (filepath == null)
                {
                    MessageBox.Show(String.Format("Could not load the installer file {0}", textBoxFile.Text), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else
                if (!File.Exists(filepath))
                {
                    MessageBox.Show(String.Format("File {0} does not exist", filepath), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    textBoxFile.Focus();
                    return;
                }

            // GetTempFileName creates an empty file. An existing script is written into it
            // decompressed, and the recorder receives the path after -d.
            string tmp = Path.GetTempFileName();
            if (script != null)
            {
                try
                {
                    // The stored script is kept compressed. Only the recorder's copy is unpacked,
                    // so a cancelled recording leaves the field as it was.
                    File.WriteAllBytes(tmp, SerializeTools.Decompress(script));
                }
                catch (Exception ex)
                {
                    throw new IntException("Save script to tmp file failed", ex);
                }
            }

            // Quotes are swapped because the parameters are wrapped in double quotes after -p. For
            // example, /D="C:\x" is passed as -p "/D='C:\x'".
            var pars = textBoxParameters.Text.Trim().Replace("\"", "'");
            string arg = "";

            if(String.IsNullOrWhiteSpace(pars))
                arg = String.Format("-i \"{0}\" -d \"{1}\"", filepath, tmp);
            else
                arg = String.Format("-i \"{0}\" -p \"{1}\" -d \"{2}\"", filepath, pars, tmp);

            var psi = new ProcessStartInfo(Path.Combine(Application.StartupPath, "scriptrec.exe"), arg);
            // The runas verb takes effect only with shell execute, which is why UseShellExecute is
            // set.
            psi.UseShellExecute = true;
            psi.Verb = "runas";
            var now = DateTime.Now;

            Process p = null;
            try
            {
                p = Process.Start(psi);

            }
            catch (Win32Exception ex)
            {
                // The temp file is removed on any launch failure. Declined elevation returns
                // silently, and other failures are rethrown wrapped.
                File.Delete(tmp);
                if (ex.NativeErrorCode == ERROR_CANCELLED)
                    return;
                else
                    throw new IntException("Start installer failed.", ex);
            }

            // This form and the main window are hidden and disabled while WaitForExit blocks the
            // UI thread, and restored afterwards.
            this.Visible = false;
            GlobalConfig.FormMain.Opacity = 0;
            GlobalConfig.FormMain.Enabled = false;

            p.WaitForExit();

            ErReport.CheckCrash("scriptrec.exe", now);

            this.Visible = true;
            GlobalConfig.FormMain.Opacity = 100;
            GlobalConfig.FormMain.Enabled = true;
            GlobalConfig.FormMain.Activate();

            // A cancelled recording discards the temp file and keeps the previous script.
            if (p.ExitCode == ERROR_CANCELLED)
            {
                File.Delete(tmp);
                return;
            }

            ImportScript(tmp);

        }

        /// <summary>
        /// The menu opens just below the button. "Select from package" is hidden when the feature
        /// has no TempFolder directory item, since FormSelectFile browses that folder.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            var pt = new Point(buttonBrowse.Location.X, buttonBrowse.Location.Y + buttonBrowse.Height);
            var tmpfolder = GlobalConfig.SelectedFeature.DirItems.Find(d => d.Name == "TempFolder");
            selectFileToolStripMenuItem.Visible = tmpfolder != null;
            contextMenuStripBrowse.Show(this.PointToScreen(pt));
        }

        /// <summary>
        /// When the installer info produced a link, this only refreshes the parameters from the
        /// installer. Otherwise it offers the silent-install presets sorted by name, whose item
        /// text is the dictionary key.
        /// </summary>
        private void buttonParams_Click(object sender, EventArgs e)
        {
            if (linkLabelInstaller.Links.Count != 0)
            {
                UpdateInstallerInfo(true);
                return;
            }

            var cm = new ContextMenuStrip();
            cm.RenderMode = ToolStripRenderMode.System;

            foreach (var item in GlobalConfig.silentinstalls.OrderBy(item => item.Key))
            {
                var smi = new ToolStripMenuItem(item.Key, null, new EventHandler(SilentInstallMenuItem_Click));
                cm.Items.Add(smi);
            }

            var pt = new Point(buttonParams.Location.X, buttonParams.Location.Y + buttonParams.Height);
            cm.Show(this.PointToScreen(pt));
        }

        private void SilentInstallMenuItem_Click(object sender, EventArgs e)
        {
            // The menu text is the key into silentinstalls, so each item maps back to its preset
            // string.
            var menu = sender as ToolStripMenuItem;
            var name = menu.Text;

            textBoxParameters.Text = GlobalConfig.silentinstalls[name];
        }

        private void linkLabelInstaller_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string target = e.Link.LinkData as string;

            // The link is opened through the shell, and any failure to start it is ignored.
            if (target != null)
            {
                try
                {
                    Process.Start(target);
                }
                catch { }

            }
        }

        /// <summary>
        /// Picking package content switches to attached, parameter mode. It clears the old
        /// parameters, then refills them from the installer.
        /// </summary>
        private void selectFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var form = new FormSelectFile(new string[] { ".exe", ".msi" }, "TempFolder");
            form.Text = "Select the Installation file";
            if (form.ShowDialog() == DialogResult.Cancel)
                return;

            textBoxFile.Text = GlobalConfig.SelectedFeature.GetFilePath(form.TargetFile);
            radioButtonParams.Checked = true;
            radioButtonAttachedFile.Checked = true;
            textBoxParameters.Clear();

            UpdateInstallerInfo(true);
        }

        private void importFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var ofile = new OpenFileDialog();
            ofile.Filter = "Installation files (*.exe;*.msi)|*.exe;*.msi";
            ofile.Title = "Select the installation file";
            if (ofile.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // Copies the chosen file into the package's temp folder. The box then shows its
            // package path rather than the original location.
            var file = GlobalConfig.SelectedFeature.ImportFileToTempFolder(ofile.FileName, false);
            textBoxFile.Text = GlobalConfig.SelectedFeature.GetFilePath(file);
            radioButtonAttachedFile.Checked = true;
            UpdateInstallerInfo(true);
        }

        private void selectExternalFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var ofile = new OpenFileDialog();
            ofile.Filter = "Installation files (*.exe;*.msi)|*.exe;*.msi";
            ofile.Title = "Select the installation file";
            if (ofile.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            textBoxFile.Text = ofile.FileName;
            radioButtonExternalFile.Checked = true;
            UpdateInstallerInfo(true);
        }

        /// <summary>
        /// DialogResult is set only after validation passes. On failure the form stays open with
        /// focus on the file box.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!ValidateData())
                return;

            SaveData();
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// An empty path fails silently. An existing local file forces external mode, which changes
        /// the radio state as a side effect. Attached mode needs a package file item whose Path
        /// exists on disk.
        /// </summary>
        private bool ValidateData()
        {
            if (string.IsNullOrWhiteSpace(textBoxFile.Text))
            {
                textBoxFile.Focus();
                return false;
            }

            if (File.Exists(textBoxFile.Text.Trim()))
                radioButtonExternalFile.Checked = true;

            if (radioButtonAttachedFile.Checked)
            {
                var mfile = GlobalConfig.SelectedFeature.FindFileItem(textBoxFile.Text);
                if (mfile == null || !File.Exists(mfile.Path))
                {
                    MessageBox.Show("Attached file " + textBoxFile.Text + " not exists!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    textBoxFile.Focus();
                    return false;

                }
            }
            
            return true;
        }

        /// <summary>
        /// UseScript is saved as true only when a script exists, so script mode without a recording
        /// is stored as parameter mode. The script itself is stored either way. Blank parameters
        /// and conditions become null.
        /// </summary>
        private void SaveData()
        {
            _action.TargetPath = textBoxFile.Text;
            _action.External = radioButtonExternalFile.Checked;
            if (script != null)
                _action.UseScript = radioButtonScript.Checked;
            else
                _action.UseScript = false;

            _action.Script = script;

            if (!String.IsNullOrWhiteSpace(textBoxParameters.Text))
                _action.Parameters = textBoxParameters.Text.Trim();
            else
                _action.Parameters = null;

            _action.AppKey = appkey;
            _action.Version = version;
            _action.OsPlatform = osplatform;

            if (!String.IsNullOrWhiteSpace(textBoxCondition.Text))
                _action.Condition = textBoxCondition.Text.Trim();
            else
                _action.Condition = null;

            _action.FailOnError = checkBoxFailOnError.Checked;
        }

        /// <summary>
        /// Runs when either radio button of the pair changes. An empty parameter box is filled from
        /// the installer's suggested parameters.
        /// </summary>
        private void radioButtonParams_CheckedChanged(object sender, EventArgs e)
        {
            buttonEditScript.Enabled = this.radioButtonScript.Checked;
            if (String.IsNullOrEmpty(textBoxParameters.Text))
                UpdateInstallerInfo(true);
        }

        private void radioButtonScript_CheckedChanged(object sender, EventArgs e)
        {
            buttonEditScript.Enabled = radioButtonScript.Checked;
            // Parameters are cleared only when the user, not Load, picks script mode.
            if(radioButtonScript.Checked && !onload)
                textBoxParameters.Clear();
        }

        /// <summary>
        /// Cancelling the condition dialog keeps the current working values.
        /// </summary>
        private void buttonConditions_Click(object sender, EventArgs e)
        {
            var form = new FormAppInstallCondition(appkey, version, osplatform);
            if (form.ShowDialog() != DialogResult.OK)
                return;
            
            appkey = form.AppKey;
            version = form.Version;
            osplatform = form.OsPlatform;

            DisplayCondition();
        }

        /// <summary>
        /// With appkey X, version 2.0 and a platform other than Any, this gives "Not installed (X)
        /// OR Installed version 2.0 AND &lt;platform&gt;". Without appkey only the platform name is
        /// shown, and with Any and no key the box is empty.
        /// </summary>
        private void DisplayCondition()
        {
            textBoxVersionCheck.Text = "";
            if (!String.IsNullOrWhiteSpace(appkey))
            {
                textBoxVersionCheck.Text = String.Format("Not installed ({0})", appkey);
                if (!String.IsNullOrWhiteSpace(version))
                    textBoxVersionCheck.Text += " OR Installed version " + version;

                if (osplatform != eOSPlatform.Any)
                    textBoxVersionCheck.Text += " AND " + osplatform.ToString();
            }
            else
            {
                if (osplatform != eOSPlatform.Any)
                    textBoxVersionCheck.Text += osplatform.ToString();
            }
        }

        /// <summary>
        /// Reads and deletes the recorder's temp file. Output no larger than one INSTALLSCRIPT
        /// structure counts as no script, for example the empty file left by GetTempFileName.
        /// Anything larger is compressed before it is kept.
        /// </summary>
        private void ImportScript(string tmpfile)
        {
            try
            {
                script = File.ReadAllBytes(tmpfile);
                File.Delete(tmpfile);
            }
            catch (Exception ex)
            {
                throw new IntException("Read script tmp file failed", ex);
            }

            if (script.Length <= Marshal.SizeOf(new CActNative.INSTALLSCRIPT()))
                script = null;

            if (script != null)
                script = SerializeTools.Compress(script);
        }

        private void textBoxFile_TextChanged(object sender, EventArgs e)
        {
            CheckPathScheme();
        }

        void CheckPathScheme()
        {
            iswebpath = false;
            textBoxFile.ForeColor = DefaultForeColor;

            Uri uri;
            Uri.TryCreate(textBoxFile.Text, UriKind.Absolute, out uri);

            if (uri == null && radioButtonAttachedFile.Checked)
                return;
            
            if(uri == null || ((uri.Scheme != "file" && uri.Scheme != "http" && uri.Scheme != "https" ) || 
                (uri.Scheme == "file" && textBoxFile.Text.Contains("/"))))
            {
                textBoxFile.ForeColor = Color.Red;
                return;
            }

            if(uri.Scheme == "file" && textBoxFile.Text.IndexOfAny(Path.GetInvalidPathChars()) >=0)
            {
                textBoxFile.ForeColor = Color.Red;
                return;
            }

            isunc = uri.IsUnc;
            iswebpath = uri.Scheme == "http" || uri.Scheme == "https";

            if(iswebpath || isunc)
                radioButtonExternalFile.Checked = true;
        }

        /// <summary>
        /// Releases the designer container, which owns the browse menu and the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The local panel1 holds the attached/external radio buttons so they
        /// toggle independently of the parameters/script pair on the same tab. Cancel closes via
        /// its DialogResult, while OK has none and relies on buttonOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.radioButtonExternalFile = new RadioButton();
            this.radioButtonAttachedFile = new RadioButton();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.textBoxParameters = new TextBox();
            this.radioButtonScript = new RadioButton();
            this.radioButtonParams = new RadioButton();
            this.label4 = new Label();
            this.label2 = new Label();
            this.buttonVersionCheck = new Button();
            this.buttonBrowse = new Button();
            this.textBoxFile = new TextBox();
            this.buttonEditScript = new Button();
            this.panelInstallerInfo = new FlowLayoutPanel();
            this.linkLabelInstaller = new LinkLabel();
            this.contextMenuStripBrowse = new ContextMenuStrip(this.components);
            this.selectFileToolStripMenuItem = new ToolStripMenuItem();
            this.importFileToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.selectExternalFileToolStripMenuItem = new ToolStripMenuItem();
            this.textBoxVersionCheck = new TextBox();
            this.toolTip1 = new ToolTip(this.components);
            this.buttonParams = new Button();
            this.textBoxCondition = new TextBox();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.label3 = new Label();
            this.checkBoxFailOnError = new CheckBox();
            Panel panel1 = new Panel();
            panel1.SuspendLayout();
            this.panelInstallerInfo.SuspendLayout();
            this.contextMenuStripBrowse.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(this.radioButtonExternalFile);
            panel1.Controls.Add(this.radioButtonAttachedFile);
            panel1.Location = new Point(146, 49);
            panel1.Name = "panel1";
            panel1.Size = new Size(383, 22);
            panel1.TabIndex = 2;
            // 
            // radioButtonExternalFile
            // 
            this.radioButtonExternalFile.AutoSize = true;
            this.radioButtonExternalFile.Location = new Point(121, 3);
            this.radioButtonExternalFile.Name = "radioButtonExternalFile";
            this.radioButtonExternalFile.Size = new Size(220, 17);
            this.radioButtonExternalFile.TabIndex = 1;
            this.radioButtonExternalFile.TabStop = true;
            this.radioButtonExternalFile.Text = "External file path, network share or HTTP";
            this.radioButtonExternalFile.UseVisualStyleBackColor = true;
            // 
            // radioButtonAttachedFile
            // 
            this.radioButtonAttachedFile.AutoSize = true;
            this.radioButtonAttachedFile.Location = new Point(3, 3);
            this.radioButtonAttachedFile.Name = "radioButtonAttachedFile";
            this.radioButtonAttachedFile.Size = new Size(84, 17);
            this.radioButtonAttachedFile.TabIndex = 0;
            this.radioButtonAttachedFile.TabStop = true;
            this.radioButtonAttachedFile.Text = "Attached file";
            this.radioButtonAttachedFile.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new Point(510, 295);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(429, 295);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // textBoxParameters
            // 
            this.textBoxParameters.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxParameters.Location = new Point(219, 157);
            this.textBoxParameters.Name = "textBoxParameters";
            this.textBoxParameters.Size = new Size(310, 20);
            this.textBoxParameters.TabIndex = 4;
            this.toolTip1.SetToolTip(this.textBoxParameters, "The command line parameters to run the installation file.");
            // 
            // radioButtonScript
            // 
            this.radioButtonScript.AutoSize = true;
            this.radioButtonScript.Location = new Point(27, 197);
            this.radioButtonScript.Name = "radioButtonScript";
            this.radioButtonScript.Size = new Size(108, 17);
            this.radioButtonScript.TabIndex = 7;
            this.radioButtonScript.Text = "Automation Script";
            this.toolTip1.SetToolTip(this.radioButtonScript, "Use UI Script if the installer does not support the silent installation or if you need to customise install options.");
            this.radioButtonScript.UseVisualStyleBackColor = true;
            this.radioButtonScript.CheckedChanged += new EventHandler(this.radioButtonScript_CheckedChanged);
            // 
            // radioButtonParams
            // 
            this.radioButtonParams.AutoSize = true;
            this.radioButtonParams.Location = new Point(27, 157);
            this.radioButtonParams.Name = "radioButtonParams";
            this.radioButtonParams.Size = new Size(180, 17);
            this.radioButtonParams.TabIndex = 6;
            this.radioButtonParams.Text = "Silent installation with parameters";
            this.radioButtonParams.UseVisualStyleBackColor = true;
            this.radioButtonParams.CheckedChanged += new EventHandler(this.radioButtonParams_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(24, 95);
            this.label4.Name = "label4";
            this.label4.Size = new Size(88, 13);
            this.label4.TabIndex = 28;
            this.label4.Text = "Install conditions:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(24, 30);
            this.label2.Name = "label2";
            this.label2.Size = new Size(76, 13);
            this.label2.TabIndex = 29;
            this.label2.Text = "Installation file:";
            // 
            // buttonVersionCheck
            // 
            this.buttonVersionCheck.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonVersionCheck.Location = new Point(535, 90);
            this.buttonVersionCheck.Name = "buttonVersionCheck";
            this.buttonVersionCheck.Size = new Size(24, 23);
            this.buttonVersionCheck.TabIndex = 3;
            this.buttonVersionCheck.Text = "...";
            this.toolTip1.SetToolTip(this.buttonVersionCheck, "Edit the Install conditios");
            this.buttonVersionCheck.UseVisualStyleBackColor = true;
            this.buttonVersionCheck.Click += new EventHandler(this.buttonConditions_Click);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBrowse.ForeColor = Color.SteelBlue;
            this.buttonBrowse.Location = new Point(535, 24);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new Size(24, 23);
            this.buttonBrowse.TabIndex = 1;
            this.buttonBrowse.Text = "...";
            this.toolTip1.SetToolTip(this.buttonBrowse, "Browse for the installer file");
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            // 
            // textBoxFile
            // 
            this.textBoxFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxFile.Location = new Point(146, 27);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.Size = new Size(383, 20);
            this.textBoxFile.TabIndex = 0;
            this.textBoxFile.TextChanged += new EventHandler(this.textBoxFile_TextChanged);
            // 
            // buttonEditScript
            // 
            this.buttonEditScript.Location = new Point(219, 194);
            this.buttonEditScript.Name = "buttonEditScript";
            this.buttonEditScript.Size = new Size(117, 23);
            this.buttonEditScript.TabIndex = 8;
            this.buttonEditScript.Text = "Edit Script...";
            this.buttonEditScript.UseVisualStyleBackColor = true;
            this.buttonEditScript.Click += new EventHandler(this.buttonEditScript_Click);
            // 
            // panelInstallerInfo
            // 
            this.panelInstallerInfo.Controls.Add(this.linkLabelInstaller);
            this.panelInstallerInfo.Location = new Point(219, 136);
            this.panelInstallerInfo.Name = "panelInstallerInfo";
            this.panelInstallerInfo.Size = new Size(310, 20);
            this.panelInstallerInfo.TabIndex = 48;
            // 
            // linkLabelInstaller
            // 
            this.linkLabelInstaller.AutoSize = true;
            this.linkLabelInstaller.LinkColor = Color.SteelBlue;
            this.linkLabelInstaller.Location = new Point(3, 0);
            this.linkLabelInstaller.Name = "linkLabelInstaller";
            this.linkLabelInstaller.Size = new Size(0, 13);
            this.linkLabelInstaller.TabIndex = 1;
            this.linkLabelInstaller.VisitedLinkColor = Color.SteelBlue;
            this.linkLabelInstaller.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelInstaller_LinkClicked);
            // 
            // contextMenuStripBrowse
            // 
            this.contextMenuStripBrowse.Items.AddRange(new ToolStripItem[] {
                this.selectFileToolStripMenuItem,
                this.importFileToolStripMenuItem,
                this.toolStripSeparator1,
                this.selectExternalFileToolStripMenuItem});
            this.contextMenuStripBrowse.Name = "contextMenuStripBrowse";
            this.contextMenuStripBrowse.RenderMode = ToolStripRenderMode.System;
            this.contextMenuStripBrowse.Size = new Size(254, 76);
            // 
            // selectFileToolStripMenuItem
            // 
            this.selectFileToolStripMenuItem.Image = Resources.img_package1;
            this.selectFileToolStripMenuItem.Name = "selectFileToolStripMenuItem";
            this.selectFileToolStripMenuItem.Size = new Size(253, 22);
            this.selectFileToolStripMenuItem.Text = "Select file from package content...";
            this.selectFileToolStripMenuItem.Click += new EventHandler(this.selectFileToolStripMenuItem_Click);
            // 
            // importFileToolStripMenuItem
            // 
            this.importFileToolStripMenuItem.Image = Resources.img_import;
            this.importFileToolStripMenuItem.Name = "importFileToolStripMenuItem";
            this.importFileToolStripMenuItem.Size = new Size(253, 22);
            this.importFileToolStripMenuItem.Text = "Import file to the package...";
            this.importFileToolStripMenuItem.Click += new EventHandler(this.importFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(250, 6);
            // 
            // selectExternalFileToolStripMenuItem
            // 
            this.selectExternalFileToolStripMenuItem.Image = Resources.img_shortcut;
            this.selectExternalFileToolStripMenuItem.Name = "selectExternalFileToolStripMenuItem";
            this.selectExternalFileToolStripMenuItem.Size = new Size(253, 22);
            this.selectExternalFileToolStripMenuItem.Text = "Select external file...";
            this.selectExternalFileToolStripMenuItem.Click += new EventHandler(this.selectExternalFileToolStripMenuItem_Click);
            // 
            // textBoxVersionCheck
            // 
            this.textBoxVersionCheck.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxVersionCheck.Location = new Point(146, 92);
            this.textBoxVersionCheck.Name = "textBoxVersionCheck";
            this.textBoxVersionCheck.ReadOnly = true;
            this.textBoxVersionCheck.Size = new Size(383, 20);
            this.textBoxVersionCheck.TabIndex = 2;
            // 
            // toolTip1
            // 
            this.toolTip1.ToolTipIcon = ToolTipIcon.Info;
            // 
            // buttonParams
            // 
            this.buttonParams.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonParams.Location = new Point(535, 155);
            this.buttonParams.Name = "buttonParams";
            this.buttonParams.Size = new Size(24, 23);
            this.buttonParams.TabIndex = 5;
            this.buttonParams.Text = "...";
            this.toolTip1.SetToolTip(this.buttonParams, "Set parameters");
            this.buttonParams.UseVisualStyleBackColor = true;
            this.buttonParams.Click += new EventHandler(this.buttonParams_Click);
            // 
            // textBoxCondition
            // 
            this.textBoxCondition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxCondition.Location = new Point(146, 27);
            this.textBoxCondition.Name = "textBoxCondition";
            this.textBoxCondition.Size = new Size(407, 20);
            this.textBoxCondition.TabIndex = 0;
            this.toolTip1.SetToolTip(this.textBoxCondition, "MSI: Defines the action execute conditions, which is to be checked during the installation");
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(6, 6);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(579, 283);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.buttonParams);
            this.tabPage1.Controls.Add(this.radioButtonParams);
            this.tabPage1.Controls.Add(this.radioButtonScript);
            this.tabPage1.Controls.Add(this.buttonEditScript);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.panelInstallerInfo);
            this.tabPage1.Controls.Add(this.textBoxParameters);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.buttonVersionCheck);
            this.tabPage1.Controls.Add(this.buttonBrowse);
            this.tabPage1.Controls.Add(this.textBoxFile);
            this.tabPage1.Controls.Add(panel1);
            this.tabPage1.Controls.Add(this.textBoxVersionCheck);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(571, 257);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Properties";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.textBoxCondition);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.checkBoxFailOnError);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(571, 257);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Execution options";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(24, 30);
            this.label3.Name = "label3";
            this.label3.Size = new Size(95, 13);
            this.label3.TabIndex = 33;
            this.label3.Text = "Execute condition:";
            // 
            // checkBoxFailOnError
            // 
            this.checkBoxFailOnError.AutoSize = true;
            this.checkBoxFailOnError.Location = new Point(146, 64);
            this.checkBoxFailOnError.Name = "checkBoxFailOnError";
            this.checkBoxFailOnError.Size = new Size(210, 17);
            this.checkBoxFailOnError.TabIndex = 1;
            this.checkBoxFailOnError.Text = "Fail package installation on action error";
            this.checkBoxFailOnError.UseVisualStyleBackColor = true;
            // 
            // FormActInstall
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(591, 326);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormActInstall";
            this.Padding = new Padding(6, 6, 6, 37);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Install Application";
            this.Load += new EventHandler(this.FormActInstall_Load);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            this.panelInstallerInfo.ResumeLayout(false);
            this.panelInstallerInfo.PerformLayout();
            this.contextMenuStripBrowse.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
