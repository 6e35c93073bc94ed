/*
 * Builds an anonymous category response from a data row and a request payload, and reads a numeric
 * category ID back out of a payload's global ID string.
 */
using System;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private static dynamic GetCategoryResponse(DataRowView row, dynamic payload)
        {
            string id = ToGlobalId(WorkflowSchemaTypes.Category, row["ID_CATEGORY"]);
            string name = DataAccess.GetStringFieldValue(row, "NAME");
            string description = DataAccess.GetStringFieldValue(row, "DESCRIPTION");
            // userId and onBehalfOf come from payload.args rather than the row, and each is null
            // when its property is absent.
            string userId = (HasProperty(payload.args, "userId") ? ((string)payload.args.userId) : null);
            string onBehalfOf = (HasProperty(payload.args, "onBehalfOf") ? ((string)payload.args.onBehalfOf) : null);
            return new
            {
                id = id,
                name = name,
                description = description,
                userId = userId,
                onBehalfOf = onBehalfOf
            };
        }

        private static int GetCategoryNumber(dynamic payload)
        {
            int id;
            // Without an id property the method throws instead of returning a default number.
            if (HasProperty(payload, "id")) id = FromGlobalIdToNumericId(WorkflowSchemaTypes.Category, (string)payload.id);
            else throw new ArgumentException("A category ID is required.");
            return id;
        }
    }
}
