/*
 * Checks how UserIdentity finds a user by name or by id, strips domain prefixes, reads the
 * administrator flag and stores preferences. A user without a password is added before each test
 * and removed after it, and the ids come from SecurityTestUsers.Add.
 */
using System.Collections;
using NUnit.Framework;
using Selnotec.Security;

namespace Selnotec.Tests.Security {
	[TestFixture]
	public class UserIdentityTests {
		private int userId;

		[SetUp]
		public void AddUser() {
			userId = SecurityTestUsers.Add("identity_user", null);
		}

		[TearDown]
		public void RemoveUser() {
			SecurityTestUsers.Remove(userId);
		}

		[Test]
		public void UserIsFoundByNameWithoutDomainAndById() {
			// The enumerator lists the domains to strip. Because "corp" is among them,
			// CORP\Identity_User is expected to match identity_user, so both the prefix and the
			// name are compared without case.
			UserIdentity byName = new UserIdentity(@"CORP\Identity_User", TestDatabase.ProviderName, TestDatabase.ConnectionString, new[] { "other", "corp" }.GetEnumerator());
			Assert.That(byName.IsIdentified, Is.True);
			Assert.That(byName.UserId, Is.EqualTo(userId));
			Assert.That(byName.Username, Is.EqualTo("identity_user"));

			UserIdentity byId = new UserIdentity(userId, TestDatabase.ProviderName, TestDatabase.ConnectionString);
			Assert.That(byId.Username, Is.EqualTo("identity_user"));
			Assert.That(byId.Active, Is.True);

			// ELSEWHERE is not among the prefixes, so the name keeps its domain and matches
			// nobody.
			UserIdentity otherDomain = new UserIdentity(@"ELSEWHERE\identity_user", TestDatabase.ProviderName, TestDatabase.ConnectionString, new[] { "corp" }.GetEnumerator());
			Assert.That(otherDomain.IsIdentified, Is.False);
		}

		[Test]
		public void UnknownUserIsNotIdentified() {
			UserIdentity identity = new UserIdentity("nobody_here", TestDatabase.ProviderName, TestDatabase.ConnectionString, new[] { "" }.GetEnumerator());
			Assert.That(identity.IsIdentified, Is.False);
			// An unidentified user reports -1 as its id.
			Assert.That(identity.UserId, Is.EqualTo(-1));
		}

		[Test]
		public void AdministratorFlagComesFromTheProfile() {
			// A single empty string is the prefix list for names given without a domain.
			IEnumerator noPrefix = new[] { "" }.GetEnumerator();
			// admin must already be an administrator in the database; the newly added user must
			// not be one.
			Assert.That(new UserIdentity(SecurityTestUsers.AdministratorUsername, TestDatabase.ProviderName, TestDatabase.ConnectionString, noPrefix).IsAdministrator, Is.True);
			Assert.That(new UserIdentity(userId, TestDatabase.ProviderName, TestDatabase.ConnectionString).IsAdministrator, Is.False);
		}

		[Test]
		public void PreferencesAreWrittenAndReadBack() {
			UserIdentity.PreferencesCollection preferences = new UserIdentity.PreferencesCollection(SecurityTestUsers.NewDataAccess(), userId);
			Assert.That(preferences.Contains("LANGUAGE_PREF"), Is.False);
			preferences["LANGUAGE_PREF"] = "de-DE";
			// The second write to the same key replaces the first, so fr-CA is read back.
			preferences["LANGUAGE_PREF"] = "fr-CA";
			preferences["ID_TIMEZONE_PREF"] = "12";

			// A new identity loads its preferences from the database, so these checks show the
			// writes were stored and not only held in the collection.
			UserIdentity identity = new UserIdentity(userId, TestDatabase.ProviderName, TestDatabase.ConnectionString);
			Assert.That(identity.Preferences["LANGUAGE_PREF"], Is.EqualTo("fr-CA"));
			Assert.That(identity.Language, Is.EqualTo("fr-CA"));
			// LanguageCode is the part of fr-CA before the region, here fr; TimeZoneId comes from
			// the stored string "12".
			Assert.That(identity.LanguageCode, Is.EqualTo("fr"));
			Assert.That(identity.TimeZoneId, Is.EqualTo(12));

			// A removal through one collection is seen by the other, which reads the same user's
			// rows; a missing key reads as null.
			identity.Preferences.Remove("LANGUAGE_PREF");
			Assert.That(preferences.Contains("LANGUAGE_PREF"), Is.False);
			Assert.That(preferences["LANGUAGE_PREF"], Is.Null);
		}
	}
}
