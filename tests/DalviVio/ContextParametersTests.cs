/*
 * Builds workflow contexts as DataSets with one session row and typed parameter rows, then checks
 * how ContextParameters reads them from XML or from a DataSet, converts values, and writes changes
 * back only when Update is called. It also covers the XML and JSON round trips through
 * ContextHelper, name filters that hide removed parameters, and JSON detection. EngineContext and
 * AddParameter are the only shared builders, and each test starts from a fresh context.
 */
using System;
using System.Data;
using System.Linq;
using DalviVio.My.Data;
using NUnit.Framework;

namespace Selnotec.Tests.DalviVio {
	[TestFixture]
	public class ContextParametersTests {
		/// <summary>
		/// One fixed instant serves as both the DUE value and the file's last-modified date, so
		/// exact equality can be asserted after each round trip.
		/// </summary>
		static readonly DateTime Due = new DateTime(2024, 3, 5, 14, 30, 0);

		// A context as the engine builds it for an action (WorkflowsManager.GetActionContext).
		static DataSet EngineContext() {
			// The session and parameter tables must already exist in the empty context, because
			// the rows below are created through them.
			DataSet context = ContextHelper.GetEmptyContext();
			DataRow session = context.Tables["session"].NewRow();
			// These two ids come back as ProcessInstanceId and ActivityInstanceId.
			session["processInstanceId"] = 12;
			session["activityInstanceId"] = 3;
			context.Tables["session"].Rows.Add(session);
			// Parameters are enumerated in the order they are added, which the name assertions
			// below rely on.
			AddParameter(context, "COMMENT", "TEXT", "IN", "textValue", "ok");
			AddParameter(context, "AMOUNT", "NUMERIC", "INOUT", "numericValue", 2.5);
			AddParameter(context, "DUE", "DATETIME", "OUT", "dateTimeValue", Due);
			// A FILE parameter keeps its path in filePath and the rest of its metadata in other
			// file columns, so the returned row is completed by the caller.
			DataRow file = AddParameter(context, "FORM_DATA", "FILE", "INOUT", "filePath", @"C:\data\form.xml");
			file["fileName"] = "form.xml";
			file["fileSize"] = 120L;
			file["fileContentType"] = "text/xml";
			file["fileDateLastModified"] = Due;
			return context;
		}

		/// <summary>
		/// Only name, dataType, direction and the single value column are set, so every other
		/// column stays DBNull, as the JSON test checks.
		/// </summary>
		static DataRow AddParameter(DataSet context, string name, string dataType, string direction, string column, object value) {
			DataRow row = context.Tables["parameter"].NewRow();
			row["name"] = name;
			row["dataType"] = dataType;
			row["direction"] = direction;
			row[column] = value;
			context.Tables["parameter"].Rows.Add(row);
			return row;
		}

		[Test]
		public void ApplicationReadsAndReturnsTheEngineContext() {
			// The parameters are read from the XML text of the context rather than from the
			// DataSet itself.
			var parameters = new ContextParameters(EngineContext().GetXml());

			Assert.That(parameters.Select(p => p.Name), Is.EqualTo(new[] { "COMMENT", "AMOUNT", "DUE", "FORM_DATA" }));
			Assert.That(parameters["COMMENT"].Type, Is.EqualTo(typeof(string)));
			Assert.That(parameters["COMMENT"].Value, Is.EqualTo("ok"));
			Assert.That(parameters["AMOUNT"].Type, Is.EqualTo(typeof(double)));
			Assert.That(parameters["AMOUNT"].Direction, Is.EqualTo(ContextParameter.Directions.InOut));
			Assert.That(parameters["DUE"].Value, Is.EqualTo(Due));
			Assert.That(parameters["DUE"].Direction, Is.EqualTo(ContextParameter.Directions.Out));
			Assert.That(parameters.ProcessInstanceId, Is.EqualTo(12));
			Assert.That(parameters.ActivityInstanceId, Is.EqualTo(3));
			// The int default decides the result type, so the stored 2.5 comes back as the integer
			// 2.
			Assert.That(parameters.GetParameterValue("AMOUNT", 0), Is.EqualTo(2));
			// An unknown name returns the default instead of failing.
			Assert.That(parameters.GetParameterValue("MISSING", "none"), Is.EqualTo("none"));

			// The string is converted to the parameter's numeric type, and the value is stored as
			// 7.25 in numericValue after Update.
			parameters.SetParameterValue("AMOUNT", "7.25");
			parameters.Remove("COMMENT");
			// GetXml still contains COMMENT because removals and value changes are held in
			// ContextParameters until Update writes them into the context.
			Assert.That(new ContextParameters(parameters.GetXml()).Contains("COMMENT"), Is.True, "nothing reaches the context before Update");
			// Update with no name writes every pending change.
			parameters.Update();

			DataSet returned = ContextHelper.GetContextFromXml(parameters.GetXml());
			DataRow amount = returned.Tables["parameter"].Select("name='AMOUNT'").Single();
			Assert.That(amount["numericValue"], Is.EqualTo(7.25));
			Assert.That(amount["direction"], Is.EqualTo("INOUT"));
			Assert.That(returned.Tables["parameter"].Select("name='COMMENT'"), Is.Empty);
			// A parameter that was never touched keeps its original value through the write-back.
			Assert.That(returned.Tables["parameter"].Select("name='DUE'").Single()["dateTimeValue"], Is.EqualTo(Due));
		}

		[Test]
		public void FileReferenceSurvivesTheRoundTrip() {
			// This time the parameters are built directly from the DataSet.
			var parameters = new ContextParameters(EngineContext());
			// A FILE parameter's value is a ContextFileReference filled from the file columns:
			// path, size and date.
			var file = (ContextFileReference)parameters["FORM_DATA"].Value;
			Assert.That(file.Path, Is.EqualTo(@"C:\data\form.xml"));
			Assert.That(file.Size, Is.EqualTo(120));
			Assert.That(file.DateLastModified, Is.EqualTo(Due));

			file.Path = @"C:\temp\out.xml";
			file.Name = "out.xml";
			// The changed reference is assigned back so that Update("FORM_DATA") writes only this
			// parameter.
			parameters["FORM_DATA"].Value = file;
			parameters.Update("FORM_DATA");

			DataRow row = ContextHelper.GetContextFromXml(parameters.GetXml()).Tables["parameter"].Select("name='FORM_DATA'").Single();
			Assert.That(row["dataType"], Is.EqualTo("FILE"));
			Assert.That(row["filePath"], Is.EqualTo(@"C:\temp\out.xml"));
			Assert.That(row["fileName"], Is.EqualTo("out.xml"));
			// Properties the test did not change, such as the content type and the date, survive
			// the write.
			Assert.That(row["fileContentType"], Is.EqualTo("text/xml"));
			Assert.That((DateTime)row["fileDateLastModified"], Is.EqualTo(Due));
		}

		[Test]
		public void JsonContextKeepsTypesAndValues() {
			string json = ContextHelper.GetJsonFromContext(EngineContext());
			DataSet context = ContextHelper.GetContextFromJson(json);

			Assert.That(context.Tables["session"].Rows[0]["processInstanceId"], Is.EqualTo(12));
			DataRow[] rows = context.Tables["parameter"].Select();
			// The JSON round trip keeps the row order and the column types.
			Assert.That(rows.Select(r => r["name"]), Is.EqualTo(new[] { "COMMENT", "AMOUNT", "DUE", "FORM_DATA" }));
			Assert.That(rows[1]["numericValue"], Is.EqualTo(2.5));
			Assert.That(rows[2]["dateTimeValue"], Is.EqualTo(Due));
			Assert.That(rows[2]["direction"], Is.EqualTo("OUT"));
			// A value column that was never set comes back as DBNull, not as zero.
			Assert.That(rows[0]["numericValue"], Is.EqualTo(DBNull.Value));
		}

		[Test]
		public void FilterCountsMatchingNamesAndRemovingItRestoresRemovedParameters() {
			// This context has no session row, because only the parameters matter for the filter.
			DataSet context = ContextHelper.GetEmptyContext();
			AddParameter(context, "QUERY1_CMD", "TEXT", "IN", "textValue", "Lastname='A'");
			AddParameter(context, "QUERY2_CMD", "TEXT", "IN", "textValue", DBNull.Value);
			AddParameter(context, "CONNECTION_NAME", "TEXT", "IN", "textValue", "Main");
			AddParameter(context, "CMD1_CONNECTION_NAME", "TEXT", "IN", "textValue", "Other");
			var parameters = new ContextParameters(context);

			// Names containing "_CMD" are QUERY1_CMD and QUERY2_CMD. NotNull drops QUERY2_CMD,
			// whose value is DBNull, so Count sees 1.
			parameters.ApplyFilter("_CMD", ContextParameters.ComparisonOperators.NotNull);
			Assert.That(parameters.Count, Is.EqualTo(1));
			parameters.RemoveFilter();

			// Both names contain CONNECTION_NAME, but the removed one stays hidden while the
			// filter is applied.
			parameters.Remove("CONNECTION_NAME");
			parameters.ApplyFilter("CONNECTION_NAME");
			Assert.That(parameters.Select(p => p.Name), Is.EqualTo(new[] { "CMD1_CONNECTION_NAME" }));
			// Clearing the filter also restores the removed parameter, so all 4 are counted again
			// and the "Main" value is readable.
			parameters.RemoveFilter();
			Assert.That(parameters.GetParameterValue("CONNECTION_NAME", ""), Is.EqualTo("Main"));
			Assert.That(parameters.Count, Is.EqualTo(4));
		}

		[Test]
		public void IsJsonAcceptsOnlyJsonObjectsAndArrays() {
			// Surrounding whitespace is allowed, but XML, truncated JSON and a bare number are all
			// rejected.
			Assert.That(ContextHelper.IsJson("{\"a\":1}"), Is.True);
			Assert.That(ContextHelper.IsJson(" [1,2] "), Is.True);
			Assert.That(ContextHelper.IsJson("<NewDataSet />"), Is.False);
			Assert.That(ContextHelper.IsJson("{\"a\":"), Is.False);
			Assert.That(ContextHelper.IsJson("42"), Is.False);
		}
	}
}
