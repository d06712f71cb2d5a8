using System.Drawing;
using System.Windows.Forms;

namespace OutlookSortAddin
{
    /// <summary>
    /// The folder dialog's tree, drawn by its owner (DrawMode OwnerDrawText): each node's text, the
    /// selected one highlighted.
    /// </summary>
    public class TreeDraw : TreeView
    {
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            if (selected)
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? Font, e.Bounds,
                selected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }
    }
}
