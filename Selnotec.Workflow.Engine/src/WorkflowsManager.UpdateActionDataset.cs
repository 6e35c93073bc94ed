/*
 * Copies the output values of a workflow action's context dataset into stored dataset value rows,
 * and cancels open actions. UpdateActionDataset filters the context's "parameter" table down to
 * OUT, INOUT or undirected entries and makes two passes over them. The first pass writes to the
 * datasets of the activity instance's related data, and the second writes to the datasets of the
 * process instance's related data. Each pass checks the type, inserts or updates the
 * WFDATASET_VALUE row with NUM_VALUE 1, and copies or embeds any file. The database work runs in
 * one transaction that is committed or rolled back only if this call began it, and every touched
 * dataset gets a new update time at the end. CancelAction checks its arguments and permission
 * before closing one action; CancelActions finds open actions by a name suffix, checks permission
 * on all of them, then cancels each through CancelAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Provides internal methods intended to be consumed by WorkflowEngine.
    /// <para>Conmumen métodos internos para ser consumidos por el WorkflowEngine.</para>
    /// </summary>
    public partial class WorkflowsManager
    {
        /// <summary>
        /// Updates an action dataset storing the information in the database.
        /// <para>Actualiza los datos de un xml en un action, y los guarda en la base de datos.</para>
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.
        /// <para>Identifica la instancia del proceso.</para></param>
        /// <param name="activityInstanceId">The activity instance identifier.
        /// <para>Identifica la instancia de la actividad.</para></param>
        /// <param name="context">The activity context dataset.
        /// <para>Identifica el contexto de la actividad en un dataset.</para></param>
        private void UpdateActionDataset(int processInstanceId, int activityInstanceId, DataSet context)
        {
            // The trace records every argument, including the whole context dataset, and each exit
            // path below reports through it: enter, throw, commit, rollback or return.
            TraceMethod trace = GetTrace("UpdateActionDataset", new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("context", context)
            });

            trace.TraceEnter();

            // Declared outside both loops so the outer catch of a file branch can quote the
            // destination path. It keeps the last value assigned, which may come from an earlier
            // parameter.
            String origName = null;
            // Commit and rollback below run only when this call reports a begun transaction;
            // otherwise they are left to whichever code holds the open one.
            bool isTransaction = myDataAccess.BeginTransaction();
            trace.TraceBeginTransaction(isTransaction);

            try
            {
                // Both calls run before the empty-context check, so they happen even when nothing
                // is written. Any exception they raise reaches the outer catch and rolls back.
                AcquireRequestLock(processInstanceId, activityInstanceId, isTransaction);
                BindActionReadOnlyDataset(processInstanceId, activityInstanceId);

                // A non-null context without a "parameter" table makes Tables["parameter"] return
                // null, so this line throws a NullReferenceException that the outer catch turns
                // into rollback and rethrow. Only a null context or zero parameter rows takes this
                // early commit.
                if (context == null || context.Tables["parameter"].Rows.Count == 0)
                {
                    // No more information to get from the database. Will not update anything.
                    if (isTransaction)
                    {
                        trace.TraceCommitTransaction();
                        myDataAccess.CommitTransaction();
                    }

                    trace.TraceReturn("No context parameters");
                    return;
                }

                DataView contextDefView = context.Tables["parameter"].DefaultView;
                // Keeps only parameters the action may write back: direction OUT or INOUT, or a
                // null direction, which IsNull maps to the text 'NULL'. For example, rows with
                // directions IN, OUT and null leave two visible rows. Both passes below walk this
                // same filtered view.
                contextDefView.RowFilter = "direction='OUT' OR direction='INOUT' OR IsNull(direction, 'NULL')='NULL'";

                // Collects every dataset id written in either pass, without duplicates, so one
                // UPDATE at the end can stamp their DATE_UPDATE.
                List<int> idList = new List<int>();
                // Selects each writable parameter of this activity instance (process data whose
                // READ_ONLY is not 'Y', activity parameter whose direction is not 'IN'), with the
                // dataset attached to the activity instance's related data and that dataset's type
                // and storage flag. The comma joins are inner joins, so a parameter missing any
                // linked row is left out.
                string query = "SELECT "
                             + "    PAP.PARAM,"
                             + "    AIR.ID_DATASET,"
                             + "    AIR.ID_RELDATA,"
                             + "    PR.ID_DATASET_DEFAULT,"
                             + "    D.RUNTIME,"
                             + "    D.STOREINDB, "
                             + "    D.ID_DATATYPE "
                             + "FROM "
                             + "    WFACTIVITY_PARAM PAP,"
                             + "    WFACTIVITY_INST_RELDATA AIR,"
                             + "    WFACTIVITY_INST AI,"
                             + "    WFPROCESS_RELDATA PR,"
                             + "    WFDATASET D "
                             + "WHERE "
                             + "    AIR.ID_PROCESS_INST= @processInstanceId AND "      //current process param
                             + "    AIR.ID_ACTIVITY_INST= @activityInstanceId AND "    //current activity param
                             + "    AI.ID_PROCESS_INST= @processInstanceId AND "       //current process param
                             + "    AI.ID_ACTIVITY_INST= @activityInstanceId AND "     //current activity param
                             + "    PAP.ID_PROCESS=AI.ID_PROCESS AND "                 //activity ref to process
                             + "    PAP.ID_ACTIVITY=AI.ID_ACTIVITY AND "               //activity ref to activity
                             + "    PAP.ID_RELDATA=AIR.ID_RELDATA AND "                //activity ref to data inst
                             + "    PR.ID_PROCESS=AI.ID_PROCESS AND "                  //process ref to process
                             + "    PR.ID_RELDATA=AIR.ID_RELDATA AND "                 //process ref to data inst
                             + "    AIR.ID_DATASET=D.ID_DATASET AND "
                             + "    PR.READ_ONLY<>'Y' AND "
                             + "    PAP.DIRECTION<>'IN'";

                // The same Hashtable is cleared and refilled for every later statement, so each
                // query must add all of its own parameters again.
                Hashtable prms = new Hashtable { { "@processInstanceId", processInstanceId }, { "@activityInstanceId", activityInstanceId } };
                // The query runs inside the transaction begun above. An empty result makes every
                // Find below return -1, so this pass then writes nothing.
                DataView activityDefView = myDataAccess.ExecuteQuery(query, prms, "WFACTIVITY_INST_RELDATA").Tables[0].DefaultView;
                // Find below searches on the sort key, so sorting on PARAM lets a context name be
                // looked up directly in this result.
                activityDefView.Sort = "PARAM ASC";

                foreach (DataRowView contextDefRow in contextDefView)
                {
                    String name = DataAccess.GetStringFieldValue(contextDefRow, "name");
                    String fileName = String.Empty;
                    String fileOrigPath = String.Empty;

                    // Returns -1 when the context name has no writable entry for this activity;
                    // such parameters are skipped without any message.
                    int actDefIdx = activityDefView.Find(name);

                    if (actDefIdx != -1)     //this param is expected to be updated
                    {
                        String contextType = DataAccess.GetStringFieldValue(contextDefRow, "dataType");
                        String actDataType = DataAccess.GetStringFieldValue(activityDefView[actDefIdx], "ID_DATATYPE");

                        // The comparison is an exact, case-sensitive string match, so a context
                        // type of "text" against a stored "TEXT" throws. The message names the
                        // expected type; an unknown stored type gets the generic invalid-type
                        // message.
                        if (contextType != actDataType)
                        {
                            InvalidOperationException exc;
                            switch (actDataType)
                            {
                                case "TEXT":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a string value.");
                                    break;
                                case "NUMERIC":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a numeric value.");
                                    break;
                                case "DATETIME":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a datetime value.");
                                    break;
                                case "FILE":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a file value.");
                                    break;
                                default:
                                    exc = new InvalidOperationException("Invalid workflow data type '" + actDataType + "'.");
                                    break;
                            }

                            trace.TraceThrow(exc);
                            throw exc;
                        }

                        // A null ID_DATASET yields -1, and that value then drives the lookup and
                        // the insert below unchanged.
                        int    datasetId = DataAccess.GetInt32FieldValue(activityDefView[actDefIdx], "ID_DATASET", -1);
                        // Only the exact value "Y" means the file bytes live in the database; null
                        // or any other value means the file is kept on disk.
                        bool   storeIndb = DataAccess.GetStringFieldValue(activityDefView[actDefIdx], "STOREINDB", "N") == "Y";

                        prms.Clear();
                        prms.Add("@ID_DATASET", datasetId);
                        // Each dataset holds its value in the row with NUM_VALUE 1. This SELECT
                        // also becomes the source command of the adapter built for the save, so
                        // query must still hold it when ExecuteUpdates runs.
                        query = "SELECT * FROM WFDATASET_VALUE WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=1";
                        DataSet ds = myDataAccess.ExecuteQuery(query, prms, "WFDATASET_VALUE");

                        // When no row exists, a new one is built here and added to the table only
                        // after its values are set.
                        bool insertRow = ds.Tables[0].Rows.Count == 0;
                        DataRow dsRow;

                        if (insertRow)
                        {
                            dsRow = ds.Tables["WFDATASET_VALUE"].NewRow();
                            dsRow["ID_DATASET"] = datasetId;
                            dsRow["NUM_VALUE"] = 1;
                        }
                        else
                        {
                            dsRow = ds.Tables["WFDATASET_VALUE"].Rows[0];
                            // For an existing disk-stored file, the current path is kept in
                            // fileOrigPath so the old file can be removed once it is replaced or
                            // cleared.
                            if (actDataType == "FILE" && !storeIndb)
                            {
                                fileOrigPath = WorkflowDataManager.GetWorkflowDataFilePath(datasetId, true);
                            }
                        }

                        // Only the column that matches the stored type is written; the other value
                        // columns of an existing row keep their contents.
                        switch (actDataType)
                        {
                            case "TEXT":
                                // An empty or null text is stored as database null, so "" and a
                                // missing value cannot be told apart afterwards.
                                dsRow["VALUE_TEXT"] = !string.IsNullOrEmpty(DataAccess.GetStringFieldValue(contextDefRow, "textValue")) ? DataAccess.GetStringFieldValue(contextDefRow, "textValue") : (object)DBNull.Value;
                                break;

                            case "NUMERIC":
                                dsRow["VALUE_NUMERIC"] = DataAccess.GetFieldValue(contextDefRow, "numericValue") != null ? DataAccess.GetFieldValue(contextDefRow, "numericValue") : DBNull.Value;
                                break;

                            case "DATETIME":
                                // When the context field is present, the date is read with
                                // DateTime.MinValue as the default passed in; when the field is
                                // absent, the column becomes null.
                                dsRow["VALUE_DATETIME"] = DataAccess.GetFieldValue(contextDefRow, "dateTimeValue") != null ? DataAccess.GetDateTimeFieldValue(contextDefRow, "dateTimeValue", DateTime.MinValue) : (object)DBNull.Value;
                                break;

                            case "FILE":
                                // filePath is the source file on the server. An empty path still
                                // writes the metadata below and later clears the old file.
                                fileName = DataAccess.GetStringFieldValue(contextDefRow, "filePath", String.Empty);
                                if (!string.IsNullOrEmpty(fileName))
                                {
                                    // On a system that uses '\\' as separator, a path starting
                                    // with "/" is treated as a virtual path and mapped through the
                                    // current HttpContext, which must therefore exist. For
                                    // example, "/uploads/a.pdf" becomes a physical path under the
                                    // application root.
                                    if (fileName.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                                    {
                                        fileName = HttpContext.Current.Server.MapPath(fileName);
                                    }
                                    // A missing source file skips the rest of this parameter: the
                                    // row is not saved, its id is not recorded, and no file is
                                    // copied or deleted.
                                    if (!File.Exists(fileName))
                                    {
                                        trace.TraceInformation("File " + fileName + " does not exist");
                                        continue; // Skip the invalid file name
                                    }
                                }

                            
                                dsRow["VALUE_FILE_NAME"] = DataAccess.GetStringFieldValue(contextDefRow, "fileName");
                                dsRow["VALUE_FILE_CONTENTTYPE"] = DataAccess.GetStringFieldValue(contextDefRow, "fileContentType");
                                // Size and last-modified date become null when the context lacks
                                // them; otherwise they are read as a double and a DateTime.
                                dsRow["VALUE_FILE_SIZE"] = (DataAccess.GetFieldValue(contextDefRow, "fileSize") == null ? DBNull.Value : (object)DataAccess.GetDoubleFieldValue(contextDefRow, "fileSize", 0));
                                dsRow["VALUE_FILE_DESCRIPTION"] = DataAccess.GetStringFieldValue(contextDefRow, "fileDescription");
                                dsRow["VALUE_FILE_DATELASTMODIFIED"] = (DataAccess.GetFieldValue(contextDefRow, "fileDateLastModified") == null ? DBNull.Value : (object)DataAccess.GetDateTimeFieldValue(contextDefRow, "fileDateLastModified", DateTime.MinValue));
                                dsRow["VALUE_FILE_ORIGINALPATH"] = DataAccess.GetStringFieldValue(contextDefRow, "fileOriginalPath");
                                // The row never carries file bytes here; for database storage they
                                // are written by a separate UPDATE after the row is saved.
                                dsRow["VALUE_FILE_CONTENT"] = DBNull.Value;
                                break;

                            default:
                                throw new InvalidOperationException("Invalid workflow data type '" + actDataType + "'.");
                        }

                        // Because the row is added only after its values are set, the adapter sees
                        // one new row to insert. An existing row is instead changed in place by
                        // the assignments above.
                        if (insertRow)
                        {
                            ds.Tables["WFDATASET_VALUE"].Rows.Add(dsRow);
                        }

                        // Saves the new or changed row inside the open transaction. This must run
                        // before the file branch, because the content UPDATE there needs the row
                        // to exist.
                        myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(query, true), ds, "WFDATASET_VALUE");
                        // Only parameters that reach this point are stamped at the end; skipped
                        // files and unmatched names add nothing.
                        if (!idList.Contains(datasetId))
                        {
                            idList.Add(datasetId);
                        }
                        //If new File is null, delete the old one
                        if (actDataType == null || actDataType != "FILE" || string.IsNullOrEmpty(DataAccess.GetStringFieldValue(contextDefRow, "filePath", String.Empty)))
                        {
                            // fileOrigPath is set only for an existing disk-stored FILE row. In
                            // practice this removes the old file when a FILE parameter arrives
                            // with an empty filePath.
                            if (!String.IsNullOrEmpty(fileOrigPath))
                            {
                                DeleteFile(fileOrigPath);
                            }
                        }
                        else
                        {
                            try
                            {
                                // Disk storage copies the source file to the path computed for the
                                // dataset. Database storage reads the bytes and writes them into
                                // VALUE_FILE_CONTENT.
                                if (!storeIndb)
                                {
                                    // The destination comes from the dataset id. An empty result
                                    // is only traced; the copy below then fails and is wrapped as
                                    // a file-copy error.
                                    origName = WorkflowDataManager.GetWorkflowDataFilePath(datasetId, true);

                                    if (!string.IsNullOrEmpty(origName))
                                    {
                                        if (origName.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                                        {
                                            origName = HttpContext.Current.Server.MapPath(origName);
                                        }
                                    }
                                    else
                                    {
                                        trace.TraceInformation(String.Format("Dataset id {0} has a null or empty path", datasetId));
                                    }

                                    try
                                    {
                                        // The case-insensitive comparison avoids copying a file
                                        // onto itself. For example, "C:\\Data\\A.pdf" and
                                        // "c:\\data\\a.pdf" count as equal, so nothing is copied
                                        // or deleted.
                                        if (!fileName.Equals(origName, StringComparison.OrdinalIgnoreCase))
                                        { // Only copy file when original and destination are different so we don't copy files that are already there
                                            trace.TraceInformation("File copy " + fileName + " to " + origName);
                                            // Overwrites any file already at the destination. The
                                            // old file is deleted only when it sits at a different
                                            // path from the new one, so the copy just made is
                                            // never removed.
                                            File.Copy(fileName, origName, true);
                                            if (!String.IsNullOrEmpty(fileOrigPath) && !fileOrigPath.Equals(origName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                DeleteFile(fileOrigPath);
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        trace.TraceCatch(exc);
                                        // The copy error is wrapped with the original exception as
                                        // its inner exception. The enclosing catch below catches
                                        // this one as well and wraps it again, adding source and
                                        // destination to the message.
                                        WorkflowException wfe = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, trace.MethodName, exc.Message, exc);
                                        trace.TraceThrow(wfe);
                                        throw wfe;
                                    }
                                }
                                else
                                {
                                    byte[] fileData;

                                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                                    {
                                        // Reads the whole file into one in-memory array before
                                        // passing it as the parameter of the UPDATE.
                                        fileData = ConvertHelper.StreamToByteArray(stream, (int)stream.Length);
                                    }

                                    // Overwrites query. The next parameter resets it to the SELECT
                                    // before an adapter is built, so the adapter never receives
                                    // this UPDATE.
                                    query = "UPDATE WFDATASET_VALUE SET VALUE_FILE_CONTENT=@VALUE_FILE_CONTENT WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=1";
                                    prms.Clear();
                                    prms.Add("@ID_DATASET", datasetId);
                                    prms.Add("@VALUE_FILE_CONTENT", fileData);
                                    myDataAccess.ExecuteNonQuery(query, prms);
                                }
                            }
                            catch (Exception exc)
                            {
                                trace.TraceCatch(exc);
                                // Every failure in the file branch, including the wrapped copy
                                // error above, ends here with a message naming source and
                                // destination. The "1-" prefix tells it apart from the second
                                // pass's "2-". This exception carries no inner exception, and the
                                // outer catch then rolls back.
                                WorkflowException wfe = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, trace.MethodName, "1-From:" + fileName + "<br>To:" + origName + "<br>" + exc.Message);
                                trace.TraceThrow(wfe);
                                throw wfe;
                            }
                        }
                    }
                }

                // Second pass. The query has the same shape as the first, but the dataset comes
                // from the process instance's related data (WFPROCESS_INST_RELDATA) for the same
                // related data entry, so the context values also reach the process-level datasets.
                query = "SELECT "
                      + "    PAP.PARAM,"
                      + "    PIR.ID_DATASET,"
                      + "    PIR.ID_RELDATA,"
                      + "    D.STOREINDB, "
                      + "    D.ID_DATATYPE "
                      + "FROM "
                      + "    WFACTIVITY_PARAM PAP,"
                      + "    WFACTIVITY_INST_RELDATA AIR,"
                      + "    WFACTIVITY_INST AI,"
                      + "    WFPROCESS_INST_RELDATA PIR,"
                      + "    WFPROCESS_RELDATA PR,"
                      + "    WFDATASET D "
                      + "WHERE "
                      + "    AIR.ID_PROCESS_INST=@processInstanceId AND "       //current process param
                      + "    AIR.ID_ACTIVITY_INST=@activityInstanceId AND "     //current activity param
                      + "    PIR.ID_PROCESS_INST=@processInstanceId AND "       //current process param
                      + "    AI.ID_PROCESS_INST=@processInstanceId AND "        //current process param
                      + "    AI.ID_ACTIVITY_INST=@activityInstanceId AND "      //current activity param
                      + "    PAP.ID_PROCESS=AI.ID_PROCESS AND "                 //activity ref to process
                      + "    PAP.ID_ACTIVITY=AI.ID_ACTIVITY AND "               //activity ref to activity
                      + "    PAP.ID_RELDATA=AIR.ID_RELDATA AND "                //activity ref to data inst
                      + "    PIR.ID_RELDATA=AIR.ID_RELDATA AND "                //process data inst ref to data inst
                      + "    AI.ID_PROCESS=PR.ID_PROCESS AND "                  //process ref to process
                      + "    AIR.ID_RELDATA=PR.ID_RELDATA AND "                 //process ref to data inst
                      + "    PIR.ID_DATASET=D.ID_DATASET AND "
                      + "    PR.READ_ONLY<>'Y' AND "
                      + "    PAP.DIRECTION<>'IN'";

                prms.Clear();
                prms.Add("@processInstanceId", processInstanceId);
                prms.Add("@activityInstanceId", activityInstanceId);
                // Replaces the first pass's result; sorting again lets Find look up parameters by
                // name.
                activityDefView = myDataAccess.ExecuteQuery(query, prms, "WFACTIVITY_INST_RELDATA").Tables["WFACTIVITY_INST_RELDATA"].DefaultView;
                activityDefView.Sort = "PARAM ASC";

                // Walks the same filtered context view again. Each matched parameter repeats the
                // first pass's checks and writes against the process instance's dataset.
                foreach (DataRowView contextDefRow in contextDefView)
                {
                    String name = DataAccess.GetStringFieldValue(contextDefRow, "name");
                    String fileName = String.Empty;
                    String fileOrigPath = String.Empty;

                    int actDefIdx = activityDefView.Find(name);

                    if (actDefIdx != -1)     //this param is expected to be updated
                    {
                        String contextType = DataAccess.GetStringFieldValue(contextDefRow, "dataType");
                        String actDataType = DataAccess.GetStringFieldValue(activityDefView[actDefIdx], "ID_DATATYPE");

                        if (contextType != actDataType)
                        {
                            InvalidOperationException exc;
                            switch (actDataType)
                            {
                                case "TEXT":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a string value.");
                                    break;
                                case "NUMERIC":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a numeric value.");
                                    break;
                                case "DATETIME":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a datetime value.");
                                    break;
                                case "FILE":
                                    exc = new InvalidOperationException("Workflow context parameter '" + name + "' must have a file value.");
                                    break;
                                default:
                                    exc = new InvalidOperationException("Invalid workflow data type '" + actDataType + "'.");
                                    break;
                            }

                            trace.TraceThrow(exc);
                            throw exc;
                        }

                        // The same defaults apply as in the first pass; here the id is that of the
                        // process instance's dataset.
                        int    datasetId = DataAccess.GetInt32FieldValue(activityDefView[actDefIdx], "ID_DATASET", -1);
                        bool   storeIndb = DataAccess.GetStringFieldValue(activityDefView[actDefIdx], "STOREINDB", "N") == "Y";

                        prms.Clear();
                        prms.Add("@ID_DATASET", datasetId);
                        query = "SELECT * FROM WFDATASET_VALUE WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=1";
                        DataSet ds = myDataAccess.ExecuteQuery(query, prms, "WFDATASET_VALUE");

                        // The same rule as the first pass: no row means a new one is built with
                        // NUM_VALUE 1.
                        bool insertRow = ds.Tables["WFDATASET_VALUE"].Rows.Count == 0;
                        DataRow dsRow;

                        if (insertRow)
                        {
                            dsRow = ds.Tables["WFDATASET_VALUE"].NewRow();
                            dsRow["ID_DATASET"] = datasetId;
                            dsRow["NUM_VALUE"] = 1;
                        }
                        else
                        {
                            dsRow = ds.Tables["WFDATASET_VALUE"].Rows[0];
                            if (actDataType == "FILE" && !storeIndb)
                            {
                                // Here the existing file path is read with false, while the
                                // destination below is computed with true. The later delete
                                // compares these two paths case-insensitively.
                                fileOrigPath = WorkflowDataManager.GetWorkflowDataFilePath(datasetId, false);
                            }
                        }

                        switch (actDataType)
                        {
                            case "TEXT":
                                dsRow["VALUE_TEXT"] = !string.IsNullOrEmpty(DataAccess.GetStringFieldValue(contextDefRow, "textValue")) ? DataAccess.GetStringFieldValue(contextDefRow, "textValue") : (object)DBNull.Value;
                                break;

                            case "NUMERIC":
                                dsRow["VALUE_NUMERIC"] = DataAccess.GetFieldValue(contextDefRow, "numericValue") != null ? DataAccess.GetFieldValue(contextDefRow, "numericValue") : DBNull.Value;
                                break;

                            case "DATETIME":
                                dsRow["VALUE_DATETIME"] = DataAccess.GetFieldValue(contextDefRow, "dateTimeValue") != null ? DataAccess.GetDateTimeFieldValue(contextDefRow, "dateTimeValue", DateTime.MinValue) : (object)DBNull.Value;
                                break;

                            case "FILE":
                                fileName = DataAccess.GetStringFieldValue(contextDefRow, "filePath", String.Empty);
                                if (!string.IsNullOrEmpty(fileName))
                                {
                                    if (fileName.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                                    {
                                        fileName = HttpContext.Current.Server.MapPath(fileName);
                                    }
                                    if (!File.Exists(fileName))
                                    {
                                        trace.TraceInformation("File " + fileName + " does not exist");
                                        continue; // Skip the invalid file name
                                    }
                                }

                          
                                dsRow["VALUE_FILE_NAME"] = DataAccess.GetStringFieldValue(contextDefRow, "fileName");
                                dsRow["VALUE_FILE_CONTENTTYPE"] = DataAccess.GetStringFieldValue(contextDefRow, "fileContentType");
                                dsRow["VALUE_FILE_SIZE"] = (DataAccess.GetFieldValue(contextDefRow, "fileSize") == null ? DBNull.Value : (object)DataAccess.GetDoubleFieldValue(contextDefRow, "fileSize", 0));
                                dsRow["VALUE_FILE_DESCRIPTION"] = DataAccess.GetStringFieldValue(contextDefRow, "fileDescription");
                                // In this pass, the default passed for the date is
                                // DateTime.MinValue converted to UTC.
                                dsRow["VALUE_FILE_DATELASTMODIFIED"] = (DataAccess.GetFieldValue(contextDefRow, "fileDateLastModified") == null ? DBNull.Value : (object)DataAccess.GetDateTimeFieldValue(contextDefRow, "fileDateLastModified", DateTime.MinValue.ToUniversalTime()));
                                dsRow["VALUE_FILE_ORIGINALPATH"] = DataAccess.GetStringFieldValue(contextDefRow, "fileOriginalPath");
                                dsRow["VALUE_FILE_CONTENT"] = DBNull.Value;
                                break;

                            default:
                                throw new InvalidOperationException("Invalid workflow data type '" + actDataType + "'.");
                        }
                        if (insertRow)
                        {
                            ds.Tables["WFDATASET_VALUE"].Rows.Add(dsRow);
                        }

                        // The adapter again comes from the SELECT just run, and the row must be
                        // saved before the content UPDATE below.
                        myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(query, true), ds, "WFDATASET_VALUE");
                        // A dataset id written in both passes is still recorded only once.
                        if (!idList.Contains(datasetId))
                        {
                            idList.Add(datasetId);
                        }

                        if (actDataType == null || actDataType != "FILE" || string.IsNullOrEmpty(DataAccess.GetStringFieldValue(contextDefRow, "filePath", String.Empty)))
                        {
                            if (!String.IsNullOrEmpty(fileOrigPath))
                            {
                                DeleteFile(fileOrigPath);
                            }
                        }
                        else
                        {
                            try
                            {
                                if (!storeIndb)
                                {
                                    origName = WorkflowDataManager.GetWorkflowDataFilePath(datasetId, true);

                                    // In this pass, an empty destination is not traced. It reaches
                                    // the copy below, which then fails and is wrapped.
                                    if (!string.IsNullOrEmpty(origName) && origName.StartsWith("/") && Path.DirectorySeparatorChar == '\\')
                                    {
                                        origName = HttpContext.Current.Server.MapPath(origName);
                                    }

                                    try
                                    {
                                        if (!fileName.Equals(origName, StringComparison.OrdinalIgnoreCase))
                                        { // Only copy file when original and destination are different so we don't copy files that are already there
                                            trace.TraceInformation("File copy " + fileName + " to " + origName);
                                            File.Copy(fileName, origName, true);
                                            if (!String.IsNullOrEmpty(fileOrigPath) && !fileOrigPath.Equals(origName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                DeleteFile(fileOrigPath);
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        trace.TraceCatch(exc);
                                        // The method name is passed here as a literal rather than
                                        // taken from the trace.
                                        WorkflowException wfe = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, "UpdateActionDataset", exc.Message, exc);
                                        trace.TraceThrow(wfe);
                                        throw wfe;
                                    }
                                }
                                else
                                {
                                    byte[] fileData;

                                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                                    {
                                        fileData = ConvertHelper.StreamToByteArray(stream, (int)stream.Length);
                                    }

                                    query = "UPDATE WFDATASET_VALUE SET VALUE_FILE_CONTENT=@VALUE_FILE_CONTENT WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=1";
                                    prms.Clear();
                                    prms.Add("@ID_DATASET", datasetId);
                                    prms.Add("@VALUE_FILE_CONTENT", fileData);
                                    myDataAccess.ExecuteNonQuery(query, prms);
                                }
                            }
                            catch (Exception exc)
                            {
                                trace.TraceCatch(exc);
                                // The same wrapping as in the first pass, marked with the "2-"
                                // prefix.
                                WorkflowException wfe = new WorkflowException(WorkflowException.ExceptionCode.ErrorAclFileCopy, "UpdateActionDataset", "2-From:" + fileName + "<br>To:" + origName + "<br>" + exc.Message);
                                trace.TraceThrow(wfe);
                                throw wfe;
                            }
                        }
                    }
                }

                /* Updates the modification date on the data sets associated to the activity. */

                if (idList.Count > 0)
                {
                    prms.Clear();
                    prms.Add("@DATE_UPDATE", DateTime.UtcNow);
                    // The ids are integers joined into the IN list; for example, [12, 40] gives
                    // "IN (12,40)". The list is non-empty here, so the clause is never "IN ()".
                    // The timestamp is UTC.
                    query = "UPDATE WFDATASET SET DATE_UPDATE=@DATE_UPDATE WHERE ID_DATASET IN ("
                          + String.Join(",", idList.ToArray())
                          + ")";
                    // Runs inside the same transaction, so a rollback also undoes these
                    // timestamps.
                    myDataAccess.ExecuteNonQuery(query, prms);
                }

                // Reached only when every matched parameter was written without error.
                if (isTransaction)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception exc)
            {
                // Any failure, including one from the early steps, is traced and rolled back when
                // this call began the transaction. throw; rethrows the same exception with its
                // original stack.
                trace.TraceCatch(exc);
                if (isTransaction)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                trace.TraceThrow(exc);
                throw;
            }

            // The early return for an empty context does not reach this line; it traces its own
            // return.
            trace.TraceReturn(null);
        }

        /// <summary>
        /// Cancels the specified activity instance.
        /// <para>Cancela la instancia de la actividad especificada.</para>
        /// </summary>
        /// <param name="processInstanceId">The identifier of the process instance to which the activity instance belongs. Must be an active process instance.
        /// <para>Identificador de la instancia del proceso al que pertenece la instancia de la actividad. Debe ser una instancia de proceso activo.</para></param>
        /// <param name="activityInstanceId">The identifier of an activity instance to cancel.
        /// <para>Identificador de la instancia de la actividad para cancelar.</para></param>
        /// <param name="connectedUser">The identity of the connected user. Will be a member of the administrator role. Cannot be null.
        /// <para>Identidad del usuario conectado. Será un miembro del rol administrador. No puede ser nulo.</para></param>
        /// <param name="exceptionTypeId">The WorkflowException type.
        /// <para>Tipo de WorkflowException.</para></param>
        /// <param name="wfException">The WorkflowException for rollback comment.
        /// <para>WorkflowException para el comentario del rollback.</para></param>
        /// <param name="isSystem">Determines the action was canceled by the user or the system.
        /// <para>Determina si la acción fue cancelada por el usuario o por el sistema.</para></param>
        public void CancelAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser, string exceptionTypeId, WorkflowException wfException = null, bool isSystem = false)
        {
            // Every argument is traced, including the optional exception and the system flag.
            TraceMethod trace = GetTrace("CancelAction", new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("connectedUser", connectedUser),
                new KeyValuePair<string, object>("exceptionTypeId", exceptionTypeId),
                new KeyValuePair<string, object>("wfException", wfException),
                new KeyValuePair<string, object>("isSystem", isSystem)
            });

            trace.TraceEnter();

            // connectedUser is required even for system cancellations, because it is passed on to
            // CloseAction.
            if (connectedUser == null)
            {
                ArgumentNullException exc = new ArgumentNullException("connectedUser");
                trace.TraceThrow(exc);
                throw exc;
            }

            // exceptionTypeId must be non-empty; it is passed to CloseAction together with the
            // optional wfException.
            if (string.IsNullOrEmpty(exceptionTypeId))
            {
                ArgumentException exc = new ArgumentException("The exception type id cannot be null or empty.", "exceptionTypeId");
                trace.TraceThrow(exc);
                throw exc;
            }

            // System cancellations skip the permission check. A refused user gets
            // UnauthorizedAccessException, which, unlike the argument errors, is thrown without
            // being traced.
            if (!isSystem && !connectedUser.CanCancelAction(processInstanceId, activityInstanceId))
            {
                throw new UnauthorizedAccessException("Action cancellation not authorized.");
            }

            // GetAction loads the action for the two ids, and CloseAction closes it with the given
            // user, exception type and exception; the false argument is passed as it stands.
            CloseAction(GetAction(processInstanceId, activityInstanceId), connectedUser, false, exceptionTypeId, wfException);

            trace.TraceReturn(null);
        }

        /// <summary>
        /// Cancels every open action of a process instance whose name ends with a hyphen followed
        /// by the given activity name, and returns the canceled activity instance ids. Permission
        /// is checked on all matches before any is canceled, so one refusal leaves all of them
        /// untouched.
        /// </summary>
        public List<int> CancelActions(int processInstanceId, string activityName, WorkflowUserIdentity connectedUser, String exceptionTypeId, WorkflowException wfException)
        {
            TraceMethod trace = GetTrace("CancelActions", new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityName", activityName),
                new KeyValuePair<string, object>("connectedUser", connectedUser),
                new KeyValuePair<string, object>("exceptionTypeId", exceptionTypeId),
                new KeyValuePair<string, object>("wfException", wfException)
            });

            trace.TraceEnter();

            if (connectedUser == null)
            {
                ArgumentNullException exc = new ArgumentNullException("connectedUser");
                trace.TraceThrow(exc);
                throw exc;
            }

            // An empty name is reported as ArgumentNullException, the same as null.
            if (String.IsNullOrEmpty(activityName))
            {
                ArgumentNullException exc = new ArgumentNullException("activityName");
                trace.TraceThrow(exc);
                throw exc;
            }

            if (string.IsNullOrEmpty(exceptionTypeId))
            {
                ArgumentException exc = new ArgumentException("The exception type id cannot be null or empty.", "exceptionTypeId");
                trace.TraceThrow(exc);
                throw exc;
            }

            // Ensures the names are not surrounded with single quotes.
            activityName = activityName.Replace("'", "");

            // Single quotes were stripped from the name above. The filter matches the process
            // instance, state 'open', and a case-insensitive suffix. For example, "Approve"
            // becomes "-APPROVE", which matches an action named "Sign-approve" but not one named
            // "Approve".
            FilterCriteriaCollection filter = new FilterCriteriaCollection();
            filter.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PAI.ID_PROCESS_INST", ComparisonOperators.Equal));
            filter.Add(new FilterCriteria("ID_STATE", "open", "PAI.ID_STATE", ComparisonOperators.Equal));
            filter.Add(new FilterCriteria("NAME", "-" + activityName.ToUpperInvariant(), "UPPER(PAI.NAME)", ComparisonOperators.EndsWith));
            // GetActions returns the matching actions in the first table of a dataset; both loops
            // below walk its rows.
            var actions = GetActions(filter);

            // Checks if the user is authorized to abort all the actions.
            foreach (DataRow action in actions.Tables[0].Rows)
            {
                // If any matched action cannot be canceled by this user, the whole call throws
                // before the second loop, so nothing is canceled.
                var actInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
                if (!connectedUser.CanCancelAction(processInstanceId, actInstanceId))
                {
                    throw new UnauthorizedAccessException("Action cancellation not authorized.");
                }
            }

            var canceledActivities = new List<int>();
            // Aborts each actions if the user is authorized to do so.
            foreach (DataRow action in actions.Tables[0].Rows)
            {
                var actInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
                // CancelAction is called with isSystem left false, so each permission is checked
                // again and the arguments are validated again. No transaction is opened here: if
                // one call throws, actions canceled earlier in this loop stay canceled and the
                // rest are not attempted.
                CancelAction(processInstanceId, actInstanceId, connectedUser, exceptionTypeId, wfException);
                canceledActivities.Add(actInstanceId);
            }

            // The ids follow the order in which GetActions returned the rows; when nothing
            // matches, the list is empty.
            return canceledActivities;
        }
    }
}
