/*
 * Loads the facade's database settings and routes a generic command payload to the matching
 * workflow operation, including the paged delegation listing. LoadSettings fills the settings
 * object and the main and read-only connection fields, and the handlers read those fields;
 * GetDelegations, for instance, queries through the read-only pair. InvokeAsync resolves the
 * operating user from the payload, picks a handler by the payload's command string and runs the
 * whole dispatch on the thread pool. Each method is wrapped in trace enter and return calls, and
 * InvokeAsync traces failures before rethrowing them.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Selnotec.Workflow.Directories;
using Microsoft.CSharp.RuntimeBinder;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Builds Settings from the given file and derives the two connection pairs from it,
        /// tracing the path and which source was chosen.
        /// </summary>
        private void LoadSettings(string configFilePath)
        {
            TraceMethod traceMethod = this.GetTrace(nameof (LoadSettings), new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>(nameof (configFilePath), configFilePath)
            });
            traceMethod.TraceEnter();
            this.settings = new Settings(configFilePath);
            this.mainDataBaseProviderName = this.settings.DatabaseProviderName;
            this.mainDataBaseConnectionString = this.settings.DatabaseConnectionString;
            // The read-only pair starts as a copy of the main database values, so it falls back to
            // the main database unless the branch below overrides it.
            this.readOnlyDataBaseProviderName = this.settings.DatabaseProviderName;
            this.readOnlyDataBaseConnectionString = this.settings.DatabaseConnectionString;
            // The read-only pair switches only when distributed sources are enabled and the mode
            // bitmask contains the web service API flag. A mode with that bit set gives a positive
            // AND and reaches the else branch. With distributed sources enabled but only other
            // bits set, the AND is zero and the main database stays in use.
            if (!this.settings.ApplicationEnableDistributedDatabaseSource || (this.settings.ApplicationDistributedDatabaseSourceMode & DistributedDatabaseSourceModeWebServiceApi) <= 0)
            {
                traceMethod.TraceReturn((string) null);
            }
            else
            {
                this.readOnlyDataBaseProviderName = this.settings.ReadOnlyDatabaseProviderName;
                this.readOnlyDataBaseConnectionString = this.settings.ReadOnlyDatabaseConnectionString;
                traceMethod.TraceReturn("Distributed datasource enabled");
            }
        }

        public async Task<object> InvokeAsync(object payload)
        {
            // The dispatch runs synchronously on a thread-pool thread through Task.Run, and any
            // exception it throws surfaces when the returned task is awaited.
            return await Task<object>.Run<object>((Func<object>) (() =>
            {
                TraceMethod traceMethod = this.GetTrace(nameof (InvokeAsync), new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>(nameof (payload), payload)
                });
                traceMethod.TraceEnter();
                object result;
                try
                {
                    // A null identity means no operating user was resolved, so the call returns
                    // null without running any command. The owner flag from this overload is
                    // discarded here.
                    WorkflowUserIdentity identity = this.GetCurrentOperationUserIdentity(payload, out bool _);
                    if (identity == null)
                    {
                        result = null;
                    }
                    else
                    {
                        // Matching is exact and case-sensitive on the command string.
                        switch (this.GetPayloadCommand(payload))
                        {
                            case "GetCurrentUser":
                                result = this.GetCurrentUserData(identity, payload);
                                break;
                            case "GetAllUsersExceptMe":
                                result = this.GetAllUsersExceptMe(identity, payload);
                                break;
                            case "GetDelegations":
                                result = this.GetDelegations(identity, payload);
                                break;
                            case "SaveDelegation":
                                result = this.SaveDelegation(identity, payload);
                                break;
                            case "DeleteDelegation":
                                result = this.DeleteDelegation(identity, payload);
                                break;
                            case "StartProcess":
                                result = this.CreateAndStart(identity, payload);
                                break;
                            case "GetProcessList":
                                result = this.GetListOfProcess(identity, payload, false);
                                break;
                            case "GetForwardedProcessList":
                                result = this.GetListOfProcess(identity, payload, true);
                                break;
                            case "TerminateProcessInstance":
                                result = this.TerminateWorkflowProcess(identity, payload);
                                break;
                            case "GetProcessInstanceData":
                                result = this.LoadProcessInstance(identity, payload);
                                break;
                            case "SaveForm":
                                result = this.SaveProcessData(identity, payload, SaveMode.Save, false);
                                break;
                            // Submit and ExecuteActivity are aliases that both save with
                            // SaveMode.Submit.
                            case "Submit":
                            case "ExecuteActivity":
                                result = this.SaveProcessData(identity, payload, SaveMode.Submit, false);
                                break;
                            case "Complete":
                                result = this.SaveProcessData(identity, payload, SaveMode.Complete, false);
                                break;
                            case "SetAutosaveOn":
                                result = this.SetAutosaveOn(identity, payload);
                                break;
                            case "SetAutosaveOff":
                                result = this.SetAutosaveOff(identity, payload);
                                break;
                            case "LockFormByFormName":
                                result = this.LockFormByFormName(identity, payload);
                                break;
                            case "LockFormByInstance":
                                result = this.LockFormByInstance(identity, payload);
                                break;
                            case "GetUnlockForms":
                                result = this.GetUnlockForms(identity, payload);
                                break;
                            case "UnlockForm":
                                result = this.UnlockForm(identity, payload);
                                break;
                            case "GetAllFilters":
                                result = this.GetFilters(identity, payload, false);
                                break;
                            case "GetMyFilters":
                                result = this.GetFilters(identity, payload, true);
                                break;
                            case "GetFilter":
                                result = this.GetFilter(identity, payload);
                                break;
                            case "CreateFilter":
                                result = this.CreateFilter(identity, payload);
                                break;
                            case "UpdateFilter":
                                result = this.UpdateFilter(identity, payload);
                                break;
                            case "DeleteFilter":
                                result = this.DeleteFilter(identity, payload);
                                break;
                            // An unrecognized or missing command does not fail; it answers with
                            // the current user's data.
                            default:
                                result = this.GetCurrentUserData(identity, payload);
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The bare throw rethrows with the original stack. TraceReturn is skipped on
                    // this path, so a failed call logs only the catch.
                    traceMethod.TraceCatch(ex);
                    throw;
                }
                traceMethod.TraceReturn((string) null);
                return result;
            }));
        }

        /// <summary>
        /// Returns one page of delegation rows with the total count, or null when the viewer may
        /// not see the requested user's delegations.
        /// </summary>
        private object GetDelegations(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (!this.settings.PortalEnableDelegation)
                throw new InvalidOperationException("Delegation service is disabled.");
            bool isOwnerUser = false;
            // The payload may resolve to an operating user other than the viewer. Only the owner
            // flag or administrator rights let the call proceed; otherwise the result is null
            // rather than an exception.
            WorkflowUserIdentity currentOperationUserIdentity = this.GetCurrentOperationUserIdentity(viewer, payload, out isOwnerUser);
            if (!isOwnerUser && !viewer.IsAdministrator)
                return null;
            int pageNumber;
            int pageSize;
            int startIndex;
            this.GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);
            Selnotec.My.Data.FilterCriteriaCollection filterCriteriaCollection = new Selnotec.My.Data.FilterCriteriaCollection();
            // When args.filter.isActive is absent, isActive stays null and the manager receives no
            // active-state filter.
            bool? isActive = HasProperty(payload, "args.filter.isActive") ? (bool?) payload.args.filter.isActive : new bool?();
            // Maps the sort keys accepted from the payload to database column names. Without a
            // requested sort, the default is PROCESS_NAME ascending.
            Hashtable propertyMappings = new Hashtable() { {
                  "PROCESS_NAME",
                  "PROCESS_NAME"
                },
                {
                  "START_DATE",
                  "DATE_BEGIN"
                },
                {
                  "END_DATE",
                  "DATE_END"
                },
                {
                  "DELEGATEE_NAME",
                  "DULNAME"
                } };
            KeyedList sortExpression = GetSortColumns(payload, "PROCESS_NAME", "ASC", propertyMappings);
            dynamic hasUserId = HasProperty(payload, "args.userId");
            // An administrator who gives no args.userId gets no user filter, so every user's
            // delegations are counted and listed. Non-administrators, and administrators who name
            // a user, are restricted to the resolved user's ID_USER.
            if (hasUserId || !viewer.IsAdministrator)
                filterCriteriaCollection.Add(new Selnotec.My.Data.FilterCriteria("ID_USER", (object) currentOperationUserIdentity.UserId, Selnotec.My.Data.ComparisonOperators.Equal));
            // Both the count and the page query go to the read-only connection chosen in
            // LoadSettings.
            Selnotec.Workflow.Processes.Design.DelegationsManager delegationsManager = new Selnotec.Workflow.Processes.Design.DelegationsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            // The count uses the same filters as the page query, so it is the total across all
            // pages, not the size of this page.
            int count = delegationsManager.CountDelegations(filterCriteriaCollection, isActive);
            List<object> delegationResponse = new List<object>();
            int rowCount = 0;
            // Rows are fetched only when there is something to count and the page is valid;
            // pageNumber must be at least 1, so a zero page number returns an empty page that still
            // carries the total.
            if (count > 0 && pageSize > 0 && pageNumber > 0)
            {
                // Only the first table of the result is read, through its default view.
                foreach (DataRowView row in delegationsManager.GetDelegations(pageNumber, pageSize, this.GetDelegationTableColumns(), sortExpression, filterCriteriaCollection, isActive).Tables[0].DefaultView)
                {
                    if(row.Row.Table.Rows.Count > 0)
                    {
                        delegationResponse.Add(this.GetDelegationResponse(row));
                        // rowCount counts the rows actually added, which can be fewer than
                        // pageSize on the last page.
                        ++rowCount;
                    }
                }
            }
            // Packs the overall total, the rows on this page and the start index from GetPageInfo
            // into the list response.
            return GetListPage(count, rowCount, startIndex, delegationResponse);
        }
    }
}
