/*
 * Checks what the base page controllers read from a running copy of the site. Two page classes
 * print their settings or their own output, and the tests request them through a shared WebSite
 * whose allowed-users setting is rewritten, or through a second site with that setting removed.
 */
using System;
using System.Text.RegularExpressions;
using NUnit.Framework;
using Selnotec.Web.UI;

namespace Selnotec.Tests.WebUI {
	/// <summary>The labels of the base page (Selnotec.Web.UI/src/Resource.resx), as a page part's resources hold them.</summary>
	public class BasePageLabels { }

	public class SettingsPage : AbstractPageController {
		public SettingsPage() : base(typeof(BasePageLabels), typeof(SettingsPage).Assembly, false) { }

		protected override void OnLoad(EventArgs e) {
			// Writes the allowed users joined by commas, the data path and the identity, for the
			// tests to match as text.
			Write("users=" + string.Join(",", ApplicationConfigAllowedUsersLogin.ToArray()) + ";data=" + ApplicationDataPath
				+ ";identified=" + CurrentUserIdentity.IsIdentified + ";user=" + CurrentUserIdentity.UserId);
		}
	}

	/// <summary>
	/// A portal page whose own output the licence test expects never to appear.
	/// </summary>
	public class LicensedPage : PortalPageController {
		public LicensedPage() : base(typeof(BasePageLabels), typeof(LicensedPage).Assembly) { }

		protected override void OnLoad(EventArgs e) {
			Write("page output");
		}
	}

	[TestFixture]
	public class BasePageTests {
		private WebSite site;

		[OneTimeSetUp]
		public void StartSite() {
			// The allowed users are given with a leading space and capitals, so the expected
			// admin,other shows the values are trimmed and lower-cased.
			site = new WebSite(config => Regex.Replace(config, "<add key=\"ApplicationConfigAllowedUsersLogin\" [^>]*>",
					"<add key=\"ApplicationConfigAllowedUsersLogin\" value=\" Admin, Other\" />"),
				typeof(SettingsPage), typeof(LicensedPage));
		}

		[OneTimeTearDown]
		public void StopSite() {
			site.Delete();
		}

		[Test]
		public void SettingsLoadFromTheSiteConfiguration() {
			WebSite.Response response = site.Get("SettingsPage.aspx");
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			StringAssert.Contains("users=admin,other;", response.Text);
			StringAssert.Contains(";data=" + System.IO.Path.Combine(site.PhysicalPath, "App_Data"), response.Text);
		}

		[Test]
		public void MissingAllowedUsersSettingStopsThePage() {
			// A separate site without the setting, deleted in finally so a failed assertion
			// doesn't leave its domain and folder behind.
			var bare = new WebSite(config => Regex.Replace(config, "<add key=\"ApplicationConfigAllowedUsersLogin\" [^>]*>", ""),
				typeof(SettingsPage));
			try {
				WebSite.Response response = bare.Get("SettingsPage.aspx");
				Assert.That(response.Status, Is.EqualTo(500));
				StringAssert.Contains("NullReferenceException", response.Text);
			}
			finally {
				bare.Delete();
			}
		}

		[Test]
		public void IdentityIsBuiltForTheSignedInUser() {
			WebSite.Response response = site.Get("SettingsPage.aspx");
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			// WebSite's default Basic credentials must resolve to user id 1.
			StringAssert.Contains(";identified=True;user=1", response.Text);
		}

		[Test]
		public void RefusedLicenceReplacesThePageWithTheUnlockPage() {
			WebSite.Response response = site.Get("LicensedPage.aspx");
			Assert.That(response.Text, Does.Not.Contain("page output"));
			StringAssert.Contains("<body class=\"Error\">", response.Text);
			StringAssert.Contains("License Check", response.Text);
		}
	}
}
