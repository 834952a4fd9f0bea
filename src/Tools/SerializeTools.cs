/*
 * Saves and loads objects as XML files with XmlSerializer, and gzips or ungzips byte arrays in
 * memory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

namespace Dorsalin.Tools
{
    public static class SerializeTools
    {
        /// <summary>Reads an object of the named type (as Type.ToString() gives it) from an XML file.</summary>
        public static object ClassFromFile(string path, string typeName)
        {
            // With throwOnError true, an unknown name throws instead of giving null; without an
            // assembly-qualified name, Type.GetType searches only the calling assembly and
            // mscorlib.
            Type type = Type.GetType(typeName, true);
            using (var stream = File.OpenRead(path))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        public static void ClassToXMLFile(object obj, string path)
        {
            // File.Create overwrites a file that already exists.
            using (var stream = File.Create(path))
            {
                new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            }
        }

        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // The gzip stream must be disposed before output.ToArray, since disposing writes
                // its last block and footer; reading output earlier would give truncated data.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
