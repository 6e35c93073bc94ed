/*
 * Runs DataAccess against the test database inside one transaction per test. SetUp opens the
 * transaction and inserts categories 9001 to 9003, and TearDown rolls everything back. The tests
 * cover named result tables and paging, scalar defaults, transaction state, the SQL and parameters
 * written for each filter operator, adapter-based updates, reordering and moving rows by a
 * display-order column, and the typed field readers. The transaction test must end by beginning a
 * new transaction, so that the rollback in TearDown still has one to undo.
 */
using System;
using System.Collections;
using System.Data;
using NUnit.Framework;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Tests.Data {
	/// <summary>Each test works on rows of its own inside a transaction that it rolls back.</summary>
	[TestFixture]
	public class DataAccessTests {
		/// <summary>
		/// Shared by SetUp, each test and TearDown.
		/// </summary>
		private DataAccess da;

		[SetUp]
		public void OpenTransaction() {
			da = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);
			// True means a new transaction was started. A second call while one is active returns
			// false.
			Assert.That(da.BeginTransaction(), Is.True);
			foreach (int id in new[] { 9001, 9002, 9003 }) {
				// Parameter keys work both with and without the leading "@".
				da.ExecuteNonQuery("INSERT INTO WFCATEGORY (ID_CATEGORY, NAME) VALUES (@ID_CATEGORY, @NAME)", new Hashtable { { "ID_CATEGORY", id }, { "@NAME", "C" + id } });
			}
		}

		[TearDown]
		public void RollBack() {
			da.RollbackTransaction();
		}

		[Test]
		public void QueryFillsNamedTableAndPages() {
			const string sql = "SELECT ID_CATEGORY, NAME FROM WFCATEGORY WHERE ID_CATEGORY >= @ID_MIN ORDER BY ID_CATEGORY";
			Hashtable parameters = new Hashtable { { "ID_MIN", 9001 } };
			Assert.That(da.ExecuteQuery(sql, parameters, "CATEGORIES").Tables["CATEGORIES"].Rows.Count, Is.EqualTo(3));
			// With page 2 and 2 rows per page over the 3 rows, only the third row, 9003, is
			// returned.
			DataTable page = da.ExecuteQuery(sql, parameters, "CATEGORIES", 2, 2).Tables["CATEGORIES"];
			Assert.That(page.Rows.Count, Is.EqualTo(1));
			Assert.That(DataAccess.GetInt32FieldValue(page.Rows[0], "ID_CATEGORY"), Is.EqualTo(9003));
		}

		[Test]
		public void ScalarGivesDefaultForNoRowAndNull() {
			// The default is returned both when no row matches and when the selected value is
			// NULL, since DESCRIPTION is never set for the seeded rows.
			Assert.That(da.ExecuteScalar("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY=@ID", new Hashtable { { "@ID", 9002 } }, "none"), Is.EqualTo("C9002"));
			Assert.That(da.ExecuteScalar("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY=@ID", new Hashtable { { "@ID", -5 } }, "none"), Is.EqualTo("none"));
			Assert.That(da.ExecuteScalar("SELECT DESCRIPTION FROM WFCATEGORY WHERE ID_CATEGORY=9001", (object)(-1)), Is.EqualTo(-1));
		}

		[Test]
		public void TransactionIsSharedAndRolledBack() {
			// Beginning again while a transaction is active does not nest: it returns false and
			// keeps the current transaction.
			Assert.That(da.BeginTransaction(IsolationLevel.ReadUncommitted), Is.False);
			Assert.That(da.IsActiveTransaction, Is.True);
			// One rollback ends the transaction, including the SetUp inserts, so the count below
			// is 0.
			da.RollbackTransaction();
			Assert.That(da.IsActiveTransaction, Is.False);
			Assert.That(DataAccess.GetInt32FieldValue(da.ExecuteScalar("SELECT COUNT(*) FROM WFCATEGORY WHERE ID_CATEGORY >= 9001"), 0), Is.EqualTo(0));
			// A fresh transaction is opened so that the rollback in TearDown has something to act
			// on.
			da.BeginTransaction();
		}

		[Test]
		public void FilterCriteriasWriteSqlAndParameters() {
			Hashtable parameters = new Hashtable();
			FilterCriteriaCollection filters = new FilterCriteriaCollection {
				new FilterCriteria("ID_CATEGORY", new[] { 9001, 9003 }, ComparisonOperators.IN),
				new FilterCriteria("NAME", "C9", ComparisonOperators.StartsWith),
				new FilterCriteria("DESCRIPTION", null, ComparisonOperators.IsNull),
				new FilterCriteria("SKIPPED", null, ComparisonOperators.Equal),
				new FilterCriteria("RANGE", new object[] { 9000, 9002 }, "ID_CATEGORY", ComparisonOperators.Between),
				new FilterCriteria("LISTED", "9001, 9002", "ID_CATEGORY", ComparisonOperators.NotInList),
				new FilterCriteria("SELF", "WFCATEGORY.ID_CATEGORY", "ID_CATEGORY", ComparisonOperators.CompareFields),
				new FilterCriteria("EXISTS_PROCESS_DATA", "SELECT 1", ComparisonOperators.Exists)
			};
			// Each criterion is joined with AND after the keyword, and its values go into the
			// hashtable under FILTER_ names. IN gets indexed names, StartsWith becomes LIKE with
			// "%" appended, and IsNull adds no parameter. An Equal criterion with a null value is
			// left out entirely. A criterion given a field name writes that column while its
			// parameters keep the criterion's name, NotInList puts the list text into the SQL, and
			// Exists wraps the subquery. That makes 5 parameters in all.
			string where = da.BuildFilterCriterias(parameters, filters, "WHERE");

			Assert.That(where, Is.EqualTo(" WHERE ID_CATEGORY IN (@FILTER_ID_CATEGORY_0,@FILTER_ID_CATEGORY_1)  AND NAME LIKE @FILTER_NAME  AND DESCRIPTION IS NULL "
				+ " AND ID_CATEGORY BETWEEN @FILTER_RANGE_0 AND @FILTER_RANGE_1  AND ID_CATEGORY NOT IN (9001, 9002)  AND ID_CATEGORY=WFCATEGORY.ID_CATEGORY  AND  EXISTS (SELECT 1) "));
			Assert.That(parameters["@FILTER_NAME"], Is.EqualTo("C9%"));
			Assert.That(parameters["@FILTER_ID_CATEGORY_1"], Is.EqualTo(9003));
			Assert.That(parameters.Count, Is.EqualTo(5));
			// An empty collection yields an empty string, with no keyword.
			Assert.That(da.BuildFilterCriterias(parameters, new FilterCriteriaCollection(), "WHERE"), Is.Empty);

			// Together, IN (9001, 9003), LIKE 'C9%' and BETWEEN 9000 AND 9002 keep only 9001, and
			// NOT IN (9001, 9002) then excludes it, so no rows remain. Without LISTED, 9001 is
			// returned.
			DataTable rows = da.ExecuteQuery("SELECT ID_CATEGORY FROM WFCATEGORY" + where, parameters, "WFCATEGORY").Tables[0];
			Assert.That(rows.Rows.Count, Is.EqualTo(0));
			filters.Remove("LISTED");
			rows = da.ExecuteQuery("SELECT ID_CATEGORY FROM WFCATEGORY" + da.BuildFilterCriterias(parameters, filters, "WHERE"), parameters, "WFCATEGORY").Tables[0];
			Assert.That(rows.Rows.Count, Is.EqualTo(1));
		}

		[Test]
		public void CommandBuilderAdapterWritesChanges() {
			DataSet ds = da.ExecuteQuery("SELECT * FROM WFCATEGORY WHERE ID_CATEGORY >= 9001 ORDER BY ID_CATEGORY", "WFCATEGORY");
			DataTable table = ds.Tables["WFCATEGORY"];
			// One row is modified, 9002 is deleted and 9004 is added, so the update must issue all
			// three kinds of command.
			table.Rows[0]["NAME"] = "Renamed";
			table.Rows[1].Delete();
			table.Rows.Add(9004, "Added", null);
			// Adapters are keyed by table name. The ABSENT entry names a table the DataSet lacks,
			// and the update still completes.
			KeyedList adapters = new KeyedList { { "WFCATEGORY", da.CreateAdapter("SELECT * FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY", true) }, { "ABSENT", da.CreateAdapter("SELECT * FROM WFPROCESS", true) } };
			da.ExecuteUpdates(adapters, ds);

			Assert.That(StringsOf(da.ExecuteQuery("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY >= 9001 ORDER BY ID_CATEGORY", "WFCATEGORY")), Is.EqualTo("Renamed,C9003,Added"));

			// After the update the deleted row is no longer in the table, so Rows[2] is the added
			// 9004.
			table.Rows[2].Delete();
			// A delete-only adapter built from SQL text is applied to one named table.
			da.ExecuteUpdates(da.CreateDeleteAdapter("DELETE FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY"), ds, "WFCATEGORY");
			Assert.That(StringsOf(da.ExecuteQuery("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY >= 9001 ORDER BY ID_CATEGORY", "WFCATEGORY")), Is.EqualTo("Renamed,C9003"));
		}

		[Test]
		public void RowsAreRenumberedAndMoved() {
			foreach (int id in new[] { 1, 2, 3 }) {
				// Display orders 10, 20 and 30 leave gaps, which ReOrderColumn closes.
				da.ExecuteNonQuery("INSERT INTO WFPROCESS_PARTICIPANT (ID_PROCESS, ID_PARTICIPANT, DISP_ORDER) VALUES (9001, @ID, @ORDER)", new Hashtable { { "@ID", id }, { "@ORDER", id * 10 } });
			}
			FilterCriteriaCollection filters = new FilterCriteriaCollection { new FilterCriteria("ID_PROCESS", 9001) };
			KeyedList sort = new KeyedList { { "DISP_ORDER", "ASC" } };
			string[] keys = { "ID_PARTICIPANT", "ID_PROCESS" };
			const string sql = "SELECT ID_PARTICIPANT, DISP_ORDER FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=9001 ORDER BY DISP_ORDER";

			// The rows picked by the filter are renumbered from 1 in the sort order, identified by
			// the key columns, giving 1, 2, 3.
			da.ReOrderColumn("DISP_ORDER", keys, "WFPROCESS_PARTICIPANT", filters, sort);
			Assert.That(StringsOf(da.ExecuteQuery(sql, "P"), "DISP_ORDER"), Is.EqualTo("1,2,3"));

			// Moving 3 up swaps it with the row above, giving 1,3,2. Moving 1 up changes nothing
			// because it is already first.
			da.MoveRow(3, RowMoveAction.MoveUp, "DISP_ORDER", keys, "WFPROCESS_PARTICIPANT", filters, sort, false);
			Assert.That(StringsOf(da.ExecuteQuery(sql, "P"), "ID_PARTICIPANT"), Is.EqualTo("1,3,2"));
			da.MoveRow(1, RowMoveAction.MoveUp, "DISP_ORDER", keys, "WFPROCESS_PARTICIPANT", filters, sort, false);
			Assert.That(StringsOf(da.ExecuteQuery(sql, "P"), "ID_PARTICIPANT"), Is.EqualTo("1,3,2"));

			DataSet reversed = da.ExecuteQuery("SELECT ID_PROCESS, ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=9001 ORDER BY ID_PARTICIPANT DESC", "P");
			// With a DataSet, the numbering follows that DataSet's row order, here descending ids,
			// so the order becomes 3,2,1.
			da.ReOrderColumn("DISP_ORDER", keys, "WFPROCESS_PARTICIPANT", reversed);
			Assert.That(StringsOf(da.ExecuteQuery(sql, "P"), "ID_PARTICIPANT"), Is.EqualTo("3,2,1"));
		}

		[Test]
		public void FieldReadersGiveDefaults() {
			DataTable table = new DataTable();
			table.Columns.Add("N", typeof(object));
			table.Rows.Add(129600.7);
			table.Rows.Add("x");
			table.Rows.Add(DBNull.Value);
			// 129600.7 is cut to 129600 rather than rounded. Non-numeric text gives the default,
			// also through the extension form. DBNull gives -1 when no default is passed.
			Assert.That(DataAccess.GetInt32FieldValue(table.Rows[0], "N", 0), Is.EqualTo(129600));
			Assert.That(table.Rows[1].GetInt32FieldValue("N", 7), Is.EqualTo(7));
			Assert.That(DataAccess.GetInt32FieldValue(table.Rows[2], "N"), Is.EqualTo(-1));
			// DBNull reads as null for strings, a missing column gives the default, and
			// GetFieldValue turns DBNull into null.
			Assert.That(DataAccess.GetStringFieldValue(table.Rows[2], "N"), Is.Null);
			Assert.That(DataAccess.GetStringFieldValue(table.Rows[0], "MISSING", "d"), Is.EqualTo("d"));
			Assert.That(DataAccess.GetFieldValue(table.Rows[2], "N"), Is.Null);
		}

		/// <summary>
		/// Joins the given column of the first table with commas, so that whole result sets compare
		/// as one string.
		/// </summary>
		private static string StringsOf(DataSet ds, string column = "NAME") {
			ArrayList values = new ArrayList();
			foreach (DataRow row in ds.Tables[0].Rows) {
				values.Add(DataAccess.GetStringFieldValue(row, column));
			}
			return string.Join(",", values.ToArray());
		}
	}
}
