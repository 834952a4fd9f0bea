/*
 * Parses a PE file's headers once, in the constructor, to find the resource directory's RVA and a
 * table of section RVAs and file offsets. Get then walks the three-level resource tree (type, name
 * or id, language) from that directory, and Offset turns each RVA the tree holds into an index
 * into the file bytes kept in data. Only the first language under each name or id is read, so Get
 * returns one entry per resource. A file that lacks the MZ or PE signature throws
 * BadImageFormatException, and one with no resource directory gives empty lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IBuilder.PeTools
{
    /// <summary>
    /// Reads the resource section of a PE file (EXE or DLL): the resources of one type, by name or
    /// id, in the order they are stored.
    /// </summary>
    class PeResources
    {
        public const int RT_ICON = 3, RT_GROUP_ICON = 14, RT_MANIFEST = 24;

        readonly byte[] data;
        readonly List<KeyValuePair<uint, uint>> sections = new List<KeyValuePair<uint, uint>>(); // rva → raw offset
        /// <summary>
        /// For each section, the larger of VirtualSize and SizeOfRawData, so an RVA counts as
        /// inside the section up to whichever is bigger.
        /// </summary>
        readonly List<uint> sectionSizes = new List<uint>();
        /// <summary>
        /// Zero when the file has no resource directory, which makes Get return an empty list.
        /// </summary>
        readonly uint resourceRva;

        public PeResources(string file)
        {
            data = File.ReadAllBytes(file);
            // 64 bytes covers the DOS header, whose field at 0x3C gives the offset of the PE
            // signature.
            if (data.Length < 64 || data[0] != 'M' || data[1] != 'Z')
                throw new BadImageFormatException("Not a PE file: " + file);
            int pe = BitConverter.ToInt32(data, 0x3C);
            // 0x4550 is the "PE\0\0" signature read little-endian; pe + 24 guards the file header
            // reads that follow.
            if (pe <= 0 || pe + 24 > data.Length || BitConverter.ToUInt32(data, pe) != 0x4550)
                throw new BadImageFormatException("Not a PE file: " + file);
            // In the COFF header the section count is at +6 and the optional header size at +20;
            // the optional header starts after those 20 bytes plus the 4-byte signature.
            int nsections = BitConverter.ToUInt16(data, pe + 6);
            int optsize = BitConverter.ToUInt16(data, pe + 20);
            int opt = pe + 24;
            // The data directories start at 96 (PE32) or 112 (PE32+); the resource table is the third.
            int dirs = opt + (BitConverter.ToUInt16(data, opt) == 0x20B ? 112 : 96);
            // Each directory entry is an 8-byte RVA and size pair; only the RVA is kept.
            resourceRva = BitConverter.ToUInt32(data, dirs + 2 * 8);
            // The section table follows the optional header, 40 bytes per section header.
            int sect = opt + optsize;
            for (int i = 0; i < nsections; i++, sect += 40)
            {
                sections.Add(new KeyValuePair<uint, uint>(BitConverter.ToUInt32(data, sect + 12), BitConverter.ToUInt32(data, sect + 20)));
                sectionSizes.Add(Math.Max(BitConverter.ToUInt32(data, sect + 8), BitConverter.ToUInt32(data, sect + 16)));
            }
        }

        int Offset(uint rva)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                // Example: a section at RVA 0x3000 stored at file offset 0x1C00 maps RVA 0x3450 to
                // 0x1C00 + 0x450 = 0x2050.
                if (rva >= sections[i].Key && rva < sections[i].Key + sectionSizes[i])
                    return (int)(rva - sections[i].Key + sections[i].Value);
            }
            throw new BadImageFormatException("Resource outside the sections");
        }

        /// <summary>The resources of the type as (id, data); a named resource has id 0 here.</summary>
        public List<KeyValuePair<uint, byte[]>> Get(int type)
        {
            var result = new List<KeyValuePair<uint, byte[]>>();
            if (resourceRva == 0)
                return result;
            // Offsets inside the tree are relative to the directory's start, so each level adds
            // them to root.
            int root = Offset(resourceRva);
            foreach (var t in Entries(root, root))
            {
                // Only the entry of the asked type that points to a subdirectory is followed.
                if (t.Key != type || !t.Value.Item1)
                    continue;
                foreach (var n in Entries(root, root + t.Value.Item2))
                {
                    if (!n.Value.Item1)
                        continue;
                    foreach (var l in Entries(root, root + n.Value.Item2))
                    {
                        if (l.Value.Item1)
                            continue;
                        // A leaf holds the data entry: the resource's RVA at +0, converted with
                        // Offset rather than added to root, and its size at +4.
                        int entry = root + l.Value.Item2;
                        int offset = Offset(BitConverter.ToUInt32(data, entry));
                        int size = BitConverter.ToInt32(data, entry + 4);
                        var bytes = new byte[size];
                        Array.Copy(data, offset, bytes, 0, size);
                        result.Add(new KeyValuePair<uint, byte[]>(n.Key, bytes));
                        // Only the first language of each name or id is taken.
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>A directory's entries: id (0 for a name) → (is a subdirectory, offset from the root).</summary>
        IEnumerable<KeyValuePair<uint, Tuple<bool, int>>> Entries(int root, int dir)
        {
            // A resource directory header is 16 bytes, with its named and id entry counts at +12
            // and +14; the 8-byte entries follow it.
            int count = BitConverter.ToUInt16(data, dir + 12) + BitConverter.ToUInt16(data, dir + 14);
            for (int i = 0; i < count; i++)
            {
                int e = dir + 16 + i * 8;
                uint name = BitConverter.ToUInt32(data, e);
                uint target = BitConverter.ToUInt32(data, e + 4);
                // The high bit of the first word marks a name, reported here as id 0; the high bit
                // of the second marks a subdirectory, and its low 31 bits are the offset from
                // root.
                yield return new KeyValuePair<uint, Tuple<bool, int>>((name & 0x80000000) != 0 ? 0 : name,
                    Tuple.Create((target & 0x80000000) != 0, (int)(target & 0x7FFFFFFF)));
            }
        }
    }

    static class ExtractResource
    {
        /// <summary>The text of the PE file's manifest resource; "" when it has none.</summary>
        public static string GetManifestString(string file)
        {
            var manifests = new PeResources(file).Get(PeResources.RT_MANIFEST);
            if (manifests.Count == 0)
                return "";
            // Only the first manifest is decoded, as UTF-8.
            return Encoding.UTF8.GetString(manifests[0].Value);
        }
    }
}
