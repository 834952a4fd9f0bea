namespace IBuilder
{
    partial class WizardNewPackage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.wizardControl1 = new AeroWizard.WizardControl();
            this.wizardPageMethod = new AeroWizard.WizardPage();
            this.radioButtonImportSnap = new System.Windows.Forms.RadioButton();
            this.radioButtonWrap = new System.Windows.Forms.RadioButton();
            this.radioButtonRepack = new System.Windows.Forms.RadioButton();
            this.radioButtonCustom = new System.Windows.Forms.RadioButton();
            this.wizardPageImportSnap = new AeroWizard.WizardPage();
            this.controlInfoText1 = new IBuilder.ControlInfoText();
            this.buttonBrowseDir = new System.Windows.Forms.Button();
            this.textBoxDirectory = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.wizardPageFinish = new AeroWizard.WizardPage();
            this.controlInfoText3 = new IBuilder.ControlInfoText();
            this.wizardPageInstallerFile = new AeroWizard.WizardPage();
            this.controlInfoText2 = new IBuilder.ControlInfoText();
            this.buttonInstallerFile = new System.Windows.Forms.Button();
            this.textBoxInstallerFile = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panelWrap = new System.Windows.Forms.Panel();
            this.checkBoxIncludeDir = new System.Windows.Forms.CheckBox();
            this.panelInstallerInfo = new System.Windows.Forms.FlowLayoutPanel();
            this.linkLabelInstaller = new System.Windows.Forms.LinkLabel();
            this.textBoxInstallParameters = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelInstallparameters = new System.Windows.Forms.Label();
            this.radioButtonScript = new System.Windows.Forms.RadioButton();
            this.radioButtonSilent = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).BeginInit();
            this.wizardPageMethod.SuspendLayout();
            this.wizardPageImportSnap.SuspendLayout();
            this.wizardPageFinish.SuspendLayout();
            this.wizardPageInstallerFile.SuspendLayout();
            this.panelWrap.SuspendLayout();
            this.panelInstallerInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl1
            // 
            this.wizardControl1.BackColor = System.Drawing.Color.White;
            this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.wizardControl1.Location = new System.Drawing.Point(0, 0);
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.Pages.Add(this.wizardPageMethod);
            this.wizardControl1.Pages.Add(this.wizardPageImportSnap);
            this.wizardControl1.Pages.Add(this.wizardPageInstallerFile);
            this.wizardControl1.Pages.Add(this.wizardPageFinish);
            this.wizardControl1.Size = new System.Drawing.Size(574, 415);
            this.wizardControl1.TabIndex = 0;
            this.wizardControl1.Title = "Create New Installer";
            // 
            // wizardPageMethod
            // 
            this.wizardPageMethod.Controls.Add(this.radioButtonImportSnap);
            this.wizardPageMethod.Controls.Add(this.radioButtonWrap);
            this.wizardPageMethod.Controls.Add(this.radioButtonRepack);
            this.wizardPageMethod.Controls.Add(this.radioButtonCustom);
            this.wizardPageMethod.Name = "wizardPageMethod";
            this.wizardPageMethod.NextPage = this.wizardPageMethod;
            this.wizardPageMethod.Size = new System.Drawing.Size(527, 261);
            this.wizardPageMethod.TabIndex = 0;
            this.wizardPageMethod.Text = "Select the creation method";
            this.wizardPageMethod.Commit += new System.EventHandler<AeroWizard.WizardPageConfirmEventArgs>(this.wizardPageMethod_Commit);
            this.wizardPageMethod.Initialize += new System.EventHandler<AeroWizard.WizardPageInitEventArgs>(this.wizardPageMethod_Initialize);
            // 
            // radioButtonImportSnap
            // 
            this.radioButtonImportSnap.AutoSize = true;
            this.radioButtonImportSnap.Location = new System.Drawing.Point(93, 90);
            this.radioButtonImportSnap.Name = "radioButtonImportSnap";
            this.radioButtonImportSnap.Size = new System.Drawing.Size(186, 19);
            this.radioButtonImportSnap.TabIndex = 2;
            this.radioButtonImportSnap.TabStop = true;
            this.radioButtonImportSnap.Text = "Import repackaged installation";
            this.radioButtonImportSnap.UseVisualStyleBackColor = true;
            // 
            // radioButtonWrap
            // 
            this.radioButtonWrap.AutoSize = true;
            this.radioButtonWrap.Location = new System.Drawing.Point(93, 19);
            this.radioButtonWrap.Name = "radioButtonWrap";
            this.radioButtonWrap.Size = new System.Drawing.Size(204, 19);
            this.radioButtonWrap.TabIndex = 0;
            this.radioButtonWrap.Text = "Wrap an installer into the package";
            this.radioButtonWrap.UseVisualStyleBackColor = true;
            this.radioButtonWrap.CheckedChanged += new System.EventHandler(this.radioButtonsMethod_CheckedChanged);
            // 
            // radioButtonRepack
            // 
            this.radioButtonRepack.AutoSize = true;
            this.radioButtonRepack.Location = new System.Drawing.Point(93, 55);
            this.radioButtonRepack.Name = "radioButtonRepack";
            this.radioButtonRepack.Size = new System.Drawing.Size(202, 19);
            this.radioButtonRepack.TabIndex = 1;
            this.radioButtonRepack.Text = "Repackage an existing installation";
            this.radioButtonRepack.UseVisualStyleBackColor = true;
            this.radioButtonRepack.CheckedChanged += new System.EventHandler(this.radioButtonsMethod_CheckedChanged);
            // 
            // radioButtonCustom
            // 
            this.radioButtonCustom.AutoSize = true;
            this.radioButtonCustom.Location = new System.Drawing.Point(93, 127);
            this.radioButtonCustom.Name = "radioButtonCustom";
            this.radioButtonCustom.Size = new System.Drawing.Size(163, 19);
            this.radioButtonCustom.TabIndex = 3;
            this.radioButtonCustom.Text = "Create custom Installation";
            this.radioButtonCustom.UseVisualStyleBackColor = true;
            this.radioButtonCustom.CheckedChanged += new System.EventHandler(this.radioButtonsMethod_CheckedChanged);
            // 
            // wizardPageImportSnap
            // 
            this.wizardPageImportSnap.Controls.Add(this.controlInfoText1);
            this.wizardPageImportSnap.Controls.Add(this.buttonBrowseDir);
            this.wizardPageImportSnap.Controls.Add(this.textBoxDirectory);
            this.wizardPageImportSnap.Controls.Add(this.label3);
            this.wizardPageImportSnap.Name = "wizardPageImportSnap";
            this.wizardPageImportSnap.NextPage = this.wizardPageFinish;
            this.wizardPageImportSnap.Size = new System.Drawing.Size(527, 261);
            this.wizardPageImportSnap.TabIndex = 5;
            this.wizardPageImportSnap.Text = "Page Title";
            this.wizardPageImportSnap.Commit += new System.EventHandler<AeroWizard.WizardPageConfirmEventArgs>(this.wizardPageImportSnap_Commit);
            this.wizardPageImportSnap.Initialize += new System.EventHandler<AeroWizard.WizardPageInitEventArgs>(this.wizardPageImportSnap_Initialize);
            // 
            // controlInfoText1
            // 
            this.controlInfoText1.InfoText = "";
            this.controlInfoText1.Location = new System.Drawing.Point(33, 76);
            this.controlInfoText1.Name = "controlInfoText1";
            this.controlInfoText1.Size = new System.Drawing.Size(472, 157);
            this.controlInfoText1.TabIndex = 9;
            // 
            // buttonBrowseDir
            // 
            this.buttonBrowseDir.Location = new System.Drawing.Point(449, 18);
            this.buttonBrowseDir.Name = "buttonBrowseDir";
            this.buttonBrowseDir.Size = new System.Drawing.Size(24, 23);
            this.buttonBrowseDir.TabIndex = 8;
            this.buttonBrowseDir.Text = "...";
            this.buttonBrowseDir.UseVisualStyleBackColor = true;
            this.buttonBrowseDir.Click += new System.EventHandler(this.buttonBrowseDir_Click);
            // 
            // textBoxDirectory
            // 
            this.textBoxDirectory.Location = new System.Drawing.Point(142, 19);
            this.textBoxDirectory.Name = "textBoxDirectory";
            this.textBoxDirectory.Size = new System.Drawing.Size(301, 23);
            this.textBoxDirectory.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(30, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(106, 15);
            this.label3.TabIndex = 6;
            this.label3.Text = "Snapshot directory";
            // 
            // wizardPageFinish
            // 
            this.wizardPageFinish.AllowBack = false;
            this.wizardPageFinish.AllowCancel = false;
            this.wizardPageFinish.Controls.Add(this.controlInfoText3);
            this.wizardPageFinish.IsFinishPage = true;
            this.wizardPageFinish.Name = "wizardPageFinish";
            this.wizardPageFinish.ShowCancel = false;
            this.wizardPageFinish.Size = new System.Drawing.Size(527, 261);
            this.wizardPageFinish.TabIndex = 3;
            this.wizardPageFinish.Text = "Ready!";
            this.wizardPageFinish.Commit += new System.EventHandler<AeroWizard.WizardPageConfirmEventArgs>(this.wizardPageFinish_Commit);
            this.wizardPageFinish.Initialize += new System.EventHandler<AeroWizard.WizardPageInitEventArgs>(this.wizardPageFinish_Initialize);
            // 
            // controlInfoText3
            // 
            this.controlInfoText3.InfoText = "";
            this.controlInfoText3.Location = new System.Drawing.Point(34, 33);
            this.controlInfoText3.Name = "controlInfoText3";
            this.controlInfoText3.Size = new System.Drawing.Size(473, 157);
            this.controlInfoText3.TabIndex = 2;
            // 
            // wizardPageInstallerFile
            // 
            this.wizardPageInstallerFile.Controls.Add(this.controlInfoText2);
            this.wizardPageInstallerFile.Controls.Add(this.buttonInstallerFile);
            this.wizardPageInstallerFile.Controls.Add(this.textBoxInstallerFile);
            this.wizardPageInstallerFile.Controls.Add(this.label4);
            this.wizardPageInstallerFile.Controls.Add(this.panelWrap);
            this.wizardPageInstallerFile.Name = "wizardPageInstallerFile";
            this.wizardPageInstallerFile.NextPage = this.wizardPageFinish;
            this.wizardPageInstallerFile.Size = new System.Drawing.Size(527, 261);
            this.wizardPageInstallerFile.TabIndex = 2;
            this.wizardPageInstallerFile.Text = "Select an existing Installation file";
            this.wizardPageInstallerFile.Commit += new System.EventHandler<AeroWizard.WizardPageConfirmEventArgs>(this.wizardPageInstallerFile_Commit);
            this.wizardPageInstallerFile.Initialize += new System.EventHandler<AeroWizard.WizardPageInitEventArgs>(this.wizardPageInstallerFile_Initialize);
            this.wizardPageInstallerFile.Rollback += new System.EventHandler<AeroWizard.WizardPageConfirmEventArgs>(this.wizardPageInstallerFile_Rollback);
            // 
            // controlInfoText2
            // 
            this.controlInfoText2.InfoText = "";
            this.controlInfoText2.Location = new System.Drawing.Point(33, 76);
            this.controlInfoText2.Name = "controlInfoText2";
            this.controlInfoText2.Size = new System.Drawing.Size(479, 157);
            this.controlInfoText2.TabIndex = 50;
            // 
            // buttonInstallerFile
            // 
            this.buttonInstallerFile.Location = new System.Drawing.Point(449, 18);
            this.buttonInstallerFile.Name = "buttonInstallerFile";
            this.buttonInstallerFile.Size = new System.Drawing.Size(24, 23);
            this.buttonInstallerFile.TabIndex = 5;
            this.buttonInstallerFile.Text = "...";
            this.buttonInstallerFile.UseVisualStyleBackColor = true;
            this.buttonInstallerFile.Click += new System.EventHandler(this.buttonInstallerFile_Click);
            // 
            // textBoxInstallerFile
            // 
            this.textBoxInstallerFile.Location = new System.Drawing.Point(130, 19);
            this.textBoxInstallerFile.Name = "textBoxInstallerFile";
            this.textBoxInstallerFile.Size = new System.Drawing.Size(313, 23);
            this.textBoxInstallerFile.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 15);
            this.label4.TabIndex = 0;
            this.label4.Text = "File";
            // 
            // panelWrap
            // 
            this.panelWrap.Controls.Add(this.checkBoxIncludeDir);
            this.panelWrap.Controls.Add(this.panelInstallerInfo);
            this.panelWrap.Controls.Add(this.textBoxInstallParameters);
            this.panelWrap.Controls.Add(this.label2);
            this.panelWrap.Controls.Add(this.label1);
            this.panelWrap.Controls.Add(this.labelInstallparameters);
            this.panelWrap.Controls.Add(this.radioButtonScript);
            this.panelWrap.Controls.Add(this.radioButtonSilent);
            this.panelWrap.Location = new System.Drawing.Point(7, 42);
            this.panelWrap.Name = "panelWrap";
            this.panelWrap.Size = new System.Drawing.Size(502, 201);
            this.panelWrap.TabIndex = 49;
            // 
            // checkBoxIncludeDir
            // 
            this.checkBoxIncludeDir.AutoSize = true;
            this.checkBoxIncludeDir.Location = new System.Drawing.Point(123, 3);
            this.checkBoxIncludeDir.Name = "checkBoxIncludeDir";
            this.checkBoxIncludeDir.Size = new System.Drawing.Size(167, 19);
            this.checkBoxIncludeDir.TabIndex = 51;
            this.checkBoxIncludeDir.Text = "Include all files in directory";
            this.checkBoxIncludeDir.UseVisualStyleBackColor = true;
            this.checkBoxIncludeDir.CheckedChanged += new System.EventHandler(this.checkBoxIncludeDir_CheckedChanged);
            // 
            // panelInstallerInfo
            // 
            this.panelInstallerInfo.Controls.Add(this.linkLabelInstaller);
            this.panelInstallerInfo.Location = new System.Drawing.Point(123, 28);
            this.panelInstallerInfo.Name = "panelInstallerInfo";
            this.panelInstallerInfo.Size = new System.Drawing.Size(343, 22);
            this.panelInstallerInfo.TabIndex = 46;
            // 
            // linkLabelInstaller
            // 
            this.linkLabelInstaller.AutoSize = true;
            this.linkLabelInstaller.LinkColor = System.Drawing.Color.SteelBlue;
            this.linkLabelInstaller.Location = new System.Drawing.Point(3, 0);
            this.linkLabelInstaller.Name = "linkLabelInstaller";
            this.linkLabelInstaller.Size = new System.Drawing.Size(0, 15);
            this.linkLabelInstaller.TabIndex = 1;
            this.linkLabelInstaller.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.linkLabelInstaller.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelInstaller_LinkClicked);
            // 
            // textBoxInstallParameters
            // 
            this.textBoxInstallParameters.Location = new System.Drawing.Point(195, 90);
            this.textBoxInstallParameters.Name = "textBoxInstallParameters";
            this.textBoxInstallParameters.Size = new System.Drawing.Size(268, 23);
            this.textBoxInstallParameters.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 15);
            this.label2.TabIndex = 0;
            this.label2.Text = "Install method:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Installer type";
            // 
            // labelInstallparameters
            // 
            this.labelInstallparameters.AutoSize = true;
            this.labelInstallparameters.Location = new System.Drawing.Point(123, 93);
            this.labelInstallparameters.Name = "labelInstallparameters";
            this.labelInstallparameters.Size = new System.Drawing.Size(66, 15);
            this.labelInstallparameters.TabIndex = 0;
            this.labelInstallparameters.Text = "Parameters";
            // 
            // radioButtonScript
            // 
            this.radioButtonScript.AutoSize = true;
            this.radioButtonScript.Location = new System.Drawing.Point(120, 130);
            this.radioButtonScript.Name = "radioButtonScript";
            this.radioButtonScript.Size = new System.Drawing.Size(332, 19);
            this.radioButtonScript.TabIndex = 47;
            this.radioButtonScript.Text = "Automate installation by creating a GUI automation script.";
            this.toolTip1.SetToolTip(this.radioButtonScript, "Use UI Script if the installer does not support the silent installation or if you" +
        " need to customise install options.");
            this.radioButtonScript.UseVisualStyleBackColor = true;
            this.radioButtonScript.CheckedChanged += new System.EventHandler(this.radioButtonScript_CheckedChanged);
            // 
            // radioButtonSilent
            // 
            this.radioButtonSilent.AutoSize = true;
            this.radioButtonSilent.Location = new System.Drawing.Point(120, 65);
            this.radioButtonSilent.Name = "radioButtonSilent";
            this.radioButtonSilent.Size = new System.Drawing.Size(203, 19);
            this.radioButtonSilent.TabIndex = 48;
            this.radioButtonSilent.TabStop = true;
            this.radioButtonSilent.Text = "Silent installation with parameters";
            this.radioButtonSilent.UseVisualStyleBackColor = true;
            this.radioButtonSilent.CheckedChanged += new System.EventHandler(this.radioButtonSilent_CheckedChanged);
            // 
            // WizardNewPackage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(574, 415);
            this.Controls.Add(this.wizardControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardNewPackage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.WizardNewPackage_Load);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).EndInit();
            this.wizardPageMethod.ResumeLayout(false);
            this.wizardPageMethod.PerformLayout();
            this.wizardPageImportSnap.ResumeLayout(false);
            this.wizardPageImportSnap.PerformLayout();
            this.wizardPageFinish.ResumeLayout(false);
            this.wizardPageInstallerFile.ResumeLayout(false);
            this.wizardPageInstallerFile.PerformLayout();
            this.panelWrap.ResumeLayout(false);
            this.panelWrap.PerformLayout();
            this.panelInstallerInfo.ResumeLayout(false);
            this.panelInstallerInfo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private AeroWizard.WizardControl wizardControl1;
        private AeroWizard.WizardPage wizardPageMethod;
        private AeroWizard.WizardPage wizardPageInstallerFile;
        private System.Windows.Forms.RadioButton radioButtonWrap;
        private System.Windows.Forms.RadioButton radioButtonRepack;
        private System.Windows.Forms.RadioButton radioButtonCustom;
        private System.Windows.Forms.Button buttonInstallerFile;
        private System.Windows.Forms.TextBox textBoxInstallerFile;
        private System.Windows.Forms.Label label4;
        
        private AeroWizard.WizardPage wizardPageFinish;
        private System.Windows.Forms.RadioButton radioButtonImportSnap;
        private AeroWizard.WizardPage wizardPageImportSnap;
        private System.Windows.Forms.Button buttonBrowseDir;
        private System.Windows.Forms.TextBox textBoxDirectory;
        private System.Windows.Forms.Label label3;
        private ControlInfoText controlInfoText1;
        private System.Windows.Forms.Panel panelWrap;
        private System.Windows.Forms.FlowLayoutPanel panelInstallerInfo;
        private System.Windows.Forms.LinkLabel linkLabelInstaller;
        private System.Windows.Forms.TextBox textBoxInstallParameters;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelInstallparameters;
        private System.Windows.Forms.RadioButton radioButtonScript;
        private System.Windows.Forms.RadioButton radioButtonSilent;
        private ControlInfoText controlInfoText2;
        private ControlInfoText controlInfoText3;
        private System.Windows.Forms.CheckBox checkBoxIncludeDir;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
