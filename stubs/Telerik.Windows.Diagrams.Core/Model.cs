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
        double Width { get; set; }
        double Height { get; set; }
        double RotationAngle { get; set; }
        Point RenderTransformOrigin { get; set; }
        IList<IConnector> Connectors { get; }
        IEnumerable<IConnection> IncomingLinks { get; }
        IEnumerable<IConnection> OutgoingLinks { get; }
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
        string Name { get; set; }
        Point Offset { get; set; }
        IShape Shape { get; set; }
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
        IShape ShapeUnderMouse { get; }
        IDiagramItem ItemUnderMouse { get; }
        IEnumerable<IShape> GetTopShapesUnderPoint(Point point);
        IEnumerable<IShape> GetShapesNearPoint(Point point, double delta);
        IEnumerable<IDiagramItem> GetItemsNearPoint(Point point, double delta);
        IDiagramItem GetTopItemNearPoint(Point point, double delta);
        IEnumerable<IShape> GetShapesUnderRect(Rect rect);
        IEnumerable<IConnection> GetConnectionsUnderRect(Rect rect);
        IEnumerable<IDiagramItem> GetItemsUnderRect(Rect rect);
    }

    public enum DiagramEvent
    {
        PreviewPan,
        DiagramPanning,
        DiagramPanned
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(Point oldPosition, Point newPosition, IEnumerable<IDiagramItem> items)
        {
            OldPosition = oldPosition;
            NewPosition = newPosition;
            Items = items;
        }

        public Point OldPosition { get; private set; }
        public Point NewPosition { get; private set; }
        public IEnumerable<IDiagramItem> Items { get; private set; }
    }

    public class CancelingPositionChangedEventArgs : PositionChangedEventArgs
    {
        public CancelingPositionChangedEventArgs(Point oldPosition, Point newPosition) : base(oldPosition, newPosition, null)
        {
        }

        public bool Cancel { get; set; }
    }
}
