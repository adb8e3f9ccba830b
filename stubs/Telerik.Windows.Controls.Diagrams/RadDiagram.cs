// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Diagrams): the diagram control and its shapes, connections and connectors. No rendering engine: items are kept, bound to their graph source items (selection, visibility, position) and selected by click; a plain tree layout places them and a connection is a straight line; nothing is routed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    public enum MouseTool
    {
        PointerTool,
        PanTool
    }

    /// <summary>Base of shapes and connections.</summary>
    public class RadDiagramItem : ContentControl, IDiagramItem
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(RadDiagramItem), new PropertyMetadata(false, (d, e) =>
                (ItemsControl.ItemsControlFromItemContainer(d) as RadDiagram)?.OnItemSelectionChanged((RadDiagramItem)d, (bool)e.NewValue)));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Point), typeof(RadDiagramItem), new PropertyMetadata(new Point(), (d, e) =>
            {
                var position = (Point)e.NewValue;
                Canvas.SetLeft((UIElement)d, position.X);
                Canvas.SetTop((UIElement)d, position.Y);
                // The shape's lines follow it.
                foreach (var connection in (ItemsControl.ItemsControlFromItemContainer(d) as RadDiagram)?.Connections.Where(c => c.Source == d || c.Target == d).OfType<UIElement>() ?? Enumerable.Empty<UIElement>())
                    connection.InvalidateVisual();
            }));
        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public int ZIndex
        {
            get { return Panel.GetZIndex(this); }
            set { Panel.SetZIndex(this, value); }
        }

        public virtual Rect Bounds => new Rect(Position, new Size(ActualWidth, ActualHeight));

        /// <summary>A click selects the item alone; with Ctrl it adds or removes it.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var diagram = ItemsControl.ItemsControlFromItemContainer(this) as RadDiagram;
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                IsSelected = !IsSelected;
            }
            else if (!IsSelected)
            {
                diagram?.DeselectAll();
                IsSelected = true;
            }
            Focus();
            e.Handled = true;
        }

        /// <summary>The item shows its graph source item: bound to its selection, visibility and position.</summary>
        internal void BindTo(object item)
        {
            DataContext = item;
            SetBinding(IsSelectedProperty, new System.Windows.Data.Binding(nameof(IsSelected)) { Source = item, Mode = System.Windows.Data.BindingMode.TwoWay });
            SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(Visibility)) { Source = item });
            if (item is NodeViewModelBase)
            {
                SetBinding(PositionProperty, new System.Windows.Data.Binding(nameof(Position)) { Source = item, Mode = System.Windows.Data.BindingMode.TwoWay });
            }
        }
    }

    public class RadDiagramShapeBase : RadDiagramItem, IShape
    {
        public double RotationAngle { get; set; }
        public IList<IConnector> Connectors { get; } = new List<IConnector>();
        public IEnumerable<IConnection> IncomingLinks => Graph?.Connections.Where(c => c.Target == this) ?? Enumerable.Empty<IConnection>();
        internal IGraph Graph { get; set; }
        public Rect ActualBounds => Bounds;

        public Rect GetActualBounds(bool includeRotation) => Bounds;
    }

    public class RadDiagramShape : RadDiagramShapeBase
    {
    }

    public class RadDiagramConnection : RadDiagramItem, IConnection
    {
        public IShape Source { get; set; }
        public IShape Target { get; set; }
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public IList<Point> ConnectionPoints { get; } = new List<Point>();
        public ConnectionType ConnectionType { get; set; }
        public double BezierTension { get; set; }
        public Geometry Geometry { get; set; }

        public override Rect Bounds => new Rect(StartPoint, EndPoint);

        public RadDiagramConnection()
        {
            // No template: the connection draws itself as a straight line between its shapes.
            Template = null;
        }

        /// <summary>A line from the edge of the source shape to the edge of the target shape (both visible).</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var source = Source as RadDiagramItem;
            var target = Target as RadDiagramItem;
            if (source == null || target == null || source.Visibility != Visibility.Visible || target.Visibility != Visibility.Visible)
                return;
            Rect from = source.Bounds, to = target.Bounds;
            StartPoint = Edge(from, Center(to));
            EndPoint = Edge(to, Center(from));
            drawingContext.DrawLine(new Pen(IsSelected ? Brushes.DodgerBlue : Brushes.Gray, 1.5), StartPoint, EndPoint);
        }

        private static Point Center(Rect rect) => new Point(rect.CenterX(), rect.CenterY());

        /// <summary>Where the line from the rectangle's centre towards a point leaves the rectangle.</summary>
        private static Point Edge(Rect rect, Point toward)
        {
            Point center = Center(rect);
            double dx = toward.X - center.X, dy = toward.Y - center.Y;
            double t = Math.Min(dx == 0 ? double.MaxValue : rect.Width / 2 / Math.Abs(dx), dy == 0 ? double.MaxValue : rect.Height / 2 / Math.Abs(dy));
            return t >= 1 ? center : new Point(center.X + dx * t, center.Y + dy * t);
        }
    }

    public class RadDiagramConnector : Control, IConnector
    {
        public Point Offset { get; set; }
    }

    /// <summary>The diagram: an ItemsControl that keeps its shapes and connections.</summary>
    public class RadDiagram : ItemsControl, IGraphInternal
    {
        private readonly List<IShape> shapes = new List<IShape>();
        private readonly List<IConnection> connections = new List<IConnection>();
        // One container per item: an item that leaves the source and comes back (undo, redo) gets its container again.
        private readonly Dictionary<object, IShape> containers = new Dictionary<object, IShape>();
        private object graphSource;

        public RadDiagram()
        {
            var canvas = new FrameworkElementFactory(typeof(Canvas));
            canvas.AddHandler(LoadedEvent, new RoutedEventHandler((s, e) => { itemsHost = (Panel)s; UpdateView(); }));
            ItemsPanel = new ItemsPanelTemplate(canvas);
            // A background makes the empty surface hit-testable, so clicks, DragOver and Drop beside the shapes reach the diagram.
            Background = Brushes.Transparent;
            ClipToBounds = true;
            ServiceLocator = new ServiceLocator();
            ServiceLocator.Register<IToolService>(new ToolService(this, ServiceLocator));
            RoutingService = new RoutingService();
        }

        public ServiceLocator ServiceLocator { get; private set; }
        public DiagramContainerGenerator ContainerGenerator => new DiagramContainerGenerator(this);
        public RoutingService RoutingService { get; private set; }
        public IEnumerable<IShape> Shapes => shapes;
        public IEnumerable<IConnection> Connections => connections;
        private Panel itemsHost;
        private Point position;

        /// <summary>The diagram point shown at the top left corner; the items are moved to match.</summary>
        public Point Position
        {
            get { return position; }
            set { position = value; UpdateView(); }
        }
        public new bool IsMouseCaptured { get; set; }
        public RectSelectionMode RectSelectionMode { get; set; }
        public MouseTool ActiveTool { get; set; }
        /// <summary>The part of the diagram that is shown.</summary>
        public Rect Viewport => new Rect(Position, new Size(ActualWidth / Zoom, ActualHeight / Zoom));
        public double Zoom { get; set; } = 1;

        private void UpdateView()
        {
            if (itemsHost != null)
                itemsHost.RenderTransform = new MatrixTransform(Zoom, 0, 0, Zoom, -Position.X * Zoom, -Position.Y * Zoom);
        }

        /// <summary>The first selected item's content; setting it selects only the item holding that content.</summary>
        public object SelectedItem
        {
            get { return SelectedItems.FirstOrDefault(); }
            set
            {
                foreach (var item in this.DiagramItems())
                    item.IsSelected = value != null && (item.Content == value || item == value);
            }
        }
        public IEnumerable<object> SelectedItems =>
            this.DiagramItems().Where(i => i.IsSelected).Select(i => i.Content ?? i);

        public event EventHandler GraphSourceChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        public event RoutedEventHandler DiagramLayoutComplete;

        /// <summary>The graph source: each node gets a shape container, each link a connection; kept in step with its collections.</summary>
        public object GraphSource
        {
            get { return graphSource; }
            set
            {
                var old = graphSource as IGraphSource;
                if (old != null)
                {
                    ((INotifyCollectionChanged)old.Items).CollectionChanged -= OnGraphSourceCollectionChanged;
                    ((INotifyCollectionChanged)old.Links).CollectionChanged -= OnGraphSourceCollectionChanged;
                }
                graphSource = value;
                shapes.Clear();
                connections.Clear();
                containers.Clear();
                Items.Clear();
                var source = value as IGraphSource;
                if (source != null)
                {
                    ((INotifyCollectionChanged)source.Items).CollectionChanged += OnGraphSourceCollectionChanged;
                    ((INotifyCollectionChanged)source.Links).CollectionChanged += OnGraphSourceCollectionChanged;
                    SyncWithGraphSource();
                }
                GraphSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnGraphSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncWithGraphSource();
        }

        /// <summary>Drops containers whose item left the source and makes containers for new items (one per item, kept for its return).</summary>
        private void SyncWithGraphSource()
        {
            var source = (IGraphSource)graphSource;
            var nodes = source.Items.Cast<object>().ToList();
            var links = source.Links.Cast<ILinkViewModel>().ToList();
            // Sets, so that one change to a large graph is not a list search per item.
            var nodeSet = new HashSet<object>(nodes);
            var linkSet = new HashSet<object>(links);
            foreach (var connection in connections.Where(c => !linkSet.Contains(c.Content)).ToList())
            {
                connections.Remove(connection);
                Items.Remove(connection);
            }
            foreach (var shape in shapes.Where(s => !nodeSet.Contains(s.Content)).ToList())
            {
                shapes.Remove(shape);
                Items.Remove(shape);
            }
            var shown = new HashSet<object>(shapes.Select(s => s.Content), ReferenceEqualityComparer.Instance);
            foreach (var node in nodes.Where(n => !shown.Contains(n)).ToList())
            {
                IShape shape;
                if (!containers.TryGetValue(node, out shape))
                {
                    shape = GetShapeContainerForItemOverride(node);
                    if (shape == null) continue;
                    containers[node] = shape;
                }
                shape.Content = node;
                var item = shape as RadDiagramShapeBase;
                if (item != null) item.Graph = this;
                item?.BindTo(node);
                shapes.Add(shape);
                Items.Add(shape);
            }
            var byContent = new Dictionary<object, IShape>(ReferenceEqualityComparer.Instance);
            foreach (var shape in shapes)
                byContent.TryAdd(shape.Content, shape);
            var drawn = new HashSet<object>(connections.Select(c => c.Content), ReferenceEqualityComparer.Instance);
            foreach (var link in links)
            {
                if (!drawn.Add(link)) continue;
                var connection = new RadDiagramConnection
                {
                    Content = link,
                    Source = link.Source == null ? null : byContent.GetValueOrDefault(link.Source),
                    Target = link.Target == null ? null : byContent.GetValueOrDefault(link.Target)
                };
                connections.Add(connection);
                Items.Add(connection);
                connection.BindTo(link);
            }
        }

        public bool PublishDiagramEvent(DiagramEvent diagramEvent, EventArgs args) => false;

        private bool deselecting;

        /// <summary>Clears every item's selection (and so its graph source item's), then raises SelectionChanged once.</summary>
        public void DeselectAll()
        {
            var removed = SelectedItems.ToList();
            deselecting = true;
            try
            {
                foreach (var item in this.DiagramItems())
                    item.IsSelected = false;
            }
            finally
            {
                deselecting = false;
            }
            if (removed.Count > 0)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, new List<object>()));
        }

        internal void OnItemSelectionChanged(RadDiagramItem item, bool isSelected)
        {
            if (deselecting) return;
            var changed = new List<object> { item.Content ?? item };
            var none = new List<object>();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, isSelected ? none : changed, isSelected ? changed : none));
        }

        /// <summary>A click on the empty surface clears the selection.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DeselectAll();
            Focus();
        }

        public Point GetTransformedPoint(Point point) => new Point(point.X / Zoom + Position.X, point.Y / Zoom + Position.Y);

        public void UpdateRectSelection(Rect rect)
        {
        }

        public void BringIntoView(Rect rect, bool animate)
        {
            Position = rect.Location;
        }

        /// <summary>Brings the bounds of all shapes into view.</summary>
        public void AutoFit()
        {
            var bounds = Rect.Empty;
            foreach (var shape in shapes)
                bounds.Union(shape.Bounds);
            if (!bounds.IsEmpty)
                BringIntoView(bounds, false);
        }

        /// <summary>
        /// A plain tree layout from the settings' roots (kept where they are): each visible child one level further
        /// along the tree's direction, siblings side by side, a parent centred on its children. Then DiagramLayoutComplete.
        /// </summary>
        public void Layout(LayoutType type, object settings)
        {
            var tree = settings as TreeLayoutSettings;
            if (tree != null)
            {
                var visited = new List<RadDiagramItem>();
                foreach (var root in tree.Roots.OfType<RadDiagramItem>())
                {
                    Point start = root.Position;
                    int first = visited.Count;
                    PlaceTree(root, 0, 0, tree, visited);
                    // The root stays where it was; its subtree moves with it.
                    Vector offset = start - root.Position;
                    foreach (var shape in visited.Skip(first))
                        shape.Position += offset;
                }
            }
            DiagramLayoutComplete?.Invoke(this, new RoutedEventArgs());
        }

        private static bool IsVertical(TreeLayoutSettings tree) => tree.TreeLayoutType == TreeLayoutType.TreeDown || tree.TreeLayoutType == TreeLayoutType.TreeUp || tree.TreeLayoutType == TreeLayoutType.TipOverTree;

        private static Size Measured(UIElement item)
        {
            item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return item.DesiredSize;
        }

        /// <summary>Places a shape with its near edge (facing its parent) at edge and its subtree from crossStart on; returns where the subtree ends across.</summary>
        private double PlaceTree(RadDiagramItem shape, double edge, double crossStart, TreeLayoutSettings tree, List<RadDiagramItem> visited)
        {
            visited.Add(shape);
            bool vertical = IsVertical(tree);
            bool reverse = tree.TreeLayoutType == TreeLayoutType.TreeLeft || tree.TreeLayoutType == TreeLayoutType.TreeUp;
            double mainSeparation = vertical ? tree.VerticalSeparation : tree.HorizontalSeparation;
            double crossSeparation = vertical ? tree.HorizontalSeparation : tree.VerticalSeparation;
            Size size = Measured(shape);
            double mainLength = vertical ? size.Height : size.Width, crossLength = vertical ? size.Width : size.Height;
            double main = reverse ? edge - mainLength : edge;
            double childEdge = reverse ? main - mainSeparation : main + mainLength + mainSeparation;
            var children = connections.Where(c => c.Source == shape).Select(c => c.Target).OfType<RadDiagramItem>()
                .Where(t => t.Visibility == Visibility.Visible && !visited.Contains(t)).Distinct().ToList();
            double cross = crossStart, end = crossStart + crossLength;
            if (children.Count > 0)
            {
                foreach (var child in children)
                    cross = PlaceTree(child, childEdge, cross, tree, visited) + crossSeparation;
                double childrenEnd = cross - crossSeparation;
                cross = Math.Max(crossStart, (crossStart + childrenEnd - crossLength) / 2);
                end = Math.Max(childrenEnd, cross + crossLength);
            }
            shape.Position = vertical ? new Point(cross, main) : new Point(main, cross);
            return end;
        }

        protected virtual void OnKeyDownHandled(object sender, KeyEventArgs e)
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            OnKeyDownHandled(this, e);
        }

        protected virtual IShape GetShapeContainerForItemOverride(object item)
        {
            return new RadDiagramShape();
        }
    }

    /// <summary>Finds the container (shape or connection) made for a graph source item.</summary>
    public class DiagramContainerGenerator
    {
        private readonly RadDiagram diagram;

        internal DiagramContainerGenerator(RadDiagram diagram)
        {
            this.diagram = diagram;
        }

        public object ContainerFromItem(object item)
        {
            return diagram.DiagramItems().FirstOrDefault(c => c == item || c.Content == item);
        }
    }
}
