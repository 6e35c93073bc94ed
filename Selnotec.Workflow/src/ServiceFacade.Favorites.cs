namespace Selnotec.Workflow
{
using System;
using System.Data;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

public partial class ServiceFacade
{
    private object GetFavorite(WorkflowUserIdentity viewer, dynamic payload)
    {
        bool isSameAsViewer;
        WorkflowUserIdentity targetUser = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

        // Callers pass only when GetCurrentOperationUserIdentity reports that the viewer acts for
        // itself or the viewer is an administrator; every other caller is rejected before the
        // payload is read further.
        if (!isSameAsViewer && !viewer.IsAdministrator) throw new UnauthorizedAccessException("Unauthorized access to the favorite.");

        if (!HasProperty(payload.args, "id")) throw new ArgumentException("A favorite ID is required.");
        int favoriteId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Favorite, (string) payload.args.id);

        FavoritesManager favorites = new FavoritesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
        // Keyed by the target user, so an impersonating administrator sees that user's favorite.
        DataSet data = favorites.GetFavorite(targetUser.UserId, favoriteId);

        // Only the first row of the first table becomes the response; an empty table means no
        // favorite with this ID for the target user.
        if (data.Tables[0].Rows.Count > 0)
            return GetFavoriteResponse(data.Tables[0].DefaultView[0], payload);
        else
            throw new InvalidOperationException("The favorite does not exist.");
    }
}

}
