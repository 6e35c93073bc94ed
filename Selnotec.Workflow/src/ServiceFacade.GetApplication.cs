/*
 * Returns a single application to an administrator or process folder manager, read from the
 * read-only database in the viewer's language and shaped by GetApplicationResponse from the first
 * result row. A separate helper turns a payload's global activity ID into numeric process and
 * activity numbers.
 */
using System;
using System.Data;
using System.Globalization;

using Selnotec.My;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    #region Service façade class

    public partial class ServiceFacade
    {
        #region Core private utility methods

        private static void GetActivityNumberFromPayload(dynamic payload, out int processNumber, out int activityNumber)
        {
            processNumber = -1;
            activityNumber = -1;

            // First, check if we were given an activity ID.
            if (HasProperty(payload.args, "id"))
            {
                // The first part of the relative ID is the process number and the second is the
                // activity number. Invariant culture keeps parsing independent of the server
                // locale, and a non-numeric part throws FormatException.
                string[] idParts = FromGlobalIdToRelativeId(WorkflowSchemaTypes.Activity, (string)payload.args.id);
                processNumber = int.Parse(idParts[0], CultureInfo.InvariantCulture);
                activityNumber = int.Parse(idParts[1], CultureInfo.InvariantCulture);
            }
            else
                throw new ArgumentException("An activity ID is required.");
        }

        #endregion

        private dynamic GetApplication(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Either role is enough, and any other viewer is refused before the database is
            // touched.
            if (viewer.IsAdministrator == false && viewer.IsProcessFolderManager == false)
                throw new UnauthorizedAccessException("Unauthorized access to the application.");
            // Get the data.
            ApplicationsManager applicationsManager = new ApplicationsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            DataSet auxDs = applicationsManager.GetApplication(GetApplicationNumber(payload.args), null, viewer.LanguageCode);

            // Only the first row of the first table is used, so an empty result fails on the
            // indexer.
            return GetApplicationResponse(auxDs.Tables[0].DefaultView[0], viewer);

        } // private GetApplication
    }
    #endregion
}
