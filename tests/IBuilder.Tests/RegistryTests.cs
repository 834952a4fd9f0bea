/*
 * Registry editing tests drive the main window through the registry pane of a new package's first
 * feature, checking the feature's key and value objects after each step. Keys, values, the value
 * dialog's checks by type, renames and deletions are covered in one sequence. The main window is
 * then reopened to confirm the edits were saved and exported. A second test calls
 * FormRegValue.CheckData directly, where null means the data is accepted and any other result is
 * the refusal text.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IBuilder.Data;
using Xunit;
using static IBuilder.Tests.TestUtil;

namespace IBuilder.Tests
{
    public class RegistryTests
    {
        /// <summary>
        /// The type list of the value dialog, used to select a RegValueType item.
        /// </summary>
        static ComboBox Types(Form f)
        {
            return Get<ComboBox>(f, "comboBoxType");
        }

        [Fact]
        public void KeysAndValuesAreEditedSavedAndExported()
        {
            string dir = NewDataDir();
            var form = StartMain();
            // NewCustom creates a package and selects it; the Registry node sits under its first
            // child node.
            Call(form, "NewCustom");
            var tree = Tree(form);
            tree.SelectedNode = tree.SelectedNode.Nodes[0].Nodes["Registry"];
            var pane = (PaneRegistry)Pane(form);
            var keys = Get<TreeView>(pane, "treeView1");
            // The menu item's text names the hive to add, so a bare item with that text acts as
            // the sender.
            Call(pane, "AddHiveMenuItem_Click", new ToolStripMenuItem("HKEY_LOCAL_MACHINE"), EventArgs.Empty);
            Click(pane, "NewKeyMenuItem_Click");
            // A name with a backslash becomes one key per segment, giving Software with Example
            // nested inside it.
            FilesTests.Rename(keys.SelectedNode, @"Software\Example");
            var hive = GlobalConfig.SelectedFeature.RegKeyItems.Single();
            var example = hive.RegKeyItems.Single().RegKeyItems.Single();
            Assert.Equal("Software", hive.RegKeyItems[0].Name);
            Assert.Equal("Example", example.Name);

            // Four levels down from the tree root is the Example key, which must be selected
            // before values can be added to it.
            keys.SelectedNode = keys.Nodes[0].Nodes[0].Nodes[0].Nodes[0];
            Answer(f => { Get<TextBox>(f, "textBoxName").Text = "Path"; Get<TextBox>(f, "textBoxData").Text = "C:\\App"; Click(f, "buttonOK_Click"); });
            Click(pane, "NewValueMenuItem_Click");
            bool stayed = false;
            // The first handler enters non-numeric DWORD data and presses OK; the dialog stays
            // open (DialogResult None) and is then cancelled. The second handler accepts the error
            // message box, whose text is the second answered dialog.
            var refused = Answer(f =>
            {
                Get<TextBox>(f, "textBoxName").Text = "Count";
                Types(f).SelectedItem = RegValueType.DWord;
                Get<TextBox>(f, "textBoxData").Text = "many";
                Click(f, "buttonOK_Click");
                stayed = f.DialogResult == DialogResult.None;
                f.DialogResult = DialogResult.Cancel;
            }, Reply(DialogResult.OK));
            Click(pane, "NewValueMenuItem_Click");
            Assert.True(stayed);
            Assert.Contains("A DWORD value must be a number", refused[1]);
            Assert.Single(example.Values);
            // Hex notation is accepted for a DWORD, and the data is kept as typed, as the reload
            // further down shows.
            Answer(f => { Get<TextBox>(f, "textBoxName").Text = "Count"; Types(f).SelectedItem = RegValueType.DWord; Get<TextBox>(f, "textBoxData").Text = "0x10"; Click(f, "buttonOK_Click"); });
            Click(pane, "NewValueMenuItem_Click");
            Assert.Equal(new[] { "Path", "Count" }, example.Values.Select(v => v.Name));

            var values = Get<ListView>(pane, "listView1");
            values.Items[0].Selected = true;
            // Editing only changes the data field; name and type are left as they were.
            Answer(f => { Get<TextBox>(f, "textBoxData").Text = "D:\\App"; Click(f, "buttonOK_Click"); });
            Click(pane, "EditValueMenuItem_Click");
            Assert.Equal("D:\\App", example.Values[0].Data);
            values.Items[0].Selected = true;
            // The deletion is confirmed with Yes, leaving the DWORD value Count.
            Answer(Reply(DialogResult.Yes));
            Click(pane, "DeleteValueMenuItem_Click");
            Assert.Equal(RegValueType.DWord, example.Values.Single().Type);

            keys.SelectedNode = keys.Nodes[0].Nodes[0].Nodes[0];
            Click(pane, "NewKeyMenuItem_Click");
            FilesTests.Rename(keys.SelectedNode, "Old");
            Assert.Equal("Old", hive.RegKeyItems[0].RegKeyItems[1].Name);
            // Renaming to "example" conflicts with the sibling Example, which differs only in
            // case, so the key keeps the name Old.
            FilesTests.Rename(keys.SelectedNode, "example");
            Assert.Equal("Old", hive.RegKeyItems[0].RegKeyItems[1].Name);
            Answer(Reply(DialogResult.Yes));
            Click(pane, "DeleteKeyMenuItem_Click");
            Assert.Single(hive.RegKeyItems[0].RegKeyItems);
            Assert.Single(keys.Nodes[0].Nodes[0].Nodes[0].Nodes);
            // The root package node is selected before closing so the registry pane is left first.
            tree.SelectedNode = tree.Nodes[0];
            CloseMain(form);

            // Reopening the main window loads the saved configuration; the new package is the last
            // item.
            form = StartMain();
            var package = GlobalConfig.Config.PackageItems.Last().Package;
            var saved = package.Features[0].RegKeyItems[0].RegKeyItems[0].RegKeyItems[0];
            Assert.Equal("0x10", saved.Values.Single().Data);
            string export = Path.Combine(dir, "export.xml");
            GlobalConfig.SelectedPackageItem = GlobalConfig.Config.PackageItems.Last();
            // The save-as dialog is answered with the export path, and the written XML must name
            // the Example key.
            Answer(ChooseFile(export));
            Click(form, "savePackageAsToolStripMenuItem_Click");
            Assert.Contains("<Name>Example</Name>", File.ReadAllText(export));
            CloseMain(form);
        }

        [Fact]
        public void ValueDataIsCheckedByType()
        {
            // DWORD data must fit in 32 unsigned bits: 4294967295 (2^32 − 1) and hex 0xFF pass,
            // while 4294967296 and -1 are refused.
            Assert.Null(FormRegValue.CheckData(RegValueType.DWord, "4294967295"));
            Assert.Null(FormRegValue.CheckData(RegValueType.DWord, "0xFF"));
            Assert.NotNull(FormRegValue.CheckData(RegValueType.DWord, "4294967296"));
            Assert.NotNull(FormRegValue.CheckData(RegValueType.DWord, "-1"));
            // Binary data is hex byte pairs separated by spaces in either case. "0A1" is refused
            // for its odd digit count and "zz" for not being hex.
            Assert.Null(FormRegValue.CheckData(RegValueType.Binary, "01 A0 ff"));
            Assert.NotNull(FormRegValue.CheckData(RegValueType.Binary, "0A1"));
            Assert.NotNull(FormRegValue.CheckData(RegValueType.Binary, "zz"));
            Assert.Null(FormRegValue.CheckData(RegValueType.String, "anything"));
        }
    }
}
