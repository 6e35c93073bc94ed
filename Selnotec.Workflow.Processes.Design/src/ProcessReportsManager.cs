/*
 * Reads a workflow process definition from its design tables and returns it as DataSets or strings
 * for reporting: the process row, its categories, participants and their user, group and directory
 * mappings, its relevant data, its activities and the details of one activity. Each method builds
 * a SQL text with @-named parameters collected in a Hashtable and runs it through the single
 * DataAccess held by the instance. Results with several parts start a DataSet with ExecuteQuery
 * and then add more named tables to that same DataSet with FillTableFromQuery. GetProcess,
 * GetProcessParticipants, GetProcessData and GetProcessWorkflow share one column-selection
 * pattern: a null selection returns every column of a main table. Otherwise each requested name is
 * mapped to a correlated subquery, or to null for a plain column, and BuildSelectStatement turns
 * that map into the column list. Subqueries that depend on language read DESCRIPTION_FR or
 * DESCRIPTION_EN.
 */
using System;
using System.Collections;
using System.Data;


namespace Selnotec.Workflow.Processes.Design
{
  /// <summary>
  /// This Class implements methods for dealing with XPO workflow processes values.
  /// </summary> 
  public class ProcessReportsManager
  {
    /// <summary>
    /// Every query of the class runs through this instance; it is readonly and is assigned only in
    /// the constructors, so the connection settings cannot change after construction.
    /// </summary>
    private readonly Selnotec.My.Data.DataAccess myDataAccess; 
    #region Constructors

    /// <summary>
    /// Creates a DataAccess of its own from the provider name and connection string, so this
    /// manager does not depend on any other object's connection settings.
    /// </summary>
    public ProcessReportsManager(string providerName, string connectionString)
    {
      this.myDataAccess = new Selnotec.My.Data.DataAccess(providerName, connectionString);
    }
    /// <summary>
    /// Stores the given DataAccess reference itself, so this manager and the code that passed it
    /// work through the same object.
    /// </summary>
    public ProcessReportsManager(Selnotec.My.Data.DataAccess parentDataAccess)
    {
      this.myDataAccess = parentDataAccess;
    }
    #endregion
    #region public methods

    /// <summary>
    /// Returns one WFPROCESS row for processId as table "WFPROCESS". The userLanguageCode must not
    /// be null, because ToUpper is called on it; any code other than "fr" in any casing, for
    /// example "de", falls back to the EN descriptions.
    /// </summary>
    public DataSet GetProcess(string[] selectedColumns, int processId, string userLanguageCode) {
      string strSqlGetProcessOutput;
      Hashtable parameters = new Hashtable();

      Hashtable additionalColumns = new Hashtable();

      // Language in which we wish to display extra fields in the table WFPROCESS
      string languageToUse = (userLanguageCode.ToUpper() == "FR") ? "FR" : "EN";


      // A null selection skips the mapping below and returns every WFPROCESS column, with none of
      // the computed columns.
      if(selectedColumns == null) {
        strSqlGetProcessOutput = "WFPROCESS.*";
      } else {
        // Each name becomes a key of additionalColumns; because Hashtable.Add throws
        // ArgumentException on a duplicate key, a name listed twice makes the call fail before any
        // query runs. A Hashtable also keeps no insertion order of the names.
        foreach(string selectedColumnName in selectedColumns) {
          switch(selectedColumnName) {
            case "USER_FIRSTNAME":
            // The three user columns all look up the USERS row of WFPROCESS.ID_USER_UPDATE, so
            // they describe the last updater of the process, not its creator.
            additionalColumns.Add(selectedColumnName,
              "(SELECT FIRSTNAME FROM USERS WHERE ID_USER=WFPROCESS.ID_USER_UPDATE)");
            break;
          case "USER_LASTNAME":
            additionalColumns.Add(selectedColumnName,
              "(SELECT LASTNAME FROM USERS WHERE ID_USER=WFPROCESS.ID_USER_UPDATE)");
            break;
          case "USERNAME_UPDATE":
            additionalColumns.Add(selectedColumnName,
              "(SELECT USERNAME FROM USERS WHERE ID_USER=WFPROCESS.ID_USER_UPDATE)");
            break;
          case "STATUS_DESCRIPTION":
            // Builds the column name from the language, for example DESCRIPTION_FR when
            // userLanguageCode is "fr".
            additionalColumns.Add(selectedColumnName,
              "(SELECT DESCRIPTION_" + languageToUse + " FROM WFPROCESS_STATUS WHERE ID_PROCESS_STATUS=WFPROCESS.ID_PROCESS_STATUS)");
            break;          
          case "CATEGORIES_NUMBER":
            // Counts the category names linked to this process through WFPROCESS_CATEGORY; a
            // process with no categories yields 0 rather than no row.
            additionalColumns.Add(selectedColumnName,"(SELECT COUNT(NAME) FROM WFCATEGORY,WFPROCESS_CATEGORY WHERE WFCATEGORY.ID_CATEGORY=WFPROCESS_CATEGORY.ID_CATEGORY"
                       + " AND ID_PROCESS=WFPROCESS.ID_PROCESS)");
            break;
          // The four request counters split WFPROCESS_INST rows by ID_STATE ('open' or 'closed')
          // and by TEST: the REQUEST_ pair counts TEST='Y' instances and the REAL_REQUEST_ pair
          // counts TEST='N' instances.
          case "REQUEST_RUNNING":
            additionalColumns.Add(selectedColumnName,"(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_INST WHERE ID_PROCESS=WFPROCESS.ID_PROCESS AND ID_STATE='open' AND TEST='Y')");
            break;
          case "REQUEST_CLOSED":
            additionalColumns.Add(selectedColumnName,"(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_INST WHERE ID_PROCESS=WFPROCESS.ID_PROCESS AND ID_STATE='closed' AND TEST='Y')");
            break;

          case "REAL_REQUEST_RUNNING":
            additionalColumns.Add(selectedColumnName,"(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_INST WHERE ID_PROCESS=WFPROCESS.ID_PROCESS AND ID_STATE='open' AND TEST='N')");
            break;
          case "REAL_REQUEST_CLOSED":
            additionalColumns.Add(selectedColumnName,"(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_INST WHERE ID_PROCESS=WFPROCESS.ID_PROCESS AND ID_STATE='closed' AND TEST='N')");
            break;
          // A null value tells BuildSelectStatement that the name is taken as a plain column
          // rather than an aliased subquery, so unknown names reach the SQL as they are.
          default:
            // May be one of the known columns of the table
            additionalColumns.Add(selectedColumnName, null);
            break;
          }
        }
        strSqlGetProcessOutput=myDataAccess.BuildSelectStatement(additionalColumns);
      }
      // The correlated subqueries refer to WFPROCESS by its table name, which works because
      // WFPROCESS is the only table in this FROM clause.
      string strSqlQueryCmd="SELECT "+ strSqlGetProcessOutput+" FROM WFPROCESS WHERE ID_PROCESS = @ID_PROCESS";

      parameters.Add("@ID_PROCESS", processId);
      return myDataAccess.ExecuteQuery(strSqlQueryCmd, parameters, "WFPROCESS");
    }

    /// <summary>
    /// Lists the category names of the process ordered by category id, in a table that is also
    /// named "WFPROCESS", which is the same name GetProcess uses.
    /// </summary>
    public DataSet GetProcessCategories(int processId) {
      string strSqlQueryCmd=@"SELECT NAME FROM WFCATEGORY,WFPROCESS_CATEGORY WHERE WFCATEGORY.ID_CATEGORY=WFPROCESS_CATEGORY.ID_CATEGORY AND ID_PROCESS= @ID_PROCESS ORDER BY WFPROCESS_CATEGORY.ID_CATEGORY ASC";
      Hashtable parameters=new Hashtable();
      parameters.Add("@ID_PROCESS", processId);
      return myDataAccess.ExecuteQuery(strSqlQueryCmd, parameters, "WFPROCESS");
    }

    /// <summary>
    /// Returns the participants of processId as table "WFPROCESS_PARTICIPANT", joining the
    /// WFPROCESS_PARTICIPANT link rows to their WFPARTICIPANT rows. The same rules for null
    /// userLanguageCode and the EN fallback apply as in GetProcess.
    /// </summary>
    public DataSet GetProcessParticipants(string[] selectedColumns, int processId, string userLanguageCode)
    {
      string strSqlGetProcessParticipants;
      Hashtable parameters = new Hashtable();

      Hashtable additionalColumns = new Hashtable();

      // Language in which we wish to display extra fields in the table WFPROCESS
      string languageToUse = (userLanguageCode.ToUpper() == "FR") ? "FR" : "EN";

      // With no selection only the WFPARTICIPANT columns are returned; the columns of the link
      // table are not included, apart from the role id added in the query below.
      if(selectedColumns == null)
      {
        // In WFPARTICIPANT there is no DESCRIPTION (but DESCRIPTION_EN and DESCRIPTION_FR)
        // so not column not added to the request selected columns
        strSqlGetProcessParticipants = "WFPARTICIPANT.*";
      }
      else 
      {
        foreach(string selectedColumnName in selectedColumns)
        {
          switch(selectedColumnName)
          {
            // The role is kept on the link row, so this subquery correlates on
            // WFPROCESS_PARTICIPANT, while the type subquery correlates on WFPARTICIPANT; both
            // work because both tables are in the FROM clause.
            case "ROLE_DESCRIPTION":
              additionalColumns.Add(selectedColumnName,"(SELECT DESCRIPTION_"+ languageToUse + " FROM WFPARTICIPANT_ROLE WHERE ID_PARTICIPANT_ROLE=WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE)");
              break;
            case "TYPE_DESCRIPTION":
              additionalColumns.Add(selectedColumnName,"(SELECT DESCRIPTION_" + languageToUse + " FROM WFPARTICIPANT_TYPE WHERE ID_PARTICIPANT_TYPE=WFPARTICIPANT.ID_PARTICIPANT_TYPE)");
              break;
            default:
              // May be one of the known columns of the table
              additionalColumns.Add(selectedColumnName, null);
              break;
          }
        }
        strSqlGetProcessParticipants = myDataAccess.BuildSelectStatement(additionalColumns);
      }

      // ID_PARTICIPANT_ROLE and ID_PARTICIPANT_TYPE are always added after the chosen columns, so
      // callers get both ids whatever they selected.
      string strSqlQueryCmd="SELECT "+ strSqlGetProcessParticipants+",WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE,WFPARTICIPANT.ID_PARTICIPANT_TYPE FROM WFPROCESS_PARTICIPANT,WFPARTICIPANT WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS= @ID_PROCESS";

      parameters.Add("@ID_PROCESS", processId);
      return myDataAccess.ExecuteQuery(strSqlQueryCmd, parameters, "WFPROCESS_PARTICIPANT");
    }

    /// <summary>
    /// Builds a five-table DataSet for one participant. USERS holds the mapped users that are not
    /// coordinators, GROUPS the mapped groups, DIRECTORY the mapped directories, USERS_COORDINATOR
    /// the users with COORDINATOR='Y', and WFACTIVITY the names of this process's activities
    /// assigned to the participant.
    /// </summary>
    public DataSet GetProcessParticipantsAssociations(int participantId, int processId) {
      string strSqlQueryCmd="SELECT FIRSTNAME, LASTNAME, WFPARTICIPANT_MAPTO.ID_USER FROM WFPARTICIPANT_MAPTO,USERS WHERE WFPARTICIPANT_MAPTO.ID_USER=USERS.ID_USER "
        +" AND ID_PARTICIPANT=@ID_PARTICIPANT "
        +" AND COORDINATOR<>'Y' "
        +" ORDER BY LASTNAME ";

      Hashtable parameters=new Hashtable();
      parameters.Add("@ID_PARTICIPANT",participantId);
      // The first query creates the DataSet; each later FillTableFromQuery adds its rows to this
      // same object under a new table name.
      DataSet dataset = myDataAccess.ExecuteQuery(strSqlQueryCmd, parameters, "USERS");

      // The same parameters Hashtable is reused for every query here, since the first four queries
      // need only @ID_PARTICIPANT.
      strSqlQueryCmd="SELECT GROUPS.GROUPNAME,WFPARTICIPANT_MAPTO.ID_GROUP FROM WFPARTICIPANT_MAPTO,GROUPS WHERE WFPARTICIPANT_MAPTO.ID_GROUP=GROUPS.ID_GROUP "
        +" AND ID_PARTICIPANT=@ID_PARTICIPANT "
        +"ORDER BY GROUPNAME ";

      myDataAccess.FillTableFromQuery(strSqlQueryCmd, parameters, dataset, "GROUPS");

      strSqlQueryCmd="SELECT DIRECTORY.DIRNAME,WFPARTICIPANT_MAPTO.ID_DIRECTORY FROM WFPARTICIPANT_MAPTO,DIRECTORY WHERE WFPARTICIPANT_MAPTO.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY "
        +" AND ID_PARTICIPANT=@ID_PARTICIPANT "
        +"ORDER BY DIRNAME ";

      myDataAccess.FillTableFromQuery(strSqlQueryCmd, parameters, dataset, "DIRECTORY");

      strSqlQueryCmd="SELECT FIRSTNAME, LASTNAME, WFPARTICIPANT_MAPTO.ID_USER FROM WFPARTICIPANT_MAPTO,USERS WHERE WFPARTICIPANT_MAPTO.ID_USER=USERS.ID_USER "
        +" AND ID_PARTICIPANT=@ID_PARTICIPANT "
        +" AND COORDINATOR='Y' "
        +" ORDER BY LASTNAME ";

      myDataAccess.FillTableFromQuery(strSqlQueryCmd, parameters, dataset, "USERS_COORDINATOR");

      // Only the last query is restricted by process, so processId affects the WFACTIVITY table
      // alone; @ID_PROCESS is added just before that query runs.
      strSqlQueryCmd="SELECT NAME FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS "
                     + " AND ID_PARTICIPANT=@ID_PARTICIPANT "
                     + " ORDER BY NAME";

      parameters.Add("@ID_PROCESS",processId);
      myDataAccess.FillTableFromQuery(strSqlQueryCmd, parameters, dataset, "WFACTIVITY");
      return dataset;
    }


    /// <summary>
    /// Returns the relevant data items linked to processId as table "WFRELDATA". The same rules for
    /// null userLanguageCode and duplicate selected names apply as in GetProcess.
    /// </summary>
    public DataSet GetProcessData(string[] selectedColumns, int processId, string userLanguageCode) {
      string strSqlGetProcessDataOutput;
      Hashtable parameters = new Hashtable();

      Hashtable additionalColumns = new Hashtable();

      // Language in which we wish to display extra fields in the table WFPROCESS
      string languageToUse = (userLanguageCode.ToUpper() == "FR") ? "FR" : "EN";

      if(selectedColumns == null) {
        strSqlGetProcessDataOutput = "WFRELDATA.*";
      } else {
        foreach(string selectedColumnName in selectedColumns) {
          // Extra columns additions
          if(selectedColumnName=="DATATYPE_DESCRIPTION") {
            // DATATYPE_DESCRIPTION is the only computed column here; every other name is passed on
            // as a plain column.
            additionalColumns.Add(selectedColumnName, "(SELECT DESCRIPTION_" + languageToUse
              + " FROM WFDATATYPE WHERE ID_DATATYPE=WFRELDATA.ID_DATATYPE)");
          } else {
            // May be one of the known columns of the table
            additionalColumns.Add(selectedColumnName, null);
          }
        }
        strSqlGetProcessDataOutput=myDataAccess.BuildSelectStatement(additionalColumns);
      }
      // Besides the chosen WFRELDATA columns, the per-process settings from WFPROCESS_RELDATA are
      // always appended: the default dataset id, the visibility flags and READ_ONLY. Rows are
      // ordered by the per-process DISP_ORDER, and by name when two rows share a value.
      string strSqlQueryCmd = "SELECT "+ strSqlGetProcessDataOutput + ",WFPROCESS_RELDATA.ID_DATASET_DEFAULT,WFPROCESS_RELDATA.VISIBLE,WFPROCESS_RELDATA.DISP_SEARCH,WFPROCESS_RELDATA.DISP_LIST,WFPROCESS_RELDATA.DISP_HOME,WFPROCESS_RELDATA.READ_ONLY FROM WFPROCESS_RELDATA,WFRELDATA WHERE WFPROCESS_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS ORDER BY WFPROCESS_RELDATA.DISP_ORDER,WFRELDATA.NAME";
      parameters.Add("@ID_PROCESS", processId);
      return myDataAccess.ExecuteQuery(strSqlQueryCmd, parameters, "WFRELDATA");
    }
    /// <summary>
    /// Returns the default value stored in WFDATASET_VALUE for one dataset id, read from the value
    /// column that matches the data type. For example "NUMERIC" reads VALUE_NUMERIC and "FILE"
    /// reads VALUE_FILE_ORIGINALPATH.
    /// </summary>
    public string GetProcessDataDefaultValue(int workflowDataSetDefaultId, string datatypeId) {
      // Computes designed column name from data type id
      string selectedColumnName = null;
      // The match is exact and case-sensitive, so "numeric" does not match any case.
      switch(datatypeId) {
        case "DATETIME" :
          selectedColumnName = "VALUE_DATETIME";
          break;
        case "FILE" :
          selectedColumnName = "VALUE_FILE_ORIGINALPATH";
          break;
        case "NUMERIC" :
          selectedColumnName = "VALUE_NUMERIC";
          break;
        case "TEXT" :
          selectedColumnName = "VALUE_TEXT";
          break;
      }
      string strSqlQueryCmd="SELECT "+selectedColumnName+" FROM WFDATASET_VALUE WHERE ID_DATASET = @ID_DATASET_DEFAULT";
      Hashtable parameters=new Hashtable();
      parameters.Add("@ID_DATASET_DEFAULT",workflowDataSetDefaultId);
      // Convert.ToString turns a null or DBNull scalar into an empty string, so a missing value is
      // returned as "" rather than null.
      return Convert.ToString(myDataAccess.ExecuteScalar(strSqlQueryCmd,parameters));
    }

    /// <summary>
    /// Builds a three-table DataSet describing where one relevant data item is used in a process.
    /// AUTHORIZED_PARTICIPANT lists the names of the participants restricted to it, USED_IN_ACTION
    /// lists the activities that use it, and USED_IN_CONDITION lists the process transitions.
    /// </summary>
    public DataSet GetProcessDataDetails(int processId, int reldataId) {
      string strSqlQueryCmd="SELECT NAME FROM WFPARTICIPANT,WFPROCESS_RELDATA_RESTRICT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT AND WFPROCESS_RELDATA_RESTRICT.ID_PROCESS=@ID_PROCESS AND WFPROCESS_RELDATA_RESTRICT.ID_RELDATA=@ID_RELDATA ORDER BY NAME";
      Hashtable parameters = new Hashtable();
      parameters.Add("@ID_PROCESS", processId);
      parameters.Add("@ID_RELDATA", reldataId);
      DataSet res=myDataAccess.ExecuteQuery(strSqlQueryCmd, parameters, "AUTHORIZED_PARTICIPANT");

      // An activity counts as using the data when one of its parameters maps to it, when it is the
      // activity's limit data (ID_RELDATA_LIMIT), or when it is the data used for assignment
      // (ID_RELDATA_ASSIGN).
      strSqlQueryCmd="SELECT WFA.NAME "
        + "FROM WFACTIVITY WFA "
        + "WHERE WFA.ID_PROCESS=@ID_PROCESS "
        + "AND ( "
        + "\tWFA.ID_ACTIVITY IN ( "
        + "\tSELECT WFP.ID_ACTIVITY "
        + "\tFROM WFACTIVITY_PARAM WFP "
        + "\tWHERE WFA.ID_PROCESS=WFP.ID_PROCESS "
        + "\tAND WFA.ID_ACTIVITY=WFP.ID_ACTIVITY "
        + "\tAND WFP.ID_RELDATA=@ID_RELDATA "
        + ") "
        + "OR WFA.ID_RELDATA_LIMIT=@ID_RELDATA "
        + "OR WFA.ID_RELDATA_ASSIGN=@ID_RELDATA "
        + ") ";
      myDataAccess.FillTableFromQuery(strSqlQueryCmd, parameters, res, "USED_IN_ACTION");

      // This query reads only @ID_PROCESS, so it returns every transition of the process with its
      // condition text. The names of the source and target activities are looked up within the
      // same process and returned as VERIFY_ACTIVITY_FROM and VERIFY_ACTIVITY_TO.
      strSqlQueryCmd="SELECT CONDITION,"
        +"ID_ACTIVITY_FROM,"
        +"ID_ACTIVITY_TO, "
        +"   (SELECT NAME "
        +"    FROM WFACTIVITY "
        +"    WHERE ID_PROCESS=WFPROCESS_TRANSITION.ID_PROCESS "
        +"      AND ID_ACTIVITY=WFPROCESS_TRANSITION.ID_ACTIVITY_FROM) AS VERIFY_ACTIVITY_FROM, "
        +"   (SELECT NAME "
        +"    FROM WFACTIVITY "
        +"    WHERE ID_PROCESS=WFPROCESS_TRANSITION.ID_PROCESS "
        +"      AND ID_ACTIVITY=WFPROCESS_TRANSITION.ID_ACTIVITY_TO) AS VERIFY_ACTIVITY_TO "
        +"FROM WFPROCESS_TRANSITION "
        +"WHERE ID_PROCESS=@ID_PROCESS ";

      myDataAccess.FillTableFromQuery(strSqlQueryCmd, parameters, res, "USED_IN_CONDITION");
      return res;
    }


    /// <summary>
    /// Returns the activities of processId ordered by DISP_ORDER as table "WFACTIVITY". The rules
    /// for null userLanguageCode and duplicate selected names are the same as in GetProcess.
    /// </summary>
    public DataSet GetProcessWorkflow(string[] selectedColumns, int processId, string userLanguageCode) {
      string strSqlGetProcessWorkflowOutput;
      Hashtable parameters = new Hashtable();

      Hashtable additionalColumns = new Hashtable();

      // Language in which we wish to display extra fields in the table WFPROCESS
      string languageToUse = (userLanguageCode.ToUpper() == "FR") ? "FR" : "EN";

      // With no selection none of the computed name and description columns below are returned;
      // only the raw WFACTIVITY ids are.
      if(selectedColumns == null) {
        // In WFACTIVITY there is no DESCRIPTION (but DESCRIPTION_EN and DESCRIPTION_FR)
        // so not column not added to the request selected columns
        strSqlGetProcessWorkflowOutput = "WFACTIVITY.*";
      } else {
        foreach(string selectedColumnName in selectedColumns) {
          switch(selectedColumnName) {
            case "ACTIVITY_TYPE_DESCRIPTION":
              additionalColumns.Add(selectedColumnName,"(SELECT DESCRIPTION_" + languageToUse + " FROM WFACTIVITY_TYPE WHERE ID_ACTIVITY_TYPE=WFACTIVITY.ID_ACTIVITY_TYPE)");
              break;
            case "APPLICATION_NAME":
              additionalColumns.Add(selectedColumnName,"(SELECT NAME FROM WFAPPLICATION WHERE ID_APPLICATION=WFACTIVITY.ID_APPLICATION)");
              break;
            case "PARTICIPANT_NAME":
              additionalColumns.Add(selectedColumnName,"(SELECT NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT=WFACTIVITY.ID_PARTICIPANT)");
              break;
            case "ASSIGN_TYPE_DESCRIPTION":
              additionalColumns.Add(selectedColumnName,"(SELECT DESCRIPTION_" + languageToUse + " FROM WFACTIVITY_ASSIGN_TYPE WHERE ID_ASSIGN_TYPE=WFACTIVITY.ID_ASSIGN_TYPE)");
              break;
            // Looks up the name of the relevant data that WFACTIVITY.ID_RELDATA_ASSIGN points to;
            // RELDATA_NAME does the same for ID_RELDATA_LIMIT.
            case "RETRIEVE_USER_DESCRIPTION":
              additionalColumns.Add(selectedColumnName,"(SELECT NAME " +
                                                       " FROM WFRELDATA " +
                                                       " WHERE ID_RELDATA=WFACTIVITY.ID_RELDATA_ASSIGN)");
              break;
            case "RELDATA_NAME":
              additionalColumns.Add(selectedColumnName,"(SELECT NAME FROM WFRELDATA WHERE ID_RELDATA=WFACTIVITY.ID_RELDATA_LIMIT)");
              break;
            case "DURATION_UNIT_DESCRIPTION":
              additionalColumns.Add(selectedColumnName,"(SELECT DESCRIPTION_" + languageToUse + " FROM WFDURATION_UNIT WHERE ID_DURATION_UNIT=WFACTIVITY.ID_DURATION_UNIT)");
              break;
            default:
              additionalColumns.Add(selectedColumnName, null);
              break;
          }
        }
        strSqlGetProcessWorkflowOutput=myDataAccess.BuildSelectStatement(additionalColumns);
      }
      // DISP_ORDER is left unqualified; it resolves to WFACTIVITY because that is the only table
      // in the FROM clause.
      string strSqlQueryCmd="SELECT "+ strSqlGetProcessWorkflowOutput+" FROM WFACTIVITY WHERE WFACTIVITY.ID_PROCESS=@ID_PROCESS ORDER BY DISP_ORDER";

      parameters.Add("@ID_PROCESS",  processId);
      return myDataAccess.ExecuteQuery(strSqlQueryCmd, parameters, "WFACTIVITY");
    }
    /// <summary>
    /// Activity ids are looked up within a process, so both ids are needed to find one NAME.
    /// </summary>
    public string GetActivityName(int processId, int activityId) {
      Hashtable parameters = new Hashtable();
      parameters.Add("@ID_PROCESS",  processId);
      parameters.Add("@ID_ACTIVITY",  activityId);
      // The scalar result is passed to DataAccess.GetStringFieldValue with null as its second
      // argument.
      return  Selnotec.My.Data.DataAccess.GetStringFieldValue(myDataAccess.ExecuteScalar("SELECT NAME FROM WFACTIVITY WHERE ID_PROCESS =@ID_PROCESS "
        + "  AND ID_ACTIVITY =@ID_ACTIVITY",parameters), null);

    }
    /// <summary>
    /// Reads one participant NAME by id; the result is converted in the same way as in
    /// GetActivityName.
    /// </summary>
    public string GetParticipantName(int participantId) {
      Hashtable parameters = new Hashtable();
      parameters.Add("@ID_PARTICIPANT",  participantId);
      return Selnotec.My.Data.DataAccess.GetStringFieldValue(myDataAccess.ExecuteScalar("SELECT NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT =@ID_PARTICIPANT",parameters), null);
    }
    /// <summary>
    /// Reads one relevant data NAME by id; the result is converted in the same way as in
    /// GetActivityName.
    /// </summary>
    public string GetReldataName(int reldataId) {
      Hashtable parameters = new Hashtable();
      parameters.Add("@ID_RELDATA",  reldataId);
      return Selnotec.My.Data.DataAccess.GetStringFieldValue(myDataAccess.ExecuteScalar("SELECT NAME FROM WFRELDATA WHERE ID_RELDATA =@ID_RELDATA",parameters), null);
    }
    /// <summary>
    /// Builds a seven-table DataSet for one activity of a process, in this order:
    /// REQUIRED_PARAMETER, ADDITIONAL_PARAMETER, PREVIOUS_ACTION, NEXT_ACTION, NOTIFY_PARTICIPANT,
    /// NOTIFY_ACTION_PERSON and NOTIFY_PERSON. applicationId selects the application whose required
    /// parameters are listed.
    /// </summary>
    public DataSet GetProcessWorkflowDetails(int processId, int activityId, int applicationId) {
      // The process and activity filters sit in the ON clause of the LEFT OUTER JOIN, not in
      // WHERE. Because of this, each required parameter of the application appears even when this
      // activity has not mapped it, with nulls in the WFACTIVITY_PARAM columns. Moving them to
      // WHERE would drop those rows.
      string strSqlGetProcessWorkflowDetailsParameters="SELECT WFACTIVITY_PARAM.ID_PROCESS, WFACTIVITY_PARAM.ID_ACTIVITY, WFAPPLICATION_PARAM.NAME AS PARAM,WFAPPLICATION_PARAM.DIRECTION, WFACTIVITY_PARAM.MAPTO, WFACTIVITY_PARAM.ID_RELDATA,WFACTIVITY_PARAM.VALUE_TEXT,WFACTIVITY_PARAM.ID_RELDATA_DEFAULT, WFACTIVITY_PARAM.PARAM_LANG " +
        " FROM WFAPPLICATION_PARAM LEFT OUTER JOIN WFACTIVITY_PARAM ON WFAPPLICATION_PARAM.NAME = WFACTIVITY_PARAM.PARAM " +
        "     AND WFACTIVITY_PARAM.ID_PROCESS = @ID_PROCESS  " +
        "     AND WFACTIVITY_PARAM.ID_ACTIVITY = @ID_ACTIVITY" +
        " WHERE (WFAPPLICATION_PARAM.ID_APPLICATION = @ID_APPLICATION) AND (WFAPPLICATION_PARAM.REQUIRED = 'Y')";
      Hashtable parameters = new Hashtable();
      parameters.Add("@ID_PROCESS",  processId);
      parameters.Add("@ID_APPLICATION",  applicationId);
      parameters.Add("@ID_ACTIVITY",  activityId);
      DataSet dataSet = myDataAccess.ExecuteQuery(strSqlGetProcessWorkflowDetailsParameters, parameters, "REQUIRED_PARAMETER");


      // Returns the activity's parameters whose names are not required by the application,
      // together with the names of their mapped and default relevant data.
      strSqlGetProcessWorkflowDetailsParameters="SELECT T1.PARAM, T1.DIRECTION, T1.MAPTO, T1.VALUE_TEXT, T1.ID_RELDATA, T1.ID_RELDATA_DEFAULT, T1.PARAM_LANG, " +
                                    "(SELECT NAME " +
                                    "FROM WFRELDATA " +
                                    "WHERE ID_RELDATA=T1.ID_RELDATA) AS NAME, " +
                                    "(SELECT NAME " +
                                     "FROM WFRELDATA " +
                                     "WHERE ID_RELDATA=T1.ID_RELDATA_DEFAULT) AS DEFAULT_RELDATA_NAME " +
                                    "FROM WFACTIVITY_PARAM T1 " +
                                    "WHERE T1.ID_PROCESS=@ID_PROCESS " +
                                    "  AND T1.ID_ACTIVITY=@ID_ACTIVITY " +
                                    "  AND PARAM NOT IN (SELECT NAME " +
                                    "                    FROM WFAPPLICATION_PARAM " +
                                    "                    WHERE ID_APPLICATION=@ID_APPLICATION AND REQUIRED='Y')";
      // Together, the two parameter tables cover the required parameters and every other parameter
      // stored for the activity, with no row in both.
      myDataAccess.FillTableFromQuery(strSqlGetProcessWorkflowDetailsParameters, parameters, dataSet, "ADDITIONAL_PARAMETER");


      // Retrieves Previous Action conditions

      strSqlGetProcessWorkflowDetailsParameters="SELECT T1.CONDITION, " +
                      "T1.ID_CONDITION_TYPE, " +
                      "T1.CONDITION_LANG, " +
                      "   (SELECT NAME " +
                      "    FROM WFACTIVITY " +
                      "    WHERE WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_FROM " +
                      "      AND ID_PROCESS=@ID_PROCESS) AS NAME, " +
                      "   (SELECT ID_ACTIVITY_TYPE " +
                      "    FROM WFACTIVITY " +
                      "    WHERE WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_FROM " +
                      "      AND ID_PROCESS=@ID_PROCESS) AS ID_ACTIVITY_TYPE, " +
                      "   (SELECT ID_PARTICIPANT " +
                      "    FROM WFACTIVITY " +
                      "    WHERE WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_FROM " +
                      "      AND ID_PROCESS=@ID_PROCESS) AS ID_PARTICIPANT " +
                      "FROM WFPROCESS_TRANSITION T1 " +
                      "WHERE ID_PROCESS=@ID_PROCESS " +
                      "  AND ID_ACTIVITY_TO=@ID_ACTIVITY";
      // PREVIOUS_ACTION holds the transitions whose target is this activity, together with the
      // name, type and participant of the source activity.
      myDataAccess.FillTableFromQuery(strSqlGetProcessWorkflowDetailsParameters, parameters, dataSet, "PREVIOUS_ACTION");

      // Retrieves Next Action conditions

      strSqlGetProcessWorkflowDetailsParameters="SELECT T1.CONDITION, " +
                      "T1.ID_CONDITION_TYPE, " +
                      "T1.ID_EXCEPTION_TYPE, " +
                      "T1.CONDITION_LANG, " +
                      "   (SELECT NAME " +
                      "    FROM WFACTIVITY " +
                      "    WHERE WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_TO " +
                      "      AND ID_PROCESS=@ID_PROCESS) AS NAME, " +
                      "   (SELECT ID_ACTIVITY_TYPE " +
                      "    FROM WFACTIVITY " +
                      "    WHERE WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_TO " +
                      "      AND ID_PROCESS=@ID_PROCESS) AS ID_ACTIVITY_TYPE, " +
                      "   (SELECT ID_PARTICIPANT " +
                      "    FROM WFACTIVITY " +
                      "    WHERE WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_TO " +
                      "      AND ID_PROCESS=@ID_PROCESS) AS ID_PARTICIPANT " +
                      "FROM WFPROCESS_TRANSITION T1 " +
                      "WHERE ID_PROCESS=@ID_PROCESS " +
                      "  AND ID_ACTIVITY_FROM=@ID_ACTIVITY";
      // NEXT_ACTION mirrors PREVIOUS_ACTION for the transitions leaving this activity and also
      // returns ID_EXCEPTION_TYPE.
      myDataAccess.FillTableFromQuery(strSqlGetProcessWorkflowDetailsParameters, parameters, dataSet, "NEXT_ACTION");


      // Participants notifications

      strSqlGetProcessWorkflowDetailsParameters=
        "SELECT WFACTIVITY_NOTIFY.ID_PARTICIPANT,WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE,NAME,WFACTIVITY_NOTIFY.CONDITION, " +
        "WFACTIVITY_NOTIFY.CONDITION_LANG " +
        "FROM WFACTIVITY_NOTIFY,WFPARTICIPANT " +
        "WHERE WFACTIVITY_NOTIFY.ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT " +
        "  AND WFACTIVITY_NOTIFY.ID_PROCESS=@ID_PROCESS " +
        "  AND WFACTIVITY_NOTIFY.ID_ACTIVITY=@ID_ACTIVITY " +
        "  AND WFACTIVITY_NOTIFY.MAPTO='PARTICIPANT'";
      // NOTIFY_PARTICIPANT holds the notifications with MAPTO='PARTICIPANT', joined to
      // WFPARTICIPANT for the participant name.
      myDataAccess.FillTableFromQuery(strSqlGetProcessWorkflowDetailsParameters, parameters, dataSet, "NOTIFY_PARTICIPANT");

      // Actions notifications

      strSqlGetProcessWorkflowDetailsParameters=
        "SELECT WFACTIVITY_NOTIFY.ID_ACTIVITY,WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE,WFACTIVITY.NAME,WFACTIVITY_NOTIFY.CONDITION, WFACTIVITY_NOTIFY.CONDITION_LANG " +
        "FROM WFACTIVITY,WFACTIVITY_NOTIFY " +
        "WHERE WFACTIVITY.ID_PROCESS=WFACTIVITY_NOTIFY.ID_PROCESS " +
        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_NOTIFY.ID_ACTIVITY_NOTIFY " +
        "  AND WFACTIVITY_NOTIFY.ID_PROCESS=@ID_PROCESS " +
        "  AND WFACTIVITY_NOTIFY.ID_ACTIVITY=@ID_ACTIVITY " +
        "  AND WFACTIVITY_NOTIFY.MAPTO='ACTIVITY'";
      // NOTIFY_ACTION_PERSON holds the notifications with MAPTO='ACTIVITY'. The joined name is
      // that of the activity in ID_ACTIVITY_NOTIFY, not that of the activity that sends the
      // notification.
      myDataAccess.FillTableFromQuery(strSqlGetProcessWorkflowDetailsParameters, parameters, dataSet, "NOTIFY_ACTION_PERSON");

      // Individual notifications
      strSqlGetProcessWorkflowDetailsParameters=
        "SELECT WFACTIVITY_NOTIFY.ID_ACTIVITY,WFACTIVITY_NOTIFY.MAPTO,WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE,WFACTIVITY_NOTIFY.EMAILS_ADDR, " +
        "WFACTIVITY.NAME,WFACTIVITY_NOTIFY.CONDITION, WFACTIVITY_NOTIFY.CONDITION_LANG, WFACTIVITY_NOTIFY.ID_RELDATA_TEMPLATE, " +
        "WFACTIVITY_NOTIFY.ID_PARTICIPANT,WFACTIVITY_NOTIFY.ID_ACTIVITY_NOTIFY,WFACTIVITY.SUBPROCESS,WFACTIVITY.SUBPROCESS_VERSION,WFACTIVITY_NOTIFY.ID_RELDATA " +
        "FROM WFACTIVITY,WFACTIVITY_NOTIFY,WFNOTIFY_TYPE " +
        "WHERE WFACTIVITY.ID_PROCESS=WFACTIVITY_NOTIFY.ID_PROCESS " +
        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_NOTIFY.ID_ACTIVITY " +
        "  AND WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE=WFNOTIFY_TYPE.ID_NOTIFY_TYPE " +
        "  AND WFACTIVITY_NOTIFY.ID_PROCESS=@ID_PROCESS " +
        "  AND WFACTIVITY_NOTIFY.ID_ACTIVITY=@ID_ACTIVITY " +
        "  AND WFACTIVITY_NOTIFY.MAPTO IN ('PARTICIPANT','ACTIVITY','REQUESTER','INITIATOR','EMAILS_ADDR','RELDATA') ORDER BY WFNOTIFY_TYPE.DISP_ORDER";
      // NOTIFY_PERSON repeats the notifications of all six listed MAPTO kinds, ordered by
      // notification type. Here WFACTIVITY is joined on ID_ACTIVITY, so NAME and the subprocess
      // columns describe the sending activity itself. A notification whose type has no
      // WFNOTIFY_TYPE row is left out by the inner join.
      myDataAccess.FillTableFromQuery(strSqlGetProcessWorkflowDetailsParameters, parameters, dataSet, "NOTIFY_PERSON");
      return dataSet;
    } 
    #endregion
  }
}
