/*
 * Wraps a Dictionary and raises notifications after each successful change, so WPF bindings
 * refresh: Count, the indexer ("Item[]") and a Reset collection change. Reads raise nothing. The
 * indexer getter returns default(TValue) for a missing key instead of throwing, which lets style
 * lookups such as Styles[key] as Font simply yield null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 可通知的字典：增删改时通知绑定（Count、Item[] 与集合变化）。
    /// 读取不存在的键返回默认值，不抛异常。
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                // TryGetValue leaves value at default(TValue) on a miss, for example null for
                // object values or 0 for int.
                items.TryGetValue(key, out value);
                return value;
            }
            set
            {
                // Adds or replaces, and notifies even when the new value equals the old one.
                items[key] = value;
                OnChanged();
            }
        }

        public ICollection<TKey> Keys => items.Keys;
        public ICollection<TValue> Values => items.Values;
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws from Dictionary.Add before any notification is raised.
            items.Add(key, value);
            OnChanged();
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            if (!items.Remove(key))
            {
                return false;
            }
            OnChanged();
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when both the key and the value match, using the inner
            // collection's pair comparison.
            return ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            items.Clear();
            OnChanged();
        }

        public bool ContainsKey(TKey key) => items.ContainsKey(key);
        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item);
        public bool TryGetValue(TKey key, out TValue value) => items.TryGetValue(key, out value);
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)items).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        private void OnChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" is the property name WPF listens to for indexer bindings, so bound paths
            // such as Styles[key] are read again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            // Reset is sent instead of Add or Remove with the items, so listeners rebuild their
            // whole view of the dictionary.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
