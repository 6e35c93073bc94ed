/*
 * Handles requests that add or remove a user's favorite, which is either a process or a view. Each
 * method first rejects the request unless the CSRF token check passes. It then reads IS_VIEW, the
 * favorite id, and either the process id or the view number and owner id. It passes these to a
 * FavoritesManager built from the page controller's database settings. On insert, a
 * FavoritesException is turned into label text looked up by its error number.
 */
using System;
using Selnotec.Workflow.Processes.Runtime;
using System.Web;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Portal
{
    public class FavoritePages
    {

        public static void RemoveFavorite(PageController pageController)
        {
            // The token is checked before any parameter is read, so a rejected request reaches no
            // database code.
            if(!pageController.IsDalviVioCsrfTokenValid())
            	throw new Exception("The DalviVio CSRF token is missing or invalid!");
            
            // Ids that do not apply to the chosen kind stay 0, while an absent parameter of the
            // applicable kind reads as -1.
            int iProcessId = 0;
            int iViewId = 0;
            int iOwnerId = 0;
            // A missing parameter converts to false and is treated as a process favorite; text
            // other than true or false throws.
            bool isView = Convert.ToBoolean(pageController.GetHttpParameter("IS_VIEW"));
            int iUserFavoriteId = pageController.GetInt32HttpParameter("ID_USER_FAVORITE", -1);
            if (!isView)
            {
                iProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            }
            else
            {
                iViewId = pageController.GetInt32HttpParameter("NUM_VIEW", -1);
                iOwnerId = pageController.GetInt32HttpParameter("ID_USER", -1);
            }
            // A new manager is created per call, bound to the page's provider and connection
            // string.
            FavoritesManager favoritesManager = new FavoritesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            favoritesManager.RemoveFavorite(isView, iUserFavoriteId, iProcessId,
                iViewId, iOwnerId);
        }


        public static void InsertFavorite(PageController pageController)
        {
            if(!pageController.IsDalviVioCsrfTokenValid())
            	throw new Exception("The DalviVio CSRF token is missing or invalid!");
            
            int iProcessId = 0;
            int iViewId = 0;
            int iOwnerId = 0;
            bool isView = Convert.ToBoolean(pageController.GetHttpParameter("IS_VIEW"));
            int iUserFavoriteId = pageController.GetInt32HttpParameter("ID_USER_FAVORITE", -1);
            if (!isView)
            {
                iProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            }
            else
            {
                iViewId = pageController.GetInt32HttpParameter("NUM_VIEW", -1);
                iOwnerId = pageController.GetInt32HttpParameter("ID_USER", -1);
            }
            FavoritesManager favoritesManager = new FavoritesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            try
            {
                favoritesManager.InsertFavorite(isView, iUserFavoriteId, iProcessId, iViewId, iOwnerId, string.Empty);
            }
            catch (FavoritesException ex)
            {
                // The error number, as a string, serves as the label key, so the message shown
                // comes from the page's labels.
                throw new Exception(pageController.GetLabel(ex.Number.ToString()));
            }
            catch (Exception ex)
            {
                // Only the message is carried over; the original exception type and stack trace
                // are dropped.
                throw new Exception(ex.Message);
            }
        }
    }
}
