// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Diagrams.Extensions): graph source and node/link view models.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.Diagrams.Extensions.ViewModels
{
    /// <summary>What nodes and links share: selection, visibility, content.</summary>
    public class ItemViewModelBase : ViewModelBase
    {
        private bool isSelected;
        private Visibility visibility = Visibility.Visible;
        private object content;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value; OnPropertyChanged(nameof(Visibility)); }
        }

        public object Content
        {
            get { return content; }
            set { content = value; OnPropertyChanged(nameof(Content)); }
        }
    }

    /// <summary>A diagram node: position, selection, visibility, content.</summary>
    public class NodeViewModelBase : ItemViewModelBase
    {
        private Point position;

        public Point Position
        {
            get { return position; }
            set { position = value; OnPropertyChanged(nameof(Position)); }
        }
    }

    /// <summary>A node with child nodes.</summary>
    public class HierarchicalNodeViewModel : NodeViewModelBase
    {
        public ObservableCollection<HierarchicalNodeViewModel> Children { get; } = new ObservableCollection<HierarchicalNodeViewModel>();
    }

    /// <summary>A link's ends, read without knowing the node type.</summary>
    public interface ILinkViewModel
    {
        object Source { get; }
        object Target { get; }
    }

    /// <summary>A link between two nodes.</summary>
    public class LinkViewModelBase<T> : ItemViewModelBase, ILinkViewModel where T : NodeViewModelBase
    {
        private T source;
        private T target;

        public LinkViewModelBase()
        {
        }

        public LinkViewModelBase(T source, T target)
        {
            this.source = source;
            this.target = target;
        }

        public T Source
        {
            get { return source; }
            set { source = value; OnPropertyChanged(nameof(Source)); }
        }

        public T Target
        {
            get { return target; }
            set { target = value; OnPropertyChanged(nameof(Target)); }
        }

        object ILinkViewModel.Source => Source;
        object ILinkViewModel.Target => Target;
    }

    /// <summary>What a diagram reads from its graph source.</summary>
    public interface IGraphSource
    {
        IEnumerable Items { get; }
        IEnumerable Links { get; }
    }

    /// <summary>Keeps the nodes and links that a diagram shows.</summary>
    public class ObservableGraphSourceBase<TNode, TLink> : ViewModelBase, IGraphSource
        where TLink : LinkViewModelBase<TNode>
        where TNode : NodeViewModelBase
    {
        public RadObservableCollection<TNode> InternalItems { get; } = new RadObservableCollection<TNode>();
        public RadObservableCollection<TLink> InternalLinks { get; } = new RadObservableCollection<TLink>();
        IEnumerable IGraphSource.Items => InternalItems;
        IEnumerable IGraphSource.Links => InternalLinks;

        public virtual void AddNode(TNode node)
        {
            InternalItems.Add(node);
        }

        public virtual void AddLink(TLink link)
        {
            InternalLinks.Add(link);
        }

        public virtual bool RemoveItem(TNode node)
        {
            return InternalItems.Remove(node);
        }

        public virtual bool RemoveLink(TLink link)
        {
            return InternalLinks.Remove(link);
        }

        public virtual void Clear()
        {
            InternalLinks.Clear();
            InternalItems.Clear();
        }
    }
}
