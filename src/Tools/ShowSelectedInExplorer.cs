using System.Diagnostics;

namespace IBuilder.Tools
{
    static class ShowSelectedInExplorer
    {
        /// <summary>Opens the file manager on the first path, with it selected.</summary>
        public static void FilesOrFolders(string[] paths)
        {
            Process.Start("explorer.exe", "/select,\"" + paths[0] + "\"");
        }
    }
}
