/*
 * Runs a numbered series of user queries against a database and gathers the results into one
 * Hashtable. GetUsers resolves a directory ID for each query, through GetDefaultDirectory or
 * GetDirectoryId, and builds a SELECT from the query's condition text via GetConstraint. It then
 * runs the SELECT through the DataAccess instance created in the constructor. Found IDs are
 * merged, without duplicates, into cumulative Result and SubResult strings, alongside per-query
 * entries. Any failure leaves as a "code#...#..." exception built by ExceptionManager.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
  /// <summary>
  /// An implementation for service manager.
  /// </summary>
  public class ServiceManager
  {
    /// <summary>
    /// Creates a new instance of ServiceManager.
    /// </summary>
    /// <param name="providerName">The connection string provider name.</param>
    /// <param name="connectionString">The connection string.</param>
    public ServiceManager(string providerName, string connectionString)
    {
      // The only place the DataAccess instance is assigned; every query in this class goes through
      // it.
      this.serviceDataAccess = new DataAccess(providerName, connectionString);
    }

    /// <summary>
    /// Gets the users list corresponding to the query parameters.
    /// </summary>
    /// <param name="queryParameters">The query parameters.</param>
    /// <param name="queryResultNumber">The number of maximum users to return.</param>
    /// <returns>The group content</returns>
    public Hashtable GetUsers(Hashtable queryParameters, int queryResultNumber)
    {
      // Not reset per query, so when the cumulative result is still empty it keeps its previous
      // value (initially 0).
      int iCurrentQueryLimit = 0;
      int seed = 0;
      int maxResultNb = 0;
      int ensembleSize = 0;
      string and = null;
      string conditions = null;
      string filter = null;
      
      string var = null;
      string val = null;

      string ids = null;
      string subtexts = null;
      string constraint = null;
      string sExceptionMessageErrorPart = null;
      string subResults = null;
      string results = null;
      string tempSubResults = null;

      bool addResults = false;

      DataSet ds = null;
      IEnumerator en = null;
      Hashtable htableParams2Query = null;

      htableParams2Query = new Hashtable();

      // Separator used both to join IDs and to split them again for duplicate and count checks; an
      // empty or missing value falls back to a single space.
      and = Convert.ToString(queryParameters[UsersParameter.AndValue]);
      and = string.IsNullOrEmpty(and) ? " " : and;

      try
      {
        // When the default directory is requested and none is found, GetUsers fails before any
        // query runs, with code 511 and query number 0.
        if (Convert.ToBoolean(queryParameters[UsersParameter.UseDefaultDirectoryValue]))
        {
          seed = GetDefaultDirectory();
          if (seed == 0)
          {
            throw (ExceptionManager.BuildFormattedException(ExceptionManager.DefaultDirectoryUndefined));
          }
        }

        // QueryNumber is the count of queries, numbered from 1, so a value of 0 or less runs
        // nothing and returns an empty table.
        maxResultNb = Convert.ToInt32(queryParameters[UsersParameter.QueryNumber]);
        for (int currentQueryNr = 1; currentQueryNr <= maxResultNb; currentQueryNr++)
        {
          sExceptionMessageErrorPart = null;
          subResults = null;
          filter = "";
          addResults = false;
          // For query 2 the key is "in2Condition"; a query with a missing or empty condition is
          // skipped and writes nothing to the result table.
          conditions = queryParameters.ContainsKey(USERS_CONDITION_PARAMETER_NAME + currentQueryNr + USERS_CONDITION_POSTFIX) ? Convert.ToString(queryParameters[USERS_CONDITION_PARAMETER_NAME + currentQueryNr + USERS_CONDITION_POSTFIX]) : null;
          if (!string.IsNullOrEmpty(conditions))
          {
            //Checks if parameters aren't in conflict with others
            filter = (conditions.Contains(USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + USERS_CONDITION_POSTFIX) ? USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + USERS_CONDITION_POSTFIX + ", " : "") +
              (conditions.Contains(USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + UsersParameter.StartSearchBase) ? USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + UsersParameter.StartSearchBase + ", " : "") +
              (conditions.Contains(USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + UsersParameter.StartSearchScope) ? USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + UsersParameter.StartSearchScope + ", " : "") +
              (conditions.Contains(USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + UsersParameter.Count) ? USERS_DIRECTORY_PARAMETER_NAME +  currentQueryNr + UsersParameter.Count + ", " : "") +
              (conditions.Contains(USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + UsersParameter.Start) ? USERS_DIRECTORY_PARAMETER_NAME + currentQueryNr + UsersParameter.Start + ", " : "") +
              (conditions.Contains(UsersParameter.StartResult) ? UsersParameter.StartResult + ", " : "") +
              (conditions.Contains(UsersParameter.Result) ? UsersParameter.Result + ", " : "") +
              (conditions.Contains(UsersParameter.SubResult) ? UsersParameter.SubResult + ", " : "");

            // Condition text naming any reserved parameter, such as "in1Start" or the Result key,
            // is rejected with code 512; the listed names end in ", " and the last character is
            // dropped from the message.
            if (!string.IsNullOrEmpty(filter))
            {
              throw (ExceptionManager.BuildFormattedException(ExceptionManager.ReservedParameter, currentQueryNr, filter.Substring(0, filter.Length - 1)));
            }

            var = USERS_CONDITION_PARAMETER_NAME + currentQueryNr + UsersParameter.StartSearchBase;
            val = queryParameters.ContainsKey(var) ? Convert.ToString(queryParameters[var]) : null;
            // A directory label given for this query wins over the default directory; with
            // neither, the ID is 0 and the query fails with code 513.
            ensembleSize = string.IsNullOrEmpty(val) ? seed : GetDirectoryId(val);

            if (ensembleSize == 0)
            {
              throw (ExceptionManager.BuildFormattedException(ExceptionManager.DirectoryNotExist, currentQueryNr));
            }

            // The directory ID is selected as SEED next to the expressions that GetConstraint
            // produced from the condition text.
            constraint = "SELECT " + ensembleSize + " AS SEED, " + GetConstraint(conditions) + " FROM dual";

            var = USERS_CONDITION_PARAMETER_NAME + currentQueryNr + UsersParameter.StartSearchScope;
            // A positive scope value for this query is passed to ExecuteQueryDirect along with 1;
            // otherwise the two-argument overload is used.
            if (queryParameters.ContainsKey(var) && Convert.ToInt32(queryParameters[var]) > 0)
            {
              ds = serviceDataAccess.ExecuteQueryDirect(constraint, RESULT_TABLE_NAME, 1, Convert.ToInt32(queryParameters[var]));
            }
            else
            {
              ds = serviceDataAccess.ExecuteQueryDirect(constraint, RESULT_TABLE_NAME);
            }

            // Rows are read from the DefaultView of the named result table; each row adds one ID
            // and, when present, one sub-text.
            en = ds.Tables[RESULT_TABLE_NAME].DefaultView.GetEnumerator();
            ds.Dispose();

            while (en.MoveNext())
            {
              DataRowView result = (DataRowView)en.Current;
              ids = DataAccess.GetStringFieldValue(result, UsersParameter.ColumnID);
              subtexts = DataAccess.GetStringFieldValue(result, UsersParameter.ColumnSubText);

              // The per-query list keeps duplicates, unlike the cumulative result below.
              sExceptionMessageErrorPart = (!string.IsNullOrEmpty(sExceptionMessageErrorPart) ? sExceptionMessageErrorPart + and : "") + ids;
              if (!string.IsNullOrEmpty(subtexts))
              {
                subResults = (!string.IsNullOrEmpty(subResults) ? subResults + and : "") + subtexts;
              }

              // The cumulative result spans all queries and adds an ID only when it is not already
              // present. Example with separator ";": query 1 returns a and b, and query 2 returns
              // b and c, so the result becomes "a;b;c".
              if (results != null)
              {
                results += (Array.IndexOf(results.Split(new string[] { and }, StringSplitOptions.None), ids) < 0 ? and + ids : "");
              }
              else
              {
                results = ids;
              }

              if (!string.IsNullOrEmpty(subtexts))
              {
                if (tempSubResults != null)
                {
                  tempSubResults += (Array.IndexOf(tempSubResults.Split(new string[] { and }, StringSplitOptions.None), subtexts) < 0 ? and + subtexts : "");
                }
                else
                {
                  tempSubResults = subtexts;
                }
              }
              
              addResults = true;
            }
            // When the query returned no rows, the caller-supplied StartReturn value for this
            // query is used as its only value and merged into the cumulative result.
            if (!addResults)
            {
              var = USERS_CONDITION_PARAMETER_NAME + currentQueryNr + UsersParameter.StartReturn;
              val = queryParameters.ContainsKey(var) ? Convert.ToString(queryParameters[var]) : null;
              if (!string.IsNullOrEmpty(val))
              {
                sExceptionMessageErrorPart = val;
                if (results != null)
                {
                  results += (Array.IndexOf(results.Split(new string[] { and }, StringSplitOptions.None), val) < 0 ? and + val : "");
                }
                else
                {
                  results = val;
                }
              }
            }

            // Per-query count is the number of separated items, duplicates included; in the
            // example above "in2Count" is 2.
            htableParams2Query[USERS_CONDITION_PARAMETER_NAME + currentQueryNr + UsersParameter.Count] = string.IsNullOrEmpty(sExceptionMessageErrorPart) ? 0 : sExceptionMessageErrorPart.Split(new string[] { and }, StringSplitOptions.None).Length;

            // Counts distinct items across all queries so far, 3 in the example.
            if (!string.IsNullOrEmpty(results))
            {
              iCurrentQueryLimit = results.Split(new string[] { and }, StringSplitOptions.None).Length;
            }

            // The limit applies to the character length of the whole joined string, not to the
            // number of IDs.
            if (results != null && results.Length > USER_OUT_MAX_SIZE)
            {
              throw (ExceptionManager.BuildFormattedException(ExceptionManager.TooManyValues));
            }

            // Exceeding the caller's maximum number of values fails the whole call with code 515,
            // even if earlier queries were fine.
            if (iCurrentQueryLimit > queryResultNumber)
            {
              throw (ExceptionManager.BuildFormattedException(ExceptionManager.TooManyRecords));
            }

            // These three keys are overwritten on each query, so after the loop they hold the
            // totals across all queries.
            htableParams2Query[UsersParameter.SearchCount] = iCurrentQueryLimit;
            htableParams2Query[UsersParameter.Result] = results;
            htableParams2Query[UsersParameter.SubResult] = tempSubResults;
            htableParams2Query[USERS_CONDITION_PARAMETER_NAME + currentQueryNr + UsersParameter.Start] = sExceptionMessageErrorPart;
            htableParams2Query[USERS_CONDITION_PARAMETER_NAME + currentQueryNr + UsersParameter.SubResult] = subResults;
          }
        }
      }
      catch (Exception error)
      {
        // Exceptions already carrying a "5xx#" code pass through unchanged; any other failure,
        // including a malformed condition, is wrapped with code 510 and its message.
        if (ExceptionManager.IsApplicationException(error))
        {
          throw;
        }
        throw (ExceptionManager.BuildFormattedException(error.Message));
      }

      return htableParams2Query;
    }

    /// <summary>
    /// Gets the default directory connection ID.
    /// </summary>
    /// <returns>The default directory connection ID, 0 if it doesn't exist.</returns>    
    private int GetDefaultDirectory()
    {
      string directoryQuery = null;

      // Takes one directory ID flagged as default; GetUsers treats 0 as "no default directory".
      directoryQuery = "SELECT TOP 1 WC_USRDIR_ID AS SEED FROM WC_ORG_RESOURCES WHERE ORR_DEFAULT_DIRECTORY='" + UsersParameter.OrrDefaultDirectoryYES + "'";
      return DataAccess.GetInt32FieldValue(serviceDataAccess.ExecuteScalar(directoryQuery, 0), 0);
    }

    /// <summary>
    /// Gets the directory connection ID corresponding to the label.
    /// </summary>
    /// <param name="label">The directory label.</param>
    /// <returns>The directory connection ID, 0 if it doesn't exist.</returns>
    private int GetDirectoryId(string label)
    {
      string directoryQuery = null;
      Hashtable parms = null;

      parms = new Hashtable();
      // The label is bound through the $Label placeholder from the parms table rather than
      // concatenated into the SQL.
      directoryQuery = "SELECT TOP 1 WC_USRDIR_ID AS SEED FROM WC_ORG_RESOURCES WHERE WC_ORR_LABEL=$Label";
      parms.Add(UsersParameter.PropertyLabel, label);
      return DataAccess.GetInt32FieldValue(serviceDataAccess.ExecuteScalar(directoryQuery, parms, 0), 0);
    }

    /// <summary>
    /// Gets the constraint used for searching in a directory.
    /// </summary>
    /// <param name="conditions">The conditions the results must fit.</param>
    /// <returns>The constraint</returns>
    private string GetConstraint(string conditions)
    {
      int indexCondition = 0;
      int iStartValue = 0;
      string sVal = null;
      string sToAdd = null;
      bool bEscapeChar = false;

      // Three passes, for ID, RESULT and SUBRESULT markers matched without regard to case. Each
      // takes the value from a fixed offset past the marker up to the next "\"}" and replaces the
      // marker and value with a generated expression. A value with no closing "\"}" makes
      // Substring throw.
      while (conditions.IndexOf("{ID}", indexCondition, StringComparison.OrdinalIgnoreCase) > -1)
      {
        iStartValue = conditions.IndexOf("{ID}", indexCondition, StringComparison.OrdinalIgnoreCase) + 9;
        conditions = conditions.Replace(conditions.Substring(iStartValue - 9, 8), "{ID}");
        sVal = conditions.Substring(iStartValue, conditions.IndexOf("\"}", iStartValue) - iStartValue);
        bEscapeChar = sVal.Contains(UsersParameter.EscapeLike);

        // A quoted value is unquoted and its doubled quotes collapsed, then all quotes are doubled
        // again on insertion, so "a""b" gives a"b and is inserted as a""b.
        if (sVal.StartsWith("\"") && sVal.EndsWith("\""))
        {
          sToAdd = sVal.Substring(1, sVal.Length - 2);
          sToAdd = sToAdd.Replace("\"\"", "\"");
        }
        else
        {
          sToAdd = sVal;
        }
        // EscapeCondition is inserted only when the value contains the EscapeLike text.
        sToAdd = UsersParameter.ConstraintIDStart + (bEscapeChar ? UsersParameter.EscapeCondition : "") + (sToAdd != null ? sToAdd.Replace("\"", "\"\"") : "") + UsersParameter.ConstraintEnd;

        conditions = conditions.Replace("{ID\"," + sVal + "\"}", sToAdd);
        // The next search starts near the end of the inserted expression, so text already
        // substituted is not scanned again by this pass.
        indexCondition = conditions.IndexOf(sToAdd) + sToAdd.Length - 1;
      }

      // Each pass restarts from the beginning of the text, because earlier replacements changed
      // its length.
      indexCondition = 0;
      while (conditions.IndexOf("{RESULT}", indexCondition, StringComparison.OrdinalIgnoreCase) > -1)
      {
        iStartValue = conditions.IndexOf("{RESULT}", indexCondition, StringComparison.OrdinalIgnoreCase) + 10;
        sVal = conditions.Substring(iStartValue, conditions.IndexOf("\"}", iStartValue) - iStartValue);
        bEscapeChar = sVal.Contains(UsersParameter.EscapeLike);

        if (sVal.StartsWith("\"") && sVal.EndsWith("\""))
        {
          sToAdd = sVal.Substring(1, sVal.Length - 2);
          sToAdd = sToAdd.Replace("\"\"", "\"");
        }
        else
        {
          sToAdd = sVal;
        }
        conditions = conditions.Replace(conditions.Substring(iStartValue - 10, 9), "{RESULT}");
        sToAdd = UsersParameter.ConstraintResultStart + (bEscapeChar ? UsersParameter.EscapeCondition : "") + (sToAdd == null ? "" : sToAdd.Replace("\"", "\"\"")) + UsersParameter.ConstraintEndORSubResult;

        conditions = conditions.Replace("{RESULT\"," + sVal + "\"}", sToAdd);
        indexCondition = conditions.IndexOf(sToAdd) + sToAdd.Length - 1;
      }

      indexCondition = 0;
      while (conditions.IndexOf("{SUBRESULT}", indexCondition, StringComparison.OrdinalIgnoreCase) > -1)
      {
        iStartValue = conditions.IndexOf("{SUBRESULT}", indexCondition, StringComparison.OrdinalIgnoreCase) + 14;
        sVal = conditions.Substring(iStartValue, conditions.IndexOf("\"}", iStartValue) - iStartValue);
        bEscapeChar = sVal.Contains(UsersParameter.EscapeLike);

        if (sVal.StartsWith("\"") && sVal.EndsWith("\""))
        {
          sToAdd = sVal.Substring(1, sVal.Length - 2);
          sToAdd = sToAdd.Replace("\"\"", "\"");
        }
        else
        {
          sToAdd = sVal;
        }
        conditions = conditions.Replace(conditions.Substring(iStartValue - 14, 13), "{SUBRESULT}");
        sToAdd = UsersParameter.ConstraintSubResultStart + (bEscapeChar ? UsersParameter.EscapeCondition : "") + (sToAdd == null ? "" : sToAdd.Replace("\"", "\"\"")) + UsersParameter.ConstraintEndORSubResult;

        conditions = conditions.Replace("{SUBRESULT\"," + sVal + "\"}", sToAdd);
        indexCondition = conditions.IndexOf(sToAdd) + sToAdd.Length - 1;
      }

      return conditions;
    }

    /// <summary>
    /// The maximum size of output.
    /// </summary>
    private const int USER_OUT_MAX_SIZE = 4000;

    /// <summary>
    /// The users input condition parameter name.
    /// </summary>
    private const string USERS_CONDITION_PARAMETER_NAME = "in";

    /// <summary>
    /// The users directory parameter name.
    /// </summary>
    private const string USERS_DIRECTORY_PARAMETER_NAME = "in";

    /// <summary>
    /// The users condition postfix.
    /// </summary>
    private const string USERS_CONDITION_POSTFIX = "Condition";

    /// <summary>
    /// The result table name.
    /// </summary>
    private const string RESULT_TABLE_NAME = "NewDataSet";

    /// <summary>
    /// The Data Access instance.
    /// </summary>
    private DataAccess serviceDataAccess = null;
  }
}
