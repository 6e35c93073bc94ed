/*
 * Reads the stored design of a workflow process (participants, relevant data, default dataset
 * values, activities, applications, parameters, transitions and notifications) from the WF tables
 * through the myDataAccess instance. Each multi-table method runs its first query with
 * ExecuteQuery, which returns a new DataSet holding one named table. Each later query is added to
 * that same DataSet with FillTableFromQuery under its own table name, so callers find the results
 * by those names. Query parameters are passed as a Hashtable keyed by the placeholder names used
 * in the SQL text. The smaller helpers return one count or one name through ExecuteScalar.
 */
using System.Collections;
using System.Data;
using System.Security.Principal;
using System.Web;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Design
{
    public partial class ProcessXpdlManager
    {
        /// <summary>
        /// Creates a DataAccess of its own from the provider name and connection string; every
        /// query in this class then runs through it.
        /// </summary>
        public ProcessXpdlManager(string providerName, string connectionString)
        {
            myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Reuses a DataAccess supplied by the caller instead of creating one, so this manager's
        /// queries go through that same instance.
        /// </summary>
        public ProcessXpdlManager(DataAccess parentDataAccess)
        {
            myDataAccess = parentDataAccess;
        }

        /// <summary>
        /// Looks up the application by its NAME and passes the scalar result to
        /// DataAccess.GetInt32FieldValue, with 0 as the second argument, to turn it into an int.
        /// </summary>
        public int GetApplicationIdentifier(string applicationName)
        {
            var queryText = "SELECT ID_APPLICATION FROM WFAPPLICATION WHERE NAME=@NAME";
            var hashTable = new Hashtable { { "@NAME", applicationName } };
            var applicationId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(queryText, hashTable), 0);
            return applicationId;
        }

        /// <summary>
        /// The direct cast requires the scalar result to be a string or null; a null reference
        /// casts to a null string.
        /// </summary>
        public string GetApplicationDescription(string applicationName)
        {
            var queryText = "SELECT DESCRIPTION FROM WFAPPLICATION WHERE NAME=@NAME";
            var hashTable = new Hashtable { { "@NAME", applicationName } };
            var applicationDescription = (string)myDataAccess.ExecuteScalar(queryText, hashTable);
            return applicationDescription;
        }

        #region "Private Functions"

        /// <summary>
        /// Returns the participants that have a permission row on the folder holding the process,
        /// in table WFFOLDER_PERM. The join has no DISTINCT, so a participant appears once for each
        /// matching permission row.
        /// </summary>
        private DataSet GetProcessFolderParticipant(int processId)
        {
            var query = "SELECT WFPARTICIPANT.NAME,WFPARTICIPANT.DESCRIPTION " +
                                      "FROM WFPARTICIPANT,WFPROCESS,WFFOLDER_PERM " +
                                      "WHERE WFPARTICIPANT.ID_PARTICIPANT=WFFOLDER_PERM.ID_PARTICIPANT " +
                                      "AND WFPROCESS.ID_FOLDER=WFFOLDER_PERM.ID_FOLDER " +
                                      "AND WFPROCESS.ID_PROCESS= @ID_PROCESS";
            var hashtable = new Hashtable { { "@ID_PROCESS", processId } };
            var xpdlDataSet = myDataAccess.ExecuteQuery(query, hashtable, "WFFOLDER_PERM");
            return xpdlDataSet;
        }

        /// <summary>
        /// Builds one DataSet with six tables: WFFOLDER_PERM, WFPROCESS_RELDATA, WFDATASET_VALUE,
        /// WFPROCESS_RELDATA_RESTRICT, WFAPPLICATION and WFACTIVITY. The three ids are used
        /// independently: dataSetDefaultId filters only the dataset values and relDataId only the
        /// restrictions, and neither is checked against processId.
        /// </summary>
        private DataSet GetProcessXpdlInformation(int processId, int dataSetDefaultId, int relDataId)
        {
            // Same participant query as GetProcessFolderParticipant; its result creates the
            // DataSet that the later queries fill.
            var query = "SELECT WFPARTICIPANT.NAME,WFPARTICIPANT.DESCRIPTION " +
                        "FROM WFPARTICIPANT,WFPROCESS,WFFOLDER_PERM " +
                        "WHERE WFPARTICIPANT.ID_PARTICIPANT=WFFOLDER_PERM.ID_PARTICIPANT " +
                        "AND WFPROCESS.ID_FOLDER=WFFOLDER_PERM.ID_FOLDER " +
                        "AND WFPROCESS.ID_PROCESS= @ID_PROCESS";
            var hashtable = new Hashtable { { "@ID_PROCESS", processId } };
            var xpdlDataSet = myDataAccess.ExecuteQuery(query, hashtable, "WFFOLDER_PERM");

            // Relevant data attached to the process. Rows whose DIRECTION is null are left out,
            // and the rest follow DISP_ORDER.
            query = "SELECT WFPROCESS_RELDATA.ID_RELDATA,WFRELDATA.NAME,WFRELDATA.DESCRIPTION," +
                    "WFRELDATA.ID_DATATYPE,WFPROCESS_RELDATA.DIRECTION,WFPROCESS_RELDATA.ID_DATASET_DEFAULT,WFPROCESS_RELDATA.DISP_ORDER " +
                    "FROM WFPROCESS_RELDATA,WFRELDATA " +
                    "WHERE WFPROCESS_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA " +
                    "AND WFPROCESS_RELDATA.ID_PROCESS= @ID_PROCESS " +
                    "AND WFPROCESS_RELDATA.DIRECTION IS NOT null " +
                    "ORDER BY DISP_ORDER";
            hashtable = new Hashtable { { "@ID_PROCESS", processId } };
            myDataAccess.FillTableFromQuery(query, hashtable, xpdlDataSet, "WFPROCESS_RELDATA");

            // All value rows of one dataset, selected only by dataSetDefaultId. They include file
            // metadata, the file content column and the dataset's STOREINDB flag, which are
            // repeated on every value row by the join.
            query = "SELECT WFDATASET_VALUE.ID_DATASET,WFDATASET_VALUE.NUM_VALUE,WFDATASET_VALUE.VALUE_TEXT,WFDATASET_VALUE.VALUE_DATETIME,WFDATASET_VALUE.VALUE_NUMERIC,WFDATASET_VALUE.VALUE_FILE_NAME," +
                         "WFDATASET_VALUE.VALUE_FILE_ORIGINALPATH,WFDATASET_VALUE.VALUE_FILE_SIZE,WFDATASET_VALUE.VALUE_FILE_CONTENTTYPE,WFDATASET_VALUE.VALUE_FILE_DESCRIPTION,WFDATASET.STOREINDB,WFDATASET_VALUE.VALUE_FILE_CONTENT " +
                    "FROM WFDATASET,WFDATASET_VALUE " +
                    "WHERE WFDATASET.ID_DATASET=WFDATASET_VALUE.ID_DATASET   " +
                    "AND WFDATASET.ID_DATASET=@ID_DATASET_DEFAULT";
            hashtable = new Hashtable { { "@ID_DATASET_DEFAULT", dataSetDefaultId } };
            myDataAccess.FillTableFromQuery(query, hashtable, xpdlDataSet, "WFDATASET_VALUE");

            // Names of the participants listed as restricted for the single relevant data item
            // relDataId within this process.
            query = "SELECT P.NAME FROM WFPROCESS_RELDATA_RESTRICT PRR,WFPARTICIPANT P " +
                        "WHERE PRR.ID_PARTICIPANT=P.ID_PARTICIPANT " +
                        "AND PRR.ID_PROCESS= @ID_PROCESS AND PRR.ID_RELDATA= @ID_RELDATA";
            hashtable = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_RELDATA", relDataId } };
            myDataAccess.FillTableFromQuery(query, hashtable, xpdlDataSet, "WFPROCESS_RELDATA_RESTRICT");

            // The inner join keeps only activities that reference an application, in activity
            // display order. Activity and application names are aliased ACTIVITY_NAME and
            // APPLICATION_NAME to keep the two NAME columns apart.
            query = "SELECT WFACTIVITY.ID_ACTIVITY,WFACTIVITY.ID_APPLICATION,WFACTIVITY.NAME AS ACTIVITY_NAME,WFAPPLICATION.NAME AS APPLICATION_NAME,WFAPPLICATION.DESCRIPTION,WFAPPLICATION.URL,WFAPPLICATION.ID_APP_TYPE " +
                        "FROM WFACTIVITY,WFAPPLICATION " +
                        "WHERE WFACTIVITY.ID_APPLICATION=WFAPPLICATION.ID_APPLICATION " +
                        "AND WFACTIVITY.ID_PROCESS=@ID_PROCESS ORDER BY WFACTIVITY.DISP_ORDER";
            hashtable = new Hashtable { { "@ID_PROCESS", processId } };
            myDataAccess.FillTableFromQuery(query, hashtable, xpdlDataSet, "WFAPPLICATION");

            // Unlike the WFAPPLICATION table, this keeps every activity of the process.
            // APPLICATION_NAME comes from a scalar subquery and is null when no application row
            // matches.
            query = "SELECT WFA.ID_ACTIVITY,WFA.NAME,WFA.DESCRIPTION,WFA.LIMIT,WFA.ID_DURATION_UNIT,WFA.ID_RELDATA_LIMIT,WFA.DURATION_WORKHOUR,WFA.ID_APPLICATION,WFA.ID_ACTIVITY_TYPE,WFA.SUBPROCESS,WFA.SUBPROCESS_VERSION,WFA.ID_EXEC_TYPE, " +
                    "(SELECT WFAPPLICATION.NAME FROM WFAPPLICATION WHERE ID_APPLICATION=WFA.ID_APPLICATION) AS APPLICATION_NAME " +
                    "FROM WFACTIVITY WFA WHERE WFA.ID_PROCESS=@ID_PROCESS ORDER BY DISP_ORDER";
            hashtable = new Hashtable { { "@ID_PROCESS", processId } };
            myDataAccess.FillTableFromQuery(query, hashtable, xpdlDataSet, "WFACTIVITY");

            return xpdlDataSet;
        }

        /// <summary>
        /// Resolves what a participant maps to, into four tables. USERS holds non-coordinator
        /// users, GROUPS holds groups with their directory name, DIRECTORY holds whole directories,
        /// and COORDINATOR holds users flagged COORDINATOR = 'Y'. Each table keeps the NUM_MAPTO
        /// order.
        /// </summary>
        private DataSet GetProcessXpdlParticipantsDetails(int participantId)
        {
            var query = "SELECT USERS.USERNAME " +
                        "FROM WFPARTICIPANT_MAPTO,USERS " +
                        "WHERE WFPARTICIPANT_MAPTO.ID_USER = USERS.ID_USER " +
                        "AND WFPARTICIPANT_MAPTO.ID_PARTICIPANT =@ID_PARTICIPANT " +
                        "AND WFPARTICIPANT_MAPTO.MAPTO = 'USERS' " +
                        "AND WFPARTICIPANT_MAPTO.COORDINATOR = 'N' ORDER BY WFPARTICIPANT_MAPTO.NUM_MAPTO";
            var hashtable = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            var dataSet = myDataAccess.ExecuteQuery(query, hashtable, "USERS");

            query = "SELECT DIRECTORY.DIRNAME,GROUPS.GROUPNAME " +
                         "FROM WFPARTICIPANT_MAPTO,GROUPS,DIRECTORY " +
                         "WHERE WFPARTICIPANT_MAPTO.ID_GROUP = GROUPS.ID_GROUP " +
                         "AND GROUPS.ID_DIRECTORY = DIRECTORY.ID_DIRECTORY " +
                         "AND WFPARTICIPANT_MAPTO.ID_PARTICIPANT =@ID_PARTICIPANT " +
                         "AND WFPARTICIPANT_MAPTO.MAPTO = 'GROUPS' " +
                         "AND WFPARTICIPANT_MAPTO.COORDINATOR = 'N' ORDER BY WFPARTICIPANT_MAPTO.NUM_MAPTO";
            hashtable = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "GROUPS");

            query = "SELECT DIRECTORY.DIRNAME " +
                    "FROM WFPARTICIPANT_MAPTO,DIRECTORY " +
                    "WHERE WFPARTICIPANT_MAPTO.ID_DIRECTORY = DIRECTORY.ID_DIRECTORY " +
                    "AND WFPARTICIPANT_MAPTO.ID_PARTICIPANT = @ID_PARTICIPANT " +
                    "AND WFPARTICIPANT_MAPTO.MAPTO = 'DIRECTORY' " +
                    "AND WFPARTICIPANT_MAPTO.COORDINATOR = 'N' ORDER BY WFPARTICIPANT_MAPTO.NUM_MAPTO";
            hashtable = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "DIRECTORY");

            // Same user lookup as the first query but restricted to coordinators, so a user
            // appears in USERS or COORDINATOR depending on the flag of each mapping row.
            query = "SELECT USERS.USERNAME " +
                    "FROM WFPARTICIPANT_MAPTO,USERS " +
                    "WHERE WFPARTICIPANT_MAPTO.ID_USER = USERS.ID_USER " +
                    "AND WFPARTICIPANT_MAPTO.ID_PARTICIPANT = @ID_PARTICIPANT " +
                    "AND WFPARTICIPANT_MAPTO.MAPTO = 'USERS' " +
                    "AND WFPARTICIPANT_MAPTO.COORDINATOR = 'Y' ORDER BY WFPARTICIPANT_MAPTO.NUM_MAPTO";
            hashtable = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "COORDINATOR");

            return dataSet;
        }

        /// <summary>
        /// Parameters of one activity sorted by name, in table APPLICATIONPARAMETER. PARAM_DATATYPE
        /// is the datatype of the linked relevant data, and is null when ID_RELDATA matches no
        /// WFRELDATA row.
        /// </summary>
        private DataSet GetProcessXpdlApplicationParameters(int processId, int activityId)
        {
            var query = "SELECT PARAM,DIRECTION,MAPTO,ID_RELDATA,VALUE_TEXT," +
                    "(SELECT ID_DATATYPE FROM WFRELDATA WHERE ID_RELDATA=WFA.ID_RELDATA) AS PARAM_DATATYPE " +
                    "FROM WFACTIVITY_PARAM WFA " +
                    "WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY ORDER BY PARAM";
            var hashtable = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };
            var xpdlDataSet = myDataAccess.ExecuteQuery(query, hashtable, "APPLICATIONPARAMETER");

            return xpdlDataSet;
        }

        /// <summary>
        /// Collects everything about one activity into a DataSet of seven tables. The parameter
        /// query depends on isSubflow. processActivityName and processVersion are used only by the
        /// subflow query, where they identify the called process by NAME and VERSION.
        /// </summary>
        private DataSet GetProcessXpdlActivitiesDetails(int processId, int activityId, bool isSubflow, string processActivityName, int processVersion)
        {
            string query;
            if (isSubflow)
            {
                // Subflow form: every parameter row of the activity, with VALUE_PARAM as the
                // linked relevant data name and VALUE_PARAM_TEXT as literal text. Each row is
                // ordered by the display order of the called process's relevant data whose name
                // equals PARAM. For example, a parameter named after data that is third in the
                // called process sorts third.
                query = " SELECT WFACTIVITY_PARAM.PARAM, WFACTIVITY_PARAM.PARAM_LANG, WFACTIVITY_PARAM.MAPTO, WFACTIVITY_PARAM.DIRECTION, " +
                        "       (SELECT WFRELDATA.NAME FROM WFRELDATA WHERE WFRELDATA.ID_RELDATA = WFACTIVITY_PARAM.ID_RELDATA) AS VALUE_PARAM, " +
                        "       WFACTIVITY_PARAM.VALUE_TEXT AS VALUE_PARAM_TEXT, " +
                        "       (SELECT WFPROCESS_RELDATA.DISP_ORDER " +
                        "        FROM WFPROCESS_RELDATA, WFPROCESS, WFRELDATA " +
                        "        WHERE WFPROCESS.ID_PROCESS=WFPROCESS_RELDATA.ID_PROCESS  " +
                        "          AND WFPROCESS_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA  " +
                        "          AND WFPROCESS.NAME=@PROCESS_NAME  " +
                        "          AND WFRELDATA.NAME=WFACTIVITY_PARAM.PARAM  " +
                        "          AND WFPROCESS.VERSION=@PROCESS_VERSION) AS DISP_ORDER" +
                        " FROM WFACTIVITY_PARAM WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS " +
                        "  AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY ORDER BY DISP_ORDER";
            }
            else
            {
                // Non-subflow form: RELDATA-mapped parameters give the relevant data name as
                // VALUE_PARAM, and TEXT-mapped parameters give VALUE_TEXT in the same column. Rows
                // with any other MAPTO are not returned, and UNION drops exact duplicate rows
                // before sorting by PARAM.
                query = "SELECT WFACTIVITY_PARAM.PARAM, WFACTIVITY_PARAM.PARAM_LANG AS PARAM_LANG, WFACTIVITY_PARAM.MAPTO, WFACTIVITY_PARAM.DIRECTION, WFRELDATA.NAME AS VALUE_PARAM " +
                        "FROM WFACTIVITY_PARAM,WFRELDATA " +
                        "WHERE WFACTIVITY_PARAM.ID_RELDATA=WFRELDATA.ID_RELDATA " +
                        "AND WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS " +
                        "AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY " +
                        "AND WFACTIVITY_PARAM.MAPTO='RELDATA' " +
                        "UNION (SELECT WFACTIVITY_PARAM.PARAM, WFACTIVITY_PARAM.PARAM_LANG AS PARAM_LANG, WFACTIVITY_PARAM.MAPTO, WFACTIVITY_PARAM.DIRECTION, WFACTIVITY_PARAM.VALUE_TEXT AS VALUE_PARAM " +
                        "FROM WFACTIVITY_PARAM WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS " +
                        "AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY AND WFACTIVITY_PARAM.MAPTO='TEXT') ORDER BY PARAM";
            }
            
            // This one parameter table is reused by every later query in this method; those
            // queries reference only @ID_PROCESS and @ID_ACTIVITY.
            var hashtable = new Hashtable { 
                { "@ID_PROCESS", processId }, 
                { "@ID_ACTIVITY", activityId },
                { "@PROCESS_NAME", processActivityName },
                { "@PROCESS_VERSION", processVersion } };

            var dataSet = myDataAccess.ExecuteQuery(query, hashtable, "ACTION_PARAMETER");
                                    
            // INOUT relevant-data parameters that carry a default, either literal text or a
            // default relevant data id. The LEFT OUTER JOIN keeps text-only rows, with
            // RELDATA_DEFAULT_NAME null.
            query = "SELECT AP.PARAM, AP.VALUE_TEXT, AP.ID_RELDATA_DEFAULT, WFRELDATA.NAME AS RELDATA_DEFAULT_NAME FROM WFACTIVITY_PARAM AP " +
                "LEFT OUTER JOIN WFRELDATA ON WFRELDATA.ID_RELDATA=AP.ID_RELDATA_DEFAULT " +
                "WHERE AP.ID_PROCESS=@ID_PROCESS AND AP.ID_ACTIVITY=@ID_ACTIVITY AND AP.DIRECTION='INOUT' AND AP.MAPTO='RELDATA' " +
                "AND ( " +
                "\tAP.VALUE_TEXT IS NOT NULL " +
                "\tOR AP.ID_RELDATA_DEFAULT IS NOT NULL " +
                "\t)";
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "ACTION_PARAMETER_INOUT");

            // Name of the participant assigned to the activity; an activity without a matching
            // participant gives an empty table.
            query = "SELECT WFPARTICIPANT.NAME FROM WFPARTICIPANT,WFACTIVITY WHERE WFPARTICIPANT.ID_PARTICIPANT=WFACTIVITY.ID_PARTICIPANT AND WFACTIVITY.ID_PROCESS=@ID_PROCESS AND WFACTIVITY.ID_ACTIVITY=@ID_ACTIVITY";
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "PARTICIPANT_NAME");

            // Ids of the transitions leaving this activity.
            query = "SELECT ID_TRANSITION FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_FROM=@ID_ACTIVITY";
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "ACTION_TRANSITION");

            // Per-activity settings read from the single WFACTIVITY row of this process and
            // activity: assignment, help, overdue and notification flags.
            query = "SELECT WFA.ID_ASSIGN_TYPE,WFA.ID_RELDATA_ASSIGN,WFA.ID_ACTIVITY_ASSIGN_AS,WFA.COMPLETE_ASYNC,WFA.SKIP_FIRST_DELAY,WFA.DIRECT_LOOP_HISTORY," +
                    "WFA.SPLIT,WFA.ID_ACTIVITY_BLOCK,WFA.VISIBLE,WFA.HELP,WFA.HELP_LINK,WFA.HELP_MAIL,WFA.OVERDUE_DURATION," +
                    "WFA.OVERDUE_DURATION_UNIT,WFA.NOTIFY_ASSIGN_TODO,WFA.NOTIFY_TODO,WFA.NOTIFY_DELAY,WFA.NOTIFY_CANCEL_ASSIGN,WFA.NOTIFY_ERROR_ASSIGN " +
                    "FROM WFACTIVITY WFA " +
                    "WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY";
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "EXTENDED_ATTRIBUTE");
                          
            // Notification rules defined for the activity, one row per WFACTIVITY_NOTIFY entry.
            query = "SELECT WAN.MAPTO,WAN.ID_PARTICIPANT,WAN.ID_RELDATA,WAN.ID_RELDATA_TEMPLATE,WAN.ID_ACTIVITY_NOTIFY,WAN.ID_NOTIFY_TYPE,WAN.EMAILS_ADDR,WAN.CONDITION,WAN.CONDITION_LANG FROM WFACTIVITY_NOTIFY WAN WHERE WAN.ID_PROCESS=@ID_PROCESS AND WAN.ID_ACTIVITY=@ID_ACTIVITY";
            myDataAccess.FillTableFromQuery(query, hashtable, dataSet, "ACTION_NOTIFICATION");

            return dataSet;
        }

        /// <summary>
        /// Transitions of the process with their condition data. NAME is the source activity's name
        /// and NAME_ACTIVITY_TO comes from a correlated subquery on the target id. Rows follow the
        /// source activity's display order.
        /// </summary>
        private DataSet GetProcessXpdlTransition(int processId)
        {
            var query = "SELECT T1.ID_TRANSITION,T1.ID_CONDITION_TYPE,T1.ID_EXCEPTION_TYPE,T1.CONDITION,T1.CONDITION_LANG,WFACTIVITY.NAME," +
                        "(SELECT NAME FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=T1.ID_ACTIVITY_TO) AS NAME_ACTIVITY_TO " +
                        "FROM WFPROCESS_TRANSITION T1,WFACTIVITY WHERE T1.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
                        "AND T1.ID_ACTIVITY_FROM=WFACTIVITY.ID_ACTIVITY AND T1.ID_PROCESS=@ID_PROCESS ORDER BY WFACTIVITY.DISP_ORDER";
            var hashtable = new Hashtable { { "@ID_PROCESS", processId } };
            var xpdlDataSet = myDataAccess.ExecuteQuery(query, hashtable, "WFPROCESS_TRANSITION");

            return xpdlDataSet;
        }

        /// <summary>
        /// Counts transitions whose target is activityId, that is, incoming transitions, despite
        /// the "From" in the name. An activity with two arrows into it returns 2.
        /// </summary>
        private int GetProcessActivityFrom(int processId, int activityId)
        {
            var queryText = "SELECT COUNT(*) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_TO=@ID_ACTIVITY";
            var hashTable = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };
            var count = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(queryText, hashTable), 0);
            return count;
        }

        /// <summary>
        /// Counts transitions whose source is activityId, that is, outgoing transitions.
        /// </summary>
        private int GetProcessActivityTo(int processId, int activityId)
        {
            var queryText = "SELECT COUNT(*) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_FROM=@ID_ACTIVITY";
            var hashTable = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };
            var count = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(queryText, hashTable), 0);
            return count;
        }

        /// <summary>
        /// Counts only the outgoing transitions with condition type OTHERWISE. For an activity with
        /// three outgoing transitions, one of them OTHERWISE, GetProcessActivityTo returns 3 and
        /// this returns 1.
        /// </summary>
        private int GetProcessActivityFromOtherwise(int processId, int activityId)
        {
            var queryText = "SELECT COUNT(*) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_FROM=@ID_ACTIVITY AND ID_CONDITION_TYPE ='OTHERWISE'";
            var hashTable = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };
            var count = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(queryText, hashTable), 0);
            return count;
        }

        /// <summary>
        /// Activity name by process and activity id; the cast requires a string or null result.
        /// </summary>
        private string GetProcessActivityName(int processId, int activityId)
        {
            var queryText = "SELECT NAME FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY";
            var hashTable = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };
            var activityName = (string)myDataAccess.ExecuteScalar(queryText, hashTable);
            return activityName;
        }

        /// <summary>
        /// Relevant data name by id alone, with no process filter.
        /// </summary>
        private string GetProcessActivityRelDataName(int relDataId)
        {
            var queryText = "SELECT NAME FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
            var hashTable = new Hashtable { { "@ID_RELDATA", relDataId } };
            var relDataName = (string)myDataAccess.ExecuteScalar(queryText, hashTable);
            return relDataName;
        }

        /// <summary>
        /// Participant name by id alone; the cast requires a string or null result.
        /// </summary>
        private string GetProcessParticipantName(int participantId)
        {
            var queryText = "SELECT NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            var hashTable = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            var participantName = (string)myDataAccess.ExecuteScalar(queryText, hashTable);
            return participantName;
        }

        #endregion
    }
}
