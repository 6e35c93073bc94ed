/*
 * Builds a static catalogue of workflow macros once per process and indexes it by code and by
 * category. The catalogue has fixed system, process, request, activity, activity-instance and
 * parent entries, one entry per user field for each of four actor categories, and one per
 * configured application setting. TryGetMacro resolves a tag written as "<CODE>" by stripping the
 * brackets and looking up the code; the four-argument overload also builds a localized
 * "category.field" label. GetMacroDataSet returns, for each category, a DataSet of each macro's
 * code, localized label and data type, leaving the value columns empty. Labels come from a
 * ResourceManager created on first need and shared through a static field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow.Engine
{
	public class MacroDefinitionsManager
	{
		private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.MacroDefinitionsManager");
		private readonly string classInstanceId;
		private readonly DateTime classInstanceCreatedAt;

		private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
		{
			return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
		}

		/// <summary>
		/// Every category listed here gets a key in GetMacroDataSet's result unless the actor
		/// filter drops it, even when it has no macros, as APP_SETTING does when no settings are
		/// configured.
		/// </summary>
		private static readonly IEnumerable<string> Categories = new List<string>{
			"SYSTEM",
			"PROCESS", 
			"REQUEST",
			"ACTIVITY",
			"ACTIVITY_INST",
			"PARENT",
			"USER",
			"ASSIGNEE",
			"REQUESTER",
			"INITIATOR",
			"APP_SETTING"
		};

		/// <summary>
		/// Macros in these categories are generated from UserMacroFields, and these are the only
		/// categories that GetMacroDataSet's actors argument can leave out.
		/// </summary>
		private static readonly IEnumerable<string> ActorCategories = new List<string>{
			"USER",
			"ASSIGNEE",
			"REQUESTER",
			"INITIATOR"
		};

		/// <summary>
		/// Maps a user field suffix to the resource key for its label. LoadMacros crosses each
		/// field with each actor: "EMAIL" with "ASSIGNEE" gives code "WF_ASSIGNEE_EMAIL", labelled
		/// by "MacroEmail". Changes made after the catalogue is loaded have no effect on it.
		/// </summary>
		public static readonly Dictionary<string, string> UserMacroFields = new Dictionary<string, string>{
			{"LASTNAME", "MacroLastname"},
			{"FIRSTNAME", "MacroFirstname"},
			{"USERNAME", "MacroUsername"},
			{"EMAIL", "MacroEmail"},
			{"PHONE", "MacroPhone"},
			{"MOBILE", "MacroMobile"},
			{"PAGER", "MacroPager"},
			{"FAX", "MacroFax"},
			{"OFFICE", "MacroOffice"},
			{"DEPARTMENT", "MacroDepartment"},
			{"COMPANY", "MacroCompany"},
			{"JOBTITLE", "MacroFunction"},
			{"MANAGER", "MacroManager"},
			{"MANAGER_LASTNAME", "MacroManagerLastname"},
			{"MANAGER_FIRSTNAME", "MacroManagerFirstname"},
			{"INITIALS", "MacroInitials"},
			{"PERSONALTITLE", "MacroTitle"},
			{"EMPLOYEENUMBER", "MacroEmployeeNumber"},
			{"EMPLOYEETYPE", "MacroEmployeeType"},
			{"POSTALADDRESS", "MacroPostalAddress"},
			{"POSTALCODE", "MacroZipCode"},
			{"CITY", "MacroCity"},
			{"STATE", "MacroStateArea"},
			{"COUNTRY", "MacroCountry"},
			{"OBJECTSID", "MacroSystemIdentifier"},
			{"EXTATT_1", "MacroExtendedAttribute1"},
			{"EXTATT_2", "MacroExtendedAttribute2"},
			{"EXTATT_3", "MacroExtendedAttribute3"},
			{"EXTATT_4", "MacroExtendedAttribute4"},
			{"EXTATT_5", "MacroExtendedAttribute5"}
		};

		/// <summary>
		/// Guards only the one-time load of the static catalogue in the constructor.
		/// </summary>
		private static readonly object locker = new object();

		/// <summary>
		/// Used by LoadMacros for application-setting macros (only in the instance that does the
		/// load) and by GetLabel to create the shared ResourceManager.
		/// </summary>
		private readonly Settings settings;

		/// <summary>
		/// Static and created by whichever instance first needs a label, so later instances reuse
		/// it with that first instance's settings.
		/// </summary>
		private static ResourceManager resourceManager;

		/// <summary>
		/// Null until the first load; the constructor uses this null check under the lock as its
		/// load-once test.
		/// </summary>
		private static List<MacroDefinition> Macros { get; set; }
		private static Dictionary<string, List<MacroDefinition>> MacrosByCategory { get; set; }
		/// <summary>
		/// Code to definition; keys are unique because LoadMacros adds them with Add, which throws
		/// on a duplicate.
		/// </summary>
		private static Dictionary<string, MacroDefinition> MacrosByCode { get; set; }

		public MacroDefinitionsManager(Settings settings)
		{
			var guid = Guid.NewGuid();
			classInstanceId = guid.ToString("N");
			classInstanceCreatedAt = DateTime.Now;
			var trace = GetTrace(
				methodName: "MacroDefinitionsManager",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("settings", settings) }
			);
			trace.TraceEnter();

			this.settings = settings;

			// The catalogue and the lock are both static, so only one instance loads it, and no
			// other instance sees it half built. Only the first instance's settings decide which
			// application-setting macros exist.
			lock (locker)
			{
				if (Macros == null)
				{
					LoadMacros();
				}
			}

			trace.TraceReturn();
		}

		/// <summary>
		/// Delegates to the shared ResourceManager, which returns the key itself when it finds no
		/// label for it.
		/// </summary>
		private string GetLabel(string culture, string key)
		{
			var trace = GetTrace(
				methodName: "GetLabel",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("culture", culture), new KeyValuePair<string, object>("key", key) }
			);
			trace.TraceEnter();

			if (culture == null)
			{
				var ex = new ArgumentNullException("culture");
				trace.TraceThrow(ex);
				throw ex;
			}

			if (key == null)
			{
				var ex = new ArgumentNullException("key");
				trace.TraceThrow(ex);
				throw ex;
			}

			if (resourceManager == null)
			{
				resourceManager = new ResourceManager(settings);
			}

			var result = resourceManager.GetLabel(culture, key);
			trace.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Returns one DataSet per category, keyed by category name, with language used as the
		/// label culture. With actors null, every category is present. Otherwise any actor category
		/// not named is left out entirely, while non-actor categories stay. For example, actors =
		/// {"USER"} drops ASSIGNEE, REQUESTER and INITIATOR from the result.
		/// </summary>
		public Dictionary<string, DataSet> GetMacroDataSet(string language, string[] actors = null)
		{
			var trace = GetTrace(
				methodName: "GetMacroDataSet",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("language", language) }
			);
			trace.TraceEnter();

			var result = new Dictionary<string, DataSet>();

			// A single-table schema shared by every category. VALUE_TEXT, VALUE_NUMERIC and
			// VALUE_DATETIME are never filled here.
			var dataSetSchemaTemplate = new DataSet();
			dataSetSchemaTemplate.Tables.Add("TABLE1");
			dataSetSchemaTemplate.Tables[0].Columns.Add("CODE", typeof(System.String));
			dataSetSchemaTemplate.Tables[0].Columns.Add("LABEL", typeof(System.String));
			dataSetSchemaTemplate.Tables[0].Columns.Add("DATATYPE", typeof(System.String));
			dataSetSchemaTemplate.Tables[0].Columns.Add("VALUE_TEXT", typeof(System.String));
			dataSetSchemaTemplate.Tables[0].Columns.Add("VALUE_NUMERIC", typeof(System.Decimal));
			dataSetSchemaTemplate.Tables[0].Columns.Add("VALUE_DATETIME", typeof(System.DateTime));

			foreach (var category in Categories)
			{
				// DataSet.Clone copies the schema without rows, so each category gets its own
				// empty table.
				var ds = dataSetSchemaTemplate.Clone();
				// A category with no macros still falls through to result.Add and appears with an
				// empty table.
				if (MacrosByCategory.ContainsKey(category))
				{
					if (ActorCategories.Contains(category))
					{
						// The continue also skips result.Add, so a filtered actor category has no
						// key in the result at all.
						if (actors != null && !actors.Contains(category))
						{
							continue;
						}
					}
					foreach (var macro in MacrosByCategory[category])
					{
						var row = ds.Tables[0].NewRow();
						row["CODE"] = macro.Code;
						// The label here is only the field label, without the category prefix that
						// the four-argument TryGetMacro adds.
						row["LABEL"] = GetLabel(language, macro.ResourceKey);
						row["DATATYPE"] = macro.DataType;
						ds.Tables[0].Rows.Add(row);
					}
				}

				result.Add(category, ds);
			}

			trace.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Runs only from the constructor, under locker, while Macros is null. It builds the full
		/// list first (fixed entries, then actor entries, then application settings) and only then
		/// fills both indexes. Several macros share a resource key, such as "MacroIdentifier"
		/// across PROCESS, REQUEST, ACTIVITY and ACTIVITY_INST; the category prefix added by
		/// TryGetMacro tells them apart.
		/// </summary>
		private void LoadMacros()
		{
			var trace = GetTrace(methodName: "LoadMacros");
			trace.TraceEnter();

			Macros = new List<MacroDefinition>
			{
				new MacroDefinition("WF_SYSTEM_DATE", "MacroDate", "DATETIME", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_DATETIME", "MacroDateTime", "DATETIME", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_TIME", "MacroTime", "DATETIME", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_YEAR", "MacroYear", "NUMERIC", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_MONTH", "MacroMonth", "NUMERIC", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_DAY", "MacroDay", "NUMERIC", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_LANGUAGE", "MacroLanguage", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_NULL", "MacroNull", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_GUID", "MacroGuid", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_APPLICATION_BASE_URL", "MacroApplicationBaseUrl", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_APPLICATION_URL", "MacroApplicationUrl", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_APPLICATION_PORTAL_SCRIPT_URL", "MacroApplicationPortalScriptUrl", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_APPLICATION_CONFIG_PATH", "MacroApplicationConfigPath", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_APPLICATION_DATA_PATH", "MacroApplicationDataPath", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_DEFAULT_SENDER", "MacroDefaultSender", "TEXT", "SYSTEM"),
				new MacroDefinition("WF_SYSTEM_DEFAULT_REPLYTO", "MacroDefaultReplyTo", "TEXT", "SYSTEM"),

				new MacroDefinition("WF_PROCESS_ID", "MacroIdentifier", "NUMERIC", "PROCESS"),
				new MacroDefinition("WF_PROCESS_NAME", "MacroName", "TEXT", "PROCESS"),
				new MacroDefinition("WF_PROCESS_DESC", "MacroDescription", "TEXT", "PROCESS"),
				new MacroDefinition("WF_PROCESS_STATUS", "MacroStatus", "TEXT", "PROCESS"),
				new MacroDefinition("WF_PROCESS_FORM_URL", "MacroFormUrl", "TEXT", "PROCESS"),
				new MacroDefinition("WF_PROCESS_VERSION", "MacroVersion", "NUMERIC", "PROCESS"),

				new MacroDefinition("WF_PROCESS_INST_ID", "MacroIdentifier", "NUMERIC", "REQUEST"),
				new MacroDefinition("WF_PROCESS_INST_RELATIVE_ID", "MacroRelativeIdentifier", "NUMERIC", "REQUEST"),
				new MacroDefinition("WF_PROCESS_INST_MONTH_RELATIVE_ID", "MacroMonthRelativeIdentifier", "NUMERIC", "REQUEST"),
				new MacroDefinition("WF_PROCESS_INST_YEAR_RELATIVE_ID", "MacroYearRelativeIdentifier", "NUMERIC", "REQUEST"),
				new MacroDefinition("WF_PROCESS_INST_NAME", "MacroName", "TEXT", "REQUEST"),
				new MacroDefinition("WF_PROCESS_INST_CREATION_DATETIME", "MacroCreationDate", "DATETIME", "REQUEST"),
				new MacroDefinition("WF_PROCESS_INST_LIMIT_DATETIME", "MacroDeadline", "DATETIME", "REQUEST"),

				new MacroDefinition("WF_ACTIVITY_ID", "MacroIdentifier", "NUMERIC", "ACTIVITY"),
				new MacroDefinition("WF_ACTIVITY_NAME", "MacroName", "TEXT", "ACTIVITY"),
				new MacroDefinition("WF_ACTIVITY_DESC", "MacroDescription", "TEXT", "ACTIVITY"),
				new MacroDefinition("WF_PARTICIPANT_NAME", "MacroParticipantName", "TEXT", "ACTIVITY"),

				new MacroDefinition("WF_ACTIVITY_INST_ID", "MacroIdentifier", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_NAME", "MacroName", "TEXT", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_CREATION_DATETIME", "MacroCreationDate", "DATETIME", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_LIMIT_DATETIME", "MacroDeadline", "DATETIME", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_PREOVERDUE_DAYS", "MacroPreOverdueDays", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_PREOVERDUE_HOURS", "MacroPreOverdueHours", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_PREOVERDUE_MINUTES", "MacroPreOverdueMinutes", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_PREOVERDUE_SECONDS", "MacroPreOverdueSeconds", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_OVERDUE_DAYS", "MacroOverdueDays", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_OVERDUE_HOURS", "MacroOverdueHours", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_OVERDUE_MINUTES", "MacroOverdueMinutes", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_OVERDUE_SECONDS", "MacroOverdueSeconds", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_COUNT", "MacroCount", "NUMERIC", "ACTIVITY_INST"),
				new MacroDefinition("WF_ACTIVITY_INST_DIRECT_LOOP_COUNT", "MacroDirectLoopCount", "NUMERIC", "ACTIVITY_INST"),

				new MacroDefinition("WF_PARENT_PROCESS_INST_ID", "MacroRequestId", "NUMERIC", "PARENT"),
				new MacroDefinition("WF_PARENT_ACTIVITY_INST_ID", "MacroCurrentActionId", "NUMERIC", "PARENT"),
				new MacroDefinition("WF_PARENT_PROCESS_NAME", "MacroProcessName", "TEXT", "PARENT"),
				new MacroDefinition("WF_PARENT_PROCESS_VERSION", "MacroProcessVersion", "NUMERIC", "PARENT")
			};

			// Cross product with the actor as the outer loop: 4 actors times 30 fields gives 120
			// TEXT macros, from "WF_USER_LASTNAME" through "WF_INITIATOR_EXTATT_5".
			Macros.AddRange(ActorCategories.SelectMany(actor => UserMacroFields.Keys, (actor, field) => new MacroDefinition(code: "WF_" + actor + "_" + field, resourceKey: Convert.ToString(UserMacroFields[field]), dataType: "TEXT", category: actor)));

			// settings must be non-null here, because it is dereferenced without a check.
			if (settings.EngineMacroAppSettings != null)
			{
				foreach (string key in settings.EngineMacroAppSettings.Keys)
				{
					// The setting key serves as both the code suffix and the resource key, so key
					// "Foo" gives "WF_APP_SETTING_Foo". Its label falls back to "Foo" when no
					// resource has that key.
					Macros.Add(new MacroDefinition("WF_APP_SETTING_" + key, key, "TEXT", "APP_SETTING"));
				}
			}

			// Add throws on a duplicate code, so every generated code must be unique.
			MacrosByCode = new Dictionary<string, MacroDefinition>();
			MacrosByCategory = new Dictionary<string, List<MacroDefinition>>();
			foreach (var macro in Macros)
			{
				MacrosByCode.Add(macro.Code, macro);
				// Each category list keeps the macros in the order they appear in the catalogue,
				// which is the row order GetMacroDataSet uses.
				if (!MacrosByCategory.ContainsKey(macro.Category))
				{
					MacrosByCategory.Add(macro.Category, new List<MacroDefinition>());
				}
				MacrosByCategory[macro.Category].Add(macro);
			}

			trace.TraceReturn();
		}

		/// <summary>
		/// Null throws, and an empty string or a tag without angle brackets returns false. The
		/// lookup is exact and case-sensitive: " &lt;WF_SYSTEM_DATE&gt; " succeeds, while
		/// "&lt;wf_system_date&gt;" and "WF_SYSTEM_DATE" fail.
		/// </summary>
		public bool TryGetMacro(string tag, out MacroDefinition macroDefinition)
		{
			var trace = GetTrace(
				methodName: "TryGetMacro",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("tag", tag), new KeyValuePair<string, object>("macroDefinition", null) }
			);
			trace.TraceEnter();

			if (tag == null)
			{
				var ex = new ArgumentNullException("tag");
				trace.TraceThrow(ex);
				throw ex;
			}
			macroDefinition = null;

			// After the null check, this only catches "". A whitespace-only tag continues and
			// fails in TryParseMacroCode.
			if (String.IsNullOrEmpty(tag))
			{
				trace.TraceReturnValue(false);
				return false;
			}

			string code;
			if (!TryParseMacroCode(tag, out code))
			{
				trace.TraceReturnValue(false);
				return false;
			}

			if (!MacrosByCode.ContainsKey(code))
			{
				trace.TraceReturnValue(false);
				return false;
			}

			macroDefinition = MacrosByCode[code];

			trace.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Both outputs stay null when it returns false. On success, the label is the category
		/// label, a dot, then the field label. For WF_ASSIGNEE_EMAIL that is GetLabel(language,
		/// "MacroAssignedUser") + "." + GetLabel(language, "MacroEmail").
		/// </summary>
		public bool TryGetMacro(string tag, string language, out string macroDataType, out string macroLabel)
		{
			var trace = GetTrace(
				methodName: "TryGetMacro",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("tag", tag), new KeyValuePair<string, object>("language", language), new KeyValuePair<string, object>("macroDataType", null), new KeyValuePair<string, object>("macroLabel", null) }
			);
			trace.TraceEnter();

			if (tag == null)
			{
				var ex = new ArgumentNullException("tag");
				trace.TraceThrow(ex);
				throw ex;
			}
			if (language == null)
			{
				var ex = new ArgumentNullException("language");
				trace.TraceThrow(ex);
				throw ex;
			}

			macroDataType = null;
			macroLabel = null;

			MacroDefinition macroDefinition;
			if (!TryGetMacro(tag, out macroDefinition))
			{
				trace.TraceReturnValue(false);
				return false;
			}

			string macroCategoryLabel = null;
			// Every category that LoadMacros creates has a case here. An unmatched category would
			// leave null, which concatenates as empty and gives ".label".
			switch (macroDefinition.Category)
			{
				case "SYSTEM":
					macroCategoryLabel = GetLabel(language, "MacroSystem");
					break;
				case "PROCESS":
					macroCategoryLabel = GetLabel(language, "MacroProcess");
					break;
				case "REQUEST":
					macroCategoryLabel = GetLabel(language, "MacroRequest");
					break;
				case "ACTIVITY":
					macroCategoryLabel = GetLabel(language, "MacroAction");
					break;
				case "ACTIVITY_INST":
					macroCategoryLabel = GetLabel(language, "MacroCurrentAction");
					break;
				case "REQUESTER":
					macroCategoryLabel = GetLabel(language, "MacroRequester");
					break;
				case "INITIATOR":
					macroCategoryLabel = GetLabel(language, "MacroInitiator");
					break;
				case "USER":
					macroCategoryLabel = GetLabel(language, "MacroCurrentUser");
					break;
				case "ASSIGNEE":
					macroCategoryLabel = GetLabel(language, "MacroAssignedUser");
					break;
				case "PARENT":
					macroCategoryLabel = GetLabel(language, "MacroParent");
					break;
				case "APP_SETTING":
					macroCategoryLabel = GetLabel(language, "MacroAppSettings");
					break;
			}

			macroLabel = macroCategoryLabel + "." + GetLabel(language, macroDefinition.ResourceKey);
			macroDataType = macroDefinition.DataType;

			trace.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Trims outer whitespace and requires a leading "&lt;" and a trailing "&gt;". Space inside
		/// the brackets is kept, so "&lt; WF_X &gt;" yields " WF_X ", which matches no code.
		/// </summary>
		private bool TryParseMacroCode(string tag, out string code)
		{
			var trace = GetTrace(
				methodName: "TryParseMacroCode",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("tag", tag), new KeyValuePair<string, object>("code", null) }
			);
			trace.TraceEnter();

			if (tag == null)
			{
				var ex = new ArgumentNullException("tag");
				trace.TraceThrow(ex);
				throw ex;
			}

			code = null;

			var trimmedTag = tag.Trim();
			if (!trimmedTag.StartsWith("<") || !trimmedTag.EndsWith(">"))
			{
				trace.TraceReturnValue(false);
				return false;
			}

			// Length is at least 2 here, since one character cannot be both "<" and ">". "<>"
			// yields an empty code, which is not in the catalogue.
			code = trimmedTag.Substring(1, trimmedTag.Length - 2);

			trace.TraceReturnValue(true);
			return true;
		}

	}
}
