// Stand-in for Telerik UI for WPF (Telerik.Windows.Diagrams.Core): mouse tools and the tool service contract.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Diagrams.Core
{
    public class PointerArgs
    {
        public PointerArgs(Point point, Point transformedPoint, bool isTouch)
        {
            Point = transformedPoint;
        }

        public Point Point { get; private set; }
    }

    public class KeyArgs
    {
    }

    public interface ITool
    {
        bool IsActive { get; set; }
    }

    public interface IMouseListener
    {
        bool MouseDown(PointerArgs e);
        bool MouseUp(PointerArgs e);
    }

    public interface IToolService
    {
        bool IsMouseDown { get; set; }
        bool IsControlDown { get; }
        void ActivatePrimaryTool();
    }

    public static class DiagramCursors
    {
        public static Cursor Panning => Cursors.Hand;
    }

    /// <summary>A tool that listens to the mouse and keyboard; does nothing by itself.</summary>
    public abstract class ToolBase : ITool, IMouseListener
    {
        protected ToolBase(string name)
        {
            Name = name;
        }

        public const string ToolName = "Tool";
        public string Name { get; private set; }
        public Cursor Cursor { get; set; }
        public IGraphInternal Graph { get; set; }
        public IToolService ToolService { get; set; }
        public IHitTestService HitTestService { get; set; }

        private bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive == value) return;
                isActive = value;
                if (!value) OnDeactivated();
            }
        }

        protected virtual void OnDeactivated() { }
        public virtual bool MouseDown(PointerArgs e) => false;
        public virtual bool MouseMove(PointerArgs e) => false;
        public virtual bool MouseUp(PointerArgs e) => false;
        public virtual bool KeyDown(KeyArgs key) => false;
    }

    public class PrimaryMouseTool : ToolBase
    {
        public PrimaryMouseTool(string name) : base(name)
        {
        }

        public IDiagramItem HitItem { get; set; }
        public Point? InitialPoint { get; set; }

        public override bool MouseUp(PointerArgs e)
        {
            HitItem = null;
            InitialPoint = null;
            return false;
        }
    }

    public class RectangleSelectionTool : ToolBase
    {
        public RectangleSelectionTool() : base("Rectangle Selection Tool")
        {
        }
    }
}
