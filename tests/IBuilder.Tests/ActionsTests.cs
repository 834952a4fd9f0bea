/*
 * Drives the action editors of a new custom package through their private event handlers, the way
 * a user would. The dialogs that those handlers open are answered by handlers queued with Answer,
 * and the tests read the values those dialogs return. Each test starts from NewDataDir and
 * StartMain, then opens an actions node with OpenActions and checks the lists in
 * GlobalConfig.SelectedFeature. SeedApp writes an uninstall entry under the current user's
 * registry so that the installed-apps lists have a known row, and the tests that seed one delete
 * it at the end. The first test restarts the main form to check that edited actions were saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;
using Microsoft.Win32;
using Xunit;
using static IBuilder.Tests.TestUtil;

namespace IBuilder.Tests
{
    public class ActionsTests
    {
        /// <summary>
        /// The trailing backslash lets a subkey name be appended directly. SeedApp and the cleanup
        /// calls to DeleteSubKeyTree build the same path this way.
        /// </summary>
        const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>An application in Mono's registry store, as an installer registers it.</summary>
        static string SeedApp(string version)
        {
            // A GUID in "N" form has no dashes, so its first eight hex digits make a key name that
            // differs on each run. A row left by an earlier run cannot be the one selected.
            string key = "IBTestApp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var k = Registry.CurrentUser.CreateSubKey(Uninstall + key))
            {
                k.SetValue("DisplayName", "Test App " + key);
                k.SetValue("DisplayVersion", version);
                k.SetValue("Publisher", "Tester");
                k.SetValue("UninstallString", "\"C:\\Program Files\\Test\\uninst.exe\" /S");
            }
            return key;
        }

        /// <summary>
        /// Relies on the tree selection after NewCustom being the new package node. Its first child
        /// is the feature, and node is looked up among the feature's children by key, for example
        /// InstallActions or UninstallActions.
        /// </summary>
        static PaneActions OpenActions(FormMain form, string node)
        {
            Call(form, "NewCustom");
            var tree = Tree(form);
            tree.SelectedNode = tree.SelectedNode.Nodes[0].Nodes[node];
            return (PaneActions)Pane(form);
        }

        /// <summary>
        /// Returns a dialog handler that selects the row whose fourth column matches key, ignoring
        /// case, and then presses OK. If no row matches, First throws and the test fails.
        /// </summary>
        static Action<Form> SelectApp(string key)
        {
            return f =>
            {
                Get<ListView>(f, "listView1").Items.Cast<ListViewItem>().First(i => string.Compare(i.SubItems[3].Text, key, true) == 0).Selected = true;
                Click(f, "buttonOK_Click");
            };
        }

        [Fact]
        public void InstallActionsAreAddedOrderedEditedDeletedAndKept()
        {
            NewDataDir();
            var form = StartMain();
            var pane = OpenActions(form, "InstallActions");
            string dir = TempDir();
            string exe = NsisInstaller(dir, "setup");
            string other = NsisInstaller(dir, "other");
            // The first OK press comes before any file is chosen, and emptyStayed records whether
            // the dialog stayed open with DialogResult None.
            bool emptyStayed = false;
            Answer(f =>
            {
                Click(f, "buttonOK_Click");
                emptyStayed = f.DialogResult == DialogResult.None;
                Click(f, "importFileToolStripMenuItem_Click");
                // With setup.exe imported, the parameters button is expected to fill in /S, which
                // is checked below.
                Click(f, "buttonParams_Click");
                Click(f, "buttonOK_Click");
            }, ChooseFile(exe));
            Click(pane, "installAppToolStripMenuItem_Click");
            Answer(f =>
            {
                Click(f, "selectExternalFileToolStripMenuItem_Click");
                Get<TextBox>(f, "textBoxCondition").Text = "VersionNT >= 601";
                Click(f, "buttonOK_Click");
            }, ChooseFile(other));
            Click(pane, "installAppToolStripMenuItem_Click");
            var actions = GlobalConfig.SelectedFeature.IntActionsOnInstall;
            Assert.True(emptyStayed);
            // An imported file is stored relative to TempFolder, while an external file keeps the
            // full path it was chosen from.
            Assert.Equal(@"TempFolder\setup.exe", actions[0].TargetPath);
            Assert.Equal("/S", actions[0].Parameters);
            Assert.True(actions[1].External);
            Assert.Equal(other, actions[1].TargetPath);
            Assert.Equal("VersionNT >= 601", actions[1].Condition);

            // An EXE that is no known installer: "..." offers the preset list.
            string unknown = Path.Combine(dir, "tool.exe");
            // Plain text is no installer format, so the parameters button has no silent switch to
            // suggest and offers the preset menu instead.
            File.WriteAllText(unknown, "not an installer");
            string preset = null;
            Answer(f =>
            {
                Click(f, "selectExternalFileToolStripMenuItem_Click");
                Click(f, "buttonParams_Click");
                ShownMenu().Items.Cast<ToolStripItem>().First(i => i.Text == "Inno Setup Installer").PerformClick();
                preset = Get<TextBox>(f, "textBoxParameters").Text;
                // Cancel closes the dialog without adding a third action, so the indexes used
                // below still hold.
                f.DialogResult = DialogResult.Cancel;
            }, ChooseFile(unknown));
            Click(pane, "installAppToolStripMenuItem_Click");
            Assert.Equal("/VERYSILENT /SUPPRESSMSGBOXES /NORESTART", preset);

            var list = Get<ListView>(pane, "listView1");
            // Moving the second row up swaps the actions in the feature's list, not only in the
            // view: actions[0] becomes the external file.
            list.Items[1].Selected = true;
            Click(pane, "toolStripButtonUp_Click");
            Assert.Equal(other, actions[0].TargetPath);
            Answer(f => { Get<TextBox>(f, "textBoxParameters").Text = "/quiet"; Click(f, "buttonOK_Click"); });
            Click(pane, "toolStripButtonEdit_Click");
            Assert.Equal("/quiet", actions[0].Parameters);
            // The list view's third column shows the edited parameters of the same action.
            Assert.Equal("/quiet", list.Items[0].SubItems[2].Text);

            // Removing the imported source makes the attached-file check fail both when the action
            // is loaded and when OK is pressed, as the comment below says.
            File.Delete(exe);
            list.Items[1].Selected = true;
            // Loading the action checks it already, then OK checks it again.
            var refused = Answer(Reply(DialogResult.OK), f => { Click(f, "buttonOK_Click"); f.DialogResult = DialogResult.Cancel; }, Reply(DialogResult.OK));
            Click(pane, "toolStripButtonEdit_Click");
            // refused[2] is the text of the third answered window, the warning shown on OK.
            Assert.Contains(@"Attached file TempFolder\setup.exe not exists!", refused[2]);
            list.Items[1].Selected = true;
            // Yes confirms the delete prompt. Row 1 is now setup.exe, so the external action with
            // /quiet is the one left.
            Answer(Reply(DialogResult.Yes));
            Click(pane, "toolStripButtonDelete_Click");
            Assert.Single(actions);
            // Selecting the root before closing leaves the package, which saves it, so the restart
            // below can read the edit back.
            Tree(form).SelectedNode = Tree(form).Nodes[0];
            CloseMain(form);

            form = StartMain();
            // The new custom package is the last item after the restart.
            Assert.Equal("/quiet", GlobalConfig.Config.PackageItems.Last().Package.Features[0].IntActionsOnInstall.Single().Parameters);
            CloseMain(form);
        }

        [Fact]
        public void TheInstallConditionComesFromTheInstalledApps()
        {
            NewDataDir();
            var form = StartMain();
            OpenActions(form, "InstallActions");
            string key = SeedApp("3.1");
            // The editor is opened directly with an http target rather than from the pane, and its
            // conditions button opens the dialog answered below.
            var act = new FormActInstall(new IntAction { ActionType = IntActionType.InstallApp, TargetPath = "http://127.0.0.1/setup.exe" });
            act.Show();
            Answer(f =>
            {
                // The apps button opens the installed-apps list, which is answered by
                // SelectApp(key). The platform is then set to x64, which appears in the condition
                // text.
                Click(f, "buttonApps_Click");
                Get<ComboBox>(f, "comboBoxPlatform").SelectedItem = eOSPlatform.x64;
                Click(f, "buttonOK_Click");
            }, SelectApp(key));
            Click(act, "buttonConditions_Click");
            // Mono's registry store gives key names in lower case.
            Assert.Equal(string.Format("Not installed ({0}) OR Installed version 3.1 AND x64", key), Get<TextBox>(act, "textBoxVersionCheck").Text, true);
            Assert.True(Get<RadioButton>(act, "radioButtonExternalFile").Checked);

            // An app key that is not in the list makes the dialog ask. Answering Yes keeps the
            // typed key, and the condition is built from it.
            var seen = Answer(f => { Get<TextBox>(f, "textBoxAppKey").Text = "NoSuchApp"; Click(f, "buttonOK_Click"); }, Reply(DialogResult.Yes));
            Click(act, "buttonConditions_Click");
            Assert.Contains("'NoSuchApp' was not found", seen[1]);
            Assert.StartsWith("Not installed (NoSuchApp)", Get<TextBox>(act, "textBoxVersionCheck").Text);

            var file = Get<TextBox>(act, "textBoxFile");
            file.Text = "setup.exe";
            // With attached file chosen, a name with a trailing space is not coloured red, but an
            // ftp URL is.
            Get<RadioButton>(act, "radioButtonAttachedFile").Checked = true;
            file.Text = "setup.exe ";
            Assert.NotEqual(System.Drawing.Color.Red, file.ForeColor);
            file.Text = "ftp://host/setup.exe";
            Assert.Equal(System.Drawing.Color.Red, file.ForeColor);
            act.Close();
            Registry.CurrentUser.DeleteSubKeyTree(Uninstall + key);
            CloseMain(form);
        }

        [Fact]
        public void UninstallActionsComeFromTheInstalledAppsAndScriptsKeepTheirText()
        {
            NewDataDir();
            var form = StartMain();
            var pane = OpenActions(form, "UninstallActions");
            string key = SeedApp("1.0");
            int listed = 0;
            // Opened from the main menu, the installed-apps list must show at least one row, and
            // Cancel closes it without adding an action.
            Answer(f => { listed = Get<ListView>(f, "listView1").Items.Count; f.DialogResult = DialogResult.Cancel; });
            Click(form, "installedAppsToolStripMenuItem_Click");
            Assert.True(listed > 0);
            Answer(SelectApp(key));
            Click(pane, "uninstallAppToolStripMenuItem_Click");
            // The cmd script is stored as plain UTF-8 bytes of the typed text, as the assertion on
            // actions[1].Script shows.
            Answer(f => { Get<TextBox>(f, "textBoxScript").Text = "del %TEMP%\\x.log"; Click(f, "buttonOK_Click"); });
            Click(pane, "cmdScriptToolStripMenuItem_Click");
            Answer(f => { Get<TextBox>(f, "textBoxScript").Text = "WScript.Echo \"bye\""; Get<CheckBox>(f, "checkBoxFailOnError").Checked = true; Click(f, "buttonOK_Click"); });
            Click(pane, "vbScriptToolStripMenuItem_Click");
            var actions = GlobalConfig.SelectedFeature.IntActionsOnUninstall;
            Assert.Equal(IntActionType.UninstallApp, actions[0].ActionType);
            // The uninstall string is split at the closing quote: the quotes are dropped from the
            // path, and the rest becomes Parameters.
            Assert.Equal(@"C:\Program Files\Test\uninst.exe", actions[0].TargetPath);
            Assert.Equal("/S", actions[0].Parameters);
            Assert.Equal(key, actions[0].AppKey, true);
            Assert.Equal("1.0", actions[0].Version);
            Assert.Equal("del %TEMP%\\x.log", System.Text.Encoding.UTF8.GetString(actions[1].Script));
            Assert.Equal(IntActionType.RunScript, actions[2].ActionType);
            Assert.True(actions[2].FailOnError);
            // The list shows a script action's text in its second column.
            Assert.Equal("WScript.Echo \"bye\"", Get<ListView>(pane, "listView1").Items[2].SubItems[1].Text);
            Registry.CurrentUser.DeleteSubKeyTree(Uninstall + key);
            CloseMain(form);
        }
    
        [Fact]
        public void AnHttpInstallerIsDownloadedThenItsScriptRecorded()
        {
            NewDataDir();
            var form = StartMain();
            OpenActions(form, "InstallActions");
            byte[] installer = File.ReadAllBytes(NsisInstaller(TempDir(), "web"));
            var listener = new System.Net.HttpListener();
            // A random port from 18000 to 18999 lowers the chance of clashing with a port already
            // in use.
            int port = 18000 + new Random().Next(1000);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Only one context is awaited, so the listener answers just the first request, with
            // the installer bytes and their length.
            listener.BeginGetContext(r =>
            {
                var ctx = listener.EndGetContext(r);
                ctx.Response.ContentLength64 = installer.Length;
                ctx.Response.OutputStream.Write(installer, 0, installer.Length);
                ctx.Response.Close();
            }, null);
            var action = new IntAction { ActionType = IntActionType.InstallApp, TargetPath = "http://127.0.0.1:" + port + "/web.exe", External = true, Parameters = "/S" };
            var act = new FormActInstall(action);
            act.Show();
            Get<RadioButton>(act, "radioButtonScript").Checked = true;
            // The empty handler lets the one window that opens run as it is and records its text,
            // which is expected to name FormDownload.
            var seen = Answer(f => { });
            Click(act, "buttonEditScript_Click");
            Click(act, "buttonOK_Click");
            listener.Stop();
            Assert.Contains("FormDownload", seen.Single());
            // The download is saved under a temp subfolder named after the action's Id, keeping
            // the URL's file name.
            Assert.Equal(installer.Length, new FileInfo(Path.Combine(Path.GetTempPath(), action.Id, "web.exe")).Length);
            Assert.True(action.UseScript);
            // The recorder writes RUN followed by the installer's file name as its first step. The
            // stored script is compressed, so it is decompressed before the search.
            Assert.Contains("RUN web.exe", System.Text.Encoding.UTF8.GetString(Dorsalin.Tools.SerializeTools.Decompress(action.Script)));

            // A recording that does not start leaves the saved script as it was.
            byte[] recorded = Dorsalin.Tools.SerializeTools.Decompress(action.Script);
            // Renaming the recorder makes starting it fail. The finally block puts it back, so
            // later tests still find it.
            string recorder = Path.Combine(Application.StartupPath, "scriptrec.exe");
            File.Move(recorder, recorder + ".off");
            try
            {
                Assert.Throws<IntException>(() => Click(act, "buttonEditScript_Click"));
            }
            finally
            {
                File.Move(recorder + ".off", recorder);
            }
            Click(act, "buttonOK_Click");
            // The failed recording must not replace the script saved by the first OK.
            Assert.Equal(recorded, Dorsalin.Tools.SerializeTools.Decompress(action.Script));
            act.Close();
            CloseMain(form);
        }
    }
}
