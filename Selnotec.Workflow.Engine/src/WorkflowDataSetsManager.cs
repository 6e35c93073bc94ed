using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;

using Selnotec.Workflow.Engine.WorkflowEngine;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Deletes workflow data set rows together with their stored files, and builds the dated folder
    /// paths under which those files live. Every query goes through the one DataAccess instance
    /// held here, so transactions are shared with whoever supplied it.
    /// </summary>
    public class WorkflowDataSetsManager
    {
        #region Declarations

        /// <summary>
        /// Shared with callers when the DataAccess constructor is used; transaction state read from
        /// it decides whether this class opens and commits its own transaction.
        /// </summary>
        internal DataAccess myDataAccess;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the Selnotec.Workflow.Engine.WorkflowDataSetsManager class.
        /// </summary>
        /// <param name="providerName">The .NET Framework data provider to create</param>
        /// <param name="connectionString">The default database connection string for this instance</param>
        public WorkflowDataSetsManager(string providerName, string connectionString)
        {
            // A new DataAccess is built here, so no outside transaction can be active on it when
            // the first method runs.
            this.myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Initializes a new instance of the Selnotec.Workflow.Engine.WorkflowDataSetsManager class.
        /// </summary>
        /// <param name="myDataAccess">The reference to the detacched DataAccess instance</param>
        public WorkflowDataSetsManager(DataAccess myDataAccess)
        {
            // The instance is kept by reference, so an open transaction on it makes the delete
            // methods join that transaction instead of committing their own.
            this.myDataAccess = myDataAccess;
        }

        #endregion

        /// <summary>
        /// Removes all rows of the Workflow table for the given workflowDataSetId 
        /// and associated datasets's files.
        /// </summary>
        /// <param name="workflowDataSetId">ID of the workflow data set to delete</param>
        /// <param name="engineDataSetPath">File path where the files stored..</param>
        public void DeleteWorkflowDataSet(int workflowDataSetId, string engineDataSetPath)
        {
            // Files are deleted from disk before the database rows are removed. A file deletion
            // cannot be rolled back, so if the later delete fails the rows remain while their
            // files are already gone.
            string sqlQuery = null;

            string workflowDataSetFilePath = null;

            // True only when this call opened the transaction; it is then the only case in which
            // this method commits.
            bool localTransaction = false;
            Hashtable psParameters = null;
            DataSet myDataSet = null;
            IEnumerator workflowDataSetValueRowEnumerator = null;

            // we initialise the transaction boolean to the opposite of isTransactionActive
            // to see if we need to commit the transaction at the end of the method
            localTransaction = !this.myDataAccess.IsActiveTransaction;
            
            // if an external transaction is not active, open one and commit it at the end of this method
            if (localTransaction)
            {
                this.myDataAccess.BeginTransaction();
            }
            
            try
            {
            // The same parameter table serves both the file query and the delete statement, so
            // both are bound to the one data set id.
            psParameters = new Hashtable();

            sqlQuery = SQLQueries.GetWorkflowDataSetValueFilesByWorkflowDataSetId;
            psParameters.Add("@IN_worfklow_set_id", workflowDataSetId);

            // get the set of workflow file and delete files
            myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, "WorkflowDataSetValueFile");
            // The table name must match the name passed to ExecuteQuery just above, or the indexer
            // returns null.
            workflowDataSetValueRowEnumerator = myDataSet.Tables["WorkflowDataSetValueFile"].Rows.GetEnumerator();
            while (workflowDataSetValueRowEnumerator.MoveNext())
            {
                DataRow myRowFile = (DataRow)workflowDataSetValueRowEnumerator.Current;
                // A null path means the row has no file name, and the row is skipped.
                workflowDataSetFilePath = this.GetWorkflowDataSetFilePathQuick(myRowFile, engineDataSetPath);
                // A file already missing from disk is skipped silently, so repeating the delete on
                // a partly cleaned set does not throw.
                if (!string.IsNullOrEmpty(workflowDataSetFilePath) && File.Exists(workflowDataSetFilePath))
                {
                    File.Delete(workflowDataSetFilePath);
                    // The result of this call is discarded; it changes nothing, but throws if the
                    // path contains no backslash.
                    workflowDataSetFilePath.Substring(0, workflowDataSetFilePath.LastIndexOf(@"\"));
                }
            }
            myDataSet.Dispose();

            // Runs only after every file in the set has been handled; an exception in the file
            // loop leaves the rows in place and, for a local transaction, uncommitted.
            sqlQuery = SQLQueries.DeleteWorkflowDataSet;
            this.myDataAccess.ExecuteNonQuery(sqlQuery, psParameters);
            
            // When an outer transaction is active, committing or rolling back is left to its
            // owner.
            if (localTransaction)
            {
                // We commit the transaction
                this.myDataAccess.CommitTransaction();
            }
            }
            catch
            {
                if (localTransaction)
                {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            }
        }

        /// <summary>
        /// Removes the workflow row file and associated physical file.
        /// </summary>
        /// <param name="dataRowFile">The workflow data set value file row</param>
        /// <param name="engineDataSetPath">File path where the files stored..</param>
        public void DeleteWorkflowDataSetFile(DataRow dataRowFile, string engineDataSetPath)
        {
            // Removes only the physical file for one row; the row itself is not deleted here and
            // no transaction is opened.
            string workflowDataSetFilePath;                

            
            // The row must carry the file name, set id, value number, original-path flag and
            // creation date columns read by the quick path builder.
            workflowDataSetFilePath = this.GetWorkflowDataSetFilePathQuick(dataRowFile, engineDataSetPath);
            if (!string.IsNullOrEmpty(workflowDataSetFilePath) && File.Exists(workflowDataSetFilePath))
            {
                File.Delete(workflowDataSetFilePath);
                workflowDataSetFilePath.Substring(0, workflowDataSetFilePath.LastIndexOf(@"\"));
            }

        }

        /// <summary>
        /// Gets the workflow data set rows with the resquested columns.
        /// </summary>
        /// <param name="workflowDataSetId">ID of the workflow data set.</param>
        /// <param name="selectedColumns">list of columns to obtain.</param>
        /// <returns>workflow data set DataSet.</returns>
        public DataSet GetWorkflowDataSet(int workflowDataSetId, string[] selectedColumns)
        {
            // Builds a SELECT on the data set table, with either all columns or the requested
            // ones.
            Hashtable fromColumns = null;
            Hashtable psParameters = null;

            string sqlQuery = null;
            string selectedFields = null;

            psParameters = new Hashtable();
            fromColumns = new Hashtable();

            if (selectedColumns == null)
            {
                // A null column list selects every column; an empty array is passed to
                // BuildSelectStatement with no entries.
                selectedFields = "*";
            }
            else 
            {
                foreach (string column in selectedColumns)
                {
                    // The data set id column is replaced by "*", so asking for it returns every
                    // column.
                    if (column == WorkflowSchema.WorkflowTable.ColumnNames.DataSetId)
                    {
                        // Hashtable.Add throws on a duplicate key, so listing the data set id
                        // twice, or the same column twice, raises an ArgumentException.
                        fromColumns.Add("*", null);
                    }
                    else
                    {
                        fromColumns.Add(column, null);
                    }
                }

                selectedFields = this.myDataAccess.BuildSelectStatement(fromColumns);
            }

            // Column names are concatenated into the SQL text; only the id goes through a
            // parameter.
            sqlQuery = @"SELECT " + selectedFields + @" FROM WG_WORKFLOW_SET W WITH(NOLOCK) WHERE W.WG_WORKFLOW_SET_ID = @IN_worfklow_set_id";

            psParameters.Add("@IN_worfklow_set_id", workflowDataSetId);

            // execute the query from the specified DB connection
            return this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, "WorkflowDataSetValueFile");
        }


        /// <summary>
        /// Deletes the workflow data set files.
        /// </summary>
        /// <param name="workflowDataSetId">ID of the workflow data set.</param>
        /// <param name="engineDataSetPath">Physical path where the workflow dataset files are stored.</param>
        public void DeleteWorkflowDataSetValue(int workflowDataSetId, string engineDataSetPath)
        {
            // Follows the same order as DeleteWorkflowDataSet, files first and then rows, but the
            // final statement removes the value rows only.
            string sqlQuery = null;

            string workflowDataSetFilePath = null;

            bool localTransaction = false;
            Hashtable psParameters = null;
            DataSet myDataSet = null;
            IEnumerator workflowDataSetValueRowEnumerator = null;

            // we initialise the transaction boolean to the opposite of isTransactionActive
            // to see if we need to commit the transaction at the end of the method
            localTransaction = !this.myDataAccess.IsActiveTransaction;
            
            // if an external transaction is not active, open one and commit it at the end of this method
            if (localTransaction)
            {
                this.myDataAccess.BeginTransaction();
            }
            
            psParameters = new Hashtable();

            sqlQuery = SQLQueries.GetWorkflowDataSetValueFilesByWorkflowDataSetId;
            psParameters.Add("@IN_worfklow_set_id", workflowDataSetId);
            
            try
            {
            // get the set of workflow file and delete files
            myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, "WorkflowDataSetValueFile");
            // The table name must match the one given to ExecuteQuery above.
            workflowDataSetValueRowEnumerator = myDataSet.Tables["WorkflowDataSetValueFile"].Rows.GetEnumerator();
            while (workflowDataSetValueRowEnumerator.MoveNext())
            {
                DataRow myRowFile = (DataRow)workflowDataSetValueRowEnumerator.Current;
                workflowDataSetFilePath = this.GetWorkflowDataSetFilePathQuick(myRowFile, engineDataSetPath);
                if (!string.IsNullOrEmpty(workflowDataSetFilePath) && File.Exists(workflowDataSetFilePath))
                {
                    File.Delete(workflowDataSetFilePath);
                    // The result is discarded; this line throws if the path has no backslash.
                    workflowDataSetFilePath.Substring(0, workflowDataSetFilePath.LastIndexOf(@"\"));
                }
            }
            myDataSet.Dispose();
            // Reuses the parameter table from the file query, so the delete is bound to the same
            // set id.
            sqlQuery = SQLQueries.DeleteWorkflowDataSetValue;
            this.myDataAccess.ExecuteNonQuery(sqlQuery, psParameters);

            if (localTransaction)
            {
                // We commit the transaction
                this.myDataAccess.CommitTransaction();
            }
            }
            catch
            {
                if (localTransaction)
                {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the workflow data set rows with the resquested columns.
        /// </summary>
        /// <param name="workflowDataSetId">ID of the workflow data set.</param>
        /// <param name="selectedColumns">list of columns to obtain.</param>
        /// <returns>workflow data set DataSet.</returns>
        public DataSet GetWorkflowDataSetValues(int workflowDataSetId, string[] selectedColumns)
        {
            // Selects data set values joined to their parent set, ordered by value number
            // ascending.
            Hashtable fromColumns = null;
            Hashtable psParameters = null;

            string sqlQuery = null;
            string selectedFields = null;

            psParameters = new Hashtable();
            fromColumns = new Hashtable();

            if (selectedColumns == null)
            {
                selectedFields = "*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    // The set id exists on both joined tables, so each is qualified with its table
                    // alias to keep the column name unambiguous.
                    if (column == WorkflowSchema.WorkflowTable.ColumnNames.DataSetId)
                    {
                        fromColumns.Add(WorkflowSchema.WorkflowTable.AliasTableName + "." + WorkflowSchema.WorkflowTable.ColumnNames.DataSetId, null);
                    }
                    else if (column == WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.WorkflowDataSetId)
                    {
                        fromColumns.Add(WorkflowSchema.WorkflowDataSetValueTable.AliasTableName + "." + WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.WorkflowDataSetId, null);
                    }
                    else
                    {
                        // Other columns are passed through unqualified and must be unique across
                        // the two joined tables.
                        fromColumns.Add(column, null);
                    }
                }

                selectedFields = this.myDataAccess.BuildSelectStatement(fromColumns);
            }

            // Rows come back ordered by value number, so callers may rely on that order.
            sqlQuery = @"SELECT " + selectedFields + @" FROM WG_WORKFLOW_DATA_SET_VALUE DV WITH(NOLOCK) INNER JOIN WG_WORKFLOW_SET W WITH(NOLOCK) ON W.WG_WORKFLOW_SET_ID = DV.WG_WORKFLOW_SET_ID WHERE DV.WG_WORKFLOW_SET_ID = @IN_worfklow_set_id ORDER BY DV.WG_WORKFLOW_SET_VALUE_NUMBER ASC";
            psParameters.Add("@IN_worfklow_set_id", workflowDataSetId);

            // execute the query from the specified DB connection
            return this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, "WorkflowDataSetValue");
        }


        /// <summary>
        /// Gets the physical file path for the workflow data set file.
        /// </summary>
        /// <param name="workflowDataSetId">ID of the workflow data set.</param>
        /// <param name="workflowDataSetValueNumber">ID of the workflow data set value.</param>
        /// <param name="engineDataSetPath">Physical path where the workflow dataset files are stored.</param>
        /// <returns>Physical path of the file.</returns>
        public string GetWorkflowDataSetFilePath(int workflowDataSetId, int workflowDataSetValueNumber, string engineDataSetPath)
        {
            // Returns null when no row matches or the stored file name is null.
            string result = null;
            string fileName = null;
            bool isRuntime = false;
            DateTime lastUpdateDate;
            DataSet myDataSet = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();
            string sqlQuery = SQLQueries.GetWorkflowDataSetValueFilePath;
            // The keys here are column-name constants, not "@IN_" names as in the other queries;
            // they must match the parameter names used by this query.
            psParameters.Add(WorkflowSchema.WorkflowTable.ColumnNames.DataSetId, workflowDataSetId);
            psParameters.Add(WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.ValueNumber, workflowDataSetValueNumber);

            myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, "WorkflowDataSetValueFile");
            if (myDataSet.Tables[0].Rows.Count > 0)
            {
                // is a file
                isRuntime = DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[0], WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.IsOriginalPath, string.Empty) == WorkflowSchema.Common.WorkflowTrueFalse.GeneralTrue;
                // A null creation date falls back to DateTime.MinValue, which gives folder year 1,
                // month 01, day 01.
                lastUpdateDate = DataAccess.GetDateTimeFieldValue(myDataSet.Tables[0].Rows[0], WorkflowSchema.WorkflowTable.ColumnNames.CreationDate, DateTime.MinValue);
                fileName = DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[0], WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.FileName, null);
                if (fileName != null)
                {
                    // The stored name contributes only its extension. For example, set 12, value 3
                    // and "report.pdf" give 12 + separator + 3 + ".pdf".
                    fileName = workflowDataSetId + WorkflowSchema.Common.WorkflowIdentifierSeparator + workflowDataSetValueNumber + Path.GetExtension(fileName);
                    // The folder call creates the directory as a side effect, even when the caller
                    // only wants the path.
                    result = this.GetWorkflowDataSetFolderPath(lastUpdateDate, isRuntime, engineDataSetPath) + @"\" + fileName;
                }
            }
            myDataSet.Dispose();

            return result;
        }

        /// <summary>
        /// Gets the physical file path for the workflow data set file.
        /// </summary>
        /// <param name="dataRowFile">The workflow data set value file row.</param>
        /// <param name="engineDataSetPath">Physical path where the workflow dataset files are stored.</param>
        /// <returns>Physical path of the file.</returns>
        public string GetWorkflowDataSetFilePathQuick(DataRow dataRowFile, string engineDataSetPath)
        {
            // Builds the same path as GetWorkflowDataSetFilePath, but from a row already loaded,
            // with no database query.
            string result = null;
            string fileName = null;
            bool isRuntime = false;
            DateTime lastUpdateDate = DateTime.MinValue;
            // is a file
            isRuntime = DataAccess.GetStringFieldValue(dataRowFile, WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.IsOriginalPath) == WorkflowSchema.Common.WorkflowTrueFalse.GeneralTrue;
            lastUpdateDate = DataAccess.GetDateTimeFieldValue(dataRowFile, WorkflowSchema.WorkflowTable.ColumnNames.CreationDate, DateTime.MinValue);
            if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dataRowFile, WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.FileName)))
            {
                // Missing id or value number columns fall back to 0, so a row without them still
                // yields a name built from 0.
                fileName = DataAccess.GetInt32FieldValue(dataRowFile, WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.WorkflowDataSetId, 0) + WorkflowSchema.Common.WorkflowIdentifierSeparator + DataAccess.GetInt32FieldValue(dataRowFile, WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.ValueNumber, 0) + Path.GetExtension(DataAccess.GetStringFieldValue(dataRowFile, WorkflowSchema.WorkflowDataSetValueTable.ColumnNames.FileName));
            }
            
            // Null when the row has no file name; callers check for this before touching the disk.
            if (!string.IsNullOrEmpty(fileName))
            { 
                result = this.GetWorkflowDataSetFolderPath(lastUpdateDate, isRuntime, engineDataSetPath) + @"\" + fileName;
            }

            return result;
        }


        /// <summary>
        /// Creates if needed the path for the workflow data set file.
        /// </summary>
        /// <param name="pathDate">The date of the path to be created</param>
        /// <param name="isRuntime">is a run time file</param>
        /// <param name="engineDataSetPath">Physical path where the workflow data set files are stored.</param>
        /// <returns>A physical folder path.</returns>
        public string GetWorkflowDataSetFolderPath(DateTime pathDate, bool isRuntime, string engineDataSetPath)
        {
            // Layout: root\Run-Time or root\Process, then year\MM\dd. For example, 5 March 2021
            // gives root\Process\2021\03\05.
            string path = null;
            if (isRuntime)
            {
                path = engineDataSetPath + @"\Run-Time";
            }
            else
            {
                path = engineDataSetPath + @"\Process";
            }

            // The year is not padded, so DateTime.MinValue produces the folder "1".
            path = path + @"\" + pathDate.Year + @"\" + pathDate.ToString(@"MM") + @"\" + pathDate.ToString(@"dd");
            // CreateDirectory does nothing when the folder already exists, so this method can be
            // called on every lookup; it throws if the path cannot be created.
            Directory.CreateDirectory(path);
            return path;
        }
        /// <summary>
        /// Same dated layout under applicationDataPath\ApiTemp, and the folder is created on every
        /// call.
        /// </summary>
        public string GetTemporaryFolderPath(DateTime pathDate, string applicationDataPath)
        {
            string path = null;
            path = applicationDataPath + @"\ApiTemp";

            path = path + @"\" + pathDate.Year + @"\" + pathDate.ToString(@"MM") + @"\" + pathDate.ToString(@"dd");
            Directory.CreateDirectory(path);
            return path;
        }


    }
}
