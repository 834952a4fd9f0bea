/*
 * Shows the start pane of the Packages node: a title and seven buttons stacked 40 pixels apart,
 * each handing one way of starting work to GlobalConfig.FormMain. Five of the buttons open the
 * new-package wizard through New, each with a different WizardMode. One forwards to the main
 * form's Open Package menu handler, and one adds the package that GlobalConfig.ExamplePackage
 * builds. InitializeComponent pairs buttons, captions and handlers by array index, so those three
 * arrays must keep the same length and order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IBuilder
{
    /// <summary>The pane of the Packages node: the ways to start a new package.</summary>
    internal class PaneRoot : Dorsalin.Controls.PaneBase
    {
        private Label labelTitle;
        private Button buttonNewPackage;
        private Button buttonSilentInstall;
        private Button buttonRepackage;
        private Button buttonExeToMsi;
        private Button buttonCustom;
        private Button buttonOpenPackage;
        private Button buttonExample;

        public PaneRoot()
        {
            InitializeComponent();
        }

        private void buttonNewPackage_Click(object sender, EventArgs e)
        {
            GlobalConfig.FormMain.New(null, WizardNewPackage.WizardMode.Default);
        }

        private void buttonSilentInstall_Click(object sender, EventArgs e)
        {
            GlobalConfig.FormMain.New(null, WizardNewPackage.WizardMode.SilentInstall);
        }

        private void buttonRepackage_Click(object sender, EventArgs e)
        {
            GlobalConfig.FormMain.New(null, WizardNewPackage.WizardMode.Repackage);
        }

        private void buttonExeToMsi_Click(object sender, EventArgs e)
        {
            GlobalConfig.FormMain.New(null, WizardNewPackage.WizardMode.ExeToMsi);
        }

        private void buttonCustom_Click(object sender, EventArgs e)
        {
            GlobalConfig.FormMain.New(null, WizardNewPackage.WizardMode.Custom);
        }

        private void buttonOpenPackage_Click(object sender, EventArgs e)
        {
            // Reuses the main form's Open Package menu handler, passing on this button as the
            // sender.
            GlobalConfig.FormMain.openPackageToolStripMenuItem_Click(sender, e);
        }

        private void buttonExample_Click(object sender, EventArgs e)
        {
            GlobalConfig.FormMain.NewExample(GlobalConfig.ExamplePackage());
        }

        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.buttonNewPackage = new Button();
            this.buttonSilentInstall = new Button();
            this.buttonRepackage = new Button();
            this.buttonExeToMsi = new Button();
            this.buttonCustom = new Button();
            this.buttonOpenPackage = new Button();
            this.buttonExample = new Button();
            this.SuspendLayout();
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new Font("Microsoft Sans Serif", 12F);
            this.labelTitle.Location = new Point(30, 20);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Text = "Create a new installer package";
            Button[] buttons = { buttonNewPackage, buttonSilentInstall, buttonRepackage, buttonExeToMsi, buttonCustom, buttonOpenPackage, buttonExample };
            string[] texts = { "New Package Wizard...", "Wrap an installer for a silent install...", "Repackage an installation...", "Convert an EXE installer to MSI...", "Custom package...", "Open Package...", "Add the Quick Start Example" };
            EventHandler[] handlers = { buttonNewPackage_Click, buttonSilentInstall_Click, buttonRepackage_Click, buttonExeToMsi_Click, buttonCustom_Click, buttonOpenPackage_Click, buttonExample_Click };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Location = new Point(30, 60 + i * 40);
                buttons[i].Size = new Size(300, 30);
                buttons[i].TextAlign = ContentAlignment.MiddleLeft;
                buttons[i].Text = texts[i];
                buttons[i].TabIndex = i;
                buttons[i].Click += handlers[i];
                this.Controls.Add(buttons[i]);
            }
            this.buttonNewPackage.Name = "buttonNewPackage";
            this.buttonSilentInstall.Name = "buttonSilentInstall";
            this.buttonRepackage.Name = "buttonRepackage";
            this.buttonExeToMsi.Name = "buttonExeToMsi";
            this.buttonCustom.Name = "buttonCustom";
            this.buttonOpenPackage.Name = "buttonOpenPackage";
            this.buttonExample.Name = "buttonExample";
            this.Controls.Add(this.labelTitle);
            this.Name = "PaneRoot";
            this.Size = new Size(600, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
