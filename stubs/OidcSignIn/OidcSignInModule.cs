// Stand-in for the sign-in of an OpenID Connect provider (azure-v1, auth0, adfs, okta,
// ms-identity-v2) and its middleware, which put a Selnotec.Security.OidcIdentity carrying the
// token's claims on the request; no provider can be had here. There are no tokens and no provider
// protocol: the login is taken from HTTP Basic as the product's own AuthenticationModule takes it,
// and the account's claims are read from ~/App_Data/OidcAccounts.xml. The password is not checked.
// Registered in web/web.config in place of the product's module only when chosen (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Xml;
using Selnotec.Security;

namespace OidcSignInStandIn
{
	/// <summary>
	/// Signs each request in as the OidcIdentity of the test account named by its Basic login, or
	/// answers 401 with a challenge when the login names no account of the file.
	/// </summary>
	public class OidcSignInModule : IHttpModule
	{
		public const string AccountsFile = "~/App_Data/OidcAccounts.xml";

		/// <summary>The cookie by which the base page knows the first request after a sign-in.</summary>
		private const string NewSessionCookie = "wfgen_new_session";

		public void Init(HttpApplication application)
		{
			application.AuthenticateRequest += (sender, e) => AuthenticateRequest(((HttpApplication)sender).Context);
		}

		public void Dispose()
		{
		}

		public void AuthenticateRequest(HttpContext context)
		{
			string login = null;
			string authorization = context.Request.Headers["Authorization"];

			if (authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
					int separator = credentials.IndexOf(':');

					if (separator >= 0)
					{
						login = credentials.Substring(0, separator);
					}
				}
				catch (FormatException)
				{
				}
			}

			XmlElement account = login == null ? null : FindAccount(context.Server.MapPath(AccountsFile), login);

			if (account == null)
			{
				context.Response.StatusCode = 401;
				context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"" + ConfigurationManager.AppSettings["ApplicationSecurityAuthenticationRealm"] + "\"");
				context.ApplicationInstance?.CompleteRequest();
				return;
			}

			var claims = new Dictionary<string, object>();

			foreach (XmlElement claim in account.GetElementsByTagName("claim"))
			{
				claims[claim.GetAttribute("type")] = claim.InnerText;
			}

			// A browser that has no session cookie yet has just signed in: the page synchronizes the
			// user on that first request and answers with the cookie set to "false".
			if (context.Request.Cookies[NewSessionCookie] == null)
			{
				context.Request.Cookies.Set(new HttpCookie(NewSessionCookie, "true"));
			}

			context.User = new GenericPrincipal(new OidcIdentity(account.GetAttribute("name"), claims), new string[0]);
		}

		/// <summary>
		/// The account whose name matches the login once its domain prefix is removed as the
		/// product's module does (ApplicationSecurityRemoveDomainPrefix), in any letter case.
		/// </summary>
		private static XmlElement FindAccount(string path, string login)
		{
			IEnumerator removeDomainPrefix = (ConfigurationManager.AppSettings["ApplicationSecurityRemoveDomainPrefix"] ?? string.Empty).Split(',').GetEnumerator();
			string username = UserIdentity.GetPaddedUsername(login, removeDomainPrefix);
			var accounts = new XmlDocument { XmlResolver = null };
			accounts.Load(path);

			foreach (XmlElement account in accounts.GetElementsByTagName("account"))
			{
				if (string.Equals(account.GetAttribute("name"), username, StringComparison.OrdinalIgnoreCase))
				{
					return account;
				}
			}

			return null;
		}
	}
}
