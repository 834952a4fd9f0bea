using System.ComponentModel;
using System.Windows.Forms;

namespace Dorsalin.Controls
{
    /// <summary>
    /// A ListView whose column clicks keep a sort order (ascending, descending, then with
    /// ThreeStateSorting none) for the owner to sort its rows by: a virtual list cannot sort
    /// itself, so Sorting only reports the order here. The rows redraw after the owner's handler.
    /// </summary>
    public class ListViewBase : ListView
    {
        SortOrder sorting = SortOrder.None;

        [DefaultValue(false)]
        public bool insorting { get; set; }

        [DefaultValue(false)]
        public bool SelectionBlocked { get; set; }

        [DefaultValue(0)]
        public int sortedColumn { get; set; }

        [DefaultValue(false)]
        public bool ThreeStateSorting { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new SortOrder Sorting
        {
            get { return sorting; }
            set { sorting = value; }
        }

        public void ResetSort()
        {
            sorting = SortOrder.None;
            sortedColumn = 0;
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            if (e.Column != sortedColumn || sorting == SortOrder.None)
                sorting = SortOrder.Ascending;
            else if (sorting == SortOrder.Ascending)
                sorting = SortOrder.Descending;
            else
                sorting = ThreeStateSorting ? SortOrder.None : SortOrder.Ascending;
            sortedColumn = e.Column;
            insorting = true;
            base.OnColumnClick(e);
            insorting = false;
            Invalidate();
        }
    }
}
