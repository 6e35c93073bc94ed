/*
 * Turns a favorite data row plus request arguments into an anonymous response object, and reads
 * the user and view numbers out of a payload's view item id.
 */
using System;
using System.Data;
using System.Globalization;
using Selnotec.My.Data;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        static object GetFavoriteResponse(DataRowView row, dynamic payload)
        {
            string favoriteId = ToGlobalId(WorkflowSchemaTypes.Favorite, row["ID_FAVORITE"]);
            string idUser = ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER_FAVORITE"]);
            string description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]);
            string favoriteType = DataAccess.GetStringFieldValue(row["ID_FAVORITE_TYPE"]);
            // A PROCESS favorite points at a process, from ID_PROCESS; any other type points at a
            // view identified by ID_USER and NUM_VIEW.
            string idProcessView = (DataAccess.GetStringFieldValue(row["ID_FAVORITE_TYPE"]) == "PROCESS")
                ? ToGlobalId(WorkflowSchemaTypes.Process, row["ID_PROCESS"])
                : RelativeIdToGlobalId(WorkflowSchemaTypes.View, row["ID_USER"], row["NUM_VIEW"]);
            // Echoes onBehalfOf from the request arguments, or null when absent.
            string onBehalfOf = (HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null);
            return new { id = favoriteId, userId = idUser, description = description, favoriteType = favoriteType, processViewId = idProcessView, onBehalfOf = onBehalfOf };
        }
        static void GetFavoriteViewNumbersFromPayload(dynamic payload, out int idUser, out int numView)
        {
            idUser = numView = -1;
            // Without input.itemId this throws instead of returning the -1 values.
            if (HasProperty(payload.args, "input.itemId"))
            {
                string[] viewIdParts = FromGlobalIdToRelativeId(WorkflowSchemaTypes.View, (string)payload.args.input.itemId);
                // The first id part is the user, the second the view number; non-numeric parts
                // make int.Parse throw.
                idUser = int.Parse(viewIdParts[0], CultureInfo.InvariantCulture);
                numView = int.Parse(viewIdParts[1], CultureInfo.InvariantCulture);
            }
            else
                throw new ArgumentException("A favorite ID is required.");
        }
    }
}
