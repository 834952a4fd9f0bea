// Stand-in for the maker's script recorder, which records the clicks an installer's UI needs and
// plays them back. Recording writes a script file: an INSTALLSCRIPT header (signature, version,
// step count, installer path) followed by its steps, built from the arguments; steps already in the
// file are kept. Playing (-r) runs the script's installer with its parameters.
// Usage: scriptrec.exe -i <installer> [-p <params>] -d <file> | scriptrec.exe -r <file> [-v]
// Exits 0, 2 on bad arguments, or the played installer's exit code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

static class ScriptRec
{
    const uint Signature = 0x52504353; // "SCPR"
    const int PathChars = 260;
    const int HeaderSize = 12 + PathChars * 2;   // the layout of CActNative.INSTALLSCRIPT

    static int Main(string[] args)
    {
        var a = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
            a[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("-") ? args[++i] : "";
        string installer, file, pars;
        a.TryGetValue("-p", out pars);
        if (a.TryGetValue("-r", out file))
            return Play(file, a.ContainsKey("-v"));
        if (!a.TryGetValue("-i", out installer) || !a.TryGetValue("-d", out file))
        {
            Console.Error.WriteLine("usage: scriptrec.exe -i <installer> [-p <params>] -d <file>");
            return 2;
        }
        var steps = new List<string>();
        if (File.Exists(file) && new FileInfo(file).Length > HeaderSize)
            steps.AddRange(ReadSteps(File.ReadAllBytes(file)));
        if (steps.Count == 0)
        {
            steps.Add("RUN " + Path.GetFileName(installer) + (string.IsNullOrEmpty(pars) ? "" : " " + pars));
            steps.Add("WAIT window");
            steps.Add("CLICK Next");
            steps.Add("CLICK Install");
            steps.Add("CLICK Finish");
        }
        using (var w = new BinaryWriter(File.Create(file)))
        {
            w.Write(Signature);
            w.Write(1u);
            w.Write((uint)steps.Count);
            var path = new char[PathChars];
            installer.CopyTo(0, path, 0, Math.Min(installer.Length, PathChars - 1));
            w.Write(Encoding.Unicode.GetBytes(path));
            w.Write(Encoding.UTF8.GetBytes(string.Join("\n", steps) + "\n"));
        }
        return 0;
    }

    static string[] ReadSteps(byte[] data)
    {
        return Encoding.UTF8.GetString(data, HeaderSize, data.Length - HeaderSize).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>Runs the RUN step's installer (from the script's folder) and prints the other steps.</summary>
    static int Play(string file, bool visible)
    {
        byte[] data = File.ReadAllBytes(file);
        if (data.Length <= HeaderSize || BitConverter.ToUInt32(data, 0) != Signature)
            return 2;
        int code = 0;
        foreach (var step in ReadSteps(data))
        {
            if (visible) Console.WriteLine(step);
            if (!step.StartsWith("RUN ")) continue;
            string[] parts = step.Substring(4).Split(new[] { ' ' }, 2);
            string exe = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), parts[0]);
            try
            {
                var p = Process.Start(new ProcessStartInfo(exe, parts.Length > 1 ? parts[1] : "") { UseShellExecute = false });
                p.WaitForExit();
                code = p.ExitCode;
            }
            catch (Exception ex) { Console.Error.WriteLine(ex.Message); return 2; }
        }
        return code;
    }
}
