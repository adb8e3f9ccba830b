// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): observable collection with range adds.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls
{
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }
    }
}
