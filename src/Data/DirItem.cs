using System.Collections.Generic;

namespace IBuilder.Data
{
    /// <summary>
    /// A folder on the target computer. The top level of a feature's folders are the MSI system
    /// folders (ProgramFilesFolder, DesktopFolder...).
    /// </summary>
    public class DirItem
    {
        public string Name { get; set; }
        public List<DirItem> DirItems { get; set; } = new List<DirItem>();
        public List<FileItem> FileItems { get; set; } = new List<FileItem>();
        public List<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();

        public DirItem()
        {
        }

        public DirItem(string name)
        {
            Name = name;
        }
    }

    /// <summary>A file to install; Path is its source file on disk.</summary>
    public class FileItem
    {
        public string Path { get; set; }

        /// <summary>An entry of the repackager's scan filter, not shown in the files list.</summary>
        public bool IsFilter { get; set; }
    }

    public class Shortcut
    {
        public string Name { get; set; }

        /// <summary>The package path of the target file, such as "ProgramFilesFolder\[ProductName]\app.exe".</summary>
        public string Path { get; set; }
        public string Directory { get; set; }
        public string Arguments { get; set; }
        public string Description { get; set; }
        public bool Advertised { get; set; }
        public int IconIndex { get; set; }
        public byte[] IconBin { get; set; }
    }
}
