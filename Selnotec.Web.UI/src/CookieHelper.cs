using System;
using System.Reflection;
using System.Web;

namespace Selnotec.Web.UI
{
	/// <summary>
	/// Sets HttpCookie.SameSite only where the runtime has it. Mono's System.Web has no SameSite,
	/// and a method that names the property fails to load there, so it is reached by reflection.
	/// </summary>
	public static class CookieHelper
	{
		private static readonly PropertyInfo SameSiteProperty = typeof(HttpCookie).GetProperty("SameSite");

		/// <summary>
		/// Sets the SameSite mode named by mode (Lax, Strict, None) and returns the cookie.
		/// </summary>
		public static HttpCookie WithSameSite(this HttpCookie cookie, string mode)
		{
			if (SameSiteProperty != null)
			{
				SameSiteProperty.SetValue(cookie, Enum.Parse(SameSiteProperty.PropertyType, mode), null);
			}
			return cookie;
		}
	}
}
