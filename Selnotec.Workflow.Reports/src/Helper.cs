using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using Selnotec.My.Data;

namespace Selnotec.Workflow.Reports
{
	/// <summary>
	/// Helper.
	/// </summary>
	public class Helper
	{
		internal static ArrayList _debugedFlows;

		/// <summary>
		/// Initializes a new instance of the <see cref="Helper"/> class.
		/// </summary>
		public Helper ()
		{
		}

		#region Public
		/// <summary>
		/// Helpers the SQL concat.
		/// </summary>
		/// <param name="myDataAccess">My data access.</param>
		/// <param name="sqlQuery">SQL query.</param>
		/// <param name="isDistinct">If set to <c>true</c> is distinct.</param>
		/// <param name="table">Table.</param>
		/// <param name="field">Field.</param>
		/// <param name="cond">Cond.</param>
		/// <param name="sort">Sort.</param>
		/// <param name="prefix">Prefix.</param>
		/// <param name="delim">Delim.</param>
		/// <returns>The SQL concat.</returns>
		public static string HelperSQLConcat (My.Data.DataAccess myDataAccess, string sqlQuery, bool isDistinct, string table, string field, string cond, string sort, string prefix, string delim)
		{
			string myChaine = null;
			DataSet  myDataSet = null;

			// If no query is provided, it builds one
			if (sqlQuery == "")
			{
				sqlQuery = "SELECT " + (isDistinct ? "DISTINCT " : "") + field;
				sqlQuery = sqlQuery + " FROM " + table;
				if (cond != "")
				{
					sqlQuery = sqlQuery + " WHERE " + cond;
				}
				if (sort != "")
				{
					sqlQuery = sqlQuery + " ORDER BY " + sort;
				}
			}

			// Executes the query
			myDataSet = myDataAccess.ExecuteQuery(sqlQuery, table);

			// Builds the result
			if (myDataSet.Tables.Count > 0)
			{
				foreach (DataRow myDataRow in myDataSet.Tables[0].Rows)
				{
					myChaine = myChaine + prefix + myDataRow[field] + delim;
				}
			}
			myDataSet.Dispose ();

			// Removes the last delimiter and returns the result
			if(!string.IsNullOrEmpty(myChaine))
			{
				myChaine = Left(myChaine, myChaine.Length - delim.Length);
			}
			return myChaine;
		}

		/// <summary>
		/// Merges the hashtables.
		/// </summary>
		/// <returns>The hashtables.</returns>
		/// <param name="parameters">Parameters.</param>
		/// <param name="parametersForRelevantData">Parameters for relevant data.</param>
		public static Hashtable MergeHashtables (Hashtable parameters, Hashtable parametersForRelevantData)
		{
			Hashtable hTable = null;

			// Creates the hashtable
			hTable = new Hashtable();

			// Copies the first hashtable in the new one
			foreach (Object key in parameters.Keys)
			{
				hTable.Add(key, parameters[key]);
			}

			// Copies the second hashtable in the new one
			foreach (Object key in parametersForRelevantData.Keys)
			{
				hTable.Add(key, parametersForRelevantData[key]);
			}

			return hTable;
		}

		#endregion

		#region "Debug functions"
		/// <summary>
		/// Clear debug statements.
		/// </summary>
		public static void DEBUG()
		{
			//Creates file with backup date and time
			_debugedFlows = new ArrayList();
			StreamWriter oDebug = new StreamWriter ("C:\\Reports\\_debug.txt", false, System.Text.Encoding.UTF8);
			oDebug.WriteLine("Date de sauvegarde : " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
			oDebug.Flush();
			oDebug.Close();
		}

		/// <summary>
		/// Trace debug statements (once by workflow).
		/// </summary>
		public static void DEBUGONCE(string flowName)
		{
			// Initalizes the collection
			if (_debugedFlows == null)
			{
				_debugedFlows = new ArrayList();
			}

			// Traces the statements
			if (!_debugedFlows.Contains(flowName))
			{
				_debugedFlows.Add (flowName);
				DEBUG(flowName);
			}
		}

		/// <summary>
		/// Trace debug statements.
		/// </summary>
		/// <param name="strToWrite">String to write.</param>
		public static void DEBUG(string strToWrite)
		{
			// Writes the log
			StreamWriter oDebug;
			if (strToWrite == null)
			{
				oDebug = new StreamWriter ("C:\\Reports\\_debug.txt", false, System.Text.Encoding.UTF8);
				oDebug.WriteLine("Date de sauvegarde : " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
			}
			else
			{
				oDebug = new StreamWriter ("C:\\Reports\\_debug.txt", true, System.Text.Encoding.UTF8);
				oDebug.WriteLine(DateTime.Now.ToString("hh:mm:ss") + " >> " + strToWrite);
			}

			// Closes the file
			oDebug.Flush();
			oDebug.Close();
			oDebug = null;
		}

		/// <summary>
		/// Trace debug statements.
		/// </summary>
		/// <param name="hashtable">Hashtable.</param>
		public static void DEBUG(Hashtable hashtable)
		{
			foreach (object oCle in hashtable.Keys)
			{
				DEBUG ("Cle = " + oCle.ToString() + " - Valeur = " + hashtable[oCle].ToString());
			}
		}

		/// <summary>
		/// Trace debug statements.
		/// </summary>
		/// <param name="oRegExp">O reg exp.</param>
		/// <param name="expression">Expression.</param>
		public static void DEBUG(Regex oRegExp, string expression)
		{
			// Récupère les matchs de la chaine
			StreamWriter oDebug = new StreamWriter ("C:\\Reports\\_debug.txt", true, System.Text.Encoding.UTF8);
			oDebug.WriteLine("");
			oDebug.WriteLine("RegExp = " + oRegExp.ToString());

			MatchCollection mcMatchCollection = oRegExp.Matches(expression);
			oDebug.WriteLine("MatchCollection count = " + mcMatchCollection.Count);
			int i = 0;
			foreach (Match mMatch in mcMatchCollection)
			{
				oDebug.WriteLine("MatchCollection[" + i++ + "] = " + mMatch.Value);
				oDebug.WriteLine("MatchCollection.Groups count = " + mMatch.Groups.Count);
				int j = 0;
				foreach (Group g in mMatch.Groups)
				{
					oDebug.WriteLine("MatchCollection.Groups[" + j++ + "] = " + g.Value);
				}
			}

			oDebug.WriteLine("");
			oDebug.Flush();
			oDebug.Close();
			oDebug = null;
		}

		/// <summary>
		/// Trace debug statements.
		/// </summary>
		/// <param name="match">Match.</param>
		public static void DEBUG(Match match)
		{
			// Récupère les matchs d'un match
			StreamWriter oDebug = new StreamWriter ("C:\\Reports\\_debug.txt", true, System.Text.Encoding.UTF8);
			oDebug.WriteLine("");
			oDebug.WriteLine("Match = " + match.Value);
			oDebug.WriteLine("Match.Groups count = " + match.Groups.Count);
			int i = 0;
			foreach (Group g in match.Groups)
			{
				oDebug.WriteLine("Match.Groups[" + i++ + "] = " + g.Value);
			}

			oDebug.WriteLine("");
			oDebug.Flush();
			oDebug.Close();
			oDebug = null;
		}

		/// <summary>
		/// Trace debug statements.
		/// </summary>
		/// <param name="dataSet">Data set.</param>
		public static void DEBUG(DataSet dataSet) {
			DEBUG(dataSet, false);
		}

		/// <summary>
		/// Trace debug statements.
		/// </summary>
		/// <param name="dataSet">Data set.</param>
		/// <param name="append">If set to <c>true</c> append.</param>
		public static void DEBUG(DataSet dataSet, bool append) {

			// Initiates the file stream
			StreamWriter oDebug = new StreamWriter("C:\\Reports\\_debug_dataSet.txt", append, System.Text.Encoding.UTF8);

			if (append)
				oDebug.WriteLine("\n" + "--" + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "--\n");
			else
				oDebug.WriteLine("\n" + "--" + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "--\n");

			foreach (DataTable table in dataSet.Tables) {
				oDebug.WriteLine("- \"" + table.TableName + "\" - Count : " + table.Rows.Count.ToString() + " -\n");

				// Writes the columns names

				foreach (DataColumn col in table.Columns) {
					oDebug.WriteLine("\t" + col.ColumnName + ";");
				}
				oDebug.WriteLine("\n");
				foreach (DataRow row in table.Rows) {
					oDebug.WriteLine("\n");
					for (int i = 0; i < table.Columns.Count; i++) {

						oDebug.WriteLine("\t" + row[i].ToString() + ";");
					}
					oDebug.WriteLine("\n");
				}
				oDebug.WriteLine("\n");
			}

			// Closes and clears the file
			oDebug.Flush();
			oDebug.Close();
			oDebug = null;
		}
		#endregion
		#region "

		// Retourne la chaine à partir de la gauche, dont la longueur est égal à la longeur spécifiée
		/// <summary>
		/// Left the specified text and length.
		/// </summary>
		/// <returns>The left.</returns>
		/// <param name="text">Text.</param>
		/// <param name="length">Length.</param>
		public static string Left(string text, int length)
		{
			return text.Substring(0, length);
		}

		// Retourne la chaine à partir de la droite, dont la longueur est égal à la longeur spécifiée
		/// <summary>
		/// Right the specified text and length.
		/// </summary>
		/// <returns>The right.</returns>
		/// <param name="text">Text.</param>
		/// <param name="length">Length.</param>
		public static string Right(string text, int length)
		{
			return text.Substring(text.Length - length, length);
		}
		#endregion
		#region "Private"

		/// <summary>
		/// Formats the date for SQL.
		/// </summary>
		/// <param name="provider">Provider.</param>
		/// <param name="date">Date.</param>
		/// <returns>The formatted date.</returns>
		public static string SQLDateFormat (string provider, DateTime date)
		{
			// The SQL format is not the same for OLEDB and ODBC
			if (provider.IndexOf("OLEDB") != -1)
				return String.Format ("{{d '{0}-{1}-{2}'}} {{t '{3}:{4}:{5}'}}", date.Year.ToString (), date.Month.ToString (), date.Day.ToString (), date.Hour.ToString(), date.Minute.ToString(), date.Second.ToString());
			else
				return String.Format ("'{0}-{1}-{2} {3}:{4}:{5}'", date.Year.ToString (), date.Month.ToString (), date.Day.ToString (), date.Hour.ToString(), date.Minute.ToString(), date.Second.ToString());
		}

		/// <summary>
		/// Converts the value in string format.
		/// </summary>
		/// <param name="provider">Provider.</param>
		/// <param name="value">Value.</param>
		/// <returns>The value.</returns>
		private static string SetValue(string provider, object value) {

			if (value.GetType() == Type.GetType("System.String"))
				return "'" + value.ToString().Replace("'", "''") + "'";
			else if (value.GetType() == Type.GetType("System.DateTime"))
				return SQLDateFormat (provider, Convert.ToDateTime(value));
			else
				return value.ToString();
		}
		#endregion
		#region "Pre-formatted queries"
		/// <summary>
		/// Builds the filter criterias.
		/// </summary>
		/// <param name="providerName">Provider name.</param>
		/// <param name="filterCriterias">Filter criterias.</param>
		public static string BuildFilterCriterias (string providerName, FilterCriteriaCollection filterCriterias)
		{
			return BuildFilterCriterias (providerName, filterCriterias, " ");
		}

		/// <summary>
		/// Builds the filter criterias.
		/// </summary>
		/// <param name="filterCriterias">Filter criterias.</param>
		public static string BuildFilterCriterias (string providerName, FilterCriteriaCollection filterCriterias, string beginStatementWith)
		{
			string filterCriteriasResult = null;
			string currentCriteria = null;
			bool isFirstCriteria = true;

			// No criterias specified, returns null
			if (filterCriterias == null)
			{
				return null;
			}

			// Adds the criterias
			for (int ctCriteria = 0; ctCriteria < filterCriterias.Count; ctCriteria++)
			{
				// Adds the criteria
				currentCriteria = BuildFilterCriteria (providerName, filterCriterias[ctCriteria], (isFirstCriteria) ? beginStatementWith : " AND");
				isFirstCriteria = (isFirstCriteria && ( currentCriteria == null ));
				filterCriteriasResult += currentCriteria;
			}

			// No valorized criterias applied, returns null
			if (filterCriteriasResult == null)
			{
				return null;
			}

			// Returns
			return filterCriteriasResult;
		}

		/// <summary>
		/// Builds the filter criteria.
		/// </summary>
		/// <param name="filterCriteria">The filter criteria to apply.</param>
		public static string BuildFilterCriteria (string providerName, FilterCriteria filterCriteria)
		{
			return BuildFilterCriteria (providerName, filterCriteria, null);
		}
		/// <summary>
		/// Builds the filter criteria.
		/// </summary>
		/// <param name="filterCriteria">The filter criteria to apply.</param>
		public static string BuildFilterCriteria (string providerName, FilterCriteria filterCriteria, string beginStatementWith)
		{
			string[] result = null;
			string format = null;
			string filterCriteriaResult = null;
			object value = null;

			// No valorized criteria, exits
			if (string.IsNullOrEmpty(filterCriteria.Name))
			{
				return null;
			}

			// The field must be valued
			if ( filterCriteria.Value == null && filterCriteria.IsValueRequired )
			{
				return null;
			}

			// Gets the comparison operator
			format = Selnotec.My.Enums.EnumsHelper.GetEnumLiteral (filterCriteria.ComparisonOperator);

			// Formats the criteria (if required, in particular for the LIKE operators)
			switch (filterCriteria.ComparisonOperator) 
			{
			case ComparisonOperators.Like_Starts:
				value = filterCriteria.Value.ToString () + "%";
				break;
			case ComparisonOperators.Like_Ends:
				value = "%" + filterCriteria.Value.ToString ();
				break;
			case ComparisonOperators.Like_Contains:
				value = "%" + filterCriteria.Value.ToString () + "%";
				break;			
			default:
				value = filterCriteria.Value;
				break;
			}

			// If the criteria is parametered, builds it
			if (filterCriteria.IsValueParametered) {

				if (!(value.GetType().IsArray)) {

					filterCriteriaResult = " " + beginStatementWith + " " + filterCriteria.SqlField + String.Format(format, SetValue(providerName, value)) + " ";

				} else {

					result = new string[((object[]) value).Length];

					for (int i = 0; i < result.Length; i++)
						result[i] = SetValue(providerName, ((object[])value)[i]);

					filterCriteriaResult = " " + beginStatementWith + " " + filterCriteria.SqlField + String.Format(format, (object[]) result) + " ";
				}

			} else {
				filterCriteriaResult = " " + beginStatementWith + " " + filterCriteria.SqlField + String.Format(format, value) + " ";
			}

			// Returns the built filter criteria
			return filterCriteriaResult;
		}
		#endregion
	}
}
