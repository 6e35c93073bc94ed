/*
 * Exercises KeyedList, an ordered key-value list, through insertion, replacement, both indexers,
 * sorting, enumeration and a round trip through XmlSerializer.
 */
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using NUnit.Framework;
using Selnotec.My.Collections;

namespace Selnotec.Tests.My {
	[TestFixture]
	public class KeyedListTests {
		[Test]
		public void KeepsInsertionOrderAndSorts() {
			// Trace: the list starts as b, c; Insert(0) puts a first; the string indexer appends d
			// because the key is missing; Replace(1) swaps both key and value of b, giving a, B,
			// c, d.
			KeyedList list = new KeyedList { { "b", "2" }, { "c", "1" } };
			list.Insert(0, "a", "3");
			list["d"] = "0";
			list.Replace(1, "B", "5");

			Assert.That(list.Keys, Is.EqualTo(new object[] { "a", "B", "c", "d" }));
			Assert.That(list[1], Is.EqualTo("5"));
			Assert.That(list.IndexOf("c"), Is.EqualTo(2));
			Assert.That(list["missing"], Is.Null);

			list.Sort(KeyedListSortOrder.ValueAscending);
			Assert.That(list.Values, Is.EqualTo(new object[] { "0", "1", "3", "5" }));
			// B lands between c and a, so the key comparison does not put all capitals before
			// lower case.
			list.Sort(KeyedListSortOrder.KeyDescending);
			ArrayList keys = new ArrayList();
			foreach (DictionaryEntry entry in list) {
				keys.Add(entry.Key);
			}
			Assert.That(keys, Is.EqualTo(new object[] { "d", "c", "B", "a" }));
		}

		[Test]
		public void SavedViewRoundTripsThroughXmlSerializer() {
			// The values carry XML markup characters and a null, and both must come back
			// unchanged.
			KeyedList view = new KeyedList { { "QUERY", "<a & b>" }, { "FILTER_PROCESSID", "12" }, { "EMPTY", null } };
			StringWriter writer = new StringWriter();
			new XmlSerializer(typeof(KeyedList)).Serialize(writer, view);

			KeyedList read = (KeyedList)new XmlSerializer(typeof(KeyedList)).Deserialize(new StringReader(writer.ToString()));

			Assert.That(read.Keys, Is.EqualTo(view.Keys));
			Assert.That(read.Values, Is.EqualTo(view.Values));
		}
	}
}
