/*
 * Builds a throwaway workflow process in the test database and a site folder around it, so engine
 * tests run on real rows and files. Load takes each new id as the table's highest id plus one,
 * then inserts the users, the process, its participants, the ASSEMBLY application, two process
 * data, three activities with their parameters and transitions. Only after that does it write the
 * site and read Settings from the site's web.config. Every row goes through Insert as a
 * parameterized statement. Load must run before Data, Param or any field except Db and SitePath is
 * used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;

namespace Selnotec.Tests.Engine {
	/// <summary>
	/// A small process loaded in the test database, and a site folder (web.config, labels, the site's mail
	/// templates, pickup folder) the engine's settings are read from.
	/// SUBMIT (requester) -> COMPUTE (ASSEMBLY application) when the JavaScript condition holds, else -> REVIEW;
	/// COMPUTE -> REVIEW. REVIEW goes to the reviewer, notifies the assignee and tells when overdue.
	/// </summary>
	internal class EngineTestProcess {
		public const int Submit = 1, Compute = 2, Review = 3;
		public readonly DataAccess Db = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);
		public readonly string SitePath = Path.Combine(Path.GetTempPath(), "selnotec-engine-" + Guid.NewGuid().ToString("N"));
		public string PickupPath => Path.Combine(SitePath, "pickup");
		/// <summary>
		/// These stay zero until Load fills them. ReviewerId is UserId + 1 and is free because
		/// UserId is already one past the highest ID_USER: a highest of 41 gives 42 and 43.
		/// </summary>
		public int ProcessId, UserId, ReviewerId, ApplicationId, AmountId, SizeId;
		public Settings Settings;

		public void Load() {
			ProcessId = NextId("WFPROCESS", "ID_PROCESS") + 1000;
			UserId = NextId("USERS", "ID_USER");
			ReviewerId = UserId + 1;
			ApplicationId = NextId("WFAPPLICATION", "ID_APPLICATION");
			int participantId = NextId("WFPARTICIPANT", "ID_PARTICIPANT");
			string name = "ENGINE_TEST_" + ProcessId;

			foreach (int id in new[] { UserId, ReviewerId }) {
				Insert("USERS", ("ID_USER", id), ("ID_DIRECTORY", 1), ("USERNAME", "engine_" + id), ("FIRSTNAME", "Engine"), ("LASTNAME", "User " + id),
					("EMAIL", $"engine{id}@example.test"), ("ACTIVE", "Y"), ("ARCHIVE", "N"), ("LANGUAGE", "en"));
			}
			Insert("WFPROCESS", ("ID_PROCESS", ProcessId), ("NAME", name), ("DESCRIPTION", "Engine test"), ("VERSION", 1), ("ID_PROCESS_STATUS", "ACTIVE"),
				("ACCESSLEVEL", "PRIVATE"), ("DATE_CREATION", DateTime.UtcNow), ("DATE_UPDATE", DateTime.UtcNow));
			foreach (var participant in new[] { (participantId, UserId, "REQUESTER"), (participantId + 1, ReviewerId, "ACTOR") }) {
				Insert("WFPARTICIPANT", ("ID_PARTICIPANT", participant.Item1), ("NAME", participant.Item3), ("ID_PROCESS", ProcessId), ("ID_PARTICIPANT_TYPE", "HUMAN"), ("GLOBAL_SCOPE", "N"));
				Insert("WFPARTICIPANT_MAPTO", ("ID_PARTICIPANT", participant.Item1), ("NUM_MAPTO", 1), ("MAPTO", "USER"), ("ID_USER", participant.Item2));
				Insert("WFPROCESS_PARTICIPANT", ("ID_PROCESS", ProcessId), ("ID_PARTICIPANT", participant.Item1), ("ID_PARTICIPANT_ROLE", participant.Item3));
			}
			// The application names this test assembly's file and EngineTestApplication.Classify
			// as COMPUTE's code. Classify returns LARGE above 1000, MEDIUM above 200 and null
			// otherwise.
			Insert("WFAPPLICATION", ("ID_APPLICATION", ApplicationId), ("NAME", "CLASSIFY_" + ApplicationId), ("ID_APP_TYPE", "ASSEMBLY"),
				("ASSEMBLY", typeof(EngineTestApplication).Assembly.Location), ("CLASS", typeof(EngineTestApplication).FullName), ("WEBMETHOD", "Classify"), ("ACTIVE", "Y"));
			// Each Data call inserts its row before returning, so SIZE gets the id after AMOUNT's.
			AmountId = Data("AMOUNT", "NUMERIC");
			SizeId = Data("SIZE", "TEXT");
			Activity(Submit, "SUBMIT", "MANUAL", "PUSH_AUTO_INITIATOR", participantId, null, "N");
			Activity(Compute, "COMPUTE", "APPLICATION", "PUSH_AUTO_SYSTEM", null, ApplicationId, "N");
			Activity(Review, "REVIEW", "MANUAL", "PUSH_AUTO_HUMAN", participantId + 1, null, "Y");
			// COMPUTE reads AMOUNT into its IN parameter and writes its OUT result into SIZE.
			Param(Compute, "amount", "IN", AmountId);
			Param(Compute, "size", "OUT", SizeId);
			// An amount of 50 fails the condition and takes the OTHERWISE transition straight to
			// REVIEW. An amount of 5000 passes and goes through COMPUTE, which stores LARGE in
			// SIZE.
			Transition(1, Submit, Compute, "CONDITION", "<AMOUNT> > 100");
			Transition(2, Submit, Review, "OTHERWISE", null);
			Transition(3, Compute, Review, null, null);

			// WriteSite needs UserId for the allowed-users setting, and Settings reads the
			// web.config that WriteSite writes, so these two calls come last and in this order.
			WriteSite();
			Settings = new Settings(Path.Combine(SitePath, "web.config"));
		}

		/// <summary>
		/// Table and column go into the SQL text as given. The result is the highest id plus one,
		/// so a highest ID_RELDATA of 7 gives 8.
		/// </summary>
		private int NextId(string table, string column) => DataAccess.GetInt32FieldValue(Db.ExecuteScalar($"SELECT MAX({column}) FROM {table}", new Hashtable()), 0) + 1;

		/// <summary>Adds a data of the process and returns its id.</summary>
		public int Data(string name, string dataType) {
			int id = NextId("WFRELDATA", "ID_RELDATA");
			Insert("WFRELDATA", ("ID_RELDATA", id), ("ID_PROCESS", ProcessId), ("NAME", name), ("ID_DATATYPE", dataType));
			Insert("WFPROCESS_RELDATA", ("ID_PROCESS", ProcessId), ("ID_RELDATA", id));
			return id;
		}

		/// <summary>
		/// Casting to object before ?? turns a null int? into a null reference, so a missing
		/// participant or application is sent as DBNull.Value. NOTIFY_TODO and NOTIFY_DELAY both
		/// take notify, which is Y only for REVIEW.
		/// </summary>
		private void Activity(int id, string name, string type, string assignType, int? participantId, int? applicationId, string notify) {
			Insert("WFACTIVITY", ("ID_PROCESS", ProcessId), ("ID_ACTIVITY", id), ("NAME", name), ("DESCRIPTION", name.ToLowerInvariant()), ("ID_ACTIVITY_TYPE", type),
				("ID_PARTICIPANT", (object)participantId ?? DBNull.Value), ("ID_APPLICATION", (object)applicationId ?? DBNull.Value),
				("ID_ASSIGN_TYPE", assignType), ("NOTIFY_TODO", notify), ("NOTIFY_DELAY", notify), ("DISP_ORDER", id));
		}

		public void Param(int activityId, string name, string direction, int reldataId) {
			Insert("WFACTIVITY_PARAM", ("ID_PROCESS", ProcessId), ("ID_ACTIVITY", activityId), ("PARAM", name), ("DIRECTION", direction), ("MAPTO", "RELDATA"), ("ID_RELDATA", reldataId));
		}

		/// <summary>
		/// CONDITION_LANG is JS on every transition, even one with no condition.
		/// </summary>
		private void Transition(int id, int from, int to, string type, string condition) {
			Insert("WFPROCESS_TRANSITION", ("ID_PROCESS", ProcessId), ("ID_TRANSITION", id), ("ID_PROCESS_FROM", ProcessId), ("ID_ACTIVITY_FROM", from),
				("ID_PROCESS_TO", ProcessId), ("ID_ACTIVITY_TO", to), ("ID_CONDITION_TYPE", (object)type ?? DBNull.Value),
				("CONDITION", (object)condition ?? DBNull.Value), ("CONDITION_LANG", "JS"));
		}

		/// <summary>
		/// The column list and the @-placeholders are built from the same array in the same order,
		/// so each value lands in its column.
		/// </summary>
		private void Insert(string table, params (string Column, object Value)[] values) {
			var parameters = new Hashtable();
			foreach (var value in values) parameters["@" + value.Column] = value.Value;
			Db.ExecuteNonQuery($"INSERT INTO {table} ({string.Join(", ", values.Select(v => v.Column))}) VALUES ({string.Join(", ", values.Select(v => "@" + v.Column))})", parameters);
		}

		private void WriteSite() {
			string dataPath = Path.Combine(SitePath, "App_Data");
			Directory.CreateDirectory(Path.Combine(dataPath, "Templates", "Emails", "EN"));
			Directory.CreateDirectory(Path.Combine(SitePath, "App_GlobalResources"));
			// With PickupDirectory delivery, sent mails are written here as files, which the tests
			// count.
			Directory.CreateDirectory(PickupPath);
			// Templates and labels are copied from the source tree two folders above the test
			// directory, so that tree must sit beside the build output.
			foreach (string template in Directory.GetFiles(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "web", "App_Data", "Templates", "Emails", "EN")))
				File.Copy(template, Path.Combine(dataPath, "Templates", "Emails", "EN", Path.GetFileName(template)));
			string labels = Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "Selnotec.Workflow.Engine", "src", "Resource.resx");
			File.Copy(labels, Path.Combine(SitePath, "App_GlobalResources", "Selnotec.Workflow.Engine.resx"));
			var settings = new Dictionary<string, string> {
				{ "ApplicationUrl", "http://localhost/wfgen" }, { "ApplicationDataPath", dataPath },
				{ "ApplicationSmtpDeliveryMethod", "PickupDirectory" }, { "ApplicationSmtpPickupDirectory", PickupPath },
				{ "EngineNotificationEnabled", "Y" }, { "EngineNotificationAllowSelfNotify", "Y" },
				{ "EngineNotificationDefaultSender", "engine@example.test" }, { "EngineNotificationDefaultLanguage", "en-US" },
				{ "ProcessesRuntimeWebServiceAllowedUsers", "engine_" + UserId }
			};
			File.WriteAllText(Path.Combine(SitePath, "web.config"),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n<connectionStrings><add name=\"MainDbSource\" connectionString=\"" + TestDatabase.ConnectionString +
				"\" providerName=\"" + TestDatabase.ProviderName + "\" /></connectionStrings>\n<appSettings>\n" +
				string.Concat(settings.Select(s => $"<add key=\"{s.Key}\" value=\"{s.Value}\" />\n")) + "</appSettings>\n</configuration>\n");
		}
	}
}
