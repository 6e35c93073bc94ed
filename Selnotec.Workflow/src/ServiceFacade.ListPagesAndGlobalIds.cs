/*
 * Helpers for a query-style service that read optional sort settings from a dynamic payload, shape
 * paged list responses, format dates and flags, and convert between database ids and opaque global
 * ids. GetSortColumns calls GetOrderBy, which uses HasProperty to walk nested keys of the
 * payload's args as dictionaries. A global id is Base64 of the UTF-8 text "Type:id". ToGlobalId
 * builds one, and FromGlobalId and GetTypeFromGlobalId take it apart, turning any decoding failure
 * into an ArgumentException.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using Selnotec.My.Collections;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using DalviVio.My;
using W = Selnotec.Workflow;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private static void GetOrderBy(dynamic payload, out string field, string fieldByDefault, out string direction, string directionByDefault)
        {
            // Absent keys and empty strings are treated the same, so the caller's defaults apply
            // to both the field and the direction.
            field = HasProperty(payload.args, "orderBy.field") ? (string)payload.args.orderBy.field : null;
            if (string.IsNullOrEmpty(field))
            {
                field = fieldByDefault;
            }
            direction = HasProperty(payload.args, "orderBy.direction") ? (string)payload.args.orderBy.direction : null;
            if (string.IsNullOrEmpty(direction))
            {
                direction = directionByDefault;
            }
        }

        private static KeyedList GetSortColumns(dynamic payload, string fieldByDefault, string directionByDefault, Hashtable fieldsMapping)
        {
            KeyedList sortColumns = new KeyedList();
            string field, direction;
            GetOrderBy(payload, out field, fieldByDefault, out direction, directionByDefault);
            // The client-facing field name is translated through fieldsMapping. An unmapped name
            // gets null from the Hashtable indexer rather than an error.
            sortColumns.Add(fieldsMapping[field], direction);
            return sortColumns;
        }

        private static object GetEmptyListPage()
        {
            return new
            {
                totalCount = 0,
                hasNextPage = false,
                hasPreviousPage = false,
                responseList = new List<object>()
            };
        }

        /// <summary>
        /// Example: totalCount 25, startIndex 20 and rowCount 5 give 25 &lt; 25, so hasNextPage is
        /// false, while startIndex 20 makes hasPreviousPage true.
        /// </summary>
        private static object GetListPage(int totalCount, int rowCount, int startIndex, List<object> responseList)
        {
            return new
            {
                totalCount,
                hasNextPage = (startIndex + rowCount) < totalCount,
                hasPreviousPage = startIndex > 0,
                responseList
            };
        }

        /// <summary>
        /// The object must be castable to IDictionary&lt;string, object&gt;, as an ExpandoObject
        /// is, or the cast throws. A dotted name such as "orderBy.field" is true only when each
        /// step exists and every step before the last is itself a dictionary.
        /// </summary>
        private static bool HasProperty(dynamic dynamicObject, string propertyName)
        {
            if (dynamicObject == null)
            {
                return false;
            }

            IDictionary<string, object> dict = (IDictionary<string, object>)dynamicObject;
            if (!propertyName.Contains("."))
            {
                return dict.ContainsKey(propertyName);
            }
            bool result = false;
            string[] properties = propertyName.Split('.');
            for (int i = 0; i < properties.Length; i++)
            {
                if (!dict.ContainsKey(properties[i]))
                {
                    break;
                }
                if (i == properties.Length - 1)
                {
                    result = true;
                    break;
                }
                // A non-dictionary value partway along the path ends the walk with false.
                if (!(dict[properties[i]] is IDictionary<string, object>))
                {
                    break;
                }
                dict = (IDictionary<string, object>)dict[properties[i]];
            }
            return result;
        }

        private static string ToIsoDate(object dateObject)
        {
            if (dateObject == null || dateObject == DBNull.Value)
            {
                return null;
            }
            // The Z is literal text in the format string and the DateTime's Kind is not consulted,
            // so the stored value is printed as is.
            return ((DateTime)dateObject).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        private static bool ConvertLiteralToBoolean(string literal)
        {
            // Only the exact uppercase "Y" is true. Null, "y" and any other text give false.
            return literal == "Y";
        }

        private static string ToGlobalIdOrNull(WorkflowSchemaTypes type, object id)
        {
            // Both null and DBNull map to null, so nullable database columns pass straight
            // through.
            return id == null || id == DBNull.Value ? null : ToGlobalId(type, id);
        }

        private static string ToGlobalId(WorkflowSchemaTypes type, dynamic id)
        {
            // The id is joined by string concatenation, so an integer 42 becomes the text
            // "<type>:42" before UTF-8 encoding and Base64.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(type.ToString() + ":" + id));
        }

        private static string FromGlobalId(WorkflowSchemaTypes type, string globalId)
        {
            string decodedTypeFromGlobalId, decodedIdFromGlobalId;
            try
            {
                // Invalid Base64, and text with no colon (which makes decoded[1] go out of range),
                // both fall into the catch. Only the first two colon-separated parts are read, so
                // an id containing a colon is cut at that colon.
                string[] decoded = Encoding.UTF8.GetString(Convert.FromBase64String(globalId)).Split(':');
                decodedTypeFromGlobalId = decoded[0];
                decodedIdFromGlobalId = decoded[1];
            }
            catch
            {
                throw new System.ArgumentException("The ID is invalid.");
            }
            // The type name is compared ignoring case.
            if (string.IsNullOrEmpty(decodedTypeFromGlobalId)
                || !string.Equals(decodedTypeFromGlobalId, type.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                throw new System.ArgumentException("The ID is invalid. The expected type is " + type.ToString() + ", but got " + decodedTypeFromGlobalId + ".");
            }
            if (string.IsNullOrEmpty(decodedIdFromGlobalId))
            {
                throw new System.ArgumentException("The ID is invalid.");
            }
            return decodedIdFromGlobalId;
        }

        private static WorkflowSchemaTypes GetTypeFromGlobalId(string globalId)
        {
            try
            {
                string decodedTypeFromGlobalId = Encoding.UTF8.GetString(Convert.FromBase64String(globalId)).Split(':')[0];
                // Enum.Parse here is case-sensitive, unlike the check in FromGlobalId, and it also
                // accepts numeric text.
                return (WorkflowSchemaTypes)Enum.Parse(typeof(WorkflowSchemaTypes), decodedTypeFromGlobalId);
            }
            catch
            {
                throw new System.ArgumentException("The ID is invalid.");
            }
        }
    }
}
