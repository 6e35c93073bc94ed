/*
 * Checks time-zone conversion and description on TimeZoneInformation, then how CulturesHelper
 * splits a date pattern into its parts and accepts culture names. Each assertion pins one
 * conversion or lookup with fixed inputs, so the tests need no shared state or setup.
 */
using System;
using NUnit.Framework;
using Selnotec.My.Globalization;

namespace Selnotec.Tests.My {
	[TestFixture]
	public class GlobalizationTests {
		[Test]
		public void ConvertsBothWaysWithDaylightSaving() {
			// Zone 35 has a bias of 300 minutes and a daylight bias of -60, so 12:00 UTC becomes
			// 08:00 in July (300 - 60 = 240 minutes behind) and 07:00 in January (300 minutes
			// behind).
			TimeZoneInformation eastern = TimeZoneInformation.GetTimeZone(35);

			Assert.That(eastern.ToLocalTime(new DateTime(2024, 7, 1, 12, 0, 0)), Is.EqualTo(new DateTime(2024, 7, 1, 8, 0, 0)));
			Assert.That(eastern.ToLocalTime(new DateTime(2024, 1, 15, 12, 0, 0)), Is.EqualTo(new DateTime(2024, 1, 15, 7, 0, 0)));
			Assert.That(TimeZoneInformation.ToUtcTime(eastern, new DateTime(2024, 7, 1, 8, 0, 0)), Is.EqualTo(new DateTime(2024, 7, 1, 12, 0, 0)));
			Assert.That(eastern.IsDaylightSavingTime(new DateTime(2024, 7, 1)), Is.True);
			Assert.That(eastern.NativeStructure.Bias, Is.EqualTo(300));
			Assert.That(eastern.NativeStructure.DaylightBias, Is.EqualTo(-60));
			// An unknown identifier gives null rather than an exception.
			Assert.That(TimeZoneInformation.GetTimeZone(-1), Is.Null);
		}

		[Test]
		public void DescribesTheZoneForForms() {
			Assert.That(TimeZoneInformation.GetTimeZoneXml(105), Does.StartWith("<TimeZone><Identifier>105</Identifier><DisplayName>(UTC+01:00) Brussels"));
			Assert.That(TimeZoneInformation.GetTimeZoneJson(105), Does.Contain("\"Bias\":-60"));
		}

		[Test]
		public void DatePatternPartsInOrder() {
			// A one-letter d is reported under the key dd with false, while MM and yyyy, written
			// in full, come back with true.
			var parts = CulturesHelper.GetDateComponentsInformationFromPattern("d/MM/yyyy", "/");
			Assert.That(parts.Keys, Is.EqualTo(new object[] { "dd", "MM", "yyyy" }));
			Assert.That(parts.Values, Is.EqualTo(new object[] { false, true, true }));
			// IndexOf gives the part's position in pattern order, so dd is third in yyyy-MM-dd.
			Assert.That(CulturesHelper.GetDateComponentsInformationFromPattern("yyyy-MM-dd", "-").IndexOf("dd"), Is.EqualTo(2));
			Assert.That(CulturesHelper.IsCultureSupported("fr-FR"), Is.True);
			// A language name without a region is not accepted.
			Assert.That(CulturesHelper.IsCultureSupported("fr"), Is.False);
		}
	}
}
