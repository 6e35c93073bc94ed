namespace Selnotec.Workflow {
    using System;
    using System.Data;
    using Selnotec.Security;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;

    public partial class ServiceFacade {
        #region mutation resolvers
        /// <summary>
        /// Updates a favorite's description.
        /// </summary>
        /// <remarks>
        /// Note that only the favorite's description can be updated. The user must have ownership of the favorite item.
        /// </remarks>
        private object UpdateFavorite(WorkflowUserIdentity viewer, dynamic payload) {
            // check for favorite ID
            if (!HasProperty(payload.args, "input.id")) {
                throw new ArgumentException("A favorite ID is required.");
            }
            // The global id is converted before the description is checked, so a malformed id
            // fails first even when the description is also missing.
            int favoriteID = FromGlobalIdToNumericId(WorkflowSchemaTypes.Favorite, (string)payload.args.input.id);
            // check for description
            if (!HasProperty(payload.args, "input.description")) {
                throw new ArgumentException("A description is required.");
            }
            string description = payload.args.input.description;
            // check for client mutation ID
            string clientMutationId;
            if (HasProperty(payload.args, "input.clientMutationId")) {
                clientMutationId = payload.args.input.clientMutationId;
            }
            else {
                // An absent client mutation id is echoed back as null rather than rejected.
                clientMutationId = null;
            }

            FavoritesManager favoritesManager = new FavoritesManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            // make sure that the favorite that is being updated belongs to the user
            DataSet favorites = favoritesManager.GetFavorite(viewer.UserId, favoriteID);
            // The lookup is filtered by both user and favorite, so an empty table means the
            // favorite is missing or belongs to someone else. Both cases give the same error.
            if (favorites.Tables["FAVORITE"].Rows.Count > 0) {
                favoritesManager.UpdateFavorite(favoriteID, description);
            }
            else {
                throw new InvalidOperationException("The favorite does not exist in your favorite list.");
            }

            favorites.Tables["FAVORITE"].Rows[0]["DESCRIPTION"] = description;
            favorites.Tables[0].AcceptChanges();

            // The favorite is returned as a global id, not the numeric key used in storage.
            return new {
                clientMutationId = clientMutationId,
                favorite = ToGlobalId(WorkflowSchemaTypes.Favorite, favoriteID)
            };
        }
        #endregion
    }
}
