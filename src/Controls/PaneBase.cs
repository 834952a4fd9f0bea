using System.Drawing;
using System.Windows.Forms;

namespace Dorsalin.Controls
{
    /// <summary>The base of the property panes shown beside the tree.</summary>
    public class PaneBase : UserControl
    {
        public PaneBase()
        {
            Dock = DockStyle.Fill;
            BackColor = SystemColors.ButtonHighlight;
        }
    }
}
