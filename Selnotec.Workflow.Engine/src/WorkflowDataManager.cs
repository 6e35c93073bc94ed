/*
 * Resolves, creates and deletes the disk files behind workflow dataset values, and reads the
 * dataset and value rows that describe them. Path lookups go from a dataset id through
 * TryGetWorkflowDataValue to a row, then to GetWorkflowDataFilePath(DataRow), and then to the
 * overload that builds the final name and, if asked, calls CreateWorkflowDataFileFolder. The two
 * delete methods read the first value of a dataset whose ID_DATATYPE is 'FILE' and STOREINDB is
 * 'N'. They remove its file through DeleteWorkflowDataFile and then delete rows, inside a
 * transaction opened on the shared DataAccess. Each method other than GetTrace traces its entry
 * using the instance id and creation time, and the constructor assigns those before its own first
 * trace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Each instance keeps one Settings and one DataAccess for its lifetime, and every query,
    /// delete and transaction in its methods goes through that same DataAccess object.
    /// </summary>
    public class WorkflowDataManager
    {
        #region Instance variables

        /// <summary>
        /// Set once in the constructor as a 32-digit hex GUID with no hyphens. Together with
        /// classInstanceCreatedAt it goes into every TraceMethod, so trace lines from one instance
        /// can be told apart from those of other instances.
        /// </summary>
        private readonly string classInstanceId;
        private readonly DateTime classInstanceCreatedAt;
        /// <summary>
        /// Either the object the caller passed to the constructor or one built from the settings'
        /// provider name and connection string.
        /// </summary>
        private readonly DataAccess dataAccess;
        private readonly Settings settings;

        #endregion

        #region Static variables

        /// <summary>
        /// Trace switches, e.g:
        /// 
        ///	&lt;switches>
        ///		&lt;add name="Selnotec.Workflow.Engine.WorkflowDataManager" value="All" />
        ///	&lt;/switches>
        /// </summary>
        private static readonly TraceSource MyTraceSource = new TraceSource(MethodBase.GetCurrentMethod().ReflectedType.FullName);

        #endregion

        #region Trace method

        /// <summary>
        /// Reads classInstanceId and classInstanceCreatedAt, so it only gives meaningful values
        /// once the constructor has assigned them. Each call returns a new TraceMethod bound to the
        /// shared static TraceSource.
        /// </summary>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
        }

        #endregion
        
        /// <summary>
        /// Creates the workflow data file folder.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="isRuntime">
        /// <c>true</c> if the data should be created runtime;
        /// otherwise, <c>false</c> (i.e. the data should be created in design mode).
        /// </param>
        /// <returns>The workflow data file folder.</returns>
        public string CreateWorkflowDataFileFolder(DateTime date, bool isRuntime)
        {
            var trace = GetTrace("CreateWorkflowDataFileFolder", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("date", date), 
                new KeyValuePair<string, object>("isRuntime", isRuntime)
            });
            trace.TraceEnter();

            // e.g.: If settings.EngineDataSetPath is 'C:\inetpub\wwwroot\isapi\workfloweng\data\dataset\', then dataSetPath is:
            // * 'C:\inetpub\wwwroot\isapi\workfloweng\data\dataset\runtime\2011\06\28' if runtime
            // * 'C:\inetpub\wwwroot\isapi\workfloweng\data\dataset\design\2011\06\28' otherwise
            string dataSetPath = isRuntime ? settings.EngineDataSetPath + "runtime" : settings.EngineDataSetPath + "design";
            // The same DateTime fills all three slots, but only the year, the two-digit month and
            // the two-digit day are used, so month 3 becomes "03". The time of day never affects
            // the folder. EngineDataSetPath is joined to "runtime" or "design" with no separator,
            // so it must already end with one.
            dataSetPath += string.Format("\\{0}\\{1:MM}\\{2:dd}", date.Year, date, date);

            // Directory.CreateDirectory creates every missing level and does nothing if the folder
            // already exists, so repeated calls for the same date and mode return the same path.
            // IO or permission exceptions reach the caller.
            Directory.CreateDirectory(dataSetPath);

            trace.TraceReturnValue(dataSetPath);
            return dataSetPath;
        }

        /// <summary>
        /// Deletes the workflow data.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        public void DeleteWorkflowData(int datasetId)
        {
            var trace = GetTrace("DeleteWorkflowData", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId)
            });
            trace.TraceEnter();

            // The returned flag says whether this call started a transaction. Only then does this
            // method roll back or commit; when it is false, this method does neither.
            bool transactionStarted = dataAccess.BeginTransaction();
            trace.TraceBeginTransaction(transactionStarted);
            try
            {

            // Get the data value file associated to the data
            const string datasetValueSelectStatement = "SELECT DV.ID_DATASET, DV.NUM_VALUE, D.RUNTIME, D.DATE_CREATION, DV.VALUE_FILE_NAME AS DATA_VALUE_FILENAME "
                                                            + "FROM WFDATASET_VALUE DV, WFDATASET D "
                                                            + "WHERE DV.ID_DATASET=D.ID_DATASET "
                                                            + "AND D.ID_DATASET=@ID_DATASET "
                                                            + "AND DV.NUM_VALUE=1 "
                                                            + "AND D.ID_DATATYPE='FILE' "
                                                            + "AND D.STOREINDB='N'";
            // The same parameter table binds @ID_DATASET for both the SELECT and the DELETE below.
            var parameters = new Hashtable { { "@ID_DATASET", datasetId } };
            DataSet datasetValues = dataAccess.ExecuteQuery(datasetValueSelectStatement, parameters, "WFDATASET_VALUE");
            // Only the first row matters. A dataset that is not of type FILE, is stored in the
            // database, or has no value 1 matches nothing, so no file is touched, but its
            // WFDATASET row is still deleted.
            if (datasetValues.Tables[0].Rows.Count > 0)
            {
                // The file is removed before the row delete. Rollback only reverts database
                // changes, so if the DELETE then fails, the file stays removed.
                DeleteWorkflowDataFile(datasetValues.Tables[0].Rows[0]);
            }
            datasetValues.Dispose();
            
            // Delete WFDATASET data
            const string datasetDeleteStatement = "DELETE FROM WFDATASET WHERE ID_DATASET=@ID_DATASET";
            // Only WFDATASET is targeted here; DeleteWorkflowDataValue is the method that deletes
            // WFDATASET_VALUE rows.
            dataAccess.ExecuteNonQuery(datasetDeleteStatement, parameters);
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack after the rollback.
                if (transactionStarted)
                {
                    dataAccess.RollbackTransaction();
                }
                throw;
            }
            
            // The commit sits outside the try, so an exception from CommitTransaction itself does
            // not trigger the rollback above. The commit is traced before it is attempted.
            if (transactionStarted)
            {
                trace.TraceCommitTransaction();
                dataAccess.CommitTransaction();
            }
            
            trace.TraceReturn();
        }

        /// <summary>
        /// Deletes the workflow data value.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        public void DeleteWorkflowDataValue(int datasetId)
        {
            var trace = GetTrace("DeleteWorkflowDataValue", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId)
            });
            trace.TraceEnter();

            // Same transaction handling as DeleteWorkflowData: commit or rollback happens only if
            // this call started the transaction.
            bool transactionStarted = dataAccess.BeginTransaction();
            trace.TraceBeginTransaction(transactionStarted);
            try
            {

            // Get the data value file associated to the data
            const string datasetValueSelectStatement = "SELECT DV.ID_DATASET, DV.NUM_VALUE, D.RUNTIME, D.DATE_CREATION, DV.VALUE_FILE_NAME AS DATA_VALUE_FILENAME "
                                                            + "FROM WFDATASET_VALUE DV, WFDATASET D "
                                                            + "WHERE DV.ID_DATASET=D.ID_DATASET "
                                                            + "AND D.ID_DATASET=@ID_DATASET "
                                                            + "AND DV.NUM_VALUE=1 "
                                                            + "AND D.ID_DATATYPE='FILE' "
                                                            + "AND D.STOREINDB='N'";
            Hashtable parameters = new Hashtable{ { "@ID_DATASET", datasetId } };
            DataSet datasetValues = dataAccess.ExecuteQuery(datasetValueSelectStatement, parameters, "WFDATASET_VALUE");
            // The file lookup uses the same filter as DeleteWorkflowData, so only value 1 of a
            // FILE dataset with STOREINDB 'N' has a file removed.
            if (datasetValues.Tables[0].Rows.Count > 0)
            {
                DeleteWorkflowDataFile(datasetValues.Tables[0].Rows[0]);
            }
            datasetValues.Dispose();
            
            // Delete WFDATASET_VALUE data
            const string datasetValueDeleteStatement = "DELETE FROM WFDATASET_VALUE WHERE ID_DATASET=@ID_DATASET";
            // This DELETE has no NUM_VALUE filter, so it removes every value row of the dataset,
            // not only value 1, and it keeps the WFDATASET row.
            dataAccess.ExecuteNonQuery(datasetValueDeleteStatement, parameters);
            }
            catch
            {
                if (transactionStarted)
                {
                    dataAccess.RollbackTransaction();
                }
                throw;
            }

            if (transactionStarted)
            {
                trace.TraceCommitTransaction();
                dataAccess.CommitTransaction();
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Deletes the work flow data file.
        /// </summary>
        /// <param name="workflowDataFileValue">The work flow data file value.</param>
        public void DeleteWorkflowDataFile(DataRow workflowDataFileValue)
        {
            var trace = GetTrace("DeleteWorkflowDataFile", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("workflowDataFileValue", workflowDataFileValue)
            });
            // The path below is resolved with createDirectory false, so looking up a file in order
            // to delete it never creates a date folder.
            trace.TraceEnter();

            // Get data value file path
            string valueFilePath = GetWorkflowDataFilePath(workflowDataFileValue, false);

            // Delete value file
            if (string.IsNullOrEmpty(valueFilePath))
            {
                // An empty path comes from a row whose file name column is null. It is traced as
                // an error and the method returns without throwing. The row must still carry an
                // ID_DATASET column for this message.
                trace.TraceError(string.Format("File dataset {0} does not exist", workflowDataFileValue.GetInt32FieldValue("ID_DATASET")));
                trace.TraceReturn();
                return;
            }

            // A file that is already gone is logged rather than raised, so deleting the same value
            // twice does not fail.
            if (!File.Exists(valueFilePath))
            {
                trace.TraceError("File " + valueFilePath + " does not exist");
                trace.TraceReturn();
                return;
            }

            trace.TraceInformation("Delete file " + valueFilePath);
            // Exceptions from File.Delete, such as a locked file or denied access, reach the
            // caller. Inside the delete methods, they cause a rollback.
            File.Delete(valueFilePath);

            trace.TraceReturn();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowDataManager"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="dataAccess">The data access.</param>
        public WorkflowDataManager(Settings settings, DataAccess dataAccess = null)
        {
            // Both values are assigned before the first GetTrace call, because every trace carries
            // them.
            classInstanceId = (Guid.NewGuid()).ToString("N");
            classInstanceCreatedAt = DateTime.Now;
            var trace = GetTrace("WorkflowDataManager", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("settings", settings),
                new KeyValuePair<string, object>("dataAccess", dataAccess)
            });
            trace.TraceEnter();

            // The null check runs after TraceEnter so that the failure is traced. A null
            // dataAccess is allowed and replaced below.
            if (settings == null)
            {
                var exception = new ArgumentNullException("settings");
                trace.TraceThrow(exception);
                throw exception;
            }

            this.settings = settings;
            // When no DataAccess is supplied, a new one is built from the settings, which is why
            // settings must not be null.
            this.dataAccess = dataAccess ?? new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            
            trace.TraceReturn();
        }

        /// <summary>
        /// Gets the work flow data file path.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        /// <param name="createDirectory">if set to <c>true</c> [create directory].</param>
        /// <returns>The work flow data file path.</returns>
        public string GetWorkflowDataFilePath(int datasetId, bool createDirectory = true)
        {
            var trace = GetTrace("GetWorkflowDataFilePath", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId),
                new KeyValuePair<string, object>("createDirectory", createDirectory)
            });
            trace.TraceEnter();

            // Get the file value associated to the dataset id
            DataRow workflowValue;
            // Requests only the four columns the DataRow overload reads. TryGetWorkflowDataValue
            // qualifies "ID_DATASET" as WFDATASET_VALUE.ID_DATASET, and VALUE_FILE_NAME arrives
            // unaliased, which the next overload accepts.
            if (!TryGetWorkflowDataValue(datasetId, new[] {"ID_DATASET", "RUNTIME", "DATE_CREATION", "VALUE_FILE_NAME"}, out workflowValue))
            {
                trace.TraceInformation(string.Format("The file dataset {0} has no value", datasetId));
                // A dataset with no value 1 row yields null, just as a row with a null file name
                // does, so callers cannot tell the two cases apart from the result.
                return null;
            }
            
            // Get data value file path
            string workflowDataFilePath = GetWorkflowDataFilePath(workflowValue, createDirectory);

            trace.TraceReturnValue(workflowDataFilePath);
            return workflowDataFilePath;
        }

        /// <summary>
        /// Gets the workflow data file path.
        /// </summary>
        /// <param name="workflowDataFileValue">The workflow data file value.</param>
        /// <param name="createDirectory">if set to <c>true</c> [create directory].</param>
        /// <returns>The workflow data file path.</returns>
        public string GetWorkflowDataFilePath(DataRow workflowDataFileValue, bool createDirectory = true)
        {
            var trace = GetTrace("GetWorkflowDataFilePath", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("workflowDataFileValue", workflowDataFileValue),
                new KeyValuePair<string, object>("createDirectory", createDirectory)
            });
            trace.TraceEnter();

            // The delete queries alias the file name as DATA_VALUE_FILENAME, while rows from
            // TryGetWorkflowDataValue carry VALUE_FILE_NAME. This lets both row shapes work, and
            // the alias wins if a row has both columns.
            string dataValueColumn = workflowDataFileValue.Table.Columns.Contains("DATA_VALUE_FILENAME")
                                        ? "DATA_VALUE_FILENAME"
                                        : "VALUE_FILE_NAME";
            string dataValueFilename = workflowDataFileValue.GetStringFieldValue(dataValueColumn);

            // Returning here means no directory is created, even when createDirectory is true.
            if (dataValueFilename == null)
            {
                // File value was not set
                return null;
            }

            int datasetId = workflowDataFileValue.GetInt32FieldValue("ID_DATASET", -1);
            // Any RUNTIME value other than exactly "Y", including lowercase "y", selects the
            // design folder.
            bool isRuntime = workflowDataFileValue.GetStringFieldValue("RUNTIME") == "Y";
            // DATE_CREATION picks the year, month and day folder, so a file is found again only
            // while the row keeps the same creation date it had when the path was first built.
            DateTime dateCreated = workflowDataFileValue.GetDateTimeFieldValue("DATE_CREATION", DateTime.MinValue);

            string workflowDataFilePath = GetWorkflowDataFilePath(datasetId, dataValueFilename, dateCreated, isRuntime,
                createDirectory);

            trace.TraceReturnValue(workflowDataFilePath);
            return workflowDataFilePath;
        }

        /// <summary>
        /// Gets the work flow data file path.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="createdAt">The date of creation.</param>
        /// <param name="isRuntime">if set to <c>true</c> [is runtime].</param>
        /// <param name="createDirectory">if set to <c>true</c> [create directory].</param>
        /// <returns>The work flow data file path.</returns>
        public string GetWorkflowDataFilePath(int datasetId, string fileName, DateTime createdAt, bool isRuntime, bool createDirectory = true)
        {
            var trace = GetTrace("GetWorkflowDataFilePath", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId),
                new KeyValuePair<string, object>("fileName", fileName),
                new KeyValuePair<string, object>("createdAt", createdAt),
                new KeyValuePair<string, object>("isRuntime", isRuntime),
                new KeyValuePair<string, object>("createDirectory", createDirectory)
            });
            trace.TraceEnter();

            // Only the extension of the stored name survives. For dataset 12500 and "report.pdf"
            // the name becomes "12500-1.pdf", and a name with no extension gives "12500-1". The
            // fixed 1 matches the NUM_VALUE 1 that every query here reads.
            if (fileName == null)
            {
                return null;
            }

            // e.g. 12500-1.pdf
            fileName = string.Format("{0}-{1}{2}", datasetId, 1, Path.GetExtension(fileName));

            // Without createDirectory, the folder string is rebuilt inline by the same rule as
            // CreateWorkflowDataFileFolder. Both must stay identical, or a path computed without
            // creating the folder would differ from one computed with it.
            string dataFileFolder = (createDirectory
                                        ? CreateWorkflowDataFileFolder(createdAt, isRuntime)
                                        : (isRuntime
                                            ? settings.EngineDataSetPath + "runtime"
                                            : settings.EngineDataSetPath + "design")
                                            + string.Format("\\{0}\\{1:MM}\\{2:dd}", createdAt.Year,
                                                createdAt, createdAt));

            // Joined with a backslash, matching the separators used when building the folder.
            string workflowDataFilePath = dataFileFolder + "\\" + fileName;

            trace.TraceReturnValue(workflowDataFilePath);
            return workflowDataFilePath;
        }

        /// <summary>
        /// Gets the work flow data file value.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        /// <param name="includeProcessAndRequestInfo">if set to <c>true</c> [include process and request info].</param>
        /// <returns>The work flow data file value.</returns>
        /// <exception cref="InvalidOperationException">
        /// The file data does not exist.
        /// </exception>
        public DataRow GetWorkflowDataFileValue(int datasetId, bool includeProcessAndRequestInfo)
        {
            var trace = GetTrace("GetWorkflowDataFileValue", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId),
                new KeyValuePair<string, object>("includeProcessAndRequestInfo", includeProcessAndRequestInfo)
            });
            trace.TraceEnter();

            // Get data value
            string selectStatement = "SELECT WFDATASET.STOREINDB, WFDATASET_VALUE.VALUE_FILE_NAME, WFDATASET_VALUE.VALUE_FILE_DESCRIPTION, WFDATASET_VALUE.VALUE_FILE_CONTENTTYPE, WFDATASET_VALUE.VALUE_FILE_ORIGINALPATH, WFDATASET_VALUE.VALUE_FILE_SIZE, WFDATASET_VALUE.VALUE_FILE_DATELASTMODIFIED, WFDATASET.ID_DATATYPE ";
            string fromStatement = "FROM WFDATASET INNER JOIN WFDATASET_VALUE ON WFDATASET.ID_DATASET=WFDATASET_VALUE.ID_DATASET ";
            const string whereStatement = "WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET AND WFDATASET_VALUE.NUM_VALUE=@NUM_VALUE AND WFDATASET.ID_DATATYPE=@ID_DATATYPE";

            // Aliases prefixed P_, PI_ and AI_ keep the columns of the three link tables apart.
            // The LEFT JOINs keep datasets that have no links, leaving nulls in those columns. A
            // dataset linked several times can produce several rows, of which only the first is
            // returned.
            if (includeProcessAndRequestInfo)
            {
                selectStatement += ", PR.ID_PROCESS P_ID_PROCESS, PR.ID_RELDATA P_ID_RELDATA " + 
                                    ", R1.ID_PROCESS PI_ID_PROCESS, PIR.ID_RELDATA PI_ID_RELDATA, PIR.ID_PROCESS_INST PI_ID_PROCESS_INST " +
                                    ", R2.ID_PROCESS AI_ID_PROCESS, AIR.ID_RELDATA AI_ID_RELDATA, AIR.ID_PROCESS_INST AI_ID_PROCESS_INST ";
                fromStatement += "LEFT JOIN WFPROCESS_RELDATA PR ON WFDATASET.ID_DATASET=PR.ID_DATASET_DEFAULT " +
                                 "LEFT JOIN WFPROCESS_INST_RELDATA PIR ON WFDATASET.ID_DATASET=PIR.ID_DATASET " +
                                 "LEFT JOIN WFRELDATA R1 ON PIR.ID_RELDATA=R1.ID_RELDATA " +
                                 "LEFT JOIN WFACTIVITY_INST_RELDATA AIR ON WFDATASET.ID_DATASET=AIR.ID_DATASET " +
                                 "LEFT JOIN WFRELDATA R2 ON AIR.ID_RELDATA=R2.ID_RELDATA ";
            }

            // The WHERE clause is appended last so that the joins added above come before it in
            // the SQL.
            string query = selectStatement + fromStatement + whereStatement;

            // The data type is bound as "FILE", so a dataset of any other type matches nothing and
            // leads to the exception below.
            var parameters = new Hashtable
            {
                {"@NUM_VALUE", 1},
                {"@ID_DATASET", datasetId},
                {"@ID_DATATYPE", "FILE"}
            };

            DataSet workflowValues = dataAccess.ExecuteQuery(query, parameters, "WFDATASET_VALUE");
            // The empty DataSet is disposed before throwing, because no row from it will be
            // returned.
            if (workflowValues.Tables[0].Rows.Count == 0)
            {
                workflowValues.Dispose();
                var exception = new InvalidOperationException("The file data does not exist.");
                trace.TraceThrow(exception);
                throw exception;
            }

            DataRow workflowValue = workflowValues.Tables[0].Rows[0];
            trace.TraceReturnValue(workflowValue);
            return workflowValue;
        }

        /// <summary>
        /// Gets the workflow data value.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <returns>The workflow data value row.</returns>
        public DataRow GetWorkflowDataValue(int datasetId, string[] selectedColumns)
        {
            var trace = GetTrace("GetWorkflowDataValue", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId),
                new KeyValuePair<string, object>("selectedColumns", selectedColumns)
            });
            trace.TraceEnter();

            string columnsToSelect;
            // With no column list, only the WFDATASET columns are selected. A "*" entry selects
            // instead all WFDATASET_VALUE columns.
            if (selectedColumns == null)
            {
                columnsToSelect = "WFDATASET.*";
            }
            else
            {
                var columnsToSelectHashtable = new Hashtable();
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "*":
                            columnsToSelectHashtable.Add("WFDATASET_VALUE.*", null);
                            break;

                        // ID_DATASET exists in both joined tables, so it is qualified to avoid an
                        // ambiguous column in the SELECT.
                        case "ID_DATASET":
                            columnsToSelectHashtable.Add("WFDATASET_VALUE.ID_DATASET", null);
                            break;

                        default:
                            // Other names pass through unchanged. Hashtable.Add throws
                            // ArgumentException on a repeated key, so a list such as {"*",
                            // "WFDATASET_VALUE.*"} or a repeated name fails here.
                            columnsToSelectHashtable.Add(column, null);
                            break;
                    }
                }

                columnsToSelect = dataAccess.BuildSelectStatement(columnsToSelectHashtable);
            }

            // Only the value 1 row is read. When none exists this method throws, whereas
            // TryGetWorkflowDataValue returns false for the same case.
            string workflowValueSelectStatement = "SELECT " + columnsToSelect
                                                            + " FROM WFDATASET, WFDATASET_VALUE WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET "
                                                            + "  AND WFDATASET.ID_DATASET = WFDATASET_VALUE.ID_DATASET "
                                                            + "  AND NUM_VALUE=1";
            var parameters = new Hashtable { { "@ID_DATASET", datasetId } };
            DataSet workflowValues = dataAccess.ExecuteQuery(workflowValueSelectStatement, parameters, "WFDATASET_VALUE");
            if (workflowValues.Tables[0].Rows.Count == 0)
            {
                workflowValues.Dispose();
                var exception = new InvalidOperationException("The workflow data value does not exist.");
                trace.TraceThrow(exception);
                throw exception;
            }

            DataRow workflowValue = workflowValues.Tables[0].Rows[0];
            trace.TraceReturnValue(workflowValue);
            return workflowValue;
        }

        /// <summary>
        /// Tries to get a workflow data value.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <param name="workflowDataValue">The workflow data value row.</param>
        /// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
        private bool TryGetWorkflowDataValue(int datasetId, string[] selectedColumns, out DataRow workflowDataValue)
        {
            var trace = GetTrace("TryGetWorkflowDataValue", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId),
                new KeyValuePair<string, object>("selectedColumns", selectedColumns)
            });
            trace.TraceEnter();

            string columnsToSelect;
            // Same column mapping as GetWorkflowDataValue: null selects WFDATASET columns, "*"
            // selects WFDATASET_VALUE columns, ID_DATASET is qualified, and repeated names throw.
            if (selectedColumns == null)
            {
                columnsToSelect = "WFDATASET.*";
            }
            else
            {
                var columnsToSelectHashtable = new Hashtable();
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "*":
                            columnsToSelectHashtable.Add("WFDATASET_VALUE.*", null);
                            break;

                        case "ID_DATASET":
                            columnsToSelectHashtable.Add("WFDATASET_VALUE.ID_DATASET", null);
                            break;

                        default:
                            columnsToSelectHashtable.Add(column, null);
                            break;
                    }
                }

                columnsToSelect = dataAccess.BuildSelectStatement(columnsToSelectHashtable);
            }

            string workflowValueSelectStatement = "SELECT " + columnsToSelect
                                                            + " FROM WFDATASET, WFDATASET_VALUE WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET "
                                                            + "  AND WFDATASET.ID_DATASET = WFDATASET_VALUE.ID_DATASET "
                                                            + "  AND NUM_VALUE=1";
            var parameters = new Hashtable { { "@ID_DATASET", datasetId } };
            DataSet workflowValues = dataAccess.ExecuteQuery(workflowValueSelectStatement, parameters, "WFDATASET_VALUE");
            // No value 1 row sets the out value to null and returns false, with no exception.
            if (workflowValues.Tables[0].Rows.Count == 0)
            {
                workflowValues.Dispose();
                trace.TraceReturnValue(false);
                workflowDataValue = null;
                return false;
            }

            // Callers read the returned row after the Dispose call below, as
            // GetWorkflowDataFilePath does.
            workflowDataValue = workflowValues.Tables[0].Rows[0];
            workflowValues.Dispose();
            trace.TraceReturnValue(true);
            return true;
        }

        /// <summary>
        /// Determines whether the workflow data value exists.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        /// <returns><c>true</c> If the data value exists, <c>false</c> otherwise.</returns>
        public bool WorkflowDataValueExists(int datasetId)
        {
            var trace = GetTrace("WorkflowDataValueExists", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId)
            });
            trace.TraceEnter();

            // Checks only that a value 1 row exists, whatever the dataset's type or storage flag.
            const string dataValueSelectStatement = "SELECT ID_DATASET FROM WFDATASET_VALUE WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET "
                                                            + "AND NUM_VALUE=1";

            var parameters = new Hashtable { { "@ID_DATASET", datasetId } };
            DataSet dataValues = dataAccess.ExecuteQuery(dataValueSelectStatement, parameters, "WFDATASET_VALUE");
            // Any returned row counts as existing; the row contents are not inspected.
            if (dataValues.Tables[0].Rows.Count == 0)
            {
                trace.TraceReturnValue(false);
                return false;
            }

            trace.TraceReturnValue(true);
            return true;
        }

        /// <summary>
        /// Determines whether the data is stored in database.
        /// </summary>
        /// <param name="datasetId">The dataset id.</param>
        /// <returns>
        /// <c>true</c> if the data is stored in database; otherwise, <c>false</c>.
        /// </returns>
        public bool IsWorkflowDataStoredInDatabase(int datasetId)
        {
            var trace = GetTrace("IsWorkflowDataStoredInDatabase", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("datasetId", datasetId)
            });
            trace.TraceEnter();

            const string datasetSelectStatement = "SELECT COUNT(ID_DATASET) FROM WFDATASET WHERE ID_DATASET=@ID_DATASET AND STOREINDB='Y'";

            var parameters = new Hashtable { { "@ID_DATASET", datasetId } };
            // The scalar COUNT is read as an Int32 before the comparison below.
            int dataCount = dataAccess.ExecuteScalar(datasetSelectStatement, parameters, 0).GetInt32FieldValue(0);

            // Only a count of exactly 1 gives true. A missing dataset, or one whose STOREINDB is
            // anything but 'Y', counts 0 and gives false.
            if (dataCount == 1)
            {
                trace.TraceReturnValue(true);
                return true;
            }

            trace.TraceReturnValue(false);
            return false;
        }
    }
}
