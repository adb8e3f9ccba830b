/*
 * Telerik diagram shapes for org-chart nodes, plus a selector that picks one by item type. The
 * base shape handles single selection and in-place text editing through a template TextBox; when
 * keyboard focus leaves, changed text goes to the graph source's RenameItem. It also starts drags:
 * a left press records a point, and moving past the system drag distance starts a DragDrop
 * carrying the whole selection. Summary shapes place themselves beside the bounding rectangle of
 * the nodes they summarize, on the side set by the tree layout direction. A static
 * ManualResetEvent is also exposed for signaling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 节点图形的基类：OrgChartDiagram 为每个节点生成一个
    /// </summary>
    public class NodeShapeBase : RadDiagramShape
    {
        /// <summary>
        /// 左上角横坐标
        /// </summary>
        public double X => Position.X;

        /// <summary>
        /// 左上角纵坐标
        /// </summary>
        public double Y => Position.Y;

        /// <summary>
        /// 只选中本图形：清除图中其他选择，再选中本节点
        /// </summary>
        public void SetSingSeleced()
        {
            // DeselectAll clears the selection across the canvas. Both the node's view model flag
            // and the shape's own IsSelected are then set, because they are separate properties.
            RadDiagram diagram = this.ParentOfType<RadDiagram>();
            diagram?.DeselectAll();
            if (Content is OrgTeamViewModel node)
            {
                node.IsSelected = true;
            }
            IsSelected = true;
        }

        /// <summary>
        /// 按下左键的位置：移动超过拖动距离时开始拖动
        /// </summary>
        private Point? dragStart;

        /// <summary>
        /// 模板里就地编辑主题文字的文本框
        /// </summary>
        private TextBox editor;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Looked up by name. A template without PART_Editor leaves editor null, which disables
            // the focus handling and the text commit in OnIsKeyboardFocusWithinChanged.
            editor = GetTemplateChild("PART_Editor") as TextBox;
            if (editor != null)
            {
                // 进入编辑（IsInEditMode）时文本框显示出来，键盘输入转到它
                editor.IsVisibleChanged += (s, e) =>
                {
                    if (editor.IsVisible)
                    {
                        editor.Focus();
                        // The caret goes to the end so typing appends to the existing subject
                        // text.
                        editor.CaretIndex = editor.Text.Length;
                    }
                };
            }
        }

        /// <summary>
        /// 焦点离开节点时结束就地编辑；文字有改动时交给编辑器改名（一步撤销）
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Runs only when focus leaves the shape and everything inside it (NewValue false)
            // while the node is in edit mode. Edit mode is cleared even when the text is unchanged
            // or there is no editor.
            if (!(bool)e.NewValue && Content is OrgTeamViewModel node && node.IsInEditMode)
            {
                // The rename runs only when the text differs, so leaving without changes adds no
                // undo step. It goes through the source's RenameItem delegate, which the view
                // model sets to RenameNode.
                if (editor != null && node.Content is TextInfoModel txt && editor.Text != txt.SubjectText)
                {
                    (this.ParentOfType<RadDiagram>() as OrgChartDiagram)?.Source?.RenameItem?.Invoke(txt, editor.Text);
                }
                node.IsInEditMode = false;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Stored relative to this shape, the same space in which OnMouseMove measures the
            // later positions.
            dragStart = e.GetPosition(this);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Cleared on release, so a later move without a new press never starts a drag.
            dragStart = null;
        }

        /// <summary>
        /// 拖动节点：选中的节点作为节点格式的拖放数据，放下时由画布的 DropCommand 移动
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // No drag starts while editing, so selecting text inside the TextBox with the mouse is
            // not turned into a node drag.
            if (dragStart == null || e.LeftButton != MouseButtonState.Pressed || !(Content is OrgTeamViewModel node) || node.IsInEditMode)
            {
                return;
            }
            Vector moved = e.GetPosition(this) - dragStart.Value;
            // The drag starts as soon as either axis reaches its system threshold. With thresholds
            // of 4, a move of (3, 5) starts it and (3, 3) does not.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            // Cleared before DoDragDrop, which blocks until the drop ends, so the same press
            // cannot start a second drag.
            dragStart = null;
            List<OrgTeamViewModel> nodes = (this.ParentOfType<RadDiagram>() as OrgChartDiagram)?.Source?.SelectedItems.ToList();
            // A drag starts only when the pressed node belongs to the current selection; pressing
            // an unselected node drags nothing.
            if (nodes != null && nodes.Contains(node))
            {
                // The payload is the list of selected nodes, tagged with the node format; drop
                // handlers read it back through DropData.
                DragDrop.DoDragDrop(this, DropData.Create(nodes, DragFormat.节点), DragDropEffects.Move);
            }
        }
    }

    /// <summary>
    /// 文字节点图形
    /// </summary>
    public class TextShape : NodeShapeBase
    {
    }

    /// <summary>
    /// 虚拟（插入位置）节点图形
    /// </summary>
    public class VirtualShape : NodeShapeBase
    {
    }

    /// <summary>
    /// 概要节点图形：贴在所概括的节点外侧，标题框之外还有一段括线
    /// </summary>
    public class OutlineNodeShape : NodeShapeBase
    {
        /// <summary>
        /// 括线与被概括节点之间的间距
        /// </summary>
        private const double Spacing = 10;

        /// <summary>
        /// 本轮布局后是否已定位
        /// </summary>
        public bool HasRefreshPosition { get; set; }

        /// <summary>
        /// 概括到的全部节点（含展开的下级）
        /// </summary>
        public List<string> FullOutlines { get; private set; }

        /// <summary>
        /// 标题框的范围（不含括线）
        /// </summary>
        public Rect GetSubjectBound => Bounds;

        /// <summary>
        /// 按所概括节点的范围重新定位：布局向右时放在右侧，向下时在下方，依此类推；
        /// 括线的长度记在 OutlineRectWidth/OutlineRectHeight 上。
        /// </summary>
        public void RefreshPosition()
        {
            OutlineViewModel outline = Content as OutlineViewModel;
            // Only summary content is positioned. Without it, or without a parent OrgChartDiagram
            // that has a Source, the method returns and changes nothing.
            OrgChartDiagram diagram = outline == null ? null : this.ParentOfType<OrgChartDiagram>();
            if (diagram?.Source == null)
            {
                return;
            }
            List<string> full = new List<string>();
            NodeShapeBase maxEdge = null;
            // FullOutlines takes whatever GetOutlineNodeRect puts into full, even when the
            // returned rect is empty. An empty rect returns early and leaves HasRefreshPosition as
            // it was.
            Rect rect = diagram.GetOutlineNodeRect(outline.OutlineNodes, ref full, ref maxEdge);
            FullOutlines = full;
            if (rect.IsEmpty)
            {
                return;
            }
            // Uses the rendered size. Before the first layout, ActualWidth and ActualHeight are 0,
            // so the shape is centered as a point.
            Size size = new Size(ActualWidth, ActualHeight);
            switch (diagram.Source.LayoutType)
            {
                case Telerik.Windows.Diagrams.Core.TreeLayoutType.TreeLeft:
                    outline.OutlineRectWidth = Spacing;
                    outline.OutlineRectHeight = rect.Height;
                    // Left layout: the shape sits left of the rect, two spacings away, and is
                    // centered vertically. For example, a rect at x = 100 and a shape 80 wide give
                    // X = 100 − 20 − 80 = 0.
                    Position = new Point(rect.Left - Spacing * 2 - size.Width, rect.Top + (rect.Height - size.Height) / 2);
                    break;
                case Telerik.Windows.Diagrams.Core.TreeLayoutType.TreeDown:
                    outline.OutlineRectWidth = rect.Width;
                    outline.OutlineRectHeight = Spacing;
                    // Down layout: the shape is centered under the rect, 20 below its bottom, and
                    // the bracket spans the rect's width and is Spacing tall.
                    Position = new Point(rect.Left + (rect.Width - size.Width) / 2, rect.Bottom + Spacing * 2);
                    break;
                case Telerik.Windows.Diagrams.Core.TreeLayoutType.TreeUp:
                    outline.OutlineRectWidth = rect.Width;
                    outline.OutlineRectHeight = Spacing;
                    Position = new Point(rect.Left + (rect.Width - size.Width) / 2, rect.Top - Spacing * 2 - size.Height);
                    break;
                default:
                    outline.OutlineRectWidth = Spacing;
                    outline.OutlineRectHeight = rect.Height;
                    // Right layout and any other type: the shape goes 20 right of the rect and is
                    // centered vertically. For example, rect top 50, rect height 100 and shape
                    // height 40 give Y = 50 + 30 = 80.
                    Position = new Point(rect.Right + Spacing * 2, rect.Top + (rect.Height - size.Height) / 2);
                    break;
            }
            // The position is also written to the view model, and the flag marks this round as
            // placed.
            outline.Position = Position;
            HasRefreshPosition = true;
        }
    }

    /// <summary>
    /// 按节点类型选择图形
    /// </summary>
    public static class ShapeSelector
    {
        public static NodeShapeBase GetShape(object item)
        {
            // Summary and virtual nodes are tested before the general OrgTeamViewModel case, so if
            // they derive from it they still get their own shape. Any other item gets null.
            if (item is OutlineViewModel)
            {
                return new OutlineNodeShape();
            }
            if (item is VirtualModelNode)
            {
                return new VirtualShape();
            }
            if (item is OrgTeamViewModel)
            {
                return new TextShape();
            }
            return null;
        }
    }

    /// <summary>
    /// 图数据源挂到图上时发出信号，等待图就绪的一方据此继续
    /// </summary>
    public static class ThinkMapManualResetEvent
    {
        /// <summary>
        /// Created unsignaled. Being static and public, it is one event shared by every waiter and
        /// signaler in the process, and a Reset affects all of them.
        /// </summary>
        public static ManualResetEvent _mre = new ManualResetEvent(false);
    }
}
