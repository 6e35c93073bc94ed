/*
 * Exposes SOAP operations that import, replace and export process definitions as XPDL, start
 * process requests and cancel running requests. Each operation first reloads the class-level
 * settings field, builds a DataAccess or WorkflowsManager from it, and resolves a
 * WorkflowUserIdentity for the caller or for an impersonated or delegated user. Import and export
 * calls pack their inputs into a Hashtable and hand it to ProcessXpdlManager, then read the result
 * back by key. The two context-based methods take an XML workflow context instead, pull control
 * parameters out of its "parameter" table, and pass the remaining rows on to the engine. Optional
 * inputs come from SOAP header objects through the GetWebMethodOptionalParameter helpers, each
 * called with a fallback value.
 */
namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    using System;
    using System.Web;
    using System.Data;
    using System.Globalization;
    using System.Web.SessionState;
    using System.Web.Script.Serialization;
    using Selnotec.Workflow.Web.Services;
    using Selnotec.My.Data;
    using Selnotec.My.Globalization;
    using Selnotec.Workflow.Processes;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Security;
    using Selnotec.Workflow.Processes.Design;
    using System.Collections;
    using DalviVio.My.Data;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// This web service allows you to administer the DalviVio server.
    /// </summary>
    public partial class RuntimeService : WebService
    {

#region WebMethods

        /// <summary>
        /// Creates a new process.
        /// </summary>
        /// <param name="processDefinition">The BASE 64 encoded XPDL file</param>
        /// <param name="folderName">The folder path</param>
        /// <param name="processStatus">Process status 3 posible values: ("RELEASED", "SUPPORTED" or Active")</param>
        /// <returns>Returns the process ID</returns>
        [SoapHeader("CreateProcessHeader")]
        [WebMethod(Description = "Creates a new process")]
        public int CreateProcess(string processDefinition, string folderName, string processStatus)
        {
            // Settings are reloaded into the shared settings field on every call, before the
            // permission check, and the rest of the method reads database and engine paths from
            // that field.
            settings = myWebServiceController.LoadSettings();

            // The manager is created before the caller is checked, so a rejected call still opens
            // no import but does build this object.
            var processXpdlManager = new ProcessXpdlManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Check if the call was as a valid user to call the web service.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                // Rejections use ClientFaultCode, so the SOAP client sees the fault as caused by
                // its own request.
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }
            
            // This Hashtable is the whole input contract with ImportProcessCore, so the key
            // spellings must match what that method reads.
            var tableProcessXpdl = new Hashtable();

            // The function key is what separates an import from ReplaceProcessVersion, which sends
            // "REPLACE_VERSION" to the same ImportProcessCore.
            tableProcessXpdl["function"] = "IMPORT";

            // Optional switches come from CreateProcessHeader, with the third argument as
            // fallback: false for the participant and version-number options, true for
            // NewVersionIfExists and AddSelfToParticipant.
            tableProcessXpdl["addNewParticipantsAsGlobal"] = GetWebMethodOptionalParameterBoolValue("AddNewParticipantsAsGlobal", CreateProcessHeader, false);
            tableProcessXpdl["addGlobalParticipantAssociations"] = GetWebMethodOptionalParameterBoolValue("AddGlobalParticipantAssociations", CreateProcessHeader, false);
            tableProcessXpdl["useVersionNumber"] = GetWebMethodOptionalParameterBoolValue("UseVersionNumber", CreateProcessHeader, false);
            tableProcessXpdl["newVersionIfExists"] = GetWebMethodOptionalParameterBoolValue("NewVersionIfExists", CreateProcessHeader, true);
            tableProcessXpdl["addSelfToParticipant"] = GetWebMethodOptionalParameterBoolValue("AddSelfToParticipant", CreateProcessHeader, true);
            // FolderId falls back to -1 and ProcessName to null, while folderName is always
            // passed, so the import receives both a folder id and a folder path.
            tableProcessXpdl["folderId"] = GetWebMethodOptionalParameterIntValue("FolderId", CreateProcessHeader, -1);
            tableProcessXpdl["processName"] = GetWebMethodOptionalParameterStringValue("ProcessName", CreateProcessHeader, null);
            tableProcessXpdl["processDefinition"] = processDefinition;
            tableProcessXpdl["folderName"] = folderName;
            tableProcessXpdl["processStatus"] = processStatus;

            // The caller's identity is resolved against the DalviVio store; its Language also
            // selects the label set loaded below.
            var currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            tableProcessXpdl["currentUserIdentity"] = currentUserIdentity;

            tableProcessXpdl["labelCollection"] = GetImportXpdlLabels(currentUserIdentity.Language);

            // Individual settings are copied under their own keys, and the whole settings object
            // is also passed under "Settings".
            tableProcessXpdl["EngineDataSetPath"] = settings.EngineDataSetPath;
            tableProcessXpdl["PortalDefaultProcessDataColumnSize"] = settings.PortalDefaultProcessDataColumnSize;
            tableProcessXpdl["AdministrationRestrictNamesToAnsi"] = settings.AdministrationRestrictNamesToAnsi;
            tableProcessXpdl["ApplicationDefaultProcessDataFileStorageMethod"] = settings.ApplicationDefaultProcessDataFileStorageMethod;
            tableProcessXpdl["ApplicationWebFormsPath"] = settings.ApplicationWebFormsPath;

            tableProcessXpdl["Settings"] = settings;

            Hashtable result;

            // Any import failure is rethrown as a client fault carrying only the message, so the
            // original exception type and stack trace do not reach the caller.
            try
            {
                result = processXpdlManager.ImportProcessCore(tableProcessXpdl);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }

            // The unboxing cast requires a boxed int under "ID_PROCESS". A missing key gives null
            // and a NullReferenceException, and a long or decimal gives an InvalidCastException;
            // both escape unwrapped because this sits outside the try.
            var processId = result["ID_PROCESS"];

            return (int)processId;
        }

        /// <summary>
        /// Replace the version of a process.
        /// </summary>
        /// <param name="processDefinition">The BASE 64 encoded XPDL file.</param>
        /// <param name="folderName">The path of the process parent folder.</param>
        /// <param name="processStatus">the status of the process to replace.</param>
        /// <param name="processName">the name of the process to replace.</param>
        /// <param name="processVersion">the version of the process to replace.</param>
        /// <returns>Returns the process ID</returns>       
        [SoapHeader("CreateProcessHeader")]
        [WebMethod(Description = "Replaces a process version")]
        public int ReplaceProcessVersion(string processDefinition, string folderName, string processStatus, string processName, int processVersion)
        {
            // Follows the same load, manager, permission and identity sequence as CreateProcess.
            settings = myWebServiceController.LoadSettings();

            var processXpdlManager = new ProcessXpdlManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Check if the call was as a valid user to call the web service.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }

            Hashtable tableProcessXpdl = new Hashtable();

            // "REPLACE_VERSION" routes ImportProcessCore to its replace path instead of a fresh
            // import.
            tableProcessXpdl["function"] ="REPLACE_VERSION";

            // Unlike CreateProcess, this call sets no useVersionNumber or newVersionIfExists keys.
            // It also reads an optional ProcessId header value that falls back to -1.
            tableProcessXpdl["addNewParticipantsAsGlobal"] = GetWebMethodOptionalParameterBoolValue("AddNewParticipantsAsGlobal", CreateProcessHeader, false);
            tableProcessXpdl["addGlobalParticipantAssociations"] = GetWebMethodOptionalParameterBoolValue("AddGlobalParticipantAssociations", CreateProcessHeader, false);
            tableProcessXpdl["addSelfToParticipant"] = GetWebMethodOptionalParameterBoolValue("AddSelfToParticipant", CreateProcessHeader, true);
            tableProcessXpdl["folderId"] = GetWebMethodOptionalParameterIntValue("FolderId", CreateProcessHeader, -1);
            tableProcessXpdl["processId"] = GetWebMethodOptionalParameterIntValue("ProcessId", CreateProcessHeader, -1);
            tableProcessXpdl["processDefinition"] = processDefinition;
            tableProcessXpdl["folderName"] =  folderName;
            tableProcessXpdl["processStatus"] = processStatus;
            // Name and version come from the method parameters rather than the header, and isMerge
            // is always true for this operation.
            tableProcessXpdl["processName"] = processName;
            tableProcessXpdl["processVersion"] = processVersion;
            tableProcessXpdl["isMerge"] = true;

            var currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            tableProcessXpdl["currentUserIdentity"] = currentUserIdentity;

            tableProcessXpdl["labelCollection"] = GetImportXpdlLabels(currentUserIdentity.Language);

            tableProcessXpdl["EngineDataSetPath"] = settings.EngineDataSetPath;
            tableProcessXpdl["PortalDefaultProcessDataColumnSize"] = settings.PortalDefaultProcessDataColumnSize;
            tableProcessXpdl["AdministrationRestrictNamesToAnsi"] = settings.AdministrationRestrictNamesToAnsi;
            tableProcessXpdl["ApplicationDefaultProcessDataFileStorageMethod"] = settings.ApplicationDefaultProcessDataFileStorageMethod;
            tableProcessXpdl["ApplicationWebFormsPath"] = settings.ApplicationWebFormsPath;

            tableProcessXpdl["Settings"] = settings;

            Hashtable result;
            try
            {
                result = processXpdlManager.ImportProcessCore(tableProcessXpdl);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }

            // The same boxed-int rule as in CreateProcess applies to "ID_PROCESS".
            var processId = result["ID_PROCESS"];
            return (int)processId;
        }

        /// <summary>
        /// Gets a process version.
        /// </summary>
        /// <param name="processName">The process name</param>
        /// <returns>An XPDL file encoded in BASE64</returns>
        [SoapHeader("GetProcessHeader")]
        [WebMethod(Description = "Gets a process version")]
        public string GetProcess(string processName)
        {
            // Header values are read before settings are loaded or the caller is checked. They
            // fall back to -1 for id and version, null for status, and true for
            // IncludeAssociatedFiles.
            var inputParameters = new Hashtable();

            inputParameters["processId"] = GetWebMethodOptionalParameterIntValue("ProcessId", GetProcessHeader, -1);
            inputParameters["processVersion"] = GetWebMethodOptionalParameterIntValue("ProcessVersion", GetProcessHeader, -1);
            inputParameters["processStatus"] = GetWebMethodOptionalParameterStringValue("ProcessStatus", GetProcessHeader, null);
            inputParameters["includeAssociatedFiles"] = GetWebMethodOptionalParameterBoolValue("IncludeAssociatedFiles", GetProcessHeader, true);
            inputParameters["processName"] = processName;

            settings = myWebServiceController.LoadSettings();

            var processXpdlManager = new ProcessXpdlManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

            // Check if the call was as a valid user to call the web service.
            
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                // The permission check comes after the input table is built, so nothing has
                // reached the database yet when a caller is refused.
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }
            
            var currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            inputParameters["currentUserIdentity"] = currentUserIdentity;

            // Export needs the XPDL schema URL and the engine data set path, and it also receives
            // the full settings object as a second argument.
            inputParameters["EngineXpdlSchemaUrl"] = settings.EngineXpdlSchemaUrl;
            inputParameters["EngineDataSetPath"] = settings.EngineDataSetPath;

            Hashtable result;
            try
            {
                // Export errors are wrapped the same way as import errors, keeping only the
                // message.
                result = processXpdlManager.ExportProcessCore(inputParameters, settings);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }

            // Convert.ToString turns a null or missing "processDefinition" into an empty string
            // rather than a fault.
            return Convert.ToString(result["processDefinition"]);
        }

        /// <summary>
        /// Launch a new request of a DalviVio process.
        /// </summary>
        /// <param name="processName">Process name</param>
        /// <param name="test">Flag indicating if the process is a test process. 0 = No Meaning only if the 
        /// flag is identical in both Process and Instance tables.</param>
        /// <returns></returns>
        [SoapHeader("StartProcessHeader")]
        [WebMethod(Description = "Launch a new request of a DalviVio process")]
        public int StartProcess(string processName, bool test, string context)
        {
            // -1 and null mean "not supplied" and stay that way when neither the header nor the
            // request carries a value.
            var impersonateusername = null as string;
            var processid = -1;
            var processversion = -1;

            settings = myWebServiceController.LoadSettings();

            DataSet dataSet;
            // A context that fails to parse becomes a generic client fault and the parse error is
            // dropped. With no context, an empty one is used so CreateRequest always receives a
            // data set.
            if (!string.IsNullOrEmpty(context))
            {
                try
                {
                    dataSet = ContextHelper.GetContextFromXml(context);
                }
                catch (Exception)
                {
                    throw new SoapException("Invalid workflow context.", SoapException.ClientFaultCode);
                }
            }
            else
            {
                dataSet = ContextHelper.GetEmptyContext();  
            }

            // SOAP calls are recognised by a POST with a SOAPAction header (SOAP 1.1) or an
            // application/soap+xml content type (SOAP 1.2). Only those read the typed header, and
            // the defaults stay if the header is absent.
            var httpMethod = HttpContext.Current.Request.HttpMethod;

            if (httpMethod == "POST"
                && (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"])
                    || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
            {
                if (StartProcessHeader != null)
                {
                    impersonateusername = StartProcessHeader.ImpersonateUsername;
                    processid = StartProcessHeader.ProcessId;
                    processversion = StartProcessHeader.ProcessVersion;
                }
            }
            else if (httpMethod == "POST" || httpMethod == "GET")
            {
                // For plain HTTP GET or POST, the Request indexer looks through the query string,
                // form, cookies and server variables in turn.
                impersonateusername = HttpContext.Current.Request["impersonateusername"];

                // An empty or missing value keeps -1, while a non-numeric one is refused. For
                // example, processid=abc raises a fault, and no processid leaves -1.
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["processid"]) 
                    && !int.TryParse(HttpContext.Current.Request["processid"], out processid))
                {
                    throw new SoapException("Invalid process identifier: " + HttpContext.Current.Request["processid"] + ". The value must be numeric.", SoapException.ClientFaultCode);
                }

                if (!string.IsNullOrEmpty(HttpContext.Current.Request["processversion"])
                    && !int.TryParse(HttpContext.Current.Request["processversion"], out processversion))
                {
                    throw new SoapException("Invalid process version: " + HttpContext.Current.Request["processversion"] + ". The value must be numeric.", SoapException.ClientFaultCode);
                }
            }

            WorkflowUserIdentity currentUserIdentity;
            // Impersonation applies only when the caller is an allowed user and a name was
            // supplied. Any other caller runs as itself, and its impersonateusername is ignored
            // without an error.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateusername))
            {
                currentUserIdentity = new WorkflowUserIdentity(impersonateusername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // An impersonated name that the identity store cannot identify is refused here.
                if (!currentUserIdentity.IsIdentified)
                {
                    throw new SoapException("Invalid impersonate username: " + impersonateusername + ".", SoapException.ClientFaultCode);
                }
            }
            else
            {
                currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            }

            // A null DataAccess is passed, unlike the cancel operations, which construct one from
            // settings.
            var workflowsManager = new WorkflowsManager(settings, null as DataAccess);
            
            // A positive process id selects the id overload and ignores processName, test and
            // version. For example, processid=12 starts process 12 whatever the name is, while 0
            // or -1 uses the name with processversion (-1 when not given).
            var instanceId = processid > 0
                                 ? workflowsManager.CreateRequest(processid, currentUserIdentity, currentUserIdentity, dataSet)
                                 : workflowsManager.CreateRequest(processName, processversion, test, currentUserIdentity, currentUserIdentity, dataSet);

            // The context data set is disposed only after CreateRequest has consumed it.
            dataSet.Dispose();

            return instanceId;
        }

        /// <summary>
        /// Launch a new request of a DalviVio process.
        /// </summary>
        /// <param name="workflowContext">Workflow xml context.</param>
        /// <returns></returns>
        public string StartProcessWithContext(string workflowContext)
        {
            // Without a WebMethod attribute, this method is not published as an ASMX operation. It
            // takes every input, including settings paths and identity, from the XML context.
            var processName = null as string;
            var impersonateUsername = null as string;
            var appConfigPath = null as string;
            var appDataPath = null as string;
            var processId = -1;
            var processVersion = -1;
            var test = false;

            // Check the context parameters

            if (string.IsNullOrEmpty(workflowContext))
            {
                // Unlike the SOAP methods, these two input checks throw plain Exception instead of
                // SoapException.
                throw new Exception("Missing parameter: workflowContext.");
            }
            
            DataSet workflowContextData;

            try
            {
                workflowContextData = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch (Exception)
            {
                throw new Exception("Invalid workflow context.");
            }
            
            // Get context parameters

            WorkflowUserIdentity currentUserIdentity;

            // Sorting the default view by name lets Find locate a parameter row by its name; Find
            // returns the row index, or -1 when the name is absent.
            var view = workflowContextData.Tables["parameter"].DefaultView;
            view.Sort = "name";
            var min = view.Find("APP_CONFIG_PATH");

            if (min >= 0)
            {
                // Each control parameter is read and then deleted, so the context passed to
                // CreateRequest carries only the caller's remaining parameters. Deleted rows drop
                // out of the sorted view, so each later Find works on the rows that are left.
                appConfigPath = DataAccess.GetStringFieldValue(view[min], "textValue");

                view.Delete(min);
            }
            
            min = view.Find("APP_DATA_PATH");
            
            if (min >= 0)
            {
                appDataPath = DataAccess.GetStringFieldValue(view[min], "textValue");

                view.Delete(min);
            }

            min = view.Find("PROCESS_ID");
            if (min >= 0)
            {
                // A PROCESS_ID row with an empty numericValue yields -1, which later selects the
                // name-based overload.
                processId = DataAccess.GetInt32FieldValue(view[min], "numericValue", -1);

                view.Delete(min);
            }

            min = view.Find("PROCESS_NAME");
            if (min >= 0)
            {
                processName = DataAccess.GetStringFieldValue(view[min], "textValue");

                view.Delete(min);
            }

            min = view.Find("PROCESS_VERSION");
            if (min >= 0)
            {
                processVersion = DataAccess.GetInt32FieldValue(view[min], "numericValue", -1);

                view.Delete(min);
            }

            min = view.Find("TEST");
            if (min >= 0)
            {
                // TEST is true only for an exact "Y"; "y", "N" or a missing textValue all give
                // false.
                test = DataAccess.GetStringFieldValue(view[min], "textValue", "N") == "Y";

                view.Delete(min);
            }
            
            min = view.Find("IMPERSONATE_USERNAME");
            if (min >= 0)
            {
                impersonateUsername = DataAccess.GetStringFieldValue(view[min], "textValue");
                
                view.Delete(min);
            }

            // Settings are loaded from paths carried in the context; both paths stay null when
            // those rows are absent.
            settings = myWebServiceController.LoadSettings(appConfigPath, appDataPath);

            // Impersonation here additionally requires the impersonated user to be active and not
            // archived.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                currentUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (!currentUserIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
                
                if (!currentUserIdentity.Active || currentUserIdentity.Archived)
                {
                    throw new SoapException("Security: The impersonate user cannot be set as inactive or be archived to access the web services.", SoapException.ClientFaultCode);
                }
            }
            else
            {
                currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            }

            // Launch process

            var workflowsManager = new WorkflowsManager(settings, null as DataAccess);

            // The same rule as StartProcess applies: a positive PROCESS_ID wins, and otherwise the
            // name, version and TEST values are used.
            var instanceId = processId > 0
                                 ? workflowsManager.CreateRequest(processId, currentUserIdentity, currentUserIdentity, workflowContextData)
                                 : workflowsManager.CreateRequest(processName, processVersion, test, currentUserIdentity, currentUserIdentity, workflowContextData);
            
            // Return context

            var dsWorkflowContext = ContextHelper.GetEmptyContext();

            // The reply is a fresh context holding a single OUT row. For example, instanceId 57
            // gives a parameter named REQUEST_ID with dataType NUMERIC and numericValue 57.
            var newRow = dsWorkflowContext.Tables["parameter"].NewRow();

            newRow["name"] = "REQUEST_ID";
            newRow["direction"] = "OUT";
            newRow["dataType"] = "NUMERIC";
            newRow["numericValue"] = instanceId;
            
            dsWorkflowContext.Tables["parameter"].Rows.Add(newRow);

            // The XML is captured before both data sets are disposed.
            var contextOut = dsWorkflowContext.GetXml();
            workflowContextData.Dispose();
            dsWorkflowContext.Dispose();

            return contextOut;
        }

        /// <summary>
        /// Cancel an open request.
        /// </summary>
        /// <param name="processInstanceId">Request to cancel.</param>
        /// <param name="isSuperUserMode">Indicates whether the cancellation should be done in super mode.</param>
        /// <param name="isNotifyParticipant">Indicates whether the participants should be notified.</param>
        [SoapHeader("CancelProcessInstanceHeader")]
        [WebMethod(Description = "Cancel an open request.")]
        public void CancelProcessInstance(int processInstanceId, bool isSuperUserMode, bool isNotifyParticipant)
        {
            // Both names are optional header values that fall back to null when not supplied.
            var delegateUsername = GetWebMethodOptionalParameterStringValue("DelegateUsername", CancelProcessInstanceHeader, null);
            var impersonateUsername = GetWebMethodOptionalParameterStringValue("ImpersonateUsername", CancelProcessInstanceHeader, null);

            settings = myWebServiceController.LoadSettings();

            // An explicit DataAccess is built for the manager, unlike the start operations.
            var dataAccess= new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            var workflowsManager = new WorkflowsManager(settings, dataAccess);

            WorkflowUserIdentity currentUserIdentity;
            WorkflowDelegatedUserIdentity currentDelegatedUserIdentity;
            int recordsAffected;
            bool isDelegatedUserAlreadySet;
            string culture;
            CultureInfo cultureInfo;
            TimeZoneInformation timeZoneInformation;

            // Resolves the acting identities from the optional impersonate and delegate names.
            // This method uses only the two identities and isDelegatedUserAlreadySet; the other
            // outputs go unused.
            GetCurrentUserContext(impersonateUsername, delegateUsername, out currentUserIdentity, out currentDelegatedUserIdentity, out recordsAffected, out isDelegatedUserAlreadySet, out culture, out cultureInfo, out timeZoneInformation);

            try
            {
                // When a delegated user is set, the cancellation runs as that delegate. The
                // remaining arguments are fixed at false, "CANCEL" and no exception object, and
                // any failure becomes a client fault.
                workflowsManager.CancelRequest(processInstanceId, isDelegatedUserAlreadySet ? currentDelegatedUserIdentity as WorkflowUserIdentity : currentUserIdentity, isSuperUserMode, isNotifyParticipant, false, "CANCEL", null);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Cancel an open request.
        /// </summary>
        /// <param name="workflowContext">Workflow xml context.</param>
        public void CancelProcessInstanceWithContext(string workflowContext)
        {
            // Participants are not notified unless the context asks for it.
            var isNotifyParticipant = false;
            var appConfigPath = null as string;
            var appDataPath = null as string;

            // Check the context parameters

            if (string.IsNullOrEmpty(workflowContext))
            {
                // Context checks here raise client faults with their own messages.
                throw new SoapException("Error : Parameter workflowContext is required.", SoapException.ClientFaultCode);
            }

            DataSet workflowContextData;

            try
            {
                workflowContextData = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch (Exception)
            {
                throw new SoapException("Error: Parameter workflowContext is invalid", SoapException.ClientFaultCode);
            }

            // Get context parameters

            WorkflowUserIdentity currentUserIdentity;

            // The same name-sorted view lookup as in StartProcessWithContext, but only the two
            // path rows are deleted.
            var view = workflowContextData.Tables["parameter"].DefaultView;
            view.Sort = "name";
            var min = view.Find("APP_CONFIG_PATH");

            if (min >= 0)
            {
                appConfigPath = DataAccess.GetStringFieldValue(view[min], "textValue");

                view.Delete(min);
            }

            min = view.Find("APP_DATA_PATH");

            if (min >= 0)
            {
                appDataPath = DataAccess.GetStringFieldValue(view[min], "textValue");

                view.Delete(min);
            }

            // REQUEST_ID is mandatory. If the row exists but its numericValue is empty, the
            // request id becomes -1.
            min = view.Find("REQUEST_ID");
            if (min < 0)
            {
                throw new SoapException("workflowContext : REQUEST_ID parameter is required", SoapException.ClientFaultCode);
            }
            var requestId = DataAccess.GetInt32FieldValue(view[min], "numericValue", -1);

            min = view.Find("NOTIFY_PARTICIPANT");
            if (min >= 0)
            {
                var notifyParticipantValue = DataAccess.GetStringFieldValue(view[min], "textValue");

                if (!string.IsNullOrEmpty(notifyParticipantValue))
                {
                    // Matching is case-insensitive through ToUpper: "y" or "Y" notify, while "N"
                    // or an empty textValue do not.
                    isNotifyParticipant = (notifyParticipantValue.ToUpper() == "Y");
                }
            }
            // Only the view is released here; the data set itself is disposed after the
            // cancellation.
            view.Dispose();

            // Settings use the context's path rows, or null when they were not given.
            settings = myWebServiceController.LoadSettings(appConfigPath, appDataPath);

            var dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            var workflowsManager = new WorkflowsManager(settings, dataAccess);

            // The caller's own identity is always used; this path reads no impersonation or
            // delegation values.
            currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // An exception object with code NA is supplied.
            var workflowException = new WorkflowException(WorkflowException.ExceptionCode.NA, null, null, null);

            // Unlike CancelProcessInstance, this call runs in super-user mode and passes true for
            // the fifth flag. Failures are not wrapped, so they reach the caller unchanged.
            workflowsManager.CancelRequest(requestId, currentUserIdentity, true, isNotifyParticipant, true, "CANCEL", workflowException);

            // The context data set is disposed only when the cancellation returns normally.
            workflowContextData.Dispose();
        }

#endregion
    }
}
