/*
 * Tests creating, updating and deleting users and groups through the directory manager, and the
 * rules that decide whether a user may be deleted, directly against the test database. CreateUser
 * and CreateGroup wrap the business-logic creators with fixed arguments in directory 1. Four of
 * the five tests remove what they create in finally. The deletion tests insert participants with
 * negative ids straight into WFPARTICIPANT and WFPARTICIPANT_MAPTO to make a participant depend on
 * a user or group.
 */
using System.Collections;
using System.Data;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;

namespace Selnotec.Tests.Directories {
	[TestFixture]
	public class DirectoriesManagerTests {
		private DirectoriesManager manager;

		[SetUp]
		public void SetUp() {
			// A new manager is built before every test.
			manager = new DirectoriesManager(TestDatabase.ProviderName, TestDatabase.ConnectionString);
		}

		private int CreateUser(string username) {
			// Creates the user through the business-logic path in directory 1 and returns the new
			// user's id.
			return manager.CreateUserWithBusinessLogic(new Hashtable { { "UserName", username }, { "LastName", "Tester" }, { "FirstName", "Dir" }, { "Email", username + "@example.com" }, { "Password", "Tester-pass1" }, { "DirectoryId", 1 } }, 1, "en-US", 9, 0, "V5");
		}

		private int CreateGroup(string name, string query) {
			// Plain groups pass a null query; the virtual-group tests pass a USERNAME filter here.
			return manager.CreateGroupWithBusinessLogic(new Hashtable { { "Name", name }, { "DirectoryId", 1 }, { "DataSourceQuery", query } }, false, true);
		}

		[Test]
		public void UsersGroupsAndMembershipsAreCreatedUpdatedAndDeleted() {
			int userId = CreateUser("dirtest.member");
			int groupId = CreateGroup("DirTestGroup", null);

			// The update is addressed by username; the stored LASTNAME must become Renamed.
			manager.UpdateUserWithBusinessLogic("dirtest.member", new Hashtable { { "LastName", "Renamed" } }, 0, "");
			Assert.That(DataAccess.GetStringFieldValue(manager.GetUser(userId).Tables["USERS"].Rows[0], "LASTNAME"), Is.EqualTo("Renamed"));

			// Adding the user makes the group count 1, and removing the same user brings it back
			// to 0.
			manager.AddUsersToGroup(new Hashtable { { "groupId", groupId }, { "userIds", new[] { userId } } }, null, false);
			Assert.That(manager.CountGroupUsers(groupId), Is.EqualTo(1));
			manager.RemoveUsersFromGroup(new Hashtable { { "groupId", groupId }, { "userIds", new[] { userId } } }, null, false);
			Assert.That(manager.CountGroupUsers(groupId), Is.EqualTo(0));

			manager.DeleteUserWithBusinessLogic("dirtest.member");
			manager.DeleteGroupWithBusinessLogic(new Hashtable { { "groupId", groupId } });
			Assert.That(manager.UserExists("dirtest.member"), Is.False);
			// A deleted group must no longer be found, which GetGroupId reports as -1.
			Assert.That(manager.GetGroupId("DirTestGroup", 1), Is.EqualTo(-1));
		}

		[Test]
		public void VirtualGroupMembersComeFromItsQuery() {
			int kept = CreateUser("dirtest.virtual1");
			int other = CreateUser("dirtest.virtual2");
			string query = "USERNAME = 'dirtest.virtual1'";
			int groupId = CreateGroup("DirTestVirtual", query);
			try {
				// Members come from UpdateVirtualGroup running the filter, not from creating the
				// group; only dirtest.virtual1 may end up a member although both users exist.
				manager.UpdateVirtualGroup(1, groupId, query);
				DataSet members = manager.GetUsers(groupId);
				Assert.That(members.Tables["USERS"].Rows.Count, Is.EqualTo(1));
				Assert.That(DataAccess.GetInt32FieldValue(members.Tables["USERS"].Rows[0], "ID_USER"), Is.EqualTo(kept));
			} finally {
				manager.DeleteGroupWithBusinessLogic(new Hashtable { { "groupId", groupId } });
				manager.DeleteUserWithBusinessLogic("dirtest.virtual1");
				manager.DeleteUserWithBusinessLogic("dirtest.virtual2");
			}
		}

		[Test]
		public void VirtualGroupKeepsItsMembersWhenItsQueryFails() {
			string query = "USERNAME = 'dirtest.virtual3'";
			CreateUser("dirtest.virtual3");
			int groupId = CreateGroup("DirTestVirtualKept", query);
			try {
				manager.UpdateVirtualGroup(1, groupId, query);
				// A filter on a missing column must throw, and the member found by the earlier
				// refresh must still be counted.
				Assert.That(() => manager.UpdateVirtualGroup(1, groupId, "NO_SUCH_COLUMN = 1"), Throws.Exception);
				Assert.That(manager.CountGroupUsers(groupId), Is.EqualTo(1));
			} finally {
				manager.DeleteGroupWithBusinessLogic(new Hashtable { { "groupId", groupId } });
				manager.DeleteUserWithBusinessLogic("dirtest.virtual3");
			}
		}

		[Test]
		public void LastUserOfAParticipantIsKeptAndOthersAreDeleted() {
			int required = CreateUser("dirtest.required");
			int free = CreateUser("dirtest.free");
			Hashtable parameters = new Hashtable { { "@ID_USER", required } };
			// Participant -9 is mapped directly to the required user, so that user is the
			// participant's last user.
			manager.InnerDataAccess.ExecuteNonQuery("INSERT INTO WFPARTICIPANT (ID_PARTICIPANT, NAME) VALUES (-9, 'DirTestParticipant')", parameters);
			manager.InnerDataAccess.ExecuteNonQuery("INSERT INTO WFPARTICIPANT_MAPTO (ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_USER) VALUES (-9, 1, 'USERS', @ID_USER)", parameters);
			try {
				WorkflowDirectoryDeletionRules rules = new WorkflowDirectoryDeletionRules(manager);
				// The mapped user must be kept and reported as None, while the unmapped user is
				// reported as Delete and removed.
				Assert.That(manager.TryToDeleteUser(required, rules), Is.EqualTo(DirectoryDeletionLevels.None));
				Assert.That(manager.TryToDeleteUser(free, rules), Is.EqualTo(DirectoryDeletionLevels.Delete));
				Assert.That(manager.UserExists("dirtest.required"), Is.True);
				Assert.That(manager.UserExists("dirtest.free"), Is.False);
				// While a participant still depends on one of its users, directory 1 must not be
				// deletable by the base rules.
				Assert.That(new BaseDirectoryDeletionRules(manager).IsDirectoryDeletionAllowed(1), Is.False);
			} finally {
				manager.InnerDataAccess.ExecuteNonQuery("DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT = -9", new Hashtable());
				manager.InnerDataAccess.ExecuteNonQuery("DELETE FROM WFPARTICIPANT WHERE ID_PARTICIPANT = -9", new Hashtable());
				// Only dirtest.required is deleted here, because TryToDeleteUser has already
				// removed dirtest.free.
				manager.DeleteUserWithBusinessLogic("dirtest.required");
			}
		}

		[Test]
		public void LastMemberOfAGroupUsedByTwoParticipantsIsKept() {
			int member = CreateUser("dirtest.groupmember");
			int groupId = CreateGroup("DirTestMappedGroup", null);
			manager.AddUsersToGroup(new Hashtable { { "groupId", groupId }, { "userIds", new[] { member } } }, null, false);
			Hashtable parameters = new Hashtable { { "@ID_GROUP", groupId } };
			// Participants -8 and -7 are both mapped to the same group, whose only member is the
			// user.
			manager.InnerDataAccess.ExecuteNonQuery("INSERT INTO WFPARTICIPANT (ID_PARTICIPANT, NAME) VALUES (-8, 'DirTestFirst'), (-7, 'DirTestSecond')", parameters);
			manager.InnerDataAccess.ExecuteNonQuery("INSERT INTO WFPARTICIPANT_MAPTO (ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_GROUP) VALUES (-8, 1, 'GROUPS', @ID_GROUP), (-7, 1, 'GROUPS', @ID_GROUP)", parameters);
			try {
				// The group's only member must be kept and reported as None.
				Assert.That(manager.TryToDeleteUser(member, new WorkflowDirectoryDeletionRules(manager)), Is.EqualTo(DirectoryDeletionLevels.None));
				Assert.That(manager.UserExists("dirtest.groupmember"), Is.True);
			} finally {
				manager.InnerDataAccess.ExecuteNonQuery("DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT IN (-8, -7)", new Hashtable());
				manager.InnerDataAccess.ExecuteNonQuery("DELETE FROM WFPARTICIPANT WHERE ID_PARTICIPANT IN (-8, -7)", new Hashtable());
				manager.RemoveUsersFromGroup(new Hashtable { { "groupId", groupId }, { "userIds", new[] { member } } }, null, false);
				manager.DeleteGroupWithBusinessLogic(new Hashtable { { "groupId", groupId } });
				// The user is deleted only if it still exists, since a failed expectation may
				// already have removed it.
				if (manager.UserExists("dirtest.groupmember")) manager.DeleteUserWithBusinessLogic("dirtest.groupmember");
			}
		}
	}
}
