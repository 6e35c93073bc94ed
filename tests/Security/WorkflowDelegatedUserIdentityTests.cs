/*
 * Checks that a delegated identity sees only the participants named in its delegation. The setup
 * adds a delegator and a delegate, maps the delegator to two participants with high fixed ids, and
 * adds one delegation row that gives the delegate the first of them. The teardown deletes the
 * delegation, then the mappings, then both users.
 */
using System;
using System.Collections;
using System.Linq;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.Security {
	[TestFixture]
	public class WorkflowDelegatedUserIdentityTests {
		/// <summary>
		/// Ids keeps only ids from DelegatedParticipant upward, which separates these two from any
		/// other participant of the delegator.
		/// </summary>
		private const int DelegatedParticipant = 990001;
		private const int OtherParticipant = 990002;
		private const int DelegationId = 990001;
		private int delegatorId;
		private int delegateId;

		[SetUp]
		public void AddDelegation() {
			delegatorId = SecurityTestUsers.Add("delegator_user", null);
			delegateId = SecurityTestUsers.Add("delegate_user", null);
			DataAccess da = SecurityTestUsers.NewDataAccess();
			foreach (int participantId in new[] { DelegatedParticipant, OtherParticipant }) {
				// NUM_MAPTO 1 with MAPTO 'USERS' maps each participant directly to the delegator
				// user.
				da.ExecuteNonQuery("INSERT INTO WFPARTICIPANT_MAPTO (ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_USER, COORDINATOR) VALUES (@ID_PARTICIPANT, 1, 'USERS', @ID_USER, 'N')",
					new Hashtable { { "@ID_PARTICIPANT", participantId }, { "@ID_USER", delegatorId } });
			}
			// The delegation covers process 1 and only DelegatedParticipant.
			da.ExecuteNonQuery("INSERT INTO WFDELEGATE (ID_DELEGATE, ID_USER, ID_USER_DELEGATE, ID_PROCESS, ID_PARTICIPANT) VALUES (@ID_DELEGATE, @ID_USER, @ID_USER_DELEGATE, 1, @ID_PARTICIPANT)",
				new Hashtable { { "@ID_DELEGATE", DelegationId }, { "@ID_USER", delegatorId }, { "@ID_USER_DELEGATE", delegateId }, { "@ID_PARTICIPANT", DelegatedParticipant } });
		}

		[TearDown]
		public void RemoveDelegation() {
			DataAccess da = SecurityTestUsers.NewDataAccess();
			// The rows that refer to the users are deleted before the users themselves.
			da.ExecuteNonQuery("DELETE FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE", new Hashtable { { "@ID_DELEGATE", DelegationId } });
			da.ExecuteNonQuery("DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", delegatorId } });
			SecurityTestUsers.Remove(delegatorId);
			SecurityTestUsers.Remove(delegateId);
		}

		private static int[] Ids(Hashtable table) {
			// The hashtable keys are objects, so they are converted to int, filtered and sorted;
			// this makes the comparison with an ordered array independent of hashtable order.
			// Example: keys {990002, 3, 990001} give [990001, 990002].
			return table.Keys.Cast<object>().Select(Convert.ToInt32).Where(id => id >= DelegatedParticipant).OrderBy(id => id).ToArray();
		}

		[Test]
		public void DelegatedIdentitySeesOnlyDelegatedParticipants() {
			WorkflowUserIdentity delegator = new WorkflowUserIdentity(delegatorId, TestDatabase.ProviderName, TestDatabase.ConnectionString);
			Assert.That(Ids(delegator.Participants), Is.EqualTo(new[] { DelegatedParticipant, OtherParticipant }));

			WorkflowDelegatedUserIdentity delegated = new WorkflowDelegatedUserIdentity(delegatorId, delegateId, TestDatabase.ProviderName, TestDatabase.ConnectionString);
			// With the same delegator, the delegated identity is expected to report the delegate's
			// id and to keep only the delegated participant.
			Assert.That(delegated.IsDelegationMode, Is.True);
			Assert.That(delegated.DelegatedUserId, Is.EqualTo(delegateId));
			Assert.That(Ids(delegated.Participants), Is.EqualTo(new[] { DelegatedParticipant }));
		}
	}
}
