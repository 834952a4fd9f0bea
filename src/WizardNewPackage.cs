/*
 * Runs a wizard that builds a feature, and for a new package the package too, by one of four
 * routes picked on the method page: repackaging an installer with an elevated repackager.exe,
 * wrapping an installer to run silently or through a recorded GUI script, importing an existing
 * snapshot directory, or starting empty. Each page's Commit handler checks its input and does the
 * heavy work, setting e.Cancel to stay on the page when something fails, while the method page's
 * Commit picks the next page. The fields package, feature, createMethod and script carry results
 * from page to page. The finish page's Commit names the feature, adds it to the package and, for
 * the wrap routes, adds the installer file and an install action.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Deployment.WindowsInstaller;
using Dorsalin.Tools;
using IBuilder.Data;
using IBuilder.Tools;
using IBuilder.Properties; 

namespace IBuilder
{
    public partial class WizardNewPackage : Form
    {
        /// <summary>
        /// Either the package passed to the constructor or one created there; the finish page adds
        /// the feature to it.
        /// </summary>
        Package package;
        /// <summary>
        /// Always a fresh feature; the repackage and import pages fill it with directory and
        /// registry items, and the finish page may add install actions.
        /// </summary>
        FeatureItem feature;
        /// <summary>
        /// True when no package was passed in; only then is the package renamed after the installer
        /// file and by the config's naming on finish.
        /// </summary>
        bool newpackage;
        
        /// <summary>
        /// Compressed recording from scriptrec.exe, or null when no usable recording exists.
        /// </summary>
        byte[] script;
        /// <summary>
        /// Reads as Repackage, the first enum member, until a Commit handler sets it; Wrap is only
        /// resolved to Silent or Script when the installer file page commits.
        /// </summary>
        CreateMethod createMethod;
        public enum CreateMethod
        {
            Repackage, Silent, Script, ImportSnap, Custom
        }
        public enum WizardMode
        {
            Default, ExeToMsi, SilentInstall, Repackage, Custom
        }
               
        /// <summary>
        /// Win32 code for an operation the user cancelled; Process.Start reports it when the
        /// elevation prompt for the runas verb is declined, and the helpers' exit codes are also
        /// compared against it.
        /// </summary>
        const int ERROR_CANCELLED = 1223;
        WizardMode wizardMode;                

        /// <summary>
        /// Read-only views of the state that the wizard pages build up.
        /// </summary>
        public CreateMethod CMethod
        {
            get { return createMethod; }
        }

        public Package Package 
        { 
            get { return package; }
        }
        public FeatureItem Feature
        {
            get { return feature; }
        }
        public bool NewPackage
        {
            get { return newpackage; }
        }

        /// <summary>
        /// Pass null to start a new package named "New Package"; a given package receives a new
        /// feature and its name appears in the title. InitializeComponent must run before the title
        /// and icon are set, because it creates wizardControl1.
        /// </summary>
        public WizardNewPackage(Package pkg = null, WizardMode wizardMode = WizardMode.Default)
        {
            package = pkg;  
            this.wizardMode = wizardMode;          
            InitializeComponent(); 
            if (package == null)
            {
                newpackage = true;
                package = new Package();
                package.Name = "New Package";
                package.Description = "This setup package will Install [ProductName] version [ProductVersion]";
                wizardControl1.TitleIcon = Icon.FromHandle(Resources.img_new_package.GetHicon());
                wizardControl1.Title = "Create New Package";
            }
            else
            {
                wizardControl1.TitleIcon = Icon.FromHandle(Resources.img_new_feature1.GetHicon());
                wizardControl1.Title = "Add new Feature to the " + package.Name;
            }
            // A new feature is made in both cases; its name is replaced by the installer file name
            // when the file page commits.
            feature = new FeatureItem();   
            feature.Name = "New Feature";         
        }

        private void WizardNewPackage_Load(object sender, EventArgs e)
        {
            // The wrap options panel stays hidden until an installer file is picked while Wrap is
            // selected.
            panelWrap.Visible = false;
        }

        private void wizardPageMethod_Initialize(object sender, AeroWizard.WizardPageInitEventArgs e)
        {
            // Default and ExeToMsi stay on the method page and only relabel the choices, and
            // ExeToMsi also hides the import and custom choices. SilentInstall, Repackage and
            // Custom preselect a route and jump ahead with Back disabled on the target page, so
            // the method page cannot be reached again.
            switch(wizardMode)
            {
                case WizardMode.Default:
                    radioButtonWrap.Checked = true;
                    radioButtonRepack.Text = "Repackage an existing installation";
                    radioButtonWrap.Text = "Wrap an installer into the package";
                    radioButtonImportSnap.Visible = radioButtonCustom.Visible = true;
                    break;

                case WizardMode.ExeToMsi:
                    radioButtonRepack.Text = "Repackage an EXE installer to a msi";
                    radioButtonWrap.Text = "Wrap an .exe installer into msi package";
                    radioButtonImportSnap.Visible = false;
                    radioButtonCustom.Visible = false;
                    break;

                case WizardMode.SilentInstall:
                    radioButtonWrap.Checked = true;
                    wizardPageInstallerFile.AllowBack = false;
                    wizardControl1.NextPage(wizardPageInstallerFile, false);
                    break;

                case WizardMode.Repackage:
                    radioButtonRepack.Checked = true;
                    wizardPageInstallerFile.AllowBack = false;
                    wizardControl1.NextPage(wizardPageInstallerFile, false);
                    break;

                case WizardMode.Custom:
                    radioButtonCustom.Checked = true;
                    wizardPageFinish.AllowBack = false;
                    wizardControl1.NextPage(wizardPageFinish, false);
                    break;
            }
        }

        private void wizardPageMethod_Commit(object sender, AeroWizard.WizardPageConfirmEventArgs e)
        {
            // Wrap has no branch below, so this default sends it to the installer file page; its
            // createMethod is set later by that page's Commit.
            wizardPageMethod.NextPage = wizardPageInstallerFile;
            if (radioButtonRepack.Checked)
            {
                createMethod = CreateMethod.Repackage;
                wizardPageMethod.NextPage = wizardPageInstallerFile;
                wizardPageInstallerFile.Text = radioButtonRepack.Text;
            }
            else if(radioButtonImportSnap.Checked)
            {
                createMethod = CreateMethod.ImportSnap;
                wizardPageMethod.NextPage = wizardPageImportSnap;
                wizardPageImportSnap.Text = radioButtonImportSnap.Text;
            }
            else if (radioButtonCustom.Checked)
            {
                createMethod = CreateMethod.Custom;
                wizardPageMethod.NextPage = wizardPageFinish;
            }            
        } 

        private void wizardPageInstallerFile_Initialize(object sender, AeroWizard.WizardPageInitEventArgs e)
        {
            // Resets the page on every entry: the info text takes the place of the wrap panel and
            // any earlier path is cleared, so a file must be picked again.
            controlInfoText2.Visible = true;
            panelWrap.Visible = false;
            textBoxInstallerFile.Text = "";
            if (radioButtonRepack.Checked)
            {
                wizardPageInstallerFile.Text = radioButtonRepack.Text;
                // The shield on Next signals that the next step asks for elevation, since
                // repackager.exe is started with the runas verb.
                if (!SystemTools.IsAdmin())
                {                    
                    wizardControl1.NextButtonShieldEnabled = true;
                }
                controlInfoText2.InfoText = Resources.infotextRepackage;
            }
            else if (radioButtonWrap.Checked)
            {                
                if(wizardMode == WizardMode.SilentInstall)
                {
                    wizardPageInstallerFile.Text = "Select the installer file to wrap into the package";
                }
                else
                {
                    wizardPageInstallerFile.Text = radioButtonWrap.Text;
                }
                controlInfoText2.InfoText = Resources.infotextWrap;
            }
        }       

        private void buttonInstallerFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Select the installation file";
            dlg.CheckFileExists = true;
            // In ExeToMsi mode only .exe files can be picked; otherwise .exe, .msi and .msm are
            // offered.
            if (wizardMode == WizardMode.ExeToMsi)
            {
                dlg.Filter = ".exe files (*.exe)|*.exe";
            }
            else
            {
                dlg.Filter = "Installation files (*.exe;*.msi;*.msm)|*.exe;*.msi;*.msm";
            }

            if (dlg.ShowDialog() == DialogResult.Cancel) return;
            textBoxInstallerFile.Text = dlg.FileName;
            // For Wrap, the picked file's details fill the wrap panel, which then replaces the
            // info text; checking Silent also enables the parameter box through its CheckedChanged
            // handler.
            if (radioButtonWrap.Checked)
            {
                UpdateInstallerInfo();
                controlInfoText2.Visible = false;
                panelWrap.Visible = true;
                radioButtonSilent.Checked = true;
            }
            if (radioButtonRepack.Checked && !SystemTools.IsAdmin())
            {
                wizardControl1.NextButtonShieldEnabled = true;
            }
        }

        void UpdateInstallerInfo()
        {
            // If InstallerInfo gives a blank Name and an empty Link, the label reads "unknown" and
            // has no link; with both set, the whole label text becomes one link carrying Link as
            // its data. Suggested parameters are filled in only for files that are not archives,
            // so the box stays empty for archives.
            InstallerInfo info = new InstallerInfo(textBoxInstallerFile.Text);
            linkLabelInstaller.Links.Clear();
            textBoxInstallParameters.Text = "";
            linkLabelInstaller.Text = string.IsNullOrWhiteSpace(info.Name) ? "unknown" : info.Name;
            if(info.Link != "")
            {
                linkLabelInstaller.Links.Add(0, linkLabelInstaller.Text.Length, info.Link);
            }
            if (!info.IsArchive)
            {
                textBoxInstallParameters.Text = info.Parameters;                
            }
        }

        private void wizardPageInstallerFile_Commit(object sender, AeroWizard.WizardPageConfirmEventArgs e)
        {
            // An empty path or a path to a file that does not exist keeps the wizard on this page
            // with the box focused.
            if (string.IsNullOrEmpty(textBoxInstallerFile.Text)){
                textBoxInstallerFile.Focus();
                e.Cancel = true;
                return;
            }
            if(!File.Exists(textBoxInstallerFile.Text)){
                textBoxInstallerFile.Focus();
                e.Cancel = true;
                return;
            }
            // For example "C:\Setups\Tool.msi" names the feature "Tool", and a new package gets
            // the same name.
            feature.Name = Path.GetFileNameWithoutExtension(textBoxInstallerFile.Text);
            if(newpackage) package.Name = feature.Name;
            if (radioButtonRepack.Checked)
            {
                // track repackaging attempt
                Ga.TrackEvent("use", "repack_start");

                // Repackage returns the repackager's exit code or ERROR_CANCELLED; any nonzero
                // result keeps the user on this page.
                int ret = Repackage();                
                if (ret!= 0)
                {
                    // track repackaging error result
                    if (ret == ERROR_CANCELLED)
                    {
                        Ga.TrackEvent("use", "repack_canceled");                        
                    }
                    else
                    {
                        Ga.TrackEvent("use", "repack_failed_" + ret);
                    }
                    // What a failed run imported is dropped, so a retry starts from an empty feature.
                    feature.DirItems.Clear();
                    feature.RegKeyItems.Clear();
                    e.Cancel = true;
                    return;
                }                
                // A zero exit that imported no files still moves on; it is only tracked
                // differently.
                if (feature.GetAllFileItems().Length == 0)
                {
                    // track repackaging error result
                    Ga.TrackEvent("use", "repack_end_0");
                }
                else
                {
                    // track repackaging success
                    Ga.TrackEvent("use", "repack_end");
                }
            }
            else if (radioButtonWrap.Checked)
            {
                // A failed or cancelled recording keeps the user on the page; createMethod becomes
                // Script only after a recording succeeds.
                if (radioButtonScript.Checked)
                {
                    if (!RecordScript())
                    {
                        e.Cancel = true;
                        return;
                    }
                    createMethod = CreateMethod.Script;
                }
                else if (radioButtonSilent.Checked)
                {                    
                    createMethod = CreateMethod.Silent;                       
                }
            }     
            // Cleared after a successful commit so the shield does not carry over to the finish
            // page.
            wizardControl1.NextButtonShieldEnabled = false;
        }

        private void wizardPageInstallerFile_Rollback(object sender, AeroWizard.WizardPageConfirmEventArgs e)
        {
            // Going back also clears a shield set for the repackage or script route.
            wizardControl1.NextButtonShieldEnabled = false;
        }

        private void linkLabelInstaller_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // LinkData is the Link string added in UpdateInstallerInfo; any exception while
            // opening it is ignored, so the click then does nothing.
            string url = e.Link.LinkData as string;
            if(url != null)
            {
                try
                {
                    Process.Start(url);
                }
                catch(Exception)
                {

                }                
            }
        }

        private void radioButtonSilent_CheckedChanged(object sender, EventArgs e)
        {
            // Parameters apply only to the silent route, so the box is disabled while Script is
            // selected.
            textBoxInstallParameters.Enabled = radioButtonSilent.Checked;
        }

        private void radioButtonScript_CheckedChanged(object sender, EventArgs e)
        {
            // scriptrec.exe is started with the runas verb, so the shield shows while Script is
            // selected and this process is not elevated.
            wizardControl1.NextButtonShieldEnabled = radioButtonScript.Checked && !SystemTools.IsAdmin();
        }

        /// <summary>
        /// Runs repackager.exe elevated on the chosen installer, waits for it to exit, then imports
        /// the snapshot it wrote into the feature. Returns ERROR_CANCELLED when elevation is
        /// declined, otherwise the repackager's exit code; any other failure to start is wrapped in
        /// IntException.
        /// </summary>
        int Repackage()
        {
            string installerPath = textBoxInstallerFile.Text;
            // For "C:\Setups\My App.exe" the snap name is "MyApp"; SystemTools.NewDirName picks
            // the directory name under the snapshot directory, and the arguments become -i
            // "C:\Setups\My App.exe" -d "<that directory>".
            string snapName = Path.GetFileNameWithoutExtension(installerPath).Replace(" ", "");
            string outDir = Path.Combine(GlobalConfig.SnapshotDirectory, SystemTools.NewDirName(GlobalConfig.SnapshotDirectory, snapName));
            string args = string.Format("-i \"{0}\" -d \"{1}\" ", installerPath, outDir);

            ProcessStartInfo pi = new ProcessStartInfo(Path.Combine(Application.StartupPath, "repackager.exe"), args);
            pi.UseShellExecute = true;
            // The runas verb is only honoured when UseShellExecute is true.
            pi.Verb = "runas";

            // The start time is passed to the crash and error-log checks after the run.
            DateTime timeStart = DateTime.Now;
            Process process = null;
            try
            {
                process = Process.Start(pi);                
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                if (ex.NativeErrorCode == ERROR_CANCELLED)
                {
                    return ERROR_CANCELLED;
                }
                else
                {
                    throw new IntException("Start installer failed.", ex);                        
                }                    
            }
          
            // Repackage started
            this.Visible = false;
            // The wizard and main form are hidden, and the main form disabled, while the external
            // process runs; the finally block restores them whatever happens during the wait or
            // the import.
            GlobalConfig.FormMain.Opacity = 0;
            GlobalConfig.FormMain.Enabled = false;
         
            int retValue = 0;
            try
            {
                process.WaitForExit();
                retValue = process.ExitCode;
                // A snapshot is imported for every exit code except ERROR_CANCELLED, including
                // other nonzero codes, which the caller then discards by clearing the feature.
                if (retValue != ERROR_CANCELLED)
                {                    
                    feature.ImportSnapshot(outDir);                  
                }                
            }         
            catch (PathTooLongException ex)
            {
                // On a too-long path the partial import is cleared but the exit code is still
                // returned, so a zero exit lets the page commit with an empty feature.
                MessageBox.Show("Import failed. Try to move the Snapshot directory to the root drive.\r\nExample C:\\Snap\r\n" + ex.Message, "Import Snapshot", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                feature.DirItems.Clear();
                feature.RegKeyItems.Clear();
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {  
                // Repackage finished
                this.Visible = true;
                GlobalConfig.FormMain.Opacity = 100;
                GlobalConfig.FormMain.Enabled = true;
                GlobalConfig.FormMain.Activate();
            }

            // Repackager.exe crash check
            ErReport.CheckCrash("repackager.exe", timeStart);
            // The error-log check runs only after a nonzero exit.
            if(retValue != 0)
            {
                ErReport.CheckErrorLog("SIB", 1753, timeStart);
            }
            
            return retValue;
        }

        /// <summary>
        /// Records a GUI automation script with scriptrec.exe, elevated, into a temporary file,
        /// then loads and compresses it into script. Returns false when elevation is declined, when
        /// the recorder exits with ERROR_CANCELLED, or when the recording is too small; other start
        /// failures and read failures throw IntException.
        /// </summary>
        bool RecordScript()
        {
            string installerPath = textBoxInstallerFile.Text;
          
            // GetTempFileName creates the file on disk, so each early return below deletes it.
            string outFile = Path.GetTempFileName();
            // Cleared first so that an earlier recording cannot outlive a failed one.
            script = null;
            
            ProcessStartInfo pi = new ProcessStartInfo(Path.Combine(Application.StartupPath, "scriptrec.exe"),
                 string.Format("-i \"{0}\" -d \"{1}\"", installerPath, outFile));
            pi.UseShellExecute = true;
            pi.Verb = "runas";
            DateTime timeStart = DateTime.Now;
            Process process = null;
            
            try
            {
                process = Process.Start(pi);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                File.Delete(outFile);
                if (ex.NativeErrorCode == ERROR_CANCELLED)
                {
                    return false;
                }

                else
                {
                    throw new IntException("Start installer failed.", ex);                    
                }
                    
            }
            
            // RecordScript started
            this.Visible = false;
            // Hidden and disabled only while the recorder runs; both are shown again right after
            // it exits.
            GlobalConfig.FormMain.Opacity = 0;
            GlobalConfig.FormMain.Enabled = false;

            process.WaitForExit();
            
            ErReport.CheckCrash("scriptrec.exe", timeStart);

            // RecordScript finished 
            this.Visible = true;
            GlobalConfig.FormMain.Opacity = 100;
            GlobalConfig.FormMain.Enabled = true;
            GlobalConfig.FormMain.Activate();

            if (process.ExitCode == ERROR_CANCELLED)
            {
                File.Delete(outFile);
                return false;
            }
            
            try
            {
                script = File.ReadAllBytes(outFile);
                File.Delete(outFile);
            }
            catch (Exception ex)
            {
                throw new IntException("Read script tmp file failed", ex);                
            }

            // A file no longer than the native INSTALLSCRIPT structure counts as holding no
            // script: were the structure 40 bytes, a 40-byte file would be rejected and a 41-byte
            // file kept.
            int scriptMinSize = Marshal.SizeOf(new CActNative.INSTALLSCRIPT());
            if (script.Length <= scriptMinSize)
            {
                script = null;
                return false;
            }
            // Only the compressed bytes are kept; the finish page copies them into the install
            // action.
            script = SerializeTools.Compress(script);
            return true;
        }

        private void radioButtonsMethod_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Browsing starts at the configured snapshot directory; a cancelled dialog leaves the text
        /// unchanged.
        /// </summary>
        private void buttonBrowseDir_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = GlobalConfig.SnapshotDirectory; 
            if(dlg.ShowDialog() != DialogResult.OK) return;
            textBoxDirectory.Text = dlg.SelectedPath;
        }

        private void wizardPageImportSnap_Commit(object sender, AeroWizard.WizardPageConfirmEventArgs e)
        {
            // Blank, whitespace-only or nonexistent directories keep the wizard here with the box
            // focused.
            string snapShotDir = textBoxDirectory.Text.Trim();
            if (string.IsNullOrEmpty(snapShotDir) || !Directory.Exists(snapShotDir))
            {
                textBoxDirectory.Focus();
                e.Cancel = true;
                return;
            }
            if (!Directory.Exists(snapShotDir))
            {
                MessageBox.Show("Directrory not exist: " + snapShotDir, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxDirectory.Focus();
                e.Cancel = true;
                return;
            }
            // A too-long path clears partial results and keeps the user here with a hint to use a
            // shorter location; any other exception clears them and is rethrown.
            try
            {
                feature.ImportSnapshot(snapShotDir);
            }
            catch (PathTooLongException ex)
            {
                MessageBox.Show("Import failed. Try to move the Snapshot directory to the root drive.\r\nExample C:\\Snap\r\n" + ex.Message, "Import Snapshot", MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                feature.DirItems.Clear();
                feature.RegKeyItems.Clear();
                e.Cancel = true;
                return;
            }
            catch (Exception ex)
            {
                feature.DirItems.Clear();
                feature.RegKeyItems.Clear();
                throw ex;
            }
            // A directory that imports no directory items and no registry items is rejected as not
            // holding snapshot data.
            if (feature.DirItems.Count == 0 && feature.RegKeyItems.Count == 0)
            {
                MessageBox.Show("Directrory " + snapShotDir + " does not contain the snapshot data.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);               
                e.Cancel = true;
                return;
            }
        }

        private void wizardPageFinish_Initialize(object sender, AeroWizard.WizardPageInitEventArgs e)
        {
            // The designer disables Back on the finish page. Only Custom chosen on the method page
            // turns it back on; the Custom mode skips that page.
            wizardPageFinish.AllowBack = createMethod == CreateMethod.Custom && wizardMode != WizardMode.Custom;
            // The finish text follows whichever route radio button is checked.
            if (radioButtonImportSnap.Checked)
            {
                controlInfoText3.InfoText = Resources.infotextImportSnapFinish;
            }
            else if(radioButtonRepack.Checked)
            {
                controlInfoText3.InfoText = Resources.infotextRepackFinish;
            }
            else if(radioButtonWrap.Checked)
            {
                controlInfoText3.InfoText = Resources.infotextWrapFinish;
            }
            else if(radioButtonCustom.Checked)
            {
                controlInfoText3.InfoText = Resources.infotextCustomFinish;
            }    
        }

        private void wizardPageFinish_Commit(object sender, AeroWizard.WizardPageConfirmEventArgs e)
        {
            // The names from earlier pages go through the config's naming methods, whose results
            // replace them before the feature is added to the package.
            if (newpackage)
            {
                package.Name = GlobalConfig.Config.NewPackageName(package.Name, package);
            }
            feature.Name = GlobalConfig.Config.NewFeatureName(feature.Name, package, null);
            package.Features.Add(feature);
            // Repackage and ImportSnap already filled the feature when their pages committed, so
            // only the other routes add content here.
            if (createMethod != CreateMethod.Repackage)
            {
                if (createMethod != CreateMethod.ImportSnap)
                {
                    if (createMethod == CreateMethod.Silent || createMethod == CreateMethod.Script)
                    {
                        string installerPath = textBoxInstallerFile.Text.Trim();
                        // The installer is copied into the feature, along with its whole directory
                        // when checkBoxIncludeDir is checked, and the copy's path becomes the
                        // target of an InstallApp action.
                        FileItem instFile = feature.ImportFileToTempFolder(installerPath, checkBoxIncludeDir.Checked);
                        string instPath = feature.GetFilePath(instFile);
                        if (createMethod == CreateMethod.Silent)
                        {
                            IntAction la = new IntAction() { ActionType = IntActionType.InstallApp, TargetPath = instPath };
                            // Blank parameter text leaves Parameters unset on the action.
                            if (!string.IsNullOrWhiteSpace(textBoxInstallParameters.Text))
                            {
                                la.Parameters = textBoxInstallParameters.Text;
                            }
                            feature.IntActionsOnInstall.Add(la);
                        }
                        else if (createMethod == CreateMethod.Script)
                        {                            
                            IntAction la = new IntAction() { ActionType = IntActionType.InstallApp, TargetPath = instPath };
                            // With script null the action is still added, just without a script.
                            if (script != null)
                            {
                                la.UseScript = true;
                                la.Script = script;
                            }
                            feature.IntActionsOnInstall.Add(la);
                        }
                    }
                    else if (createMethod == CreateMethod.Custom && newpackage)
                    {                         
                        // A new custom package's feature gets a ProgramFilesFolder directory
                        // holding a [ProductName] subdirectory; an existing package receives an
                        // empty feature.
                        DirItem propFiles = new DirItem("ProgramFilesFolder");
                        propFiles.DirItems.Add(new DirItem("[ProductName]"));
                        feature.DirItems.Add(propFiles);
                    }
                }
            }
        }

        private void wizardPageImportSnap_Initialize(object sender, AeroWizard.WizardPageInitEventArgs e)
        {
            // The info text is set again each time the import page is entered.
            controlInfoText1.InfoText = Resources.infotextImportSnap;
        }

        private void checkBoxIncludeDir_CheckedChanged(object sender, EventArgs e)
        { 
            // Checking the box needs an existing directory for the installer path and an OK from
            // FormIncludeDir, otherwise the box is unchecked again; unchecking re-enters this
            // handler, which then does nothing.
            if(checkBoxIncludeDir.Checked)
            {
                string baseDir = null;
                try
                {
                    baseDir = Path.GetDirectoryName(textBoxInstallerFile.Text);
                    if (baseDir == null || !Directory.Exists(baseDir))
                    {
                        checkBoxIncludeDir.Checked = false;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Path.GetDirectoryName throws on malformed paths; the message is shown and
                    // the box is unchecked.
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    checkBoxIncludeDir.Checked = false;
                    return;
                }
                FormIncludeDir dlg = new FormIncludeDir(baseDir);
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    checkBoxIncludeDir.Checked = false;
                    return ;
                }
            }
        }
    }
}
