/*
 * A build dialog edits the options of a Data.Package and then builds an MSI, MSM or EXE installer
 * on a background worker, streaming the builders' console output into a log text box. When the
 * form loads, it binds checkboxes to package properties, sets each action's uninstall flag,
 * computes the output path, and builds at once if an extension was passed in. DoBuild collects the
 * UI state, saves config, deletes old outputs and starts the worker. The worker chooses NSIS or
 * MSI by extension and returns a result code, which the completion handler reports. Menus on the
 * two buttons rebuild the output, open its folder, or run it through msiexec or the found
 * uninstaller.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace IBuilder
{
    public class FormBuild : Form
    {
        /// <summary>
        /// Edited in place: the bindings and DoBuild write user choices straight into this package
        /// before it is handed to the builders.
        /// </summary>
        Data.Package package;
        /// <summary>
        /// Output path without suffix or extension: the build output directory joined with the
        /// package name, spaces replaced by underscores. Every output file appends "_sib" and an
        /// extension, so "My App" becomes ".../My_App_sib.msi".
        /// </summary>
        private string outpath;
        /// <summary>
        /// Replaced on each StartMsiexec call; only the latest msiexec run is referenced.
        /// </summary>
        private Process msiexec_process;
        /// <summary>
        /// Temp log path for logged msiexec runs; runs without logging leave it unchanged, and the
        /// Exited handler is hooked only for logged runs.
        /// </summary>
        private string msiexec_log;
        /// <summary>
        /// Tag built by DoBuild from the extension and the package contents, read by
        /// RunWorkerCompleted for the failure report and event tracking.
        /// </summary>
        string gainfo = "";
        /// <summary>
        /// Extension (".msi", ".msm" or ".exe") to build as soon as the form loads; after a
        /// successful build it also selects that output in Explorer.
        /// </summary>
        private string buildnow;
        /// <summary>
        /// True while Load fills controls from the package, so the DlgCustomize check neither warns
        /// nor unchecks.
        /// </summary>
        bool loading = false;

        private IContainer components = null;
        private Button buttonCancel;
        private Panel panelInstallerType;
        private Label labelType;
        private CheckBox checkBoxDoNotRegister;
        private CheckBox checkBoxPerUser;
        private Panel panel1;
        private Label label1;
        private CheckBox checkBox64bit;
        private CheckBox checkBoxDlgSelectFolder;
        private CheckBox checkBoxDlgCustomize;
        private ProgressBar progressBar1;
        private BackgroundWorker backgroundWorker1;
        private RadioButton radioButtonMinimalUI;
        private RadioButton radioButtonSetupWizard;
        private TextBox textBox1;
        private Button buttonMsiFile;
        private CheckBox checkBoxTestUIScript;
        private ToolTip toolTip1;
        private Button buttonExeFile;
        private CheckBox checkBoxInstallPrompt;

        public FormBuild(Data.Package package, string buildnow = null)
        {
            this.package = package;
            this.buildnow = buildnow;

            InitializeComponent();
            Text = "Build " + package.Name;
            // The form icon is created from the handle of a bitmap resource.
            Icon = Icon.FromHandle(Properties.Resources.img_build1.GetHicon());
        }

        private void FormBuild_Load(object sender, EventArgs e)
        {
            // Set before the bindings are added, because binding sets Checked from the package and
            // would otherwise fire the DlgCustomize feature-count warning.
            loading = true;

            // The designer size becomes the minimum, so the window can grow, as DoBuild does for
            // the log, but never shrink below its options.
            MinimumSize = new System.Drawing.Size(Width, Height);

            // Two-way bindings: user changes flow back into the package properties, and code that
            // sets Checked (ValidateDialogsOptions, the 64-bit check below) updates them too.
            checkBoxDoNotRegister.DataBindings.Add("Checked", package, "DoNotRegister");
            checkBoxPerUser.DataBindings.Add("Checked", package, "PerUser");
            checkBox64bit.DataBindings.Add("Checked", package, "Is64bit");
            checkBoxDlgCustomize.DataBindings.Add("Checked", package, "DlgCustomize");
            checkBoxDlgSelectFolder.DataBindings.Add("Checked", package, "DlgSelectFolder");

            // The radio buttons are not bound; setting them fires ValidateDialogsOptions, and
            // DoBuild copies MinimalUI back into the package.
            radioButtonMinimalUI.Checked = package.MinimalUI;
            radioButtonSetupWizard.Checked = !package.MinimalUI;

            // InstallPrompt is restored only in minimal-UI mode; in wizard mode
            // ValidateDialogsOptions has already cleared the checkbox.
            if (radioButtonMinimalUI.Checked)
                checkBoxInstallPrompt.Checked = package.InstallPrompt;

            // The Test UI Script option appears only if some feature has an InstallApp or
            // UninstallApp action with UseScript, in either its install or its uninstall list.
            // Otherwise Debug is forced to false, so a hidden option cannot stay on.
            if (package.Features.FirstOrDefault(f => f.IntActionsOnInstall.Where(ia => (ia.ActionType == Data.IntActionType.InstallApp || ia.ActionType == Data.IntActionType.UninstallApp) && ia.UseScript).FirstOrDefault() != null) != null || 
                package.Features.FirstOrDefault(f => f.IntActionsOnUninstall.Where(ia => (ia.ActionType == Data.IntActionType.InstallApp || ia.ActionType == Data.IntActionType.UninstallApp) && ia.UseScript).FirstOrDefault() != null) != null)
            {
                checkBoxTestUIScript.Visible = true;
                checkBoxTestUIScript.DataBindings.Add("Checked", package, "Debug");
            }
            else
            {
                package.Debug = false;
                checkBoxTestUIScript.Visible = false;
            }

            // Runs before any build, so every action's uninstall flag matches the list that holds
            // it.
            ValidateActions();
            outpath = Path.Combine(GlobalConfig.SelectedPackageItem.GetBuildOutDir(), package.Name.Replace(" ", "_"));

            // An install directory under ProgramFiles64Folder forces a 64-bit package, setting the
            // property and the bound checkbox together.
            string targetdir = package.FindInstallDir();
            if(targetdir != null && targetdir.Contains("ProgramFiles64Folder") )
            {
                package.Is64bit = true;
                checkBox64bit.Checked = true;
            }

            // Cleared before an immediate build, so later checkbox changes are validated normally.
            loading = false;

            if (!string.IsNullOrEmpty(buildnow))
                DoBuild(buildnow);
        }

        /// <summary>
        /// Sets bIsUninstall from list membership: false for every action in IntActionsOnInstall,
        /// true for every action in IntActionsOnUninstall.
        /// </summary>
        private void ValidateActions()
        {
            foreach (var feature in package.Features)
            {
                foreach (var action in feature.IntActionsOnInstall)
                {
                    action.bIsUninstall = false;
                }
                foreach (var action in feature.IntActionsOnUninstall)
                    action.bIsUninstall = true;
            }
        }

        /// <summary>
        /// Takes the extension with its dot. FormEval is shown modally first, so the build starts
        /// only after that dialog closes.
        /// </summary>
        private void DoBuild(string ext)
        {
            FormEval dlg = new FormEval();
            dlg.ShowDialog();

            // The log text box is anchored on all sides and has zero height in the designer, so
            // the form is made at least 120 pixels taller than its minimum to show it.
            if (this.Size.Height < this.MinimumSize.Height + 120)
                Size = new System.Drawing.Size(this.Size.Width, this.MinimumSize.Height + 120);

            // Example: ".msi" for a package with a feature that has a SnapshotPath and a
            // RunCmdScript action without UseScript gives "build_msi_repack_cmd".
            gainfo = "build_" + ext.Replace(".", "");
            if (package.Features.FirstOrDefault(f => !string.IsNullOrEmpty(f.SnapshotPath)) != null)
                gainfo += "_repack";
            if (package.Features.FirstOrDefault(f => f.IntActionsOnInstall.Count(ai => ai.UseScript) > 0 || f.IntActionsOnUninstall.Count(ai => ai.UseScript) > 0) != null)
                gainfo += "_script";
            if (package.Features.FirstOrDefault(f => f.IntActionsOnInstall.Count(ai => ai.ActionType == Data.IntActionType.RunCmdScript) > 0 || f.IntActionsOnUninstall.Count(ai => ai.ActionType == Data.IntActionType.RunCmdScript) > 0) != null)
                gainfo += "_cmd";
            if (package.Features.FirstOrDefault(f => f.IntActionsOnInstall.Count(ai => ai.ActionType == Data.IntActionType.RunScript) > 0 || f.IntActionsOnUninstall.Count(ai => ai.ActionType == Data.IntActionType.RunScript) > 0) != null)
                gainfo += "_vbs";

            package.MinimalUI = radioButtonMinimalUI.Checked;
            package.InstallPrompt = package.MinimalUI && checkBoxInstallPrompt.Checked;

            // Config is saved after MinimalUI and InstallPrompt are copied from the controls;
            // InstallPrompt is kept only under minimal UI.
            GlobalConfig.SaveConfig(false);

            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.Visible = true;
            // Both build buttons stay disabled until RunWorkerCompleted, so no second
            // RunWorkerAsync can be started while the worker is busy.
            buttonExeFile.Enabled = false;
            buttonMsiFile.Enabled = false;
            textBox1.Clear();

            // Full output file name, e.g. outpath + "_sib.exe".
            string outfile = outpath + "_sib" + ext;
            try
            {
                // Deletes every file in the output directory ending in "_sib" plus this extension,
                // whatever package it belongs to. Errors are ignored so the build still starts.
                foreach(var f in Directory.EnumerateFiles(Path.GetDirectoryName(outpath), "*_sib" + ext))
                    File.Delete(f);
            }
            catch(Exception){}
            
            // The worker receives the output file path as its argument.
            backgroundWorker1.RunWorkerAsync(outfile);
        }

        /// <summary>
        /// Runs on a worker thread; its result code goes to RunWorkerCompleted through e.Result.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            string arg_path = e.Argument as string;

            // True when any feature has at least one install action.
            bool defactions_used = false;
            foreach (Data.FeatureItem feature in package.Features)
                defactions_used |= (feature.IntActionsOnInstall.Count != 0);

            Data.IntAction ia = null;
            // With no install actions anywhere and at least one feature, a None action is added to
            // the first feature so the builders see one install action. The finally block removes
            // it whatever the build outcome.
            if (defactions_used == false && package.Features.Count != 0)
            {
                ia = new Data.IntAction() { ActionType = Data.IntActionType.None, bIsUninstall = false, FailOnError = true };
                package.Features[0].IntActionsOnInstall.Add(ia);
            }

            try
            {
                // The extension alone chooses the builder: ".exe" goes to BuildNsis, anything else
                // (".msi", ".msm") to BuildMsi.
                if (arg_path.EndsWith(".exe"))
                {
                    e.Result = DoBuildNsis(arg_path);
                    return;
                }
                e.Result = DoBuildMsi(arg_path);
            }
            finally
            {
                if (ia != null)
                    package.Features[0].IntActionsOnInstall.Remove(ia);
            }
        }

        /// <summary>
        /// Returns 0 on success, -1 on ValidationException and -2 on BuildException. Any other
        /// exception propagates and reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private int DoBuildMsi(string outPath)
        {
            BuildMsi build_msi = new BuildMsi(package, outPath);

            // Redirects the process-wide console, so everything the builder writes lands in the
            // log box through LogWriter. The redirection stays in place after the build.
            Console.SetOut(new LogWriter(textBox1));
            Console.SetError(new LogWriter(textBox1));

            try
            {
                build_msi.DoBuild();
            }
            catch (ValidationException ex)
            {
                Console.WriteLine("Failed! {0}", ex.Message);
                return -1;
            }
            catch (BuildException)
            {
                Console.WriteLine("Build Failed");
                return -2;
            }

            return 0;
        }

        /// <summary>
        /// Same codes as DoBuildMsi, but a BuildException adds no log line here.
        /// </summary>
        private int DoBuildNsis(string outPath)
        {
            BuildNsis build_nsis = new BuildNsis(package, outPath);

            Console.SetOut(new LogWriter(textBox1));
            Console.SetError(new LogWriter(textBox1));

            try
            {
                build_nsis.DoBuild();
            }
            catch (ValidationException ex)
            {
                Console.WriteLine("Failed! {0}", ex.Message);
                return -1;
            }
            catch (BuildException)
            {
                // e ocultam
                return -2;
            }

            return 0;
        }

        /// <summary>
        /// Runs on the UI thread; it unlocks the buttons, then reports by result code.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar1.Style = ProgressBarStyle.Blocks;
            progressBar1.Visible = false;
            buttonExeFile.Enabled = true;
            buttonMsiFile.Enabled = true;

            // Result codes: 0 is success, -1 is a validation error, -2 is a build error, as is any
            // other exception the build threw. Only -2 sends a report and tracks a failure event.
            // Both failures show the message box.
            if (e.Error != null)
                textBox1.AppendText("Build Failed: " + e.Error.Message + Environment.NewLine);
            // e.Result must not be read when e.Error is set, because it would throw, so an
            // exception is mapped to -2 first.
            int nres = e.Error != null ? -2 : (int)e.Result;

            if (nres != 0)
            {
                if (nres == -2)
                {
                    // fail
                    ErReport.SendReport(string.Format("Build Failed: {0} {1}", gainfo, package.Name), textBox1.Text);
                    Ga.TrackEvent("use", "fail_" + gainfo, package.Name);
                }
                MessageBox.Show("Build failed. See log window for details.", "Build Package", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only successful builds are tracked under the plain gainfo tag.
            Ga.TrackEvent("use", gainfo, package.Name);

            // Only a build started from the constructor's argument opens Explorer on its output;
            // errors there are ignored.
            if (!string.IsNullOrEmpty(buildnow))
            {
                try
                {
                    OpenInExplorer(outpath + "_sib" + buildnow);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Install and Uninstall entries appear only when the MSI output file exists; Build MSM is
        /// always offered.
        /// </summary>
        private void buttonMsiFile_Click(object sender, EventArgs e)
        {
            bool buildmsi_exists = File.Exists(outpath + "_sib.msi");

            ContextMenu buildmenu = new ContextMenu();
            buildmenu.MenuItems.Add("Build", new EventHandler(buildMSI_Click));
            buildmenu.MenuItems.Add("Build MSM", new EventHandler(buildMSM_Click));
            buildmenu.MenuItems.Add("-");
            buildmenu.MenuItems.Add("Open output folder...", new EventHandler(openMSI_Click));
            if (buildmsi_exists)
            {
                buildmenu.MenuItems.Add("-");
                buildmenu.MenuItems.Add("Install", new EventHandler(installMSI_Click));
                buildmenu.MenuItems.Add("Install (with Logging)", new EventHandler(installMSIWithLogging_Click));
                buildmenu.MenuItems.Add("-");
                buildmenu.MenuItems.Add("Uninstall", new EventHandler(uninstallMSI_Click));
                buildmenu.MenuItems.Add("Uninstall (with Logging)", new EventHandler(uninstallMSIwithLogging_Click));
            }
            buildmenu.Show(buttonMsiFile, new Point(0, buttonMsiFile.Height));
        }

        /// <summary>
        /// Install is listed but disabled when the EXE output is missing; Uninstall is added only
        /// when FindExeUninstaller returns an existing file.
        /// </summary>
        private void buttonExeFile_Click(object sender, EventArgs e)
        {
            bool outexe_exists = File.Exists(outpath + "_sib.exe");

            ContextMenu buildmenu = new ContextMenu();
            buildmenu.MenuItems.Add("Build", new EventHandler(buildEXE_Click));
            buildmenu.MenuItems.Add("-");
            buildmenu.MenuItems.Add("Open output folder...", new EventHandler(openEXE_Click));
            buildmenu.MenuItems.Add("-");
            buildmenu.MenuItems.Add("Install", new EventHandler(installEXE_Click)).Enabled = outexe_exists;
            if (FindExeUninstaller() != null)
                buildmenu.MenuItems.Add("Uninstall", new EventHandler(uninstallEXE_Click));
            buildmenu.Show(buttonExeFile, new Point(0, buttonExeFile.Height));
        }

        private void buildEXE_Click(object sender, EventArgs e)
        {
            DoBuild(".exe");
        }

        /// <summary>
        /// Runs the built EXE directly; a failed start is silently ignored.
        /// </summary>
        private void installEXE_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(outpath + "_sib.exe");
            }
            catch (Exception) { }
        }

        private void uninstallEXE_Click(object sender, EventArgs e)
        {
            string uninstaller = FindExeUninstaller();
            if (string.IsNullOrEmpty(uninstaller))
                return;

            try
            {
                Process.Start(uninstaller);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private string FindExeUninstaller()
        {
            string appkey = FindAppKey(package.Name, "", "");
            if (string.IsNullOrEmpty(appkey))
                return null;
            appkey = appkey.Substring(0, appkey.IndexOf(".exe", 0, StringComparison.OrdinalIgnoreCase) + 4).Trim(new char[] { ' ', '"' });

            if (!File.Exists(appkey))
                return null;
            return appkey;
        }

        /// <summary>
        /// Native export from core.dll; strings cross as UTF-16 pointers and the result is
        /// marshalled back as a managed string.
        /// </summary>
        [DllImport("core.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        static extern string FindAppKey([MarshalAs(UnmanagedType.LPWStr)] string AppKey, [MarshalAs(UnmanagedType.LPWStr)] string Version, [MarshalAs(UnmanagedType.LPWStr)] string Args);

        private void buildMSI_Click(object sender, EventArgs e)
        {
            DoBuild(".msi");
        }

        private void buildMSM_Click(object sender, EventArgs e)
        {
            DoBuild(".msm");
        }

        /// <summary>
        /// msiexec arguments: /i installs and /x uninstalls the quoted output MSI.
        /// </summary>
        private void installMSI_Click(object sender, EventArgs e)
        {
            string arguments = string.Format("/i \"{0}_sib.msi\"", outpath);
            StartMsiexec(arguments, false);
        }

        /// <summary>
        /// A fresh temp file gets the log through /l, which is opened in Notepad after msiexec
        /// exits.
        /// </summary>
        private void installMSIWithLogging_Click(object sender, EventArgs e)
        {
            msiexec_log = Path.GetTempFileName();
            string arguments = string.Format("/i \"{0}_sib.msi\" /l \"{1}\"", outpath, msiexec_log);
            StartMsiexec(arguments, true);
        }

        /// <summary>
        /// Same as the logged install, but /lv asks for verbose logging.
        /// </summary>
        private void installMSIwithAdvancedLogging_Click(object sender, EventArgs e)
        {
            msiexec_log = Path.GetTempFileName();
            string arguments = string.Format("/i \"{0}_sib.msi\" /lv \"{1}\"", outpath, msiexec_log);
            StartMsiexec(arguments, true);
        }

        private void uninstallMSI_Click(object sender, EventArgs e)
        {
            string arguments = string.Format("/x \"{0}_sib.msi\"", outpath);
            StartMsiexec(arguments, false);
        }

        private void uninstallMSIwithLogging_Click(object sender, EventArgs e)
        {
            msiexec_log = Path.GetTempFileName();
            string arguments = string.Format("/x \"{0}_sib.msi\" /l \"{1}\"", outpath, msiexec_log);
            StartMsiexec(arguments, true);
        }

        private void uninstallMSIwithAdvancedLogging_Click(object sender, EventArgs e)
        {
            msiexec_log = Path.GetTempFileName();
            string arguments = string.Format("/x \"{0}_sib.msi\" /lv \"{1}\"", outpath, msiexec_log);
            StartMsiexec(arguments, true);
        }

        /// <summary>
        /// For logged runs, the empty temp file created by GetTempFileName is deleted before
        /// launch, and Exited is enabled so the log can be shown afterwards.
        /// </summary>
        private void StartMsiexec(string arguments, bool showlog)
        {
            msiexec_process = new System.Diagnostics.Process();
            if (showlog)
            {
                try
                {
                    File.Delete(msiexec_log);
                }
                catch (Exception) { }

                msiexec_process.EnableRaisingEvents = true;
                msiexec_process.Exited += new EventHandler(MsiexecProcess_Exited);
            }
            // A failed start is reported in a message box; nothing else changes.
            msiexec_process.StartInfo = new ProcessStartInfo("msiexec.exe", arguments);
            try
            {
                msiexec_process.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Run msiexec failed: " + ex.Message, "Build", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Without a SynchronizingObject this handler runs off the UI thread; it only starts
        /// Notepad or shows a message box and touches no controls.
        /// </summary>
        private void MsiexecProcess_Exited(object sender, EventArgs e)
        {
            if (msiexec_log != null)
            {
                try
                {
                    Process.Start("notepad.exe", msiexec_log);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Run notepad.exe failed: " + ex.Message, "Build", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void openEXE_Click(object sender, EventArgs e)
        {
            OpenInExplorer(outpath + "_sib.exe");
        }

        private void openMSI_Click(object sender, EventArgs e)
        {
            OpenInExplorer(outpath + "_sib.msi");
        }

        /// <summary>
        /// Opens the containing folder when outpath lies under the data directory or the file is
        /// missing; otherwise passes "/select, path" so Explorer highlights the file.
        /// </summary>
        private void OpenInExplorer(string path)
        {
            string arg = "";
            if (outpath.StartsWith(GlobalConfig.DataDirectory) || !File.Exists(path))
                arg = Path.GetDirectoryName(path);
            else
                arg = "/select, " + path;

            try
            {
                Process.Start("explorer.exe", arg);
            }
            catch (Exception) { }
        }

        private void radioButtonMinimalUI_CheckedChanged(object sender, EventArgs e)
        {
            ValidateDialogsOptions();
        }

        private void radioButtonSetupWizard_CheckedChanged(object sender, EventArgs e)
        {
            ValidateDialogsOptions();
        }

        /// <summary>
        /// Keeps the two UI modes exclusive: InstallPrompt is enabled only under No Dialog, and the
        /// folder and feature dialogs only under Setup Wizard. Switching clears the checkboxes of
        /// the other mode, and their bindings carry the cleared values into the package.
        /// </summary>
        private void ValidateDialogsOptions()
        {
            checkBoxInstallPrompt.Enabled = radioButtonMinimalUI.Checked;

            checkBoxDlgSelectFolder.Enabled = radioButtonSetupWizard.Checked;
            checkBoxDlgCustomize.Enabled = radioButtonSetupWizard.Checked;
            if (radioButtonSetupWizard.Checked)
                checkBoxInstallPrompt.Checked = false;
            else
            {
                checkBoxDlgSelectFolder.Checked = false;
                checkBoxDlgCustomize.Checked = false;
            }
        }

        /// <summary>
        /// Selecting features needs at least two features; otherwise the user is warned and the box
        /// is unchecked. While loading, stored values are left untouched.
        /// </summary>
        private void checkBoxDlgCustomize_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading && checkBoxDlgCustomize.Checked)
            {
                if (package.Features.Count() < 2)
                {
                    MessageBox.Show("To enable this option the package should contain more than one feature.", "Bulld", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    checkBoxDlgCustomize.Checked = false;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The log box is set up read-only, unwrapped and zero height, and the worker's DoWork and
        /// RunWorkerCompleted events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panelInstallerType = new System.Windows.Forms.Panel();
            this.checkBoxInstallPrompt = new System.Windows.Forms.CheckBox();
            this.radioButtonMinimalUI = new System.Windows.Forms.RadioButton();
            this.radioButtonSetupWizard = new System.Windows.Forms.RadioButton();
            this.checkBoxDlgSelectFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxDlgCustomize = new System.Windows.Forms.CheckBox();
            this.labelType = new System.Windows.Forms.Label();
            this.checkBoxDoNotRegister = new System.Windows.Forms.CheckBox();
            this.checkBoxPerUser = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBoxTestUIScript = new System.Windows.Forms.CheckBox();
            this.checkBox64bit = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.buttonMsiFile = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonExeFile = new System.Windows.Forms.Button();
            this.panelInstallerType.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(481, 167);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // panelInstallerType
            // 
            this.panelInstallerType.Controls.Add(this.checkBoxInstallPrompt);
            this.panelInstallerType.Controls.Add(this.radioButtonMinimalUI);
            this.panelInstallerType.Controls.Add(this.radioButtonSetupWizard);
            this.panelInstallerType.Controls.Add(this.checkBoxDlgSelectFolder);
            this.panelInstallerType.Controls.Add(this.checkBoxDlgCustomize);
            this.panelInstallerType.Controls.Add(this.labelType);
            this.panelInstallerType.Location = new System.Drawing.Point(300, 12);
            this.panelInstallerType.Name = "panelInstallerType";
            this.panelInstallerType.Size = new System.Drawing.Size(256, 147);
            this.panelInstallerType.TabIndex = 1;
            // 
            // checkBoxInstallPrompt
            // 
            this.checkBoxInstallPrompt.AutoSize = true;
            this.checkBoxInstallPrompt.Location = new System.Drawing.Point(70, 109);
            this.checkBoxInstallPrompt.Name = "checkBoxInstallPrompt";
            this.checkBoxInstallPrompt.Size = new System.Drawing.Size(133, 17);
            this.checkBoxInstallPrompt.TabIndex = 5;
            this.checkBoxInstallPrompt.Text = "Install prompt message";
            this.checkBoxInstallPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonMinimalUI
            // 
            this.radioButtonMinimalUI.AutoSize = true;
            this.radioButtonMinimalUI.Location = new System.Drawing.Point(16, 86);
            this.radioButtonMinimalUI.Name = "radioButtonMinimalUI";
            this.radioButtonMinimalUI.Size = new System.Drawing.Size(72, 17);
            this.radioButtonMinimalUI.TabIndex = 4;
            this.radioButtonMinimalUI.TabStop = true;
            this.radioButtonMinimalUI.Text = "No Dialog";
            this.radioButtonMinimalUI.UseVisualStyleBackColor = true;
            this.radioButtonMinimalUI.CheckedChanged += new System.EventHandler(this.radioButtonMinimalUI_CheckedChanged);
            // 
            // radioButtonSetupWizard
            // 
            this.radioButtonSetupWizard.AutoSize = true;
            this.radioButtonSetupWizard.Location = new System.Drawing.Point(16, 22);
            this.radioButtonSetupWizard.Name = "radioButtonSetupWizard";
            this.radioButtonSetupWizard.Size = new System.Drawing.Size(89, 17);
            this.radioButtonSetupWizard.TabIndex = 1;
            this.radioButtonSetupWizard.TabStop = true;
            this.radioButtonSetupWizard.Text = "Setup Wizard";
            this.radioButtonSetupWizard.UseVisualStyleBackColor = true;
            this.radioButtonSetupWizard.CheckedChanged += new System.EventHandler(this.radioButtonSetupWizard_CheckedChanged);
            // 
            // checkBoxDlgSelectFolder
            // 
            this.checkBoxDlgSelectFolder.AutoSize = true;
            this.checkBoxDlgSelectFolder.Location = new System.Drawing.Point(70, 44);
            this.checkBoxDlgSelectFolder.Name = "checkBoxDlgSelectFolder";
            this.checkBoxDlgSelectFolder.Size = new System.Drawing.Size(138, 17);
            this.checkBoxDlgSelectFolder.TabIndex = 2;
            this.checkBoxDlgSelectFolder.Text = "Select Installation folder";
            this.checkBoxDlgSelectFolder.UseVisualStyleBackColor = true;
            // 
            // checkBoxDlgCustomize
            // 
            this.checkBoxDlgCustomize.AutoSize = true;
            this.checkBoxDlgCustomize.Location = new System.Drawing.Point(70, 67);
            this.checkBoxDlgCustomize.Name = "checkBoxDlgCustomize";
            this.checkBoxDlgCustomize.Size = new System.Drawing.Size(100, 17);
            this.checkBoxDlgCustomize.TabIndex = 3;
            this.checkBoxDlgCustomize.Text = "Select Features";
            this.checkBoxDlgCustomize.UseVisualStyleBackColor = true;
            this.checkBoxDlgCustomize.CheckedChanged += new System.EventHandler(this.checkBoxDlgCustomize_CheckedChanged);
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(4, 1);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(57, 13);
            this.labelType.TabIndex = 0;
            this.labelType.Text = "2. Dialogs:";
            // 
            // checkBoxDoNotRegister
            // 
            this.checkBoxDoNotRegister.AutoSize = true;
            this.checkBoxDoNotRegister.Location = new System.Drawing.Point(12, 21);
            this.checkBoxDoNotRegister.Name = "checkBoxDoNotRegister";
            this.checkBoxDoNotRegister.Size = new System.Drawing.Size(229, 17);
            this.checkBoxDoNotRegister.TabIndex = 0;
            this.checkBoxDoNotRegister.Text = "Do not registrer package (supress uninstall)";
            this.checkBoxDoNotRegister.UseVisualStyleBackColor = true;
            // 
            // checkBoxPerUser
            // 
            this.checkBoxPerUser.AutoSize = true;
            this.checkBoxPerUser.Location = new System.Drawing.Point(12, 66);
            this.checkBoxPerUser.Name = "checkBoxPerUser";
            this.checkBoxPerUser.Size = new System.Drawing.Size(118, 17);
            this.checkBoxPerUser.TabIndex = 2;
            this.checkBoxPerUser.Text = "Per-user Installation";
            this.checkBoxPerUser.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBoxTestUIScript);
            this.panel1.Controls.Add(this.checkBox64bit);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.checkBoxPerUser);
            this.panel1.Controls.Add(this.checkBoxDoNotRegister);
            this.panel1.Location = new System.Drawing.Point(14, 13);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(280, 146);
            this.panel1.TabIndex = 0;
            // 
            // checkBoxTestUIScript
            // 
            this.checkBoxTestUIScript.AutoSize = true;
            this.checkBoxTestUIScript.Location = new System.Drawing.Point(12, 89);
            this.checkBoxTestUIScript.Name = "checkBoxTestUIScript";
            this.checkBoxTestUIScript.Size = new System.Drawing.Size(91, 17);
            this.checkBoxTestUIScript.TabIndex = 3;
            this.checkBoxTestUIScript.Text = "Test UI Script";
            this.toolTip1.SetToolTip(this.checkBoxTestUIScript, "Make UI Script actions visible on Install/Uninstall.\r\nUse this option for testing the package. ");
            this.checkBoxTestUIScript.UseVisualStyleBackColor = true;
            this.checkBoxTestUIScript.Visible = false;
            // 
            // checkBox64bit
            // 
            this.checkBox64bit.AutoSize = true;
            this.checkBox64bit.Location = new System.Drawing.Point(12, 43);
            this.checkBox64bit.Name = "checkBox64bit";
            this.checkBox64bit.Size = new System.Drawing.Size(97, 17);
            this.checkBox64bit.TabIndex = 1;
            this.checkBox64bit.Text = "64-bit package";
            this.checkBox64bit.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 28;
            this.label1.Text = "1. Options:";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(14, 174);
            this.progressBar1.MarqueeAnimationSpeed = 50;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(265, 10);
            this.progressBar1.TabIndex = 30;
            this.progressBar1.Visible = false;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.BackColor = System.Drawing.SystemColors.Window;
            this.textBox1.Location = new System.Drawing.Point(14, 165);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(542, 0);
            this.textBox1.TabIndex = 31;
            this.textBox1.WordWrap = false;
            // 
            // buttonMsiFile
            // 
            this.buttonMsiFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMsiFile.Location = new System.Drawing.Point(287, 167);
            this.buttonMsiFile.Name = "buttonMsiFile";
            this.buttonMsiFile.Size = new System.Drawing.Size(91, 23);
            this.buttonMsiFile.TabIndex = 2;
            this.buttonMsiFile.Text = "MSI Package...";
            this.buttonMsiFile.UseVisualStyleBackColor = true;
            this.buttonMsiFile.Click += new System.EventHandler(this.buttonMsiFile_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // buttonExeFile
            // 
            this.buttonExeFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExeFile.Location = new System.Drawing.Point(384, 167);
            this.buttonExeFile.Name = "buttonExeFile";
            this.buttonExeFile.Size = new System.Drawing.Size(91, 23);
            this.buttonExeFile.TabIndex = 3;
            this.buttonExeFile.Text = "EXE Package...";
            this.buttonExeFile.UseVisualStyleBackColor = true;
            this.buttonExeFile.Click += new System.EventHandler(this.buttonExeFile_Click);
            // 
            // FormBuild
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(568, 199);
            this.Controls.Add(this.buttonMsiFile);
            this.Controls.Add(this.buttonExeFile);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelInstallerType);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBuild";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Build Package";
            this.Load += new System.EventHandler(this.FormBuild_Load);
            this.panelInstallerType.ResumeLayout(false);
            this.panelInstallerType.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Console sink used by the builders: it collects characters until '\n', drops '\r', and
        /// appends each finished line to the text box on the UI thread.
        /// </summary>
        public class LogWriter : TextWriter
        {
            private TextBox textbox;
            private StringBuilder strbuffer;
            public LogWriter(TextBox textbox)
            {
                this.textbox = textbox;
                this.strbuffer = new StringBuilder();
            }

            public override Encoding Encoding { get { return Encoding.UTF8; } }

            /// <summary>
            /// Only defers to the base class, which routes the character and the newline through
            /// Write(char).
            /// </summary>
            public override void WriteLine(char value)
            {
                base.WriteLine(value);
            }

            public override void Write(char value)
            {
                base.Write(value);

                if (value == '\n')
                {
                    strbuffer.AppendLine();
                    // If the text box is not created, as after the form closes, the line is
                    // dropped but the buffer is still cleared. Invoke blocks until the UI thread
                    // has appended the text, so clearing afterwards cannot lose it.
                    if (textbox.Created)
                    {
                        textbox.Invoke(new MethodInvoker(() =>
                        {
                            textbox.AppendText(strbuffer.ToString());
                        }));
                    }
                    strbuffer.Clear();
                }
                else if (value != '\r')
                    strbuffer.Append(value);
            }
        }

    }
}
