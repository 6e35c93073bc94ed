using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Selnotec.My.Collections {
	/// <summary>
	/// A list of key/value pairs that keeps the order in which they were added, reachable by key or by position.
	/// </summary>
	[Serializable]
	public class KeyedList : IDictionary, IXmlSerializable {
		#region Fields
		private readonly List<object> keys = new List<object>();
		private readonly List<object> values = new List<object>();
		#endregion

		#region Properties
		/// <summary>
		/// The value of the given key, or null when the key is absent; setting an absent key adds it.
		/// </summary>
		public object this[object key] {
			get {
				int index = this.keys.IndexOf(key);
				return index > -1 ? this.values[index] : null;
			}
			set {
				int index = this.keys.IndexOf(key);
				if (index > -1) {
					this.values[index] = value;
				} else {
					this.Add(key, value);
				}
			}
		}

		/// <summary>
		/// The value at the given position.
		/// </summary>
		public object this[int index] {
			get { return this.values[index]; }
			set { this.values[index] = value; }
		}

		public int Count {
			get { return this.keys.Count; }
		}

		/// <summary>
		/// A copy of the keys, in list order.
		/// </summary>
		public List<object> Keys {
			get { return new List<object>(this.keys); }
		}

		/// <summary>
		/// A copy of the values, in list order.
		/// </summary>
		public List<object> Values {
			get { return new List<object>(this.values); }
		}
		#endregion

		#region Methodes
		public void Add(object key, object value) {
			this.Insert(this.keys.Count, key, value);
		}

		public void Insert(int index, object key, object value) {
			if (key == null) {
				throw new ArgumentNullException("key");
			}
			if (this.keys.Contains(key)) {
				throw new ArgumentException("An item with the same key has already been added.", "key");
			}
			this.keys.Insert(index, key);
			this.values.Insert(index, value);
		}

		/// <summary>
		/// Puts a new key and value in place of the pair at the given position.
		/// </summary>
		public void Replace(int index, object newKey, object newValue) {
			int existing = this.keys.IndexOf(newKey);
			if (existing > -1 && existing != index) {
				throw new ArgumentException("An item with the same key has already been added.", "newKey");
			}
			this.keys[index] = newKey;
			this.values[index] = newValue;
		}

		public bool Contains(object key) {
			return this.keys.Contains(key);
		}

		public bool ContainsValue(object value) {
			return this.values.Contains(value);
		}

		public int IndexOf(object key) {
			return this.keys.IndexOf(key);
		}

		public void Remove(object key) {
			int index = this.keys.IndexOf(key);
			if (index > -1) {
				this.keys.RemoveAt(index);
				this.values.RemoveAt(index);
			}
		}

		public void Clear() {
			this.keys.Clear();
			this.values.Clear();
		}

		/// <summary>
		/// Reorders the pairs by key or by value; keys and values are compared as text in the current culture.
		/// </summary>
		public void Sort(KeyedListSortOrder sortOrder) {
			bool byValue = sortOrder == KeyedListSortOrder.ValueAscending || sortOrder == KeyedListSortOrder.ValueDescending;
			bool descending = sortOrder == KeyedListSortOrder.KeyDescending || sortOrder == KeyedListSortOrder.ValueDescending;

			List<int> order = new List<int>();
			for (int i = 0; i < this.keys.Count; i++) {
				order.Add(i);
			}
			List<object> sortOn = byValue ? this.values : this.keys;
			// A stable sort keeps equal items in their current order.
			order = new List<int>(System.Linq.Enumerable.OrderBy(order, i => Convert.ToString(sortOn[i], CultureInfo.CurrentCulture) ?? string.Empty, StringComparer.CurrentCulture));
			if (descending) {
				order.Reverse();
			}

			List<object> sortedKeys = order.ConvertAll(i => this.keys[i]);
			List<object> sortedValues = order.ConvertAll(i => this.values[i]);
			this.keys.Clear();
			this.keys.AddRange(sortedKeys);
			this.values.Clear();
			this.values.AddRange(sortedValues);
		}

		/// <summary>
		/// Enumerates the pairs as <see cref="DictionaryEntry"/> items, in list order.
		/// </summary>
		public IEnumerator GetEnumerator() {
			for (int i = 0; i < this.keys.Count; i++) {
				yield return new DictionaryEntry(this.keys[i], this.values[i]);
			}
		}
		#endregion

		#region IDictionary
		// The pages hand a keyed list to methods that take an IDictionary, or an ICollection of DictionaryEntry.
		ICollection IDictionary.Keys {
			get { return this.Keys; }
		}

		ICollection IDictionary.Values {
			get { return this.Values; }
		}

		bool IDictionary.IsFixedSize {
			get { return false; }
		}

		bool IDictionary.IsReadOnly {
			get { return false; }
		}

		bool ICollection.IsSynchronized {
			get { return false; }
		}

		object ICollection.SyncRoot {
			get { return this; }
		}

		IDictionaryEnumerator IDictionary.GetEnumerator() {
			OrderedDictionary pairs = new OrderedDictionary();
			for (int i = 0; i < this.keys.Count; i++) {
				pairs.Add(this.keys[i], this.values[i]);
			}
			return pairs.GetEnumerator();
		}

		void ICollection.CopyTo(Array array, int index) {
			for (int i = 0; i < this.keys.Count; i++) {
				array.SetValue(new DictionaryEntry(this.keys[i], this.values[i]), index + i);
			}
		}
		#endregion

		#region IXmlSerializable
		// Stored form: <KeyedList><Item Key="k">value</Item>...</KeyedList>; a null value is written as an empty
		// item with Null="true". Keys and values are kept as text.
		XmlSchema IXmlSerializable.GetSchema() {
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader) {
			this.Clear();
			bool isEmpty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (isEmpty) {
				return;
			}
			reader.MoveToContent();
			while (reader.NodeType != XmlNodeType.EndElement) {
				if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Item") {
					string key = reader.GetAttribute("Key");
					bool isNull = reader.GetAttribute("Null") == "true";
					string value = reader.ReadElementContentAsString();
					this.Add(key, isNull ? null : value);
				} else {
					reader.Skip();
				}
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer) {
			for (int i = 0; i < this.keys.Count; i++) {
				writer.WriteStartElement("Item");
				writer.WriteAttributeString("Key", Convert.ToString(this.keys[i], CultureInfo.InvariantCulture));
				if (this.values[i] == null) {
					writer.WriteAttributeString("Null", "true");
				} else {
					writer.WriteString(Convert.ToString(this.values[i], CultureInfo.InvariantCulture));
				}
				writer.WriteEndElement();
			}
		}
		#endregion
	}
}
