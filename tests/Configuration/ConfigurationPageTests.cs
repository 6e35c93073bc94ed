/*
 * Tests the configuration page by hosting it in a throwaway web site, sending tab queries to it (a
 * tab name plus _SAVE or _FORM, or a CHECK_ query) and reading back what the page wrote.
 * RecordedConfigPage copies every character the page writes into a buffer from OnInit onward and
 * dumps that buffer to recorded.html at Render. Recorded reads that file, so a test sees the tab's
 * output even when the visible response is the licence page. Saves are checked on the site's
 * web.config text, read before the site is deleted. A second site started from that text then
 * shows whether the form reads the values back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using netDumbster.smtp;
using NUnit.Framework;
using Selnotec.Tests.WebUI;

namespace Selnotec.Tests.Configuration {
	/// <summary>
	/// The configuration page (017) as the site serves it, keeping a copy of what its tabs write in the
	/// site's folder (recorded.html): the refused licence then replaces the response itself.
	/// </summary>
	public class RecordedConfigPage : Selnotec.Workflow.Web.UI.Configuration.PageController {
		/// <summary>
		/// Holds the copy of everything written through the wrapped Response.Output; it belongs to
		/// one page instance, so it covers one request.
		/// </summary>
		private readonly StringBuilder written = new StringBuilder();

		/// <summary>
		/// The copying writer is installed before the base initialisation runs, so anything written
		/// during it or in any later stage is captured.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			Response.Output = new CopyWriter(Response.Output, written);
			base.OnInit(e);
		}

		/// <summary>
		/// The file is written before base.Render, so it holds what the tabs wrote up to this point
		/// and not the rendered markup; each request overwrites the previous file.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter writer) {
			File.WriteAllText(Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "recorded.html"), written.ToString());
			base.Render(writer);
		}

		/// <summary>
		/// Each char or string goes to the copy first and then to the real target; TextWriter's
		/// other Write overloads fall back to Write(char) by default, so they are copied too.
		/// </summary>
		internal sealed class CopyWriter : TextWriter {
			private readonly TextWriter target;
			private readonly StringBuilder copy;
			public CopyWriter(TextWriter target, StringBuilder copy) { this.target = target; this.copy = copy; }
			public override Encoding Encoding => target.Encoding;
			public override void Write(char value) { copy.Append(value); target.Write(value); }
			public override void Write(string value) { copy.Append(value); target.Write(value); }
		}
	}

	[TestFixture]
	public class ConfigurationPageTests {
		private const string Page = "RecordedConfigPage.aspx";

		/// <summary>What the page wrote before the licence page replaced it; a check's answer follows the CSRF field.</summary>
		private static string Recorded(WebSite site) {
			// The file reflects only the most recent request that reached Render; a later request
			// replaces it.
			return File.ReadAllText(Path.Combine(site.PhysicalPath, "recorded.html"));
		}

		/// <summary>
		/// Each case gives a tab, the form field to post, the appSettings key the save must write,
		/// and a value; the ADMIN case shows that the field name and the key can differ, with
		/// ADMIN_LIST_PAGE_SIZE stored as AdministrationListPageSize.
		/// </summary>
		[TestCase("USER", "PortalListPageSize", "PortalListPageSize", "37")]
		[TestCase("SYNCHRO", "DirectorySynchronizationTextUserPrefix", "DirectorySynchronizationTextUserPrefix", "sync_")]
		[TestCase("REMOTE", "RemoteApprovalIncomingServerAddress", "RemoteApprovalIncomingServerAddress", "imap.example.org")]
		[TestCase("ADMIN", "ADMIN_LIST_PAGE_SIZE", "AdministrationListPageSize", "42")]
		public void TabSavesItsKeysAndItsFormReadsThemBack(string tab, string field, string key, string value) {
			string saved;
			var site = new WebSite(config => config, typeof(RecordedConfigPage));
			try {
				// For the first case this posts QUERY=USER_SAVE with PortalListPageSize=37; the
				// response is the licence page, so only the file on disk shows the outcome.
				WebSite.Response response = site.Post(Page, new Dictionary<string, string> { { "QUERY", tab + "_SAVE" }, { field, value } });
				StringAssert.Contains("License Check", response.Text);
				// Read inside the try because Delete removes the site's folder together with its
				// web.config.
				saved = File.ReadAllText(Path.Combine(site.PhysicalPath, "web.config"));
			}
			finally {
				// The save's own change of web.config may already be unloading the site.
				try { site.Delete(); }
				catch (CannotUnloadAppDomainException) { Directory.Delete(site.PhysicalPath, true); }
			}
			// The saved text must hold the key with the posted value, e.g. <add
			// key="AdministrationListPageSize" value="42" for the ADMIN case, and the rewrite must
			// keep the connection's providerName.
			StringAssert.Contains("<add key=\"" + key + "\" value=\"" + value + "\"", saved);
			StringAssert.Contains("providerName=\"SqlServerStandIn.SqlClient\"", saved);

			// A fresh site started from the saved text renders the form from what the save
			// produced, not from any state of the first site.
			var reopened = new WebSite(config => saved, typeof(RecordedConfigPage));
			try {
				reopened.Get(Page, "QUERY=" + tab + "_FORM");
				// The form must echo the stored value into the field, e.g.
				// name="ADMIN_LIST_PAGE_SIZE" value="42".
				StringAssert.Contains("name=\"" + field + "\" value=\"" + value + "\"", Recorded(reopened));
			}
			finally {
				reopened.Delete();
			}
		}

		[Test]
		public void AdminFormShowsSavedValuesWithMarkupCharactersAsText() {
			// The stored values carry XML entities, so they read as 20 "steps" and Orders &
			// Invoices; the form must encode them again, once as the ADMIN_FORM_MAX_UNDO_COUNT
			// input value and once as textarea text.
			var site = new WebSite(config => config.Replace("<appSettings>", "<appSettings><add key=\"AdministrationFormDesignUndoLimit\" value=\"20 &quot;steps&quot;\" />"
				+ "<add key=\"AdministrationFormDataProviderName\" value=\"Orders &amp; Invoices\" />"), typeof(RecordedConfigPage));
			try {
				site.Get(Page, "QUERY=ADMIN_FORM");
				StringAssert.Contains("name=\"ADMIN_FORM_MAX_UNDO_COUNT\" value=\"20 &quot;steps&quot;\"", Recorded(site));
				StringAssert.Contains(">Orders &amp; Invoices</textarea>", Recorded(site));
			}
			finally {
				site.Delete();
			}
		}

		[Test]
		public void SaveOfAConfigurationUserWhoIsNoAdministratorLeavesWebConfig() {
			// config_user gets a hashed password and is put on the allowed configuration users
			// list beside admin, but is not made an administrator; it is removed again in finally.
			int userId = Selnotec.Tests.Security.SecurityTestUsers.Add("config_user", Selnotec.My.Security.CryptographyHelper.MD5Encrypt("Config-pass1"));
			// The regex replaces the existing key whatever its current value is.
			var site = new WebSite(config => Regex.Replace(config, "<add key=\"ApplicationConfigAllowedUsersLogin\" [^>]*>",
				"<add key=\"ApplicationConfigAllowedUsersLogin\" value=\"admin, config_user\" />"), typeof(RecordedConfigPage));
			try {
				// The save is sent as a GET with the credentials config_user:Config-pass1;
				// afterwards web.config must not contain the posted 42.
				site.Get(Page, "QUERY=ADMIN_SAVE&ADMIN_LIST_PAGE_SIZE=42", "config_user:Config-pass1");
				StringAssert.DoesNotContain("value=\"42\"", File.ReadAllText(Path.Combine(site.PhysicalPath, "web.config")));
			}
			finally {
				try { site.Delete(); }
				catch (CannotUnloadAppDomainException) { Directory.Delete(site.PhysicalPath, true); }
				Selnotec.Tests.Security.SecurityTestUsers.Remove(userId);
			}
		}

		[Test]
		public void GeneralSaveKeepsTheSignInModuleAndTheSkinName() {
			string saved;
			var site = new WebSite(config => config, typeof(RecordedConfigPage));
			try {
				// An App_Themes/Default folder gives the skin list an entry; the first SKIN option
				// of the form is then posted back.
				Directory.CreateDirectory(Path.Combine(site.PhysicalPath, "App_Themes", "Default"));
				site.Get(Page, "QUERY=GENERAL_FORM");
				string form = Recorded(site);
				// WFG must be the selected authentication mode before the save; the double spaces
				// match the page's markup exactly.
				StringAssert.Contains("<option  value=\"WFG\"  selected>", form);
				// Singleline lets .*? cross line breaks, and the lazy match stops at the first
				// option after the SKIN field, whose value is captured.
				string skin = Regex.Match(form, "name=\"SKIN\".*?<option value=\"([^\"]*)\"", RegexOptions.Singleline).Groups[1].Value;
				site.Post(Page, new Dictionary<string, string> { { "QUERY", "GENERAL_SAVE" }, { "AUTHENTICATION_MODE", "WFG" }, { "SKIN", skin },
					{ "SMTP_DELIVERY_METHOD", "SmtpServer" }, { "SMTP_SERVER_TIMEOUT", "3" }, { "DEFAULT_TIME_ZONE", "9" } });
				saved = File.ReadAllText(Path.Combine(site.PhysicalPath, "web.config"));
			}
			finally {
				try { site.Delete(); }
				catch (CannotUnloadAppDomainException) { Directory.Delete(site.PhysicalPath, true); }
			}
			// After the general save, web.config must still register the authentication module and
			// name the Default skin, and the SMTP SSL key must occur exactly once, compared
			// case-insensitively.
			StringAssert.Contains("<add name=\"ApplicationSecurityAuthenticationModule\" type=\"Selnotec.Security.Http.AuthenticationModule\" />", saved);
			StringAssert.Contains("<add key=\"ApplicationSkinName\" value=\"Default\" />", saved);
			Assert.That(Regex.Matches(saved, "key=\"ApplicationSmtpEnableSsl\"", RegexOptions.IgnoreCase).Count, Is.EqualTo(1));
		}

		[Test]
		public void ProductTabShowsTheLocalVersionsWithoutTheRemoteOnes() {
			// Points the remote versions service at a localhost address; the tab must still list
			// the local assembly versions.
			var site = new WebSite(config => config.Replace("<appSettings>", "<appSettings><add key=\"AssembliesWebServiceLocation\" value=\"http://localhost/versions.asmx\" />"), typeof(RecordedConfigPage));
			try {
				WebSite.Response response = site.Get(Page, "QUERY=PRODUCT_FORM");
				StringAssert.Contains("License Check", response.Text);
				// The label for the configuration assembly shows that the local list was rendered.
				StringAssert.Contains("<span class=\"Label\">Selnotec.Workflow.Web.UI.Configuration : </span>", Recorded(site));
			}
			finally {
				site.Delete();
			}
		}

		[Test]
		public void ConnectionChecksReportSuccessAndFailure() {
			// A loopback port that was free and then released serves as the target for both
			// failing checks, database and SMTP.
			int closedPort = FreePort();
			var site = new WebSite(config => config, typeof(RecordedConfigPage));
			// The test SMTP server listens on another free port and counts the messages it
			// receives.
			SimpleSmtpServer smtp = SimpleSmtpServer.Start(FreePort());
			try {
				var database = new Dictionary<string, string> { { "QUERY", "CHECK_DBMS_CONNECTION" }, { "PROVIDER_NAME", TestDatabase.ProviderName }, { "CONNECTION_STRING", TestDatabase.ConnectionString } };
				site.Post(Page, database);
				// The check's answer is read right after </input>: true~ on success, false~ on
				// failure.
				StringAssert.Contains("</input>true~", Recorded(site));
				// Same provider, but the connection string points at the unused port, so this
				// check must report false.
				database["CONNECTION_STRING"] = "Data Source=127.0.0.1," + closedPort + ";Initial Catalog=SELNOTEC;User ID=selnotec;Password=selnotec";
				site.Post(Page, database);
				StringAssert.Contains("</input>false~", Recorded(site));

				var mail = new Dictionary<string, string> { { "QUERY", "CHECK_SMTP_SERVER" }, { "SMTP_DELIVERY_METHOD", "SmtpServer" }, { "SMTP_SERVER", "127.0.0.1" },
					{ "SMTP_PORT", smtp.Configuration.Port.ToString() }, { "SMTP_SERVER_TIMEOUT", "5" }, { "SENDER_MAIL", "admin@example.org" }, { "RECIPIENT_MAIL", "user@example.org" } };
				site.Post(Page, mail);
				StringAssert.Contains("</input>true~", Recorded(site));
				// The successful SMTP check must have delivered exactly one message to the test
				// server.
				Assert.That(smtp.ReceivedEmailCount, Is.EqualTo(1));
				mail["SMTP_PORT"] = closedPort.ToString();
				site.Post(Page, mail);
				StringAssert.Contains("</input>false~", Recorded(site));
			}
			finally {
				smtp.Stop();
				site.Delete();
			}
		}

		/// <summary>
		/// Binding to port 0 lets the operating system pick a free loopback port; the port is read
		/// back and the listener stopped so the port can be reused.
		/// </summary>
		private static int FreePort() {
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
