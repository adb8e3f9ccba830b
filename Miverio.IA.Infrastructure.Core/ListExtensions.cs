/*
 * Copies the items of a non-generic list that are of type T into a new List<T>, in order; a null
 * list gives an empty one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Infrastructure.Core
{
    public static class ListExtensions
    {
        /// <summary>
        /// 非泛型列表（如 ListBox.SelectedItems）中类型为 T 的项
        /// </summary>
        public static List<T> MapToList<T>(this IList list)
        {
            return list == null ? new List<T>() : list.OfType<T>().ToList();
        }
    }
}
