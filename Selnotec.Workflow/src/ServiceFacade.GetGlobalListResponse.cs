/*
 * Builds the response object for one global-list data row, turning database IDs into global IDs
 * and adding a link for downloading the list definition. Connection, provider and select-command
 * details are included only for administrators. The caller's userId and onBehalfOf arguments are
 * copied over from the request payload.
 */
using System;
using System.Data;
using System.Web;

namespace Selnotec.Workflow
{
  public partial class ServiceFacade
  {
    private object GetGlobalListResponse(DataRow row, dynamic payload, bool isAdministrator)
    {
      int globalListId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["ID_LIST"], -1);

      string name = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["NAME"]);
      int? participantId = Selnotec.My.Data.DataAccess.GetNullableInt32FieldValue(row, "ID_PARTICIPANT");

      string connectionName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["CONNECTION_NAME"]);
      string connectionString = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["CONNECTION_STRING"]);
      string selectCommand = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["SELECT_COMMAND"]);
      // The raw PROVIDER_NAME value is resolved through a ListsManager that is built on the
      // read-only database settings.
      string providerName = new Selnotec.Workflow.Processes.Design.ListsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString).GetProviderNameValue(Selnotec.My.Data.DataAccess.GetStringFieldValue(row["PROVIDER_NAME"]));
      string id = ToGlobalId(ServiceFacade.WorkflowSchemaTypes.GlobalList, globalListId);
      // Non-administrators get null for all four connection fields. For administrators, an empty
      // name, connection string or command also becomes null; the provider name is passed through
      // as it is.
      string binderConnectionName = isAdministrator && !String.IsNullOrEmpty(connectionName) ? connectionName : null;
      string binderConnectionString = isAdministrator && !String.IsNullOrEmpty(connectionString) ? connectionString : null;
      string providerNameValue = isAdministrator ? providerName : null;
      string selectCommandValue = isAdministrator && !String.IsNullOrEmpty(selectCommand) ? selectCommand : null;

      return new
      {
        id = id,
        name = name,
        participantId = participantId.HasValue ? ToGlobalId(ServiceFacade.WorkflowSchemaTypes.GlobalParticipant, participantId) : null,
        dateUpdated = ToIsoDate(row["DATE_UPDATE"]),
        userUpdatedId = ToGlobalId(ServiceFacade.WorkflowSchemaTypes.User, row["ID_USER_UPDATE"]),
        connectionName = binderConnectionName,
        connectionString = binderConnectionString,
        providerName = providerNameValue,
        selectCommand = selectCommandValue,
        definition = new
        {
          filename = ReplaceDangerousCharacters(name) + ".xml",
          name = name,
          contentType = "application/xml",
          href = settings.ApplicationUrl + String.Format(SendGlobalListDefinitionEndpoint, ToGlobalId(ServiceFacade.WorkflowSchemaTypes.GlobalList, Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["ID_LIST"], -1)))
        },
        userId = HasProperty(payload.args, "userId") ? (string)payload.args.userId : null,
        onBehalfOf = HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null
      };
    }
  }
}
