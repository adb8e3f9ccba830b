/*
 * Extends a Telerik RadDiagram to show an org chart as a tree of node shapes. It lets the user
 * move the selection between shapes with the arrow keys, with each arrow's meaning chosen by the
 * tree orientation, and scrolls the view so the chosen shape stays visible. When the diagram
 * creates a container for each item, the shape and its view model are recorded by Id; these two
 * maps are shared by navigation, outline measuring and layout. The graph source is attached in
 * GraphSourceChanged, before shapes are registered. SetLayout then stores tree settings and
 * rebuilds connectors per orientation, and the layout-complete handler re-centres children and
 * refreshes the source. Key bindings and command bindings can be supplied through dependency
 * properties and are swapped out as a tracked set each time they change.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.IconResource;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using EvroNix.AttachFileManage;
using EvroNix.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RelationshipDepict.Interface;
using EvroNix.DataSynchronization;
using EvroNix.Windows;
using EvroNix.Schedules.ReadOnly;
using Miverio.IA.LogService.LogLocal;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// OrgChartDiagram.xaml 的交互逻辑
    /// </summary>
    public partial class OrgChartDiagram : RadDiagram
    {
        /// <summary>
        /// Bindable switch between panning and pointing, default false; its change callback writes
        /// ActiveTool, so binding it is enough to change the mouse mode.
        /// </summary>
        public static readonly DependencyProperty IsPanActiveProperty =
       DependencyProperty.Register("IsPanActive", typeof(bool), typeof(OrgChartDiagram), new PropertyMetadata(false, IsPanActiveChanged));
        public bool IsPanActive
        {
            get { return (bool)GetValue(IsPanActiveProperty); }
            set { SetValue(IsPanActiveProperty, value); }
        }

        /// <summary>
        /// True selects MouseTool.PanTool and false selects MouseTool.PointerTool; no other tool is
        /// ever set from here.
        /// </summary>
        private static void IsPanActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OrgChartDiagram diagram = d as OrgChartDiagram;
            if ((bool)e.NewValue)
            {
                diagram.ActiveTool = MouseTool.PanTool;
            }
            else
            {
                diagram.ActiveTool = MouseTool.PointerTool;
            }
        }

        /// <summary>
        /// Bindable list of key bindings described as data; each InputBindingModel becomes a
        /// KeyBinding whose command and parameter are bound by path to the model's Source object.
        /// </summary>
        public static readonly DependencyProperty InputModelsProperty =
        DependencyProperty.Register("InputModels", typeof(List<InputBindingModel>), typeof(OrgChartDiagram), new PropertyMetadata(null, InputModelsChanged));
        public List<InputBindingModel> InputModels
        {
            get { return (List<InputBindingModel>)GetValue(InputModelsProperty); }
            set { SetValue(InputModelsProperty, value); }
        }
        private static void InputModelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OrgChartDiagram diagram = d as OrgChartDiagram;
            List<InputBindingModel> models = e.NewValue as List<InputBindingModel>;
            // Only the KeyBindings this callback added earlier, tracked in CustomKeyBindings, are
            // removed, so bindings added by XAML or by CommandBindingSourceChanged survive a new
            // list.
            foreach (var item in diagram.CustomKeyBindings)
            {
                diagram.InputBindings.Remove(item);
            }
            diagram.CustomKeyBindings.Clear();
            // A null list just leaves the diagram with no custom key bindings after the removal
            // above.
            if (models != null)
            {
                foreach (var item in models)
                {
                    KeyBinding keyBinding = new KeyBinding()
                    {
                        Key = item.Key,
                        Modifiers = item.Modifiers
                    };
                    diagram.InputBindings.Add(keyBinding);
                    diagram.CustomKeyBindings.Add(keyBinding);
                    // The command is bound one-way by path rather than copied, so if the property
                    // on Source later returns a different command the key binding follows it.
                    var binding = new Binding();
                    binding.Mode = BindingMode.OneWay;
                    binding.Path = new PropertyPath(item.CommandPropertyPath);
                    binding.Source = item.Source;
                    BindingOperations.SetBinding(keyBinding, KeyBinding.CommandProperty, binding);
                    // The parameter binding is only made when a path is given; otherwise
                    // CommandParameter stays unset.
                    if (!string.IsNullOrEmpty(item.ParamPropertyPath))
                    {
                        binding = new Binding();
                        binding.Mode = BindingMode.OneWay;
                        binding.Path = new PropertyPath(item.ParamPropertyPath);
                        binding.Source = item.Source;
                        BindingOperations.SetBinding(keyBinding, KeyBinding.CommandParameterProperty, binding);
                    }
                }
            }
        }

        /// <summary>
        /// Keyboard entry point: modifier and whitespace keys return without reaching the base
        /// handler, arrows move the selection, and any other unmodified key except Enter and Delete
        /// puts the selected node into edit mode before base handling runs.
        /// </summary>
        protected override void OnKeyDownHandled(object sender, KeyEventArgs e)
        {
            OrgTeamViewModel curentItem = SelectedItem as OrgTeamViewModel;
            // These keys return before the base handler, so on their own they neither start
            // editing nor trigger the diagram's default key handling.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.LeftShift || e.Key == Key.RightShift || e.Key == Key.CapsLock || e.Key == Key.LWin || e.Key == Key.RWin || e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.System || e.Key == Key.Space || e.Key == Key.Tab)
            {
                return;
            }
            if (e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Left)
            {
                // While the node is being edited the arrow is left unhandled, so the editor can
                // use it to move its caret.
                if (curentItem != null && curentItem.IsInEditMode)
                { return; }
                SelectNextShape(e.Key);
                e.Handled = true;
                return;
            }
            // Example: pressing A with no modifiers on a selected node that is not editing sets
            // IsInEditMode to true, and the key then goes on to the base handler; Shift+A does not
            // start editing because Modifiers is not None.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key != Key.Enter && e.Key != Key.Delete && curentItem != null && !curentItem.IsInEditMode)
            {
                curentItem.IsInEditMode = true;
            }
            base.OnKeyDownHandled(sender, e);
        }
        /// <summary>
        /// With a selected node, asks GetNextShape for the neighbour in the arrow's direction and
        /// selects and scrolls to its shape; with no selection it selects SubjectShape, the level-0
        /// shape, so the first arrow press always lands on the root.
        /// </summary>
        private void SelectNextShape(Key key)
        {
            var currentItem = this.SelectedItem as OrgTeamViewModel;
            if (currentItem != null)
            {
                var newItem = GetNextShape(currentItem, key);
                if (newItem != null)
                {

                    // The neighbour's shape is found by Id in shapeDic, which
                    // GetShapeContainerForItemOverride fills.
                    NodeShapeBase shapeNext = GetShape(newItem.Id);
                    shapeNext.SetSingSeleced();
                    ViewFouseShape(shapeNext);
                }
            }
            else
            {
                SubjectShape.SetSingSeleced();
            }
        }
        /// <summary>
        /// Dispatches to one helper per arrow; the helpers read Source.LayoutType, so what "up"
        /// means depends on the tree orientation, and any other key yields null.
        /// </summary>
        private OrgTeamViewModel GetNextShape(OrgTeamViewModel curentItem, Key key)
        {
            if (key == Key.Up)//up
            {
                return KeyUp_ToChangeSelected(curentItem);
            }
            if (key == Key.Left)//left
            {
                return KeyLeft_ToChangeSelected(curentItem);
            }
            if (key == Key.Right)//Right
            {
                return KeyRight_ToChangeSelected(curentItem);
            }
            if (key == Key.Down)//Down
            {
                return KeyDown_ToChangeSelected(curentItem);
            }
            return null;
        }

        /// <summary>
        /// Up arrow: in TreeDown the parent is above, in TreeUp the first child is above, and in
        /// the horizontal layouts it is the previous sibling or, failing that, the nearest shape
        /// above at the same depth; other layout types, such as TipOverTree, return null.
        /// </summary>
        private OrgTeamViewModel KeyUp_ToChangeSelected(OrgTeamViewModel curentItem)
        {
            OrgTeamViewModel retVm = null;
            switch (Source.LayoutType)
            {
                case TreeLayoutType.TreeDown:
                    retVm = curentItem.ParentNode;
                    break;
                case TreeLayoutType.TreeRight:
                case TreeLayoutType.TreeLeft:
                    retVm = curentItem.GetBrotherToUp();
                    if (retVm == null)
                    {
                        // Fallback when there is no sibling above: gathers the shapes of every
                        // item at the same Depth across all parents, skipping items that have no
                        // registered shape.
                        List<OrgTeamViewModel> brotherList = this.Source.InternalItems.Where(T => T.Depth == curentItem.Depth).ToList();
                        NodeShapeBase cshape = GetShape(curentItem.Id);
                        NodeShapeBase compareShape = null;
                        List<NodeShapeBase> shapeList = new List<NodeShapeBase>();
                        foreach (var item in brotherList)
                        {
                            compareShape = GetShape(item.Id);
                            if (compareShape == null)
                            {
                                continue;
                            }
                            shapeList.Add(compareShape);
                        }
                        // Sorted by bottom edge, the last one still above the current shape is the
                        // nearest. Example: current bottom Y 300, others at 100, 220 and 400 gives
                        // the shape at 220.
                        var lastShape = shapeList.OrderBy(T => T.Bounds.BottomLeft.Y).LastOrDefault(T => T.Bounds.BottomLeft.Y < cshape.Bounds.BottomLeft.Y);
                        retVm = lastShape?.Content as OrgTeamViewModel;
                    }
                    break;
                case TreeLayoutType.TreeUp:
                    retVm = curentItem.Children.FirstOrDefault() as OrgTeamViewModel;
                    break;
            }
            return retVm;
        }
        /// <summary>
        /// Down arrow mirrors KeyUp: TreeDown goes to a child, TreeUp to the parent, and horizontal
        /// layouts to the next sibling or the nearest shape below at the same depth.
        /// </summary>
        private OrgTeamViewModel KeyDown_ToChangeSelected(OrgTeamViewModel curentItem)
        {
            OrgTeamViewModel retVm = null;
            switch (Source.LayoutType)
            {
                case TreeLayoutType.TreeDown:
                    // Children are ordered by Sort here, whereas the TreeUp case in KeyUp takes
                    // the first child in collection order.
                    retVm = curentItem.Children.Cast<OrgTeamViewModel>().OrderBy(T => T.Sort).FirstOrDefault();
                    break;
                case TreeLayoutType.TreeRight:
                case TreeLayoutType.TreeLeft:
                    retVm = curentItem.GetBrotherToNext();
                    if (retVm == null)
                    {
                        List<OrgTeamViewModel> brotherList = this.Source.InternalItems.Where(T => T.Depth == curentItem.Depth).ToList();
                        NodeShapeBase cshape = GetShape(curentItem.Id);
                        NodeShapeBase compareShape = null;
                        List<NodeShapeBase> shapeList = new List<NodeShapeBase>();
                        foreach (var item in brotherList)
                        {
                            compareShape = GetShape(item.Id);
                            if (compareShape == null)
                            {
                                continue;
                            }
                            shapeList.Add(compareShape);
                        }
                        // The first shape whose bottom edge is below the current one is the
                        // nearest. Example: current 300, candidates 100, 220, 400 and 520 gives
                        // the shape at 400.
                        var firstShape = shapeList.OrderBy(T => T.Bounds.BottomLeft.Y).FirstOrDefault(T => T.Bounds.BottomLeft.Y > cshape.Bounds.BottomLeft.Y);
                        retVm = firstShape?.Content as OrgTeamViewModel;
                    }
                    break;
                case TreeLayoutType.TreeUp:
                    retVm = curentItem.ParentNode;
                    break;
            }
            return retVm;
        }
        /// <summary>
        /// Left arrow: TreeRight grows to the right, so the parent is on the left; TreeLeft grows
        /// leftward, so the first child is on the left; vertical layouts use the previous sibling
        /// or the nearest same-depth shape to the left.
        /// </summary>
        private OrgTeamViewModel KeyLeft_ToChangeSelected(OrgTeamViewModel curentItem)
        {
            OrgTeamViewModel retVm = null;
            switch (Source.LayoutType)
            {
                case TreeLayoutType.TreeRight:
                    retVm = curentItem.ParentNode;
                    break;
                case TreeLayoutType.TreeLeft:
                    // An empty or null Children collection leaves the result null, so the
                    // selection stays put.
                    if (curentItem.Children != null && curentItem.Children.Count > 0)
                    {
                        retVm = curentItem.Children.FirstOrDefault() as OrgTeamViewModel;
                    }
                    break;
                case TreeLayoutType.TreeUp:
                case TreeLayoutType.TreeDown:
                    retVm = curentItem.GetBrotherToUp();
                    if (retVm == null)
                    {
                        List<OrgTeamViewModel> brotherList = this.Source.InternalItems.Where(T => T.Depth == curentItem.Depth).ToList();
                        NodeShapeBase cshape = GetShape(curentItem.Id);
                        NodeShapeBase compareShape = null;
                        List<NodeShapeBase> shapeList = new List<NodeShapeBase>();
                        foreach (var item in brotherList)
                        {
                            compareShape = GetShape(item.Id);
                            if (compareShape == null)
                            {
                                continue;
                            }
                            shapeList.Add(compareShape);
                        }
                        // Compares left edges. Example: current X 500, others at 100, 320 and 700
                        // gives the shape at 320, the closest one to the left.
                        var lastShape = shapeList.OrderBy(T => T.Bounds.TopLeft.X).LastOrDefault(T => T.Bounds.TopLeft.X < cshape.Bounds.TopLeft.X);
                        retVm = lastShape?.Content as OrgTeamViewModel;
                    }
                    break;
            }
            return retVm;
        }
        /// <summary>
        /// Right arrow mirrors KeyLeft: first child in TreeRight, parent in TreeLeft, and in
        /// vertical layouts the next sibling or the nearest same-depth shape to the right.
        /// </summary>
        private OrgTeamViewModel KeyRight_ToChangeSelected(OrgTeamViewModel curentItem)
        {
            OrgTeamViewModel retVm = null;
            switch (Source.LayoutType)
            {
                case TreeLayoutType.TreeRight:
                    retVm = curentItem.Children.FirstOrDefault() as OrgTeamViewModel;
                    break;
                case TreeLayoutType.TreeLeft:
                    if (curentItem.ParentNode != null)
                    {
                        retVm = curentItem.ParentNode;
                    }
                    break;
                case TreeLayoutType.TreeUp:
                case TreeLayoutType.TreeDown:
                    retVm = curentItem.GetBrotherToNext();
                    if (retVm == null)
                    {
                        List<OrgTeamViewModel> brotherList = this.Source.InternalItems.Where(T => T.Depth == curentItem.Depth).ToList();
                        NodeShapeBase cshape = GetShape(curentItem.Id);
                        NodeShapeBase compareShape = null;
                        List<NodeShapeBase> shapeList = new List<NodeShapeBase>();
                        foreach (var item in brotherList)
                        {
                            compareShape = GetShape(item.Id);
                            if (compareShape == null)
                            {
                                continue;
                            }
                            shapeList.Add(compareShape);
                        }
                        // The first left edge greater than the current one is the nearest to the
                        // right. Example: current 500, candidates 320, 700 and 900 gives 700.
                        var firstShape = shapeList.OrderBy(T => T.Bounds.TopLeft.X).FirstOrDefault(T => T.Bounds.TopLeft.X > cshape.Bounds.TopLeft.X);
                        retVm = firstShape?.Content as OrgTeamViewModel;
                    }
                    break;
            }
            return retVm;
        }
        /// <summary>
        /// Maps from item Id to shape and to view model, filled together in
        /// GetShapeContainerForItemOverride and emptied in ClearProperty; GetShape and GetShapeVm
        /// read them.
        /// </summary>
        private Dictionary<string, NodeShapeBase> shapeDic = new Dictionary<string, NodeShapeBase>();
        private Dictionary<string, OrgTeamViewModel> shapeVmDic = new Dictionary<string, OrgTeamViewModel>();
        /// <summary>
        /// Last settings given to UpdateLayoutSetting; EnsureConnectors and the layout-complete
        /// handler read it, so a layout must have been set up before either runs.
        /// </summary>
        private TreeLayoutSettings treeLayoutSettings;
        private OrgTreeRouter router;
        /// <summary>
        /// Connector templates per tree orientation, built by PopulateConnectorCollections in the
        /// constructor and again in ClearProperty.
        /// </summary>
        private Dictionary<TreeLayoutType, List<ConnectorDescription>> layoutTypeBasedConnectors;
        /// <summary>
        /// Assigned only in DiagramBase_GraphSourceChanged and cleared by ClearProperty; navigation
        /// and outline code read LayoutType and InternalItems from it.
        /// </summary>
        public DiagramGraphSource Source { get; private set; }
        public ToolService ToolService { get; private set; }
        public HitTestService HitTestService { get; private set; }
        /// <summary>
        /// KeyBindings created from InputModels, kept so the next change can remove exactly these
        /// from InputBindings.
        /// </summary>
        List<KeyBinding> CustomKeyBindings = new List<KeyBinding>();
        /// <summary>
        /// Each supplied CommandBinding paired with the KeyBindings made from its command's
        /// gestures, so they can be removed together.
        /// </summary>
        Dictionary<CommandBinding, List<KeyBinding>> CustomCommandBindings = new Dictionary<CommandBinding, List<KeyBinding>>();
        /// <summary>
        /// Subject shape position seen by the previous ViewFouseShape call; the difference from the
        /// current position is used to pan the view along when the root moves.
        /// </summary>
        private System.Windows.Point lastViewSubjectPostion = new Point();

        /// <summary>
        /// Bindable list of CommandBindings; DiagramBase_GraphSourceChanged binds it to the graph
        /// source's CommandBindingModels.
        /// </summary>
        public static readonly DependencyProperty CommandBindingSourceProperty =
        DependencyProperty.Register("CommandBindingSource", typeof(List<CommandBinding>), typeof(OrgChartDiagram), new PropertyMetadata(null, CommandBindingSourceChanged));
        public List<CommandBinding> CommandBindingSource
        {
            get { return (List<CommandBinding>)GetValue(CommandBindingSourceProperty); }
            set { SetValue(CommandBindingSourceProperty, value); }
        }
        /// <summary>
        /// Clears every entry in CommandBindings, not only earlier custom ones, and removes the
        /// gesture key bindings made last time, then installs the new list.
        /// </summary>
        private static void CommandBindingSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OrgChartDiagram diagram = d as OrgChartDiagram;
            diagram.CommandBindings.Clear();
            foreach (var item in diagram.CustomCommandBindings.SelectMany(T => T.Value))
            {
                diagram.InputBindings.Remove(item);
            }
            diagram.CustomCommandBindings.Clear();
            if (e.NewValue != null)
            {
                foreach (var item in e.NewValue as List<CommandBinding>)
                {
                    diagram.CommandBindings.Add(item);
                    diagram.CustomCommandBindings.Add(item, new List<KeyBinding>());
                    RoutedCommand tmpCommand = item.Command as RoutedCommand;
                    if (tmpCommand != null && tmpCommand.InputGestures != null)
                    {
                        foreach (KeyGesture keyGesture in tmpCommand.InputGestures)
                        {
                            // Each key gesture of a RoutedCommand becomes an explicit KeyBinding
                            // on the diagram and is recorded under its CommandBinding for later
                            // removal.
                            KeyBinding tmpBinding = new KeyBinding(tmpCommand, keyGesture);
                            diagram.InputBindings.Add(tmpBinding);
                            diagram.CustomCommandBindings[item].Add(tmpBinding);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The zoom limits are set through the DiagramConstants type rather than this instance, so
        /// they are not tied to this diagram alone.
        /// </summary>
        public OrgChartDiagram()
        {
            InitializeComponent();
            DiagramConstants.ZoomScaleFactor = 1.18;
            DiagramConstants.MaximumZoom = 4.20d;
            DiagramConstants.MinimumZoom = 0.1d;
            // Connector templates are built before any layout, because EnsureConnectors indexes
            // the dictionary by layout type.
            PopulateConnectorCollections();
            GraphSourceChanged += DiagramBase_GraphSourceChanged;
            this.DiagramLayoutComplete += OrgChartDiagram_DiagramLayoutComplete;
            this.MouseEnter += this.OrgChartDiagram_MouseEnter;
            // The tool service comes from the diagram's ServiceLocator, and the tool at index 4 of
            // its list is replaced with HPanningTool.
            ToolService = ServiceLocator.GetService<IToolService>() as ToolService;
            ToolService.ToolList[4] = new HPanningTool();

            // A HitTestService bound to this diagram is registered, so GetHitTestShape and the
            // service locator use the same instance.
            this.HitTestService = new HitTestService(this);
            this.ServiceLocator.Register<IHitTestService>(this.HitTestService);
        }
        /// <summary>
        /// When exactly one item is selected and it is not editing, keyboard focus moves to its
        /// shape and the node enters edit mode.
        /// </summary>
        private void OrgChartDiagram_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.SelectedItems.Count() == 1)
            {
                OrgTeamViewModel curentItem = SelectedItem as OrgTeamViewModel;
                if (curentItem != null && !curentItem.IsInEditMode)
                {
                    NodeShapeBase shape = this.GetShape(curentItem.Id);
                    FocusManager.SetFocusedElement(this, shape);
                    Keyboard.Focus(shape);
                    curentItem.IsInEditMode = true;
                }
            }
        }
        /// <summary>
        /// Pointer position at right-button press and a pressed flag; the button-up override
        /// compares against them to tell a drag from a click.
        /// </summary>
        Point point;
        bool isDrag;

        private void OrgChartDiagram_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 为了解决事件冲突
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // The press point is stored for the button-up drag check before anything else can
            // return.
            point = e.GetPosition(this);
            isDrag = true;
            NodeShapeBase item = GetHitTestShape(point);
            // Logical focus inside this focus scope is set to the diagram itself before deciding
            // what was hit.
            FocusManager.SetFocusedElement(this, this);
            // Empty space or a collapsed shape clears the selection and feeds the press straight
            // to the tool service in diagram coordinates, skipping the base handler.
            if (item == null || item.Visibility == Visibility.Collapsed)
            {
                this.DeselectAll();
                Point transFormPoint = this.GetTransformedPoint(point);
                ToolService.MouseDown(new PointerArgs(point, transFormPoint, false));
                return;
            }
            // A shape that is already selected returns at once, so right-clicking one of several
            // selected shapes keeps the whole selection.
            if (item.IsSelected)
            {
                return;
            }
            if (item != null)
            {
                NodeShapeBase edgeShape = item as NodeShapeBase;
                if (edgeShape.Visibility == Visibility.Visible)
                {
                    edgeShape.SetSingSeleced();
                }
            }
            base.OnMouseRightButtonDown(e);
        }
        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);
            // Handled is true only when the pointer moved since the press and a press was
            // recorded. Example: press at (10,10) and release at (40,12) marks it handled, while a
            // release at (10,10) leaves it unhandled.
            e.Handled = this.point != point && isDrag;
            isDrag = false;
            Point transFormPoint = this.GetTransformedPoint(point);
            // Every mouse-listening tool receives the release. The rectangle selection tool first
            // has its private rectangleTransformed field reset to Rect.Empty by reflection and the
            // drawn rectangle cleared, so no selection box stays from a right-button drag; if the
            // field is not found, only the visual rectangle is cleared.
            foreach (var tool in this.ToolService.ToolList.OfType<IMouseListener>())
            {
                RectangleSelectionTool selectionTool = tool as RectangleSelectionTool;
                if (selectionTool != null)
                {
                    FieldInfo field = selectionTool.GetType().GetField(
                       "rectangleTransformed",
                       BindingFlags.Instance | BindingFlags.NonPublic);

                    if (field != null)
                    {
                        field.SetValue(selectionTool, Rect.Empty);
                    }
                    this.UpdateRectSelection(Rect.Empty);
                }
                tool.MouseUp(new PointerArgs(point, transFormPoint, false));
            }
            // The tool service's pressed state is cleared after all tools have seen the release.
            ToolService.IsMouseDown = false;
            base.OnMouseUp(e);
        }
        /// <summary>
        /// 放开时关闭菜单
        /// </summary>
        private void ContentControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The menu closes only when the popup's data is a ContextMenuItem whose SubChildren is
            // a SubItemContextMenu; other releases leave it open.
            Popup popup = sender as Popup;
            if (popup.DataContext != null)
            {
                ContextMenuItem itemSource = popup.DataContext as ContextMenuItem;
                if (itemSource != null && itemSource.SubChildren is SubItemContextMenu)
                {
                    this.contextMenuControl.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Shape of the level-0 item, set when its container is created; used as the navigation
        /// fallback, the only layout root and the anchor for view panning.
        /// </summary>
        public NodeShapeBase SubjectShape;
        /// <summary>
        /// Scrolls the view toward a shape. If the shape is already visible or is the subject, the
        /// view is only shifted by how far the subject moved since the last call; otherwise each
        /// viewport edge the shape crosses is pushed out by the overlap plus a 20-unit margin.
        /// </summary>
        public void ViewFouseShape(NodeShapeBase shapeBase)
        {
            Rect shapeBaseRect = shapeBase.Bounds;
            OutlineNodeShape outlineshape = shapeBase as OutlineNodeShape;
            if (outlineshape != null)
            {
                // Outline shapes are measured by GetSubjectBound rather than their full Bounds.
                shapeBaseRect = outlineshape.GetSubjectBound;
            }
            else
            {
                // The first time the subject itself is shown while no position is stored, the
                // current position is stored so the shift below is zero.
                if ((shapeBase == SubjectShape) && lastViewSubjectPostion.IsEmpty())
                {
                    lastViewSubjectPostion = SubjectShape.Position;
                }
            }
            var viewport = this.Viewport;
            // Whether a position was stored is captured before the stored value is overwritten,
            // since the early branch depends on the old state.
            bool val = lastViewSubjectPostion.IsEmpty();
            // The offset is computed by Substract from the subject's current and stored positions,
            // and the stored position is refreshed so the next call measures from here.
            Point point1 = SubjectShape.Position.Substract(lastViewSubjectPostion);
            lastViewSubjectPostion = SubjectShape.Position;
            if (viewport.Contains(shapeBaseRect) || (shapeBase == SubjectShape))
            {
                if (!val)
                {
                    viewport = new Rect(Viewport.X, Viewport.Y, Viewport.Width, Viewport.Height);
                    viewport.Offset(point1.X, point1.Y);
                    this.BringIntoView(viewport, false);
                }
                return;
            }
            // Each side is checked in turn against the already moved viewport. Example: viewport
            // Top 100 and shape Top 60 give 40 + 20 = 60, so Y becomes 40 and the shape's top sits
            // 20 below the view's top.
            if (shapeBaseRect.Top < viewport.Top)
            {
                double des = Math.Abs(viewport.Top - shapeBaseRect.Top) + 20;
                viewport = new Rect(viewport.X, viewport.Y - des, viewport.Width, viewport.Height);
            }
            if (shapeBaseRect.Bottom > viewport.Bottom)
            {
                double des = Math.Abs(viewport.Bottom - shapeBaseRect.Bottom) + 20;
                viewport = new Rect(viewport.X, viewport.Y + des, viewport.Width, viewport.Height);
            }
            if (shapeBaseRect.Left < viewport.Left)
            {
                double des = Math.Abs(viewport.Left - shapeBaseRect.Left) + 20;
                viewport = new Rect(viewport.X - des, viewport.Y, viewport.Width, viewport.Height);
            }
            if (shapeBaseRect.Right > viewport.Right)
            {
                double des = Math.Abs(viewport.Right - shapeBaseRect.Right) + 20;
                viewport = new Rect(viewport.X + des, viewport.Y, viewport.Width, viewport.Height);
            }
            this.BringIntoView(viewport, false);

        }
        /// <summary>
        /// A null argument returns before anything changes, keeping the previous settings and
        /// router. Otherwise the settings are stored and a fresh OrgTreeRouter for their
        /// orientation, with outer spacing 13, becomes the router with automatic rerouting off and
        /// no free router.
        /// </summary>
        public void UpdateLayoutSetting(TreeLayoutSettings settings = null)
        {
            if (settings == null)
            {
                return;
            }
            this.treeLayoutSettings = settings;
            this.router = new OrgTreeRouter();
            router.TreeLayoutType = settings.TreeLayoutType;
            router.ConnectionOuterSpacing = 13;
            this.RoutingService.AutoUpdate = false;
            this.RoutingService.Router = this.router;
            this.RoutingService.FreeRouter = null;
        }

        /// <summary>
        /// Builds connector templates for five layout types. Each pair shares a name and relative
        /// point, and in each tree type the connector on the side where children grow is visible
        /// while the opposite one is collapsed.
        /// </summary>
        internal void PopulateConnectorCollections()
        {
            this.layoutTypeBasedConnectors = new Dictionary<TreeLayoutType, List<ConnectorDescription>>();

            ConnectorDescription CenterLeft = new ConnectorDescription("Left", new Point(0, 0.5), -16, -4, Visibility.Visible);
            ConnectorDescription CenterLeftHidden = new ConnectorDescription("Left", new Point(0, 0.5), 0, 0, Visibility.Collapsed);
            ConnectorDescription CenterRight = new ConnectorDescription("Right", new Point(1, 0.5), 9, -4, Visibility.Visible);
            ConnectorDescription CenterRightHidden = new ConnectorDescription("Right", new Point(1, 0.5), 0, 0, Visibility.Collapsed);
            ConnectorDescription CenterTop = new ConnectorDescription("Top", new Point(0.5, 0), -4, -16, Visibility.Visible);
            ConnectorDescription CenterTopHidden = new ConnectorDescription("Top", new Point(0.5, 0), 0, 0, Visibility.Collapsed);
            ConnectorDescription CenterBottom = new ConnectorDescription("Bottom", new Point(0.5, 1), -4, 6, Visibility.Visible);
            ConnectorDescription CenterBottomHidden = new ConnectorDescription("Bottom", new Point(0.5, 1), -4, 6, Visibility.Collapsed);
            ConnectorDescription treeLeftBottom = new ConnectorDescription("TreeLeftBottom", new Point(0.15, 1), -4, 6, Visibility.Collapsed);
            this.layoutTypeBasedConnectors.Add(TreeLayoutType.TreeDown, new List<ConnectorDescription>() { CenterTopHidden, CenterBottom });
            this.layoutTypeBasedConnectors.Add(TreeLayoutType.TreeUp, new List<ConnectorDescription>() { CenterTop, CenterBottomHidden });
            this.layoutTypeBasedConnectors.Add(TreeLayoutType.TreeRight, new List<ConnectorDescription>() { CenterLeftHidden, CenterRight });
            this.layoutTypeBasedConnectors.Add(TreeLayoutType.TreeLeft, new List<ConnectorDescription>() { CenterLeft, CenterRightHidden });
            // TipOverTree carries four connectors, including the collapsed TreeLeftBottom, which
            // EnsureConnectors later reveals on non-root shapes.
            this.layoutTypeBasedConnectors.Add(TreeLayoutType.TipOverTree, new List<ConnectorDescription>() { CenterTopHidden, CenterBottom, treeLeftBottom, CenterLeftHidden });
        }

        /// <summary>
        /// Rebuilds the connectors of every shape from the template list for the current
        /// orientation. A null argument keeps the stored settings, which must already exist, and a
        /// layout type missing from the dictionary makes the indexer throw.
        /// </summary>
        public void EnsureConnectors(TreeLayoutSettings settings = null)
        {
            this.UpdateLayoutSetting(settings);
            this.Shapes.ForEach(delegate (IShape shape)
            {
                // Existing connectors are cleared first, so calling this repeatedly does not pile
                // up duplicates.
                shape.Connectors.Clear();
                if (this.layoutTypeBasedConnectors != null)
                {
                    foreach (ConnectorDescription description in this.layoutTypeBasedConnectors[this.treeLayoutSettings.TreeLayoutType])
                    {
                        RadDiagramConnector item = new RadDiagramConnector
                        {
                            Offset = description.Offset,
                            Name = description.Name,
                            Visibility = description.Visibility,
                        };
                        Canvas.SetLeft(item, description.CanvasLeft);
                        Canvas.SetTop(item, description.CanvasTop);
                        shape.Connectors.Add(item);
                    }
                }
            });

            // In TipOverTree, shapes with an incoming link show only TreeLeftBottom and hide the
            // rest; root shapes keep the template visibilities.
            if (this.treeLayoutSettings.TreeLayoutType == TreeLayoutType.TipOverTree)
            {
                List<IShape> list = this.Shapes.Where<IShape>(x => x.IncomingLinks.Any()).ToList<IShape>();
                list.ForEach(delegate (IShape y)
                {
                    y.Connectors.ForEach(delegate (IConnector con)
                    {
                        var mycon = con as RadDiagramConnector;
                        mycon.Visibility = (mycon.Name == "TreeLeftBottom") ? Visibility.Visible : Visibility.Collapsed;
                    });
                });
            }

        }



        /// <summary>
        /// When the new source is a DiagramGraphSource not yet tied to a diagram,
        /// CommandBindingSource is bound one-way to its CommandBindingModels, the source is tied to
        /// this diagram and stored as Source; a source already tied to a diagram is left alone and
        /// Source keeps its old value.
        /// </summary>
        private void DiagramBase_GraphSourceChanged(object sender, EventArgs e)
        {
            var binding = new Binding();
            DiagramGraphSource graphNew = this.GraphSource as DiagramGraphSource;
            if (graphNew != null)
            {
                if (graphNew.Diagram == null)
                {
                    binding = new Binding();
                    binding.Mode = BindingMode.OneWay;
                    binding.Path = new PropertyPath("CommandBindingModels");
                    binding.Source = graphNew;
                    this.SetBinding(CommandBindingSourceProperty, binding);
                    graphNew.Diagram = this;
                    this.Source = graphNew;
                }
            }
            // The shared _mre signal is set whether or not the new source was attached.
            ThinkMapManualResetEvent._mre.Set();
        }
        /// <summary>
        /// Creates each item's shape via ShapeSelector and, once Source is attached, registers it
        /// by Id; shapes created before then are not registered, so GetShape will not find them.
        /// </summary>
        protected override IShape GetShapeContainerForItemOverride(object item)
        {
            NodeShapeBase shapeTmp = ShapeSelector.GetShape(item);
            if (Source != null && shapeTmp != null)
            {
                OrgTeamViewModel vmTmp = item as OrgTeamViewModel;
                // The level-0 item becomes SubjectShape, and its position seeds the view-panning
                // baseline so the first ViewFouseShape call does not jump.
                if (vmTmp != null && vmTmp.Level == 0)
                {
                    SubjectShape = shapeTmp;
                    lastViewSubjectPostion = SubjectShape.Position;
                }
                // Dictionary.Add throws on a repeated key, so each Id must be unique until
                // ClearProperty empties the maps.
                this.shapeVmDic.Add(vmTmp.Id, vmTmp);
                this.shapeDic.Add(vmTmp.Id, shapeTmp);
            }
            return shapeTmp;
        }
        /// <summary>
        /// Applies settings, makes SubjectShape the single root by clearing earlier roots, rebuilds
        /// connectors with the stored settings and runs the tree layout; any exception is logged
        /// and swallowed.
        /// </summary>
        internal void SetLayout(TreeLayoutSettings settings = null)
        {
            try
            {
                this.UpdateLayoutSetting(settings);
                if (SubjectShape != null)
                {
                    this.treeLayoutSettings.Roots.Clear();
                    this.treeLayoutSettings.Roots.Add(SubjectShape);
                }
                this.EnsureConnectors();
                this.Layout(LayoutType.Tree, this.treeLayoutSettings);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }
        private void OrgChartDiagram_DiagramLayoutComplete(object sender, RoutedEventArgs e)
        {
            // Horizontal trees get their children re-centred vertically on their parents after the
            // layout has placed them.
            if (this.treeLayoutSettings.TreeLayoutType == TreeLayoutType.TreeLeft || this.treeLayoutSettings.TreeLayoutType == TreeLayoutType.TreeRight)
            {
                this.SetChildHorizontal(this.treeLayoutSettings.Roots.Cast<RadDiagramShapeBase>());
            }
            // Every shape is cast to NodeShapeBase here, so each one in Shapes must be that type.
            // Opacity is restored and the view is scrolled to each selected node in Shapes order.
            foreach (NodeShapeBase shape in this.Shapes)
            {
                shape.Opacity = 1;
                var item = shape.Content as OrgTeamViewModel;
                if (item != null)
                {
                    if (item.IsSelected)
                    {
                        ViewFouseShape(shape);
                    }
                }

            }
            foreach (IConnection connect in this.Connections)
            {
                RadDiagramConnection item = connect as RadDiagramConnection;
                if (item != null)
                {
                    item.Opacity = 1;
                }

            }
            // These source refresh calls are skipped when no source is attached, but the busy
            // indicator is closed either way.
            Source?.ResetNodeSort();
            Source?.RestOutlineShapePosition();
            Source?.DataStatistics();
            BusyLoading.CloseBusy();
        }
        /// <summary>
        /// For each root, finds the shapes whose Content is among the root item's Children and
        /// starts the recursive centring from there.
        /// </summary>
        private void SetChildHorizontal(IEnumerable<RadDiagramShapeBase> roots)
        {
            foreach (var shapeRoot in roots)
            {
                var rootItem = shapeRoot.Content as HierarchicalNodeViewModel;
                var childs = this.Shapes.Where(T => rootItem.Children.Contains(T.Content)).Cast<RadDiagramShapeBase>();
                SetChildHorizontal(shapeRoot, childs);
            }
        }
        /// <summary>
        /// A single child is moved so its centre Y matches its parent's, and that shift is added to
        /// the offset passed down; several children are each moved by the inherited offset.
        /// Example: parent centre 200 and only child centre 150 move the child down 50, and its
        /// three children then each move down 50 too.
        /// </summary>
        private void SetChildHorizontal(RadDiagramShapeBase parent, IEnumerable<RadDiagramShapeBase> childs, double offset = 0)
        {
            double parentCenterY = 0;
            double diff = 0;
            if (childs != null && childs.Count() == 1)
            {
                var first = childs.First();
                parentCenterY = parent.ActualBounds.CenterY() - first.ActualBounds.CenterY();
            }
            // diff is the inherited offset plus this level's centring shift, so shifts accumulate
            // down a chain of single children.
            diff = offset + parentCenterY;
            foreach (var shapeNode in childs)
            {
                var shapeItem = shapeNode.Content as HierarchicalNodeViewModel;
                if (childs.Count() == 1)
                {
                    if (parentCenterY != 0)
                    {
                        shapeNode.Position = new Point(shapeNode.Position.X, shapeNode.Position.Y + parentCenterY);
                    }
                }
                else
                {
                    if (diff != 0)
                    {
                        shapeNode.Position = new Point(shapeNode.Position.X, shapeNode.Position.Y + diff);
                    }
                }
                // Recurses into the shapes holding this node's children, passing the accumulated
                // shift.
                var shapes = this.Shapes.Where(T => shapeItem.Children.Contains(T.Content)).Cast<RadDiagramShapeBase>();
                SetChildHorizontal(shapeNode, shapes, diff);
            }

        }
        /// <summary>
        /// Public entry to GetTransformedPoint, converting a point on the control into diagram
        /// coordinates.
        /// </summary>
        public System.Windows.Point GetTransformedPointFrom(System.Windows.Point p)
        {
            return GetTransformedPoint(p);
        }
        /// <summary>
        /// Looks for items within the selection hit radius of the transformed point, keeps shapes,
        /// and returns the top one by ZIndex; null when nothing is near or the top shape is not a
        /// NodeShapeBase.
        /// </summary>
        public NodeShapeBase GetHitTestShape(System.Windows.Point point)
        {
            IEnumerable<IDiagramItem> diagramItems = this.HitTestService.GetItemsNearPoint(this.GetTransformedPoint(point), DiagramConstants.SelectionHitTestRadius);
            return diagramItems.Where(i => i is IShape).OrderByDescending(x => x.ZIndex).FirstOrDefault() as NodeShapeBase;
        }

        /// <summary>
        /// Returns null for an Id with no registered shape instead of throwing.
        /// </summary>
        public NodeShapeBase GetShape(string Id)
        {
            NodeShapeBase shape = null;
            this.shapeDic.TryGetValue(Id, out shape);
            return shape;
        }
        public OrgTeamViewModel GetShapeVm(string Id)
        {
            OrgTeamViewModel vm = null;
            this.shapeVmDic.TryGetValue(Id, out vm);
            return vm;
        }
        /// <summary>
        /// 折叠的大纲的方向覆盖多个框的边界;
        /// </summary>
        internal System.Windows.Rect GetOutlineNodeRect(IEnumerable<string> outlineNodes, ref List<string> fullOutlines, ref NodeShapeBase maxedge, Dictionary<string, OrgTeamViewModel> rangeDic = null)
        {
            // Unions the bounds of the listed visible nodes and their visible descendants,
            // appending each visited Id to fullOutlines. The lookup of all items is built once at
            // the top call and passed down the recursion. Ids not found, or not visible, are
            // skipped along with their whole subtree.
            rangeDic = rangeDic ?? this.Source.InternalItems.ToDictionary(K => K.Id, V => V);
            Rect bound = Rect.Empty;
            foreach (string outline in outlineNodes)
            {
                OrgTeamViewModel itemTmp;
                if (!rangeDic.TryGetValue(outline, out itemTmp)) continue;
                if (itemTmp.Visibility != Visibility.Visible) continue;
                // For a collapsed node, maxedge becomes the shape reaching farthest in the growth
                // direction of the layout, compared against the bound gathered so far; since bound
                // starts as Rect.Empty, the first collapsed node always qualifies.
                if ((Source.LayoutType == TreeLayoutType.TreeRight && !itemTmp.IsExpanded) && shapeDic[outline].Bounds.TopRight.X >= bound.TopRight.X)
                {
                    maxedge = shapeDic[outline];
                }
                if ((Source.LayoutType == TreeLayoutType.TreeDown && !itemTmp.IsExpanded) && shapeDic[outline].Bounds.BottomLeft.Y >= bound.BottomLeft.Y)
                {
                    maxedge = shapeDic[outline];
                }
                if ((Source.LayoutType == TreeLayoutType.TreeUp && !itemTmp.IsExpanded) && shapeDic[outline].Bounds.TopRight.Y <= bound.TopRight.Y)
                {
                    maxedge = shapeDic[outline];
                }
                if ((Source.LayoutType == TreeLayoutType.TreeLeft && !itemTmp.IsExpanded) && shapeDic[outline].Bounds.TopLeft.X <= bound.TopLeft.X)
                {
                    maxedge = shapeDic[outline];
                }
                // The node's own bounds are added before its children's, so later comparisons
                // include this node.
                bound.Union(shapeDic[outline].Bounds);
                fullOutlines.Add(outline);
                bound.Union(GetOutlineNodeRect(itemTmp.Children?.Select(T => (T as OrgTeamViewModel).Id), ref fullOutlines, ref maxedge, rangeDic));
            }
            return bound;
        }

        /// <summary>
        /// Drops the attached source and subject, empties the Id maps, rebuilds the connector
        /// templates, and clears the command binding list, its tracking map and all of the
        /// diagram's CommandBindings.
        /// </summary>
        public void ClearProperty()
        {
            this.Source = null;
            SubjectShape = null;
            this.shapeDic.Clear();
            this.shapeVmDic.Clear();
            this.layoutTypeBasedConnectors.Clear();
            PopulateConnectorCollections();
            this.CommandBindingSource.Clear();
            this.CustomCommandBindings.Clear();
            this.CommandBindings.Clear();
        }
    }
}
