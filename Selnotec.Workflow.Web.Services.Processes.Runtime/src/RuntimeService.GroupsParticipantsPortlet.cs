/*
 * Exposes SOAP web methods for administering directory groups and workflow participants, plus a
 * portlet feed of request and action counters. Every method loads configuration into the shared
 * settings field, checks the caller against AllowedUsersConfig, and builds a WorkflowUserIdentity
 * for the current caller. Group methods and GetParticipant also check role flags on that identity;
 * the other participant methods hand the identity to ParticipantsManager instead. Optional lookup
 * values such as ids, directory or process names come from the GroupHeader or ParticipantHeader
 * SOAP header, while JSON definitions arrive as plain string arguments and pass to
 * DirectoriesManager or ParticipantsManager unparsed. Manager failures are rethrown as
 * client-fault SoapExceptions, and GetPortlet localizes the RSS XML it gets back.
 */
using System;
using System.Xml;
using System.Web;
using System.Collections;
using System.Web.Services;
using System.Web.Services.Protocols;

using Newtonsoft.Json;

using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.Services;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    public partial class RuntimeService : WebService
    {
        /// <summary>
        /// Updates a group.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="groupDefinition">JSON input parameter</param>
        /// <example>
        /// Example for updating a group
        /// <code>
        /// {
        ///     "description": null,
        ///     "entity": null,
        ///     "affectationRuleType": 0,
        ///     "availabilityType": 0,
        ///     "isPublic": false,
        ///     "allowGroupAdministratorsToDelegateAdministration": false
        /// }
        /// </code>
        /// </example>
        [WebMethod(Description = "Update a group")]
        [SoapHeader("GroupHeader")]
        public void UpdateGroup(string groupName, string groupDefinition)
        {
            // This is read before settings are loaded and before the security checks. It defaults
            // to true when GroupHeader leaves IgnoreMissingAssociations out, and it is later
            // passed to UpdateGroupWithBusinessLogic.
            bool ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", GroupHeader, true).Value;

            // settings is a field shared by all methods of this partial class. It is assigned here
            // and read below for the database provider and connection string, so it must be loaded
            // before the DirectoriesManager is built.
            settings = myWebServiceController.LoadSettings();

            // There are two gates. The caller's full user name must be in AllowedUsersConfig, and
            // the resolved workflow identity must then be an administrator. Either failure ends
            // the call with a client-fault SoapException before any group data is touched.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                // The identity is resolved through the DalviVio provider and connection string,
                // using the ApplicationSecurityRemoveDomainPrefix setting. Its role flags decide
                // the privilege check below.
                var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                           myWebServiceController.DalviVioProviderName,
                                                           myWebServiceController.DalviVioConnectionString,
                                                           myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // Only IsAdministrator counts here. A process folder manager is refused, unlike in
                // DeleteGroup.
                var serviceTaskFolderManager = currentUser.IsAdministrator;

                if (serviceTaskFolderManager == false)
                {
                    throw new SoapException("Security error: User does not have the required privileges.",
                                               SoapException.ClientFaultCode);
                }
            }
            else
            {
                throw new SoapException("Security error: User is not part of the allowed users.",
                                           SoapException.ClientFaultCode);
            }

            // These are the lookup keys handed to the directory manager. GroupId and DirectoryId
            // from the header default to -1, and DirectoryName defaults to null. A call that
            // supplies only groupName therefore passes groupId -1, directoryId -1 and
            // directoryName null, together with the raw JSON in groupDefinition.
            var groupParameters = new Hashtable
            {                
                {"groupId", GetWebMethodOptionalParameterIntValue("GroupId", GroupHeader, -1)},
                {"groupName", groupName },
                {"directoryId", GetWebMethodOptionalParameterIntValue("DirectoryId", GroupHeader, -1)},
                {"directoryName", GetWebMethodOptionalParameterStringValue("DirectoryName",GroupHeader,null)},
                {"groupDefinition", groupDefinition }
            };

            // Any exception from building the manager or updating the group is rethrown as a
            // client fault whose text is ex.ToString(). The caller therefore receives the
            // exception type, message and stack trace text, not just the message.
            try
            {
                // The manager is created only after the checks pass, from the database values in
                // the freshly loaded settings.
                var directory = new DirectoriesManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
                directory.UpdateGroupWithBusinessLogic(groupParameters, ignoreMissingAssociations);

            }
            catch (Exception ex)
            {
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Deletes a group.
        /// Minimum version supported: 8.1
        /// </summary>
        [WebMethod(Description = "Delete group")]
        [SoapHeader("GroupHeader")]
        public void DeleteGroup(string groupName)
        {
            // Settings must be loaded first, because the DirectoriesManager below is built from
            // settings.DatabaseProviderName and settings.DatabaseConnectionString.
            settings = myWebServiceController.LoadSettings();

            // This uses the guard form of the allowed-users check: a caller not listed fails fast
            // with a client-fault SoapException.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.",
                                           SoapException.ClientFaultCode);
            }

            // The identity is built only after the allowed-users gate has passed, so its role
            // flags are consulted only for listed callers.
            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // This is looser than the other group methods: administrators and process folder
            // managers may both delete a group.
            var serviceTaskFolderManager = currentUser.IsAdministrator || currentUser.IsProcessFolderManager;

            if (serviceTaskFolderManager == false)
            {
                // This is a plain Exception thrown outside the try block below. It is not
                // converted into the ClientFaultCode SoapException that the allowed-users check
                // raises, so the web service runtime reports it in its own way.
                throw new Exception("Security error: User does not have the required privileges.");
            }

            // The same key set and -1/null defaults as UpdateGroup, without groupDefinition, since
            // a delete needs only the lookup values.
            var groupParameters = new Hashtable
            {
                {"groupId", GetWebMethodOptionalParameterIntValue("GroupId", GroupHeader, -1)},
                {"groupName", groupName},
                {"directoryId", GetWebMethodOptionalParameterIntValue("DirectoryId", GroupHeader, -1)},
                {"directoryName", GetWebMethodOptionalParameterStringValue("DirectoryName", GroupHeader, null)}                
            };


            // Failures are wrapped with ex.ToString(), as in UpdateGroup, so the full exception
            // text reaches the caller.
            try
            {
                var directory = new DirectoriesManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
                directory.DeleteGroupWithBusinessLogic(groupParameters);

            }
            catch (Exception ex)
            {
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }
       
        /// <summary>
        /// Adds specified user associations to a group.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="usersDefinition">Json of users association</param>
        /// <example>
        /// Example for adding users to a group
        /// <code>
        /// [{ "UserFullUsername" : "mydirectory\\user.name1","ReplaceIfExists" : false},{ "UserFullUsername" : "mydirectory\\user.name2" }]
        /// </code>
        /// </example>
        [WebMethod(Description = "Add specified user associations to a group.")]
        [SoapHeader("GroupHeader")]
        public void AddUsersToGroup(string groupName, string usersDefinition)
        {
            // Here the DirectoriesManager is built before the security checks. Settings are loaded
            // and the manager exists even for callers who are then refused, though nothing is
            // called on it until the checks pass.
            settings = myWebServiceController.LoadSettings();
            var directoryManager = new DirectoriesManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            // The same two gates as UpdateGroup: the caller must be in AllowedUsersConfig and must
            // be an administrator.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                           myWebServiceController.DalviVioProviderName,
                                                           myWebServiceController.DalviVioConnectionString,
                                                           myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // Only administrators may add users; process folder managers are refused here.
                var serviceTaskFolderManager = currentUser.IsAdministrator;

                if (serviceTaskFolderManager == false)
                {
                    throw new SoapException("Security error: User does not have the required privileges.",
                                               SoapException.ClientFaultCode);
                }
            }
            else
            {
                throw new SoapException("Security error: User is not part of the allowed users.",
                                           SoapException.ClientFaultCode);
            }

            // Unlike UpdateGroup, DeleteGroup and GetGroup, a missing GroupId or DirectoryId
            // defaults to null rather than -1. The directoryName default, default(string), is also
            // null, so an absent header value reaches the manager as null.
            var groupParameters = new Hashtable
            { 
                {"groupName", groupName },
                {"groupId", GetWebMethodOptionalParameterIntValue("GroupId", GroupHeader,null)},
                {"directoryId", GetWebMethodOptionalParameterIntValue("DirectoryId",GroupHeader,null)},
                {"directoryName", GetWebMethodOptionalParameterStringValue("DirectoryName",GroupHeader,default(string))}
            };

            // This is read only after the checks. It defaults to true when absent and is passed
            // alongside the usersDefinition JSON array.
            var ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", GroupHeader, true).Value;

            try
            {
                // The usersDefinition JSON string is forwarded unparsed; this method does no
                // validation of its entries.
                directoryManager.AddUsersToGroup(groupParameters, usersDefinition, ignoreMissingAssociations);
            }
            catch (Exception ex)
            {
                // Failures are wrapped with ex.ToString(), matching the other group methods.
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Removes specified user associations from a group.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="usersDefinition">Json of users association</param>
        /// <example>Example for removing users from a group
        /// <code>
        /// [{ "UserFullUsername" : "mydirectory\\user.name1"},{ "UserFullUsername" : "mydirectory\\user.name2" }]
        /// </code>        
        /// </example>
        [WebMethod(Description = "Remove specified user associations from a group.")]
        [SoapHeader("GroupHeader")]
        public void RemoveUsersFromGroup(string groupName, string usersDefinition)
        {
            // This mirrors AddUsersToGroup step for step: the manager is built before the checks,
            // header ids default to null, and only the manager call differs.
            settings = myWebServiceController.LoadSettings();
            var directoryManager = new DirectoriesManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            // The same allowed-users then administrator gates as AddUsersToGroup.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                           myWebServiceController.DalviVioProviderName,
                                                           myWebServiceController.DalviVioConnectionString,
                                                           myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                var serviceTaskFolderManager = currentUser.IsAdministrator;

                if (serviceTaskFolderManager == false)
                {
                    throw new SoapException("Security error: User does not have the required privileges.",
                                               SoapException.ClientFaultCode);
                }
            }
            else
            {
                throw new SoapException("Security error: User is not part of the allowed users.",
                                           SoapException.ClientFaultCode);
            }

            // Null defaults for GroupId and DirectoryId, as in AddUsersToGroup, rather than the -1
            // used by UpdateGroup and GetGroup.
            var groupParameters = new Hashtable
            { 
                {"groupName", groupName },
                {"groupId", GetWebMethodOptionalParameterIntValue("GroupId", GroupHeader,null)},
                {"directoryId", GetWebMethodOptionalParameterIntValue("DirectoryId",GroupHeader,null)},
                {"directoryName", GetWebMethodOptionalParameterStringValue("DirectoryName",GroupHeader,default(string))}
            };

            // Defaults to true when the header omits IgnoreMissingAssociations and is passed to
            // the manager with the JSON array.
            var ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", GroupHeader, true).Value;

            try
            {
                // The usersDefinition JSON is forwarded unparsed to RemoveUsersFromGroup.
                directoryManager.RemoveUsersFromGroup(groupParameters, usersDefinition, ignoreMissingAssociations);
            }
            catch (Exception ex)
            {
                // Failures are wrapped with ex.ToString().
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Get a group.
        /// Minimum version supported: 8.1
        /// </summary>
        [WebMethod(Description = "Get group")]
        [SoapHeader("GroupHeader")]
        public string GetGroup(string groupName, string filterFields)
        {
            // Settings are loaded before the checks; they are needed for the DirectoriesManager
            // built inside the try block.
            settings = myWebServiceController.LoadSettings();

            // Administrator-only access, the same as UpdateGroup. Process folder managers cannot
            // read groups through this method.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                           myWebServiceController.DalviVioProviderName,
                                                           myWebServiceController.DalviVioConnectionString,
                                                           myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                var serviceTaskFolderManager = currentUser.IsAdministrator;

                if (serviceTaskFolderManager == false)
                {
                    throw new SoapException("Security error: User does not have the required privileges.",
                                               SoapException.ClientFaultCode);
                }
            }
            else
            {
                throw new SoapException("Security error: User is not part of the allowed users.",
                                           SoapException.ClientFaultCode);
            }
            // The lookup keys use -1 for a missing GroupId or DirectoryId and null for a missing
            // DirectoryName.
            var group = new Hashtable
            {
                {"groupId", GetWebMethodOptionalParameterIntValue("GroupId", GroupHeader, -1)},
                {"groupName", groupName},
                {"directoryId", GetWebMethodOptionalParameterIntValue("DirectoryId", GroupHeader, -1)},
                {"directoryName", GetWebMethodOptionalParameterStringValue("DirectoryName", GroupHeader, null)}
            };

            try
            {
                // The manager is created inside the try block, so a failure to construct it is
                // also reported as a client fault.
                var directory = new DirectoriesManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
                // filterFields is passed through unchanged, and the string from GetGroupXmlWrapper
                // becomes the web method's return value as is.
                var groupDefinition = directory.GetGroupXmlWrapper(group, filterFields);
                return groupDefinition;
            }
            catch (Exception ex)
            {
                // Failures are wrapped with ex.ToString().
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Creates a participant.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="participantDefinition">JSON input parameter.</param>
        /// <returns>The ID of the created participant.</returns>
        /// <example>
        /// Example for creating a participant.
        /// <code>
        /// {
        ///     "participantName": "Manager",
        ///     "description": "Description",
        ///     "entity": "Entity",
        ///     "associations": 
        ///     [
        ///         {
        ///             "associationType" : 4,
        ///             "userDefinition" :
        ///             {
        ///                 "username" : "user.name1",
        ///                 "directoryLogin" : "mydirectory",
        ///                 "directoryId" : 1
        ///             }
        ///         },
        ///         {
        ///             "associationType" : 1,
        ///             "group":
        ///             {
        ///                 "groupName" : "Group 01",
        ///                 "directoryLogin" : "mydirectory",
        ///                 "directoryId" : 3
        ///             }
        ///         }
        ///     ]
        /// }
        /// </code>
        /// </example>
        [WebMethod(Description = "Creates a participant")]
        [SoapHeader("ParticipantHeader")]
        public int CreateParticipant(string participantDefinition)
        {
            // Settings are loaded first. The whole settings object is later passed to
            // CreateParticipantWrapper as well as used for the database connection.
            settings = myWebServiceController.LoadSettings();

            // The ParticipantsManager sits on a DataAccess built from the settings database
            // values. It is created before the allowed-users check, but it is used only after that
            // check passes.
            var participant = new ParticipantsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Only the allowed-users gate is applied here. No IsAdministrator or
            // IsProcessFolderManager test is made; currentUser is handed to the wrapper instead.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername,
                                                  AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);                
            }

            // The caller's identity is resolved so it can be passed to CreateParticipantWrapper.
            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // ReplaceIfExists defaults to false and IgnoreMissingAssociations to true. Unlike the
            // group methods, these helper results are passed on without .Value.
            var replaceIfExists = GetWebMethodOptionalParameterBoolValue("ReplaceIfExists", ParticipantHeader, false);
            var ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", ParticipantHeader, true);
            
            // The JSON definition, both flags, the identity and the settings all go to the
            // wrapper, and its returned id is the web method's result.
            try
            {
                // creating participant
                var participantId = participant.CreateParticipantWrapper(participantDefinition,
                                                                         replaceIfExists,
                                                                         ignoreMissingAssociations,
                                                                         currentUser,
                                                                         settings);

                // This is the id produced by CreateParticipantWrapper, returned to the caller as
                // the method's int result.
                return participantId;
            }
            catch (Exception e)
            {
                // Only e.Message goes back to the caller here, unlike the group methods, which
                // send the full ex.ToString() text.
                throw new SoapException(e.Message, SoapException.ClientFaultCode);
            }  
        }

        /// <summary>
        /// Updates a participant.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="participantName">The name of the participant to update.</param>
        /// <param name="participantDefinition">JSON input parameter.</param>
        /// <example>
        /// Example for updating a participant.
        /// <code>
        /// {
        ///     "participantName": "Manager",
        ///     "description": "Description",
        ///     "entity": "Entity"
        /// }
        /// </code>
        /// </example>
        [WebMethod(Description = "Updates a participant")]
        [SoapHeader("ParticipantHeader")]
        public void UpdateParticipant(string participantName, string participantDefinition)
        {
            // Settings are loaded first; they feed both the DataAccess and the final wrapper call.
            settings = myWebServiceController.LoadSettings();

            var participant = new ParticipantsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));
            // Only the allowed-users gate applies; privilege decisions are left to the wrapper,
            // which receives currentUser.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            { 
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }

            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // The process context comes from ParticipantHeader, while participantName comes as an
            // argument. A missing id, version or process id defaults to -1, and a missing process
            // name to null.
            var participantId = GetWebMethodOptionalParameterIntValue("ParticipantId", ParticipantHeader, -1);
            var processId = GetWebMethodOptionalParameterIntValue("ProcessId", ParticipantHeader, -1);
            var processVersion = GetWebMethodOptionalParameterIntValue("ProcessVersion", ParticipantHeader, -1);
            var processName = GetWebMethodOptionalParameterStringValue("ProcessName", ParticipantHeader, null);
            var ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", ParticipantHeader, true);
            // The wrapper takes the name, id, process name, process version and then process id,
            // so the version comes before the id, unlike the order read above. Keep that order
            // when editing. Convert.ToInt32 and Convert.ToBoolean turn the helper results into
            // plain values.
            try
            {
                // updating participant
                participant.UpdateParticipantWrapper(participantName,
                                                     Convert.ToInt32(participantId),
                                                     processName,
                                                     Convert.ToInt32(processVersion),
                                                     Convert.ToInt32(processId),
                                                     participantDefinition,
                                                     Convert.ToBoolean(ignoreMissingAssociations),
                                                     currentUser,
                                                     settings);
            }
            catch (Exception e)
            {
                // Only the exception message is returned as the client fault text.
                throw new SoapException(e.Message, SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Adds associations to a participant.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="participantName">The name of the participant to which associations will be added.</param>
        /// <param name="associationsDefinition">JSON input parameter.</param>
        /// <example>
        /// Example for adding associations to a participant.
        /// <para>This adds 3 user associations and one group association to a participant.</para>
        /// <code>
        /// [
        ///    {
        ///        "associationType" : 4,
        ///        "userDefinition" :
        ///        {
        ///            "username" : "user.name1",
        ///            "directoryLogin" : "mydirectory",
        ///            "directoryId" : 1
        ///        },
        ///        "replaceIfExists" : false
        ///    },
        ///    {
        ///        "associationType" : 4,
        ///        "userDefinition" :
        ///        {
        ///            "username" : "user.name2",
        ///            "directoryLogin" : "mydirectory",
        ///            "directoryId" : 1
        ///        }
        ///    },
        ///    {
        ///        "associationType" : 4,
        ///        "userDefinition" :
        ///        {
        ///            "username" : "user.name3",
        ///            "directoryLogin" : "mydirectory2",
        ///            "directoryName" : "myDirectory"
        ///        }
        ///    },
        ///    {
        ///        "associationType" : 1,
        ///        "group":
        ///        {
        ///            "groupName" : "Group 01",
        ///            "directoryLogin" : "mydirectory",
        ///            "directoryId" : 3
        ///        }
        ///    }
        ///]
        /// </code>
        /// </example>
        [WebMethod(Description = "Adds associations to a participant")]
        [SoapHeader("ParticipantHeader")]
        public void AddAssociationsToParticipant(string participantName, string associationsDefinition)
        {
            // Settings are loaded; here only one of its flags is passed to the manager, alongside
            // the connection values.
            settings = myWebServiceController.LoadSettings();

            // The manager is built before the allowed-users check, as in the other participant
            // methods.
            var participant = new ParticipantsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Only the allowed-users gate is checked here; the identity goes to the manager.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }

            // The caller's identity is passed to AddAssociationsToParticipant.
            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // The same header defaults as UpdateParticipant: -1 for a missing id, process id or
            // version, null for a missing process name, and true for IgnoreMissingAssociations.
            var participantId = GetWebMethodOptionalParameterIntValue("ParticipantId", ParticipantHeader, -1);
            var processId = GetWebMethodOptionalParameterIntValue("ProcessId", ParticipantHeader, -1);
            var processVersion = GetWebMethodOptionalParameterIntValue("ProcessVersion", ParticipantHeader, -1);
            var processName = GetWebMethodOptionalParameterStringValue("ProcessName", ParticipantHeader, null);
            var ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", ParticipantHeader, true);

            // The associationsDefinition JSON comes first and participantName second, with the
            // version before the process id. Instead of the whole settings object, only
            // settings.AdministrationRestrictManagerToModifyGlobalParticipant is passed.
            try
            {
                // updating participant
                participant.AddAssociationsToParticipant(associationsDefinition,
                                                         participantName,                                                
                                                         Convert.ToInt32(participantId),
                                                         processName,
                                                         Convert.ToInt32(processVersion),
                                                         Convert.ToInt32(processId),
                                                         Convert.ToBoolean(ignoreMissingAssociations),
                                                         currentUser,
                                                         settings.AdministrationRestrictManagerToModifyGlobalParticipant);
            }
            catch (Exception e)
            {
                // Only e.Message is sent back.
                throw new SoapException(e.Message, SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Removes associations from a participant.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="participantName">The name of the participant from which associations will be removed.</param>
        /// <param name="associationsDefinition">JSON input parameter.</param>
        /// <example>
        /// Example for removing associations from a participant.
        /// <para>This removes 2 associations of any type (i.e. both users and groups).</para>
        /// <code>
        /// [
        ///    {
        ///        "associationType" : 4,
        ///        "userDefinition" :
        ///        {
        ///            "username" : "user.name1",
        ///            "directoryLogin" : "mydirectory",
        ///            "directoryId" : 1
        ///        }
        ///    },  
        ///    {
        ///        "associationType" : 1,
        ///        "group":
        ///        {
        ///            "groupName" : "Group 01",
        ///            "directoryLogin" : "mydirectory",
        ///            "directoryId" : 3
        ///        }
        ///    }
        ///]
        /// </code>
        /// </example>
        [WebMethod(Description = "Removes associations from a participant")]
        [SoapHeader("ParticipantHeader")]
        public void RemoveAssociationsFromParticipant(string participantName, string associationsDefinition)
        {
            // This mirrors AddAssociationsToParticipant; only the manager method called differs.
            settings = myWebServiceController.LoadSettings();

            // The manager is built from the settings database values before the allowed-users
            // check.
            var participant = new ParticipantsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Allowed-users gate only; no role flag is tested in this method.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }

            // The identity is forwarded to the manager together with the restriction flag from
            // settings.
            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // Header defaults are -1 for a missing id, process id or version, null for a missing
            // process name, and true for IgnoreMissingAssociations.
            var participantId = GetWebMethodOptionalParameterIntValue("ParticipantId", ParticipantHeader, -1);
            var processId = GetWebMethodOptionalParameterIntValue("ProcessId", ParticipantHeader, -1);
            var processVersion = GetWebMethodOptionalParameterIntValue("ProcessVersion", ParticipantHeader, -1);
            var processName = GetWebMethodOptionalParameterStringValue("ProcessName", ParticipantHeader, null);
            var ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", ParticipantHeader, true);

            // RemoveAssociationFromParticipant takes the same argument order as
            // AddAssociationsToParticipant: definition JSON, name, id, process name, version,
            // process id, flag, identity and restriction setting.
            try
            {
                // updating participant
                participant.RemoveAssociationFromParticipant(associationsDefinition,
                                                             participantName,                                                    
                                                             Convert.ToInt32(participantId),
                                                             processName,
                                                             Convert.ToInt32(processVersion),
                                                             Convert.ToInt32(processId),
                                                             Convert.ToBoolean(ignoreMissingAssociations),
                                                             currentUser,
                                                             settings.AdministrationRestrictManagerToModifyGlobalParticipant);
            }
            catch (Exception e)
            {
                // Only e.Message is sent back.
                throw new SoapException(e.Message, SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Deletes a participant.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="participantName"> The name of the participant to delete.</param>
        [WebMethod(Description = "Deletes a participant")]
        [SoapHeader("ParticipantHeader")]
        public void DeleteParticipant(string participantName)
        {
            // Settings are loaded for the DataAccess; unlike create and update, settings are not
            // passed to the wrapper.
            settings = myWebServiceController.LoadSettings();

            // The manager is built before the allowed-users check.
            var participant = new ParticipantsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Allowed-users gate only; currentUser goes to DeleteParticipantWrapper.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername,
                                                  AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }

            // The caller's identity is passed to DeleteParticipantWrapper.
            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // No IgnoreMissingAssociations value is read for deletion, only the lookup values,
            // which default to -1 or null.
            var participantId = GetWebMethodOptionalParameterIntValue("ParticipantId", ParticipantHeader, -1);
            var processId = GetWebMethodOptionalParameterIntValue("ProcessId", ParticipantHeader, -1);
            var processVersion = GetWebMethodOptionalParameterIntValue("ProcessVersion", ParticipantHeader, -1);
            var processName = GetWebMethodOptionalParameterStringValue("ProcessName", ParticipantHeader, null);

            // The arguments are name, id, process name, version, process id and identity; neither
            // settings nor a restriction flag is passed.
            try
            {
                // deleting participant
                participant.DeleteParticipantWrapper(participantName,
                                                     Convert.ToInt32(participantId),
                                                     processName,
                                                     Convert.ToInt32(processVersion),
                                                     Convert.ToInt32(processId),
                                                     currentUser);


            }
            catch (Exception e)
            {
                // Only e.Message is sent back.
                throw new SoapException(e.Message, SoapException.ClientFaultCode);
            }
        } 

        /// <summary>
        /// Gets a participant.
        /// Minimum version supported: 8.1
        /// </summary>
        /// <param name="participantName">The name of the participant to fetch.</param>
        /// <param name="filterFields">A JSON input parameter specifying the fields to retrieve.</param>
        [WebMethod(Description = "Gets a participant")]
        [SoapHeader("ParticipantHeader")]
        public string GetParticipant(string participantName, string filterFields)
        {
            // Settings are loaded for the DataAccess that backs the ParticipantsManager.
            settings = myWebServiceController.LoadSettings();

            var participantDef = String.Empty;

            // The manager is created before the checks, as in the other participant methods.
            var participant = new ParticipantsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Allowed-users gate, followed by a role check on the resolved identity.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername,
                                                  AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }

            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // Unlike the other participant methods, reading requires an explicit role:
            // administrator or process folder manager.
            var serviceTaskFolderManager = currentUser.IsAdministrator || currentUser.IsProcessFolderManager;

            if (serviceTaskFolderManager == false)
            {
                // A plain Exception thrown outside the try block, as in DeleteGroup, so it is not
                // converted into a client-fault SoapException here.
                throw new Exception("Security error: User does not have the required privileges.");
            }

            // Lookup defaults are -1 for a missing id, process id or version, and null for a
            // missing process name.
            var participantId = GetWebMethodOptionalParameterIntValue("ParticipantId", ParticipantHeader, -1);
            var processId = GetWebMethodOptionalParameterIntValue("ProcessId", ParticipantHeader, -1);
            var processVersion = GetWebMethodOptionalParameterIntValue("ProcessVersion", ParticipantHeader, -1);
            var processName = GetWebMethodOptionalParameterStringValue("ProcessName", ParticipantHeader, null);

            // The version comes before the process id in the wrapper arguments, and filterFields
            // is passed through unchanged.
            try
            {
                // finding participant
                participantDef = participant.GetParticipantWrapper(participantName,
                                                                   Convert.ToInt32(participantId),
                                                                   processName,
                                                                   Convert.ToInt32(processVersion),
                                                                   Convert.ToInt32(processId),
                                                                   filterFields);


            }
            catch (Exception e)
            {
                // Only e.Message is sent back.
                throw new SoapException(e.Message, SoapException.ClientFaultCode);
            }

            // This is the string returned by GetParticipantWrapper.
            return participantDef;
        }

        /// <summary>
        /// Serves both SOAP and plain HTTP callers. Inputs come from PortletHeader on SOAP posts
        /// and from request values otherwise. It returns RSS XML of counters whose language and
        /// item titles are set for the effective user.
        /// </summary>
        [WebMethod(Description = "Returns the number of requests, actions, overdue requests and overdue actions.")]
        [SoapHeader("PortletHeader")]
        public XmlNode GetPortlet()
        {
            // These are defaults used when a source gives no value. The local userName holds the
            // category (PortletHeader.Category or CATEGORY), and impersonateUsername holds the
            // UserName/USERNAME value.
            var userName = "";
            var process = "";
            var processCategory = "";
            string impersonateUsername = null;
            var xslUrlTpl = "";
            var showNew = false;
            var useRequestParameters = false;

            // A POST carrying SOAP markers reads PortletHeader, other POSTs and all GETs read
            // request values, and any other HTTP method keeps every default.
            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    // SOAP 1.1 requests send a SOAPAction header and SOAP 1.2 requests use the
                    // application/soap+xml content type, so either marks a SOAP call. The content
                    // type match is a case-sensitive Contains.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) ||
                        HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        // Using SOAP
                        if (PortletHeader != null)
                        {
                            // This runs only when PortletHeader is present; a SOAP post without
                            // the header keeps all defaults and is not read from request values.
                            userName = PortletHeader.Category;
                            process = PortletHeader.Process;
                            processCategory = PortletHeader.ProcessCategory;
                            impersonateUsername = PortletHeader.UserName;
                            // ImpersonateUsername replaces UserName only when it is non-empty. For
                            // example, UserName "a" with an empty ImpersonateUsername leaves
                            // impersonateUsername as "a".
                            if (!string.IsNullOrEmpty(PortletHeader.ImpersonateUsername))
                            {
                                impersonateUsername = PortletHeader.ImpersonateUsername;
                            }
                            xslUrlTpl = PortletHeader.Xsl;
                            // Only the exact, case-sensitive "Y" turns this on; "y" or "yes"
                            // yields false.
                            showNew = PortletHeader.ShowNewRequest == "Y";

                        }
                    }
                    else
                    {
                        // A POST without SOAP markers, such as a form post, is treated like a GET.
                        useRequestParameters = true;
                    }
                    break;
                case "GET":
                    useRequestParameters = true;
                    break;
            }

            // The HttpRequest indexer looks the key up across query string, form, cookies and
            // server variables. Each value replaces its default only when non-empty.
            // IMPERSONATEUSERNAME is applied after USERNAME, so it wins when both are given.
            if (useRequestParameters)
            {
                // Rest call
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["USERNAME"])) impersonateUsername = HttpContext.Current.Request["USERNAME"];
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["IMPERSONATEUSERNAME"])) impersonateUsername = HttpContext.Current.Request["IMPERSONATEUSERNAME"];
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["CATEGORY"])) userName = HttpContext.Current.Request["CATEGORY"];
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["PROCESS"])) process = HttpContext.Current.Request["PROCESS"];
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["PROCESS_CATEGORY"])) processCategory = HttpContext.Current.Request["PROCESS_CATEGORY"];
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["XSL"])) xslUrlTpl = HttpContext.Current.Request["XSL"];
                // A SHOW_NEW_REQUEST present with any value other than "Y" sets false, and an
                // absent one leaves the false default.
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["SHOW_NEW_REQUEST"])) showNew = HttpContext.Current.Request["SHOW_NEW_REQUEST"] == "Y";
            }

            // Neither source supplied an XSL value, so the controller's PortalPortletXslUrl is
            // used as the template.
            if (string.IsNullOrEmpty(xslUrlTpl))
            {
                xslUrlTpl = myWebServiceController.PortalPortletXslUrl;
            }

            // Settings are loaded only now, after input parsing, and are passed to GetCountersRss.
            settings = myWebServiceController.LoadSettings();

            // Unlike the other methods, this manager gets the plural provider names and connection
            // strings plus the distributed database flag.
            var portalsManager = new PortalsManager(myWebServiceController.DalviVioProviderNames,
                                                    myWebServiceController.DalviVioConnectionStrings,
                                                    myWebServiceController.ApplicationEnableDistributedDatabaseSource);

            // Verifying Identity of Current Runtime user
            var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // By default the counters are for the calling identity. They switch to
            // impersonateUsername only when the caller is in AllowedUsersConfig and a name was
            // supplied; a caller outside that list who supplies a name is served under its own
            // identity without error.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                currentUser = new WorkflowUserIdentity(impersonateUsername,
                                                       myWebServiceController.DalviVioProviderName,
                                                       myWebServiceController.DalviVioConnectionString,
                                                       myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // An impersonation target that cannot be identified ends the call with a client
                // fault naming that user.
                if (currentUser.IsIdentified == false)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            // GetCountersRss builds the RSS document for the effective user; the node it returns
            // is edited in place below and then returned.
            var portal = RssManager.GetCountersRss(myWebServiceController.WorkflowEngineUrl, userName, process, processCategory, xslUrlTpl, showNew, currentUser, portalsManager, settings);

            var language = currentUser.Language;

            // The channel language element must exist. It is overwritten with
            // currentUser.Language, which is the impersonated user's language when impersonating.
            var languageNode = portal.SelectSingleNode("/rss/channel/language");
            if (languageNode == null)
            {
                throw new InvalidOperationException("Invalid Xml content, language not found.");
            }
            languageNode.InnerText = language;

            // Every item title is a localization candidate; a missing selection result is treated
            // as invalid content.
            var titleNodes = portal.SelectNodes("/rss/channel/item/title");
            if (titleNodes == null)
            {
                throw new InvalidOperationException("Invalid Xml content, title not found.");
            }
            foreach (XmlNode titleNode in titleNodes)
            {
                // The label key is the title text prefixed with HelperSyndicGetRecordset. For
                // example, a title "Requests" looks up HelperSyndicGetRecordsetRequests in the
                // user's language.
                var resValue = GetLabel(language, "HelperSyndicGetRecordset" + titleNode.InnerText);
                // An empty or missing label leaves the original title text unchanged.
                if (!string.IsNullOrEmpty(resValue))
                {
                    titleNode.InnerText = resValue;
                }
            }

            // The same node from GetCountersRss, now carrying the updated language and titles.
            return portal;
        }
    }
}
