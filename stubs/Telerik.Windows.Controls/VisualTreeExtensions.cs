// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): visual tree look-ups.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class VisualTreeExtensions
    {
        /// <summary>All descendants of the given type, depth first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                    yield return match;
                foreach (var descendant in child.ChildrenOfType<T>())
                    yield return descendant;
            }
        }

        /// <summary>The nearest ancestor of the given type (visual, else logical parent), or null.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = element is Visual ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
                parent = (parent is Visual ? VisualTreeHelper.GetParent(parent) : null) ?? LogicalTreeHelper.GetParent(parent);
            return parent as T;
        }
    }
}
