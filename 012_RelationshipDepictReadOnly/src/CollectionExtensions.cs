using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.ReadOnly
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// 移除集合中满足条件的全部项（如 ObservableCollection，逐项移除以发出变更通知），返回移除的个数
        /// </summary>
        public static int RemoveAll<T>(this ICollection<T> collection, Func<T, bool> match)
        {
            if (collection == null)
            {
                return 0;
            }
            // Matches are copied first, because removing while enumerating the collection throws.
            // An equal item listed twice is removed twice and counted twice.
            List<T> items = collection.Where(match).ToList();
            foreach (T item in items)
            {
                collection.Remove(item);
            }
            return items.Count;
        }
    }
}
