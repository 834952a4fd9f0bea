// Stand-in for the maker's repackager.exe, which watches an installer run and captures what it
// changes. It writes the snapshot folder the program reads (Files\<SystemFolder>\..., Registry.xml)
// from the installer it is given: an .msi's files (through msitools' msiextract) and registry rows
// (msiinfo), else the installer's own file; and the application's Uninstall key.
// Usage: repackager.exe -i <installer> -d <folder>. Exits 0, or 2 on bad arguments.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;

static class Repackager
{
    /// <summary>
    /// Unlike the repackager it imitates, this stub never runs the installer; the snapshot comes
    /// from the installer file and, for an .msi, from the output of msitools.
    /// </summary>
    static int Main(string[] args)
    {
        string installer = null, outDir = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "-i") installer = args[i + 1];
            else if (args[i] == "-d") outDir = args[i + 1];
        }
        if (installer == null || outDir == null || !File.Exists(installer))
        {
            Console.Error.WriteLine("usage: repackager.exe -i <installer> -d <folder>");
            return 2;
        }
        string name = Path.GetFileNameWithoutExtension(installer);
        string files = Path.Combine(outDir, "Files");
        var values = new List<string[]>();   // key path, value name, type, data
        if (installer.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
        {
            string tmp = Path.Combine(outDir, "msi");
            Run("msiextract", string.Format("-C \"{0}\" \"{1}\"", tmp, installer));
            // msiextract lays the files out under "Program Files" and the like.
            foreach (var dir in Directory.Exists(tmp) ? Directory.GetDirectories(tmp) : new string[0])
            {
                string sys = Path.GetFileName(dir).Replace(" ", "") + "Folder";
                CopyTree(dir, Path.Combine(files, sys.StartsWith("ProgramFiles") ? "ProgramFilesFolder" : sys));
            }
            if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
            string[] roots = { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS" };
            foreach (var row in Run("msiinfo", string.Format("export \"{0}\" Registry", installer)).Split('\n'))
            {
                var c = row.TrimEnd('\r').Split('\t');
                int root;
                if (c.Length >= 5 && int.TryParse(c[1], out root) && root >= 0 && root < 4 && !c[3].StartsWith("*") && !c[3].StartsWith("+") && !c[3].StartsWith("-"))
                    values.Add(new[] { roots[root] + "\\" + c[2], c[3], c[4].StartsWith("#") ? "DWord" : "String", c[4].TrimStart('#') });
            }
        }
        else
        {
            string dest = Path.Combine(files, "ProgramFilesFolder", name);
            Directory.CreateDirectory(dest);
            File.Copy(installer, Path.Combine(dest, Path.GetFileName(installer)), true);
        }
        string uninstall = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + name;
        values.Add(new[] { uninstall, "DisplayName", "String", name });
        values.Add(new[] { uninstall, "UninstallString", "String", "\"" + installer + "\"" });
        Directory.CreateDirectory(outDir);
        File.WriteAllText(Path.Combine(outDir, "Registry.xml"), RegistryXml(values), Encoding.UTF8);
        return 0;
    }

    static void CopyTree(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        foreach (var d in Directory.GetDirectories(from)) CopyTree(d, Path.Combine(to, Path.GetFileName(d)));
    }

    static string Run(string program, string args)
    {
        try
        {
            var p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
        catch (Exception) { return ""; }
    }

    class Key { public string Name; public List<Key> Keys = new List<Key>(); public List<string[]> Values = new List<string[]>(); }

    /// <summary>The keys as List&lt;RegKeyItem&gt; in the program's XML shape.</summary>
    static string RegistryXml(List<string[]> values)
    {
        var top = new Key();
        foreach (var v in values)
        {
            var key = top;
            foreach (var part in v[0].Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var sub = key.Keys.Find(k => string.Compare(k.Name, part, true) == 0);
                if (sub == null) key.Keys.Add(sub = new Key { Name = part });
                key = sub;
            }
            key.Values.Add(v);
        }
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ArrayOfRegKeyItem>\n");
        foreach (var k in top.Keys) Write(sb, k);
        return sb.Append("</ArrayOfRegKeyItem>\n").ToString();
    }

    static void Write(StringBuilder sb, Key key)
    {
        sb.AppendFormat("<RegKeyItem><Name>{0}</Name><RegKeyItems>\n", SecurityElement.Escape(key.Name));
        foreach (var k in key.Keys) Write(sb, k);
        sb.Append("</RegKeyItems><Values>\n");
        foreach (var v in key.Values)
            sb.AppendFormat("<RegValueItem><Name>{0}</Name><Type>{1}</Type><Data>{2}</Data></RegValueItem>\n", SecurityElement.Escape(v[1]), v[2], SecurityElement.Escape(v[3]));
        sb.Append("</Values></RegKeyItem>\n");
    }
}
