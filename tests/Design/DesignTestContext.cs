/*
 * Builds shared fixtures for design tests: a throwaway site folder whose web.config names the test
 * database, the Settings read from it, and rows for a new group, a user and that user's
 * membership. It then creates a global participant mapped to user 1 and the new group, and a
 * process folder managed by that participant. The steps must run in this order, because the
 * participant needs the group id and Settings and the folder needs the participant id. A random
 * suffix keeps the names from colliding with earlier runs.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.Design {
	/// <summary>
	/// The seeded administrator, engine settings read from a small web.config, a group holding a new user,
	/// a global participant mapped to the administrator and that group, and a process folder it manages.
	/// </summary>
	internal class DesignTestContext {
		public readonly DataAccess Db = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);
		public readonly WorkflowUserIdentity Admin = new WorkflowUserIdentity(1, TestDatabase.ProviderName, TestDatabase.ConnectionString);
		/// <summary>
		/// A unique folder per instance keeps parallel or repeated contexts apart.
		/// </summary>
		public readonly string SitePath = Path.Combine(Path.GetTempPath(), "selnotec-design-" + Guid.NewGuid().ToString("N"));
		public readonly int FolderId, ManagersId, GroupId, MemberId;
		public readonly Settings Settings;

		public DesignTestContext() {
			// App_Data is created before web.config points ApplicationDataPath at it.
			Directory.CreateDirectory(Path.Combine(SitePath, "App_Data"));
			File.WriteAllText(Path.Combine(SitePath, "web.config"),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n<connectionStrings><add name=\"MainDbSource\" connectionString=\"" + TestDatabase.ConnectionString +
				"\" providerName=\"" + TestDatabase.ProviderName + "\" /></connectionStrings>\n<appSettings>\n<add key=\"ApplicationDataPath\" value=\"" +
				Path.Combine(SitePath, "App_Data") + "\" />\n<add key=\"ApplicationUrl\" value=\"http://localhost/wfgen\" />\n</appSettings>\n</configuration>\n");
			Settings = new Settings(Path.Combine(SitePath, "web.config"));

			// Eight uppercase hex characters are shared by every name created below.
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			// Ids are taken before any insert, since NextId reads the current maximum.
			GroupId = NextId("GROUPS", "ID_GROUP");
			MemberId = NextId("USERS", "ID_USER");
			Insert("GROUPS", ("ID_GROUP", GroupId), ("GROUPNAME", "DESIGNERS_" + suffix), ("ID_DIRECTORY", 1));
			Insert("USERS", ("ID_USER", MemberId), ("USERNAME", "designer_" + suffix), ("FIRSTNAME", "Design"), ("LASTNAME", "Member"), ("ACTIVE", "Y"), ("ARCHIVE", "N"), ("ID_DIRECTORY", 1));
			Insert("USERS_GROUPS", ("ID_USER", MemberId), ("ID_GROUP", GroupId));
			ManagersId = new ParticipantsManager(Db).CreateGlobalParticipant(new Hashtable { { "name", "DESIGN_MANAGERS_" + suffix }, { "description", "Design managers" }, { "type", "ROLE" } },
				Admin, new[] { 1 }, new[] { GroupId }, null, null, Settings);
			FolderId = new ProcessFoldersManager(Db).CreateProcessFolder(new Hashtable { { "name", "DESIGN_" + suffix }, { "description", "Design tests" }, { "managerId", ManagersId } }, Admin, false);
		}

		/// <summary>
		/// MAX plus 1, where an empty table's NULL reads as 0 and gives 1. The id is not reserved,
		/// so it must be inserted before NextId is called again for the same table.
		/// </summary>
		public int NextId(string table, string column) => DataAccess.GetInt32FieldValue(Db.ExecuteScalar($"SELECT MAX({column}) FROM {table}", new Hashtable()), 0) + 1;

		/// <summary>
		/// Column names and "@" parameters are written in the same tuple order. Table and column
		/// names go into the SQL text, while values are passed as parameters.
		/// </summary>
		public void Insert(string table, params (string Column, object Value)[] values) {
			var parameters = new Hashtable();
			foreach (var value in values) parameters["@" + value.Column] = value.Value;
			Db.ExecuteNonQuery($"INSERT INTO {table} ({string.Join(", ", values.Select(v => v.Column))}) VALUES ({string.Join(", ", values.Select(v => "@" + v.Column))})", parameters);
		}
	}
}
