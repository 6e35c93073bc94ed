/*
 * Resolves tags in workflow text and script expressions for one activity instance of one process
 * instance. Macro values for the system, process, activity, users and app settings are built once,
 * on first use, from settings and a database query. They are kept in two dictionaries keyed by
 * macro name and served through TryGetMacroValue, ReplaceMacros and GetMacroDisplayValues. For
 * evaluation, GetRuntimeScriptExpression replaces process-data tags and then macro tags with
 * placeholders whose script-literal values wait in runtimeDataValues. It then turns any remaining
 * space-free tag into the null literal, puts the values back and clears the store. A
 * ScriptingEngine for the chosen language formats the literals and evaluates the final text.
 */
namespace Selnotec.Workflow.Engine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text.RegularExpressions;

    using DalviVio.My;
    using Selnotec.My.Data;
    using Selnotec.My.Diagnostics;
    using Selnotec.My.Globalization;
    using Selnotec.Workflow.Security;
    using Selnotec.Security;

    /// <summary>
    /// Provides the scripting and macro capabilities specific to workflow action.
    /// </summary>
    internal class ActionScriptingEngine
    {
        /// <summary>
        /// Represents a DalviVio macro.
        /// </summary>
        /// <remarks>The macro syntax is : '&lt;WF_ ... '&gt;'.</remarks>
        private const string MacroRegExPattern = @"\x3C\bWF_[^\x3E]*\b\x3E";

        /// <summary>
        /// Represents a DalviVio process data.
        /// </summary>
        /// <remarks>The syntax is : '&lt; ... '&gt;'.</remarks>
        private const string ProcessDataRegexPattern = @"\x3C\b(?!WF_)[^\x3E]*\b\x3E";

        /// <summary>
        /// Represents a DalviVio tag.
        /// </summary>
        /// <remarks>The syntax is : '&lt; ... '&gt;'.</remarks>
        private const string AllTagsRegexPattern = @"\x3C\b[^\x3E]*\b\x3E";

        /// <summary>
        /// The trace source for all Selnotec.Workflow.Engine.ActionScriptingEngine objects.
        /// </summary>
        private static TraceSource myTraceSource = new TraceSource("Selnotec.Workflow.Engine.ActionScriptingEngine");

        /// <summary>
        /// Represents the DalviVio settings.
        /// </summary>
        private Settings settings;

        /// <summary>
        /// Represents the DalviVio database connection object.
        /// </summary>
        private DataAccess myDataAccess;

        /// <summary>
        /// Represents the connected DalviVio user.
        /// </summary>
        private WorkflowUserIdentity connectedUser;

        /// <summary>
        /// Represents the process instance id.
        /// </summary>
        private int processInstanceId;

        /// <summary>
        /// Represents the activity instance id.
        /// </summary>
        private int activityInstanceId;

        /// <summary>
        /// Indicates if the engine runs in context mode.
        /// </summary>
        private bool isContextMode;

        /// <summary>
        /// Indicates if the DalviVio macro values are loaded.
        /// </summary>
        private bool isMacroValuesLoaded = false;

        /// <summary>
        /// Represents the DalviVio macro values.
        /// </summary>
        private Dictionary<string, object> macroValues;

        /// <summary>
        /// Represents the DalviVio macro data types.
        /// </summary>
        private Dictionary<string, string> macroDataTypes;

        /// <summary>
        /// Represents the request data and macro script values, keyed by the placeholder inserted in their place.
        /// </summary>
        private Dictionary<string, string> runtimeDataValues = new Dictionary<string, string>();

        /// <summary>
        /// Represents the DalviVio action from the database.
        /// </summary>
        /// <returns>A row from the WFACTIVITY_INST table.</returns>
        private DataRow GetAction()
        {
            // Each method starts the same way: it builds a TraceMethod tied to this engine's id
            // and creation time and records entry. Every exit is then marked by TraceReturn,
            // TraceReturnValue or TraceThrow.
            TraceMethod trace = GetTrace("GetAction");
            trace.TraceEnter();

            // Joins the activity definition (PA), its instance (PAI), the process (P) and the
            // process instance (PI), selecting one activity instance by both ids. The outer joins
            // to the parent process instance and its process leave PARENT_PROCESS_NAME and
            // PARENT_PROCESS_VERSION null when there is no parent. PAI_COUNT counts every instance
            // of the same activity in the same process instance, the current one included, so a
            // first visit gives 1. The R_, P_ and A_ aliases keep same-named columns apart for
            // LoadMacroValues.
            string query =
                "SELECT PAI.*, PA.ID_PROCESS_ASSIGN, PA.ID_RELDATA_ASSIGN, PA.ID_PARTICIPANT, " +
                    "PA.ID_ACTIVITY_TYPE, PA.ID_APPLICATION, PA.ID_ASSIGN_TYPE, " +
                    "PA.ID_ACTIVITY_ASSIGN_AS, PA.NAME AS A_NAME, PA.DESCRIPTION AS A_DESCRIPTION," +
                    "(SELECT NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT = PA.ID_PARTICIPANT) AS PARTICIPANT_NAME, " +
                    "PI.NAME AS R_NAME, PI.DATE_OPEN AS R_DATE_OPEN, PI.DATE_LIMIT AS R_DATE_LIMIT, PI.ID_STATE AS R_ID_STATE, " +
                    "PI.ID_SUBSTATE AS R_ID_SUBSTATE, PI.ID_USER_REQUESTER AS R_ID_USER_REQUESTER, PI.TEST AS R_TEST, " +
                    "PI.ID_PARENTPROCESS_INST AS R_ID_PARENTPROCESS_INST, PI.ID_EXEC_TYPE AS R_ID_EXEC_TYPE, " +
                    "PI.ID_PROCESS_INST_REL AS R_ID_PROCESS_INST_REL, PI.ID_PROCESS_INST_REL_MONTH AS R_ID_PROCESS_INST_REL_MONTH, " +
                    "PI.ID_PROCESS_INST_REL_YEAR AS R_ID_PROCESS_INST_REL_YEAR, PI.ID_PARENTACTIVITY_INST AS R_ID_PARENTACTIVITY_INST, " +
                    "P.NAME AS P_NAME, P.DESCRIPTION AS P_DESCRIPTION, P.ID_PROCESS_STATUS AS P_ID_PROCESS_STATUS, " +
                    "P.VERSION AS P_VERSION, " +
                    "(SELECT COUNT(CAI.ID_ACTIVITY_INST) " +
                        "FROM WFACTIVITY_INST CAI " +
                        "WHERE CAI.ID_PROCESS_INST = PAI.ID_PROCESS_INST " +
                            "AND CAI.ID_PROCESS = PAI.ID_PROCESS " +
                            "AND CAI.ID_ACTIVITY = PAI.ID_ACTIVITY) AS PAI_COUNT, " +
                    "PPAR.NAME AS PARENT_PROCESS_NAME, PPAR.VERSION AS PARENT_PROCESS_VERSION " +
                "FROM WFACTIVITY PA, WFACTIVITY_INST PAI, WFPROCESS P, WFPROCESS_INST PI " +
                    "LEFT OUTER JOIN WFPROCESS_INST PPI ON PPI.ID_PROCESS_INST = PI.ID_PARENTPROCESS_INST " +
                    "LEFT OUTER JOIN WFPROCESS PPAR ON PPAR.ID_PROCESS = PPI.ID_PROCESS " +
                "WHERE PA.ID_PROCESS=PAI.ID_PROCESS AND PA.ID_ACTIVITY=PAI.ID_ACTIVITY " +
                    "AND PA.ID_PROCESS=P.ID_PROCESS AND PAI.ID_PROCESS_INST=@ID_PROCESS_INST " +
                    "AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND PAI.ID_PROCESS_INST=PI.ID_PROCESS_INST";

            // Name handed to ExecuteQuery together with the query and its parameters.
            string tableName = "WFACTIVITY_INST";
            // Both ids go in as named parameters matching @ID_PROCESS_INST and @ID_ACTIVITY_INST
            // in the query text.
            Hashtable paramTable =
                new Hashtable
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_ACTIVITY_INST", activityInstanceId }
                };

            DataSet actionDataSet = myDataAccess.ExecuteQuery(query, paramTable, tableName);

            // No row means the two ids do not name an activity instance of that process instance.
            // The DataSet is disposed and InvalidOperationException is thrown, which also aborts
            // LoadMacroValues.
            if (actionDataSet.Tables[0].Rows.Count == 0)
            {
                actionDataSet.Dispose();
                InvalidOperationException exception = new InvalidOperationException("The action does not exist.");
                trace.TraceThrow(exception);
                throw exception;
            }

            // Only the first row is read; if the joins yield several rows, the rest are ignored.
            DataRow actionInfo = actionDataSet.Tables[0].Rows[0];

            trace.TraceReturnValue(actionInfo);

            return actionInfo;
        }

        /// <summary>
        /// Random id of this engine instance, given to every TraceMethod so that trace lines from
        /// one engine can be grouped.
        /// </summary>
        private Guid classInstanceId = Guid.NewGuid();
        /// <summary>
        /// Local creation time of this engine, sent with every trace alongside the instance id.
        /// </summary>
        private DateTime classInstanceCreatedAt = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the Selnotec.Workflow.Engine.ActionScriptingEngine class.
        /// </summary>
        /// <param name="settings">The DalviVio settings.</param>
        /// <param name="dataAccess">The DalviVio database connection object.</param>
        /// <param name="connectedUser">The connected DalviVio user.</param>
        /// <param name="processInstanceId">The process instance id.</param>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <param name="isContextMode">Indicates if the engine runs in context mode.</param>
        public ActionScriptingEngine(Settings settings, DataAccess dataAccess, WorkflowUserIdentity connectedUser, int processInstanceId, int activityInstanceId, bool isContextMode = false)
        {
            // Arguments are recorded with the trace before they are validated, so a rejected call
            // still logs what it received.
            TraceMethod trace = GetTrace("ActionScriptingEngine", parameters: new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("settings", settings),
                new KeyValuePair<string, object>("dataAccess", dataAccess),
                new KeyValuePair<string, object>("connectedUser", connectedUser),
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("isContextMode", isContextMode)
            });

            trace.TraceEnter();

            // settings and dataAccess are required. connectedUser is not checked here, but
            // LoadMacroValues reads its Language and ids, so any use of macros needs a non-null
            // user.
            if (settings == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(settings));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (dataAccess == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(dataAccess));
                trace.TraceThrow(exception);
                throw exception;
            }

            // The constructor does no database work; macro values and the action row are read
            // lazily on first macro access.
            this.settings = settings;
            this.myDataAccess = dataAccess;
            this.processInstanceId = processInstanceId;
            this.activityInstanceId = activityInstanceId;
            this.connectedUser = connectedUser;
            this.isContextMode = isContextMode;

            trace.TraceReturn();
        }

        /// <summary>
        /// Gets the DalviVio macros values.
        /// </summary>
        /// <param name="cultureInfo">The culture information in which to format values.</param>
        /// <param name="timeZoneInfo">The timezone information to use.</param>
        /// <returns>A Dictionary(Of string, string) which contains the macro name as key and the macro value as value.</returns>
        public Dictionary<string, string> GetMacroDisplayValues(CultureInfo cultureInfo, TimeZoneInformation timeZoneInfo)
        {
            // The trace records both arguments; a null timeZoneInfo is allowed and means the
            // machine's local zone is used.
            TraceMethod trace = GetTrace(
                methodName: "GetMacroDisplayValues",
                parameters: new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>(nameof(cultureInfo), cultureInfo),
                    new KeyValuePair<string, object>(nameof(timeZoneInfo), timeZoneInfo)
                });
            trace.TraceEnter();

            // Only the culture is mandatory, because numbers and dates below are always formatted
            // with it.
            if (cultureInfo == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(cultureInfo));
                trace.TraceThrow(exception);
                throw exception;
            }

            // A new dictionary is built on each call. It only receives macros whose value is
            // non-null and whose type is one of the three handled below.
            Dictionary<string, string> macroDisplayValues = new Dictionary<string, string>();

            // Taken once per call. The three system date/time macros show this instant rather than
            // the value stored at load time, so repeated calls give fresh times while the other
            // macros stay as loaded.
            DateTime UtcNow = DateTime.UtcNow;

            // The first access loads every macro; later calls reuse the same dictionaries.
            if (!isMacroValuesLoaded)
            {
                LoadMacroValues();
            }

            foreach (string macroName in macroValues.Keys)
            {
                object macroValue = macroValues[macroName];

                // The parent-process macros hold null when there is no parent, and the relative-id
                // macros hold DBNull when their column is -1. Both are skipped with an error
                // trace, so such macros are absent from the result rather than shown as empty
                // text.
                if (macroValue == DBNull.Value || macroValue == null)
                {
                    trace.TraceError("Macro " + macroName + " is null");
                    continue;
                }

                string macroValueString = null;

                // LoadMacroValues adds a type for every value, so this lookup finds an entry. A
                // type outside the three cases leaves the string null, and the macro is left out.
                switch (macroDataTypes[macroName])
                {
                    case "TEXT":
                        macroValueString = macroValue.ToString();
                        break;
                    // Values stored as int or double are widened to double and formatted with the
                    // caller's culture, so 1234.5 shows as "1234,5" under a culture whose decimal
                    // separator is a comma.
                    case "NUMERIC":
                        double macroValueNumeric = Convert.ToDouble(macroValue);
                        macroValueString = macroValueNumeric.ToString(cultureInfo);
                        break;
                    case "DATETIME":
                        DateTime macroValueDateTime = Convert.ToDateTime(macroValue);
                        // MinValue is the default used when a date column is null, so a missing
                        // date shows as empty text instead of a year-one date.
                        if (macroValueDateTime == DateTime.MinValue)
                        {
                            macroValueString = string.Empty;
                        }
                        else
                        {
                            // the System date and time use the same value determined at activity execution start (UTC time)
                            if (macroName == "WF_SYSTEM_DATETIME" || macroName == "WF_SYSTEM_DATE" || macroName == "WF_SYSTEM_TIME")
                            {
                                macroValueDateTime = UtcNow;
                            }

                            // DateTime.ToLocalTime treats a value of Unspecified kind as UTC.
                            // Database dates are therefore read as UTC when no time zone is given,
                            // and UtcNow converts as expected.
                            macroValueDateTime = (timeZoneInfo != null) ? TimeZoneInformation.ToLocalTime(timeZoneInfo, macroValueDateTime) : macroValueDateTime.ToLocalTime();

                            switch (macroName)
                            {
                                // "d" is the culture's short date pattern and "T" its long time
                                // pattern. Every other DATETIME macro uses the culture's general
                                // format, short date plus long time.
                                case "WF_SYSTEM_DATE":
                                    macroValueString = macroValueDateTime.ToString("d", cultureInfo);
                                    break;
                                case "WF_SYSTEM_TIME":
                                    macroValueString = macroValueDateTime.ToString("T", cultureInfo);
                                    break;
                                default:
                                    macroValueString = macroValueDateTime.ToString(cultureInfo);
                                    break;
                            }
                        }
                        break;
                }

                // Keys come from a dictionary and are therefore distinct, so Add cannot throw on a
                // duplicate here.
                if (macroValueString != null)
                {
                    macroDisplayValues.Add(macroName, macroValueString);
                }
            }

            trace.TraceReturnValue(macroDisplayValues);

            return macroDisplayValues;
        }

        /// <summary>
        /// Gets the DalviVio macros values.
        /// </summary>
        /// <param name="matches">The DalviVio macro matches.</param>
        /// <param name="scriptLanguage">The scripting language to use to format values.</param>
        /// <returns>A Hashtable which contains the macro tag as key and the macro script value as value.</returns>
        private Hashtable GetMacroScriptValues(MatchCollection matches, string scriptLanguage)
        {
            // Turns matched macro tags into text that can be pasted into a script of the given
            // language.
            TraceMethod trace = GetTrace(
                methodName: "GetMacroScriptValues",
                parameters: new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>(nameof(matches), matches),
                    new KeyValuePair<string, object>(nameof(scriptLanguage), scriptLanguage)
                });
            trace.TraceEnter();

            // Both arguments are required, unlike the empty-match case, which is handled without
            // error.
            if (matches == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(matches));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (scriptLanguage == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(scriptLanguage));
                trace.TraceThrow(exception);
                throw exception;
            }

            Hashtable macroScriptValues = new Hashtable();

            // With no matches, the empty table is returned without creating a ScriptingEngine.
            if (matches.Count == 0)
            {
                trace.TraceInformation("No macro matches");
                trace.TraceReturnValue(macroScriptValues);
                return macroScriptValues;
            }

            // One ScriptingEngine serves every tag in this call, so all literals follow the same
            // language rules.
            ScriptingEngine scriptingEngine = new ScriptingEngine(scriptLanguage);

            foreach (Match match in matches)
            {
                object macroValue;
                string macroDataType;

                // TryGetMacroValue loads macros on first use and rejects unknown names. Those are
                // skipped, so their tags stay in the expression until GetRuntimeScriptExpression
                // turns them into the null literal.
                if (!TryGetMacroValue(match.Value, out macroValue, out macroDataType))
                {
                    continue;
                }

                string macroScriptValue = null;

                switch (macroDataType)
                {
                    // Null or empty text becomes a literal pair of double quotes; any other text
                    // goes through the engine's string-literal formatting. A null TEXT value, such
                    // as the parent process name without a parent, therefore yields "".
                    case "TEXT":
                        macroScriptValue =
                            string.IsNullOrEmpty(Convert.ToString(macroValue)) ?
                            "\"\"" :
                            scriptingEngine.GetStringLiteral(Convert.ToString(macroValue));
                        break;
                    // Numbers use the invariant culture, so the decimal separator is always a dot:
                    // 2.5 stays "2.5" whatever the thread culture is. A null value, such as a
                    // parent id without a parent, becomes the engine's null literal.
                    case "NUMERIC":
                        macroScriptValue =
                            (macroValue == null) ?
                            scriptingEngine.GetNullLiteral() :
                            Convert.ToString(macroValue, CultureInfo.InvariantCulture);
                        break;
                    // Dates go through the engine's date expression, so the script receives a
                    // value of its own date type rather than formatted text.
                    case "DATETIME":
                        macroScriptValue =
                            (macroValue == null) ?
                            scriptingEngine.GetNullLiteral() :
                            scriptingEngine.GetDateTimeExpression(Convert.ToDateTime(macroValue));
                        break;
                }

                // A tag can occur several times in one expression. Only its first match is stored,
                // and the later string replacement covers every occurrence.
                if (!macroScriptValues.ContainsKey(match.Value))
                {
                    macroScriptValues.Add(match.Value, macroScriptValue);
                }
            }

            trace.TraceReturnValue(macroScriptValues);

            return macroScriptValues;
        }

        /// <summary>
        /// Gets all DalviVio macros values.
        /// </summary>
        private void LoadMacroValues()
        {
            // Builds both dictionaries in one pass: macroValues holds the raw values and
            // macroDataTypes holds TEXT, NUMERIC or DATETIME under the same key.
            TraceMethod trace = GetTrace("LoadMacroValues");
            trace.TraceEnter();

            // Reloading is refused, so values such as WF_SYSTEM_GUID stay fixed for the engine's
            // lifetime. Add would also throw on keys that already exist.
            if (isMacroValuesLoaded)
            {
                trace.TraceInformation("Macro values are already loaded");
                trace.TraceReturn();
                return;
            }

            // New dictionaries are created each time this runs. If a previous load threw part-way,
            // it is redone from empty instead of failing on duplicate keys.
            macroValues = new Dictionary<string, object>();
            macroDataTypes = new Dictionary<string, string>();

            // One UTC instant feeds every system date part and the overdue figures below, so they
            // agree with each other.
            DateTime now = DateTime.UtcNow;

            //System
            macroValues.Add("WF_SYSTEM_DATE", now.Date);
            // The date is UTC midnight of the current UTC day; the display path replaces it with
            // the call time in the target zone.
            macroDataTypes.Add("WF_SYSTEM_DATE", "DATETIME");
            macroValues.Add("WF_SYSTEM_DATETIME", now);
            macroDataTypes.Add("WF_SYSTEM_DATETIME", "DATETIME");
            macroValues.Add("WF_SYSTEM_TIME", now);
            macroDataTypes.Add("WF_SYSTEM_TIME", "DATETIME");
            // Year, month and day come from the UTC instant, so near midnight they can differ from
            // the user's local date.
            macroValues.Add("WF_SYSTEM_YEAR", now.Year);
            macroDataTypes.Add("WF_SYSTEM_YEAR", "NUMERIC");
            macroValues.Add("WF_SYSTEM_MONTH", now.Month);
            macroDataTypes.Add("WF_SYSTEM_MONTH", "NUMERIC");
            macroValues.Add("WF_SYSTEM_DAY", now.Day);
            macroDataTypes.Add("WF_SYSTEM_DAY", "NUMERIC");
            // The user's language is read from connectedUser, which must therefore be set.
            macroValues.Add("WF_SYSTEM_LANGUAGE", connectedUser.Language);
            macroDataTypes.Add("WF_SYSTEM_LANGUAGE", "TEXT");
            // As a script value this text becomes a string literal behind a placeholder, so the
            // final all-tags pass does not turn it into the null literal.
            macroValues.Add("WF_SYSTEM_NULL", "<NULL>");
            macroDataTypes.Add("WF_SYSTEM_NULL", "TEXT");

            // One GUID is generated per load, so every use of this macro within the engine gives
            // the same value.
            macroValues.Add("WF_SYSTEM_GUID", Guid.NewGuid().ToString());
            macroDataTypes.Add("WF_SYSTEM_GUID", "TEXT");

            // Settings values are stored as they are. A null one is skipped by the display path
            // and becomes "" in scripts, because its type is TEXT.
            macroValues.Add("WF_SYSTEM_APPLICATION_BASE_URL", settings.ApplicationBaseUrl);
            macroDataTypes.Add("WF_SYSTEM_APPLICATION_BASE_URL", "TEXT");
            macroValues.Add("WF_SYSTEM_APPLICATION_URL", settings.ApplicationUrl);
            macroDataTypes.Add("WF_SYSTEM_APPLICATION_URL", "TEXT");
            macroValues.Add("WF_SYSTEM_APPLICATION_PORTAL_SCRIPT_URL", settings.PortalUrl);
            macroDataTypes.Add("WF_SYSTEM_APPLICATION_PORTAL_SCRIPT_URL", "TEXT");
            macroValues.Add("WF_SYSTEM_APPLICATION_CONFIG_PATH", settings.ApplicationConfigFilePath);
            macroDataTypes.Add("WF_SYSTEM_APPLICATION_CONFIG_PATH", "TEXT");
            macroValues.Add("WF_SYSTEM_APPLICATION_DATA_PATH", settings.ApplicationDataPath);
            macroDataTypes.Add("WF_SYSTEM_APPLICATION_DATA_PATH", "TEXT");

            macroValues.Add("WF_SYSTEM_DEFAULT_SENDER", settings.EngineNotificationDefaultSender);
            macroDataTypes.Add("WF_SYSTEM_DEFAULT_SENDER", "TEXT");
            macroValues.Add("WF_SYSTEM_DEFAULT_REPLYTO", settings.EngineNotificationDefaultReplyTo);
            macroDataTypes.Add("WF_SYSTEM_DEFAULT_REPLYTO", "TEXT");

            // get the action from the data base
            DataRow actionInfo = GetAction();

            //Process
            int processId = DataAccess.GetInt32FieldValue(actionInfo, "ID_PROCESS", -1);
            // Integer columns default to -1 and text columns to empty when null, so these macros
            // always exist even if the data is missing.
            macroValues.Add("WF_PROCESS_ID", processId);
            macroDataTypes.Add("WF_PROCESS_ID", "NUMERIC");
            macroValues.Add("WF_PROCESS_NAME", DataAccess.GetStringFieldValue(actionInfo, "P_NAME", string.Empty));
            macroDataTypes.Add("WF_PROCESS_NAME", "TEXT");
            macroValues.Add("WF_PROCESS_DESC", DataAccess.GetStringFieldValue(actionInfo, "P_DESCRIPTION", string.Empty));
            macroDataTypes.Add("WF_PROCESS_DESC", "TEXT");
            macroValues.Add("WF_PROCESS_STATUS", DataAccess.GetStringFieldValue(actionInfo, "P_ID_PROCESS_STATUS", string.Empty));
            macroDataTypes.Add("WF_PROCESS_STATUS", "TEXT");
            // Built from the process name and version. Name "Leave" with version 3 gives
            // "./wfapps/webforms/Leave/V3/Default.aspx". A null version falls back to 1 here,
            // while WF_PROCESS_VERSION falls back to -1.
            string processFormUrl = string.Format("./wfapps/webforms/{0}/{1}/Default.aspx", DataAccess.GetStringFieldValue(actionInfo, "P_NAME", string.Empty), "V" + DataAccess.GetInt32FieldValue(actionInfo, "P_VERSION", 1));
            macroValues.Add("WF_PROCESS_FORM_URL", processFormUrl);
            macroDataTypes.Add("WF_PROCESS_FORM_URL", "TEXT");
            macroValues.Add("WF_PROCESS_VERSION", DataAccess.GetInt32FieldValue(actionInfo, "P_VERSION", -1));
            macroDataTypes.Add("WF_PROCESS_VERSION", "NUMERIC");

            //Process instance
            var hasParent = DataAccess.GetInt32FieldValue(actionInfo, "R_ID_PARENTPROCESS_INST", -1) > 0;
            // Before this, hasParent is set to true only for a positive parent process instance
            // id; it drives the parent macros further down.
            macroValues.Add("WF_PROCESS_INST_ID", DataAccess.GetInt32FieldValue(actionInfo, "ID_PROCESS_INST", -1));
            macroDataTypes.Add("WF_PROCESS_INST_ID", "NUMERIC");

            // Maps each macro name to the query alias of its relative-id column.
            var processInstanceFields = new Dictionary<string, string>
            {
                { "WF_PROCESS_INST_RELATIVE_ID", "R_ID_PROCESS_INST_REL" },
                { "WF_PROCESS_INST_MONTH_RELATIVE_ID", "R_ID_PROCESS_INST_REL_MONTH" },
                { "WF_PROCESS_INST_YEAR_RELATIVE_ID", "R_ID_PROCESS_INST_REL_YEAR" }
            };

            foreach (string macroName in processInstanceFields.Keys)
            {
                // A value of -1, whether stored or the default for null, becomes DBNull, which the
                // display path skips. Otherwise the column is read a second time without a
                // default.
                object macroValue = DataAccess.GetInt32FieldValue(actionInfo, processInstanceFields[macroName], -1) != -1
                    ? DataAccess.GetInt32FieldValue(actionInfo, processInstanceFields[macroName])
                    : DBNull.Value;

                macroValues.Add(macroName, macroValue);
                macroDataTypes.Add(macroName, "NUMERIC");
            }
            macroValues.Add("WF_PROCESS_INST_NAME", DataAccess.GetStringFieldValue(actionInfo, "R_NAME", string.Empty));
            macroDataTypes.Add("WF_PROCESS_INST_NAME", "TEXT");
            // MinValue marks a missing date, which GetMacroDisplayValues shows as empty text.
            macroValues.Add("WF_PROCESS_INST_CREATION_DATETIME", DataAccess.GetDateTimeFieldValue(actionInfo, "R_DATE_OPEN", DateTime.MinValue));
            macroDataTypes.Add("WF_PROCESS_INST_CREATION_DATETIME", "DATETIME");
            macroValues.Add("WF_PROCESS_INST_LIMIT_DATETIME", DataAccess.GetDateTimeFieldValue(actionInfo, "R_DATE_LIMIT", DateTime.MinValue));
            macroDataTypes.Add("WF_PROCESS_INST_LIMIT_DATETIME", "DATETIME");

            //Activity
            macroValues.Add("WF_ACTIVITY_ID", DataAccess.GetInt32FieldValue(actionInfo, "ID_ACTIVITY", -1));
            // Columns without a prefix, such as ID_ACTIVITY, are not aliased in the query and are
            // read from the PAI.* columns of the activity instance.
            macroDataTypes.Add("WF_ACTIVITY_ID", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_NAME", DataAccess.GetStringFieldValue(actionInfo, "A_NAME", string.Empty));
            macroDataTypes.Add("WF_ACTIVITY_NAME", "TEXT");
            macroValues.Add("WF_ACTIVITY_DESC", DataAccess.GetStringFieldValue(actionInfo, "A_DESCRIPTION", string.Empty));
            macroDataTypes.Add("WF_ACTIVITY_DESC", "TEXT");
            // PARTICIPANT_NAME comes from the subquery on WFPARTICIPANT and is null when the
            // activity has no matching participant.
            macroValues.Add("WF_PARTICIPANT_NAME", DataAccess.GetStringFieldValue(actionInfo, "PARTICIPANT_NAME", string.Empty));
            macroDataTypes.Add("WF_PARTICIPANT_NAME", "TEXT");

            //Activity instance
            macroValues.Add("WF_ACTIVITY_INST_ID", DataAccess.GetInt32FieldValue(actionInfo, "ID_ACTIVITY_INST", -1));
            macroDataTypes.Add("WF_ACTIVITY_INST_ID", "NUMERIC");
            // NAME here is the activity instance's own column. The process-instance and activity
            // names were aliased to R_NAME and A_NAME to avoid this clash.
            macroValues.Add("WF_ACTIVITY_INST_NAME", DataAccess.GetStringFieldValue(actionInfo, "NAME", string.Empty));
            macroDataTypes.Add("WF_ACTIVITY_INST_NAME", "TEXT");
            macroValues.Add("WF_ACTIVITY_INST_CREATION_DATETIME", DataAccess.GetDateTimeFieldValue(actionInfo, "DATE_OPEN", DateTime.MinValue));
            macroDataTypes.Add("WF_ACTIVITY_INST_CREATION_DATETIME", "DATETIME");
            // Kept in a local variable because the overdue computation below needs it.
            DateTime limitDateTime = DataAccess.GetDateTimeFieldValue(actionInfo, "DATE_LIMIT", DateTime.MinValue);
            macroValues.Add("WF_ACTIVITY_INST_LIMIT_DATETIME", limitDateTime);
            macroDataTypes.Add("WF_ACTIVITY_INST_LIMIT_DATETIME", "DATETIME");

            // All eight figures stay 0 when there is no limit date. Only one side of the limit is
            // ever filled, and both stay 0 when now equals the limit.
            double limitDifferenceDays = 0;
            double limitDifferenceHours = 0;
            double limitDifferenceMinutes = 0;
            double limitDifferenceSeconds = 0;

            double overdueDays = 0;
            double overdueHours = 0;
            double overdueMinutes = 0;
            double overdueSeconds = 0;

            // DateTime comparison ignores DateTimeKind, so the limit read from the database is
            // compared as if it were UTC.
            if (limitDateTime != DateTime.MinValue)
            {
                // Before the limit, remaining time rounds up. With 1 hour 10 minutes left, this
                // gives 1 day, 2 hours, 70 minutes and 4200 seconds.
                if (limitDateTime > now)
                {
                    TimeSpan timeSpan = limitDateTime - now;
                    limitDifferenceDays = Math.Ceiling(timeSpan.TotalDays);
                    limitDifferenceHours = Math.Ceiling(timeSpan.TotalHours);
                    limitDifferenceMinutes = Math.Ceiling(timeSpan.TotalMinutes);
                    limitDifferenceSeconds = Math.Ceiling(timeSpan.TotalSeconds);
                }

                // After the limit, elapsed time rounds down. At 1 day 3 hours past, this gives 1
                // day, 27 hours, 1620 minutes and 97200 seconds.
                if (now > limitDateTime)
                {
                    TimeSpan timeSpan = now - limitDateTime;
                    overdueDays = Math.Floor(timeSpan.TotalDays);
                    overdueHours = Math.Floor(timeSpan.TotalHours);
                    overdueMinutes = Math.Floor(timeSpan.TotalMinutes);
                    overdueSeconds = Math.Floor(timeSpan.TotalSeconds);
                }
            }

            // The figures are stored as double, which GetMacroDisplayValues converts and formats
            // with the caller's culture.
            macroValues.Add("WF_ACTIVITY_INST_PREOVERDUE_DAYS", limitDifferenceDays);
            macroDataTypes.Add("WF_ACTIVITY_INST_PREOVERDUE_DAYS", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_INST_PREOVERDUE_HOURS", limitDifferenceHours);
            macroDataTypes.Add("WF_ACTIVITY_INST_PREOVERDUE_HOURS", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_INST_PREOVERDUE_MINUTES", limitDifferenceMinutes);
            macroDataTypes.Add("WF_ACTIVITY_INST_PREOVERDUE_MINUTES", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_INST_PREOVERDUE_SECONDS", limitDifferenceSeconds);
            macroDataTypes.Add("WF_ACTIVITY_INST_PREOVERDUE_SECONDS", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_INST_OVERDUE_DAYS", overdueDays);
            macroDataTypes.Add("WF_ACTIVITY_INST_OVERDUE_DAYS", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_INST_OVERDUE_HOURS", overdueHours);
            macroDataTypes.Add("WF_ACTIVITY_INST_OVERDUE_HOURS", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_INST_OVERDUE_MINUTES", overdueMinutes);
            macroDataTypes.Add("WF_ACTIVITY_INST_OVERDUE_MINUTES", "NUMERIC");
            macroValues.Add("WF_ACTIVITY_INST_OVERDUE_SECONDS", overdueSeconds);
            macroDataTypes.Add("WF_ACTIVITY_INST_OVERDUE_SECONDS", "NUMERIC");

            // PAI_COUNT comes from the count subquery and defaults to 0 only if null.
            macroValues.Add("WF_ACTIVITY_INST_COUNT", DataAccess.GetInt32FieldValue(actionInfo, "PAI_COUNT", 0));
            macroDataTypes.Add("WF_ACTIVITY_INST_COUNT", "NUMERIC");
            // DIRECT_LOOP_COUNT is not named in the select list; it is read as a column brought by
            // PAI.* and defaults to 0 when null.
            macroValues.Add("WF_ACTIVITY_INST_DIRECT_LOOP_COUNT", DataAccess.GetInt32FieldValue(actionInfo, "DIRECT_LOOP_COUNT", 0));
            macroDataTypes.Add("WF_ACTIVITY_INST_DIRECT_LOOP_COUNT", "NUMERIC");

            //Parent
            macroValues.Add("WF_PARENT_PROCESS_INST_ID", hasParent ? DataAccess.GetInt32FieldValue(actionInfo, "R_ID_PARENTPROCESS_INST", -1) : (object)null);
            // Without a parent, the value is a true null rather than DBNull. Display skips it, and
            // GetMacroScriptValues turns it into the null literal for NUMERIC and "" for TEXT.
            macroDataTypes.Add("WF_PARENT_PROCESS_INST_ID", "NUMERIC");
            macroValues.Add("WF_PARENT_ACTIVITY_INST_ID", hasParent ? DataAccess.GetInt32FieldValue(actionInfo, "R_ID_PARENTACTIVITY_INST", -1) : (object)null);
            macroDataTypes.Add("WF_PARENT_ACTIVITY_INST_ID", "NUMERIC");
            macroValues.Add("WF_PARENT_PROCESS_NAME", hasParent ? DataAccess.GetStringFieldValue(actionInfo, "PARENT_PROCESS_NAME", string.Empty) : (object)null);
            macroDataTypes.Add("WF_PARENT_PROCESS_NAME", "TEXT");
            macroValues.Add("WF_PARENT_PROCESS_VERSION", hasParent ? DataAccess.GetInt32FieldValue(actionInfo, "PARENT_PROCESS_VERSION", -1) : (object)null);
            macroDataTypes.Add("WF_PARENT_PROCESS_VERSION", "NUMERIC");

            //Users
            int requesterId = DataAccess.GetInt32FieldValue(actionInfo, "R_ID_USER_REQUESTER", -1);
            // Two different requesters: R_ID_USER_REQUESTER is taken from the process instance and
            // feeds REQUESTER, while the unprefixed ID_USER_REQUESTER is taken from the activity
            // instance and feeds INITIATOR.
            int initiatorId = DataAccess.GetInt32FieldValue(actionInfo, "ID_USER_REQUESTER", -1);
            int userId;
            int assigneeId;

            // In context mode the connected user is the assignee, and USER becomes the delegated
            // user when delegation mode is on. Otherwise USER is the connected user and the
            // assignee comes from the activity instance row.
            if (isContextMode)
            {
                userId = connectedUser.IsDelegationMode ? connectedUser.DelegatedUserId : connectedUser.UserId;
                assigneeId = connectedUser.UserId;
            }
            else
            {
                userId = connectedUser.UserId;
                assigneeId = DataAccess.GetInt32FieldValue(actionInfo, "ID_USER_ASSIGNEE", -1);
            }

            // Each role name becomes the middle of a macro name: role ASSIGNEE with a field key X
            // gives WF_ASSIGNEE_X.
            Dictionary<string, int> macroUserIds = new Dictionary<string, int>
            {
                { "USER", userId },
                { "REQUESTER", requesterId },
                { "INITIATOR", initiatorId },
                { "ASSIGNEE", assigneeId }
            };

            // Several roles often point to the same person; the cache limits this load to one
            // GetUser query per distinct id.
            Dictionary<int, DataRow> userCache = new Dictionary<int, DataRow>();

            foreach (string userMacroName in macroUserIds.Keys)
            {
                int macroUserId = macroUserIds[userMacroName];

                // -1 is the default for a missing id. Such a role gets no macros at all, so its
                // tags stay as text in ReplaceMacros and become the null literal in scripts.
                if (macroUserId == -1)
                {
                    continue;
                }

                DataRow userInfo;

                // Caching user info
                if (userCache.ContainsKey(macroUserId))
                {
                    trace.TraceInformation($"User cache hit for user id {macroUserId}");
                    userInfo = userCache[macroUserId];
                }
                else
                {
                    // GetUser throws when the id has no USERS row. That aborts the whole load with
                    // isMacroValuesLoaded still false, so the next access starts over.
                    userInfo = GetUser(macroUserId);
                    userCache.Add(macroUserId, userInfo);
                }

                // Each key of UserMacroFields serves both as the macro suffix and as the column
                // read from the user row, which GetUser selects under the same names.
                foreach (string userMacroSuffixName in MacroDefinitionsManager.UserMacroFields.Keys)
                {
                    string macroName = "WF_" + userMacroName + "_" + userMacroSuffixName;
                    macroValues.Add(macroName, DataAccess.GetStringFieldValue(userInfo, userMacroSuffixName, string.Empty));
                    macroDataTypes.Add(macroName, "TEXT");
                }
            }

            // Without app settings, loading ends here, but the loaded flag must still be set, or
            // every access would rebuild the dictionaries.
            if (settings.EngineMacroAppSettings == null)
            {
                isMacroValuesLoaded = true;
                return;
            }

            // Each app-setting key K becomes the text macro WF_APP_SETTING_K, holding the
            // setting's value.
            foreach (string key in settings.EngineMacroAppSettings.Keys)
            {
                string macroName = "WF_APP_SETTING_" + key;
                macroValues.Add(macroName, settings.EngineMacroAppSettings[key]);
                macroDataTypes.Add(macroName, "TEXT");
            }

            // Set last, so that a failure anywhere above leaves the flag false and the load is
            // retried on the next access.
            isMacroValuesLoaded = true;
        }

        /// <summary>
        /// Replaces the DalviVio macros in a text with their values.
        /// </summary>
        /// <param name="text">The text to process.</param>
        /// <returns>The text with macros replaced.</returns>
        public string ReplaceMacros(string text)
        {
            // Plain text substitution: unlike the script path, values are not turned into literals
            // of any language.
            TraceMethod trace = GetTrace(
                methodName: "ReplaceMacros",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(text), text) }
                });
            trace.TraceEnter();

            // Null throws; text without tags comes back unchanged.
            if (text == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(text));
                trace.TraceThrow(exception);
                throw exception;
            }

            // the macro syntax is : '<WF_...>'
            Regex regMacros = new Regex(MacroRegExPattern, RegexOptions.IgnoreCase);

            // the replacement
            foreach (Match match in regMacros.Matches(text))
            {
                // The matches were taken from the original text before the loop began, so
                // reassigning text inside the loop does not change the set being walked.
                object macroValue;
                string macroDataType;

                // Unknown tags are left as they are. A known tag is replaced everywhere with
                // Convert.ToString of its value: null and DBNull give empty text, and dates use
                // the thread culture with no time-zone conversion, unlike GetMacroDisplayValues.
                if (TryGetMacroValue(match.Value, out macroValue, out macroDataType))
                {
                    text = text.Replace(match.Value, Convert.ToString(macroValue));
                }
            }

            trace.TraceReturnValue(text);
            return text;
        }

        /// <summary>
        /// Gets the value associated with a specified macro.
        /// </summary>
        /// <param name="tag">The macro tag.</param>
        /// <param name="macroValue">The macro associated value.</param>
        /// <param name="macroDataType">The macro data type.</param>
        /// <returns>Returns true if the macro exists; otherwise, returns false.</returns>
        public bool TryGetMacroValue(string tag, out object macroValue, out string macroDataType)
        {
            // The out parameters are logged as null, because they have no value on entry.
            TraceMethod trace = GetTrace(
                methodName: "TryGetMacroValue",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>("tag", tag) },
                    { new KeyValuePair<string, object>("macroValue",null) },
                    { new KeyValuePair<string, object>(nameof(macroDataType), null) }
                });
            trace.TraceEnter();

            // Null throws, while an empty tag simply returns false. Both out values are reset to
            // null before any false return.
            if (tag == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(tag));
                trace.TraceThrow(exception);
                throw exception;
            }

            macroValue = null;
            macroDataType = null;

            if (string.IsNullOrEmpty(tag))
            {
                trace.TraceReturnValue(false);
                return false;
            }

            // Surrounding whitespace is trimmed and then the angle brackets are removed, so "
            // <WF_PROCESS_ID> " gives WF_PROCESS_ID. The dictionary lookup is case-sensitive, so a
            // tag in other casing is not found even though the tag patterns match it.
            string macroName = tag.Trim();

            if (!macroName.StartsWith("<") || !macroName.EndsWith(">"))
            {
                trace.TraceReturnValue(false);
                return false;
            }

            macroName = macroName.Substring(1, macroName.Length - 2);

            // The first lookup triggers the full load, including the database queries in GetAction
            // and GetUser.
            if (!isMacroValuesLoaded)
            {
                LoadMacroValues();
            }

            // An unknown name returns false and leaves both outputs null.
            if (!macroValues.ContainsKey(macroName))
            {
                trace.TraceReturnValue(false);
                return false;
            }

            macroValue = macroValues[macroName];
            macroDataType = macroDataTypes[macroName];

            trace.TraceReturnValue(true);
            return true;
        }

        /// <summary>
        /// Gets the User.
        /// </summary>
        /// <param name="userId">The User id.</param>
        /// <returns>The User row.</returns>
        private DataRow GetUser(int userId)
        {
            // Returns one USERS row with the columns LoadMacroValues turns into user macros.
            TraceMethod trace = GetTrace(
                methodName: "GetUser",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(userId), userId) }
                });
            trace.TraceEnter();

            // The column list is built from UserMacroFields, skipping keys that start with
            // MANAGER, which are filled from the joined manager row instead. Every other key is
            // read from U1, so each one must be a USERS column name.
            string query = "SELECT ";

            foreach (string macroName in MacroDefinitionsManager.UserMacroFields.Keys)
            {
                if (!macroName.StartsWith("MANAGER"))
                {
                    query += "U1." + macroName + ", ";
                }
            }

            // The manager columns are aliased to MANAGER, MANAGER_LASTNAME and MANAGER_FIRSTNAME.
            // The left join keeps the user when there is no manager, and those columns are then
            // null.
            query += "U2.USERNAME AS MANAGER, U2.LASTNAME AS MANAGER_LASTNAME, U2.FIRSTNAME AS MANAGER_FIRSTNAME " +
                     "FROM USERS U1 LEFT JOIN USERS U2 ON U1.ID_USER_MANAGER=U2.ID_USER WHERE U1.ID_USER=@ID_USER";

            string tableName = "USERS";
            // The user id goes in as the @ID_USER parameter.
            Hashtable paramTable = new Hashtable { { "@ID_USER", userId } };

            DataSet dataSet = myDataAccess.ExecuteQuery(query, paramTable, tableName);

            // No row means the id is unknown. The DataSet is disposed and the exception stops
            // LoadMacroValues.
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                dataSet.Dispose();
                InvalidOperationException exception = new InvalidOperationException("The user does not exist.");
                trace.TraceThrow(exception);
                throw exception;
            }

            DataRow user = dataSet.Tables[0].Rows[0];

            trace.TraceReturnValue(user);
            return user;
        }

        /// <summary>
        /// Reads the request data value associated with the specified list of request data names.
        /// </summary>
        /// <param name="dataNames">A List(Of string) which contains the list of request data names.</param>
        /// <returns>A DataSet which contains the request data values.</returns>
        private DataSet GetRequestDataValues(List<string> dataNames)
        {
            // Reads the stored values of the named process data for the current process instance.
            TraceMethod trace = GetTrace(
                methodName: "GetRequestDataValues",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(dataNames), dataNames) }
                });
            trace.TraceEnter();

            if (dataNames == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(dataNames));
                trace.TraceThrow(exception);
                throw exception;
            }
            
            // An empty list throws; ReplaceDataInExpressionWithRuntimeValues only calls this after
            // finding at least one tag.
            if (dataNames.Count == 0)
            {
                ArgumentException exception = new ArgumentException("requestDataNames must have at least one data name.");
                trace.TraceThrow(exception);
                throw exception;
            }

            Hashtable paramTable = new Hashtable { { "@processInstanceId", processInstanceId } };
            List<string> dataNameParameters = new List<string>();

            // Each name gets its own parameter. Three names give
            // "@dataName0,@dataName1,@dataName2" inside the IN list, so the name values never
            // enter the SQL text.
            for (int i = 0; i < dataNames.Count; i++)
            {
                string parameterName = "@dataName" + i;
                dataNameParameters.Add(parameterName);
                paramTable.Add(parameterName, dataNames[i]);
            }

            // Returns the values linked to this process instance whose data name is in the list.
            // Each row carries every value column plus the data set's type in ID_DATATYPE, which
            // drives the formatting in the caller.
            string query =
                "SELECT WFRELDATA.NAME,VALUE_TEXT,VALUE_DATETIME,VALUE_NUMERIC,VALUE_FILE_NAME," +
                    "VALUE_FILE_SIZE,VALUE_FILE_CONTENTTYPE,VALUE_FILE_DESCRIPTION,VALUE_FILE_ORIGINALPATH," +
                    "VALUE_FILE_DATELASTMODIFIED,WFDATASET.ID_DATATYPE " +
                    "FROM WFDATASET,WFDATASET_VALUE,WFPROCESS_INST_RELDATA,WFRELDATA " +
                    "WHERE WFDATASET.ID_DATASET=WFDATASET_VALUE.ID_DATASET " +
                    "AND WFDATASET.ID_DATASET=WFPROCESS_INST_RELDATA.ID_DATASET " +
                    "AND WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA " +
                    "AND WFDATASET_VALUE.ID_DATASET IN ( " +
                    "    SELECT ID_DATASET " +
                    "    FROM WFPROCESS_INST_RELDATA " +
                    "    WHERE ID_PROCESS_INST=@processInstanceId) " +
                    "AND WFPROCESS_INST_RELDATA.ID_PROCESS_INST=@processInstanceId " +
                    "AND WFRELDATA.NAME IN (" + string.Join(",", dataNameParameters) + ")" ;

            // The result table is named WFRELDATA; the caller reads it as Tables[0].
            DataSet requestDataValues = myDataAccess.ExecuteQuery(query, paramTable, "WFRELDATA");
            trace.TraceReturnValue(requestDataValues);

            return requestDataValues;
        }

        /// <summary>
        /// Gets the runtime script expression by processing macros and request data.
        /// Converts all values to there script counter part.
        /// </summary>
        /// <param name="expression">The script expression.</param>
        /// <param name="scriptLanguage">The script language to use.</param>
        /// <returns>The expression to process.</returns>
        private string GetRuntimeScriptExpression(string expression, string scriptLanguage)
        {
            // Works on the shared runtimeDataValues store, which stays empty between calls.
            TraceMethod trace = GetTrace(
                methodName: "GetRuntimeScriptExpression",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(expression), expression) },
                    { new KeyValuePair<string, object>(nameof(scriptLanguage), scriptLanguage) }
                });
            trace.TraceEnter();

            // Data tags are replaced first and macro tags second. Both steps leave placeholders
            // rather than values, so no inserted value is searched by a later pattern.
            string runtimeScriptExpression = ReplaceDataInExpressionWithRuntimeValues(expression, scriptLanguage);
            runtimeScriptExpression = ReplaceMacrosInExpressionWithRunTimeValues(runtimeScriptExpression, scriptLanguage);

            // this regex must be last, there is a bug with the regex replace when using inverted char like '<' and '>'
            Regex regMacros = new Regex(AllTagsRegexPattern, RegexOptions.IgnoreCase);

            // Supplies the null literal used for tags that are still unresolved.
            ScriptingEngine scriptingEngine = new ScriptingEngine(scriptLanguage);

            // Any tag still present becomes the null literal: unknown data, missing users or
            // unknown macros. A match containing a space is left alone, so in "a<b and c>d" the
            // span "<b and c>" survives as comparison operators, but a space-free "a<b>c" loses
            // "<b>".
            foreach (Match match in regMacros.Matches(runtimeScriptExpression))
            {
                if (match.Value != "<>" && !match.Value.Contains(" "))
                {
                    runtimeScriptExpression = runtimeScriptExpression.Replace(match.Value, scriptingEngine.GetNullLiteral());
                }
            }

            // The request data and macro values are put in place last, so no tag text inside them is processed.
            foreach (KeyValuePair<string, string> entry in runtimeDataValues)
            {
                // Each placeholder is unique, so replacing them in any order puts every value back
                // exactly where its tag stood.
                runtimeScriptExpression = runtimeScriptExpression.Replace(entry.Key, entry.Value);
            }

            // The store is emptied after each expression, so it only ever holds the values of the
            // expression being built.
            runtimeDataValues.Clear();

            trace.TraceReturnValue(runtimeScriptExpression);

            return runtimeScriptExpression;
        }

        /// <summary>
        /// Evaluates a DalviVio expression using the macros and the request data values.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="scriptLanguage">The scripting language to evaluate the expression.</param>
        /// <param name="result">The expression evaluation result.</param>
        /// <returns>True if the condition was evaluated; otherwise, false.</returns>
        public bool TryEvaluateCondition(string expression, string scriptLanguage, out bool result)
        {
            // Wraps GetRuntimeScriptExpression and the language's condition evaluator into one
            // call.
            TraceMethod trace = GetTrace(
                methodName: "TryEvaluateCondition",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(expression), expression) },
                    { new KeyValuePair<string, object>(nameof(scriptLanguage), scriptLanguage) },
                    { new KeyValuePair<string, object>(nameof(result),null) }
                });
            trace.TraceEnter();

            // scriptLanguage is not checked here; a null value is rejected by
            // ReplaceDataInExpressionWithRuntimeValues with ArgumentNullException.
            if (expression == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(expression));
                trace.TraceThrow(exception);
                throw exception;
            }

            // The macro and data lookups run here and may query the database on first use.
            string runtimeScriptExpression = GetRuntimeScriptExpression(expression, scriptLanguage);

            // A separate ScriptingEngine for the same language evaluates the prepared text.
            ScriptingEngine scriptingEngine = new ScriptingEngine(scriptLanguage);

            // Success and the boolean result both come from the scripting engine; this method adds
            // nothing to its outcome.
            bool success = scriptingEngine.TryEvaluateCondition(runtimeScriptExpression, out result);

            trace.TraceReturnValue(success);

            return success;
        }

        /// <summary>
        /// Evaluates a DalviVio expression using macros and request data values.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="scriptLanguage">The scripting language to evaluate the expression.</param>
        /// <param name="result">The expression evaluation result.</param>
        /// <returns>True if the expression was evaluated; otherwise, false.</returns>
        public bool TryEvaluateExpression(string expression, string scriptLanguage, out object result)
        {
            // Same preparation as TryEvaluateCondition, but the result can be any object the
            // script yields.
            TraceMethod trace = GetTrace(
                methodName: "TryEvaluateExpression",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(expression), expression) },
                    { new KeyValuePair<string, object>(nameof(scriptLanguage), scriptLanguage) },
                    { new KeyValuePair<string, object>(nameof(result), null) }
                });
            trace.TraceEnter();

            // Only the expression is checked here, as in TryEvaluateCondition.
            if (expression == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(expression));
                trace.TraceThrow(exception);
                throw exception;
            }

            // Tags are resolved exactly as for conditions, so both entry points see the same
            // values.
            string runtimeScriptExpression = GetRuntimeScriptExpression(expression, scriptLanguage);

            ScriptingEngine scriptingEngine = new ScriptingEngine(scriptLanguage);

            // The evaluation result is passed back untouched as an object.
            bool success = scriptingEngine.TryEvaluateExpression(runtimeScriptExpression, out result);

            trace.TraceReturnValue(success);

            return success;
        }

        /// <summary>
        /// Replaces the process data tags with the values determined during execution.
        /// </summary>
        /// <param name="expression">The script expression.</param>
        /// <param name="scriptLanguage">The script language to use.</param>
        /// <returns>The expression with data tags replaced with runtime values.</returns>
        private string ReplaceDataInExpressionWithRuntimeValues(string expression, string scriptLanguage)
        {
            // First stage of GetRuntimeScriptExpression: swaps process-data tags for placeholders
            // of script literals.
            TraceMethod trace = GetTrace(
                methodName: "ReplaceDataInExpressionWithRuntimeValues",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(expression), expression) },
                    { new KeyValuePair<string, object>(nameof(scriptLanguage), scriptLanguage) }
                });
            trace.TraceEnter();

            // Both arguments are required; this is also where a null language is first rejected on
            // the evaluation path.
            if (expression == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(expression));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (scriptLanguage == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(scriptLanguage));
                trace.TraceThrow(exception);
                throw exception;
            }

            // this regex must be first because the sql execution can alter all data cast to string upon execution
            Regex regProcessData = new Regex(ProcessDataRegexPattern, RegexOptions.IgnoreCase);

            // The lookahead excludes tags starting with WF_ in any case, so macros are left for
            // the next stage.
            MatchCollection processDataMatches = regProcessData.Matches(expression);

            // With no data tags, the expression comes back unchanged and no query is run.
            if (processDataMatches.Count == 0)
            {
                trace.TraceInformation("No data tags found in the expression");
                trace.TraceReturnValue(expression);
                return expression;
            }

            List<string> dataNames = new List<string>();

            foreach (Match match in processDataMatches)
            {
                // Brackets are stripped and only the part before the first dot is kept, so
                // "<Doc.SIZE>" and "<Doc>" both give Doc.
                string dataName = match.Value.Replace("<", "").Replace(">", "");

                if (dataName.Contains("."))
                {
                    dataName = dataName.Split('.')[0];
                }

                // Names are kept distinct, in order of first appearance; they become the query
                // parameters.
                if (!dataNames.Contains(dataName))
                {
                    dataNames.Add(dataName);
                    trace.TraceInformation(dataName + " found in the expression");
                }
            }

            // The list has at least one name here, as GetRequestDataValues requires.
            DataSet requestDataValues = GetRequestDataValues(dataNames);

            // When the row count differs from the name count, each name without values is traced.
            // If nothing is found at all, the expression is returned unchanged, and its tags later
            // become the null literal.
            if (requestDataValues.Tables[0].Rows.Count != dataNames.Count)
            {
                List<string> namesFound = new List<string>();

                foreach (DataRow row in requestDataValues.Tables[0].Rows)
                {
                    namesFound.Add(DataAccess.GetStringFieldValue(row, "NAME"));
                }

                foreach (string dataName in dataNames)
                {
                    if (!namesFound.Contains(dataName))
                    {
                        trace.TraceInformation("The data name " + dataName + " in the expression have no request data values");
                    }
                }

                if (requestDataValues.Tables[0].Rows.Count == 0)
                {
                    requestDataValues.Dispose();
                    trace.TraceReturnValue(expression);
                    return expression;
                }
            }

            // replacement process
            string processExpression = expression;

            // One engine formats every value of this expression for the same language.
            var scriptingEngine = new ScriptingEngine(scriptLanguage);

            // Each row replaces its own tags, matched ignoring case against the row's data name.
            foreach (DataRow row in requestDataValues.Tables[0].Rows)
            {
                string name = DataAccess.GetStringFieldValue(row, "NAME");
                string dataType = DataAccess.GetStringFieldValue(row, "ID_DATATYPE");

                string scriptExpression = null;

                // For FILE data, the bare tag <Name> becomes the file size, formatted in invariant
                // culture, or the null literal when the size is null. This value is written
                // directly, not through a placeholder.
                if (dataType.Equals("FILE"))
                {
                    // replace the file data name
                    Regex regProcessFileData = new Regex(@"\x3C" + name + @"\x3E", RegexOptions.IgnoreCase);

                    if (regProcessFileData.IsMatch(processExpression))
                    {
                        processExpression =
                            regProcessFileData.Replace(
                                processExpression,
                                (DataAccess.GetFieldValue(row, "VALUE_FILE_SIZE") != null) ?
                                DataAccess.GetDoubleFieldValue(row, "VALUE_FILE_SIZE", 0d).ToString(CultureInfo.InvariantCulture) :
                                scriptingEngine.GetNullLiteral());
                    }

                    // replace the value for all properties
                    foreach (string property in "FILENAME,SIZE,CONTENTTYPE,DESCRIPTION,DATELASTMODIFIED".Split(','))
                    {
                        // Each property tag has the form <Name.PROPERTY> and is matched ignoring
                        // case, so "<Doc.filename>" is found too.
                        Regex regProcessFileProperty =
                            new Regex(
                                @"\x3C" + DataAccess.GetStringFieldValue(row, "NAME") + @"\." + property + @"\x3E",
                                RegexOptions.IgnoreCase);

                        if (regProcessFileProperty.IsMatch(processExpression))
                        {
                            switch (property)
                            {
                                // Empty or null text becomes "", and any other text becomes a
                                // string literal of the language; the same holds for CONTENTTYPE
                                // and DESCRIPTION.
                                case "FILENAME":
                                    scriptExpression =
                                        string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "VALUE_FILE_NAME")) ?
                                        "\"\"" : scriptingEngine.GetStringLiteral(DataAccess.GetStringFieldValue(row, "VALUE_FILE_NAME"));
                                    break;
                                // Uses the same invariant-culture size as the bare tag, e.g. 2048
                                // stays "2048".
                                case "SIZE":
                                    scriptExpression =
                                        (DataAccess.GetFieldValue(row, "VALUE_FILE_SIZE") == null) ?
                                        scriptingEngine.GetNullLiteral() :
                                        DataAccess.GetDoubleFieldValue(row, "VALUE_FILE_SIZE", 0d).ToString(CultureInfo.InvariantCulture);
                                    break;
                                case "CONTENTTYPE":
                                    scriptExpression =
                                        string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "VALUE_FILE_CONTENTTYPE")) ?
                                        "\"\"" : scriptingEngine.GetStringLiteral(DataAccess.GetStringFieldValue(row, "VALUE_FILE_CONTENTTYPE"));
                                    break;
                                case "DESCRIPTION":
                                    scriptExpression =
                                        string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "VALUE_FILE_DESCRIPTION")) ?
                                        "\"\"" : scriptingEngine.GetStringLiteral(DataAccess.GetStringFieldValue(row, "VALUE_FILE_DESCRIPTION"));
                                    break;
                                // A null date becomes the null literal; otherwise the engine's
                                // date expression is used.
                                case "DATELASTMODIFIED":
                                    scriptExpression =
                                        (DataAccess.GetFieldValue(row, "VALUE_FILE_DATELASTMODIFIED") == null) ?
                                        scriptingEngine.GetNullLiteral() :
                                        scriptingEngine.GetDateTimeExpression(DataAccess.GetDateTimeFieldValue(row, "VALUE_FILE_DATELASTMODIFIED", DateTime.MinValue));
                                    break;
                            }

                            if (scriptExpression == null)
                            {
                                trace.TraceError("The request file data " + name + " script value is null");
                            }
                            else
                            {
                                // The property value goes through a placeholder, so its text is
                                // not reached by the later macro and all-tags passes.
                                processExpression = regProcessFileProperty.Replace(processExpression, GetRuntimeDataPlaceholder(scriptExpression));
                            }
                        }
                    }
                }
                else
                {
                    // Non-file values must be TEXT, NUMERIC or DATETIME; any other type stops the
                    // whole expression with InvalidOperationException.
                    switch (dataType)
                    {
                        case "TEXT":
                            string text = DataAccess.GetStringFieldValue(row, "VALUE_TEXT");
                            scriptExpression =
                                string.IsNullOrEmpty(text) ?
                                "\"\"" : scriptingEngine.GetStringLiteral(text);
                            break;
                        // A null number gives the null literal; otherwise invariant culture keeps
                        // a dot as decimal separator, e.g. 3.75 gives "3.75".
                        case "NUMERIC":
                            object numeric = DataAccess.GetFieldValue(row, "VALUE_NUMERIC");
                            scriptExpression =
                                (numeric == null) ?
                                scriptingEngine.GetNullLiteral() :
                                Convert.ToString(numeric, CultureInfo.InvariantCulture);
                            break;
                        // Dates become the engine's date expression unless the column is null.
                        case "DATETIME":
                            scriptExpression =
                            (DataAccess.GetFieldValue(row, "VALUE_DATETIME") == null) ?
                             scriptingEngine.GetNullLiteral() :
                             scriptingEngine.GetDateTimeExpression(DataAccess.GetDateTimeFieldValue(row, "VALUE_DATETIME", DateTime.MinValue));
                            break;
                        default:
                            InvalidOperationException exception = new InvalidOperationException("The data type is not valid.");
                            trace.TraceThrow(exception);
                            throw exception;
                    }

                    if (scriptExpression == null)
                    {
                        trace.TraceError("The request data " + name + " script value is null");
                        continue;
                    }

                    // Only the bare tag <Name> is replaced for non-file data. A dotted tag such as
                    // <Name.X> stays and later becomes the null literal, since it holds no space.
                    Regex regProcessDataName = new Regex(@"\x3C" + name + @"\x3E", RegexOptions.IgnoreCase);
                    processExpression = regProcessDataName.Replace(processExpression, GetRuntimeDataPlaceholder(scriptExpression));
                }
            }

            trace.TraceReturnValue(processExpression);
            return processExpression;
        }

        /// <summary>
        /// Replaces the macro with their values.
        /// </summary>
        /// <param name="expression">The script expression.</param>
        /// <param name="scriptLanguage">The script language to use.</param>
        /// <returns>The expression with the macros replaced with runtime values.</returns>
        private string ReplaceMacrosInExpressionWithRunTimeValues(string expression, string scriptLanguage)
        {
            // Second stage of GetRuntimeScriptExpression: swaps WF_ macro tags for placeholders of
            // script literals.
            TraceMethod trace = GetTrace(
                methodName: "ReplaceMacrosInExpressionWithRunTimeValues",
                parameters: new List<KeyValuePair<string, object>>
                {
                    { new KeyValuePair<string, object>(nameof(expression), expression) },
                    { new KeyValuePair<string, object>(nameof(scriptLanguage), scriptLanguage) }
                });
            trace.TraceEnter();

            if (expression == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(expression));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (scriptLanguage == null)
            {
                ArgumentNullException exception = new ArgumentNullException(nameof(scriptLanguage));
                trace.TraceThrow(exception);
                throw exception;
            }

            string macroExpression = expression;

            // the expression to evaluate
            // the process runtime values
            Regex regProcessMacros = new Regex(MacroRegExPattern, RegexOptions.IgnoreCase);

            // Matching runs on text whose data values are already placeholders, so macro-like text
            // inside data values is never seen.
            MatchCollection processMacroMatches = regProcessMacros.Matches(macroExpression);

            // With no macro tags, nothing is loaded and the text comes back as it is.
            if (processMacroMatches.Count == 0)
            {
                trace.TraceInformation("No macros found in the expression");
                trace.TraceReturnValue(macroExpression);
                return macroExpression;
            }

            // Only known macros appear in this table, one entry per distinct tag text; unknown
            // ones stay for the all-tags pass.
            var macroScriptValues = GetMacroScriptValues(processMacroMatches, scriptLanguage);

            // Each distinct macro tag is replaced once, with a value already formatted for the
            // target script language; the value itself is put in place last, like request data.
            foreach (DictionaryEntry entry in macroScriptValues)
            {
                macroExpression = macroExpression.Replace((string) entry.Key, GetRuntimeDataPlaceholder((string) entry.Value));
            }

            trace.TraceReturnValue(macroExpression);
            return macroExpression;
        }

        /// <summary>
        /// Stores a request data or macro script value and returns the placeholder that stands for it.
        /// </summary>
        /// <param name="scriptExpression">The request data or macro script value.</param>
        /// <returns>The placeholder text.</returns>
        private string GetRuntimeDataPlaceholder(string scriptExpression)
        {
            // The placeholder is a new GUID in 32-hex-digit form wrapped in U+0001 characters. It
            // holds no '<' or '>', so no tag pattern can match it, and each call yields a new key,
            // so Add does not collide.
            string placeholder = "\u0001" + Guid.NewGuid().ToString("N") + "\u0001";
            // The value waits here until GetRuntimeScriptExpression substitutes it and clears the
            // store.
            runtimeDataValues.Add(placeholder, scriptExpression);
            return placeholder;
        }

        /// <summary>
        /// Gets a new TraceMethod object.
        /// </summary>
        /// <param name="methodName">The method name.</param>
        /// <param name="parameters">Parameters for the given method.</param>
        /// <returns>A TraceMethod object for the specified method.</returns>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            // Every trace shares the class-wide trace source and carries this instance's id and
            // creation time.
            return new TraceMethod(myTraceSource, methodName, parameters, classInstanceId.ToString("N"), classInstanceCreatedAt);
        }
    }
}
