using System;
using System.IO;
using NUnit.Framework;
using Selnotec.My.DateTimes;

namespace Selnotec.Tests.My {
	[TestFixture]
	public class DateTimesHelperTests {
		private string resourcesPath;

		[SetUp]
		public void WriteCountryDaysOff() {
			resourcesPath = Path.Combine(Path.GetTempPath(), "daysoff-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(resourcesPath);
			// Tuesday 5 March 2024 is a day off in the country file.
			File.WriteAllText(Path.Combine(resourcesPath, "DaysOff.fr-FR.resx"),
				"<root><data name=\"Holiday\"><value>2024-03-05</value></data><data name=\"Labour\"><value>1/5</value></data></root>");
		}

		[TearDown]
		public void RemoveCountryDaysOff() {
			Directory.Delete(resourcesPath, true);
		}

		private DateTime AddWorkerDay(string unit, int interval, DateTime startUtc, string specialDaysOff = "") {
			// Time zone 90 (Reykjavik) is UTC all year, working hours 09:00 to 17:00, weekend (1 and 7) off.
			return DateTimesHelper.AddWorkerDay(90, unit, interval, startUtc, new TimeSpan(9, 0, 0), new TimeSpan(17, 0, 0),
				resourcesPath, specialDaysOff.Split(','), "fr-FR", "1,7".Split(','));
		}

		[Test]
		public void WorkingDaysSkipWeekendAndDaysOff() {
			// Friday 1 March 10:00: Friday and Monday count, Tuesday is off, the result is Wednesday.
			Assert.That(AddWorkerDay("day", 2, new DateTime(2024, 3, 1, 10, 0, 0)), Is.EqualTo(new DateTime(2024, 3, 6, 10, 0, 0)));
			// A special day off (Wednesday 6 March) moves it to Thursday.
			Assert.That(AddWorkerDay("day", 2, new DateTime(2024, 3, 1, 10, 0, 0), "6/3"), Is.EqualTo(new DateTime(2024, 3, 7, 10, 0, 0)));
		}

		[Test]
		public void WorkingHoursCarryOverToTheNextWorkingDay() {
			// Friday 16:00 plus two hours: one hour on Friday, the other on Monday from 09:00.
			Assert.That(AddWorkerDay("hour", 2, new DateTime(2024, 3, 1, 16, 0, 0)), Is.EqualTo(new DateTime(2024, 3, 4, 10, 0, 0)));
			// A start on Saturday begins on Monday at 09:00.
			Assert.That(AddWorkerDay("minute", 30, new DateTime(2024, 3, 2, 20, 0, 0)), Is.EqualTo(new DateTime(2024, 3, 4, 9, 30, 0)));
		}

		[Test]
		public void IsDateOffReadsEveryKindOfDayOff() {
			Assert.That(DateTimesHelper.IsDateOff(resourcesPath, "DaysOff", "fr-FR", new DateTime(2025, 5, 1), null, null), Is.True);
			Assert.That(DateTimesHelper.IsDateOff(resourcesPath, "DaysOff", "en-US", new DateTime(2024, 3, 5), null, null), Is.False);
			Assert.That(DateTimesHelper.IsDateOff(resourcesPath, "DaysOff", "fr-FR", new DateTime(2024, 3, 4), new[] { "04/03" }, null), Is.True);
			Assert.That(DateTimesHelper.DateAdd("Quarter", 1, new DateTime(2024, 1, 31)), Is.EqualTo(new DateTime(2024, 4, 30)));
		}
	}
}
