using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Security.Principal;
using System.Text;
using System.Web;
using Selnotec.My.Data;
using Selnotec.My.Security;

namespace Selnotec.Security.Http
{
	/// <summary>
	/// The application's own sign-in ("WFG" mode): HTTP Basic authentication checked against the
	/// password stored in the USERS table. Each wrong password counts in USERS.CONN_ATTEMPTS; once
	/// ApplicationSecurityMaxLoginAttempts is reached the account is refused until the count is
	/// reset (password reset or unblocking by an administrator). The forgotten-password page is
	/// served without credentials.
	/// </summary>
	public class AuthenticationModule : IHttpModule
	{
		#region Constants

		private const string ForgotPasswordScriptName = "forgotpassword.aspx";

		#endregion

		#region Properties

		public string DatabaseProviderName { get; set; }
		public string DatabaseConnectionString { get; set; }
		public string AuthenticationRealm { get; set; }
		public string PasswordManagementMode { get; set; }
		public int MaxLoginAttempts { get; set; }
		public IEnumerator RemoveDomainPrefix { get; set; }

		#endregion

		#region IHttpModule

		public void Init(HttpApplication application)
		{
			LoadSettings();
			application.AuthenticateRequest += OnAuthenticateRequest;
		}

		public void Dispose()
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets context.User from the Basic credentials of the request, or answers 401 with a
		/// challenge.
		/// </summary>
		public void AuthenticateRequest(HttpContext context)
		{
			string username = null;
			string password = null;
			string authorization = context.Request.Headers["Authorization"];

			if (authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
					int separator = credentials.IndexOf(':');

					if (separator >= 0)
					{
						username = credentials.Substring(0, separator);
						password = credentials.Substring(separator + 1);
					}
				}
				catch (FormatException)
				{
				}
			}

			if (username == null)
			{
				if (string.Equals(VirtualPathUtility.GetFileName(context.Request.Path), ForgotPasswordScriptName, StringComparison.OrdinalIgnoreCase))
				{
					context.User = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
					return;
				}

				Challenge(context);
				return;
			}

			try
			{
				string signedInUsername = Authenticate(username, password);

				if (signedInUsername != null)
				{
					context.User = new GenericPrincipal(new GenericIdentity(signedInUsername, "Basic"), new string[0]);
					return;
				}
			}
			catch (UnknownUserException)
			{
			}
			catch (MaxLoginAttemptsReachedException)
			{
			}

			Challenge(context);
		}

		/// <summary>
		/// Checks the password of a user. Returns the username as stored, or null when the password
		/// is wrong (the failure is counted).
		/// </summary>
		/// <exception cref="UnknownUserException">No user has this name.</exception>
		/// <exception cref="MaxLoginAttemptsReachedException">The account is locked.</exception>
		public string Authenticate(string username, string password)
		{
			DataAccess dataAccess = new DataAccess(DatabaseProviderName, DatabaseConnectionString);
			string paddedUsername = UserIdentity.GetPaddedUsername(username, RemoveDomainPrefix);
			Hashtable parameters = new Hashtable { { "@USERNAME", paddedUsername.ToUpper() } };
			DataSet user = dataAccess.ExecuteQuery("SELECT ID_USER, USERNAME, PASSWORD, SALT, CONN_ATTEMPTS FROM USERS WHERE UPPER(USERNAME)=@USERNAME", parameters, "USERS");

			if (user.Tables["USERS"].Rows.Count == 0)
			{
				throw new UnknownUserException("The user \"" + paddedUsername + "\" does not exist.");
			}

			DataRow row = user.Tables["USERS"].Rows[0];
			int connectionAttempts = DataAccess.GetInt32FieldValue(row, "CONN_ATTEMPTS", 0);

			if (connectionAttempts >= MaxLoginAttempts)
			{
				throw new MaxLoginAttemptsReachedException("The user \"" + paddedUsername + "\" has reached the maximum number of login attempts.");
			}

			bool isValid = IsPasswordValid(password, DataAccess.GetStringFieldValue(row, "PASSWORD"), DataAccess.GetStringFieldValue(row, "SALT", string.Empty));
			int newConnectionAttempts = isValid ? 0 : connectionAttempts + 1;

			if (newConnectionAttempts != connectionAttempts)
			{
				Hashtable updateParameters = new Hashtable
				{
					{ "@CONN_ATTEMPTS", newConnectionAttempts },
					{ "@ID_USER", DataAccess.GetInt32FieldValue(row, "ID_USER") }
				};
				dataAccess.ExecuteNonQuery("UPDATE USERS SET CONN_ATTEMPTS=@CONN_ATTEMPTS WHERE ID_USER=@ID_USER", updateParameters);
			}

			return isValid ? DataAccess.GetStringFieldValue(row, "USERNAME") : null;
		}

		#endregion

		#region Private methods

		private void OnAuthenticateRequest(object sender, EventArgs e)
		{
			AuthenticateRequest(((HttpApplication)sender).Context);
		}

		/// <summary>
		/// Reads the same settings, with the same defaults, as the web pages do.
		/// </summary>
		private void LoadSettings()
		{
			ConnectionStringSettings mainDbSource = ConfigurationManager.ConnectionStrings["MainDbSource"];
			DatabaseProviderName = mainDbSource.ProviderName;
			DatabaseConnectionString = mainDbSource.ConnectionString;
			AuthenticationRealm = ConfigurationManager.AppSettings["ApplicationSecurityAuthenticationRealm"];
			RemoveDomainPrefix = (ConfigurationManager.AppSettings["ApplicationSecurityRemoveDomainPrefix"] ?? string.Empty).Split(',').GetEnumerator();
			PasswordManagementMode = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSecurityPasswordManagementMode"])
				? ConfigurationManager.AppSettings["ApplicationSecurityPasswordManagementMode"]
				: "V5";

			int maxLoginAttempts;
			MaxLoginAttempts = int.TryParse(ConfigurationManager.AppSettings["ApplicationSecurityMaxLoginAttempts"], out maxLoginAttempts)
				? maxLoginAttempts
				: 5;
		}

		/// <summary>
		/// Hashes the given password the way the user pages store it for the configured mode.
		/// </summary>
		private bool IsPasswordValid(string password, string storedPassword, string salt)
		{
			switch (PasswordManagementMode)
			{
				case "OWH":
					return CryptographyHelper.EncryptSHA256(salt + password) == storedPassword;
				case "OWH_FIPS":
					return CryptographyHelper.EncryptSHA256FIPS(salt + password) == storedPassword;
				default:
					return CryptographyHelper.MD5Encrypt(password) == storedPassword;
			}
		}

		private void Challenge(HttpContext context)
		{
			context.Response.StatusCode = 401;
			context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"" + AuthenticationRealm + "\"");
			context.ApplicationInstance?.CompleteRequest();
		}

		#endregion
	}
}
