using System;
using System.Collections.ObjectModel;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// The pages navigated to, in order, as buttons of a navigation bar.
    /// </summary>
    public class VtaNavigaterSource : ObservableCollection<NavigaterButtonModel>
    {
        public void AddNavigater(HViewModelBase model, Uri uri, object data)
        {
            Add(new NavigaterButtonModel { Name = model.Name, Uri = uri, Data = data, Model = model });
        }
    }

    public class NavigaterButtonModel
    {
        public string Name { get; set; }

        public Uri Uri { get; set; }

        public object Data { get; set; }

        public HViewModelBase Model { get; set; }
    }

    /// <summary>
    /// A tree of values, each node with its children.
    /// </summary>
    public class MLTree<T>
    {
        public T Value { get; set; }

        public ObservableCollection<MLTree<T>> Children { get; } = new ObservableCollection<MLTree<T>>();
    }
}
