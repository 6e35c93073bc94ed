/*
 * Stores and reads a user's favourite processes and views in one table, where the row's type
 * decides which key columns are filled. All reads share the Select text, which ends in a WHERE on
 * the favourite's holder, so each query appends its own AND conditions. An insert first checks for
 * a row with the same key, then takes the next ID; removals and lookups match on the same key. The
 * last three methods serve process versioning: they find another active version with the same name
 * and move process favourites from one ID to another.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// A user's favourite processes and views (USERS_FAVORITES: ID_FAVORITE_TYPE PROCESS with
    /// ID_PROCESS, or VIEW with the view's owner ID_USER and NUM_VIEW).
    /// </summary>
    public class FavoritesManager : RuntimeListManager
    {
        #region Constants

        /// <summary>
        /// The left joins let one query serve both types. A process row has no NUM_VIEW, so no view
        /// matches it, and a view row has no ID_PROCESS. DESCRIPTION takes the favourite's own text
        /// first, then the process's, then the view's.
        /// </summary>
        private const string Select =
            "SELECT F.ID_FAVORITE, F.ID_USER_FAVORITE, F.ID_FAVORITE_TYPE, F.ID_PROCESS, F.NUM_VIEW, F.ID_USER, F.DATE_CREATION," +
            " COALESCE(F.DESCRIPTION, P.DESCRIPTION, V.DESCRIPTION) AS DESCRIPTION, P.NAME, P.ID_PROCESS_STATUS, P.VERSION, V.QUERY, V.PORTAL" +
            " FROM USERS_FAVORITES F LEFT JOIN WFPROCESS P ON P.ID_PROCESS=F.ID_PROCESS LEFT JOIN USERS_VIEWS V ON V.ID_USER=F.ID_USER AND V.NUM_VIEW=F.NUM_VIEW" +
            " WHERE F.ID_USER_FAVORITE=@ID_USER_FAVORITE ";

        #endregion

        #region Constructors

        public FavoritesManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public FavoritesManager(DataAccess dataAccess) : base(dataAccess) { }

        #endregion

        #region Favourites

        /// <summary>
        /// The user's favourite views (isView) or processes, table FAVORITE, oldest first.
        /// </summary>
        public DataSet GetFavorites(int userId, bool isView)
        {
            // Sorting on ID_FAVORITE gives oldest first, since InsertFavorite gives each new row
            // the largest ID so far plus one.
            return dataAccess.ExecuteQuery(Select + " AND F.ID_FAVORITE_TYPE=@TYPE ORDER BY F.ID_FAVORITE",
                new Hashtable { { "@ID_USER_FAVORITE", userId }, { "@TYPE", isView ? "VIEW" : "PROCESS" } }, "FAVORITE");
        }

        /// <summary>
        /// A page (number from 1, size) of the user's favourites of the criteria (on F, may be
        /// null), table FAVORITE.
        /// </summary>
        public DataSet GetFavorites(int userId, FilterCriteriaCollection filters, string sortBy, string order, int pageNumber, int pageSize)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER_FAVORITE", userId } };
            // F.ID_FAVORITE follows the chosen sort, so equal values keep a fixed order across
            // pages.
            return dataAccess.ExecuteQuery(Select + Where(filters, parameters, "F", null) + " ORDER BY " + OrderBy(sortBy, order, "F.ID_FAVORITE") + ", F.ID_FAVORITE",
                parameters, "FAVORITE", pageNumber, pageSize);
        }

        public DataSet GetFavorite(int userId, int favoriteId)
        {
            // The favourite ID is also bound to the user, so a favourite that belongs to another
            // user gives an empty table.
            return dataAccess.ExecuteQuery(Select + " AND F.ID_FAVORITE=@ID_FAVORITE", new Hashtable { { "@ID_USER_FAVORITE", userId }, { "@ID_FAVORITE", favoriteId } }, "FAVORITE");
        }

        public int FavoritesCount(int userId)
        {
            return Count("FROM USERS_FAVORITES WHERE ID_USER_FAVORITE=@ID_USER_FAVORITE", new Hashtable { { "@ID_USER_FAVORITE", userId } });
        }

        public int FavoritesCount(int userId, string favoriteType)
        {
            // favoriteType is compared with the stored text, "PROCESS" or "VIEW".
            return Count("FROM USERS_FAVORITES WHERE ID_USER_FAVORITE=@ID_USER_FAVORITE AND ID_FAVORITE_TYPE=@TYPE", new Hashtable { { "@ID_USER_FAVORITE", userId }, { "@TYPE", favoriteType } });
        }

        /// <summary>
        /// Adds the process (or the owner's view) to the user's favourites; FavoritesException when
        /// it is one already.
        /// </summary>
        public void InsertFavorite(bool isView, int userId, int processId, int viewNumber, int ownerId, string description)
        {
            // The duplicate check uses the same key the row will be stored with: viewer, owner and
            // view number, or viewer and process.
            if (isView ? IsFavoriteView(viewNumber, ownerId, userId) : IsFavoriteProcess(processId, userId))
                throw new FavoritesException(FavoritesException.AlreadyFavorite, "This favourite exists already.");
            // The ID is one above the largest in the whole table, not per user. On an empty table
            // MAX gives no value, and the fallback 0 makes the first ID 1.
            int favoriteId = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT MAX(ID_FAVORITE) FROM USERS_FAVORITES", new Hashtable()), 0) + 1;
            // Only the columns of the chosen type are filled; the others are bound as null. An
            // empty description is stored as null, so the COALESCE in Select falls back to the
            // process or view description.
            dataAccess.ExecuteNonQuery("INSERT INTO USERS_FAVORITES (ID_FAVORITE, ID_USER_FAVORITE, ID_FAVORITE_TYPE, ID_PROCESS, NUM_VIEW, ID_USER, DESCRIPTION, DATE_CREATION)" +
                " VALUES (@ID_FAVORITE, @ID_USER_FAVORITE, @TYPE, @ID_PROCESS, @NUM_VIEW, @ID_USER, @DESCRIPTION, @DATE_CREATION)", new Hashtable {
                    { "@ID_FAVORITE", favoriteId }, { "@ID_USER_FAVORITE", userId }, { "@TYPE", isView ? "VIEW" : "PROCESS" },
                    { "@ID_PROCESS", isView ? (object)null : processId }, { "@NUM_VIEW", isView ? (object)viewNumber : null }, { "@ID_USER", isView ? (object)ownerId : null },
                    { "@DESCRIPTION", string.IsNullOrEmpty(description) ? null : description }, { "@DATE_CREATION", DateTime.UtcNow } });
        }

        public void RemoveFavorite(bool isView, int userId, int processId, int viewNumber, int ownerId)
        {
            // All four values are bound, but the condition names only those of the chosen type.
            dataAccess.ExecuteNonQuery("DELETE FROM USERS_FAVORITES WHERE ID_USER_FAVORITE=@ID_USER_FAVORITE AND " +
                (isView ? "ID_FAVORITE_TYPE='VIEW' AND NUM_VIEW=@NUM_VIEW AND ID_USER=@ID_USER" : "ID_FAVORITE_TYPE='PROCESS' AND ID_PROCESS=@ID_PROCESS"),
                new Hashtable { { "@ID_USER_FAVORITE", userId }, { "@ID_PROCESS", processId }, { "@NUM_VIEW", viewNumber }, { "@ID_USER", ownerId } });
        }

        public void RemoveFavorite(int favoriteId)
        {
            // Deletes by ID alone, whatever the user.
            dataAccess.ExecuteNonQuery("DELETE FROM USERS_FAVORITES WHERE ID_FAVORITE=@ID_FAVORITE", new Hashtable { { "@ID_FAVORITE", favoriteId } });
        }

        public void UpdateFavorite(int favoriteId, string description)
        {
            // Unlike InsertFavorite, this writes the description as given, so an empty string is
            // not turned into null.
            dataAccess.ExecuteNonQuery("UPDATE USERS_FAVORITES SET DESCRIPTION=@DESCRIPTION WHERE ID_FAVORITE=@ID_FAVORITE", new Hashtable { { "@ID_FAVORITE", favoriteId }, { "@DESCRIPTION", description } });
        }

        public bool IsFavoriteProcess(int processId, int userId)
        {
            return Count("FROM USERS_FAVORITES WHERE ID_USER_FAVORITE=@ID_USER_FAVORITE AND ID_FAVORITE_TYPE='PROCESS' AND ID_PROCESS=@ID_PROCESS",
                new Hashtable { { "@ID_USER_FAVORITE", userId }, { "@ID_PROCESS", processId } }) > 0;
        }

        public bool IsFavoriteView(int viewNumber, int ownerId, int userId)
        {
            // A view is identified by its owner and number together, as in the join of Select.
            return Count("FROM USERS_FAVORITES WHERE ID_USER_FAVORITE=@ID_USER_FAVORITE AND ID_FAVORITE_TYPE='VIEW' AND NUM_VIEW=@NUM_VIEW AND ID_USER=@ID_USER",
                new Hashtable { { "@ID_USER_FAVORITE", userId }, { "@NUM_VIEW", viewNumber }, { "@ID_USER", ownerId } }) > 0;
        }

        #endregion

        #region Process versions

        /// <summary>
        /// The active version of the named process other than the given one, 0 when none: the
        /// version whose favourites a newly activated version takes over.
        /// </summary>
        public int GetActiveProcessId(int processId, string processName)
        {
            // MAX picks the highest ID when several other versions are active; when none is, the
            // fallback gives 0.
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT MAX(ID_PROCESS) FROM WFPROCESS WHERE NAME=@NAME AND ID_PROCESS<>@ID_PROCESS AND ID_PROCESS_STATUS='ACTIVE'",
                new Hashtable { { "@NAME", processName }, { "@ID_PROCESS", processId } }), 0);
        }

        public bool IsProcessFavorite(int processId)
        {
            // Counts favourites of any user, not of one.
            return Count("FROM USERS_FAVORITES WHERE ID_FAVORITE_TYPE='PROCESS' AND ID_PROCESS=@ID_PROCESS", new Hashtable { { "@ID_PROCESS", processId } }) > 0;
        }

        /// <summary>
        /// Moves the favourites of the former version onto the new one.
        /// </summary>
        public void UpdateFavoriteProcess(int processId, int formerProcessId)
        {
            // One statement moves every user's process favourites from the former ID; view
            // favourites are left as they are.
            dataAccess.ExecuteNonQuery("UPDATE USERS_FAVORITES SET ID_PROCESS=@ID_PROCESS WHERE ID_FAVORITE_TYPE='PROCESS' AND ID_PROCESS=@FORMER_ID_PROCESS",
                new Hashtable { { "@ID_PROCESS", processId }, { "@FORMER_ID_PROCESS", formerProcessId } });
        }

        #endregion
    }
}
