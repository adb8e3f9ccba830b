/*
 * Pans the diagram view by mouse drag. MouseDown records the hit item, the start graph position
 * and the press point. It also flags a left press on a root-level node or a right press on empty
 * canvas. With those flags set, MouseMove pans even when the tool is not active: it publishes
 * PreviewPan once, then DiagramPanning events with incremental positions. MouseUp publishes
 * DiagramPanned and clears the panning state. OnDeactivated resets the positions to NaN.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 平移功能
    /// </summary>
    public class HPanningTool : PrimaryMouseTool
    {
        /// <summary>
        /// Hides the base field, so the base constructor is given this tool's own name.
        /// </summary>
        public new const string ToolName = "Panning Tool";
        private bool isPanning;
        private Point currentPoint;
        /// <summary>
        /// NaN marks a position as not yet recorded; MouseDown overwrites it and OnDeactivated
        /// restores it.
        /// </summary>
        private Point originalGraphPosition = new Point(double.NaN, double.NaN);
        private Point currentGraphPosition = new Point(double.NaN, double.NaN);
        private Point updatedGraphPosition = new Point(double.NaN, double.NaN);
        /// <summary>
        /// Set only by MouseDown. It allows panning to start from the subject node or the empty
        /// canvas without the tool being active.
        /// </summary>
        private bool hitSubjectShape;
        private bool hitDiagram;

        public HPanningTool() : base(ToolName)
        {
            this.Cursor = DiagramCursors.Panning;
        }

        public override bool MouseMove(PointerArgs e)
        {
            if (this.IsActive || this.hitSubjectShape || this.hitDiagram)
            {
                // A press on any other item, including non-root nodes, goes to the default tool
                // behaviour instead of panning.
                if (this.HitItem != null && !this.hitSubjectShape && !this.hitDiagram)
                {
                    return base.MouseMove(e);
                }
                if (this.ToolService.IsMouseDown)
                {
                    // isPanning short-circuits StartPan, so PreviewPan is published only at the
                    // first move of a drag.
                    if (this.isPanning || this.StartPan(e))
                    {
                        Mouse.SetCursor(Cursors.Hand);
                        this.Graph.IsMouseCaptured = true;
                        Point graphPosition = e.Point;
                        // Each move adds the mouse delta to the last graph position. For example,
                        // graph (100,50), previous point (10,10) and new point (13,8) give
                        // (103,48).
                        double updatedPositionX = this.currentGraphPosition.X + (graphPosition.X - this.currentPoint.X);
                        double updatedPositionY = this.currentGraphPosition.Y + (graphPosition.Y - this.currentPoint.Y);
                        this.updatedGraphPosition = new Point(updatedPositionX, updatedPositionY);
                        PositionChangedEventArgs args = new PositionChangedEventArgs(this.currentGraphPosition, this.updatedGraphPosition, null);
                        this.Graph.PublishDiagramEvent(DiagramEvent.DiagramPanning, args);
                        // Advancing both reference points makes the next move apply only its own
                        // delta, not the total since the press.
                        this.currentPoint = graphPosition;
                        this.currentGraphPosition = this.updatedGraphPosition;
                        return true;
                    }
                }
            }
            return base.MouseMove(e);
        }

        public override bool MouseDown(PointerArgs e)
        {
            // Both flags are cleared on every press, so a previous drag's hit cannot leak into the
            // next one.
            this.hitSubjectShape = false;
            this.hitDiagram = false;
            this.HitItem = this.HitTestService.ItemUnderMouse;
            if (Mouse.LeftButton == MouseButtonState.Pressed
                 && this.HitItem != null)
            {
                // Content that is not an OrgTeamViewModel leaves hitSubjectShape false.
                OrgTeamViewModel node = this.HitItem.Content as OrgTeamViewModel;
                if (node != null)
                {
                    // Only the root (subject) node counts as the subject shape; other levels fall
                    // through to default handling.
                    if ((int)node.Level == (int)NodeLevelEnum.Root)
                    {
                        this.hitSubjectShape = true;
                    }
                }
            }
            else if (Mouse.RightButton == MouseButtonState.Pressed
                    && this.HitItem == null)
            {
                this.hitDiagram = true;
            }
            this.originalGraphPosition = this.Graph.Position;
            this.currentGraphPosition = this.originalGraphPosition;
            this.isPanning = false;
            // InitialPoint and currentPoint both start at the press point; MouseUp later reports
            // InitialPoint as the pan start.
            this.InitialPoint = new Point?(this.currentPoint = e.Point);
            return base.MouseDown(e);
        }

        public override bool MouseUp(PointerArgs e)
        {
            // A pan started from the subject node or the empty canvas ends here too, with the tool
            // not active.
            if (this.IsActive || this.isPanning)
            {
                if (this.isPanning)
                {
                    // The event carries the press point and the release point, not graph
                    // positions.
                    PositionChangedEventArgs args = new PositionChangedEventArgs(this.InitialPoint.Value, e.Point, null);
                    this.Graph.PublishDiagramEvent(DiagramEvent.DiagramPanned, args);
                }
                this.isPanning = false;
                if (this.IsActive)
                {
                    this.ToolService.ActivatePrimaryTool();
                }
            }
            return base.MouseUp(e);
        }

        public override bool KeyDown(KeyArgs key)
        {
            if (this.IsActive)
            {
                bool handled = base.KeyDown(key);
                // When Ctrl is no longer held, the tool hands control back to the primary tool and
                // reports the key as handled.
                if (!this.ToolService.IsControlDown)
                {
                    this.ToolService.ActivatePrimaryTool();
                    return true;
                }
                return handled;
            }
            return false;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            this.originalGraphPosition = new Point(double.NaN, double.NaN);
            this.currentGraphPosition = new Point(double.NaN, double.NaN);
            this.updatedGraphPosition = new Point(double.NaN, double.NaN);
        }

        private bool StartPan(PointerArgs e)
        {
            CancelingPositionChangedEventArgs panningStartedArgs = new CancelingPositionChangedEventArgs(this.currentPoint, e.Point);
            // A true return from publishing PreviewPan means panning does not start; isPanning
            // stores the negation.
            this.isPanning = !this.Graph.PublishDiagramEvent(DiagramEvent.PreviewPan, panningStartedArgs);
            return this.isPanning;
        }
    }
}
