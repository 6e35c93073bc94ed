namespace Selnotec.Workflow;

public partial class ServiceFacade
{
    /// <summary>
    /// Returns the request ID that corresponds to a request field.
    /// </summary>
    /// <param name="field">An object representing a request field.</param>
    /// <returns>An integer value corresponding to a request ID.</returns>
    private static int GetRequestNumberFromField(dynamic field)
    {
        // -1 marks "not found"; a resolved ID or number below zero is treated the same as missing.
        int id = -1;
        if (HasProperty(field, "id"))
        {
            id = FromGlobalIdToNumericId(WorkflowSchemaTypes.Request, field.id);
        }
        // A negative result from the global ID falls back to the number field, so either field
        // alone is enough.
        if (id < 0 && HasProperty(field, "number"))
        {
            id = field.number;
        }
        if (id < 0)
        {
            throw new System.ArgumentException("A request ID or number is required.");
        }
        return id;
    }

    /// <summary>
    /// Returns the user information that corresponds to the provided ID or system identifier.
    /// </summary>
    /// <param name="viewer">The viewer.</param>
    /// <param name="payload">An object representing the payload data (an ID or system identifier).</param>
    /// <returns>An object representing a user.</returns>
    private object GetUser(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
    {
        dynamic args = payload.args;
        Selnotec.Workflow.Directories.DirectoriesManager directoriesManager = new(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
        System.Data.DataSet usersDataSet;
        if (HasProperty(args, "id"))
        {
            // The id field is only checked for presence here; its value is read from the payload
            // by GetUserNumbersFromPayload.
            GetUserNumbersFromPayload(payload, out int userNumber);
            usersDataSet = directoriesManager.GetUser(userNumber, GetUserTableColumns(), false);
        }
        else if (HasProperty(args, "systemIdentifier"))
        {
            Selnotec.My.Data.FilterCriteriaCollection filterCriteriaCollection = new();
            // A null system identifier becomes an empty string, so the filter still runs and an
            // unknown user is reported as not existing.
            string objectSid = args.systemIdentifier == null ? string.Empty : (string)args.systemIdentifier;
            filterCriteriaCollection.Add(new Selnotec.My.Data.FilterCriteria("OBJECTSID", objectSid, Selnotec.My.Data.ComparisonOperators.Equal));
            usersDataSet = directoriesManager.GetUsers(0, 0, GetUserTableColumns(), null, filterCriteriaCollection);
        }
        else
        {
            throw new System.ArgumentException("A user ID or system identifier is required.");
        }
        // Only the first row is used, so duplicate matches return whichever row comes first in the
        // default view.
        if (usersDataSet.Tables[0].Rows.Count <= 0)
        {
            throw new System.InvalidOperationException("The user does not exist.");
        }
        return GetUserResponse(usersDataSet.Tables[0].DefaultView[0], viewer);
    }
}
