/*
 * Creates and deletes USERS rows directly, through a new DataAccess on the test database for each
 * call, for the security tests to sign in with.
 */
using System.Collections;
using Selnotec.My.Data;

namespace Selnotec.Tests.Security {
	/// <summary>Adds and removes the users the security tests sign in with.</summary>
	internal static class SecurityTestUsers {
		/// <summary>
		/// This user must already exist with an administrator profile, because the helper never
		/// creates it.
		/// </summary>
		public const string AdministratorUsername = "admin";

		public static DataAccess NewDataAccess() {
			return new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);
		}

		public static int Add(string username, string password) {
			DataAccess da = NewDataAccess();
			// The new id is MAX+1, with 0 as the fallback on an empty table, so the first user
			// gets 1 and two Adds in turn get consecutive ids.
			int userId = DataAccess.GetInt32FieldValue(da.ExecuteScalar("SELECT MAX(ID_USER) FROM USERS", new Hashtable()), 0) + 1;
			// The user goes into the lowest directory id, or 1 if there is none.
			int directoryId = DataAccess.GetInt32FieldValue(da.ExecuteScalar("SELECT MIN(ID_DIRECTORY) FROM DIRECTORY", new Hashtable()), 1);
			da.ExecuteNonQuery("INSERT INTO USERS (ID_USER, ID_DIRECTORY, USERNAME, PASSWORD, ACTIVE, ARCHIVE, CONN_ATTEMPTS) " +
				"VALUES (@ID_USER, @ID_DIRECTORY, @USERNAME, @PASSWORD, 'Y', 'N', 0)", new Hashtable {
				{ "@ID_USER", userId }, { "@ID_DIRECTORY", directoryId }, { "@USERNAME", username }, { "@PASSWORD", password }
			});
			return userId;
		}

		public static void Remove(int userId) {
			DataAccess da = NewDataAccess();
			Hashtable parameters = new Hashtable { { "@ID_USER", userId } };
			// Preferences are deleted first because they are rows keyed to the same user.
			da.ExecuteNonQuery("DELETE FROM USERS_PREFS WHERE ID_USER=@ID_USER", parameters);
			da.ExecuteNonQuery("DELETE FROM USERS WHERE ID_USER=@ID_USER", parameters);
		}
	}
}
