// Stand-in for Telerik UI for WPF (Telerik.Windows.Diagrams.Core): service locator, tool service and routing settings of a diagram.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Telerik.Windows.Diagrams.Core
{
    /// <summary>Services of one diagram, by contract type.</summary>
    public class ServiceLocator
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void Register<T>(T service)
        {
            services[typeof(T)] = service;
        }

        public T GetService<T>()
        {
            object service;
            return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }
    }

    /// <summary>Keeps the diagram's tools; index 4 is the panning tool.</summary>
    public class ToolService : IToolService
    {
        private readonly IGraphInternal graph;
        private readonly ServiceLocator locator;

        public ToolService(IGraphInternal graph, ServiceLocator locator)
        {
            this.graph = graph;
            this.locator = locator;
            ToolList = new ToolList(this)
            {
                new PrimaryMouseTool("Pointer Tool"),
                new RectangleSelectionTool(),
                new PrimaryMouseTool("Connection Tool"),
                new PrimaryMouseTool("Text Tool"),
                new PrimaryMouseTool("Panning Tool")
            };
        }

        public IList<ITool> ToolList { get; private set; }
        public bool IsMouseDown { get; set; }
        public bool IsControlDown => Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
        public ITool ActiveTool { get; private set; }

        internal void Attach(ITool tool)
        {
            var toolBase = tool as ToolBase;
            if (toolBase != null)
            {
                toolBase.Graph = graph;
                toolBase.ToolService = this;
                toolBase.HitTestService = locator.GetService<IHitTestService>();
            }
        }

        public void ActivatePrimaryTool()
        {
            ActivateTool(ToolList[0]);
        }

        public void ActivateTool(ITool tool)
        {
            if (ActiveTool != null) ActiveTool.IsActive = false;
            ActiveTool = tool;
            Attach(tool);
            if (tool != null) tool.IsActive = true;
        }

        public bool MouseDown(PointerArgs e)
        {
            IsMouseDown = true;
            bool handled = false;
            foreach (var tool in ToolList.OfType<IMouseListener>())
            {
                Attach((ITool)tool);
                handled |= tool.MouseDown(e);
            }
            return handled;
        }
    }

    /// <summary>The tool list; a tool put in it is attached to the service.</summary>
    public class ToolList : System.Collections.ObjectModel.Collection<ITool>
    {
        private readonly ToolService owner;

        internal ToolList(ToolService owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ITool item)
        {
            owner.Attach(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, ITool item)
        {
            owner.Attach(item);
            base.SetItem(index, item);
        }
    }

    public interface IRouter
    {
    }

    /// <summary>Router settings for tree layouts (kept; connections are not routed).</summary>
    public class OrgTreeRouter : IRouter
    {
        public TreeLayoutType TreeLayoutType { get; set; }
        public double ConnectionOuterSpacing { get; set; }
    }

    public class RoutingService
    {
        public bool AutoUpdate { get; set; } = true;
        public IRouter Router { get; set; }
        public IRouter FreeRouter { get; set; }
    }

    public static class DiagramConstants
    {
        public static double ZoomScaleFactor { get; set; } = 1.1;
        public static double MaximumZoom { get; set; } = 5;
        public static double MinimumZoom { get; set; } = 0.5;
        public static double SelectionHitTestRadius { get; set; } = 4;
    }
}
