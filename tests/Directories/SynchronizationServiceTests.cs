using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Selnotec.Directories.Synchronization.Connectors;
using Selnotec.Workflow.Directories;

namespace Selnotec.Tests.Directories {
	[TestFixture]
	public class SynchronizationServiceTests {
		/// <summary>The seeded text directory synchronized in test mode with detailed logs by the service's console mode; returns its log.</summary>
		private static string SynchronizeTextDirectory() {
			string root = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", ".."));
			string site = Path.Combine(Path.GetTempPath(), "selnotec-sync-" + Path.GetRandomFileName());
			Directory.CreateDirectory(site);
			File.WriteAllText(Path.Combine(site, "web.config"), "<?xml version=\"1.0\"?><configuration><connectionStrings><add name=\"MainDbSource\" connectionString=\"" + TestDatabase.ConnectionString + "\" providerName=\"" + TestDatabase.ProviderName + "\" /></connectionStrings>"
				+ "<appSettings><add key=\"ApplicationDataPath\" value=\"" + site + "\" /><add key=\"DirectorySynchronizationDetailedLogs\" value=\"Y\" /></appSettings></configuration>");

			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "web", "bin", "Selnotec.Directories.Win.Services.SynchronizationService.exe") + "\" /c /t /d:textdir \"/p:" + Path.Combine(site, "web.config") + "\"") { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true };
			using (Process process = Process.Start(start)) {
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.That(output, Does.Contain("Synchronize directory: TEXTDIR, test mode: Yes, completed."));
				Assert.That(process.ExitCode, Is.EqualTo(0));
			}

			return File.ReadAllText(Directory.GetFiles(Path.Combine(site, "LogFiles", "Dir", "Synchro"), "*_TEXTDIR.log").Single());
		}

		[Test]
		public void TextDirectoryTestRunLogsWhatItWouldCreateAndCommitsNothing() {
			string log = SynchronizeTextDirectory();
			Assert.That(log, Does.Contain("GROUP/ADDED").And.Contain(";Sales: Group=Sales"));
			Assert.That(log, Does.Contain("USER/ADDED").And.Contain(";jdoe: User=jdoe"));
			Assert.That(log, Does.Contain("The license file is missing, invalid or your trial period has expired."));
			Assert.That(new DirectoriesManager(TestDatabase.ProviderName, TestDatabase.ConnectionString).UserExists("jdoe"), Is.False);
		}

		[Test]
		public void LdapQueryKeepsItsOwnScopeAndGetsSubtreeOnlyWithoutOne() {
			Assert.That(LdapConnector.FormatLdapQuery("LDAP://dc1/DC=corp;(objectClass=user);cn,sn;onelevel"), Is.EqualTo("<LDAP://dc1/DC=corp>;(objectClass=user);cn,sn;onelevel;"));
			Assert.That(LdapConnector.FormatLdapQuery("<LDAP://dc1/DC=corp>;(objectClass=user);cn,sn"), Is.EqualTo("<LDAP://dc1/DC=corp>;(objectClass=user);cn,sn;subtree"));
		}

		[Test]
		public void UserMissingFromTheTextFileIsLoggedAsDeletedWithItsId() {
			DirectoriesManager manager = new DirectoriesManager(TestDatabase.ProviderName, TestDatabase.ConnectionString);
			Hashtable user = new Hashtable { { "@ID_USER", manager.GetNewUserIdentifier() } };
			manager.InnerDataAccess.ExecuteNonQuery("INSERT INTO USERS (ID_USER, USERNAME, ID_DIRECTORY, SYNCHRO, ACTIVE, ARCHIVE) VALUES (@ID_USER, 'textdir.gone', 2, 'Y', 'Y', 'N')", user);
			try {
				string log = SynchronizeTextDirectory();
				Assert.That(log, Does.Contain($"USER/DELETE;textdir.gone: User=textdir.gone (UserId={user["@ID_USER"]})"));
				Assert.That(log, Does.Not.Contain("USER/END WITH ERROR;Index"));
			} finally {
				manager.InnerDataAccess.ExecuteNonQuery("DELETE FROM USERS WHERE ID_USER=@ID_USER", user);
			}
		}
	}
}
