using System.Collections.Generic;

namespace IBuilder.Data
{
    public enum RegValueType
    {
        String, ExpandString, DWord, MultiString, Binary
    }

    /// <summary>
    /// A registry key with its subkeys and values. The top level of a feature's keys are the hives
    /// (HKEY_LOCAL_MACHINE...), as the system folders are for DirItem.
    /// </summary>
    public class RegKeyItem
    {
        public string Name { get; set; }
        public List<RegKeyItem> RegKeyItems { get; set; } = new List<RegKeyItem>();
        public List<RegValueItem> Values { get; set; } = new List<RegValueItem>();

        public RegKeyItem()
        {
        }

        public RegKeyItem(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A value; Data is its text: a number for DWord, hex digits for Binary, one string a line for
    /// MultiString. An empty Name is the key's default value.
    /// </summary>
    public class RegValueItem
    {
        public string Name { get; set; }
        public RegValueType Type { get; set; }
        public string Data { get; set; }
    }
}
