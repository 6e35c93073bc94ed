/*
 * Checks how ConvertHelper reads setting text with fallbacks, maps day numbers to DayOfWeek and
 * reads whole streams.
 */
using System;
using System.IO;
using NUnit.Framework;
using Selnotec.My.Convertion;

namespace Selnotec.Tests.My {
	[TestFixture]
	public class ConvertHelperTests {
		[Test]
		public void SettingsTextIsReadWithItsDefaults() {
			Assert.That(ConvertHelper.Parse("12", 5), Is.EqualTo(12));
			Assert.That(ConvertHelper.Parse("twelve", 5), Is.EqualTo(5));
			Assert.That(ConvertHelper.Parse((string)null, 5), Is.EqualTo(5));
			Assert.That(ConvertHelper.Parse("y", false), Is.True);
			Assert.That(ConvertHelper.Parse("", true), Is.False);
			// A plain number counts hours, so 1.5 gives 90 minutes, the same as 01:30:00.
			Assert.That(ConvertHelper.Parse("1.5", TimeSpan.Zero), Is.EqualTo(TimeSpan.FromMinutes(90)));
			Assert.That(ConvertHelper.Parse("01:30:00", TimeSpan.Zero), Is.EqualTo(TimeSpan.FromMinutes(90)));
		}

		[Test]
		public void DaysOfWeekSettingMapsOneToSunday() {
			// Day n maps to DayOfWeek n - 1, so 1 is Sunday and 7 is Saturday. The trailing empty
			// entry from "2,7," is dropped, and a lone empty entry gives null.
			Assert.That(ConvertHelper.ConvertDaysOfWeek(new[] { "1", "7" }), Is.EqualTo(new[] { DayOfWeek.Sunday, DayOfWeek.Saturday }));
			Assert.That(ConvertHelper.ConvertDaysOfWeek(new[] { "" }), Is.Null);
			Assert.That(ConvertHelper.ConvertDaysOfWeek("2,7,".Split(',')), Is.EqualTo(new[] { DayOfWeek.Monday, DayOfWeek.Saturday }));
		}

		[Test]
		public void StreamIsReadWholePastTheBuffer() {
			byte[] data = new byte[40000];
			new Random(3).NextBytes(data);
			Assert.That(ConvertHelper.StreamToByteArray(new MemoryStream(data)), Is.EqualTo(data));
			Assert.That(ConvertHelper.StreamToByteArray(new MemoryStream(data), 40000), Is.EqualTo(data));
		}
	}
}
