/*
 * A placeholder node that can't be added to, moved or deleted, with the level Virtual, plus a
 * record of where such a node would go. The record holds the insertion point, the shapes on either
 * side, the parent node, the size and the sort order. The node's size properties raise change
 * notifications so a bound view can resize it.
 */
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 拖动节点时显示插入位置的虚拟节点
    /// </summary>
    public class VirtualModelNode : OrgTeamViewModel
    {
        private double _VirtualHeight;
        private double _VirtualWidth;

        /// <summary>
        /// Every editing permission is switched off, so the placeholder can never be grown, dragged
        /// or removed like a real node.
        /// </summary>
        public VirtualModelNode()
        {
            CanAddChildLevel = false;
            CanAddSameLevel = false;
            CanMove = false;
            CanDelete = false;
            Level = NodeLevelEnum.Virtual;
        }

        /// <summary>
        /// Unlike the position record's plain properties, this size raises PropertyChanged so a
        /// bound view follows it.
        /// </summary>
        public double VirtualHeight
        {
            get { return _VirtualHeight; }
            set { _VirtualHeight = value; OnPropertyChanged("VirtualHeight"); }
        }

        public double VirtualWidth
        {
            get { return _VirtualWidth; }
            set { _VirtualWidth = value; OnPropertyChanged("VirtualWidth"); }
        }
    }

    /// <summary>
    /// 虚拟节点的位置：插入点、前后相邻图形、父节点、大小及排序
    /// </summary>
    public class VirtualShapePositionInfo
    {
        public System.Windows.Point Point { get; set; }
        public IShape StartShape { get; set; }
        public IShape EndShape { get; set; }
        public OrgTeamViewModel parentNode { get; set; }
        public double VirtualHeight { get; set; }
        public double VirtualWidth { get; set; }
        public int Sort { get; set; }
    }
}
