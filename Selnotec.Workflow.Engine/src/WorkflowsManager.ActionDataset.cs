/*
 * Builds, resets and removes the per-action copy of a process instance's relevant data, and sets
 * or clears the locks other open actions place on that data. Each database-changing method opens a
 * transaction, calls AcquireRequestLock first, and commits or rolls back only when its own
 * BeginTransaction call returned true. File work on disk happens after that block ends.
 * InitializeActionDataset chains DeleteActionDataset and CreateActionDataset. DeleteActionDataset
 * and DeleteActionFileDataset pass file rows to DeleteActionFileData. The public
 * TryCreateActionDataLocks loads the action row and hands it to the private overload that does the
 * work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Newtonsoft.Json.Serialization;

namespace Selnotec.Workflow.Engine
{
    public partial class WorkflowsManager
    {
        #region Action Dataset

        /// <summary>
        /// Gives an action instance its own datasets, one per relevant data its activity parameters
        /// map to, filled with the first value held by the process instance. It then puts each FILE
        /// value on disk under the new dataset's path, either from database bytes or by copying the
        /// process-level file.
        /// </summary>
        private void CreateActionDataset(int processInstanceId, int activityInstanceId)
        {
            TraceMethod method = GetTrace(
                "CreateActionDataset",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
                });


            method.TraceEnter();

            string query;
            Hashtable parameters = new Hashtable();
            // The returned flag decides whether this method commits or rolls back; when it is
            // false, neither happens here and the surrounding transaction owns the outcome.
            bool beginTransaction = myDataAccess.BeginTransaction();

            method.TraceBeginTransaction(beginTransaction);
            try
            {
                // Runs inside the try, so a failure to take the lock rolls back a transaction this
                // method opened.
                AcquireRequestLock(processInstanceId, activityInstanceId, beginTransaction);
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);

                // Get the number of relevant data for the specified action
                query = "SELECT COUNT(DISTINCT R.ID_RELDATA) " +
                        " FROM WFRELDATA R, WFACTIVITY_PARAM AP, WFACTIVITY_INST AI " +
                        " WHERE AP.ID_PROCESS=AI.ID_PROCESS " +
                        "   AND AP.ID_ACTIVITY=AI.ID_ACTIVITY " +
                        "   AND AP.MAPTO='RELDATA' " +
                        "   AND (R.ID_RELDATA=AP.ID_RELDATA OR R.ID_RELDATA=AP.ID_RELDATA_DEFAULT) " +
                        "   AND AI.ID_PROCESS_INST=@ID_PROCESS_INST " +
                        "   AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                // A relevant data mapped through both ID_RELDATA and ID_RELDATA_DEFAULT, or by
                // several parameters, is counted once, and this count sizes the block of dataset
                // keys reserved next. When it is zero, all three inserts are skipped.
                int count = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, parameters), 0);
                if (count > 0)
                {
                    // Increment the counter and retrieve the lastKey value. The first one to use will be OldlastKey + 1
                    int lastKey = IncrementCounter("WFDATASET.ID_DATASET", count) - count;

                    // Insert data set in WFDATASET which do not exist
                    parameters.Clear();
                    // Worked example: if the counter stood at 100 and count is 3, IncrementCounter
                    // yields 103, lastKey is 100, and ROW_NUMBER 1..3 plus @ID_DATASET produces
                    // keys 101, 102 and 103.
                    parameters.Add("@ID_DATASET", lastKey);
                    parameters.Add("@DATE_CREATION", DateTime.UtcNow);
                    parameters.Add("@DATE_UPDATE", DateTime.UtcNow);
                    parameters.Add("@RUNTIME", "Y");
                    parameters.Add("@ID_PROCESS_INST", processInstanceId);
                    parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
                    // Both this insert and the next number rows with ROW_NUMBER ordered by
                    // ID_RELDATA from the same lastKey. That keeps each new WFDATASET key equal to
                    // the ID_DATASET given to the same relevant data in WFACTIVITY_INST_RELDATA.
                    // STOREINDB is taken from the process definition, and RUNTIME='Y' is what
                    // DeleteActionDataset later filters on.
                    query = "INSERT INTO WFDATASET (ID_DATASET, ID_DATATYPE, DATE_CREATION, DATE_UPDATE, RUNTIME, STOREINDB) " +
                            " SELECT ROW_NUMBER() OVER (ORDER BY ID_RELDATA) + @ID_DATASET, ID_DATATYPE, @DATE_CREATION, @DATE_UPDATE, @RUNTIME, RELDATA_STOREINDB " +
                            " FROM ( " +
                            "   SELECT DISTINCT R.ID_RELDATA, R.ID_DATATYPE, P.RELDATA_STOREINDB " +
                            "   FROM WFRELDATA R, WFACTIVITY_PARAM AP, WFACTIVITY_INST AI, WFPROCESS P " +
                            "   WHERE AP.ID_PROCESS=AI.ID_PROCESS " +
                            "     AND AP.ID_PROCESS=P.ID_PROCESS " +
                            "     AND AP.ID_ACTIVITY=AI.ID_ACTIVITY " +
                            "     AND AP.MAPTO='RELDATA' " +
                            "     AND (R.ID_RELDATA=AP.ID_RELDATA OR R.ID_RELDATA=AP.ID_RELDATA_DEFAULT) " +
                            "     AND AI.ID_PROCESS_INST=@ID_PROCESS_INST " +
                            "     AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST " +
                            " ) T";
                    myDataAccess.ExecuteNonQuery(query, parameters);

                    // Insert relevant data associated to the activity instance
                    parameters.Clear();
                    parameters.Add("@ID_DATASET", lastKey);
                    parameters.Add("@ID_PROCESS_INST", processInstanceId);
                    parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
                    // The inner ROW_NUMBER partitions by relevant data and keeps only the row with
                    // the greatest DIRECTION in descending sort order. This way a relevant data
                    // mapped by several parameters yields exactly one row, matching the single key
                    // reserved for it.
                    query = "INSERT INTO WFACTIVITY_INST_RELDATA (ID_PROCESS_INST, ID_ACTIVITY_INST, ID_RELDATA, DIRECTION, ID_DATASET) " +
                            " SELECT @ID_PROCESS_INST, @ID_ACTIVITY_INST, ID_RELDATA, DIRECTION, ROW_NUMBER() OVER (ORDER BY ID_RELDATA) + @ID_DATASET " +
                            " FROM ( " +
                            "     SELECT AP2.ID_RELDATA, AP2.DIRECTION " +
                            "     FROM ( " +
                            "         SELECT R.ID_RELDATA, AP.DIRECTION, ROW_NUMBER() OVER (PARTITION BY R.ID_RELDATA ORDER BY AP.DIRECTION DESC) AS MY_ROW_NUM " +
                            "         FROM WFRELDATA R, WFACTIVITY_PARAM AP, WFACTIVITY_INST AI " +
                            "         WHERE AP.ID_PROCESS=AI.ID_PROCESS " +
                            "             AND AP.ID_ACTIVITY=AI.ID_ACTIVITY " +
                            "             AND AP.MAPTO='RELDATA' " +
                            "             AND (R.ID_RELDATA=AP.ID_RELDATA OR R.ID_RELDATA=AP.ID_RELDATA_DEFAULT) " +
                            "             AND AI.ID_PROCESS_INST=@ID_PROCESS_INST " +
                            "             AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST " +
                            "     ) AP2 " +
                            "     WHERE AP2.MY_ROW_NUM=1 " +
                            " ) T";

                    myDataAccess.ExecuteNonQuery(query, parameters);

                    // Insert data set value
                    parameters.Clear();
                    parameters.Add("@ID_PROCESS_INST", processInstanceId);
                    parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
                    // Copies only value number 1 of each relevant data's process-instance dataset
                    // into the matching new action dataset. A relevant data whose process dataset
                    // has no such value gets a WFDATASET row but no value row.
                    query = "INSERT INTO WFDATASET_VALUE (ID_DATASET, NUM_VALUE, VALUE_TEXT, VALUE_DATETIME, VALUE_NUMERIC, VALUE_FILE_NAME, VALUE_FILE_SIZE, VALUE_FILE_CONTENTTYPE, VALUE_FILE_DESCRIPTION, VALUE_FILE_ORIGINALPATH, VALUE_FILE_DATELASTMODIFIED, VALUE_FILE_CONTENT) " +
                            " SELECT AIR.ID_DATASET, DSV.NUM_VALUE, DSV.VALUE_TEXT, DSV.VALUE_DATETIME, DSV.VALUE_NUMERIC, DSV.VALUE_FILE_NAME, DSV.VALUE_FILE_SIZE, DSV.VALUE_FILE_CONTENTTYPE, DSV.VALUE_FILE_DESCRIPTION, DSV.VALUE_FILE_ORIGINALPATH, DSV.VALUE_FILE_DATELASTMODIFIED, DSV.VALUE_FILE_CONTENT " +
                            " FROM WFACTIVITY_INST_RELDATA AIR, WFPROCESS_INST_RELDATA PIR, WFDATASET_VALUE DSV " +
                            " WHERE AIR.ID_PROCESS_INST=PIR.ID_PROCESS_INST " +
                            "   AND AIR.ID_RELDATA=PIR.ID_RELDATA " +
                            "   AND PIR.ID_DATASET=DSV.ID_DATASET " +
                            "   AND DSV.NUM_VALUE=1 " +
                            "   AND AIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                            "   AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                    myDataAccess.ExecuteNonQuery(query, parameters);
                }

                // Committing here, before any file is touched, means a later file error cannot
                // undo these rows when this method owns the transaction.
                if (beginTransaction)
                {
                    method.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the SQL block rolls back this method's own transaction and
                // rethrows with the original stack, so no file step runs.
                method.TraceCatch(ex);

                if (beginTransaction)
                {
                    method.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }

                method.TraceThrow(ex);

                throw;
            }

            // Create associated files
            parameters.Clear();
            // Reads every FILE-typed value that was just copied, pairing the process-level dataset
            // (ID_DATASET_REQUEST) with the action's new dataset (ID_DATASET).
            parameters.Add("@ID_DATATYPE", "FILE");
            parameters.Add("@ID_PROCESS_INST", processInstanceId);
            parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
            query = "SELECT DSV.ID_DATASET AS ID_DATASET_REQUEST, DSV.NUM_VALUE, DSV.VALUE_FILE_NAME, DSV.VALUE_FILE_CONTENT, D.STOREINDB, AIR.ID_DATASET " +
                    " FROM WFACTIVITY_INST_RELDATA AIR, WFPROCESS_INST_RELDATA PIR, WFDATASET_VALUE DSV, WFDATASET D " +
                    " WHERE AIR.ID_PROCESS_INST=PIR.ID_PROCESS_INST " +
                    "   AND AIR.ID_RELDATA=PIR.ID_RELDATA " +
                    "   AND PIR.ID_DATASET=DSV.ID_DATASET " +
                    "   AND DSV.NUM_VALUE=1 " +
                    "   AND PIR.ID_DATASET=D.ID_DATASET " +
                    "   AND D.ID_DATATYPE=@ID_DATATYPE " +
                    "   AND AIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                    "   AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
            // STOREINDB in this result comes from the process-level WFDATASET row, not the new
            // action one.
            DataSet dataset = myDataAccess.ExecuteQuery(query, parameters, "WFRELDATA");
            foreach (DataRow dataRow in dataset.Tables["WFRELDATA"].Rows)
            {
                int currentProcessDatasetId = DataAccess.GetInt32FieldValue(dataRow, "ID_DATASET");
                bool storeInDb = DataAccess.GetStringFieldValue(dataRow, "STOREINDB", "N") == "Y";

                // A missing path for the new dataset is logged and the row skipped rather than
                // failing the whole action.
                var currentFilePath = WorkflowDataManager.GetWorkflowDataFilePath(currentProcessDatasetId, true);

                if (!string.IsNullOrEmpty(currentFilePath))
                {
                    // On Windows, paths starting with "/" are treated as virtual paths and mapped through
                    // the current HTTP context, which only exists during a web request; elsewhere "/" is the root.
                    if (currentFilePath.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                    {
                        currentFilePath = System.Web.HttpContext.Current.Server.MapPath(currentFilePath);
                    }
                }
                else
                {
                    method.TraceError(string.Format("The file dataset {0} path is empty or null", currentProcessDatasetId));
                    continue;
                }

                // When content lives in the database, the file is rebuilt from VALUE_FILE_CONTENT;
                // otherwise the process-level file on disk is copied.
                if (storeInDb)
                {
                    // A null file name or null content only logs and leaves no file, without
                    // raising an error.
                    if (dataRow["VALUE_FILE_NAME"] == DBNull.Value || dataRow["VALUE_FILE_CONTENT"] == DBNull.Value)
                    {
                        method.TraceInformation(string.Format("The file dataset {0} content is null", currentProcessDatasetId));
                    }
                    else
                    {
                        try
                        {
                            method.TraceInformation(string.Format("Create file {0} with database content for dataset {1}", currentFilePath, currentProcessDatasetId));
                            // WriteAllBytes overwrites any file already at the destination path.
                            File.WriteAllBytes(currentFilePath, (byte[])dataRow["VALUE_FILE_CONTENT"]);
                        }
                        catch (Exception ex)
                        {
                            method.TraceCatch(ex);

                            // Any write error is wrapped as ErrorAclFileCopy with the original
                            // exception kept as inner, and stops processing of the remaining rows.
                            WorkflowException aclException = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, "CreateActionContext", ex.Message, ex);
                            method.TraceThrow(aclException);
                            throw aclException;
                        }
                    }
                }
                else
                {
                    // The process-level dataset id falls back to -1 when the column is null,
                    // before its path is looked up.
                    int requestProcessDatasetId = DataAccess.GetInt32FieldValue(dataRow, "ID_DATASET_REQUEST", -1);
                    var requestFilePath = WorkflowDataManager.GetWorkflowDataFilePath(requestProcessDatasetId, true);

                    if (!string.IsNullOrEmpty(requestFilePath))
                    {
                        if (requestFilePath.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                        {
                            requestFilePath = System.Web.HttpContext.Current.Server.MapPath(requestFilePath);
                        }
                    }
                    else
                    {
                        method.TraceError(string.Format("The file dataset {0} path is empty or null", requestProcessDatasetId));
                        continue;
                    }

                    // A missing source file is only logged, so the action dataset then has no file
                    // on disk.
                    if (!File.Exists(requestFilePath))
                    {
                        method.TraceInformation(string.Format("The file dataset {0}: {1} does not exist", requestProcessDatasetId, requestFilePath));
                    }
                    else
                    {
                        try
                        {
                            method.TraceInformation("File copy " + requestFilePath + " to " + currentFilePath);
                            // The true argument lets the copy replace a file left at the
                            // destination.
                            File.Copy(requestFilePath, currentFilePath, true);
                        }
                        catch (Exception ex)
                        {
                            method.TraceCatch(ex);

                            WorkflowException aclException = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, "CreateActivityInstanceContext", ex.Message, ex);
                            method.TraceThrow(aclException);
                            throw aclException;
                        }
                    }
                }
            }
            // Released only when the loop completes; the thrown wrap-up exceptions leave it to the
            // garbage collector.
            dataset.Dispose();

            method.TraceReturn(null);
        }

        /// <summary>
        /// Removes the runtime datasets and activity links of one action, or of every action in the
        /// process instance when activityInstanceId is null, then deletes their files.
        /// </summary>
        private void DeleteActionDataset(int processInstanceId, int? activityInstanceId = null)
        {
            TraceMethod method = GetTrace(
                "DeleteActionDataset",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                });

            method.TraceEnter();
            bool beginTransaction = myDataAccess.BeginTransaction();

            method.TraceBeginTransaction(beginTransaction);
            DataSet dataset;
            try
            {
                // The file rows are read after the lock but before the deletes, while the dataset
                // rows that give each file its path still exist.
                AcquireRequestLock(processInstanceId, activityInstanceId, beginTransaction);
                // Retrieve data set files
                dataset = GetActionFileDataset(processInstanceId, activityInstanceId, false);

                // Delete data set
                string query =
                    "SELECT AIR.ID_DATASET " +
                    "FROM WFACTIVITY_INST_RELDATA AIR " +
                        "WHERE AIR.ID_PROCESS_INST=@ID_PROCESS_INST";
                if (activityInstanceId.HasValue)
                {
                    query += " AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                }
                // The SELECT is wrapped as a subquery, for example becoming DELETE FROM WFDATASET
                // WHERE RUNTIME='Y' AND ID_DATASET IN (SELECT AIR.ID_DATASET ... AND
                // AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST). Only datasets marked as runtime are
                // removed.
                query = "DELETE FROM WFDATASET WHERE RUNTIME='Y' AND ID_DATASET IN (" + query + ")";

                Hashtable parameters = new Hashtable();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                // The same parameter table serves both deletes, so the activity filter is added
                // once and applies to both queries.
                if (activityInstanceId.HasValue) parameters.Add("@ID_ACTIVITY_INST", activityInstanceId.Value);
                myDataAccess.ExecuteNonQuery(query, parameters);

                // Delete row in WFACTIVITY_INST_RELDATA for the activity
                query = "DELETE FROM WFACTIVITY_INST_RELDATA WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
                if (activityInstanceId.HasValue)
                {
                    query += " AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                }

                // This runs second because the WFDATASET delete finds its keys through these rows;
                // reversing the order would leave those datasets in place.
                myDataAccess.ExecuteNonQuery(query, parameters);

                if (beginTransaction)
                {
                    method.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                method.TraceCatch(ex);

                if (beginTransaction)
                {
                    method.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                method.TraceThrow(ex);
                throw;
            }

            // Delete action files
            foreach (DataRow dataRow in dataset.Tables[0].Rows)
            {
                // Files are deleted only after the database work has succeeded and, when owned
                // here, committed; a failed delete rethrows before reaching this loop.
                DeleteActionFileData(dataRow);
            }

            method.TraceReturn(null);
        }

        /// <summary>
        /// Deletes from disk every file that shares the base name of the data row's file path,
        /// whatever its extension.
        /// </summary>
        private void DeleteActionFileData(DataRow fileDataValue)
        {
            TraceMethod method = GetTrace(
                "DeleteActionFileData",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("fileDataValue", fileDataValue), 
                });

            method.TraceEnter();
            // Delete file Data
            string fileName = WorkflowDataManager.GetWorkflowDataFilePath(fileDataValue, false);
            // A row without a resolvable path is logged by dataset id and ignored.
            if (string.IsNullOrEmpty(fileName))
            {
                var dataSetId = DataAccess.GetInt32FieldValue(fileDataValue, "ID_DATASET");
                method.TraceError(string.Format("The file dataset {0} doesn't have a path", dataSetId));
                return;
            }
            
            string fileNameOnly = Path.GetFileNameWithoutExtension(fileName);
            // The folder is cut at the last backslash, so the path is expected in Windows form
            // here.
            string folder = fileName.Substring(0, fileName.LastIndexOf("\\", StringComparison.Ordinal));
            if (!Directory.Exists(folder))
            {
                method.TraceError("Folder " + folder + " does not exist");
                return;
            }

            // Worked example: for a path ending in 123.pdf the pattern is 123.*, which also
            // matches siblings such as 123.txt, and all of them are removed.
            string[] files = Directory.GetFiles(folder, fileNameOnly + ".*");
            foreach (string file in files)
            {
                try
                {
                    method.TraceInformation("Delete file " + file);
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and swallowed, so the remaining files are still
                    // attempted and the caller sees no error.
                    method.TraceCatch(ex);
                }
            }

            method.TraceReturn(null);
        }

        /// <summary>
        /// Deletes the files of one action's file dataset without touching any database row.
        /// isDatabaseStorage is passed through to GetActionFileDataset to choose which rows are
        /// returned.
        /// </summary>
        private void DeleteActionFileDataset(int processInstanceId, int activityInstanceId, bool isDatabaseStorage)
        {
            TraceMethod method = GetTrace(
                "DeleteActionFileDataset",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), 
                    new KeyValuePair<string, object>("activityInstanceId", isDatabaseStorage), 
                });

            method.TraceEnter();
            var data = GetActionFileDataset(processInstanceId, activityInstanceId, isDatabaseStorage);

            foreach (DataRow fileDataValue in data.Tables[0].Rows)
            {
                DeleteActionFileData(fileDataValue);
            }

            method.TraceReturn(null);
        }

        /// <summary>
        /// Resets an action's data: existing datasets are removed first so CreateActionDataset
        /// never adds a second set for the same action. connectedUser is used only in the trace.
        /// </summary>
        public void InitializeActionDataset(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
        {
            TraceMethod method = GetTrace(
                "InitializeActionDataset",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("connectedUser", connectedUser),
                });

            method.TraceEnter();

            if (ActionDatasetExists(processInstanceId, activityInstanceId))
            {
                method.TraceInformation(string.Format("Action {0}-{1} has associated data to reset", processInstanceId, activityInstanceId));
                // The delete and the following create each manage their own transaction, so
                // without an outer transaction a failing create leaves the old data already
                // deleted.
                DeleteActionDataset(processInstanceId, activityInstanceId);
            }

            CreateActionDataset(processInstanceId, activityInstanceId);

            method.TraceReturn(null);
        }

        #endregion

        #region Data Lock

        /// <summary>
        /// Clears the lock flag, date and user on the process-instance relevant data that this
        /// action maps with a direction other than IN, whoever set the lock.
        /// </summary>
        public void RemoveActionDataLocks(int processInstanceId, int activityInstanceId)
        {
            TraceMethod method = GetTrace(
                "RemoveActionDataLocks",
                new List<KeyValuePair<string, object>>()
                {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                });

            method.TraceEnter();

            bool beginTransaction = myDataAccess.BeginTransaction();

            method.TraceBeginTransaction(beginTransaction);
            try
            {
                AcquireRequestLock(processInstanceId, activityInstanceId, beginTransaction);
                Hashtable parameters = new Hashtable();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
                parameters.Add("@DIRECTION", "IN");
                parameters.Add("@DATALOCK", "N");
                parameters.Add("@DATE_LOCK", DBNull.Value);
                parameters.Add("@ID_USER_LOCK_BY", DBNull.Value);

                // Remove workflow data lock
                string query = "UPDATE WFPROCESS_INST_RELDATA " +
                               "SET DATALOCK=@DATALOCK, DATE_LOCK=@DATE_LOCK, ID_USER_LOCK_BY=@ID_USER_LOCK_BY " +
                               "WHERE ID_PROCESS_INST IN ( " +
                               "SELECT AIR.ID_PROCESS_INST " +
                               "FROM WFACTIVITY_INST_RELDATA AIR " +
                               "WHERE AIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                               "AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST " +
                               "AND AIR.ID_RELDATA=WFPROCESS_INST_RELDATA.ID_RELDATA " +
                               "AND AIR.DIRECTION<>@DIRECTION " +
                               ")";
                // The correlated subquery limits the update to rows of this process instance whose
                // ID_RELDATA appears in this action's WFACTIVITY_INST_RELDATA with
                // DIRECTION<>'IN'.
                myDataAccess.ExecuteNonQuery(query, parameters);

                if (beginTransaction)
                {
                    method.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                method.TraceCatch(ex);

                if (beginTransaction)
                {
                    method.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }

                method.TraceThrow(ex);
                throw;
            }

            method.TraceReturn(null);
        }

        /// <summary>
        /// Loads the action row for the two ids and delegates. The result is false with
        /// lockedDataList filled when existing locks block the action, and true once the locks are
        /// placed.
        /// </summary>
        public bool TryCreateActionDataLocks(int processInstanceId, int activityInstanceId,
            WorkflowUserIdentity connectedUser, out ArrayList lockedDataList)
        {
            TraceMethod method = GetTrace(
                "TryCreateActionDataLocks",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), 
                    new KeyValuePair<string, object>("connectedUser", connectedUser), 
                    new KeyValuePair<string, object>("lockedDataList", null),
                });

            method.TraceEnter();

            var result = TryCreateActionDataLocks(GetAction(processInstanceId, activityInstanceId), connectedUser, out lockedDataList);

            method.TraceReturnValue(result);

            return result;
        }

        /// <summary>
        /// Fails early on a null action row. It otherwise aborts when GetActionDataLocks reports
        /// conflicting locks for the user, or locks the action's non-IN data and assigns PULL
        /// actions to that user.
        /// </summary>
        private bool TryCreateActionDataLocks(DataRow action, WorkflowUserIdentity connectedUser, out ArrayList lockedDataList)
        {
            TraceMethod method = GetTrace(
                "TryCreateActionDataLocks",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("action", action), 
                    new KeyValuePair<string, object>("connectedUser", connectedUser), 
                    new KeyValuePair<string, object>("lockedDataList", null),
                });

            method.TraceEnter();

            if (action == null)
            {
                var ex = new ArgumentNullException("action");
                method.TraceThrow(ex);
                throw ex;
            }

            int processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
            int activityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
            // Defaults to an empty string so the PULL comparison below never sees null.
            string assignType = DataAccess.GetStringFieldValue(action, "ID_ASSIGN_TYPE", string.Empty);
            bool beginTransaction = myDataAccess.BeginTransaction();

            method.TraceBeginTransaction(beginTransaction);
            try
            {
                AcquireRequestLock(processInstanceId, activityInstanceId, beginTransaction);
                // The check runs after the request lock so no other locked request can change the
                // locks between this read and the update.
                lockedDataList = GetActionDataLocks(processInstanceId, activityInstanceId, connectedUser.UserId);

                // Any reported lock makes the whole attempt fail: the owned transaction is rolled
                // back and nothing is locked or assigned.
                if (lockedDataList.Count > 0)
                {
                    if (beginTransaction)
                    {
                        method.TraceRollbackTransaction();
                        myDataAccess.RollbackTransaction();
                    }
                    method.TraceReturnValue(false);
                    return false;
                }

                // Verrouillage des données
                Hashtable parameters = new Hashtable();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
                parameters.Add("@ID_STATE", "open");
                parameters.Add("@DIRECTION", "IN");
                parameters.Add("@DATALOCK", "Y");
                parameters.Add("@DATE_LOCK", DateTime.UtcNow);
                parameters.Add("@ID_USER_LOCK_BY", connectedUser.UserId);
                // Sets the lock on a process-instance relevant data only when this action maps it
                // with DIRECTION other than IN. Another activity instance of the same process, in
                // state open, must also have a parameter on that relevant data. Data used by this
                // action alone stays unlocked.
                string query = "UPDATE WFPROCESS_INST_RELDATA " +
                               "SET DATALOCK=@DATALOCK, DATE_LOCK=@DATE_LOCK, ID_USER_LOCK_BY=@ID_USER_LOCK_BY " +
                               "WHERE WFPROCESS_INST_RELDATA.ID_PROCESS_INST=@ID_PROCESS_INST " +
                               "    AND EXISTS ( " +
                               "        SELECT AP.ID_RELDATA " +
                               "        FROM WFACTIVITY_INST AI, WFACTIVITY_PARAM AP " +
                               "        WHERE AI.ID_PROCESS_INST=@ID_PROCESS_INST " +
                               "            AND AI.ID_ACTIVITY_INST<>@ID_ACTIVITY_INST " +
                               "            AND AI.ID_STATE=@ID_STATE " +
                               "            AND AI.ID_PROCESS=AP.ID_PROCESS " +
                               "            AND AI.ID_ACTIVITY=AP.ID_ACTIVITY " +
                               "            AND EXISTS ( " +
                               "                SELECT PIR.ID_RELDATA " +
                               "                FROM WFPROCESS_INST_RELDATA PIR, WFACTIVITY_INST_RELDATA AIR " +
                               "                WHERE PIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                               "                    AND AIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                               "                    AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST " +
                               "                    AND AIR.ID_RELDATA=PIR.ID_RELDATA " +
                               "                    AND AIR.DIRECTION<>@DIRECTION " +
                               "                    AND PIR.ID_RELDATA=AP.ID_RELDATA " +
                               "            ) " +
                               "            AND AP.ID_RELDATA=WFPROCESS_INST_RELDATA.ID_RELDATA " +
                               "	)";
                myDataAccess.ExecuteNonQuery(query, parameters);

                // Assign action 
                if (assignType.Equals("PULL"))
                {
                    // The comparison is ordinal and case-sensitive, and the connected user is
                    // passed both as the assignee and as the user doing the assignment, inside the
                    // same transaction as the locks.
                    AssignAction(processInstanceId, activityInstanceId, connectedUser, connectedUser);
                }

                if (beginTransaction)
                {
                    method.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                method.TraceCatch(ex);

                if (beginTransaction)
                {
                    method.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                method.TraceThrow(ex);
                throw;
            }

            // Reached only after the locks and any assignment succeeded; failures rethrow instead
            // of returning false.
            method.TraceReturnValue(true);

            return true;
        }
        #endregion
    }
}
