/*
 * Validates one stored workflow process definition, identified by ProcessId, by running SQL checks
 * against the workflow tables and turning the findings into localized HTML message strings.
 * ValidateDefinition drives the run: it checks transitions, start, end and the requester count,
 * reads process-wide findings from the named tables of the DataSet built by
 * GetProcessValidationInformation, and then passes each PROCESS_ACTION row to
 * ValidateActivityDefinition, which reads its own DataSet from GetActivityValidationInformation.
 * Messages collect in ArrayLists stored under the Errors and Warnings keys of a KeyedList.
 * IsDefinitionValid stops at the first error and only asks whether one exists, while
 * TryValidateDefinition returns the full lists. Label and macro lookups go through static managers
 * that are created lazily and shared by every instance.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My;

namespace Selnotec.Workflow.Engine
{
	/// <summary>
	/// Used to validate a Workflow process definition.
	/// </summary>
	public class ProcessDefinitionValidator
	{
		/// <summary>
		/// Culture used when ValidateDefinition receives a null language, so label lookups and the
		/// FR/EN column choice in GetProcessValidationInformation always get a non-null culture;
		/// en-US does not start with fr-, so it selects the EN description column.
		/// </summary>
		private const string DefaultLanguage = "en-US";

		// My members
		private readonly Selnotec.My.Data.DataAccess myDataAccess;
		/// <summary>
		/// Passed on to the lazily built ResourceManager and MacroDefinitionsManager; the first
		/// constructor also reads the database provider name and connection string from it.
		/// </summary>
		private readonly Settings settings;
		/// <summary>
		/// Shared by all instances and created on first use in ValidateActivityDefinition, only
		/// when a sub-process parameter carries a literal or macro value; it is built from the
		/// settings of whichever instance reaches that point first.
		/// </summary>
		private static MacroDefinitionsManager macroDefinitionsManager;
		/// <summary>
		/// Shared by all instances, created by GetLabel on the first label request with that
		/// instance's settings, and reused afterwards even by instances that hold different
		/// settings.
		/// </summary>
		private static ResourceManager resourcesManager;

		// My to help tracing
		private static readonly TraceSource MyTraceSource = new TraceSource(typeof(ProcessDefinitionValidator).FullName);
		/// <summary>
		/// Random per-instance identifier handed to every TraceMethod together with the creation
		/// time below, so trace output from several validators of different processes can be told
		/// apart.
		/// </summary>
		private readonly string classInstanceId = Guid.NewGuid().ToString("N");
		private readonly DateTime classInstanceCreatedAt = DateTime.Now;

		/// <summary>
		/// Builds a TraceMethod bound to the class-wide trace source and this instance's id and
		/// creation time; each method calls it first, then TraceEnter, and pairs each exit with
		/// TraceReturn, TraceReturnValue or TraceThrow.
		/// </summary>
		private TraceMethod GetTrace(string methodName, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>> parameters = null)
		{
			return new TraceMethod(ProcessDefinitionValidator.MyTraceSource, methodName, parameters, this.classInstanceId, this.classInstanceCreatedAt);
		}

		/// <summary>
		/// Process identifier.
		/// </summary>
		public int ProcessId { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessDefinitionValidator"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <param name="processId">ID of the process that will be validated</param>
		public ProcessDefinitionValidator(Settings settings, int processId)
		{
			TraceMethod traceMethod = GetTrace("ProcessDefinitionValidator",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("settings", settings)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("processId", processId)}
				});

			traceMethod.TraceEnter();

			this.settings = settings;
			ProcessId = processId;
			// This constructor creates its own DataAccess from the configured provider and
			// connection string; every query of this instance goes through it and is scoped by
			// ProcessId.
			myDataAccess = new Selnotec.My.Data.DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
			traceMethod.TraceReturn(null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessDefinitionValidator"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <param name="dataAccess">The <see cref="Selnotec.My.Data.DataAccess" /> object to use</param>
		/// <param name="processId">ID of the process that will be validated</param>
		public ProcessDefinitionValidator(Settings settings, Selnotec.My.Data.DataAccess dataAccess, int processId)
		{
			TraceMethod traceMethod = GetTrace("ProcessDefinitionValidator",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("settings", settings)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("dataAccess", dataAccess)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("processId", processId)}
				});

			traceMethod.TraceEnter();

			this.settings = settings;
			ProcessId = processId;
			// The caller's DataAccess is used as given, so this validator shares that object with
			// the caller instead of opening its own; the settings then serve only for labels and
			// macros.
			myDataAccess = dataAccess;

			traceMethod.TraceReturn(null);
		}

		/// <summary>
		/// Verifies if the specified activity has an activity of type exception.
		/// </summary>
		/// <param name="activityId">The activity identifier.</param>
		private bool ActivityExceptionExists(int activityId)
		{
			TraceMethod traceMethod = GetTrace("ActivityExceptionExists",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
				});

			traceMethod.TraceEnter();

			// Counts outgoing transitions of the activity that are either DEFAULTEXCEPTION or
			// EXCEPTION with exception type ASSIGNMENT_ERROR; ValidateActivityDefinition uses it
			// to warn about manually or manager-assigned activities that have no path to follow
			// when assignment fails.
			string sql = "SELECT COUNT(ID_TRANSITION) FROM WFPROCESS_TRANSITION WPT WHERE WPT.ID_PROCESS=@ID_PROCESS AND WPT.ID_ACTIVITY_FROM=@ID_ACTIVITY AND (WPT.ID_CONDITION_TYPE='DEFAULTEXCEPTION' OR (WPT.ID_CONDITION_TYPE='EXCEPTION' AND WPT.ID_EXCEPTION_TYPE='ASSIGNMENT_ERROR'))";

			Hashtable parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };

			// Any count above zero means an exception path exists; a missing scalar falls back to
			// 0 and so reads as no exception path.
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sql, parameters), 0) != 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verifies if the specified automating activity has an activity of type exception.
		/// </summary>
		/// <param name="activityId">The activity identifier.</param>
		private bool AutomaticActivityExceptionExists(int activityId)
		{
			TraceMethod traceMethod = GetTrace("AutomaticActivityExceptionExists",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
				});

			traceMethod.TraceEnter();

			// Same count as ActivityExceptionExists but for exception type ERROR instead of
			// ASSIGNMENT_ERROR, used for automatic applications; a DEFAULTEXCEPTION transition
			// satisfies both checks.
			string sql = "SELECT COUNT(ID_TRANSITION) FROM WFPROCESS_TRANSITION WPT WHERE WPT.ID_PROCESS=@ID_PROCESS AND WPT.ID_ACTIVITY_FROM=@ID_ACTIVITY AND (WPT.ID_CONDITION_TYPE='DEFAULTEXCEPTION' OR (WPT.ID_CONDITION_TYPE='EXCEPTION' AND WPT.ID_EXCEPTION_TYPE='ERROR'))";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };

			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sql, parameters), 0) != 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Number of REQUESTER participants in the workflow process.
		/// </summary>
		private int CountRequesterParticipants()
		{
			TraceMethod traceMethod = GetTrace("CountRequesterParticipants");

			traceMethod.TraceEnter();

			// Counts REQUESTER participants of the process; ValidateDefinition reports one error
			// for 0 and a different error for 2 or more, so exactly 1 passes.
			string sql = "SELECT COUNT(*) FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT_ROLE='REQUESTER'";
			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId } };
			int result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sql, parameters), 0);

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Gets the activity validation information.
		/// </summary>
		/// <param name="activityId">The activity ID.</param>
		/// <param name="applicationId">ID of the activity's application.</param>
		/// <param name="skipWarnings">if set to <c>true</c> warnings are not returned.</param>
		/// <returns>Data set containing the validation result.</returns>
		private DataSet GetActivityValidationInformation(int activityId, int applicationId, bool skipWarnings)
		{
			// Collects per-activity findings into one DataSet whose table names
			// ValidateActivityDefinition reads: OTHERWISE_CONDITION, LOOP_ACTION and
			// APPLICATION_REQUIRED_PARAMETER always, OUT_PARAMETER_DATA_LINK only when warnings
			// are wanted, and the SUB_PROCESS_* tables only when the activity resolves to a called
			// process. The caller owns and disposes the returned DataSet.
			TraceMethod traceMethod = GetTrace("GetActivityValidationInformation",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("applicationId", applicationId)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("skipWarnings", skipWarnings)}
				});

			traceMethod.TraceEnter();

			string sql, sqlOtherwiseCount;
			Hashtable parameters;
			DataSet activityValidation;

			// count otherwise conditions
			sqlOtherwiseCount = "SELECT COUNT(*) FROM WFPROCESS_TRANSITION " +
				"WHERE ID_PROCESS=@ID_PROCESS " +
				"AND ID_ACTIVITY_FROM=@ID_ACTIVITY " +
				"AND ID_CONDITION_TYPE='OTHERWISE'";

			// check bad otherwise condition
			sql = "SELECT T1.ID_ACTIVITY_FROM,T1.ID_ACTIVITY_TO," +
				"A1.NAME,A2.NAME AS NAME_TO " +
				"FROM WFPROCESS_TRANSITION T1," +
				"WFACTIVITY A1," +
				"WFACTIVITY A2 WHERE " +
				"T1.ID_PROCESS=A1.ID_PROCESS AND T1.ID_ACTIVITY_FROM=A1.ID_ACTIVITY " +
				"AND T1.ID_PROCESS=A2.ID_PROCESS AND T1.ID_ACTIVITY_TO=A2.ID_ACTIVITY " +
				"AND T1.ID_PROCESS=@ID_PROCESS " +
				"AND T1.ID_ACTIVITY_FROM=@ID_ACTIVITY " +
				"AND T1.CONDITION IS NULL " +
				"AND T1.ID_CONDITION_TYPE IS NULL " +
				"AND (" + sqlOtherwiseCount + ") <> 0";

			// The query above returns each transition out of the activity that has neither a
			// condition nor a condition type, but only when the activity also has at least one
			// OTHERWISE transition. For example, A->B typed OTHERWISE plus A->C with nothing set
			// yields the row A->C, reported as a missing condition.
			parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };

			// ExecuteQuery creates the DataSet with its first table; each later query is added to
			// this same DataSet as an extra named table by FillTableFromQuery.
			activityValidation = this.myDataAccess.ExecuteQuery(sql, parameters, "OTHERWISE_CONDITION");

			// check for loop action
			sql = "SELECT WFACTIVITY.NAME,(SELECT NAME FROM " +
				"WFACTIVITY WHERE ID_PROCESS=T1.ID_PROCESS " +
				"AND ID_ACTIVITY=T1.ID_ACTIVITY_TO) AS NAME_TO " +
				"FROM WFPROCESS_TRANSITION T1,WFACTIVITY " +
				"WHERE T1.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
				"AND T1.ID_ACTIVITY_FROM=WFACTIVITY.ID_ACTIVITY " +
				"AND T1.ID_PROCESS=@ID_PROCESS " +
				"AND WFACTIVITY.ID_ACTIVITY=@ID_ACTIVITY " +
				"AND T1.ID_ACTIVITY_FROM=T1.ID_ACTIVITY_TO " +
				"AND T1.ID_CONDITION_TYPE IS NULL";

			// The loop query above returns transitions from the activity back to itself that have
			// no condition type; a self-transition with any condition type set is accepted.
			parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };

			myDataAccess.FillTableFromQuery(sql, parameters, activityValidation, "LOOP_ACTION");

			// check required app parameters if necessary
			sql = "SELECT WFAPPLICATION_PARAM.NAME FROM " +
				"WFAPPLICATION_PARAM " +
				"WHERE ID_APPLICATION=@ID_APPLICATION " +
				"AND WFAPPLICATION_PARAM.NAME NOT IN (" +
				"   SELECT WFACTIVITY_PARAM.PARAM" +
				"   FROM WFACTIVITY_PARAM" +
				"   WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS" +
				"   AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY) " +
				"AND WFAPPLICATION_PARAM.REQUIRED='Y'";

			// Lists parameters the application marks REQUIRED='Y' whose names the activity does
			// not supply in WFACTIVITY_PARAM; the caller passes 0 as applicationId when the
			// activity row has no application.
			parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId }, { "@ID_APPLICATION", applicationId } };

			myDataAccess.FillTableFromQuery(sql, parameters, activityValidation, "APPLICATION_REQUIRED_PARAMETER");

			// check data for OUT parameter if necessary
			if (!skipWarnings)
			{
				// Only OUT and INOUT parameters with no linked relevant data are listed; they feed
				// warnings only, so the query is skipped entirely when warnings are not wanted.
				sql = "SELECT WFACTIVITY_PARAM.PARAM FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND (WFACTIVITY_PARAM.DIRECTION='OUT' OR WFACTIVITY_PARAM.DIRECTION='INOUT') AND WFACTIVITY_PARAM.ID_RELDATA IS NULL";
				parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };

				myDataAccess.FillTableFromQuery(sql, parameters, activityValidation, "OUT_PARAMETER_DATA_LINK");
			}

			// check for required subprocess parameter if required
			int subProcessIdentifier = GetSubProcessActivityProcessIdentifier(activityId);

			// A result of 0 or less ends here (GetSubProcessActivityProcessIdentifier gives -1
			// when nothing matches), so the SUB_PROCESS_* tables are absent and
			// ValidateActivityDefinition skips its SUBFLOW checks through its Tables.Contains
			// test.
			if (subProcessIdentifier <= 0)
			{
				traceMethod.TraceReturnValue(activityValidation);
				return activityValidation;
			}

			// One parameter set serves all remaining queries: @ID_SUB_PROCESS is the resolved
			// called process, while @ID_PROCESS and @ID_ACTIVITY still point at the calling
			// activity in this process.
			parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_SUB_PROCESS", subProcessIdentifier }, { "@ID_ACTIVITY", activityId } };

			sql = "SELECT NAME, DESCRIPTION, VERSION FROM WFPROCESS WHERE ID_PROCESS=@ID_SUB_PROCESS";
			// Provides the called process's name, description and version;
			// ValidateActivityDefinition takes VERSION from the first row for its messages.
			myDataAccess.FillTableFromQuery(sql, parameters, activityValidation, "SUB_PROCESS_INFO");

			// Relevant data of the called process that has a direction, and so acts as one of its
			// parameters, but whose name has no matching activity parameter; each row becomes an
			// error because the calling activity does not supply it.
			sql = "SELECT R.NAME FROM WFPROCESS_RELDATA PR,WFRELDATA R WHERE PR.ID_RELDATA=R.ID_RELDATA AND PR.ID_PROCESS=@ID_SUB_PROCESS AND PR.DIRECTION IS NOT NULL AND R.NAME NOT IN (SELECT WFACTIVITY_PARAM.PARAM" +
					"                    FROM WFACTIVITY_PARAM" +
					"                   WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS" +
					"                   AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY)";
			myDataAccess.FillTableFromQuery(sql, parameters, activityValidation, "SUB_PROCESS_REQUIRED_PARAMETER");

			if (!skipWarnings)
			{
				// The reverse check: activity parameters whose names match no directed relevant
				// data of the called process, reported only as warnings.
				sql = "SELECT AP.PARAM " +
						"FROM WFACTIVITY_PARAM AP " +
						"WHERE AP.ID_PROCESS=@ID_PROCESS " +
						"  AND AP.ID_ACTIVITY=@ID_ACTIVITY " +
						"  AND AP.PARAM NOT IN ( " +
						"    SELECT R.NAME " +
						"    FROM WFPROCESS_RELDATA PR, WFRELDATA R " +
						"    WHERE PR.ID_RELDATA=R.ID_RELDATA " +
						"      AND PR.ID_PROCESS=@ID_SUB_PROCESS " +
						"    AND PR.DIRECTION IS NOT NULL " +
						" )";
				myDataAccess.FillTableFromQuery(sql, parameters, activityValidation, "SUB_PROCESS_INVALID_PARAMETER");

				// Joins each activity parameter to the called process's relevant data of the same
				// name and adds the types of the linked and default relevant data through left
				// joins; ValidateActivityDefinition compares these columns parameter by parameter.
				sql = "SELECT AP.PARAM, AP.DIRECTION, AP.MAPTO, AP.VALUE_TEXT, AP.ID_RELDATA, R2.ID_DATATYPE AS ID_DATATYPE_RELDATA, AP.ID_RELDATA_DEFAULT, R3.ID_DATATYPE AS ID_DATATYPE_RELDATA_DEFAULT, " +
					"PR.DIRECTION AS DIRECTION_SUBPROC_RELDATA, R.ID_DATATYPE AS ID_DATATYPE_SUBPROC_RELDATA " +
					"FROM WFPROCESS_RELDATA PR, WFRELDATA R, WFACTIVITY_PARAM AP " +
					"  LEFT OUTER JOIN WFRELDATA R2 ON AP.ID_RELDATA=R2.ID_RELDATA " +
					"  LEFT OUTER JOIN WFRELDATA R3 ON AP.ID_RELDATA_DEFAULT=R3.ID_RELDATA " +
					"WHERE AP.ID_PROCESS=@ID_PROCESS " +
					"  AND AP.ID_ACTIVITY=@ID_ACTIVITY " +
					"  AND AP.PARAM=R.NAME " +
					"  AND PR.ID_RELDATA=R.ID_RELDATA " +
					"  AND PR.ID_PROCESS=@ID_SUB_PROCESS " +
					"  AND PR.DIRECTION IS NOT NULL";
				myDataAccess.FillTableFromQuery(sql, parameters, activityValidation, "SUB_PROCESS_DEFINED_PARAMETER");
			}

			traceMethod.TraceReturnValue(activityValidation);
			return activityValidation;
		}

		/// <summary>
		/// Gets the process validation information.
		/// </summary>
		/// <param name="language">The language.</param>
		/// <param name="skipWarnings">if set to <c>true</c> warnings are not returned.</param>
		/// <returns>Data set containing the validation result.</returns>
		private DataSet GetProcessValidationInformation(string language, bool skipWarnings)
		{
			// Gathers process-wide findings into one DataSet whose tables ValidateDefinition reads
			// by name. SYNCHRO_ACTION, NEXT_ACTION_CONDITION, PROCESS_DATA, PERSISTENT_DATA, the
			// two PERSISTENT_DATA_* condition tables and PROCESS_ACTION are always filled;
			// PROCESS_DATA_UTILIZATION only with warnings, and the PARENT_ACTION_* tables only for
			// a sub-process with warnings.
			TraceMethod traceMethod = GetTrace("GetProcessValidationInformation", new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>() {
				 {new System.Collections.Generic.KeyValuePair<string, object>("language", language)}
				});
			traceMethod.TraceEnter();

			// language must not be null because StartsWith is called on it below;
			// ValidateDefinition replaces null with DefaultLanguage before calling. Any culture
			// starting with fr- in any case selects FR and all others EN, so fr-CA gives FR and
			// de-DE gives EN.
			string sql;
			DataSet processValidation;
			Hashtable parameters;

			// language code
			string langCode = language.StartsWith("fr-", StringComparison.InvariantCultureIgnoreCase) ? "FR" : "EN";

			// check synchro activity having any parent action with participant: [assign type = Activity_Participant]
			sql = "SELECT WFACTIVITY.NAME FROM WFACTIVITY,WFPROCESS_TRANSITION T1 WHERE " +
				  "WFACTIVITY.ID_PROCESS=T1.ID_PROCESS " +
				  "AND WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_TO " +
				  "AND WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR' " +
				  "AND T1.ID_PROCESS=@ID_PROCESS " +
				  "AND (SELECT ID_PARTICIPANT" +
				  "      FROM WFACTIVITY" +
				  "      WHERE ID_PROCESS=T1.ID_PROCESS" +
				  "        AND ID_ACTIVITY=T1.ID_ACTIVITY_FROM" +
				  "     ) IS NULL";
			// The synchro query above returns each PUSH_MANUAL_BYINITIATOR activity that is the
			// target of a transition whose source activity has no participant; an activity reached
			// from several such sources appears once per transition.
			parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId } };
			// This parameter table, holding only @ID_PROCESS, is reused unchanged by every later
			// query and scalar in this method.
			processValidation = this.myDataAccess.ExecuteQuery(sql, parameters, "SYNCHRO_ACTION");

			// verify behavior for a case of conditional routing and without end
			sql = "SELECT WFACTIVITY.NAME FROM WFPROCESS_TRANSITION T1,WFACTIVITY WHERE T1.ID_PROCESS=WFACTIVITY.ID_PROCESS AND T1.ID_ACTIVITY_FROM=WFACTIVITY.ID_ACTIVITY AND T1.ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_TO IS NULL AND ID_CONDITION_TYPE IS NULL AND (" +
				"   SELECT COUNT(*)" +
				"   FROM WFPROCESS_TRANSITION" +
				"   WHERE ID_PROCESS=T1.ID_PROCESS" +
				"   AND ID_ACTIVITY_FROM=T1.ID_ACTIVITY_FROM" +
				"   AND ID_CONDITION_TYPE<>'EXCEPTION'" +
				" )>1";

			// Selects end transitions, with no target and no condition type, that leave an
			// activity having more than one other outgoing transition. Under SQL NULL rules the
			// inner count only includes transitions whose type is set and is not EXCEPTION, so the
			// untyped end transition itself is not counted.
			myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "NEXT_ACTION_CONDITION");

			// check that each process data is:
			// - assigned to an automatic parameter OR
			// - assigned to an automatic assignment, due date, notification
			// OR
			// - assigned in a regular action, triggered by a regular or exception or subflow automatic action
			// or a subflow action
			sql = "SELECT PR.ID_RELDATA,WFRELDATA.NAME,WFRELDATA.ID_DATATYPE FROM " +
				"WFPROCESS_RELDATA PR,WFRELDATA WHERE PR.ID_RELDATA=WFRELDATA.ID_RELDATA " +
				"AND PR.ID_PROCESS=@ID_PROCESS AND WFRELDATA.NAME<>'FORM_HTML' " +
				"AND PR.ID_RELDATA NOT IN (" +
				"   SELECT ID_RELDATA" +
				"   FROM WFACTIVITY_PARAM" +
				"   WHERE ID_PROCESS=@ID_PROCESS" +
				"   AND MAPTO='RELDATA') " +
				"AND PR.ID_RELDATA NOT IN (" +
				"   SELECT ID_RELDATA_DEFAULT" +
				"   FROM WFACTIVITY_PARAM" +
				"   WHERE ID_PROCESS=@ID_PROCESS" +
				"   AND ID_RELDATA_DEFAULT IS NOT NULL) " +
				"AND PR.ID_RELDATA NOT IN (" +
				"   SELECT ID_RELDATA_ASSIGN" +
				"   FROM WFACTIVITY" +
				"   WHERE ID_PROCESS=@ID_PROCESS" +
				"   AND ID_RELDATA_ASSIGN IS NOT NULL) " +
				"AND PR.ID_RELDATA NOT IN (" +
				"   SELECT ID_RELDATA_LIMIT" +
				"   FROM WFACTIVITY" +
				"   WHERE ID_PROCESS=@ID_PROCESS" +
				"   AND ID_RELDATA_LIMIT IS NOT NULL) " +
				"AND PR.ID_RELDATA NOT IN (" +
				"   SELECT ID_RELDATA" +
				"   FROM WFACTIVITY_NOTIFY" +
				"   WHERE ID_PROCESS=@ID_PROCESS" +
				"   AND ID_RELDATA IS NOT NULL) " +
				"AND PR.ID_RELDATA NOT IN (" +
				"   SELECT ID_RELDATA_TEMPLATE" +
				"   FROM WFACTIVITY_NOTIFY" +
				"   WHERE ID_PROCESS=@ID_PROCESS" +
				"   AND ID_RELDATA_TEMPLATE IS NOT NULL)";
			// PROCESS_DATA lists relevant data other than FORM_HTML that no activity parameter
			// mapped to RELDATA, parameter default, assignment or limit reference, or notification
			// data or template refers to; ValidateDefinition then warns for those that no
			// condition names either.
			myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PROCESS_DATA");

			// Check that persistent data has an initialization data set link
			sql = "SELECT PR.ID_RELDATA,WFRELDATA.NAME FROM" +
				   " WFPROCESS_RELDATA PR,WFRELDATA" +
				   " WHERE PR.ID_RELDATA=WFRELDATA.ID_RELDATA AND PR.ID_PROCESS=@ID_PROCESS" +
				   " AND (PR.DIRECTION IS NULL OR PR.DIRECTION='OUT') AND PR.ID_RELDATA NOT IN (" +
				   " SELECT ID_RELDATA" +
				   " FROM WFPROCESS_RELDATA, WFDATASET_VALUE" +
				   " WHERE WFPROCESS_RELDATA.ID_DATASET_DEFAULT=WFDATASET_VALUE.ID_DATASET" +
				   " AND WFDATASET_VALUE.NUM_VALUE=1" +
				   " AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS" +
				   " )";

			// PERSISTENT_DATA lists relevant data with no direction or with direction OUT, leaving
			// out any whose default dataset for this process has a value row with NUM_VALUE=1.
			myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PERSISTENT_DATA");

			// sql for persistent data rules
			sql = "SELECT CONDITION FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS AND CONDITION IS NOT NULL";
			// Only the condition text is loaded; ValidateDefinition searches it with a DataView
			// filter for references written as <NAME>.
			myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PERSISTENT_DATA_TRANSITION");

			// sql for persistent data notification
			sql = "SELECT CONDITION FROM WFACTIVITY_NOTIFY WHERE ID_PROCESS=@ID_PROCESS AND CONDITION IS NOT NULL";
			// Notification conditions go into a separate table so ValidateDefinition can run the
			// same persistent-data check against them in a second pass.
			myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PERSISTENT_DATA_NOTIFICATION");

			// sql for unused data
			sql = "SELECT NAME,ID_APPLICATION,ID_ACTIVITY,ID_ACTIVITY_TYPE,ID_ASSIGN_TYPE,SUBPROCESS,SUBPROCESS_VERSION," +
				  "ID_PROCESS_ASSIGN,ID_RELDATA_ASSIGN, (SELECT DESCRIPTION_" + langCode.Replace("'", "");  // Prevent SQL Injection
			sql += "    FROM WFACTIVITY_ASSIGN_TYPE" +
				   "    WHERE ID_ASSIGN_TYPE=WFACTIVITY.ID_ASSIGN_TYPE) AS ASSIGN_TYPE_DESCRIPTION, " +
				   "(SELECT ID_APP_TYPE" +
				   "    FROM WFAPPLICATION" +
				   "    WHERE ID_APPLICATION=WFACTIVITY.ID_APPLICATION) AS ID_APPLICATION_TYPE, " +
				   "(SELECT NAME" +
				   "    FROM WFAPPLICATION" +
				   "    WHERE ID_APPLICATION=WFACTIVITY.ID_APPLICATION) AS APPLICATION_NAME " +
				   "FROM WFACTIVITY " +
				   "WHERE ID_PROCESS=@ID_PROCESS";

			// PROCESS_ACTION holds one row per activity with the columns
			// ValidateActivityDefinition reads; langCode is only ever FR or EN, so the assign type
			// description comes from DESCRIPTION_FR or DESCRIPTION_EN.
			myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PROCESS_ACTION");

			if (!skipWarnings)
			{
				// sql for unused data
				sql = "SELECT CONDITION FROM WFPROCESS_TRANSITION " +
					"WHERE ID_PROCESS=@ID_PROCESS " +
					"AND CONDITION IS NOT NULL " +
					"UNION ALL " +
					"SELECT CONDITION " +
					" FROM WFACTIVITY_NOTIFY " +
					"WHERE ID_PROCESS=@ID_PROCESS " +
					"AND CONDITION IS NOT NULL ";
				// Combines transition and notification conditions into one table with UNION ALL,
				// so the unused-data warning searches both in a single filter.
				myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PROCESS_DATA_UTILIZATION");
			}

			// check sub-process only
			sql = "SELECT COUNT(*) FROM WFPROCESS WHERE SUBFLOW='Y' AND ID_PROCESS=@ID_PROCESS";
			// Only sub-processes (SUBFLOW='Y') go on. Other processes return here without
			// any PARENT_ACTION_* table, whatever skipWarnings is.
			if (Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) <= 0)
			{
				traceMethod.TraceReturnValue(processValidation);
				return processValidation;
			}

			// The three queries below find activities in other processes that call this process by
			// name as a sub-process, limited to processes that are ACTIVE, TEST, or ARCHIVE with
			// at least one open instance; the version is not part of the match. Each row gives the
			// caller's process and activity for a warning.
			if (!skipWarnings)
			{
				// sql for required sub-process parameters
				sql = " SELECT P.ID_PROCESS, P.NAME AS PROCESS_NAME, P.DESCRIPTION AS PROCESS_DESC, P.VERSION, A.ID_ACTIVITY, A.NAME AS ACTIVITY_NAME, A.DESCRIPTION AS ACTIVITY_DESC " +
					"FROM WFPROCESS P, WFACTIVITY A " +
					"WHERE P.ID_PROCESS=A.ID_PROCESS " +
					"   AND A.SUBPROCESS=(SELECT P2.NAME FROM WFPROCESS P2 WHERE P2.ID_PROCESS=@ID_PROCESS) " +
					"   AND (P.ID_PROCESS_STATUS='ACTIVE' OR P.ID_PROCESS_STATUS='TEST' OR (P.ID_PROCESS_STATUS='ARCHIVE' AND (SELECT COUNT(*) FROM WFPROCESS_INST PI WHERE PI.ID_PROCESS=P.ID_PROCESS AND PI.ID_STATE='open') > 0)) " +
					"   AND (" +
					"       SELECT COUNT(*)" +
					"       FROM WFPROCESS_RELDATA PR, WFRELDATA R" +
					"       WHERE PR.ID_RELDATA=R.ID_RELDATA" +
					"           AND PR.DIRECTION IS NOT NULL" +
					"           AND PR.ID_PROCESS=@ID_PROCESS" +
					"           AND R.NAME NOT IN (" +
					"               SELECT AP.PARAM" +
					"               FROM WFACTIVITY_PARAM AP" +
					"               WHERE AP.ID_PROCESS=A.ID_PROCESS" +
					"                   AND AP.ID_ACTIVITY=A.ID_ACTIVITY" +
					"           )" +
					"       ) > 0";

				// Calling activities that omit at least one of this process's directed relevant
				// data names from their parameters.
				myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PARENT_ACTION_REQUIRED_PARAMETER");

				// sql for invalid sub-process parameters
				sql = " SELECT P.ID_PROCESS, P.NAME AS PROCESS_NAME, P.DESCRIPTION AS PROCESS_DESC, P.VERSION, A.ID_ACTIVITY, A.NAME AS ACTIVITY_NAME, A.DESCRIPTION AS ACTIVITY_DESC " +
					"FROM WFPROCESS P, WFACTIVITY A " +
					"WHERE P.ID_PROCESS=A.ID_PROCESS " +
					"   AND A.SUBPROCESS=(SELECT P2.NAME FROM WFPROCESS P2 WHERE P2.ID_PROCESS=@ID_PROCESS) " +
					"   AND (P.ID_PROCESS_STATUS='ACTIVE' OR P.ID_PROCESS_STATUS='TEST' OR (P.ID_PROCESS_STATUS='ARCHIVE' AND (SELECT COUNT(*) FROM WFPROCESS_INST PI WHERE PI.ID_PROCESS=P.ID_PROCESS AND PI.ID_STATE='open') > 0)) " +
					"   AND (" +
					"       SELECT COUNT(*)" +
					"       FROM WFACTIVITY_PARAM AP" +
					"       WHERE AP.ID_PROCESS=A.ID_PROCESS" +
					"           AND AP.ID_ACTIVITY=A.ID_ACTIVITY" +
					"           AND AP.PARAM NOT IN (" +
					"               SELECT R.NAME" +
					"               FROM WFPROCESS_RELDATA PR, WFRELDATA R" +
					"               WHERE PR.ID_RELDATA=R.ID_RELDATA" +
					"                   AND PR.DIRECTION IS NOT NULL" +
					"                   AND PR.ID_PROCESS=@ID_PROCESS" +
					"           )" +
					"       ) > 0";

				// Calling activities with at least one parameter whose name is not a directed
				// relevant data of this process.
				myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PARENT_ACTION_INVALID_PARAMETER");

				// sql for incompatible sub-process parameters
				sql = " SELECT P.ID_PROCESS, P.NAME AS PROCESS_NAME, P.DESCRIPTION AS PROCESS_DESC, P.VERSION, A.ID_ACTIVITY, A.NAME AS ACTIVITY_NAME, A.DESCRIPTION AS ACTIVITY_DESC " +
					"FROM WFPROCESS P, WFACTIVITY A " +
					"WHERE P.ID_PROCESS=A.ID_PROCESS " +
					"   AND A.SUBPROCESS=(SELECT P2.NAME FROM WFPROCESS P2 WHERE P2.ID_PROCESS=@ID_PROCESS) " +
					"   AND (P.ID_PROCESS_STATUS='ACTIVE' OR P.ID_PROCESS_STATUS='TEST' OR (P.ID_PROCESS_STATUS='ARCHIVE' AND (SELECT COUNT(*) FROM WFPROCESS_INST PI WHERE PI.ID_PROCESS=P.ID_PROCESS AND PI.ID_STATE='open') > 0)) " +
					"   AND (" +
					"       SELECT COUNT(*)" +
					"       FROM WFPROCESS_RELDATA PR, WFRELDATA R, WFACTIVITY_PARAM AP" +
					"           LEFT OUTER JOIN WFRELDATA R2 ON AP.ID_RELDATA=R2.ID_RELDATA" +
					"           LEFT OUTER JOIN WFRELDATA R3 ON AP.ID_RELDATA_DEFAULT=R3.ID_RELDATA" +
					"       WHERE AP.ID_PROCESS=A.ID_PROCESS" +
					"           AND AP.ID_ACTIVITY=A.ID_ACTIVITY" +
					"           AND AP.PARAM=R.NAME" +
					"           AND PR.ID_RELDATA=R.ID_RELDATA" +
					"           AND PR.ID_PROCESS=@ID_PROCESS" +
					"           AND PR.DIRECTION IS NOT NULL" +
					"           AND (" +
					"               (AP.DIRECTION!=PR.DIRECTION)" +
					"               OR" +
					"               (AP.DIRECTION='IN' AND AP.MAPTO='RELDATA' AND R2.ID_DATATYPE!=R.ID_DATATYPE)" +
					"               OR" +
					"               (AP.DIRECTION='IN' AND AP.MAPTO='TEXT' AND R.ID_DATATYPE!='TEXT')" +
					"               OR" +
					"               (AP.DIRECTION='INOUT' AND R3.ID_DATATYPE IS NOT NULL AND R3.ID_DATATYPE!=R.ID_DATATYPE)" +
					"               OR" +
					"               (AP.DIRECTION='INOUT' AND R3.ID_DATATYPE IS NULL AND AP.VALUE_TEXT IS NULL AND R2.ID_DATATYPE!=R.ID_DATATYPE)" +
					"               OR" +
					"               (AP.DIRECTION='INOUT' AND R3.ID_DATATYPE IS NULL AND AP.VALUE_TEXT IS NOT NULL AND R.ID_DATATYPE!='TEXT')" +
					"               OR" +
					"               ((AP.DIRECTION='INOUT' OR AP.DIRECTION='OUT') AND R2.ID_DATATYPE!=R.ID_DATATYPE)" +
					"            )" +
					"		) > 0";

				// Calling activities with at least one matching parameter whose direction or data
				// type conflicts. The OR branches cover the same kinds of mismatch that
				// ValidateActivityDefinition checks from the calling side, except that a literal
				// value is always treated as TEXT here; for example, an IN parameter mapped to
				// TEXT against a NUMBER relevant data counts.
				myDataAccess.FillTableFromQuery(sql, parameters, processValidation, "PARENT_ACTION_INCOMPATIBLE_PARAMETER");
			}

			traceMethod.TraceReturnValue(processValidation);
			return processValidation;
		}

		/// <summary>
		/// Gets a label in the specified culture info.
		/// </summary>
		/// <param name="culture">The culture info name.</param>
		/// <param name="key">The key in WF-ResourceSet.resx</param>
		/// <exception cref="System.ArgumentNullException">if culture or key is null</exception>
		/// <exception cref="System.ArgumentNullException">
		/// culture
		/// or
		/// key
		/// </exception>
		private string GetLabel(string culture, string key)
		{
			// Looks up a localized message by key in the given culture through the shared
			// ResourceManager; a null culture or key is traced and then thrown as
			// ArgumentNullException.
			TraceMethod traceMethod = GetTrace("GetLabel",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("culture", culture)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("key", key)}
				});
			traceMethod.TraceEnter();

			if (culture == null)
			{
				var e = new System.ArgumentNullException("culture");
				traceMethod.TraceThrow(e);
				throw e;
			}

			if (key == null)
			{
				var e = new System.ArgumentNullException("key");
				traceMethod.TraceThrow(e);
				throw e;
			}

			// Lazy creation of the static manager: the first call from any instance fixes which
			// settings it uses.
			if (resourcesManager == null)
			{
				resourcesManager = new ResourceManager(this.settings);
			}

			// Callers concatenate the returned text into HTML messages, and some keys are used as
			// composite format strings with positional arguments.
			string result = resourcesManager.GetLabel(culture, key);
			traceMethod.TraceReturnValue(result);
			return result;
		}

		private DataSet GetSubProcessActivityProcess(int parentActivityId)
		{
			// Resolves which WFPROCESS row a SUBFLOW activity calls and returns a DataSet whose
			// SUB_PROCESS table holds the candidate rows, best first;
			// GetSubProcessActivityProcessIdentifier uses only the first row.
			TraceMethod traceMethod = GetTrace("GetSubProcessActivityProcess", new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>() {
				 {new System.Collections.Generic.KeyValuePair<string, object>("parentActivityId", parentActivityId)}
				});
			traceMethod.TraceEnter();

			string sql = "SELECT A.SUBPROCESS_VERSION FROM WFACTIVITY A WHERE A.ID_PROCESS=@ID_PROCESS AND A.ID_ACTIVITY=@ID_ACTIVITY";
			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", parentActivityId } };
			DataSet result;
			// A SUBPROCESS_VERSION other than -1 pins the call to one version, so the name and the
			// version must both match.
			if (Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters, -1), -1) != -1)
			{
				sql = "SELECT P.ID_PROCESS, P.NAME, P.VERSION, P.ID_PROCESS_STATUS, P.ID_FOLDER FROM WFPROCESS P, WFACTIVITY A " +
					"WHERE A.SUBPROCESS=P.NAME AND A.SUBPROCESS_VERSION=P.VERSION " +
					"  AND A.ID_PROCESS=@ID_PROCESS AND A.ID_ACTIVITY=@ID_ACTIVITY";
				result = myDataAccess.ExecuteQuery(sql, parameters, "SUB_PROCESS");
			}
			else
			{
				// Without a pinned version, first check whether the called name belongs to this
				// process itself; if so, this process is the answer.
				sql = "SELECT P.ID_PROCESS, P.NAME, P.VERSION, P.ID_PROCESS_STATUS, P.ID_FOLDER FROM WFPROCESS P, WFACTIVITY A " +
					"WHERE A.SUBPROCESS=P.NAME " +
					"  AND P.ID_PROCESS=@ID_PROCESS" +
					"  AND A.ID_PROCESS=@ID_PROCESS" +
					"  AND A.ID_ACTIVITY=@ID_ACTIVITY";

				result = myDataAccess.ExecuteQuery(sql, parameters, "SUB_PROCESS");
				// Any row found here is returned at once; otherwise the ranked search below runs.
				if (result.Tables["SUB_PROCESS"].Rows.Count != 0)
				{
					traceMethod.TraceReturnValue(result);
					return result;
				}

				// Any process with the called name qualifies, ranked ACTIVE, TEST, ARCHIVE, DEV
				// and, within a status, highest ID first. For example, IDs 12 (TEST), 15 (ARCHIVE)
				// and 9 (ACTIVE) come back in the order 9, 12, 15.
				sql = "SELECT P.ID_PROCESS, P.NAME, P.VERSION, P.ID_PROCESS_STATUS, P.ID_FOLDER FROM WFPROCESS P, WFACTIVITY A " +
				"WHERE A.SUBPROCESS=P.NAME " +
				"  AND A.ID_PROCESS=@ID_PROCESS" +
				"  AND A.ID_ACTIVITY=@ID_ACTIVITY ORDER BY " +
				"  CASE " +
				"    WHEN P.ID_PROCESS_STATUS='ACTIVE' THEN 1" +
				"    WHEN P.ID_PROCESS_STATUS='TEST' THEN 2" +
				"    WHEN P.ID_PROCESS_STATUS='ARCHIVE' THEN 3" +
				"    WHEN P.ID_PROCESS_STATUS='DEV' THEN 4" +
				"  END ASC, " +
				"  P.ID_PROCESS DESC";

				result = myDataAccess.ExecuteQuery(sql, parameters, "SUB_PROCESS");
			}

			traceMethod.TraceReturnValue(result);
			return result;
		}

		private int GetSubProcessActivityProcessIdentifier(int parentActivityId)
		{
			// Returns ID_PROCESS from the first SUB_PROCESS row, or -1 when there is none; the
			// DataSet is disposed here because only the ID leaves the method.
			TraceMethod traceMethod = GetTrace("GetSubProcessActivityProcessIdentifier"
				, new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("parentActivityId", parentActivityId)}
				});

			traceMethod.TraceEnter();

			int result = -1;
			// Get the sub-process
			DataSet diagramProcessInfo = GetSubProcessActivityProcess(parentActivityId);

			// Take the first one
			if (diagramProcessInfo.Tables["SUB_PROCESS"].Rows.Count > 0)
			{
				result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(diagramProcessInfo.Tables["SUB_PROCESS"].Rows[0], "ID_PROCESS", -1);
			}

			diagramProcessInfo.Dispose();

			traceMethod.TraceReturnValue(diagramProcessInfo);
			return result;
		}

		/// <summary>
		/// Verifies if the specified process has transitions.
		/// </summary>
		private bool HasTransitions()
		{
			// True when the process has any transition row; ValidateDefinition reports NoStart
			// when it has none and only then skips HasAStart, so the same message is not added
			// twice.
			TraceMethod traceMethod = GetTrace("HasTransitions");

			traceMethod.TraceEnter();

			string sql = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS";
			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) != 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verifies if the specified process has at least one activity where ID_ACTIVITY_TO is empty.
		/// </summary>
		private bool HasAnEnd()
		{
			TraceMethod traceMethod = GetTrace("HasAnEnd");

			traceMethod.TraceEnter();

			// Looks for a transition with no target activity, which is how the end of a process is
			// stored.
			string sql = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_TO IS NULL";
			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) > 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verifies if the specified process has at least one activity with no activity.
		/// (note: requester node activity can have a ID_ACTIVITY_FROM equal to ID_ACTIVITY_TO).
		/// </summary>
		private bool HasAStart()
		{
			TraceMethod traceMethod = GetTrace("HasAStart");

			traceMethod.TraceEnter();

			// An activity counts as a start when no transition from a different activity leads to
			// it; self-transitions are ignored, so activity 5 with only 5->5 and 5->6 is still a
			// start. The process needs at least one such activity.
			string sql = "SELECT COUNT(ID_ACTIVITY) FROM WFACTIVITY WFA WHERE WFA.ID_PROCESS=@ID_PROCESS AND (" +
				"  	SELECT COUNT(*) " +
				"  	FROM WFPROCESS_TRANSITION " +
				"  	WHERE ID_PROCESS=WFA.ID_PROCESS " +
				"  	AND ID_ACTIVITY_TO=WFA.ID_ACTIVITY " +
				"  	AND ID_ACTIVITY_FROM<>WFA.ID_ACTIVITY )=0";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) > 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verifies if the specified activity satisfies assignment [Auto participant] rules.
		/// </summary>
		/// <param name="activityId">The activity identifier.</param>
		private bool IsActivityAssignPushAutoInitiatorAllowed(int activityId)
		{
			TraceMethod traceMethod = GetTrace("IsActivityAssignPushAutoInitiatorAllowed",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
				});
			traceMethod.TraceEnter();

			// The inner select returns this activity's participant only when its assign type is
			// PUSH_AUTO_INITIATOR; otherwise it is empty, the comparison is never true under SQL
			// NULL rules, the count is 0 and the activity passes.
			string sql = "SELECT COUNT(ID_PARTICIPANT) FROM WFACTIVITY,WFPROCESS_TRANSITION WHERE " +
				" WFACTIVITY.ID_PROCESS=WFPROCESS_TRANSITION.ID_PROCESS AND WFACTIVITY.ID_ACTIVITY=WFPROCESS_TRANSITION.ID_ACTIVITY_FROM " +
				" AND WFACTIVITY.ID_PROCESS=@ID_PROCESS AND WFPROCESS_TRANSITION.ID_ACTIVITY_TO=@ID_ACTIVITY " +
				" AND WFACTIVITY.ID_PARTICIPANT<>(" +
				"                                  SELECT ID_PARTICIPANT " +
				"                                  FROM WFACTIVITY " +
				"                                  WHERE ID_PROCESS=@ID_PROCESS " +
				"                                  AND ID_ACTIVITY=@ID_ACTIVITY " +
				"                                  AND ID_ASSIGN_TYPE='PUSH_AUTO_INITIATOR' )";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };
			// For a PUSH_AUTO_INITIATOR activity, any predecessor with a non-null participant
			// different from its own fails the rule; predecessors with the same participant, or
			// with none, pass.
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) == 0;
			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verifies if the specified activity satisfies assignment [manual participant by initiator] rules.
		/// </summary>
		/// <param name="activityId">The activity identifier.</param>
		private bool IsActivityAssignPushManualByInitiatorAllowed(int activityId)
		{
			TraceMethod traceMethod = GetTrace("IsActivityAssignPushManualByInitiatorAllowed",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
				});
			traceMethod.TraceEnter();

			// Counts EXCEPTION or DEFAULTEXCEPTION transitions that lead into the activity; a
			// PUSH_MANUAL_BYINITIATOR activity passes only when this count is 0.
			string sql = "SELECT COUNT(ID_TRANSITION) FROM WFPROCESS_TRANSITION WPT WHERE WPT.ID_PROCESS=@ID_PROCESS AND WPT.ID_ACTIVITY_TO=@ID_ACTIVITY AND WPT.ID_CONDITION_TYPE IN ('EXCEPTION','DEFAULTEXCEPTION') AND WPT.ID_CONDITION_TYPE IS NOT NULL";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) == 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verifies activity otherwise condition is unique.
		/// </summary>
		/// <param name="activityId">Activity identifier.</param>
		private bool IsActivityOtherwiseConditionUnique(int activityId)
		{
			TraceMethod traceMethod = GetTrace("IsActivityOtherwiseConditionUnique",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
				});
			traceMethod.TraceEnter();

			// Counts OTHERWISE transitions leaving the activity; 0 or 1 passes, and 2 or more
			// fails with the ManyOtherwise error.
			string sql = "SELECT COUNT(*) FROM WFACTIVITY,WFPROCESS_TRANSITION T1 WHERE " +
				"WFACTIVITY.ID_PROCESS=T1.ID_PROCESS " +
				"AND WFACTIVITY.ID_ACTIVITY=T1.ID_ACTIVITY_FROM " +
				"AND T1.ID_PROCESS=@ID_PROCESS " +
				"AND T1.ID_ACTIVITY_FROM=@ID_ACTIVITY " +
				"AND T1.ID_CONDITION_TYPE LIKE 'OTHERWISE'";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) <= 1;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Determines whether [is definition valid] [the specified process id].
		/// </summary>
		/// <returns><c>true</c> if the process defintion is valid.</returns>
		public bool IsDefinitionValid()
		{
			TraceMethod traceMethod = GetTrace("IsDefinitionValid");
			traceMethod.TraceEnter();

			// Stops at the first error and skips warnings because only validity is needed; the
			// null language makes ValidateDefinition use DefaultLanguage for the labels it still
			// builds.
			var validationResults = ValidateDefinition(null, true, true);

			if (validationResults.Contains("Errors"))
			{
				// Valid only when the Errors list is present and empty; a null list does not
				// compare equal to 0 and so yields false.
				bool result = ((ArrayList)validationResults["Errors"])?.Count == 0;
				traceMethod.TraceReturnValue(result);
				return result;
			}

			traceMethod.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Returns true if a given relevant data is updated by a route, a regular activity or e subflow activity with direction OUT or INOUT or a synchro activity with direction OUT or INOUT.
		/// </summary>
		/// <param name="relDataId">Relevant data identifier.</param>
		private bool IsRelevantDataUpdatedByActivityParameters(int relDataId)
		{
			TraceMethod traceMethod = GetTrace("IsRelevantDataUpdatedByActivityParameters");

			traceMethod.TraceEnter();

			// Counts OUT or INOUT activity parameters linked to the relevant data;
			// ValidateDefinition treats any positive count as the data being written during the
			// process, which clears the persistent-data error.
			string sql = "SELECT COUNT(*) FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_RELDATA=@ID_RELDATA AND DIRECTION IN ('OUT','INOUT')";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_RELDATA", relDataId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) > 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verify if the specified activity has a next activity.
		/// </summary>
		/// <param name="activityId">The activity identifier.</param>
		private bool NextActivityExists(int activityId)
		{
			TraceMethod traceMethod = GetTrace("NextActivityExists",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
				});
			traceMethod.TraceEnter();

			// Any outgoing transition satisfies this check, including exception transitions and
			// end transitions with no target.
			string sql = "SELECT COUNT(ID_TRANSITION) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_FROM=@ID_ACTIVITY";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) > 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Verifies if the specified subflow activity has an activity of type exception.
		/// </summary>
		/// <param name="activityId">The activity identifier.</param>
		private bool SubProcessActivityExceptionExists(int activityId)
		{
			TraceMethod traceMethod = GetTrace("SubProcessActivityExceptionExists",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activityId", activityId)}
				});
			traceMethod.TraceEnter();

			// Same criteria as AutomaticActivityExceptionExists: a DEFAULTEXCEPTION transition, or
			// an EXCEPTION transition of type ERROR, leaving the activity.
			string sql = "SELECT COUNT(ID_TRANSITION) FROM WFPROCESS_TRANSITION WPT WHERE WPT.ID_PROCESS=@ID_PROCESS AND WPT.ID_ACTIVITY_FROM=@ID_ACTIVITY AND (WPT.ID_CONDITION_TYPE='DEFAULTEXCEPTION' OR (WPT.ID_CONDITION_TYPE='EXCEPTION' AND WPT.ID_EXCEPTION_TYPE='ERROR'))";

			var parameters = new Hashtable { { "@ID_PROCESS", this.ProcessId }, { "@ID_ACTIVITY", activityId } };
			bool result = Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) > 0;

			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Validates the definition.
		/// </summary>
		/// <param name="language"></param>
		/// <param name="validationResults">validation result</param>
		public bool TryValidateDefinition(string language, out KeyedList validationResults)
		{
			TraceMethod traceMethod = GetTrace("TryValidateDefinition",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("language", language)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("validationResults", null)}
				});
			traceMethod.TraceEnter();

			// Runs a full validation that does not stop on errors and keeps warnings, so
			// validationResults always ends up with both Errors and Warnings keys; the return
			// value is true only when Errors is empty, whatever the number of warnings.
			validationResults = ValidateDefinition(language);
			if (validationResults.Contains("Errors"))
			{
				bool result = ((ArrayList)validationResults["Errors"])?.Count == 0;
				traceMethod.TraceReturnValue(result);
				return result;
			}

			traceMethod.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Validates an activity.
		/// </summary>
		/// <param name="activity">The activity.</param>
		/// <param name="stopOnError">if set to <c>true</c> stops the validation when an error occured.</param>
		/// <param name="skipWarnings">if set to <c>true</c> warnings are not returned.</param>
		/// <param name="language"></param>
		private KeyedList ValidateActivityDefinition(DataRow activity, string language, bool stopOnError, bool skipWarnings)
		{
			// Checks one PROCESS_ACTION row and returns a KeyedList of Errors and Warnings. With
			// stopOnError, the first error returns a list holding only the Errors key; otherwise
			// every check runs and both lists are returned. Routes stop after the transition
			// checks, and APPLICATION and SUBFLOW activities get their own checks in the switch at
			// the end.
			TraceMethod traceMethod = GetTrace("ValidateActivityDefinition",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("activity", activity)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("language", language)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("stopOnError", stopOnError)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("skipWarnings", skipWarnings)}
				});

			traceMethod.TraceEnter();

			var errors = new ArrayList();
			var warnings = new ArrayList();
			var result = new KeyedList();

			// Activity data
			string activityName = Selnotec.My.Data.DataAccess.GetStringFieldValue(activity, "NAME");
			int activityId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activity, "ID_ACTIVITY", -1);

			// test if next activity exists
			if (!NextActivityExists(activityId))
			{
				// An activity without any outgoing transition is an error; the activity name is
				// wrapped in <b> tags, so the messages are HTML fragments.
				errors.Add($"{GetLabel(language, "ProcessReportPageErrorNoNext")} <b>{activityName}</b>");

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// test if there's more than one otherwise condition
			if (!IsActivityOtherwiseConditionUnique(activityId))
			{
				errors.Add($"{GetLabel(language, "ProcessReportPageErrorManyOtherwise")} <b>{activityName}</b>");

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// get application ID if any
			int applicationId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activity, "ID_APPLICATION", 0);

			// Retrieve activity validation information
			DataSet activityValidation = GetActivityValidationInformation(activityId, applicationId, skipWarnings);

			// if otherwise condition is missing
			foreach (DataRow row in activityValidation.Tables["OTHERWISE_CONDITION"].Rows)
			{
				// One error per unconditioned transition found by the OTHERWISE_CONDITION query,
				// naming both the source and the target, for example A->C.
				string actionLabel = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
				string nextActionLabel = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME_TO");

				errors.Add($"{GetLabel(language, "ProcessReportPageErrorMissingCondition")} <b>{actionLabel}</b>-><b> {nextActionLabel}</b> {GetLabel(language, "ProcessReportPageErrorOtherwiseCondition")}");

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// test loop action
			foreach (DataRow row in activityValidation.Tables["LOOP_ACTION"].Rows)
			{
				string actionLabel = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
				string nextActionLabel = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME_TO");
				// One error per untyped self-transition from LOOP_ACTION; the source and target
				// names are the same activity.
				errors.Add($"{GetLabel(language, "ProcessReportPageErrorTheLoop")} <b>{actionLabel} </b>-><b> {nextActionLabel}</b> {GetLabel(language, "ProcessReportPageErrorHaveConditionException")}");

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// action type
			string activityTypeId = Selnotec.My.Data.DataAccess.GetStringFieldValue(activity, "ID_ACTIVITY_TYPE");

			// route type
			if (activityTypeId == "ROUTE")
			{
				// Free resource
				activityValidation.Dispose();

				// Routes return here with both lists, so the assignment, application and
				// sub-process checks below never apply to them.
				result.Add("Errors", errors);
				result.Add("Warnings", warnings);
				traceMethod.TraceReturnValue(result);
				return result;
			}

			// test if type of assignation is valid
			if (!IsActivityAssignPushAutoInitiatorAllowed(activityId))
			{
				// Raised for a PUSH_AUTO_INITIATOR activity that has a predecessor with a
				// different participant; other assign types always pass
				// IsActivityAssignPushAutoInitiatorAllowed.
				errors.Add($"{GetLabel(language, "ProcessReportPageErrorAssignMethod")} <b>{activityName}</b> {GetLabel(language, "ProcessReportPageErrorCannotAutomatic")}");

				if (stopOnError)
				{
					// Free resource
					activityValidation.Dispose();

					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// test type of assignation
			string assignTypeId = Selnotec.My.Data.DataAccess.GetStringFieldValue(activity, "ID_ASSIGN_TYPE");
			// Only PUSH_MANUAL_BYINITIATOR activities run this check; they fail when an exception
			// transition leads into them.
			if (assignTypeId == "PUSH_MANUAL_BYINITIATOR" && !IsActivityAssignPushManualByInitiatorAllowed(activityId))
			{
				errors.Add($"{GetLabel(language, "ProcessReportPageErrorAssignMethod")} <b>{activityName}</b> {GetLabel(language, "ProcessReportPageErrorCannotByInitiator")}");
				if (stopOnError)
				{
					// Free resource
					activityValidation.Dispose();

					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// Get assignment method elements test if there is an exception after
			int processAssignId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activity, "ID_PROCESS_ASSIGN", -1);
			// Both assignment IDs default to -1, and the manual, PULL and PUSH_AUTO_HUMAN types
			// below are only checked when neither ID is -1.
			int dataAssignId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activity, "ID_RELDATA_ASSIGN", -1);
			string assignTypeDescription = Selnotec.My.Data.DataAccess.GetStringFieldValue(activity, "ASSIGN_TYPE_DESCRIPTION");
			if (!skipWarnings)
			{
				// Because && binds tighter than ||, *_MANAGER and SAME_AS types are checked
				// whatever the two IDs are, while the manual, PULL and PUSH_AUTO_HUMAN types also
				// need both IDs to differ from -1. For example, SAME_AS with dataAssignId -1 is
				// still checked for an assignment exception path.
				if (assignTypeId.Contains("_MANAGER") || assignTypeId == "SAME_AS" || (assignTypeId == "PUSH_MANUAL_BYINITIATOR" || assignTypeId == "PUSH_MANUAL_BYCOORD" ||
					 assignTypeId == "PUSH_MANUAL_BYACTION_ASSIGNEE" || assignTypeId == "PULL" || assignTypeId == "PUSH_AUTO_HUMAN") && (processAssignId != -1 && dataAssignId != -1))
				{
					if (!ActivityExceptionExists(activityId))
					{
						// A non-zero dataAssignId picks the process-assignment wording; 0 falls
						// back to naming the assign type through its localized description from
						// PROCESS_ACTION.
						if (dataAssignId != 0)
						{
							warnings.Add($"{GetLabel(language, "ProcessReportPageErrorNoExceptionAfter")} <b>{activityName}</b> {GetLabel(language, "ProcessReportPageErrorUsingProcessAssignMethod")}");
						}
						else
						{
							warnings.Add($"{GetLabel(language, "ProcessReportPageErrorNoExceptionAfter")} <b>{activityName}</b> {GetLabel(language, "ProcessReportPageErrorUsingUsingAssignMethod")} '{assignTypeDescription}'");
						}
					}
				}
			}

			string applicationTypeId = Selnotec.My.Data.DataAccess.GetStringFieldValue(activity, "ID_APPLICATION_TYPE");
			string applicationName = Selnotec.My.Data.DataAccess.GetStringFieldValue(activity, "APPLICATION_NAME");
			// These three columns come from the PROCESS_ACTION query; SUBPROCESS is used only in
			// messages, because the called process was already resolved by
			// GetActivityValidationInformation.
			string subprocessName = Selnotec.My.Data.DataAccess.GetStringFieldValue(activity, "SUBPROCESS");

			string paramName;
			// test if all required application params are defined.
			switch (activityTypeId)
			{
				case "APPLICATION":
					// Each missing required application parameter is an error; the table is always
					// present because GetActivityValidationInformation fills it unconditionally.
					foreach (DataRow row in activityValidation.Tables["APPLICATION_REQUIRED_PARAMETER"].Rows)
					{
						paramName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
						errors.Add($"{GetLabel(language, "ProcessReportPageErrorTheRequiredParam")} <b> {paramName}</b> {GetLabel(language, "ProcessReportPageErrorOfAction")} <b>{activityName}</b> {GetLabel(language, "ProcessReportPageErrorNotDefined")}");

						if (stopOnError)
						{
							result.Add("Errors", errors);
							traceMethod.TraceReturnValue(result);
							return result;
						}
					}

					if (!skipWarnings)
					{
						// test if OUT parameters are linked to a data
						foreach (DataRow row in activityValidation.Tables["OUT_PARAMETER_DATA_LINK"].Rows)
						{
							paramName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "PARAM");
							warnings.Add($"{GetLabel(language, "ProcessReportPageErrorNoData")} <b>{paramName}</b> {GetLabel(language, "ProcessReportPageErrorOfAction")} <b>{activityName}</b>");
						}

						// test if an automatic application has an exception after
						if ((applicationTypeId == "WEBSERVICE" || applicationTypeId == "WEBPROC" || applicationTypeId == "WEBPROCASYNC" || applicationTypeId == "WCFSERVICE" || applicationTypeId == "ASSEMBLY") &&
							!AutomaticActivityExceptionExists(activityId))
						{
							// These application types count as automatic, so they need an outgoing
							// DEFAULTEXCEPTION or ERROR exception transition; other application
							// types get no such warning.
							warnings.Add($"{GetLabel(language, "ProcessReportPageErrorNoExceptionAfter")} <b>{activityName}</b> {GetLabel(language, "ProcessReportPageErrorUseAutomaticApplication")} <b>{applicationName}</b>");
						}
					}
					break;
				case "SUBFLOW":
					// SUB_PROCESS_INFO exists only when GetActivityValidationInformation resolved
					// the called process; without it, the SUBFLOW activity gets no parameter
					// checks at all.
					if (activityValidation.Tables.Contains("SUB_PROCESS_INFO"))
					{
						// The version shown in messages comes from the first row for the called
						// process, with 0 as the fallback value.
						var subProcessVersion = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activityValidation.Tables["SUB_PROCESS_INFO"].Rows[0], "VERSION", 0);

						// test if all required subprocess param are assigned
						foreach (DataRow row in activityValidation.Tables["SUB_PROCESS_REQUIRED_PARAMETER"].Rows)
						{
							paramName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
							// The label is used as a composite format string, with the parameter
							// name and the activity name as arguments 0 and 1.
							errors.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamRequiredNotDefined")), paramName, activityName));

							if (stopOnError)
							{
								result.Add("Errors", errors);
								traceMethod.TraceReturnValue(result);
								return result;
							}
						}

						if (!skipWarnings)
						{
							// test if all in parameters have no parameter direction
							foreach (DataRow row in activityValidation.Tables["SUB_PROCESS_INVALID_PARAMETER"].Rows)
							{
								paramName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "PARAM");
								warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamInvalid")), paramName, activityName));
							}

							// test if all defined parameter are compatible with the param direction
							foreach (DataRow row in activityValidation.Tables["SUB_PROCESS_DEFINED_PARAMETER"].Rows)
							{
								// direction is the activity side and directionChild the called
								// process side; dataType, dataTypeDefault and dataTypeChild are
								// the linked, default and called relevant data types, the first
								// two coming from left joins.
								string param = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "PARAM");
								string direction = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "DIRECTION");
								string directionChild = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "DIRECTION_SUBPROC_RELDATA");
								string mapTo = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "MAPTO");
								string valueText = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "VALUE_TEXT");

								string dataType = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ID_DATATYPE_RELDATA");
								string dataTypeDefault = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ID_DATATYPE_RELDATA_DEFAULT");
								string dataTypeChild = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ID_DATATYPE_SUBPROC_RELDATA");

								bool found = false;
								bool checkLinkedDataType = false;
								bool checkDefaultDataType = false;

								// Directions are compared as exact strings; a mismatch adds a
								// warning, and the type checks below still run.
								if (directionChild != direction)
								{
									warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamDirectionMismatch")), direction, param, activityName, directionChild, subprocessName, subProcessVersion));
								}

								// checkLinkedDataType compares the linked relevant data type. checkDefaultDataType compares the
								// default relevant data type. found means a literal or macro value
								// that needs its own type check. OUT sets none of these and is
								// handled after the switch.
								switch (direction)
								{
									// IN mapped to RELDATA compares the linked type; with any
									// other mapping, a value counts as a literal or macro, so
									// MAPTO TEXT with value abc sets found and is checked as TEXT.
									case "IN":
										if (mapTo == "RELDATA")
										{
											checkLinkedDataType = true;
										}
										else
										{
											if (valueText != null)
											{
												found = true;
											}
										}
										break;
									// INOUT prefers the default relevant data's type; without one,
									// a missing value means the linked type is compared, and a
									// present value is handled as a literal or macro.
									case "INOUT":
										if (dataTypeDefault != null)
										{
											checkDefaultDataType = true;
										}
										else
										{
											if (valueText == null)
											{
												checkLinkedDataType = true;
											}
											else
											{
												found = true;
											}
										}
										break;
								}

								// test if data types match for 'IN'
								if (checkLinkedDataType && dataType != dataTypeChild)
								{
									// Example: an IN parameter linked to NUMBER data that feeds a
									// DATE parameter of the called process warns with NUMBER and
									// DATE in the message.
									warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamInDataTypeMismatch")), dataType, param, activityName, dataTypeChild, subprocessName, subProcessVersion));
								}

								// test if data types match for 'INOUT'
								if (checkDefaultDataType && dataTypeDefault != dataTypeChild)
								{
									// Same message as the linked case, but the type reported and
									// compared is the default relevant data's type.
									warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamInDataTypeMismatch")), dataTypeDefault, param, activityName, dataTypeChild, subprocessName, subProcessVersion));
								}

								// test if expression of a default value matches the data type of the sub process param
								if (found)
								{
									// The shared macro manager is created only once a literal
									// value needs checking, using this instance's settings if no
									// instance created it before.
									if (macroDefinitionsManager == null)
									{
										macroDefinitionsManager = new MacroDefinitionsManager(this.settings);
									}

									MacroDefinition macroDefinition;

									// A value that names a known macro is checked against the
									// macro's data type; anything else is taken as plain TEXT, so
									// a literal against a NUMBER parameter of the called process
									// warns with TEXT.
									if (macroDefinitionsManager.TryGetMacro(valueText, out macroDefinition))
									{
										if (macroDefinition.DataType != dataTypeChild)
										{
											warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamInDataTypeMismatch")), macroDefinition.DataType, param, activityName, dataTypeChild,
												subprocessName, subProcessVersion));
										}
									}
									else
									{
										if ("TEXT" != dataTypeChild)
										{
											warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamInDataTypeMismatch")), "TEXT", param, activityName, dataTypeChild,
												subprocessName, subProcessVersion));
										}
									}
								}

								// test if out and inout parameter are a assigned with a relevant data of the same type
								if (direction == "OUT" || direction == "INOUT")
								{
									// OUT and INOUT also compare the linked type, so one INOUT
									// parameter can yield two warnings: default type DATE and
									// linked type DATE against a NUMBER parameter warn once above
									// and once here.
									if (dataType != dataTypeChild)
									{
										warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorSubProcessParamOutDataTypeMismatch")), dataType, param, activityName, dataTypeChild,
											subprocessName, subProcessVersion));
									}
								}
							}

							// A SUBFLOW activity needs a DEFAULTEXCEPTION or ERROR exception
							// transition; the version suffix, such as v3, is left out only when
							// the version is -1.
							if (!SubProcessActivityExceptionExists(activityId))
							{
								warnings.Add($"{GetLabel(language, "ProcessReportPageErrorNoExceptionAfter")} <b>{activityName}</b> {GetLabel(language, "ProcessReportPageErrorUseSubProcess")} <b>{subprocessName}{(subProcessVersion != -1 ? " v" + subProcessVersion : string.Empty)}</b>");
							}
						}
					}
					break;
			}

			// Free resource
			activityValidation.Dispose();

			// Both lists are returned even when empty; ValidateDefinition merges them into its own
			// lists.
			result.Add("Errors", errors);
			result.Add("Warnings", warnings);
			traceMethod.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Validates the definition.
		/// </summary>
		/// <param name="language" />
		/// <param name="stopOnError">if set to <c>true</c> will stop at the error.</param>
		/// <param name="skipWarnings">if set to <c>true</c> warnings are not generated.</param>
		private KeyedList ValidateDefinition(string language, bool stopOnError = false, bool skipWarnings = false)
		{
			// Runs the process-level checks first (transitions and start, end, exactly one
			// requester), then the DataSet-based checks, then each activity through
			// ValidateActivityDefinition. Each error is followed by an early return when
			// stopOnError is set, so such a run returns at most one error; without it, both lists
			// are filled and returned at the end.
			TraceMethod traceMethod = GetTrace("ValidateDefinition",
				new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>()
				{
					 {new System.Collections.Generic.KeyValuePair<string, object>("language", language)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("stopOnError", stopOnError)}
					,{new System.Collections.Generic.KeyValuePair<string, object>("skipWarnings", skipWarnings)}
				});
			traceMethod.TraceEnter();

			// GetProcessValidationInformation calls StartsWith on the language, so null must be
			// replaced before it is reached.
			if (language == null)
			{
				// No culture passed in argument, fall back on English.
				language = DefaultLanguage;
			}

			var errors = new ArrayList();
			var warnings = new ArrayList();
			var result = new KeyedList();

			// test if workflow has any process transition
			if (!HasTransitions())
			{
				errors.Add(GetLabel(language, "ProcessReportPageErrorNoStart"));

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}
			else
			{
				// Only checked when transitions exist, so a process without any gets the NoStart
				// message once.
				if (!HasAStart())
				{
					errors.Add(GetLabel(language, "ProcessReportPageErrorNoStart"));

					if (stopOnError)
					{
						result.Add("Errors", errors);
						traceMethod.TraceReturnValue(result);
						return result;
					}
				}
			}

			// Runs even when there are no transitions, in which case it also fails and adds NoEnd
			// next to NoStart.
			if (!HasAnEnd())
			{
				errors.Add(GetLabel(language, "ProcessReportPageErrorNoEnd"));

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// Make sure at least one and one requester exists
			int requesterCount = CountRequesterParticipants();

			// Example: 0 requesters gives NoRequester, 2 gives ManyRequester, and 1 passes with no
			// message.
			if (requesterCount == 0)
			{
				errors.Add(GetLabel(language, "ProcessReportPageErrorNoRequester"));

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}
			else
			{
				if (requesterCount > 1)
				{
					errors.Add(GetLabel(language, "ProcessReportPageErrorManyRequester"));

					if (stopOnError)
					{
						result.Add("Errors", errors);
						traceMethod.TraceReturnValue(result);
						return result;
					}
				}
			}

			// Retrieve process validation data
			DataSet processValidation = GetProcessValidationInformation(language, skipWarnings);

			// check if there's a synchronization activity having one of the parent activity of type auto/manual assignment by participant
			foreach (DataRow row in processValidation.Tables["SYNCHRO_ACTION"].Rows)
			{
				// Each SYNCHRO_ACTION row is a PUSH_MANUAL_BYINITIATOR activity reached from an
				// activity without a participant.
				string actionName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
				errors.Add($"{GetLabel(language, "ProcessReportPageErrorAssignMethod")} <b>{actionName}</b> {GetLabel(language, "ProcessReportPageErrorActionInitiator")}");

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// check if there's no next action condition
			foreach (DataRow row in processValidation.Tables["NEXT_ACTION_CONDITION"].Rows)
			{
				// Each NEXT_ACTION_CONDITION row names an activity whose untyped end transition
				// sits beside several typed, non-exception transitions.
				string actionName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
				errors.Add($"{GetLabel(language, "ProcessReportPageErrorTheAction")} <b>{actionName}</b> {GetLabel(language, "ProcessReportPageErrorNoFollowing")}");

				if (stopOnError)
				{
					result.Add("Errors", errors);
					traceMethod.TraceReturnValue(result);
					return result;
				}
			}

			// check if persistent data have a default value or have an initialization data set having all shared data required by activity
			var dataView = new DataView(processValidation.Tables["PERSISTENT_DATA_TRANSITION"]);
			// Example: persistent data AMOUNT with ID 7 and a transition condition containing
			// <AMOUNT> give an error unless some OUT or INOUT activity parameter is linked to ID
			// 7; data named in no condition passes.
			foreach (DataRow row in processValidation.Tables["PERSISTENT_DATA"].Rows)
			{
				string dataName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
				int dataId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(row, "ID_RELDATA", 0);
				// The name is placed directly in the DataView filter expression, and LIKE with %
				// on both sides finds the exact <NAME> form anywhere inside the condition text.
				dataView.RowFilter = "CONDITION LIKE '%<" + dataName + ">%'";
				if ((dataView.Count > 0) && (!IsRelevantDataUpdatedByActivityParameters(dataId)))
				{
					errors.Add($"{GetLabel(language, "ProcessReportPageErrorTheData")} <b>{dataName}</b> {GetLabel(language, "ProcessReportPageErrorNoDefault")}");

					if (stopOnError)
					{
						result.Add("Errors", errors);
						traceMethod.TraceReturnValue(result);
						return result;
					}
				}

				// empty
				dataView.RowFilter = "";
			}

			// dispose
			dataView.Dispose();

			// check if persistent data have a default value or have an initialization data set having all shared data required by notification
			dataView = new DataView(processValidation.Tables["PERSISTENT_DATA_NOTIFICATION"]);
			// Same test against notification conditions; data that is named in both a transition
			// and a notification condition and is never written gets the same error twice.
			foreach (DataRow row in processValidation.Tables["PERSISTENT_DATA"].Rows)
			{
				string dataName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
				int dataId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(row, "ID_RELDATA", 0);
				dataView.RowFilter = "CONDITION LIKE '%<" + dataName + ">%'";
				if ((dataView.Count > 0) && (!IsRelevantDataUpdatedByActivityParameters(dataId)))
				{
					errors.Add($"{GetLabel(language, "ProcessReportPageErrorTheData")} <b>{dataName}</b> {GetLabel(language, "ProcessReportPageErrorNoDefault")}");

					if (stopOnError)
					{
						result.Add("Errors", errors);
						traceMethod.TraceReturnValue(result);
						return result;
					}
				}

				// empty
				dataView.RowFilter = "";
			}

			// dispose
			dataView.Dispose();

			// check warnings
			if (!skipWarnings)
			{
				// check if all relevant data are used in an activity or an assignation method.

				dataView = new DataView(processValidation.Tables["PROCESS_DATA_UTILIZATION"]);
				// PROCESS_DATA rows already lack any parameter, assignment or notification
				// reference; those also absent from every condition get the never-used warning.
				foreach (DataRow row in processValidation.Tables["PROCESS_DATA"].Rows)
				{
					string dataName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "NAME");
					dataView.RowFilter = "CONDITION LIKE '%<" + dataName + ">%'";
					if (dataView.Count == 0)
					{
						// FILE data may be referenced only through its attributes, so a second
						// filter accepts any of the five suffixes; for example, <DOC.SIZE> counts
						// as a use of DOC.
						if (Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ID_DATATYPE") != "FILE")
						{
							warnings.Add($"{GetLabel(language, "ProcessReportPageErrorTheData")} <b>{dataName}</b> {GetLabel(language, "ProcessReportPageErrorNeverUsed")}");
						}
						else
						{
							dataView.RowFilter = "CONDITION LIKE '%<" + dataName + ".FILENAME>%'";
							dataView.RowFilter += " OR CONDITION LIKE '%<" + dataName + ".SIZE>%'";
							dataView.RowFilter += " OR CONDITION LIKE '%<" + dataName + ".CONTENTTYPE>%'";
							dataView.RowFilter += " OR CONDITION LIKE '%<" + dataName + ".DESCRIPTION>%'";
							dataView.RowFilter += " OR CONDITION LIKE '%<" + dataName + ".DATELASTMODIFIED>%'";
							if (dataView.Count == 0)
							{
								warnings.Add($"{GetLabel(language, "ProcessReportPageErrorTheData")} <b>{dataName}</b> {GetLabel(language, "ProcessReportPageErrorNeverUsed")}");
							}
						}
					}

					// empty
					dataView.RowFilter = "";
				}

				// Check required and invalid parameters of parent activity using this process
				if (processValidation.Tables.Contains("PARENT_ACTION_REQUIRED_PARAMETER"))
				{
					// These tables exist only when this process is a sub-process and warnings are
					// on, hence the Contains checks; each row is a calling activity in another
					// process, reported with that process's name and version.
					foreach (DataRow row in processValidation.Tables["PARENT_ACTION_REQUIRED_PARAMETER"].Rows)
					{
						string processName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "PROCESS_NAME");
						int processVersion = Selnotec.My.Data.DataAccess.GetInt32FieldValue(row, "VERSION", 0);
						string activityName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ACTIVITY_NAME");
						warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorParentProcessParamRequiredNotDefined")), activityName, processName, processVersion));
					}
				}

				if (processValidation.Tables.Contains("PARENT_ACTION_INVALID_PARAMETER"))
				{
					foreach (DataRow row in processValidation.Tables["PARENT_ACTION_INVALID_PARAMETER"].Rows)
					{
						string processName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "PROCESS_NAME");
						int processVersion = Selnotec.My.Data.DataAccess.GetInt32FieldValue(row, "VERSION", 0);
						string activityName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ACTIVITY_NAME");
						warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorParentProcessParamInvalid")), activityName, processName, processVersion));
					}
				}

				if (processValidation.Tables.Contains("PARENT_ACTION_INCOMPATIBLE_PARAMETER"))
				{
					foreach (DataRow row in processValidation.Tables["PARENT_ACTION_INCOMPATIBLE_PARAMETER"].Rows)
					{
						string processName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "PROCESS_NAME");
						int processVersion = Selnotec.My.Data.DataAccess.GetInt32FieldValue(row, "VERSION", 0);
						string activityName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ACTIVITY_NAME");
						warnings.Add(string.Format(System.Convert.ToString(GetLabel(language, "ProcessReportPageErrorParentProcessParamIncompatible")), activityName, processName, processVersion));
					}
				}

				// dispose
				dataView.Dispose();
			}

			// verify each activity in the process.
			foreach (DataRow row in processValidation.Tables["PROCESS_ACTION"].Rows)
			{
				// Each activity is validated with the same stopOnError and skipWarnings flags, and
				// its messages are merged into the process lists.
				KeyedList activityValidationResult = ValidateActivityDefinition(row, language, stopOnError, skipWarnings);

				if (activityValidationResult.Contains("Errors"))
				{
					if (stopOnError)
					{
						// With stopOnError, the process Errors list is still empty here because
						// any earlier error already returned, so returning the activity's Errors
						// list loses nothing; the Warnings list sent with it is the process list
						// so far.
						if (((ArrayList)activityValidationResult["Errors"])?.Count > 0)
						{
							result.Add("Errors", activityValidationResult["Errors"]);
							result.Add("Warnings", warnings);
							traceMethod.TraceReturnValue(result);
							return result;
						}
					}

					// Reached without stopOnError, or with stopOnError and an empty activity list,
					// in which case nothing is added.
					errors.AddRange((ArrayList)activityValidationResult["Errors"]);
				}

				if (!skipWarnings && activityValidationResult.Contains("Warnings"))
				{
					// Activity warnings are merged only when warnings are wanted; with
					// skipWarnings, ValidateActivityDefinition adds none anyway.
					warnings.AddRange((ArrayList)activityValidationResult["Warnings"]);
				}
			}

			// free resource
			processValidation.Dispose();
			// processValidation has been released by this point, and only the two message lists
			// leave the method.
			result.Add("Errors", errors);
			result.Add("Warnings", warnings);
			traceMethod.TraceReturnValue(result);
			return result;
		}
	}
}
