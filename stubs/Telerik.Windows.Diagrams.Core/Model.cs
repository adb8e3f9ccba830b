// Stand-in for Telerik UI for WPF (Telerik.Windows.Diagrams.Core): the diagram item and graph contracts.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IDiagramItem
    {
        object Content { get; set; }
        Rect Bounds { get; }
        Point Position { get; set; }
        bool IsSelected { get; set; }
        bool IsMouseOver { get; }
        bool IsEnabled { get; set; }
        Visibility Visibility { get; set; }
        int ZIndex { get; set; }
    }

    public interface IShape : IDiagramItem
    {
        double RotationAngle { get; set; }
        Point RenderTransformOrigin { get; set; }
        IList<IConnector> Connectors { get; }
        IEnumerable<IConnection> IncomingLinks { get; }
        Rect GetActualBounds(bool includeRotation);
    }

    public interface IConnection : IDiagramItem
    {
        IShape Source { get; set; }
        IShape Target { get; set; }
        Point StartPoint { get; set; }
        Point EndPoint { get; set; }
        IList<Point> ConnectionPoints { get; }
        ConnectionType ConnectionType { get; set; }
        double BezierTension { get; set; }
        Geometry Geometry { get; }
    }

    public interface IConnector
    {
    }

    public enum ConnectionType
    {
        Polyline,
        Bezier,
        Spline
    }

    public enum RectSelectionMode
    {
        Partial,
        Full
    }

    /// <summary>The diagram as seen by services and tools.</summary>
    public interface IGraph
    {
        IEnumerable<IShape> Shapes { get; }
        IEnumerable<IConnection> Connections { get; }
        Point Position { get; set; }
    }

    public interface IGraphInternal : IGraph
    {
        bool IsMouseCaptured { get; set; }
        RectSelectionMode RectSelectionMode { get; }
        bool PublishDiagramEvent(DiagramEvent diagramEvent, EventArgs args);
    }

    public interface IHitTestService
    {
        IDiagramItem ItemUnderMouse { get; }
    }

    public enum DiagramEvent
    {
        PreviewPan,
        DiagramPanning,
        DiagramPanned
    }

    public class PositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// This stub drops all three arguments and exposes no properties, whereas Telerik's
        /// PositionChangedEventArgs carries the old position, the new position and the items moved.
        /// </summary>
        public PositionChangedEventArgs(Point oldPosition, Point newPosition, IEnumerable<IDiagramItem> items)
        {
        }
    }

    public class CancelingPositionChangedEventArgs : PositionChangedEventArgs
    {
        public CancelingPositionChangedEventArgs(Point oldPosition, Point newPosition) : base(oldPosition, newPosition, null)
        {
        }
    }
}
