/*
 * Seeds a SELF_PROVISIONING directory with a claim mapping and one existing user. It then requests
 * the portal page with the sign-in module swapped in the site's config, and checks the database
 * and the directory's log afterwards. The finally block deletes the site and then the seeded rows,
 * child tables before DIRECTORY.
 */
using System.Collections;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Tests.WebUI;
using Selnotec.Workflow.Web.UI.Portal;

namespace Selnotec.Tests.Portal {
	/// <summary>
	/// The portal (show.aspx) signed in through the OpenID Connect sign-in stand-in, with the test
	/// accounts of web/App_Data/OidcAccounts.xml, on a SELF_PROVISIONING directory.
	/// </summary>
	[TestFixture]
	public class OidcSignInTests {
		[Test]
		public void ShowSynchronizesTheSignedInUserFromTheClaims() {
			var db = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);
			// New ids are MAX + 1, with 0 used when a table is empty, so the seeded rows don't
			// reuse existing keys. The mapping ties USERNAME, LASTNAME and EMAIL to the claims
			// preferred_username, family_name and email.
			var ids = new Hashtable {
				{ "@ID_DIRECTORY", DataAccess.GetInt32FieldValue(db.ExecuteScalar("SELECT MAX(ID_DIRECTORY) FROM DIRECTORY", new Hashtable()), 0) + 1 },
				{ "@ID_USER", DataAccess.GetInt32FieldValue(db.ExecuteScalar("SELECT MAX(ID_USER) FROM USERS", new Hashtable()), 0) + 1 },
				{ "@MAPPING", "<fields><field key=\"USERNAME\">preferred_username</field><field key=\"LASTNAME\">family_name</field><field key=\"EMAIL\">email</field></fields>" }
			};
			db.ExecuteNonQuery("INSERT INTO DIRECTORY (ID_DIRECTORY, DIRNAME, TYPE, FIELDS_MAPPING_USERS) VALUES (@ID_DIRECTORY, 'OIDC_TEST', 'SELF_PROVISIONING', @MAPPING)", ids);
			// Old values that the sign-in must overwrite; SYNCHRO is Y.
			db.ExecuteNonQuery("INSERT INTO USERS (ID_USER, USERNAME, LASTNAME, EMAIL, SYNCHRO, ID_DIRECTORY) VALUES (@ID_USER, 'kwilson', 'Old', 'old@example.com', 'Y', @ID_DIRECTORY)", ids);
			db.ExecuteNonQuery("INSERT INTO USERS_PROFILE (ID_USER, ID_PROFILE) VALUES (@ID_USER, 2)", ids);
			// Replaces the authentication module's type name in the config with the
			// OidcSignInModule type.
			var site = new WebSite(config => config.Replace("\"Selnotec.Security.Http.AuthenticationModule\"", "\"OidcSignInStandIn.OidcSignInModule, OidcSignInStandIn\""),
				typeof(PageController));
			try {
				site.Get("PageController.aspx", user: "kwilson:any");
				// LASTNAME and EMAIL now hold the claim values from kwilson's account.
				Assert.That(db.ExecuteQuery("SELECT LASTNAME, EMAIL FROM USERS WHERE ID_USER=@ID_USER", ids, "USERS").Tables[0].Rows[0].ItemArray,
					Is.EqualTo(new object[] { "Wilson", "kate.wilson@example.com" }));

				// nmartin has no row; the request creates no user and only writes a line to the
				// log file whose name ends with the directory name.
				site.Get("PageController.aspx", user: "nmartin:any");
				Assert.That(db.ExecuteScalar("SELECT COUNT(*) FROM USERS WHERE USERNAME='nmartin'", new Hashtable()), Is.EqualTo(0));
				string log = File.ReadAllText(Directory.GetFiles(site.PhysicalPath, "*_OIDC_TEST.log", SearchOption.AllDirectories).Single());
				Assert.That(log, Does.Contain("nmartin : The license is not activated."));
			}
			finally {
				site.Delete();
				db.ExecuteNonQuery("DELETE FROM USERS_PROFILE WHERE ID_USER=@ID_USER", ids);
				db.ExecuteNonQuery("DELETE FROM USERS WHERE ID_DIRECTORY=@ID_DIRECTORY", ids);
				db.ExecuteNonQuery("DELETE FROM DIRECTORY WHERE ID_DIRECTORY=@ID_DIRECTORY", ids);
			}
		}
	}
}
