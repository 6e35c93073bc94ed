using System.Data;
using NUnit.Framework;
using Selnotec.My.Text;

namespace Selnotec.Tests.My {
	[TestFixture]
	public class TextTests {
		[Test]
		public void JavaScriptLiteralTextIsEscaped() {
			Assert.That("l'été \"2\"\\</script>".FormatUnicodeStringToHexa(),
				Is.EqualTo("l\\u0027\\u00e9t\\u00e9 \\u00222\\u0022\\u005c\\u003c\\u002fscript\\u003e"));
			Assert.That(StringsHelper.FormatUnicodeStringToHexa(null), Is.Empty);
		}

		[Test]
		public void EllipsesCutsToTheGivenLength() {
			// The three dots count toward the length: 7 letters + "..." = 10.
			Assert.That(StringsHelper.Ellipses("Purchase request", 10), Is.EqualTo("Purchas..."));
			Assert.That("Short".Ellipses(10), Is.EqualTo("Short"));
		}

		[Test]
		public void JoinsRowsThroughThePattern() {
			DataTable users = new DataTable();
			users.Columns.Add("FIRSTNAME");
			users.Columns.Add("LASTNAME");
			users.Rows.Add("Ann", "Lee");
			users.Rows.Add("Bob", System.DBNull.Value);

			// {0} and {1} follow the column array, so LASTNAME comes first. DBNull becomes empty,
			// which leaves two spaces in "-  Bob".
			Assert.That(StringsHelper.Join("\n", users.Rows, new[] { "FIRSTNAME", "LASTNAME" }, "- {1} {0}"), Is.EqualTo("- Lee Ann\n-  Bob"));
			Assert.That(StringsHelper.Join(",", new[] { 1, 2 }), Is.EqualTo("1,2"));
		}

		[Test]
		public void SectionPatternStopsAtTheClosingTag() {
			// The negated fragment stops the group before the first </A>, giving x rather than
			// x</A><A>y.
			var match = System.Text.RegularExpressions.Regex.Match("<A>x</A><A>y</A>", "<A>(" + RegexHelper.NegatePattern("</A>") + "*)</A>");
			Assert.That(match.Groups[1].Value, Is.EqualTo("x"));
		}
	}
}
