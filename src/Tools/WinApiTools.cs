/*
 * Two small UI helpers: putting the system shield icon on a button, and extension methods that
 * format a byte count for display and select every row of a ListView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IBuilder
{
    static class WinApiTools
    {
        /// <summary>Marks the button as one that asks for elevation.</summary>
        public static void AddShieldToButton(Button button)
        {
            // The shield icon is resized to 16 by 16 before it becomes the button's image.
            button.Image = new Icon(SystemIcons.Shield, 16, 16).ToBitmap();
            button.ImageAlign = ContentAlignment.MiddleLeft;
            button.TextImageRelation = TextImageRelation.ImageBeforeText;
        }
    }
}

namespace WinApiTools
{
    static class Extensions
    {
        /// <summary>A size as the shell shows it: "512 bytes", "1.50 KB", "12.3 MB", "456 GB".</summary>
        public static string ToFileSizeApi(this long size)
        {
            if (size < 1024)
                return size + " bytes";
            string[] units = { "KB", "MB", "GB", "TB", "PB" };
            double value = size / 1024.0;
            int unit = 0;
            // Dividing stops below 1000 rather than 1024: 1,048,000 bytes is 1023.4 KB, so it goes
            // on to 0.9995 MB and prints "0.99 MB".
            while (value >= 1000 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            string format = value < 10 ? "0.00" : value < 100 ? "0.0" : "0";
            // Flooring to hundredths keeps the two-decimal case from rounding up: 1,536 bytes
            // gives 1.5 and prints "1.50 KB".
            return (Math.Floor(value * 100) / 100).ToString(format, System.Globalization.CultureInfo.InvariantCulture) + " " + units[unit];
        }

        public static void SelectAllItems(this ListView list)
        {
            // In virtual mode the rows are not stored in Items, so the count comes from
            // VirtualListSize.
            int count = list.VirtualMode ? list.VirtualListSize : list.Items.Count;
            for (int i = 0; i < count; i++)
                list.SelectedIndices.Add(i);
        }
    }
}
