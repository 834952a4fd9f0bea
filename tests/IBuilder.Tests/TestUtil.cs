using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IBuilder.Tests
{
    /// <summary>Drives the program's forms as its handlers do, with the data folder in a temporary folder.</summary>
    static class TestUtil
    {
        /// <summary>Points the data folder (ApplicationData, from XDG_CONFIG_HOME under Mono) at a new folder.</summary>
        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ibtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            Environment.SetEnvironmentVariable("STUBS_LOG", Path.Combine(dir, "stubs.log"));
            string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "bin"));
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(bin))
                Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            GlobalConfig.Config = null;
            GlobalConfig.FormMain = null;
            GlobalConfig.SelectedPackageItem = null;
            GlobalConfig.SelectedPackage = null;
            GlobalConfig.SelectedFeature = null;
            GlobalConfig.toupdate.Clear();
            return dir;
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ibtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Starts the main window as Program does.</summary>
        public static FormMain StartMain()
        {
            var form = new FormMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Closes the main window and saves as Program does after it.</summary>
        public static void CloseMain(FormMain form)
        {
            form.Close();
            Application.DoEvents();
            GlobalConfig.SaveConfig(true);
        }

        public static object Call(object obj, string method, params object[] args)
        {
            var m = obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try
            {
                return m.Invoke(obj, args);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public static void Click(object obj, string handler)
        {
            Call(obj, handler, null, EventArgs.Empty);
        }

        public static T Get<T>(object obj, string field)
        {
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(obj);
            }
            throw new MissingFieldException(obj.GetType().Name, field);
        }

        public static TreeView Tree(FormMain form)
        {
            return Get<TreeView>(form, "treeView1");
        }

        /// <summary>The pane shown for the selected node.</summary>
        public static Control Pane(FormMain form)
        {
            var panel = Get<SplitContainer>(form, "splitContainer1").Panel2;
            return panel.Controls.Cast<Control>().First(c => c.Tag == Tree(form).SelectedNode.Tag);
        }

        /// <summary>
        /// Answers the modal windows the next action opens, in order: each handler gets the window
        /// (a message box too) and does what a user would, setting its DialogResult or not.
        /// </summary>
        public static List<string> Answer(params Action<Form>[] handlers)
        {
            var seen = new List<string>();
            var queue = new Queue<Action<Form>>(handlers);
            var handled = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (queue.Count == 0)
                {
                    timer.Stop();
                    return;
                }
                var modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !handled.Contains(f));
                if (modal == null)
                    return;
                handled.Add(modal);
                seen.Add(modal.GetType().Name + ": " + MessageText(modal));
                // Run outside the tick, so a window the handler opens is answered too.
                var handler = queue.Dequeue();
                modal.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        handler(modal);
                    }
                    catch (Exception ex)
                    {
                        // A failing handler closes its window, so the test goes on to fail.
                        seen.Add("exception: " + ex);
                        Console.WriteLine(ex);
                        modal.DialogResult = DialogResult.Cancel;
                    }
                }));
            };
            timer.Start();
            return seen;
        }

        /// <summary>The text a window shows: its labels' text, for a message box the message.</summary>
        public static string MessageText(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
                return (string)field.GetValue(form);
            return string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text));
        }

        /// <summary>Types the path into a file dialog's name box and presses Open (or Save).</summary>
        public static Action<Form> ChooseFile(string path)
        {
            return f =>
            {
                f.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
                f.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
        }

        /// <summary>The file types a file dialog offers.</summary>
        public static string FileTypes(Form dialog)
        {
            return dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox)).Text;
        }

        /// <summary>A small silent installer built with makensis; more is a line of its script.</summary>
        public static string NsisInstaller(string dir, string name, string more = "")
        {
            string exe = Path.Combine(dir, name + ".exe");
            File.WriteAllText(Path.Combine(dir, name + ".nsi"), "OutFile \"" + exe + "\"\nSilentInstall silent\n" + more + "\nSection\nSectionEnd\n");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("makensis", "-V1 \"" + Path.Combine(dir, name + ".nsi") + "\"") { UseShellExecute = false }).WaitForExit();
            File.Delete(Path.Combine(dir, name + ".nsi"));
            return exe;
        }

        /// <summary>The context menu on screen (Mono's ToolStripManager holds every tool strip made).</summary>
        public static ContextMenuStrip ShownMenu()
        {
            var strips = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return strips.Select(w => w.Target).OfType<ContextMenuStrip>().Last(m => m.Visible);
        }

        public static Action<Form> Reply(DialogResult result)
        {
            return f => f.DialogResult = result;
        }
    }
}
