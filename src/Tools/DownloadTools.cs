/*
 * Returns a local path for an installer URL, downloading the file into a temp-folder subdirectory
 * named by installerId unless a recent cached copy is already there. The download runs through a
 * modal FormDownload dialog, so this must be called from a UI thread.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IBuilder.Tools {
    class DownloadTools {

        [DllImport("core.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        static extern string GetFileNameHttp(string pcUrl);

        public static string CacheDownloadedInstaller(string installerURL, string installerId) {
            string installerfile = installerURL;
            installerfile = installerfile.Substring(installerfile.LastIndexOf("/") + 1); // remove directory part
            string installerpath = Path.GetTempPath().TrimEnd('\\') + @"\" + installerId;
            // URLs whose tail does not end in .exe or .msi get their name from the native
            // GetFileNameHttp call instead; any directory part is then stripped, and an empty
            // result falls back to Setup.exe.
            if (!installerfile.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) && !installerfile.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
            {
                installerfile = DownloadTools.GetFileNameHttp(installerURL);
                installerfile = Path.GetFileName(installerfile);
                if (string.IsNullOrEmpty(installerfile)) { installerfile = "Setup.exe"; }
            }
            string filepath = installerpath + @"\" + installerfile;
            FileInfo info = null;
            try
            {
                info = new FileInfo(filepath);
            }
            catch (Exception)
            { }
            // A FileInfo constructor failure leaves info null and forces a fresh download. A
            // cached file is reused only if it exists, is at least 70000 bytes, and .Days is at
            // most 1, so it is under two whole days old.
            if (info == null || !info.Exists || info.Length < 70000 || (DateTime.Now - info.LastWriteTime).Days > 1)
            {
                Directory.CreateDirectory(installerpath);
                using (FormDownload form = new FormDownload(installerURL, filepath))
                {
                    // A cancelled or failed dialog yields null, so callers must check the result
                    // before using it as a path.
                    if (form.ShowDialog() != DialogResult.OK) { return null; }
                }
            }
            return filepath;
        }
    }
}
