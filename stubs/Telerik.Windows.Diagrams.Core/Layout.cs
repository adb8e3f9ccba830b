// Stand-in for Telerik UI for WPF (Telerik.Windows.Diagrams.Core): tree layout settings (values kept, no layout engine).
using System.Collections.Generic;

namespace Telerik.Windows.Diagrams.Core
{
    public enum LayoutType
    {
        Tree
    }

    public enum TreeLayoutType
    {
        TreeDown,
        TreeUp,
        TreeRight,
        TreeLeft,
        TipOverTree,
        // Other names the code uses for the same four trees (012 maps its layout settings by these).
        TopDown = TreeDown,
        DownTop = TreeUp,
        LeftRight = TreeRight,
        RightLeft = TreeLeft,
        UpToDown = TreeDown
    }

    public class TreeLayoutSettings
    {
        public TreeLayoutType TreeLayoutType { get; set; }
        public IList<IShape> Roots { get; } = new List<IShape>();
        public double HorizontalSeparation { get; set; }
        public double VerticalSeparation { get; set; }
        public double UnderneathHorizontalOffset { get; set; }
        public double UnderneathVerticalSeparation { get; set; }
        public double UnderneathVerticalTopOffset { get; set; }
        public double VerticalDistance { get; set; }
        public System.Windows.Size TotalMargin { get; set; }
    }
}
