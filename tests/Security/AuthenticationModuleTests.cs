/*
 * Drives the HTTP Basic authentication module through in-process requests. Before each test, a
 * user is added whose password is stored as an MD5 hash, and a module is configured with the test
 * database, a realm, two allowed login attempts and a single empty domain prefix; the user is
 * removed after the test. SignIn builds a Basic Authorization header, wraps it in a worker request
 * and runs AuthenticateRequest on the resulting context. The tests then read the response status,
 * the challenge header and the user the module set.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.Security.Http;

namespace Selnotec.Tests.Security {
	[TestFixture]
	public class AuthenticationModuleTests {
		/// <summary>A request for a page carrying the given Authorization header.</summary>
		private class BasicRequest : SimpleWorkerRequest {
			private readonly string authorization;

			/// <summary>
			/// The query string is empty and the output writer is never read; the base class
			/// supplies every part of the request except the header.
			/// </summary>
			public BasicRequest(string page, string authorization) : base(page, string.Empty, new StringWriter()) {
				this.authorization = authorization;
			}

			public override string GetKnownRequestHeader(int index) {
				// HeaderAuthorization is the known-header index the runtime asks for
				// Authorization. Every other header falls back to the base request, and a null
				// authorization means the request carries no credentials.
				return index == HeaderAuthorization ? authorization : base.GetKnownRequestHeader(index);
			}
		}

		private int userId;
		private AuthenticationModule module;

		[SetUp]
		public void AddUser() {
			// The stored password is the MD5 form of the plain text that SignIn sends later.
			userId = SecurityTestUsers.Add("basic_user", CryptographyHelper.MD5Encrypt("Right-pass1"));
			// AccountLocksAfterTheConfiguredFailures counts against the MaxLoginAttempts value of
			// 2. RemoveDomainPrefix enumerates one empty prefix.
			module = new AuthenticationModule {
				DatabaseProviderName = TestDatabase.ProviderName,
				DatabaseConnectionString = TestDatabase.ConnectionString,
				AuthenticationRealm = "Selnotec",
				PasswordManagementMode = "V5",
				MaxLoginAttempts = 2,
				RemoveDomainPrefix = new[] { "" }.GetEnumerator()
			};
		}

		[TearDown]
		public void RemoveUser() {
			SecurityTestUsers.Remove(userId);
		}

		private HttpContext SignIn(string username, string password) {
			// Basic credentials are the base64 of "username:password" encoded as UTF-8.
			string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
			HttpContext context = new HttpContext(new BasicRequest("show.aspx", "Basic " + credentials));
			module.AuthenticateRequest(context);
			return context;
		}

		[Test]
		public void RightPasswordSetsTheUser() {
			// The username is sent in upper case, yet the identity name is expected in its stored
			// lower case, so the lookup must ignore case.
			HttpContext context = SignIn("BASIC_USER", "Right-pass1");
			Assert.That(context.Response.StatusCode, Is.EqualTo(200));
			Assert.That(context.User.Identity.Name, Is.EqualTo("basic_user"));
			Assert.That(context.User.Identity.IsAuthenticated, Is.True);
		}

		[Test]
		public void WrongPasswordOrMissingCredentialsGet401() {
			HttpContext context = SignIn("basic_user", "wrong");
			Assert.That(context.Response.StatusCode, Is.EqualTo(401));
			// The 401 response carries a challenge with the configured realm, and no user is set
			// on the context.
			Assert.That(context.Response.Headers["WWW-Authenticate"], Is.EqualTo("Basic realm=\"Selnotec\""));
			Assert.That(context.User, Is.Null);

			Assert.That(SignIn("no_such_user", "Right-pass1").Response.StatusCode, Is.EqualTo(401));

			// A null header means the request has no credentials at all, which also gets a 401.
			HttpContext anonymous = new HttpContext(new BasicRequest("show.aspx", null));
			module.AuthenticateRequest(anonymous);
			Assert.That(anonymous.Response.StatusCode, Is.EqualTo(401));

			// forgotpassword.aspx is expected to pass without credentials: it returns status 200
			// and sets an unauthenticated user rather than a null one.
			HttpContext forgotPassword = new HttpContext(new BasicRequest("forgotpassword.aspx", null));
			module.AuthenticateRequest(forgotPassword);
			Assert.That(forgotPassword.Response.StatusCode, Is.EqualTo(200));
			Assert.That(forgotPassword.User.Identity.IsAuthenticated, Is.False);
		}

		[Test]
		public void AccountLocksAfterTheConfiguredFailures() {
			// Trace with MaxLoginAttempts 2: one failure, then a success resets the count. Two
			// more failures bring it to 2, after which even the right password gets 401 and
			// CONN_ATTEMPTS stays at 2.
			SignIn("basic_user", "wrong");
			Assert.That(SignIn("basic_user", "Right-pass1").Response.StatusCode, Is.EqualTo(200), "a success resets the count");
			SignIn("basic_user", "wrong");
			SignIn("basic_user", "wrong");

			HttpContext context = SignIn("basic_user", "Right-pass1");
			Assert.That(context.Response.StatusCode, Is.EqualTo(401));
			// -1 is the default value passed for a missing scalar; it would fail the check.
			int attempts = DataAccess.GetInt32FieldValue(SecurityTestUsers.NewDataAccess().ExecuteScalar(
				"SELECT CONN_ATTEMPTS FROM USERS WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", userId } }), -1);
			Assert.That(attempts, Is.EqualTo(2));
		}
	}
}
