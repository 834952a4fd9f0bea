using System;
using System.Drawing;
using System.IO;
using IBuilder.PeTools;

namespace IBuilder
{
    public enum ShellIconSize
    {
        SmallIcon, LargeIcon
    }

    static class IconTools
    {
        /// <summary>
        /// The icon a file shows: its own first icon for a PE file or an .ico, else the one
        /// associated with its type. A missing file throws FileNotFoundException.
        /// </summary>
        public static Icon GetIconForFile(string path, ShellIconSize size)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found", path);
            Icon icon = null;
            try
            {
                if (path.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
                    icon = new Icon(path);
                else
                {
                    var extractor = new IconExtractor(path);
                    if (extractor.Count > 0)
                        icon = extractor.GetIcon(0);
                }
            }
            catch (Exception)
            {
            }
            if (icon == null)
                icon = Icon.ExtractAssociatedIcon(path);
            int px = size == ShellIconSize.SmallIcon ? 16 : 32;
            return new Icon(icon, px, px);
        }
    }
}
