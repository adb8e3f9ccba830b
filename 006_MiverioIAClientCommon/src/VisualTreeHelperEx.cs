/*
 * Collects every descendant of a visual element that is of type T, walking the visual tree
 * depth-first; the parent itself is never included.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace Miverio.IA.Client.Common
{
    public class VisualTreeHelperEx
    {
        public static List<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            DependencyObject child = null;
            List<T> list = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(parent) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(parent, i);

                if (child != null)
                {
                    if (child is T)
                    {
                        list.Add((T)child);
                    }
                    // Recursion runs whether or not the child matched, so matches nested inside
                    // matches are found too, and each match comes before its own descendants in
                    // the list.
                    list.AddRange(FindVisualChildren<T>(child));
                }
            }
            return list;
        }
    }
}
