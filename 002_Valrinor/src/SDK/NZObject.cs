/*
 * The facade's record base: a string-keyed dictionary read through the typed properties of its
 * subclasses, handed to the broker as a dictionary and written out as JSON. It also stands as a
 * dictionary, so a record nested in other values is written as a JSON object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK
{
	[Serializable]
	public class NZObject<TKey, TValue> : IDictionary<TKey, TValue>
	{
		Dictionary<TKey, TValue> dictionary;

		public NZObject() { dictionary = new Dictionary<TKey, TValue>(); }

		/// <summary>Keeps the given dictionary by reference; null gives an empty record.</summary>
		public NZObject(Dictionary<TKey, TValue> dic) { dictionary = dic ?? new Dictionary<TKey, TValue>(); }

		public TValue this[TKey key]
		{
			get { return dictionary[key]; }
			set { dictionary[key] = value; }
		}

		public bool TryGetValue(TKey key, out TValue value) { return dictionary.TryGetValue(key, out value); }

		public Dictionary<TKey, TValue> AsDictionary() { return dictionary; }

		public virtual string AsJson(bool detailed = true) { return NZJson.ObjectToJson(dictionary); }

		bool IDictionary<TKey, TValue>.ContainsKey(TKey key) { return dictionary.ContainsKey(key); }
		ICollection<TKey> IDictionary<TKey, TValue>.Keys { get { return dictionary.Keys; } }
		ICollection<TValue> IDictionary<TKey, TValue>.Values { get { return dictionary.Values; } }
		int ICollection<KeyValuePair<TKey, TValue>>.Count { get { return dictionary.Count; } }
		bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return false; } }
		void IDictionary<TKey, TValue>.Add(TKey key, TValue value) { dictionary.Add(key, value); }
		bool IDictionary<TKey, TValue>.Remove(TKey key) { return dictionary.Remove(key); }
		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { dictionary.Add(item.Key, item.Value); }
		void ICollection<KeyValuePair<TKey, TValue>>.Clear() { dictionary.Clear(); }
		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item); }
		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index) { ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, index); }
		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Remove(item); }
		IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() { return dictionary.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return dictionary.GetEnumerator(); }
	}
}
