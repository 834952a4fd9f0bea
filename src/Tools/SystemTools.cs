/*
 * Groups independent static helpers for user rights, file and folder naming, and full registry
 * paths; they share no state and can be called in any order. Both registry helpers read the root
 * from the start of a path such as HKEY_CURRENT_USER\Software. GetHive matches it
 * case-sensitively, while RegistryKeyExists upper-cases it first.
 */
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace IBuilder.Tools {
    static class SystemTools {
        internal static bool IsAdmin() {
            // The identity is disposed when the using block ends. The result is true only when the
            // current Windows user's token holds the built-in Administrators role.
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    // User in an Administrator Group
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns only the folder name, not a full path, with numbering starting at 1. For
        /// example, with Setup1 and Setup2 present, dirname "Setup" gives "Setup3". If dirpath is
        /// missing, it returns "Setup1" without probing.
        /// </summary>
        internal static string NewDirName(string dirpath, string dirname) {
            string subdir = "";
            int dirnr = 1;
            if (!Directory.Exists(dirpath)) {
                return dirname + dirnr.ToString();
            }
            while (true) {
                subdir = dirname + dirnr.ToString();
                if (!Directory.Exists(dirpath + "\\" + subdir)) {
                    break;
                }
                dirnr++;
            }
            return subdir;
        }

        internal static string CleanupFileName(this string name){
            // Builds one escaped character class from every invalid file-name character and
            // deletes all matches. For example, "a:b?.txt" becomes "ab.txt", and a name made only
            // of invalid characters becomes empty.
            string regexSearch = new string(Path.GetInvalidFileNameChars());
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(name, "");
        }

        #region Registry

        /// <summary>
        /// Get registry root (i.e. "HKEY_LOCAL_MACHINE\SomeKey\SomeSubkey" --> "HKEY_LOCAL_MACHINE" )
        /// </summary>
        internal static Microsoft.Win32.RegistryHive GetHive(string skey) {
            // Surrounding spaces are tolerated, but the root must be upper case.
            // HKEY_CURRENT_CONFIG is accepted here, and an unknown root throws a plain Exception.
            string k = skey.Trim();
            if (k.StartsWith("HKEY_LOCAL_MACHINE")) { return Microsoft.Win32.RegistryHive.LocalMachine; }
            if (k.StartsWith("HKEY_CLASSES_ROOT")) { return Microsoft.Win32.RegistryHive.ClassesRoot; }
            if (k.StartsWith("HKEY_USERS")) { return Microsoft.Win32.RegistryHive.Users; }
            if (k.StartsWith("HKEY_CURRENT_CONFIG")) { return Microsoft.Win32.RegistryHive.CurrentConfig; }
            if (k.StartsWith("HKEY_CURRENT_USER")) { return Microsoft.Win32.RegistryHive.CurrentUser; }

            throw new System.Exception("Cannot extract hive from key path: " + skey);
        }

        internal static bool RegistryKeyExists(string keypath) {
            // The root is the text before the first backslash. Removing it and any leading
            // backslashes leaves the subkey, e.g. "HKEY_LOCAL_MACHINE\Software\X" gives
            // "Software\X".
            string regRoot = keypath.Split('\\').FirstOrDefault();
            keypath = keypath.Replace(regRoot, "");
            keypath = keypath.TrimStart('\\');
            Microsoft.Win32.RegistryKey regKey;
            // Only four roots are accepted, and any other root throws InvalidOperationException.
            // Each key is opened read-only.
            switch (regRoot.ToUpper()) {
                case "HKEY_LOCAL_MACHINE":
                    regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keypath, false); break;
                case "HKEY_CLASSES_ROOT":
                    regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keypath, false); break;
                case "HKEY_CURRENT_USER":
                    regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keypath, false); break;
                case "HKEY_USERS":
                    regKey = Microsoft.Win32.Registry.Users.OpenSubKey(keypath, false); break;
                default:
                    throw new System.InvalidOperationException("parameter registryRoot invalid");
            }
            // The key is closed at once, because only its existence is reported.
            if (regKey != null)
            {
                regKey.Close();
                return true;
            }
            return false;
        }



        #endregion Registry
    }
}
