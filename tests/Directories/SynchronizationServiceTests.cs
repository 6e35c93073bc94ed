/*
 * Starts the directory synchronization executable as a separate process, either once in console
 * mode or under mono-service for a timed run. Each run uses a fresh temporary site whose
 * web.config names the test database, and the tests check the console output, exit code and log
 * files written under that site. The text-directory tests check what a test-mode run logs for
 * added and deleted entries without creating them. The LDAP test calls the connector's query
 * formatter directly.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NUnit.Framework;
using Selnotec.Directories.Synchronization.Connectors;
using Selnotec.Workflow.Directories;

namespace Selnotec.Tests.Directories {
	[TestFixture]
	public class SynchronizationServiceTests {
		/// <summary>The seeded text directory synchronized in test mode with detailed logs by the service's console mode; returns its log.</summary>
		private static string SynchronizeTextDirectory() {
			// The executable lives in web/bin, two folders above the test output folder.
			string root = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", ".."));
			string site = WriteSite("");

			// Standard output is redirected so the completion line can be asserted.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "web", "bin", "Selnotec.Directories.Win.Services.SynchronizationService.exe") + "\" /c /t /d:textdir \"/p:" + Path.Combine(site, "web.config") + "\"") { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true };
			using (Process process = Process.Start(start)) {
				// Reading to the end before waiting keeps a full output pipe from blocking the
				// process before it exits.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.That(output, Does.Contain("Synchronize directory: TEXTDIR, test mode: Yes, completed."));
				Assert.That(process.ExitCode, Is.EqualTo(0));
			}

			// Single requires exactly one TEXTDIR log in the new site's folder.
			return File.ReadAllText(Directory.GetFiles(Path.Combine(site, "LogFiles", "Dir", "Synchro"), "*_TEXTDIR.log").Single());
		}

		/// <summary>A temporary site whose web.config names the test database, its own data folder, detailed logs and the given settings.</summary>
		private static string WriteSite(string settings) {
			// A random folder per call means each run starts with no log files.
			string site = Path.Combine(Path.GetTempPath(), "selnotec-sync-" + Path.GetRandomFileName());
			Directory.CreateDirectory(site);
			// The settings text is inserted as-is into appSettings.
			File.WriteAllText(Path.Combine(site, "web.config"), "<?xml version=\"1.0\"?><configuration><connectionStrings><add name=\"MainDbSource\" connectionString=\"" + TestDatabase.ConnectionString + "\" providerName=\"" + TestDatabase.ProviderName + "\" /></connectionStrings>"
				+ "<appSettings><add key=\"ApplicationDataPath\" value=\"" + site + "\" /><add key=\"DirectorySynchronizationDetailedLogs\" value=\"Y\" />" + settings + "</appSettings></configuration>");
			return site;
		}

		[Test]
		public void ServiceSynchronizesOnceInItsStartMinute() {
			// The timer ticks 3 seconds after the start, then 30 seconds after each run: started early in a minute, two ticks fall in it.
			if (DateTime.Now.Second > 15)
				Thread.Sleep((60 - DateTime.Now.Second) * 1000);
			// The start hour is read after any wait, so it names the minute in which the service
			// starts.
			string site = WriteSite("<add key=\"DirectorySynchronizationStartHour\" value=\"" + DateTime.Now.ToString("HH:mm") + "\" />");
			string bin = Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "web", "bin"), service = "Selnotec.Directories.Win.Services.SynchronizationService.exe";
			// mono-service reads the service's settings from its working folder: a copy there names the site's web.config.
			File.Copy(Path.Combine(bin, service), Path.Combine(site, service));
			// The copied settings point WebConfigPath at this site's web.config.
			File.WriteAllText(Path.Combine(site, service + ".config"), Regex.Replace(File.ReadAllText(Path.Combine(bin, service + ".config")), "key=\"WebConfigPath\" value=\"[^\"]*\"", "key=\"WebConfigPath\" value=\"" + Path.Combine(site, "web.config") + "\""));
			// --no-daemon keeps the service in the foreground so Kill can stop it. The working
			// folder and the lock file are both inside the site.
			ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -d:" + site + " -l:" + Path.Combine(site, "service.lock") + " " + service) { UseShellExecute = false };
			// MONO_PATH lets the copy load its dependencies from web/bin.
			start.EnvironmentVariables["MONO_PATH"] = bin;
			using (Process process = Process.Start(start)) {
				// 40 seconds covers the ticks at 3 and 33 seconds, both inside the start minute.
				Thread.Sleep(40000);
				process.Kill();
			}
			// One log for two ticks in the same minute shows that the service synchronized only
			// once.
			Assert.That(Directory.GetFiles(Path.Combine(site, "LogFiles", "Dir", "Synchro"), "*_TEXTDIR.log"), Has.Length.EqualTo(1));
		}

		[Test]
		public void TextDirectoryTestRunLogsWhatItWouldCreateAndCommitsNothing() {
			string log = SynchronizeTextDirectory();
			// The log lists the group and user a real run would add, while the check below shows
			// jdoe was not created.
			Assert.That(log, Does.Contain("GROUP/ADDED").And.Contain(";Sales: Group=Sales"));
			Assert.That(log, Does.Contain("USER/ADDED").And.Contain(";jdoe: User=jdoe"));
			Assert.That(log, Does.Contain("The license file is missing, invalid or your trial period has expired."));
			Assert.That(new DirectoriesManager(TestDatabase.ProviderName, TestDatabase.ConnectionString).UserExists("jdoe"), Is.False);
		}

		[Test]
		public void LdapQueryKeepsItsOwnScopeAndGetsSubtreeOnlyWithoutOne() {
			// The path gets angle brackets and a given scope is kept with a trailing semicolon.
			// Without a scope, subtree is appended.
			Assert.That(LdapConnector.FormatLdapQuery("LDAP://dc1/DC=corp;(objectClass=user);cn,sn;onelevel"), Is.EqualTo("<LDAP://dc1/DC=corp>;(objectClass=user);cn,sn;onelevel;"));
			Assert.That(LdapConnector.FormatLdapQuery("<LDAP://dc1/DC=corp>;(objectClass=user);cn,sn"), Is.EqualTo("<LDAP://dc1/DC=corp>;(objectClass=user);cn,sn;subtree"));
		}

		[Test]
		public void UserMissingFromTheTextFileIsLoggedAsDeletedWithItsId() {
			DirectoriesManager manager = new DirectoriesManager(TestDatabase.ProviderName, TestDatabase.ConnectionString);
			Hashtable user = new Hashtable { { "@ID_USER", manager.GetNewUserIdentifier() } };
			// A synchronized, active user of directory 2 that the text file does not list, so the
			// run must report it as deleted.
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
