/*
 * Two private request handlers, each taking the caller's identity and a dynamic payload whose args
 * carry the inputs. DeleteFavorite decodes a global favorite id, checks on the main database that
 * the favorite is in the viewer's list, removes it, and echoes clientMutationId. GetDirectory
 * checks the viewer's roles, then reads the directory from the read-only database and shapes the
 * first row into the response.
 */
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Data;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object DeleteFavorite(WorkflowUserIdentity viewer, dynamic payload)
        {
            // An absent id stops the mutation before any database work is done.
            if (!HasProperty(payload.args, "input.id"))
            {
                throw new ArgumentException("A favorite ID is required.");
            }

            Int32 favoriteId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Favorite, (string)payload.args.input.id);
            Int32 userId = viewer.UserId;

            string clientMutationId;
            if (HasProperty(payload.args, "input.clientMutationId"))
            {
                clientMutationId = (string)payload.args.input.clientMutationId;
            }
            else
            {
                clientMutationId = null;
            }

            FavoritesManager favoritesManager = new FavoritesManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);
            // The lookup is scoped to the viewer's user id, while RemoveFavorite takes only the
            // favorite id, so this check keeps users from deleting favorites outside their own
            // list.
            DataSet favoriteDataSet = favoritesManager.GetFavorite(userId, favoriteId);
            DataRowCollection rows = favoriteDataSet.Tables["FAVORITE"].Rows;
            if (rows.Count > 0)
            {
                favoritesManager.RemoveFavorite(favoriteId);
            }
            else
            {
                throw new InvalidOperationException("The favorite does not exist in your favorite list.");
            }

            // When the input omits clientMutationId, the echoed value is null.
            var result = new
            {
                clientMutationId = clientMutationId // must contain the same value as the clientMutationId passed in input
            };

            return result;
        }

        private object GetDirectory(WorkflowUserIdentity viewer, dynamic payload)
        {
            Int32 directoryId;
            GetDirectoryNumbersFromPayload(payload, out directoryId);

            dynamic hasUserAsMember = HasProperty(payload.args, "userAsMember");

            // userAsMember is false unless the args both contain it and set it true.
            bool userAsMember = hasUserAsMember && (bool)payload.args.userAsMember;
            // Administrators pass both checks, and process folder managers pass only when
            // userAsMember is false. Every other viewer is refused.
            if (userAsMember && ! viewer.IsAdministrator)
            { 
                // Prevent unauthorized access of full information.
                throw new UnauthorizedAccessException("Unauthorized access to the directory.");
            }

            if (!userAsMember && !viewer.IsAdministrator && !viewer.IsProcessFolderManager)
            {
                // Prevent access of basic information.
                throw new UnauthorizedAccessException("Unauthorized access to the directory.");
            }

            DirectoriesManager directoriesManager = new DirectoriesManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            DataSet dataSet = directoriesManager.GetDirectory(directoryId, GetDirectoryTableColumns());

            if (dataSet.Tables[0].Rows.Count > 0)
            {
                // Only the first row is used when the query returns several.
                object data = GetDirectoryResponse(dataSet.Tables[0].DefaultView[0], viewer);

                return data;
            }

            throw new InvalidOperationException("The directory does not exist.");
        }
    }
}
