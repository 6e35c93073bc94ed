/*
 * Keeps the per-instance data of a workflow request in the database and on disk. When an instance
 * is created, its process's data slots are copied from their defaults into new runtime datasets,
 * and default files are copied to the instance's file paths. Callers can later overwrite those
 * values, and the instance's runtime datasets and their files can be deleted. Each database step
 * runs in a transaction taken from the shared myDataAccess and commits only when that call's
 * BeginTransaction returned true. File copies and deletes run after the commit, except in the
 * update path, where they run inside the open transaction. New dataset ids come from a counter
 * reserved through IncrementCounter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    public partial class WorkflowsManager
    {
        #region Private Methods

        /// <summary>
        /// Gives a new process instance one runtime dataset per data slot of its process and seeds
        /// each one from the slot's default value. It reserves a block of ids, inserts the datasets
        /// and their links, copies the first default value of each slot, and commits. After that,
        /// outside the transaction, it copies the default files of file-system FILE slots to the
        /// instance's own paths.
        /// </summary>
        private void CreateRequestDataset(int processInstanceId)
        {
            var trace = GetTrace(nameof(CreateRequestDataset), new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId) });
            trace.TraceEnter();

            // Both are declared outside the try because the file-copy query after the commit
            // reuses them.
            string sqlExpression;
            Hashtable sqlParameters;
            var beginTransaction = myDataAccess.BeginTransaction();
            trace.TraceBeginTransaction(beginTransaction);
            try
            {
                sqlParameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };

                sqlExpression = "SELECT COUNT(PR.ID_RELDATA) " +
                                " FROM WFPROCESS_INST PI, WFPROCESS_RELDATA PR " +
                                " WHERE PR.ID_PROCESS=PI.ID_PROCESS " +
                                "   AND PI.ID_PROCESS_INST=@ID_PROCESS_INST";
                // Counts the data slots (WFPROCESS_RELDATA rows) of the process this instance
                // belongs to. That count is the number of dataset ids to reserve.
                var nbCounter = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sqlExpression, sqlParameters));

                // A process with no data slots needs nothing, so the method commits and returns
                // without touching the counter. The file-copy step is skipped as well.
                if (nbCounter == 0)
                {
                    if (beginTransaction)
                    {
                        trace.TraceCommitTransaction();
                        myDataAccess.CommitTransaction();
                    }

                    trace.TraceReturn();
                    return;
                }

                // IncrementCounter returns the counter after it is raised, so subtracting
                // nbCounter gives the value just before the reserved block. Example: with the
                // counter at 100 and 3 slots, the counter becomes 103 and the base is 100.
                // ROW_NUMBER values 1 to 3 then give ids 101, 102 and 103.
                var processDataFirstId = IncrementCounter("WFDATASET.ID_DATASET", nbCounter) - nbCounter;

                sqlParameters.Clear();
                sqlParameters.Add("@ID_DATASET", processDataFirstId);
                sqlParameters.Add("@DATE_CREATION", DateTime.UtcNow);
                sqlParameters.Add("@DATE_UPDATE", DateTime.UtcNow);
                sqlParameters.Add("@RUNTIME", "Y");
                sqlParameters.Add("@ID_PROCESS_INST", processInstanceId);

                // Inserts one WFDATASET row per slot, numbered in ID_RELDATA order from the base.
                // The row takes the slot's data type, is marked RUNTIME 'Y', and takes STOREINDB
                // from the process's RELDATA_STOREINDB flag.
                sqlExpression = "INSERT INTO WFDATASET (ID_DATASET, ID_DATATYPE, DATE_CREATION, DATE_UPDATE, RUNTIME, STOREINDB) " +
                                " SELECT ROW_NUMBER() OVER (ORDER BY PR.ID_RELDATA) + @ID_DATASET, R.ID_DATATYPE, @DATE_CREATION, @DATE_UPDATE, @RUNTIME, P.RELDATA_STOREINDB " +
                                " FROM WFRELDATA R, WFPROCESS_INST PI, WFPROCESS P, WFPROCESS_RELDATA PR " +
                                " WHERE PR.ID_PROCESS=PI.ID_PROCESS " +
                                "   AND PI.ID_PROCESS=P.ID_PROCESS " +
                                "   AND R.ID_RELDATA=PR.ID_RELDATA " +
                                "   AND PI.ID_PROCESS_INST=@ID_PROCESS_INST";
                myDataAccess.ExecuteNonQuery(sqlExpression, sqlParameters);

                sqlParameters.Clear();
                sqlParameters.Add("@ID_DATASET", processDataFirstId);
                sqlParameters.Add("@DATALOCK", "N");
                sqlParameters.Add("@ID_PROCESS_INST", processInstanceId);

                // Links each slot of the instance to its dataset, with DATALOCK 'N'. It uses the
                // same ORDER BY ID_RELDATA and the same base as the WFDATASET insert, so each
                // ID_RELDATA gets the id created for it there. Changing the ordering in only one
                // of the two statements would pair slots with the wrong datasets.
                sqlExpression = "INSERT INTO WFPROCESS_INST_RELDATA (ID_PROCESS_INST, ID_RELDATA, DIRECTION, ID_DATASET, DATALOCK) " +
                                " SELECT @ID_PROCESS_INST, PR.ID_RELDATA, PR.DIRECTION, ROW_NUMBER() OVER (ORDER BY PR.ID_RELDATA) + @ID_DATASET, @DATALOCK " +
                                " FROM WFPROCESS_INST PI, WFPROCESS_RELDATA PR " +
                                " WHERE PR.ID_PROCESS=PI.ID_PROCESS " +
                                "   AND PI.ID_PROCESS_INST=@ID_PROCESS_INST";
                myDataAccess.ExecuteNonQuery(sqlExpression, sqlParameters);

                sqlParameters.Clear();
                sqlParameters.Add("@ID_PROCESS_INST", processInstanceId);

                // Copies the NUM_VALUE=1 row of each slot's default dataset into the instance's
                // dataset. A slot whose ID_DATASET_DEFAULT has no such row gets a dataset with no
                // value row.
                sqlExpression = "INSERT INTO WFDATASET_VALUE (ID_DATASET, NUM_VALUE, VALUE_TEXT, VALUE_DATETIME, VALUE_NUMERIC, VALUE_FILE_NAME, VALUE_FILE_SIZE, VALUE_FILE_CONTENTTYPE, VALUE_FILE_DESCRIPTION, VALUE_FILE_ORIGINALPATH, VALUE_FILE_DATELASTMODIFIED, VALUE_FILE_CONTENT) " +
                                " SELECT PIR.ID_DATASET, DSV.NUM_VALUE, DSV.VALUE_TEXT, DSV.VALUE_DATETIME, DSV.VALUE_NUMERIC, DSV.VALUE_FILE_NAME, DSV.VALUE_FILE_SIZE, DSV.VALUE_FILE_CONTENTTYPE, DSV.VALUE_FILE_DESCRIPTION, DSV.VALUE_FILE_ORIGINALPATH, DSV.VALUE_FILE_DATELASTMODIFIED, DSV.VALUE_FILE_CONTENT " +
                                " FROM WFPROCESS_INST_RELDATA PIR, WFPROCESS_INST PI, WFPROCESS_RELDATA PR, WFDATASET_VALUE DSV " +
                                " WHERE PR.ID_PROCESS=PI.ID_PROCESS " +
                                "   AND PR.ID_RELDATA=PIR.ID_RELDATA " +
                                "   AND PIR.ID_PROCESS_INST=PI.ID_PROCESS_INST " +
                                "   AND PR.ID_DATASET_DEFAULT=DSV.ID_DATASET " +
                                "   AND DSV.NUM_VALUE=1 " +
                                "   AND PIR.ID_PROCESS_INST=@ID_PROCESS_INST ";
                myDataAccess.ExecuteNonQuery(sqlExpression, sqlParameters);

                if (beginTransaction)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                trace.TraceCatch(ex);
                if (beginTransaction)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                trace.TraceThrow(ex);
                throw;
            }

            // From here on, work runs after the commit. A file that is missing or fails to copy
            // raises an exception, but the inserted rows are already committed when this call
            // owned the transaction.
            sqlParameters.Clear();
            sqlParameters.Add("@ID_PROCESS_INST", processInstanceId);
            sqlParameters.Add("@ID_DATATYPE", "FILE");
            sqlParameters.Add("@RELDATA_STOREINDB", "Y");

            // Selects FILE-type slots of processes whose RELDATA_STOREINDB is not 'Y', where the
            // default dataset has a first value. Each row pairs the default dataset id with the
            // instance dataset id.
            sqlExpression = "SELECT PR.ID_DATASET_DEFAULT, DSV.NUM_VALUE, PIR.ID_DATASET " +
                            " FROM  WFRELDATA R, WFPROCESS_INST_RELDATA PIR, WFPROCESS_INST PI, WFPROCESS P, WFPROCESS_RELDATA PR, WFDATASET_VALUE DSV " +
                            " WHERE PR.ID_PROCESS=PI.ID_PROCESS " +
                            "   AND PR.ID_RELDATA=PIR.ID_RELDATA " +
                            "   AND PIR.ID_PROCESS_INST=PI.ID_PROCESS_INST " +
                            "   AND PR.ID_DATASET_DEFAULT=DSV.ID_DATASET " +
                            "   AND DSV.NUM_VALUE=1 " +
                            "   AND PR.ID_RELDATA=R.ID_RELDATA " +
                            "   AND PI.ID_PROCESS=P.ID_PROCESS " +
                            "   AND PIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                           $"   AND R.ID_DATATYPE=@ID_DATATYPE" +
                           $"   AND P.RELDATA_STOREINDB<>@RELDATA_STOREINDB";

            DataSet dataSet = myDataAccess.ExecuteQuery(sqlExpression, sqlParameters, "WFRELDATA");

            foreach (DataRow dataRow in dataSet.Tables["WFRELDATA"].Rows)
            {
                // A null id column is passed as -1. The source is the default dataset's file and
                // the destination is the instance dataset's file.
                var filePathSrc = WorkflowDataManager.GetWorkflowDataFilePath(DataAccess.GetInt32FieldValue(dataRow, "ID_DATASET_DEFAULT", -1), true);
                var filePathDest = WorkflowDataManager.GetWorkflowDataFilePath(DataAccess.GetInt32FieldValue(dataRow, "ID_DATASET", -1), true);

                if (!string.IsNullOrEmpty(filePathSrc))
                {
                    // When the directory separator is a backslash, a path that starts with "/" is
                    // treated as a site-relative virtual path and mapped through Server.MapPath.
                    // That requires a current HttpContext.
                    if (filePathSrc.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                    {
                        filePathSrc = HttpContext.Current.Server.MapPath(filePathSrc);
                    }

                    // If no destination path comes back, the slot is skipped without copying and
                    // without any error.
                    if (!string.IsNullOrEmpty(filePathDest))
                    {
                        if (filePathDest.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                        {
                            filePathDest = HttpContext.Current.Server.MapPath(filePathDest);
                        }

                        if (File.Exists(filePathSrc))
                        {
                            try
                            {
                                trace.TraceInformation("File copy " + filePathSrc + " to " + filePathDest);
                                // Overwrites an existing destination file. A copy failure is
                                // wrapped as ErrorAclFileCopy with the original exception inside.
                                File.Copy(filePathSrc, filePathDest, true);
                            }
                            catch (Exception ex)
                            {
                                trace.TraceCatch(ex);
                                WorkflowException myWorkflowException = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, trace.MethodName, ex.Message, ex);
                                trace.TraceThrow(myWorkflowException);
                                throw myWorkflowException;
                            }
                        }
                        else
                        {
                            // A source path that is set but missing on disk stops the loop at this
                            // slot with ErrorFileNotFound.
                            var myWorkflowException = new WorkflowException(WorkflowException.ExceptionCode.ErrorFileNotFound, trace.MethodName, "The file '" + filePathSrc + "' is not found.");
                            trace.TraceThrow(myWorkflowException);
                            throw myWorkflowException;
                        }
                    }
                }
            }
            dataSet.Dispose();
            trace.TraceReturn();
        }

        /// <summary>
        /// Removes the instance's runtime datasets from the database and then deletes their files.
        /// </summary>
        private void DeleteRequestDataset(int processInstanceId)
        {
            var trace = GetTrace(nameof(DeleteRequestDataset), new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId) });

            trace.TraceEnter();

            var beginTransaction = myDataAccess.BeginTransaction();

            trace.TraceBeginTransaction(beginTransaction);

            DataSet ds;

            try
            {
                // The file rows are read before the DELETE, inside the same transaction, so the
                // file references are still available after their datasets are gone.
                ds = GetRequestFileDataset(processInstanceId);

                // Deletes only datasets marked RUNTIME 'Y' that are linked to this instance. The
                // WFPROCESS_INST_RELDATA rows themselves are not deleted by this statement.
                var sqlExpression = "DELETE FROM WFDATASET WHERE WFDATASET.RUNTIME=@RUNTIME AND WFDATASET.ID_DATASET IN (" +
                                    "  SELECT WFPROCESS_INST_RELDATA.ID_DATASET " +
                                    "  FROM WFPROCESS_INST_RELDATA " +
                                    "  WHERE WFPROCESS_INST_RELDATA.ID_PROCESS_INST=@ID_PROCESS_INST " +
                                    "  )";

                var param = new Hashtable {{"@ID_PROCESS_INST", processInstanceId}, {"@RUNTIME", "Y"}};

                myDataAccess.ExecuteNonQuery(sqlExpression, param);

                if (beginTransaction)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                trace.TraceCatch(ex);
                if (beginTransaction)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                trace.TraceThrow(ex);
                throw;
            }

            // Files are removed only after the commit succeeds, so a rolled-back delete leaves the
            // files in place.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                WorkflowDataManager.DeleteWorkflowDataFile(dr);
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Checks the update before doing any of it, then passes to the private overload. The
        /// checks are: a user is required unless isSystem is set, the context must be valid for the
        /// process, the user must be allowed, the instance must be open, and no named parameter may
        /// be locked.
        /// </summary>
        public void UpdateRequestDataset(int processInstanceId, DataSet context, WorkflowUserIdentity connectedUser, bool isSystem = false)
        {
            var trace = GetTrace(nameof(UpdateRequestDataset),
                                 new List<KeyValuePair<string, object>>
                                     {
                                         new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                                         new KeyValuePair<string, object>(nameof(context), context),
                                         new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
                                         new KeyValuePair<string, object>(nameof(isSystem), isSystem)
                                     });
            trace.TraceEnter();

            // With isSystem true, connectedUser may be null, because the permission check below is
            // skipped in that case.
            if (!isSystem && connectedUser == null)
            {
                var argumentNullException = new ArgumentNullException(nameof(connectedUser));
                trace.TraceThrow(argumentNullException);
                throw argumentNullException;
            }

            var process = GetRequest(processInstanceId);
            // Validates the context against the instance's process definition before the
            // permission check.
            ProcessesManager.ValidateProcessDataToUpdate(DataAccess.GetInt32FieldValue(process, "ID_PROCESS"), context);

            if (!isSystem &&
                !connectedUser.CanUpdateRequestDataset(processInstanceId, Settings.ProcessesRuntimeWebServiceAllowedUsers))
            {
                var unauthorizedAccessException = new UnauthorizedAccessException("Request data update not authorized.");
                trace.TraceThrow(unauthorizedAccessException);
                throw unauthorizedAccessException;
            }

            // Only the exact state value "open" is accepted. Any other value, including null, is
            // rejected.
            if (DataAccess.GetStringFieldValue(process, "ID_STATE") != "open")
            {
                var invalidOperationException = new InvalidOperationException("Operation is not allowed on closed process instance.");
                trace.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }

            var listLockedData = GetRequestLockedData(processInstanceId);

            // Each parameter name is upper-cased before lookup, so it matches only entries held in
            // upper case in the locked list. A single locked name rejects the whole update before
            // anything is written.
            if (listLockedData.Count > 0)
            {
                foreach (DataRow dr in context.Tables["parameter"].Rows)
                {
                    if (listLockedData.Contains(DataAccess.GetStringFieldValue(dr, "name", string.Empty).ToUpper()))
                    {
                        var invalidOperationException = new InvalidOperationException("The process data '" + DataAccess.GetStringFieldValue(dr, "name", string.Empty).ToUpper() + "' is currently locked. Update is not allowed.");
                        trace.TraceThrow(invalidOperationException);
                        throw invalidOperationException;
                    }
                }
            }

            UpdateRequestDataset(processInstanceId, context);
            trace.TraceReturn();
        }

        /// <summary>
        /// Writes each named parameter of the context into the instance's dataset values within one
        /// transaction. Any exception rolls back every parameter's database changes.
        /// </summary>
        private void UpdateRequestDataset(int processInstanceId, DataSet context)
        {
            var trace = GetTrace(nameof(UpdateRequestDataset), new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId), new KeyValuePair<string, object>(nameof(context), context) });
            trace.TraceEnter();

            // Null, table-less or parameter-less contexts return quietly, without opening a
            // transaction.
            if (context == null)
            {
                trace.TraceReturn("No workflow context");
                return;
            }

            if (context.Tables.Count == 0)
            {
                trace.TraceReturn("Workflow context has no tables)");
                return;
            }

            if (context.Tables["parameter"].Rows.Count == 0)
            {
                trace.TraceReturn("Workflow context has no parameters");
                return;
            }

            var beginTransaction = myDataAccess.BeginTransaction();
            trace.TraceBeginTransaction(beginTransaction);

            try
            {
                foreach (DataRow dr in context.Tables["parameter"].Rows)
                {
                    var parameterName = DataAccess.GetStringFieldValue(dr, "name");
                    trace.TraceInformation("parameterName: " + parameterName);

                    // For an existing file-system FILE value, this holds the path of the current
                    // file so that file can be removed once it is replaced or cleared. filePath
                    // holds the caller's source file.
                    var dummyFilePath = string.Empty;
                    var filePath = string.Empty;

                    // Resolves the parameter name to this instance's dataset through the slot link
                    // and WFRELDATA.NAME.
                    var sqlExpression = "SELECT PIR.ID_DATASET,PIR.ID_RELDATA, REL.ID_DATATYPE " +
                                        "FROM WFPROCESS_INST_RELDATA PIR,WFRELDATA REL " +
                                        "WHERE PIR.ID_PROCESS_INST=@processInstanceId " +
                                        "  AND PIR.ID_RELDATA=REL.ID_RELDATA " +
                                        "  AND REL.NAME=@relDataName";

                    Hashtable sqlParameters = new Hashtable { { "@processInstanceId", processInstanceId }, { "@relDataName", parameterName } };
                    DataSet ds = myDataAccess.ExecuteQuery(sqlExpression, sqlParameters, "WFPROCESS_INST_RELDATA");

                    // Names that match no slot of the instance are skipped, not rejected.
                    if (ds.Tables["WFPROCESS_INST_RELDATA"].Rows.Count == 0)
                    {
                        trace.TraceInformation("parameterName: " + parameterName + " does not reference an existing request data");
                        ds.Dispose();
                        continue;
                    }

                    // A slot link without a dataset id is an error and aborts the whole update.
                    if (!DataAccess.GetNullableInt32FieldValue(ds.Tables["WFPROCESS_INST_RELDATA"].Rows[0], "ID_DATASET").HasValue)
                    {
                        ds.Dispose();
                        var invalidOperationException = new InvalidOperationException("The request data does not have a workflow dataset defined.");
                        trace.TraceThrow(invalidOperationException);
                        throw invalidOperationException;
                    }
                    var dataSetId = DataAccess.GetInt32FieldValue(ds.Tables["WFPROCESS_INST_RELDATA"].Rows[0], "ID_DATASET");
                    trace.TraceInformation($"parameterName: {parameterName}: a request data exists with dataSetId {dataSetId}");
                    ds.Dispose();

                    // The same SELECT text is later given to CreateAdapter, so the row loaded here
                    // is the one written back.
                    sqlExpression = "SELECT ID_DATASET, ID_DATATYPE, DATE_CREATION, DATE_UPDATE, STOREINDB, RUNTIME FROM WFDATASET WHERE ID_DATASET=@ID_DATASET";
                    sqlParameters.Clear();
                    sqlParameters.Add("@ID_DATASET", dataSetId);

                    var dataSetForUpdate = myDataAccess.ExecuteQuery(sqlExpression, sqlParameters, "WFDATASET");

                    if (dataSetForUpdate.Tables["WFDATASET"].Rows.Count == 0)
                    {
                        var invalidOperationException = new InvalidOperationException($"The dataset {dataSetId} does not exist.");
                        trace.TraceThrow(invalidOperationException);
                        throw invalidOperationException;
                    }

                    var drDatasetForUpdate = dataSetForUpdate.Tables["WFDATASET"].Rows[0];
                    var dataType = DataAccess.GetStringFieldValue(drDatasetForUpdate, "ID_DATATYPE");
                    // The DATE_CREATION value, or DateTime.MinValue when it is null, is passed to
                    // the file-path builder for this dataset.
                    var dataLastUpdate = DataAccess.GetDateTimeFieldValue(drDatasetForUpdate, "DATE_CREATION", DateTime.MinValue);
                    var storeInDb = DataAccess.GetStringFieldValue(drDatasetForUpdate, "STOREINDB", "N") == "Y";
                    var isRunTime = DataAccess.GetStringFieldValue(drDatasetForUpdate, "RUNTIME") == "Y";

                    // DATE_UPDATE is stamped and saved here, before the value is processed. A
                    // later skip of this parameter therefore still leaves the new timestamp.
                    drDatasetForUpdate["DATE_UPDATE"] = DateTime.UtcNow;
                    myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(sqlExpression, true), dataSetForUpdate, "WFDATASET");
                    dataSetForUpdate.Dispose();

                    // sqlParameters still holds @ID_DATASET, so this loads the dataset's first
                    // value row, if one exists.
                    sqlExpression = "SELECT * FROM WFDATASET_VALUE DSV WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=1";
                    var dataSetValue = myDataAccess.ExecuteQuery(sqlExpression, sqlParameters, "WFDATASET_VALUE");
                    var dataExist = dataSetValue.Tables[0].Rows.Count > 0;
                    DataRow drValue;

                    // With no value row, a new row is built for NUM_VALUE 1. It is added to the
                    // table only after the type-specific fields are filled in.
                    if (!dataExist)
                    {
                        trace.TraceInformation($"parameterName: {parameterName}: dataSetId {dataSetId}: Create a new value");
                        drValue = dataSetValue.Tables[0].NewRow();
                        drValue["ID_DATASET"] = dataSetId;
                        drValue["NUM_VALUE"] = 1;
                    }
                    else
                    {
                        trace.TraceInformation($"parameterName: {parameterName}: dataSetId {dataSetId}: Update the existing value");
                        drValue = dataSetValue.Tables[0].Rows[0];
                        // For a file kept on disk, the existing file's path is computed from the
                        // stored file name before the name is overwritten below.
                        if (dataType == "FILE" && !storeInDb)
                        {
                            trace.TraceInformation($"parameterName: {parameterName}: dataSetId {dataSetId} is a file in the file system");
                            dummyFilePath = WorkflowDataManager.GetWorkflowDataFilePath(dataSetId, DataAccess.GetStringFieldValue(drValue, "VALUE_FILE_NAME", null), dataLastUpdate, isRunTime, false);
                        }
                    }

                    // A data type other than the four listed leaves the value columns unchanged,
                    // but the row is still written.
                    switch (dataType)
                    {
                        case "TEXT":
                            // An empty or missing textValue is stored as NULL, not as an empty
                            // string.
                            drValue["VALUE_TEXT"] = !string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dr, "textValue")) ? DataAccess.GetStringFieldValue(dr, "textValue") : (object)DBNull.Value;
                            break;
                        case "NUMERIC":
                            drValue["VALUE_NUMERIC"] = DataAccess.GetFieldValue(dr, "numericValue") ?? DBNull.Value;
                            break;
                        case "DATETIME":
                            // A present dateTimeValue is converted, falling back to
                            // DateTime.MinValue. An absent one becomes NULL.
                            drValue["VALUE_DATETIME"] = DataAccess.GetFieldValue(dr, "dateTimeValue") != null ? DataAccess.GetDateTimeFieldValue(dr, "dateTimeValue", DateTime.MinValue) : (object)DBNull.Value;
                            break;
                        case "FILE":
                            filePath = DataAccess.GetStringFieldValue(dr, "filePath", string.Empty);

                            // An empty filePath is allowed. The metadata is still written, and the
                            // stored file is removed further down.
                            if (!string.IsNullOrEmpty(filePath) )
                            {
                                if (filePath.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                                {
                                    filePath = HttpContext.Current.Server.MapPath(filePath);
                                }

                                // A source path that does not exist skips the rest of this
                                // parameter. No value row is written or copied, although
                                // DATE_UPDATE has already been saved.
                                if (!File.Exists(filePath))
                                {
                                    trace.TraceInformation("File " + filePath + " does not exist");
                                    continue;
                                }
                            }

                            // The file metadata columns are taken from the context. Missing size
                            // and last-modified values are stored as NULL.
                            drValue["VALUE_FILE_NAME"] = DataAccess.GetStringFieldValue(dr, "fileName");
                            drValue["VALUE_FILE_CONTENTTYPE"] = DataAccess.GetStringFieldValue(dr, "fileContentType");
                            drValue["VALUE_FILE_SIZE"] = DataAccess.GetFieldValue(dr, "fileSize") == null ? DBNull.Value : (object)DataAccess.GetDoubleFieldValue(dr, "fileSize", 0);
                            drValue["VALUE_FILE_DESCRIPTION"] = DataAccess.GetStringFieldValue(dr, "fileDescription");
                            drValue["VALUE_FILE_DATELASTMODIFIED"] = DataAccess.GetFieldValue(dr, "fileDateLastModified") == null ? DBNull.Value : (object)DataAccess.GetDateTimeFieldValue(dr, "fileDateLastModified", DateTime.MinValue);
                            drValue["VALUE_FILE_ORIGINALPATH"] = DataAccess.GetStringFieldValue(dr, "fileOriginalPath");
                            break;
                    }

                    if (!dataExist)
                    {
                        // Only a freshly built row needs adding. An existing row was edited in
                        // place.
                        dataSetValue.Tables["WFDATASET_VALUE"].Rows.Add(drValue);
                    }

                    // Saves the value row through an adapter built from the NUM_VALUE=1 SELECT.
                    // For store-in-DB files, this row then exists for the content UPDATE further
                    // down.
                    myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(sqlExpression, true), dataSetValue, "WFDATASET_VALUE");

                    if (dataType != "FILE")
                    {
                        continue;
                    }

                    // An empty filePath means the file was cleared. The metadata has been saved,
                    // and the previous disk file, if any, is deleted.
                    if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dr, "filePath")))
                    {
                        // Delete the file from the file system if it exists
                        if (!string.IsNullOrEmpty(dummyFilePath))
                        {
                            DeleteFile(dummyFilePath);
                        }
                        continue;
                    }

                    if (!storeInDb)
                    {
                        // The target path is rebuilt from the new VALUE_FILE_NAME. A virtual path
                        // is mapped the same way as in CreateRequestDataset.
                        var fileName = WorkflowDataManager.GetWorkflowDataFilePath(dataSetId, DataAccess.GetStringFieldValue(drValue, "VALUE_FILE_NAME", null), dataLastUpdate, isRunTime, true);
                        if (string.IsNullOrEmpty(fileName))
                        {
                            trace.TraceInformation("parameterName: " + parameterName + ": file to " + fileName + " is null or empty");
                            continue;
                        }

                        if (fileName.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                        {
                            fileName = HttpContext.Current.Server.MapPath(fileName);
                        }

                        try
                        {
                            // Copying is skipped when the source already is the target, compared
                            // without regard to case.
                            if (!filePath.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                            {
                                trace.TraceInformation("parameterName: " + parameterName + ": file copy from " + filePath + " to  " + fileName);
                                File.Copy(filePath, fileName, true);
                                // delete the dummy file if it exists and it is different from the target file 
                                if (!string.IsNullOrEmpty(dummyFilePath) && !dummyFilePath.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                                {
                                    // When the old and new paths differ, the old file is removed
                                    // so only the new one remains. A failed delete is only traced
                                    // inside DeleteFile, so it does not abort the transaction.
                                    DeleteFile(dummyFilePath);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any copy failure aborts the update and rolls back the database
                            // changes of every parameter.
                            var myWorkflowException = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, nameof(UpdateRequestDataset), ex.Message, ex);
                            trace.TraceThrow(myWorkflowException);
                            throw myWorkflowException;
                        }
                    }
                    else
                    {
                        byte[] fileBytes;

                        // For store-in-DB files, the whole source file is read into memory and
                        // written to VALUE_FILE_CONTENT of the row saved above.
                        using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            fileBytes = ConvertHelper.StreamToByteArray(fs, (int)fs.Length);
                        }

                        sqlExpression = "UPDATE WFDATASET_VALUE SET VALUE_FILE_CONTENT=@VALUE_FILE_CONTENT WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=1";
                        sqlParameters.Clear();
                        sqlParameters.Add("@ID_DATASET", dataSetId);
                        sqlParameters.Add("@VALUE_FILE_CONTENT", fileBytes);

                        myDataAccess.ExecuteNonQuery(sqlExpression, sqlParameters);
                    }
                }

                if (beginTransaction)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                trace.TraceCatch(ex);
                if (beginTransaction)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                trace.TraceThrow(ex);
                throw;
            }

            trace.TraceReturn();

        }

        /// <summary>
        /// Deletes one file when the path is set and the file exists. A missing file is logged as
        /// an error, and a failed delete is traced and swallowed, so callers continue either way.
        /// </summary>
        private void DeleteFile(string filePath)
        {
            var trace = GetTrace(nameof(DeleteFile), new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(nameof(filePath), filePath) });
            trace.TraceEnter();

            if (!string.IsNullOrEmpty(filePath))
            {
                if (File.Exists(filePath))
                {
                    try
                    {
                        trace.TraceInformation("Delete file " + filePath);
                        File.Delete(filePath);
                    }
                    catch (Exception ex)
                    {
                        trace.TraceCatch(ex);
                    }
                }
                else
                {
                    trace.TraceError("File " + filePath + " does not exist");
                }
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Adds nbCounter to the named WFCOUNTER row and returns the new value, which is the last
        /// id of the reserved block. Example: a value of 100 with nbCounter 3 returns 103.
        /// </summary>
        private int IncrementCounter(string counterName, int nbCounter = 1)
        {
            var trace = GetTrace(nameof(IncrementCounter), new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(nameof(counterName), counterName), new KeyValuePair<string, object>(nameof(nbCounter), nbCounter) });
            trace.TraceEnter();

            if (counterName == null)
            {
                var argumentNullException = new ArgumentNullException(nameof(counterName));
                trace.TraceThrow(argumentNullException);
                throw argumentNullException;
            }

            // A separate DataAccess is built from the same provider and connection string, so the
            // BeginTransaction and Commit below act on that instance and not on the caller's
            // myDataAccess.
            var myDataAccess = new DataAccess(this.myDataAccess.ProviderName, this.myDataAccess.ConnectionString);

            var beginTransaction = myDataAccess.BeginTransaction();

            trace.TraceBeginTransaction(beginTransaction);

            int currentCounter;

            try
            {
                var sqlParameters = new Hashtable { { "@ID_COUNTER", counterName }, { "@NB_COUNTER", nbCounter } };

                // The UPDATE runs before the SELECT within one transaction, so the value read back
                // includes this call's increment.
                var sqlExpression = "UPDATE WFCOUNTER SET COUNTER_VALUE=(COUNTER_VALUE+@NB_COUNTER) WHERE ID_COUNTER=@ID_COUNTER";

                myDataAccess.ExecuteNonQuery(sqlExpression, sqlParameters);

                sqlExpression = "SELECT COUNTER_VALUE AS NEW_COUNTER FROM WFCOUNTER WHERE ID_COUNTER=@ID_COUNTER";

                currentCounter = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sqlExpression, sqlParameters));

                if (beginTransaction)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                trace.TraceCatch(ex);
                if (beginTransaction)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }

                trace.TraceThrow(ex);
                throw;
            }

            trace.TraceReturnValue(currentCounter);
            return currentCounter;
        }

        #endregion

    }
}
