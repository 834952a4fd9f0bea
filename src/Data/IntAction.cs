using System;

namespace IBuilder.Data
{
    public enum IntActionType
    {
        None, InstallApp, UninstallApp, RunCmdScript, RunScript
    }

    public enum eOSPlatform
    {
        Any, x86, x64
    }

    /// <summary>
    /// An action run on install or on uninstall: an installer to run (with parameters or a recorded
    /// script), or a command or VBScript text.
    /// </summary>
    public class IntAction
    {
        /// <summary>Keys the download cache of a web installer.</summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        public IntActionType ActionType { get; set; }

        /// <summary>The installer: a package path, a file outside the package, or an http(s) URL.</summary>
        public string TargetPath { get; set; }
        public string Parameters { get; set; }
        public bool External { get; set; }
        public bool UseScript { get; set; }

        /// <summary>The compressed recorded script; the script text for the two script types.</summary>
        public byte[] Script { get; set; }

        /// <summary>Run only when the app's Uninstall key is missing, or its version differs.</summary>
        public string AppKey { get; set; }
        public string Version { get; set; }
        public eOSPlatform OsPlatform { get; set; }
        public string Condition { get; set; }
        public bool FailOnError { get; set; }
        public bool bIsUninstall { get; set; }
    }
}
