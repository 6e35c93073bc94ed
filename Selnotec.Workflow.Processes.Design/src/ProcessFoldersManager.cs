/*
 * Stores process folders as WFFOLDER rows, each with a MANAGER permission row in WFFOLDER_PERM,
 * and reads and writes them through one DataAccess instance. Create and update share one path: it
 * checks the viewer's rights, validates the Hashtable fields, loads or builds a DataSet holding
 * both tables, and writes it through UpdateProcessFolderCore. Reads go through GetProcessFolders,
 * which builds the SELECT from the chosen columns, filters and sort order, and can also fill the
 * permission table. Each write method begins a transaction only when none is active, so it can
 * join a caller's transaction and leave commit or rollback to that caller. Deletion checks rights,
 * existence and that no process uses the folder, then removes related workflow data before the
 * folder row.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Collections;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
namespace Selnotec.Workflow.Processes.Design
{
    public class ProcessFoldersManager
    {
        /// <summary>
        /// Used by every query and write; when a parent DataAccess is passed in, its active
        /// transaction is joined rather than a new one started.
        /// </summary>
        private readonly DataAccess myDataAccess;
        /// <summary>
        /// Passes id 0 in create mode and returns the identifier allocated inside; only
        /// administrators pass the rights check.
        /// </summary>
        public int CreateProcessFolder(Hashtable inputFields, WorkflowUserIdentity viewer, bool restrictNamesToAnsi)
        {
            return CreateOrUpdateProcessFolder(false, 0, inputFields, viewer, restrictNamesToAnsi);
        }
        /// <summary>
        /// In create mode name, description and managerId are all required; in update mode only the
        /// keys present in inputFields are changed, so an update carrying only "description" leaves
        /// name and manager as stored.
        /// </summary>
        private int CreateOrUpdateProcessFolder(bool isUpdateMode, int processFolderId, Hashtable inputFields, WorkflowUserIdentity viewer, bool restrictNamesToAnsi)
        {
            DataSet myData; DataRow folderRow; DataRow folderPermRow;
            if (isUpdateMode)
            {
                // Updates are allowed to administrators and to members of this folder's manager
                // participant.
                if (!viewer.IsAdministrator && !viewer.IsMemberOfProcessFolderManager(processFolderId))
                {
                    throw new UnauthorizedAccessException("Process folder update not authorized.");
                }
                myData = GetProcessFolder(processFolderId, true);
                // Expects the folder to exist with a loaded permission row; an empty table makes
                // Rows[0] throw.
                folderRow = myData.Tables["WFFOLDER"].Rows[0];
                folderPermRow = myData.Tables["WFFOLDER_PERM"].Rows[0];
            }
            else
            {
                if (!viewer.IsAdministrator)
                {
                    UnauthorizedAccessException up = new UnauthorizedAccessException("Process folder creation not authorized.");
                    throw up;
                }
                // Fetches with id -1 so both tables come back with their schema but no rows, ready
                // for the new rows built below.
                myData = GetEmptyProcessFolder(true);
                folderRow = myData.Tables["WFFOLDER"].NewRow();
                folderPermRow = myData.Tables["WFFOLDER_PERM"].NewRow();
                // The identifier is MAX(ID_FOLDER)+1 taken before the insert, e.g. a maximum of 7
                // gives 8.
                processFolderId = GetNewProcessFolderIdentifier();
                folderRow["ID_FOLDER"] = processFolderId;
                folderPermRow["ID_FOLDER"] = processFolderId;
            }
            // NAME
            bool nameExists = inputFields.Contains("name");
            string name = nameExists ? (string)inputFields["name"] : null;
            // The non-short-circuit OR makes the value required when creating or when the key is
            // sent, so an update with "name" set to "" throws, while an update without "name"
            // skips this block.
            if ((!isUpdateMode | nameExists) && string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A process folder name is required.");
            }
            if (nameExists)
            {
                // Encoding comes before the uniqueness check so the stored form is compared; the
                // folder's own id is excluded, so keeping the current name on update passes.
                name = Helper.EncodeName(name, true, null, restrictNamesToAnsi); // Conditionnal sanitize/encode
                if (!IsProcessFolderUnique(name, processFolderId))
                {
                    throw new ArgumentException("The process folder name already exists.");
                }
                folderRow["NAME"] = name;
            }
            // DESCRIPTION
            bool descriptionExists = inputFields.Contains("description");
            // The cast throws InvalidCastException if the value sent is not a string.
            string description = descriptionExists ? (string)inputFields["description"] : null;
            if ((!isUpdateMode | descriptionExists) && string.IsNullOrEmpty(description))
            {
                throw new ArgumentException("A process folder description is required.");
            }
            if (descriptionExists)
            {
                // on ne fait pas d'encodage HTML dans la description des dossiers
                folderRow["DESCRIPTION"] = description;
            }
            // Manager
            bool managerIdExists = inputFields.Contains("managerId");
            // The value is turned into a string and parsed; a missing key or text such as "abc"
            // gives 0, which counts as absent, while "12" gives 12.
            int managerId = managerIdExists ? int.TryParse(Convert.ToString(inputFields["managerId"]), out int tempParsedInt) ? tempParsedInt : 0 : 0;
            if ((!isUpdateMode | managerIdExists) && managerId == 0)
            {
                throw new ArgumentException("A process folder manager identifier is required.");
            }
            if (managerIdExists)
            {
                // Even a folder manager who passed the update check cannot change the manager; in
                // create mode this always holds because creation already required an
                // administrator.
                if (!viewer.IsAdministrator)
                {
                    throw new UnauthorizedAccessException("Process folder manager ID update not authorized.");
                }
                // The participant must be one returned by the manager list query: global scope and
                // of type HUMAN or ROLE.
                if (!ManagerParticipantExists(managerId))
                {
                    throw new ArgumentException("The process folder manager does not exist.");
                }
                // Overwrites the single loaded MANAGER row, so the folder keeps exactly one
                // manager row.
                folderPermRow["ID_PARTICIPANT"] = managerId;
                folderPermRow["ID_PERM_TYPE"] = "MANAGER";
            }
            // Update DataSet
            if (!isUpdateMode)
            {
                // Only new rows are attached here; in update mode the loaded rows already belong
                // to the tables and the edits above mark them modified. Tables[0] and Tables[1]
                // are WFFOLDER and WFFOLDER_PERM in the order GetProcessFolders fills them.
                myData.Tables[0].Rows.Add(folderRow);
                myData.Tables[1].Rows.Add(folderPermRow);
            }
            UpdateProcessFolderCore(myData);
            return processFolderId;
        }
        /// <summary>
        /// Checks run in order: administrator rights, then existence, then that no process is in
        /// the folder; only then is the core deletion called.
        /// </summary>
        public void DeleteProcessFolder(int processFolderId, WorkflowUserIdentity viewer, Settings settings)
        {
            // authorization check
            if (!viewer.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Process folder deletion not authorized.");
            }
            if (!ProcessFolderExists(processFolderId))
            {
                throw new ArgumentException("The process folder does not exist.");
            }
            if (!CanDeleteProcessFolder(processFolderId))
            {
                throw new InvalidOperationException("The process folder cannot be deleted.");
            }
            DeleteProcessFolderCore(processFolderId, settings);
        }
        /// <summary>
        /// Performs no rights, existence or process checks, so callers must do them first as
        /// DeleteProcessFolder does.
        /// </summary>
        public void DeleteProcessFolderCore(int processFolderId, Settings settings)
        {
            DbDataAdapter folderAdapter = null;
            DataSet myData = null;
            WorkflowDataManager workflowData = new WorkflowDataManager(settings, myDataAccess);
            Hashtable parameters = new Hashtable();
            DataSet workflowDataToDeleteSet = new DataSet();
            // True only when this call opens the transaction; then it alone commits or rolls back,
            // otherwise the caller's transaction decides.
            bool startedTransaction = !myDataAccess.IsActiveTransaction;
            if (startedTransaction)
            {
                myDataAccess.BeginTransaction();
            }
            try
            {
                // first delete workflow data
                string sql1 = "SELECT WFPROCESS_RELDATA.ID_DATASET_DEFAULT FROM WFPROCESS_RELDATA, WFPROCESS " +
                    "WHERE WFPROCESS_RELDATA.ID_PROCESS = WFPROCESS.ID_PROCESS " +
                    "  AND WFPROCESS.ID_FOLDER = @ID_FOLDER";
                parameters.Add("@ID_FOLDER", processFolderId);
                // Collects the default dataset id of each relation data row belonging to processes
                // in this folder.
                myDataAccess.FillTableFromQuery(sql1, parameters, workflowDataToDeleteSet, "WFPROCESS_RELDATA");
                IEnumerator e = workflowDataToDeleteSet.Tables[0].DefaultView.GetEnumerator();
                while (e.MoveNext())
                {
                    DataRowView managedRow = (DataRowView)(e.Current);
                    int datasetId = DataAccess.GetInt32FieldValue(managedRow, "ID_DATASET_DEFAULT", -1);
                    // Each dataset is removed through WorkflowDataManager on the same DataAccess,
                    // so it takes part in the same transaction.
                    workflowData.DeleteWorkflowData(datasetId);
                }
                // then delete the folder
                sql1 = "DELETE FROM WFFOLDER WHERE WFFOLDER.ID_FOLDER=@ID_FOLDER";
                // The adapter runs its DELETE for each row marked Deleted in the WFFOLDER table
                // passed to ExecuteUpdates.
                folderAdapter = myDataAccess.CreateDeleteAdapter(sql1);
                // Loads only ID_FOLDER and no relations, which is enough to mark the row for
                // deletion.
                myData = GetProcessFolder(processFolderId, new string[] { "ID_FOLDER" }, false);
                // If the folder row is already gone, nothing is marked and the call still commits.
                if (myData.Tables[0].Rows.Count >= 1)
                {
                    myData.Tables[0].Rows[0].Delete();
                }
                myDataAccess.ExecuteUpdates(folderAdapter, myData, "WFFOLDER");
                if (startedTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (startedTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                // Rethrowing keeps the original exception after the optional rollback.
                throw;
            }
            finally
            {
                // Disposal runs on success and failure; the null checks cover a failure before the
                // adapter or DataSet was created.
                folderAdapter?.Dispose();
                workflowDataToDeleteSet.Dispose();
                myData?.Dispose();
            }
        }
        public int UpdateProcessFolder(int processFolderId, Hashtable inputFields, WorkflowUserIdentity viewer, bool restrictNamesToAnsi)
        {
            return CreateOrUpdateProcessFolder(true, processFolderId, inputFields, viewer, restrictNamesToAnsi);
        }
        /// <summary>
        /// Writes both tables like UpdateProcessFolderCore, then, when checkAdminLicense is set,
        /// counts active administrators after the updates are sent and compares with
        /// nbAdministrators. E.g. a limit of 5 and a count of 6 rolls back and returns false when
        /// this call owns the transaction.
        /// </summary>
        public bool UpdateProcessFolderWithAdminLicenseCheck(DataSet updatedData, bool checkAdminLicense, int nbAdministrators)
        {
            KeyedList adapters = null;
            bool startedTransaction = !myDataAccess.IsActiveTransaction;
            if (startedTransaction)
            {
                myDataAccess.BeginTransaction();
            }
            try
            {
                adapters = new KeyedList();
                // Adapters are keyed by the DataSet table names so ExecuteUpdates pairs each
                // adapter with its table.
                string sql = "SELECT ID_FOLDER, NAME, DESCRIPTION FROM WFFOLDER WHERE WFFOLDER.ID_FOLDER=@ID_FOLDER";
                adapters.Add("WFFOLDER", myDataAccess.CreateAdapter(sql, true));
                // Covers only MANAGER permission rows.
                sql = "SELECT ID_FOLDER, ID_PARTICIPANT, ID_PERM_TYPE FROM WFFOLDER_PERM WHERE WFFOLDER_PERM.ID_FOLDER=@ID_FOLDER " +
                    "AND WFFOLDER_PERM.ID_PERM_TYPE='MANAGER'";
                adapters.Add("WFFOLDER_PERM", myDataAccess.CreateAdapter(sql, true));
                myDataAccess.ExecuteUpdates(adapters, updatedData);
                // On n'a pas assez de licences, on annule les modifications
                if (checkAdminLicense && CountActiveAdministrators() > nbAdministrators)
                {
                    // When the caller owns the transaction nothing is rolled back here, and the
                    // method goes on to return true.
                    if (startedTransaction)
                    {
                        myDataAccess.RollbackTransaction();
                        return false;
                    }
                    // L'utilisateur master commite de toutes facons)
                }
                if (startedTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
                return true;
            }
            catch
            {
                if (startedTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                // Null only if creating the KeyedList failed, so there is nothing to dispose.
                if (adapters != null)
                {
                    foreach (DbDataAdapter adapter in adapters.Values)
                    {
                        adapter.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Writes every pending change of the WFFOLDER and WFFOLDER_PERM tables in updatedData, so
        /// the DataSet must use those table names.
        /// </summary>
        public void UpdateProcessFolderCore(DataSet updatedData)
        {
            bool startedTransaction = !myDataAccess.IsActiveTransaction;
            if (startedTransaction)
            {
                myDataAccess.BeginTransaction();
            }
            KeyedList adapters = new KeyedList();
            string sql = "SELECT ID_FOLDER, NAME, DESCRIPTION FROM WFFOLDER WHERE WFFOLDER.ID_FOLDER=@ID_FOLDER";
            adapters.Add("WFFOLDER", myDataAccess.CreateAdapter(sql, true));
            sql = "SELECT ID_FOLDER, ID_PARTICIPANT, ID_PERM_TYPE FROM WFFOLDER_PERM WHERE WFFOLDER_PERM.ID_FOLDER=@ID_FOLDER " +
                "AND WFFOLDER_PERM.ID_PERM_TYPE='MANAGER'";
            adapters.Add("WFFOLDER_PERM", myDataAccess.CreateAdapter(sql, true));
            try
            {
                myDataAccess.ExecuteUpdates(adapters, updatedData);
                if (startedTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
                // Reached after the commit, or with the caller's transaction still open when this
                // call did not start one.
                return;
            }
            catch
            {
                if (startedTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                // Adapters are disposed whether the updates succeed or throw.
                foreach (DbDataAdapter adapter in adapters.Values)
                {
                    adapter.Dispose();
                }
            }
        }
        /// <summary>
        /// Creates a DataAccess of its own from the provider name and connection string.
        /// </summary>
        public ProcessFoldersManager(string providerName, string connectionString)
        {
            myDataAccess = new DataAccess(providerName, connectionString);
        }
        /// <summary>
        /// Shares the parent's DataAccess, so a transaction the parent opened is joined by this
        /// manager's writes.
        /// </summary>
        public ProcessFoldersManager(DataAccess parentDataAccess)
        {
            myDataAccess = parentDataAccess;
        }
        /// <summary>
        /// Counts active users (ACTIVE='Y') that either have profile id 1 or are reached by a
        /// WFFOLDER_PERM participant mapped to the user, to one of the user's groups, or to the
        /// user's directory. Counting over USERS with EXISTS counts each user once however many
        /// paths match.
        /// </summary>
        public int CountActiveAdministrators()
        {
            string sql = "SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.ACTIVE=@ACTIVE " +
                "  AND (" +
                "     EXISTS (SELECT UP.ID_USER FROM USERS_PROFILE UP WHERE UP.ID_USER=U.ID_USER AND UP.ID_PROFILE=@ID_PROFILE) " +
                "     OR " +
                "     EXISTS (SELECT FP.ID_PARTICIPANT FROM WFFOLDER_PERM FP, WFPARTICIPANT_MAPTO PM " +
                "               WHERE FP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
                "                 AND (" +
                "                   (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER)" +
                "                   OR " +
                "                   (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG " +
                "WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))" +
                "                   OR " +
                "                   (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY)" +
                "                 )" +
                "     )" +
                "   )";
            Hashtable parameters = new Hashtable
            {
                { "@ACTIVE", "Y" },
                { "@ID_PROFILE", 1 }
            };
            object adminCount = myDataAccess.ExecuteScalar(sql, parameters);
            return DataAccess.GetInt32FieldValue(adminCount, 0);
        }
        public int CountProcessFolders(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string sql = "SELECT COUNT(WFFOLDER.ID_FOLDER) FROM WFFOLDER";
            // The filters become a WHERE clause, and their values are collected into parameters.
            sql += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            object processFolderCount = myDataAccess.ExecuteScalar(sql, parameters);
            return DataAccess.GetInt32FieldValue(processFolderCount, 0);
        }
        /// <summary>
        /// Administrators see all folders, users who manage no folder get 0, and managers are
        /// limited to an IN list of the folder keys they manage.
        /// </summary>
        public int CountProcessFolders(FilterCriteriaCollection filterCriteria, WorkflowUserIdentity userIdentity)
        {
            if (userIdentity.IsAdministrator)
            {
                return CountProcessFolders(filterCriteria);
            }
            if (!userIdentity.IsProcessFolderManager)
            {
                return 0;
            }
            // A filter the caller already set on ID_FOLDER is used as given; otherwise the passed
            // collection itself is changed by adding the IN filter.
            if (!filterCriteria.Contains("ID_FOLDER"))
            {
                filterCriteria.Add(new FilterCriteria("ID_FOLDER", StringsHelper.Join(",", userIdentity.ProcessFoldersAsManager.Keys), ComparisonOperators.In));
            }
            return CountProcessFolders(filterCriteria);
        }
        /// <summary>
        /// A folder can be deleted only when no WFPROCESS row refers to it.
        /// </summary>
        public bool CanDeleteProcessFolder(int processFolderId)
        {
            string sql = "SELECT COUNT(WFPROCESS.ID_PROCESS) FROM WFPROCESS WHERE WFPROCESS.ID_FOLDER=@ID_FOLDER";
            Hashtable parameters = new Hashtable
            {
                { "@ID_FOLDER", processFolderId }
            };
            object processCount = myDataAccess.ExecuteScalar(sql, parameters);
            return (DataAccess.GetInt32FieldValue(processCount, 0) == 0);
        }
        public DataSet GetEmptyProcessFolder(bool includeRelations)
        {
            return GetEmptyProcessFolder(null, includeRelations);
        }
        public DataSet GetEmptyProcessFolder(string[] columns, bool includeRelations)
        {
            // Id -1 makes the filter match no row, giving the table schemas with no data.
            return GetProcessFolder(-1, columns, includeRelations);
        }
        public int GetNewProcessFolderIdentifier()
        {
            string sql = "SELECT MAX(ID_FOLDER) FROM WFFOLDER";
            object maxId = myDataAccess.ExecuteScalar(sql);
            // A fetch before an insert, so the new id is used only by the following insert in
            // CreateOrUpdateProcessFolder.
            return DataAccess.GetInt32FieldValue(maxId, 0) + 1;
        }
        /// <summary>
        /// Checks existence before rights and returns the folder without its permission rows.
        /// </summary>
        public DataSet GetProcessFolder(int processFolderId, string[] selectedColumns, WorkflowUserIdentity viewer)
        {
            if (!ProcessFolderExists(processFolderId))
            {
                throw new ArgumentException("The process folder does not exist.");
            }
            if (!viewer.IsAdministrator && !viewer.IsMemberOfProcessFolderManager(processFolderId))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the process folder.");
            }
            return GetProcessFolder(processFolderId, selectedColumns, false);
        }
        public DataSet GetProcessFolder(int processFolderId, bool includeRelations)
        {
            return GetProcessFolder(processFolderId, null, includeRelations);
        }
        /// <summary>
        /// Page number and size 0 and no sort order are passed for this single-folder query.
        /// </summary>
        public DataSet GetProcessFolder(int processFolderId, string[] selectedColumns, bool includeRelations)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection
            {
                new FilterCriteria("ID_FOLDER", processFolderId, ComparisonOperators.Equals)
            };
            return GetProcessFolders(0, 0, selectedColumns, null, filterCriteria, includeRelations);
        }
        /// <summary>
        /// With selectedColumns null every WFFOLDER column is returned; otherwise ID_MANAGER and
        /// NB_PROCESSES become subqueries and any other name is passed with a null expression to
        /// BuildSelectStatement. A name given twice makes Hashtable.Add throw ArgumentException.
        /// </summary>
        public DataSet GetProcessFolders(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteria, bool includeRelations)
        {
            Hashtable parameters = new Hashtable();
            Hashtable dynamicColumns = new Hashtable();
            string selectedExpressions;
            if (selectedColumns == null)
            {
                selectedExpressions = "WFFOLDER.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "ID_MANAGER":
                            dynamicColumns.Add(selectedColumn, "(SELECT WFFOLDER_PERM.ID_PARTICIPANT " +
                                " FROM WFFOLDER_PERM,WFPARTICIPANT WHERE WFFOLDER_PERM.ID_FOLDER=WFFOLDER.ID_FOLDER " +
                                "AND WFPARTICIPANT.ID_PARTICIPANT=WFFOLDER_PERM.ID_PARTICIPANT AND WFFOLDER_PERM.ID_PERM_TYPE='MANAGER')");
                            break;
                        case "NB_PROCESSES":
                            dynamicColumns.Add(selectedColumn, "(SELECT COUNT(WFPROCESS.ID_PROCESS) FROM WFPROCESS WHERE WFPROCESS.ID_FOLDER=WFFOLDER.ID_FOLDER)");
                            break;
                        default:
                            dynamicColumns.Add(selectedColumn, null);
                            break;
                    }
                }
                selectedExpressions = myDataAccess.BuildSelectStatement(dynamicColumns);
            }
            string sql = "SELECT " + selectedExpressions + " FROM WFFOLDER";
            sql += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            if (sortColumns != null)
            {
                sql += myDataAccess.BuildOrderByStatement(sortColumns);
            }
            // The folder rows land in a table named WFFOLDER, which the write adapters rely on.
            DataSet folders = myDataAccess.ExecuteQuery(sql, parameters, "WFFOLDER", pageNumber, pageSize);
            if (!includeRelations)
            {
                return folders;
            }
            // Parameters are cleared and the same filters rebuilt against WFFOLDER_PERM, so every
            // filter column must exist in both tables, as ID_FOLDER does. All permission types are
            // loaded here, and the same paging applies.
            parameters.Clear();
            sql = "SELECT WFFOLDER_PERM.ID_FOLDER, WFFOLDER_PERM.ID_PARTICIPANT, WFFOLDER_PERM.ID_PERM_TYPE " +
                  "FROM WFFOLDER_PERM";
            sql += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            myDataAccess.FillTableFromQuery(sql, parameters, folders, "WFFOLDER_PERM", pageNumber, pageSize);
            return folders;
        }
        /// <summary>
        /// Same gating as the counting overload, and it may also add the ID_FOLDER filter to the
        /// caller's collection.
        /// </summary>
        public DataSet GetProcessFolders(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteria, bool includeRelations, WorkflowUserIdentity userIdentity)
        {
            if (userIdentity.IsAdministrator)
            {
                return GetProcessFolders(pageNumber, pageSize, selectedColumns, sortColumns, filterCriteria, includeRelations);
            }
            if (!userIdentity.IsProcessFolderManager)
            {
                // A user who manages no folder gets an empty DataSet with the schema, not null.
                return GetEmptyProcessFolder(includeRelations);
            }
            if (!filterCriteria.Contains("ID_FOLDER"))
            {
                filterCriteria.Add(new FilterCriteria("ID_FOLDER", StringsHelper.Join(",", userIdentity.ProcessFoldersAsManager.Keys), ComparisonOperators.In));
            }
            return GetProcessFolders(pageNumber, pageSize, selectedColumns, sortColumns, filterCriteria, includeRelations);
        }
        public int GetProcessFolderId(string folderName)
        {
            string sql = "SELECT ID_FOLDER FROM WFFOLDER WHERE NAME = @NAME";
            Hashtable parameters = new Hashtable
            {
                { "@NAME", folderName }
            };
            // A null scalar, meaning no matching name, becomes -1, which is turned into an
            // exception.
            int folderId = Convert.ToInt32(myDataAccess.ExecuteScalar(sql, parameters) ?? -1);
            if (folderId == -1)
            {
                throw new Exception("The folder does not exist.");
            }
            return folderId;
        }
        public DataSet GetParticipantsAsProcessManagers()
        {
            return GetParticipantsAsProcessManagers(null);
        }
        /// <summary>
        /// The base query already has a WHERE, so extra filters are joined with AND; results are
        /// sorted by name in a table named PROCESS_MANAGERS.
        /// </summary>
        private DataSet GetParticipantsAsProcessManagers(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string sql = "SELECT ID_PARTICIPANT, NAME " +
                "FROM WFPARTICIPANT " +
                "WHERE GLOBAL_SCOPE='Y'\t " +
                "AND (ID_PARTICIPANT_TYPE='HUMAN' OR ID_PARTICIPANT_TYPE='ROLE')";
            sql += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "AND");
            sql += " ORDER BY NAME";
            DataSet managers = myDataAccess.ExecuteQuery(sql, parameters, "PROCESS_MANAGERS");
            return managers;
        }
        /// <summary>
        /// Counts other folders with the same name, leaving out processFolderId; an id that matches
        /// no folder compares against all of them.
        /// </summary>
        public bool IsProcessFolderUnique(string processFolderName, int processFolderId)
        {
            Hashtable parameters = new Hashtable();
            string sql = "SELECT COUNT(WFFOLDER.ID_FOLDER) FROM WFFOLDER " +
                "WHERE WFFOLDER.NAME=@NAME AND WFFOLDER.ID_FOLDER<>@ID_FOLDER";
            parameters.Add("@NAME", processFolderName);
            parameters.Add("@ID_FOLDER", processFolderId);
            object folderCount = myDataAccess.ExecuteScalar(sql, parameters);
            return (DataAccess.GetInt32FieldValue(folderCount, 0) == 0);
        }
        /// <summary>
        /// Reuses the manager list query, so only global HUMAN or ROLE participants count as
        /// existing.
        /// </summary>
        private bool ManagerParticipantExists(int participantId)
        {
            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection
            {
                new FilterCriteria("ID_PARTICIPANT", participantId, ComparisonOperators.Equals)
            };
            DataSet managers = GetParticipantsAsProcessManagers(filterCriterias);
            return (managers.Tables[0].Rows.Count > 0);
        }
        /// <summary>
        /// Matches the name exactly as given, so callers must pass it in the encoded form that is
        /// stored.
        /// </summary>
        public bool ProcessFolderExists(string processFolderName)
        {
            string sql = "SELECT COUNT(WFFOLDER.ID_FOLDER) FROM WFFOLDER WHERE WFFOLDER.NAME=@NAME";
            Hashtable parameters = new Hashtable
            {
                { "@NAME", processFolderName }
            };
            object folderCount = myDataAccess.ExecuteScalar(sql, parameters);
            return (DataAccess.GetInt32FieldValue(folderCount, 0) != 0);
        }
        /// <summary>
        /// True when at least one WFFOLDER row has this id.
        /// </summary>
        public bool ProcessFolderExists(int processFolderId)
        {
            string sql = "SELECT COUNT(WFFOLDER.ID_FOLDER) FROM WFFOLDER WHERE WFFOLDER.ID_FOLDER=@ID_FOLDER";
            Hashtable parameters = new Hashtable
            {
                { "@ID_FOLDER", processFolderId }
            };
            object folderCount = myDataAccess.ExecuteScalar(sql, parameters);
            return (DataAccess.GetInt32FieldValue(folderCount, 0) != 0);
        }
    }
}
