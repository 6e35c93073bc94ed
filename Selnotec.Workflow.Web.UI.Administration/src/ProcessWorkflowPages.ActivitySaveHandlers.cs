/*
 * Saves changes to a process workflow's activities using HTTP parameters read through the
 * PageController. Each handler creates its own ProcessWorkflowsManager from the controller's
 * database provider and connection string. It loads the affected rows into a DataSet filtered by
 * process and activity, changes columns and passes the DataSet back to the manager with the
 * current user's identity. The handlers rename an activity, add, update or delete an activity's
 * notification entries, or assign a participant to an activity found by name.
 */
using Selnotec.Web.UI;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using System;
using System.Data;
using System.Data.Common;
using System.Web;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowPages
    {       
        #region Public Static Methods

        /// <summary>
        /// Renames one activity. The activity arrives by its current name in NAME_ACTIVITY_FROM and
        /// is resolved to its numeric id, which then selects the row to rewrite.
        /// </summary>
        public static void SaveActivityFromWorkFlow(PageController pageController)
        {
            // Get the URL parameters
            string activityId = pageController.GetHttpParameter("NAME_ACTIVITY_FROM");
            // A missing or empty target name stays empty. Any other name is passed through
            // Helper.EncodeName with the controller's ANSI restriction, so the uniqueness check
            // and the stored NAME both use the encoded form.
            string newActivityName = string.IsNullOrEmpty(pageController.GetHttpParameter("NAME_ACTIVITY_TO")) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME_ACTIVITY_TO"), true, null, pageController.AdministrationRestrictNamesToAnsi);
            // A missing ID_PROCESS becomes -1.
            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            ProcessWorkflowsManager pwManager = new ProcessWorkflowsManager(new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString));

            // find the Id of the activity (names are unique per process, IDs are unique per BPA)
            int idActivity = pwManager.GetActivityId(processId, activityId);
            // The row is selected by the resolved id plus the process, not by name.
            FilterCriteriaCollection criterias = new FilterCriteriaCollection();
            criterias.Add(new FilterCriteria("ID_ACTIVITY", idActivity));
            criterias.Add(new FilterCriteria("ID_PROCESS", processId));

            // The activity's own id is passed with the new name. If a duplicate is found, an error
            // is written with the client callback closeActionDialog(false) and nothing is saved.
            if (pwManager.ProcessWorkflowExists(processId, newActivityName, idActivity))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                                                pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueName")),
                                                true,
                                                "closeActionDialog(false)");
                return;
            }

            // The activity must exist. If the table is empty, Rows[0] throws
            // IndexOutOfRangeException.
            DataSet dataSet = pwManager.GetProcessWorkflow(0, 0, null, null, criterias, false);
            DataRow row = dataSet.Tables["WFACTIVITY"].Rows[0];

            // The key columns are set along with NAME before the whole DataSet goes to
            // UpdateProcessWorkflow.
            row["ID_ACTIVITY"] = idActivity;
            row["ID_PROCESS"] = processId;
            row["NAME"] = newActivityName;

            pwManager.UpdateProcessWorkflow(dataSet, pageController.CurrentUserIdentity);
        }

        /// <summary>
        /// Handles add, update and delete requests for activity notifications, chosen by the Y/N
        /// flags. The add or update path runs first, then the delete path, so one request with
        /// several flags runs both.
        /// </summary>
        public static void SaveFormNotify(PageController pageController)
        {
            // Get the parameters
            int notifyId = 0;
            // These stay null unless the request is an add or an update. A null template later
            // becomes DBNull.
            string eventId = null;
            string recipientValue = null;
            string templateId = null;
            string mapTo = null;

            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            pageController.GetHttpParameter("ID_ACTIVITY_TYPE");
            pageController.GetHttpParameter("ID_EXEC_TYPE");
            // Only the exact value "Y" sets a flag. A missing parameter defaults to "N".
            bool deleteRequest = (pageController.GetHttpParameter("DELETE_REQUEST", "N") == "Y");
            bool addNewRequest = (pageController.GetHttpParameter("ADDNEW_REQUEST", "N") == "Y");
            bool updateRequest = (pageController.GetHttpParameter("UPDATE_REQUEST", "N") == "Y");
            if (updateRequest || deleteRequest)
            {
                // NUM_NOTIFY names the existing entry to change or delete. It becomes -1 if
                // missing. For adds, notifyId is assigned later from the manager.
                notifyId = pageController.GetInt32HttpParameter("NUM_NOTIFY", -1);
            }
            if (addNewRequest || updateRequest)
            {
                if (addNewRequest)
                {
                    // Event and template are read here only for adds. An update reads them inside
                    // its switch, and only for the column being changed.
                    eventId = pageController.GetHttpParameter("ID_NOTIFY_TYPE");
                    templateId = pageController.GetHttpParameter("ID_RELDATA_TEMPLATE");
                }
                mapTo = pageController.GetHttpParameter("MAPTO");
                // The recipient comes from a different parameter depending on MAPTO. For example,
                // MAPTO=PARTICIPANT with RECIPIENT=7 gives "7", which later lands in
                // ID_PARTICIPANT. MAPTO=EMAILS_ADDR reads the EMAILS_ADDR parameter instead.
                recipientValue = pageController.GetHttpParameter(mapTo == "EMAILS_ADDR" ? "EMAILS_ADDR" : "RECIPIENT");
            }

            ProcessWorkflowsManager pwManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            try
            {
                // UPDATE_COL picks the single column an update changes: Event, Recipient or
                // Template. Any other value rewrites only the key columns.
                string updateColumn = pageController.GetHttpParameter("UPDATE_COL");
                FilterCriteriaCollection filter;
                if (addNewRequest || updateRequest)
                {
                    filter = new FilterCriteriaCollection();
                    // Set filter criteria
                    filter.Add(new FilterCriteria("ID_PROCESS", processId));
                    filter.Add(new FilterCriteria("ID_ACTIVITY", idActivity));

                    DataSet dataSet;
                    DataRow row;
                    if (addNewRequest)
                    {
                        // Get a default new record
                        filter.Add(new FilterCriteria("NUM_NOTIFY", -1));
                        // The returned table supplies the columns for NewRow. The new row is not
                        // part of the table until Rows.Add below.
                        dataSet = pwManager.GetActivityNotifications(null, null, filter);
                        row = dataSet.Tables["WFACTIVITY_NOTIFY"].NewRow();

                        // Set the data for the new row
                        row["ID_PROCESS"] = processId;
                        row["ID_ACTIVITY"] = idActivity;
                        // The manager issues the new NUM_NOTIFY for this process and activity. The
                        // same value is written back to the client after saving.
                        notifyId = pwManager.GetNewActivityNotificationsIdentifier(processId, idActivity);
                        row["NUM_NOTIFY"] = notifyId;
                        row["ID_NOTIFY_TYPE"] = eventId;
                        if (templateId == null)
                        {
                            row["ID_RELDATA_TEMPLATE"] = DBNull.Value;
                        }
                        else
                        {
                            row["ID_RELDATA_TEMPLATE"] = templateId;
                        }
                        row["MAPTO"] = mapTo;
                    }
                    else
                    {
                        // Get the record to be updated
                        filter.Add(new FilterCriteria("NUM_NOTIFY", notifyId));
                        dataSet = pwManager.GetActivityNotifications(null, null, filter);
                        // The update relies on the notification table being the first table and on
                        // the entry existing. If no row matches, Rows[0] throws, and the catch
                        // block reports the exception.
                        row = dataSet.Tables[0].Rows[0];

                        row["ID_PROCESS"] = processId;
                        row["ID_ACTIVITY"] = idActivity;
                        row["NUM_NOTIFY"] = notifyId;

                        switch (updateColumn)
                        {
                            case "Event":
                                row["ID_NOTIFY_TYPE"] = pageController.GetHttpParameter("ID_NOTIFY_TYPE");
                                break;
                            case "Recipient":
                                row["MAPTO"] = mapTo;
                                // Switching the recipient away from email clears the stored
                                // addresses. Other recipient columns are not cleared here.
                                if (mapTo != "EMAILS_ADDR")
                                {
                                    // We need to nullify them so they are not mixed up
                                    row["EMAILS_ADDR"] = DBNull.Value;
                                }
                                break;
                            case "Template":
                                templateId = pageController.GetHttpParameter("ID_RELDATA_TEMPLATE");
                                if (templateId == null)
                                {
                                    row["ID_RELDATA_TEMPLATE"] = DBNull.Value;
                                }
                                else
                                {
                                    row["ID_RELDATA_TEMPLATE"] = templateId;
                                }
                                break;
                        }
                    }
                    // The recipient columns are written for every add, but only for updates of the
                    // Recipient column. An unrecognized MAPTO value writes no recipient column.
                    if (addNewRequest || updateColumn == "Recipient")
                    {
                        switch (mapTo)
                        {
                            case "EMAILS_ADDR":
                                if (recipientValue == null)
                                {
                                    row["EMAILS_ADDR"] = DBNull.Value;
                                }
                                else
                                {
                                    row["EMAILS_ADDR"] = recipientValue;
                                }
                                break;
                            case "ACTIVITY":
                                // An ACTIVITY recipient is always in the same process, so
                                // ID_PROCESS_NOTIFY is copied from processId.
                                row["ID_PROCESS_NOTIFY"] = processId;
                                if (recipientValue == null)
                                {
                                    row["ID_ACTIVITY_NOTIFY"] = DBNull.Value;
                                }
                                else
                                {
                                    row["ID_ACTIVITY_NOTIFY"] = recipientValue;
                                }
                                break;
                            case "PARTICIPANT":
                                if (recipientValue == null)
                                {
                                    row["ID_PARTICIPANT"] = DBNull.Value;
                                }
                                else
                                {
                                    row["ID_PARTICIPANT"] = recipientValue;
                                }
                                break;
                            case "RELDATA":
                                if (recipientValue == null)
                                {
                                    row["ID_RELDATA"] = DBNull.Value;
                                }
                                else
                                {
                                    row["ID_RELDATA"] = recipientValue;
                                }
                                break;
                        }
                    }
                    // Only a new row has to be attached. An update changes a row that is already
                    // in the table.
                    if (addNewRequest)
                    {
                        // Add the row to the dataSet
                        dataSet.Tables[0].Rows.Add(row);
                    }
                    // Update the data set
                    pwManager.UpdateActivityNotification(dataSet, pageController.CurrentUserIdentity);
                    // The DataSet is disposed right after the save and is not used again.
                    dataSet.Dispose();
                    if (addNewRequest)
                    {
                        // The client receives the new entry's number and can use it in later
                        // update or delete requests.
                        pageController.Write(notifyId);
                    }
                }

                // A delete uses the same process, activity and NUM_NOTIFY key as an update.
                if (deleteRequest)
                {
                    filter = new FilterCriteriaCollection();
                    // Set filter criteria
                    filter.Add(new FilterCriteria("ID_PROCESS", processId));
                    filter.Add(new FilterCriteria("ID_ACTIVITY", idActivity));
                    filter.Add(new FilterCriteria("NUM_NOTIFY", notifyId));

                    // The manager decides whether the entry may be removed. A refusal is reported
                    // as an error message, not thrown.
                    if (pwManager.IsActivityNotificationDeletionAllowed(filter))
                    {
                        pwManager.DeleteActivityNotification(filter, pageController.CurrentUserIdentity);
                    }
                    else
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading, saving or deleting becomes a generic error response.
                // Parameter reading happens before the try block and is not covered.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            }
        }

        /// <summary>
        /// Assigns a participant to an activity. Both the activity and the participant are looked
        /// up by name within the process.
        /// </summary>
        public static void SaveActivityParticipant(PageController pageController)
        {
            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // Missing names default to empty strings and are still used in the lookups.
            string activityName = pageController.GetHttpParameter("NAME_ACTIVITY", String.Empty);
            string participantName = pageController.GetHttpParameter("PARTICIPANT_NAME", String.Empty);
            ProcessWorkflowsManager pwManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            FilterCriteriaCollection criteria = new FilterCriteriaCollection();
            criteria.Add(new FilterCriteria("NAME", activityName));
            criteria.Add(new FilterCriteria("ID_PROCESS", processId));
            DataSet dataSet = pwManager.GetProcessWorkflow(0, 0, null, null, criteria, false);

            // If no activity has that name, nothing is saved and no error is written. The DataSet
            // is still disposed.
            if (dataSet.Tables["WFACTIVITY"].Rows.Count > 0)
            {
                DataRow row = dataSet.Tables["WFACTIVITY"].Rows[0];
                // The participant name is turned into its process-level identifier before it is
                // stored in ID_PARTICIPANT.
                int idParticipant = pwManager.GetProcessParticipantIdentifier(processId, participantName);
                row["ID_PARTICIPANT"] = idParticipant;

                //"UpdateProcessWorkflow" fails if the activity participant resource cannot be retrieved.
                pwManager.UpdateActivity(dataSet, pageController.CurrentUserIdentity);
            }
            // The DataSet is disposed on both paths, whether or not the activity was found.
            dataSet.Dispose();
        }

        #endregion
    }
}
