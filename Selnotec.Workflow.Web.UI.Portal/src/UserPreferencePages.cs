/*
 * Handles requests that store or remove one preference of the current user, reading KEY and VALUE
 * from HTTP parameters and replying with the text true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Workflow.Web.UI.Portal;

namespace Selnotec.Workflow.Web.UI.Portal
{
	public class UserPreferencePages
	{
		public static void Save(PageController pageController)
		{
			string prefKey = (pageController as AbstractPageController).GetHttpParameter("KEY", string.Empty);
			string prefValue = (pageController as AbstractPageController).GetHttpParameter("VALUE", string.Empty);

			
			// A missing KEY or VALUE falls back to an empty string, and a key that already exists
			// is updated rather than added again.
			if(!(pageController.CurrentUserIdentity as UserIdentity).Preferences.Contains(prefKey))
				(pageController.CurrentUserIdentity as UserIdentity).Preferences.Add(prefKey, prefValue);
			else
				(pageController.CurrentUserIdentity as UserIdentity).Preferences.Update(prefKey, prefValue);
			
			(pageController as AbstractPageController).Write("true", true);
		}

		public static void Delete(PageController pageController)
		{
			// The reply is written without checking whether a preference with this key existed.
			string prefKey = (pageController as AbstractPageController).GetHttpParameter("KEY", string.Empty);
			
			(pageController.CurrentUserIdentity as UserIdentity).Preferences.Remove(prefKey);

			(pageController as AbstractPageController).Write("true", true);
		}
	}
}
