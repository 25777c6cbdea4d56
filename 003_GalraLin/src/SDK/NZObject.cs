/*
 * GalraLin's record base: a string-keyed dictionary read through the typed properties of its
 * subclasses. It also stands as a dictionary, so JSON writers put a record nested in other values
 * out as an object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalraLin.SDK
{
    [Serializable]
    public class NZObject<TKey, TValue> : IDictionary<TKey, TValue>
    {
        protected Dictionary<TKey, TValue> _dictionary;

        public NZObject()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        public NZObject(Dictionary<TKey, TValue> dic) : this((IDictionary<TKey, TValue>)dic)
        {
        }

        /// <summary>
        /// Keeps a given Dictionary by reference; null gives an empty record.
        /// </summary>
        public NZObject(IDictionary<TKey, TValue> dic)
        {
            _dictionary = dic as Dictionary<TKey, TValue> ?? (dic != null ? new Dictionary<TKey, TValue>(dic) : new Dictionary<TKey, TValue>());
        }

        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            set { _dictionary[key] = value; }
        }

        public bool ContainsKey(TKey key) { return _dictionary.ContainsKey(key); }

        public bool TryGetValue(TKey key, out TValue value) { return _dictionary.TryGetValue(key, out value); }

        public virtual Dictionary<TKey, TValue> GetDictionary() { return _dictionary; }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys { get { return GetDictionary().Keys; } }
        ICollection<TValue> IDictionary<TKey, TValue>.Values { get { return GetDictionary().Values; } }
        int ICollection<KeyValuePair<TKey, TValue>>.Count { get { return GetDictionary().Count; } }
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return false; } }
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value) { _dictionary.Add(key, value); }
        bool IDictionary<TKey, TValue>.Remove(TKey key) { return _dictionary.Remove(key); }
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { _dictionary.Add(item.Key, item.Value); }
        void ICollection<KeyValuePair<TKey, TValue>>.Clear() { _dictionary.Clear(); }
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)GetDictionary()).Contains(item); }
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index) { ((ICollection<KeyValuePair<TKey, TValue>>)GetDictionary()).CopyTo(array, index); }
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Remove(item); }
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() { return GetDictionary().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetDictionary().GetEnumerator(); }
    }
}
