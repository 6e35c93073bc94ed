/*
 * Exercises three per-user runtime services against the shared test database: comments on a
 * request, favourite processes and saved list views. A fresh RuntimeTestData is built before each
 * test, and its Da data access is handed to each manager. The teardown deletes the requester's
 * favourites and view mappings before disposing it, so each test starts without the rows the
 * previous one added. The tests rely on fixed ids from RuntimeTestData (FirstRequest, ProcessId,
 * RequesterParticipant, TeamParticipant) and on its Requester, TeamMember and Outsider users.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using NUnit.Framework;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Tests.Runtime {
	[TestFixture]
	public class UserItemsTests {
		/// <summary>
		/// Rebuilt by the setup for every test and disposed by the teardown; supplies the users and
		/// the data access that all managers share.
		/// </summary>
		private RuntimeTestData data;

		[SetUp]
		public void AddRequests() { data = new RuntimeTestData(); }

		[TearDown]
		public void RemoveRequests() {
			// The deletes are keyed to the requester's id because the rows these tests add belong
			// to that user; they run through data before Dispose.
			data.Exec("DELETE FROM USERS_FAVORITES WHERE ID_USER_FAVORITE=@U", "@U", data.Requester);
			data.Exec("DELETE FROM USERS_VIEWS_MAPTO WHERE ID_USER=@U", "@U", data.Requester);
			data.Dispose();
		}

		[Test]
		public void CommentAddedThroughItsTableIsListedWithItsAuthor() {
			// The requester's participant is given RW comment permission first, so CanWriteComment
			// is expected to be true for the requester and false for the outsider.
			data.Exec("UPDATE WFPROCESS_PARTICIPANT SET COMMENTS_PERMISSIONS='RW' WHERE ID_PARTICIPANT=@ID", "@ID", RuntimeTestData.RequesterParticipant);
			var comments = new CommentsManager(data.Da);
			Assert.That(comments.CanWriteComment(RuntimeTestData.FirstRequest, data.Requester, 1), Is.True);
			Assert.That(comments.CanWriteComment(RuntimeTestData.FirstRequest, data.Outsider, 1), Is.False);

			foreach (string message in new[] { "first", "second" }) {
				// Comment(-1, -1) serves here as a blank data set that holds the comment table's
				// columns; the new row is added to it.
				DataSet comment = comments.Comment(-1, -1);
				DataRow row = comment.Tables["WFPROCESS_INST_COMMENT"].NewRow();
				row["ID_PROCESS_INST"] = RuntimeTestData.FirstRequest;
				// A new identifier is asked for on each pass, after the previous UpdateComment has
				// saved its row, so the two comments get different numbers; the later
				// DeleteComment of number 1 expects the first comment to have received 1.
				row["NUM_COMMENT"] = comments.CommentNewIdentifier(RuntimeTestData.FirstRequest);
				row["ID_USER_AUTHOR"] = data.Requester;
				row["DATE_POST"] = DateTime.UtcNow;
				row["MESSAGE"] = message;
				comment.Tables["WFPROCESS_INST_COMMENT"].Rows.Add(row);
				comments.UpdateComment(comment);
			}
			// Listing by NUM_COMMENT descending puts the second message in row 0. AUTHOR_FIRSTNAME
			// was never set on the inserted rows, so the listing is expected to supply it from the
			// author.
			DataTable listed = comments.Comments(RuntimeTestData.FirstRequest, "NUM_COMMENT", "DESC").Tables["WFPROCESS_INST_COMMENT"];
			Assert.That(listed.Rows.Count, Is.EqualTo(2));
			Assert.That(listed.Rows[0]["MESSAGE"], Is.EqualTo("second"));
			Assert.That(listed.Rows[0]["AUTHOR_FIRSTNAME"], Is.EqualTo("rt_requester"));
			// With two comments saved, deleting number 1 should leave a count of 1.
			comments.DeleteComment(RuntimeTestData.FirstRequest, 1);
			Assert.That(comments.CommentsCount(RuntimeTestData.FirstRequest), Is.EqualTo(1));
		}

		/// <summary>
		/// A favourite is saved, listed with the process description, refused a second time and
		/// then removed until the count is zero.
		/// </summary>
		[Test]
		public void FavouriteProcessSavedOnceAndRemoved() {
			var favorites = new FavoritesManager(data.Da);
			favorites.InsertFavorite(false, data.Requester, RuntimeTestData.ProcessId, 0, 0, string.Empty);
			Assert.That(favorites.IsFavoriteProcess(RuntimeTestData.ProcessId, data.Requester), Is.True);
			Assert.That(favorites.GetFavorites(data.Requester, false).Tables["FAVORITE"].Rows[0]["DESCRIPTION"], Is.EqualTo("Runtime test"));
			// Inserting the same favourite again must throw rather than add a duplicate row.
			Assert.Throws<FavoritesException>(() => favorites.InsertFavorite(false, data.Requester, RuntimeTestData.ProcessId, 0, 0, string.Empty));
			favorites.RemoveFavorite(false, data.Requester, RuntimeTestData.ProcessId, 0, 0);
			Assert.That(favorites.FavoritesCount(data.Requester), Is.EqualTo(0));
		}

		[Test]
		public void ViewSavedIsReadBackByItsOwnerAndItsParticipantsOnly() {
			var views = new ViewsListManager(data.Da);
			// SaveView returns the new view's number, which every later lookup uses; sharing the
			// view with TeamParticipant gives it one USERS_VIEWS_MAPTO row.
			int number = views.SaveView(data.Requester, "My view", "QUERY=MANAGE_INSTANCE_LIST", "{}", RuntimeTestData.ProcessId, true, true, new List<int> { RuntimeTestData.TeamParticipant });
			// The owner reads his own view with an empty participants table.
			DataSet view = views.GetViewInformation(data.Requester, number, data.Requester, false, false, false, new Hashtable());
			Assert.That(view.Tables["USERS_VIEWS"].Rows[0]["QUERY"], Is.EqualTo("QUERY=MANAGE_INSTANCE_LIST"));
			Assert.That(view.Tables["USERS_VIEWS_MAPTO"].Rows.Count, Is.EqualTo(1));
			// Access for other users depends on the participants table passed last. The team
			// member's identity is expected to reach the view through TeamParticipant, while the
			// outsider's must raise UnauthorizedAccessException.
			Assert.That(views.GetViewInformation(data.Requester, number, data.TeamMember, false, false, false, data.Identity(data.TeamMember).Participants).Tables["USERS_VIEWS"].Rows.Count, Is.EqualTo(1));
			Assert.Throws<UnauthorizedAccessException>(() => views.GetViewInformation(data.Requester, number, data.Outsider, false, false, false, data.Identity(data.Outsider).Participants));

			// This overload takes the existing view number and updates that view. The null query
			// is expected to leave the stored query unchanged, and the false flags are expected to
			// turn SHARED to 'N'.
			views.SaveView(data.Requester, number, "Renamed", null, null, RuntimeTestData.ProcessId, false, false, null, data.Requester);
			// The read-back skips the security check so the result depends only on what was saved.
			DataRow saved = views.GetViewInformationWithNoSecurityCheck(data.Requester, number, data.Requester).Tables["USERS_VIEWS"].Rows[0];
			Assert.That(new[] { saved["DESCRIPTION"], saved["QUERY"], saved["SHARED"] }, Is.EqualTo(new object[] { "Renamed", "QUERY=MANAGE_INSTANCE_LIST", "N" }));
		}
	}
}
