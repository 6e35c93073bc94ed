/*
 * Runs T-SQL written in the product's dialect through DataAccess and checks SQL Server semantics:
 * date-part counting in DATEDIFF, decimal averaging, date style 111, TOP with a CASE ordering,
 * ISNULL and UPPER comparisons, UPDATE with FROM, LIKE character classes, and command-built
 * adapters. There is no transaction here, so each test's rows use ids from 9000 up, and CleanUp
 * deletes them both before and after every test.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using NUnit.Framework;
using Selnotec.My.Data;

namespace Selnotec.Tests.Data {
	/// <summary>The product's own T-SQL, run through DataAccess on the test database, gives SQL Server's results.</summary>
	[TestFixture]
	public class SqlServerDialectTests {
		private DataAccess dataAccess;

		[SetUp]
		public void SetUp() {
			dataAccess = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);
			// Cleaning first removes rows left over by a run that stopped before TearDown.
			CleanUp();
		}

		[TearDown]
		public void CleanUp() {
			foreach (string table in new[] { "WFPROCESS_INST", "WFPROCESS", "WFPROCESS_RELDATA", "WFACTIVITY_PARAM" })
				dataAccess.ExecuteNonQuery("DELETE FROM " + table + " WHERE ID_PROCESS >= 9000", new Hashtable());
			dataAccess.ExecuteNonQuery("DELETE FROM WFDATASET WHERE ID_DATASET >= 9000", new Hashtable());
			dataAccess.ExecuteNonQuery("DELETE FROM USERS WHERE ID_USER >= 9000", new Hashtable());
			dataAccess.ExecuteNonQuery("DELETE FROM WFCATEGORY WHERE ID_CATEGORY >= 9000", new Hashtable());
		}

		private void Insert(string sql, Hashtable parameters) {
			dataAccess.ExecuteNonQuery(sql, parameters);
		}

		/// <summary>
		/// Adds a closed request of process 9001 with the given open and close times.
		/// </summary>
		private void AddRequest(int id, DateTime open, DateTime close) {
			Insert("INSERT INTO WFPROCESS_INST (ID_PROCESS_INST, ID_PROCESS, ID_STATE, DATE_OPEN, DATE_CLOSE) VALUES (@ID, 9001, 'closed', @OPEN, @CLOSE)",
				new Hashtable { { "@ID", id }, { "@OPEN", open }, { "@CLOSE", close } });
		}

		[Test]
		public void ReportAveragesSecondsOfRequestsUnder68DaysAndCountsByDay() {
			Insert("INSERT INTO WFPROCESS (ID_PROCESS, NAME, VERSION) VALUES (9001, 'REPORTED', 1)", new Hashtable());
			// 23:59:50 makes a 10-second request cross midnight, which matters for the minute
			// count at the end.
			DateTime day = new DateTime(2020, 1, 2, 23, 59, 50);
			AddRequest(9001, day, day.AddSeconds(10));
			AddRequest(9002, day, day.AddSeconds(20));
			AddRequest(9003, day.AddDays(1), day.AddDays(1).AddSeconds(31));
			// The 100-day request is the one the under-68-days filter must exclude.
			AddRequest(9004, day, day.AddDays(100));
			// 4.GeneralReportManager.GetAverageOfRealizationDuration
			string qry = "SELECT " + " AVG(CONVERT(decimal,DATEDIFF(s,DATE_OPEN,DATE_CLOSE))) AS RESULTAT " + " FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.DATE_CLOSE, WFPROCESS_INST.DATE_OPEN" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			// DATEDIFF with y (dayofyear) counts day boundaries, so 100 is not under 68 and
			// request 9004 is excluded.
			qry += " AND DATEDIFF(y, WFPROCESS_INST.DATE_OPEN, WFPROCESS_INST.DATE_CLOSE) < 68 ";
			// All three short requests close before this limit, two days on, so the average covers
			// 10, 20 and 31 seconds: 61/3, kept to 6 decimals as 20.333333.
			qry += "   AND WFPROCESS_INST.DATE_CLOSE <= " + dataAccess.DbmsNativeSql.FormatDateTime(day.AddDays(2)) + " ) T";
			Assert.That(dataAccess.ExecuteScalar(qry, new Hashtable()), Is.EqualTo(20.333333m));
			// ByProcessReportManager: requests opened per day, CONVERT(varchar(12),DATE_OPEN,111)
			DataSet days = dataAccess.ExecuteQuery("SELECT " + " CONVERT(varchar(12),DATE_OPEN,111) " + " AS RESUL, COUNT(ID_PROCESS) AS RESULTAT FROM WFPROCESS_INST WHERE ID_PROCESS = 9001 GROUP BY " + " CONVERT(varchar(12),DATE_OPEN,111) " + " ORDER BY RESUL", "DAYS");
			Assert.That(days.Tables["DAYS"].Rows[0]["RESUL"], Is.EqualTo("2020/01/02"));
			Assert.That(days.Tables["DAYS"].Rows[0]["RESULTAT"], Is.EqualTo(3));
			// WorkflowsManager.ActionDataAndRequests: minutes counted as boundaries crossed, 10 seconds over midnight is 1
			Assert.That(dataAccess.ExecuteScalar("SELECT COUNT(*) FROM WFPROCESS_INST PI WHERE PI.ID_PROCESS_INST=9001 AND DATEDIFF(n,PI.DATE_OPEN,@ACTIVITY_TIME_LIMIT) >= @INACTIVE_REQUEST_LIFESPAN",
				new Hashtable { { "@ACTIVITY_TIME_LIMIT", day.AddSeconds(10) }, { "@INACTIVE_REQUEST_LIFESPAN", 1 } }), Is.EqualTo(1));
		}

		[Test]
		public void TopOneLookupPrefersTheActiveVersion() {
			Insert("INSERT INTO WFPROCESS (ID_PROCESS, NAME, VERSION, ID_PROCESS_STATUS) VALUES (9001, 'LOOKED_UP', 1, 'ACTIVE'), (9002, 'LOOKED_UP', 2, 'TEST'), (9003, 'LOOKED_UP', 3, 'ACTIVE')", new Hashtable());
			// ProcessDefinitionsManager.cs:3490
			string cmdText = "SELECT TOP 1 ID_PROCESS FROM WFPROCESS where NAME = @NAME ORDER BY CASE WHEN ID_PROCESS_STATUS = 'ACTIVE' Then 1 WHEN ID_PROCESS_STATUS = 'TEST' Then 2 WHEN ID_PROCESS_STATUS = 'ARCHIVE' Then 3 WHEN ID_PROCESS_STATUS = 'DEV' Then 4 End, VERSION DESC";
			// The lowercase name still matches, so the comparison ignores case. ACTIVE ranks
			// before TEST, and the higher version wins among the ACTIVE rows, giving 9003.
			Assert.That(dataAccess.ExecuteScalar(cmdText, new Hashtable { { "@NAME", "looked_up" } }), Is.EqualTo(9003));
		}

		[Test]
		public void HomonymsCountWithMissingFirstNamesAndNamesJoinWithPlus() {
			Insert("INSERT INTO USERS (ID_USER, USERNAME, FIRSTNAME, LASTNAME, ID_DIRECTORY) VALUES (9001, 'u1', NULL, 'Smith', 1), (9002, 'u2', NULL, 'SMITH', 1), (9003, 'u3', 'Ann', 'Smith', 1)", new Hashtable());
			// DelegationsManager.cs:702 (NB_UTILIZATION) and DirectoriesManager.UserQueries.cs:89 (display name)
			DataSet users = dataAccess.ExecuteQuery("SELECT ID_USER, (SELECT COUNT(ID_USER) FROM USERS U1 WHERE UPPER(ISNULL(U1.FIRSTNAME, ' ')) = UPPER(ISNULL(USERS.FIRSTNAME,' ')) AND UPPER(ISNULL(U1.LASTNAME,' ')) = UPPER(ISNULL(USERS.LASTNAME,' '))) AS NB_UTILIZATION, "
				+ "LASTNAME " + dataAccess.DbmsNativeSql.Concatenate + "' '" + dataAccess.DbmsNativeSql.Concatenate + " ISNULL(FIRSTNAME,'') AS NAME FROM USERS WHERE ID_USER >= 9000 ORDER BY ID_USER", "USERS");
			DataRowCollection rows = users.Tables["USERS"].Rows;
			Assert.That(new[] { rows[0]["NB_UTILIZATION"], rows[2]["NB_UTILIZATION"] }, Is.EqualTo(new object[] { 2, 1 }));
			Assert.That(new[] { rows[0]["NAME"], rows[2]["NAME"] }, Is.EqualTo(new object[] { "Smith ", "Smith Ann" }));
		}

		[Test]
		public void UpdateFromChangesOnlyTheProcessDefaultDatasets() {
			// Each dataset is the default of a different process, so the joined update must touch
			// only one of them.
			Insert("INSERT INTO WFDATASET (ID_DATASET, STOREINDB) VALUES (9001, 'Y'), (9002, 'Y')", new Hashtable());
			Insert("INSERT INTO WFPROCESS_RELDATA (ID_PROCESS, ID_RELDATA, ID_DATASET_DEFAULT) VALUES (9001, 1, 9001), (9002, 1, 9002)", new Hashtable());
			// ProcessDefinitionsManager.cs:2488
			string cmdText = "UPDATE WFDATASET SET STOREINDB = @STOREINDB FROM WFDATASET,WFPROCESS_RELDATA WHERE WFDATASET.ID_DATASET = WFPROCESS_RELDATA.ID_DATASET_DEFAULT \r\n" + "  AND (WFPROCESS_RELDATA.ID_PROCESS = @ID_PROCESS)";
			// Only dataset 9001 is linked to process 9001, giving N for it while 9002 stays Y.
			dataAccess.ExecuteNonQuery(cmdText, new Hashtable { { "@ID_PROCESS", 9001 }, { "@STOREINDB", "N" } });
			DataSet datasets = dataAccess.ExecuteQuery("SELECT STOREINDB FROM WFDATASET WHERE ID_DATASET >= 9000 ORDER BY ID_DATASET", "WFDATASET");
			Assert.That(new[] { datasets.Tables[0].Rows[0][0], datasets.Tables[0].Rows[1][0] }, Is.EqualTo(new object[] { "N", "Y" }));
		}

		[Test]
		public void QuickApprovalParametersMatchOneDigitSuffixesOnly() {
			// In LIKE, "_" matches any single character and [1-9] matches exactly one digit. So
			// Q1_RESULTX1 matches, while Q1_RESULT_10 has one character too many.
			foreach (string param in new[] { "Q1_RESULT_1", "Q1_RESULT_10", "Q1_RESULTX1", "Q1_KEYWORDS_9" })
				Insert("INSERT INTO WFACTIVITY_PARAM (ID_PROCESS, ID_ACTIVITY, PARAM, DIRECTION) VALUES (9001, 1, @PARAM, 'IN')", new Hashtable { { "@PARAM", param } });
			// ProcessesManager.cs:55 (the LIKE part)
			DataSet found = dataAccess.ExecuteQuery("SELECT AP.PARAM FROM WFACTIVITY_PARAM AP WHERE AP.ID_PROCESS=@ID_PROCESS AND (AP.PARAM LIKE 'Q1_KEYWORDS_[1-9]' OR AP.PARAM LIKE 'Q1_RESULT_[1-9]')",
				new Hashtable { { "@ID_PROCESS", 9001 } }, "WFACTIVITY_PARAM");
			Assert.That(found.Tables[0].Select().Select(row => row["PARAM"]), Is.EquivalentTo(new[] { "Q1_KEYWORDS_9", "Q1_RESULT_1", "Q1_RESULTX1" }));
		}

		[Test]
		public void BuiltAdapterInsertsUpdatesAndDeletesByPrimaryKey() {
			const string select = "SELECT * FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY";
			Hashtable parameters = new Hashtable { { "@ID_CATEGORY", 9001 } };
			DataSet categories = dataAccess.ExecuteQuery(select, parameters, "WFCATEGORY");
			categories.Tables["WFCATEGORY"].Rows.Add(9001, "Finance", null);
			// Each step builds a new adapter. After the insert the row counts as unchanged, so the
			// later edit is sent as an update and the deletion as a delete by primary key.
			dataAccess.ExecuteUpdates(dataAccess.CreateAdapter(select, parameters, true), categories, "WFCATEGORY");
			categories.Tables["WFCATEGORY"].Rows[0]["DESCRIPTION"] = "Money";
			dataAccess.ExecuteUpdates(dataAccess.CreateAdapter(select, parameters, true), categories, "WFCATEGORY");
			Assert.That(dataAccess.ExecuteScalar("SELECT DESCRIPTION FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY", parameters), Is.EqualTo("Money"));
			categories.Tables["WFCATEGORY"].Rows[0].Delete();
			dataAccess.ExecuteUpdates(dataAccess.CreateAdapter(select, parameters, true), categories, "WFCATEGORY");
			Assert.That(dataAccess.ExecuteScalar("SELECT COUNT(*) FROM WFCATEGORY WHERE ID_CATEGORY >= 9000"), Is.EqualTo(0));
		}
	}
}
