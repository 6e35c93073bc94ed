/*
 * Runs a chosen subset of the engine's periodic workflow jobs under a service identity and gathers
 * their failures as key and exception pairs. ExecuteOperations loads Settings from the given
 * web.config path and resolves the impersonation user. It then calls the notification, workflow
 * and delegation managers in a fixed order for every requested operation. Failures of single jobs
 * come back in the returned list, while a missing impersonation user is thrown to the caller.
 */
using System;
using System.Collections.Generic;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Win.Services.EngineService
{
    internal class WorkflowOperations
    {
        /// <summary>
        /// Each value gates exactly one step in ExecuteOperations; callers select steps by listing
        /// values, and duplicates or list order have no effect.
        /// </summary>
        internal enum Operation
        {
            SendOverdueActionsNotifications,
            SendOverdueActionsAdditionalNotifications,
            SendPriorOverdueActionsNotifications,
            CancelOverdueActionsWithException,
            CancelOverdueActionAssignments,
            CompleteSynchronizationActionsWithTimeLimit,
            RunScheduledSystemActions,
            CancelSystemActionsInTimeoutWithException,
            DeleteInactiveDelegations,
            DeleteGhostRequests
        }

        /// <summary>
        /// A null operations list runs all ten steps; an empty list runs none but still loads the
        /// settings and checks the identity. The identity check is outside the try block, so an
        /// unknown username throws InvalidOperationException to the caller. An exception from a
        /// manager constructor or from any step inside the try ends the remaining steps and adds
        /// one WorkflowOperationException entry after the errors already gathered.
        /// </summary>
        internal static List<KeyValuePair<string, Exception>> ExecuteOperations(string webConfigFilePath,
            List<Operation> operations = null)
        {
            var settings = new Settings(webConfigFilePath)
            {
                IsEngineService = true
            };

            var serviceIdentity = new WorkflowUserIdentity(settings.EngineServiceImpersonificationUsername,
                settings.DatabaseProviderName, settings.DatabaseConnectionString, 
                settings.ApplicationSecurityRemoveDomainPrefix);

            if (!serviceIdentity.IsIdentified)
                throw new InvalidOperationException(
                    "The engine service impersonification username doesn't exist.");

            var errors = new List<KeyValuePair<string, Exception>>();

            try
            {
                // Both managers are built once per call and shared by all steps of this run.
                var workflowsManager = new WorkflowsManager(settings);
                var notificationsManager = new NotificationsManager(settings, serviceIdentity);

                if (operations == null || operations.Contains(Operation.SendOverdueActionsNotifications))
                    errors.AddRange(notificationsManager.SendOverdueActionsNotifications());
                if (operations == null || operations.Contains(Operation.SendOverdueActionsAdditionalNotifications))
                    errors.AddRange(notificationsManager.SendOverdueActionsAdditionalNotifications());
                if (operations == null || operations.Contains(Operation.SendPriorOverdueActionsNotifications))
                    errors.AddRange(notificationsManager.SendPriorOverdueActionsNotifications());
                // Workflow steps receive serviceIdentity on each call, while the notification
                // manager received it at construction.
                if (operations == null || operations.Contains(Operation.CancelOverdueActionsWithException))
                    errors.AddRange(workflowsManager.CancelOverdueActionsWithException(serviceIdentity));
                if (operations == null || operations.Contains(Operation.CancelOverdueActionAssignments))
                    errors.AddRange(workflowsManager.CancelOverdueActionAssignments(serviceIdentity));
                if (operations == null || operations.Contains(Operation.CompleteSynchronizationActionsWithTimeLimit))
                    errors.AddRange(workflowsManager.CompleteSynchronizationActionsWithTimeLimit(serviceIdentity));
                if (operations == null || operations.Contains(Operation.RunScheduledSystemActions))
                    errors.AddRange(workflowsManager.RunScheduledSystemActions(serviceIdentity));
                if (operations == null || operations.Contains(Operation.CancelSystemActionsInTimeoutWithException))
                    errors.AddRange(workflowsManager.CancelSystemActionsInTimeoutWithException(serviceIdentity));

                // Delegations Cleanup
                if (operations == null || operations.Contains(Operation.DeleteInactiveDelegations))
                    errors.AddRange(DeleteInactiveDelegations(settings));

                //Delete Ghost Requests
                if (operations == null || operations.Contains(Operation.DeleteGhostRequests))
                    errors.AddRange(DeleteGhostRequests(serviceIdentity, workflowsManager));
            }
            catch (Exception ex)
            {
                errors.Add(new KeyValuePair<string, Exception>("WorkflowOperationException", ex));
            }

            return errors;
        }

        /// <summary>
        /// The DelegationsManager is created outside the try, so a failure constructing it reaches
        /// the catch in ExecuteOperations and skips the ghost request step. A failure of the delete
        /// itself is returned as a DeleteInactiveDelegations entry.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, Exception>> DeleteInactiveDelegations(Settings settings)
        {
            var errors = new List<KeyValuePair<string, Exception>>();
            var delegationManager = new DelegationsManager(settings.DatabaseProviderName,
                settings.DatabaseConnectionString);
            try
            {
                delegationManager.DeleteInactiveDelegations(settings.EngineServiceInactiveDelegationLifespan);
            }
            catch (Exception ex)
            {
                errors.Add(new KeyValuePair<string, Exception>("DeleteInactiveDelegations", ex));
            }

            return errors;
        }

        /// <summary>
        /// Wraps the delete so its exception becomes a single DeleteGhostRequests entry instead of
        /// reaching the catch in ExecuteOperations.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, Exception>>
            DeleteGhostRequests(WorkflowUserIdentity serviceIdentity, WorkflowsManager workflowsManager)
        {
            var errors = new List<KeyValuePair<string, Exception>>();
            try
            {
                workflowsManager.DeleteGhostRequests(serviceIdentity);
            }
            catch (Exception ex)
            {
                errors.Add(new KeyValuePair<string, Exception>("DeleteGhostRequests", ex));
            }

            return errors;
        }
    }
}
