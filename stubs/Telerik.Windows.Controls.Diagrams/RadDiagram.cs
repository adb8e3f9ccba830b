// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Diagrams): the diagram control and its shapes, connections and connectors. No rendering engine: items are kept, bound to their graph source items (selection, visibility, position) and selected by click; nothing is laid out or routed.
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
        private object graphSource;

        public RadDiagram()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
            ServiceLocator = new ServiceLocator();
            ServiceLocator.Register<IToolService>(new ToolService(this, ServiceLocator));
            RoutingService = new RoutingService();
        }

        public ServiceLocator ServiceLocator { get; private set; }
        public DiagramContainerGenerator ContainerGenerator => new DiagramContainerGenerator(this);
        public RoutingService RoutingService { get; private set; }
        public IEnumerable<IShape> Shapes => shapes;
        public IEnumerable<IConnection> Connections => connections;
        public Point Position { get; set; }
        public new bool IsMouseCaptured { get; set; }
        public RectSelectionMode RectSelectionMode { get; set; }
        public MouseTool ActiveTool { get; set; }
        public Rect Viewport { get; private set; }
        public double Zoom { get; set; } = 1;

        /// <summary>The first selected item's content; setting it selects only the item holding that content.</summary>
        public object SelectedItem
        {
            get { return SelectedItems.FirstOrDefault(); }
            set
            {
                foreach (var item in shapes.Concat<IDiagramItem>(connections))
                    item.IsSelected = value != null && (item.Content == value || item == value);
            }
        }
        public IEnumerable<object> SelectedItems =>
            shapes.Concat<IDiagramItem>(connections).Where(i => i.IsSelected).Select(i => i.Content ?? i);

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

        /// <summary>Drops containers whose item left the source and makes containers for new items (one per item).</summary>
        private void SyncWithGraphSource()
        {
            var source = (IGraphSource)graphSource;
            var nodes = source.Items.Cast<object>().ToList();
            var links = source.Links.Cast<ILinkViewModel>().ToList();
            foreach (var connection in connections.Where(c => !links.Contains(c.Content)).ToList())
            {
                connections.Remove(connection);
                Items.Remove(connection);
            }
            foreach (var shape in shapes.Where(s => !nodes.Contains(s.Content)).ToList())
            {
                shapes.Remove(shape);
                Items.Remove(shape);
            }
            foreach (var node in nodes.Where(n => !shapes.Any(s => s.Content == n)).ToList())
            {
                var shape = GetShapeContainerForItemOverride(node);
                if (shape == null) continue;
                shape.Content = node;
                var item = shape as RadDiagramShapeBase;
                if (item != null) item.Graph = this;
                item?.BindTo(node);
                shapes.Add(shape);
                Items.Add(shape);
            }
            foreach (var link in links.Where(l => !connections.Any(c => c.Content == l)))
            {
                var connection = new RadDiagramConnection
                {
                    Content = link,
                    Source = shapes.FirstOrDefault(s => s.Content == link.Source),
                    Target = shapes.FirstOrDefault(s => s.Content == link.Target)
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
                foreach (var item in shapes.Concat<IDiagramItem>(connections))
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
            Viewport = rect;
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

        /// <summary>No layout engine: raises DiagramLayoutComplete with the positions left as they are.</summary>
        public void Layout(LayoutType type, object settings)
        {
            DiagramLayoutComplete?.Invoke(this, new RoutedEventArgs());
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
            return diagram.Shapes.Cast<IDiagramItem>().Concat(diagram.Connections).FirstOrDefault(c => c == item || c.Content == item);
        }
    }
}
