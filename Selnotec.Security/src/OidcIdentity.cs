using System.Collections.Generic;
using System.Security.Principal;

namespace Selnotec.Security
{
	/// <summary>
	/// An identity signed in through an OpenID Connect provider, carrying the claims of its
	/// token so that the user can be synchronized with the directory.
	/// </summary>
	public class OidcIdentity : IIdentity
	{
		public OidcIdentity(string name, IDictionary<string, object> tokenClaims)
		{
			Name = name;
			TokenClaims = tokenClaims;
		}

		public string Name { get; private set; }

		public string AuthenticationType => "OIDC";

		public bool IsAuthenticated => !string.IsNullOrEmpty(Name);

		public IDictionary<string, object> TokenClaims { get; private set; }
	}
}
