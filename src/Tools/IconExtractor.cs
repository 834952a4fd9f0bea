using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace IBuilder.PeTools
{
    /// <summary>The icons of a PE file, in the order of its icon groups.</summary>
    class IconExtractor
    {
        readonly PeResources resources;
        readonly byte[][] groups;

        public IconExtractor(string file)
        {
            resources = new PeResources(file);
            groups = resources.Get(PeResources.RT_GROUP_ICON).Select(g => g.Value).ToArray();
        }

        public int Count
        {
            get { return groups.Length; }
        }

        /// <summary>
        /// The icon group at index as an Icon with all its images: the group directory (GRPICONDIR)
        /// is turned into an .ico file whose entries point at the RT_ICON images.
        /// </summary>
        public Icon GetIcon(int index)
        {
            var group = groups[index];
            var images = resources.Get(PeResources.RT_ICON).ToDictionary(i => i.Key, i => i.Value);
            int count = BitConverter.ToUInt16(group, 4);
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write(group, 0, 6);
                int offset = 6 + 16 * count;
                for (int i = 0; i < count; i++)
                {
                    int e = 6 + 14 * i;
                    var image = images[BitConverter.ToUInt16(group, e + 12)];
                    w.Write(group, e, 8);
                    w.Write(image.Length);
                    w.Write(offset);
                    offset += image.Length;
                }
                for (int i = 0; i < count; i++)
                    w.Write(images[BitConverter.ToUInt16(group, 6 + 14 * i + 12)]);
                w.Flush();
                return BytesToIcon(ms.ToArray());
            }
        }

        public static Icon BytesToIcon(byte[] bytes)
        {
            return new Icon(new MemoryStream(bytes));
        }

        public static byte[] IconToBytes(Icon icon)
        {
            using (var ms = new MemoryStream())
            {
                icon.Save(ms);
                return ms.ToArray();
            }
        }
    }
}
