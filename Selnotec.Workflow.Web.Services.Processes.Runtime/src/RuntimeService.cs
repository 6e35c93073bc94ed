using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.Security;
using Selnotec.Workflow.Web.Services;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using DalviVio.My.Data;
using Newtonsoft.Json;
using System.Xml;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    /// <summary>
    /// Web service that provides methods to handle process instance at runtime.
    /// </summary>
    [WebService(Namespace = "http://www.workflow-services.example/services")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public partial class RuntimeService : WebService
    {
        private readonly KeyedList labelList;
        private readonly WebServiceController myWebServiceController;
        private Settings settings;

        private const string AllowedUsersConfig = "ProcessesRuntimeWebServiceAllowedUsers";


        /// <summary>
        /// Raise cancel exception on an activity instance using its identifier
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier</param>
        /// <param name="activityInstanceId">The activity instance identifier</param>
        [WebMethod(Description = "Raise cancel exception on an activity instance using its identifier")]
        public void RaiseCancelExceptionOnActivityInstance(int processInstanceId, int activityInstanceId)
        {
            settings = myWebServiceController.LoadSettings();

            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig)) { throw new SoapException("Security : You are not authorized to use this web service.", SoapException.ClientFaultCode); }

            RaiseExceptionOnRequestAction("CANCEL", processInstanceId, activityInstanceId, myWebServiceController.CurrentIdentityFullUsername);
        }

        /// <summary>
        /// Raise cancel exception(s) on activity instance(s) using activity name
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier</param>
        /// <param name="activityName">The name of the activity for which to cancel exception</param>
        [WebMethod(Description = "Raise cancel exception(s) on activity instance(s) using activity name")]
        public void RaiseCancelExceptionOnActivityInstanceByName(int processInstanceId, string activityName)
        {
            settings = myWebServiceController.LoadSettings();

            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig)) { throw new SoapException("Security : You are not authorized to use this web service.", SoapException.ClientFaultCode); }

            // Initialize activity instance Ids dataset
            DataSet activityInstanceIds = GetActivityInstantiationsIdentifiers(activityName, processInstanceId);

            // Check if dataset is containing activity instances
            if (activityInstanceIds.Tables[0].Rows.Count > 0)
            {
                // Loop with all activities Id
                for (int i = 0; i < activityInstanceIds.Tables[0].Rows.Count; i++)
                {
                    // Get activity identifier
                    int activityInstanceId = Convert.ToInt32(activityInstanceIds.Tables[0].Rows[i]["ID_ACTIVITY_INST"]);

                    // Raise cancel exception
                    RaiseCancelExceptionOnActivityInstance(processInstanceId, activityInstanceId);

                }
            }
        }

        /// <summary>
        /// Raise exception on an activity instance using it identifier
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier</param>
        /// <param name="activityInstanceId">The activity instance identifier</param>
        /// <param name="exceptionName">The exception name</param>
        /// <param name="exceptionMessage">The exception message</param>
        [WebMethod(Description = "Raise exception on an activity instance using it identifier")]
        public void RaiseExceptionOnActivityInstance(int processInstanceId, int activityInstanceId, string exceptionName, string exceptionMessage)
        {
            settings = myWebServiceController.LoadSettings();

            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig)) { throw new SoapException("Security : You are not authorized to use this web service.", SoapException.ClientFaultCode); }

            // Check if exception name is empty
            if (string.IsNullOrEmpty(exceptionName)) { exceptionName = "CANCEL"; }

            RaiseExceptionOnRequestAction(exceptionName, exceptionMessage, processInstanceId, activityInstanceId, myWebServiceController.CurrentIdentityFullUsername);
        }

        /// <summary>
        /// Raise exception(s) on activity instance(s) using activity name
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier</param>
        /// <param name="activityName">The name of the activity for which to raise exception</param>
        /// <param name="exceptionName">The exception name</param>
        /// <param name="exceptionMessage">The exception message</param>
        [WebMethod(Description = "Raise exception(s) on activity instance(s) using activity name")]
        public void RaiseExceptionOnActivityInstanceByName(int processInstanceId, string activityName, string exceptionName, string exceptionMessage)
        {
            settings = myWebServiceController.LoadSettings();

            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig)) { throw new SoapException("Security : You are not authorized to use this web service.", SoapException.ClientFaultCode); }

            // Initialize activity instance Ids dataset
            DataSet activityInstanceIds = GetActivityInstantiationsIdentifiers(activityName, processInstanceId);

            // Check if dataset is containing activity instances
            if (activityInstanceIds.Tables[0].Rows.Count > 0)
            {
                // Loop with all activities Id
                for (int i = 0; i < activityInstanceIds.Tables[0].Rows.Count; i++)
                {
                    // Get activity identifier
                    int activityInstanceId = Convert.ToInt32(activityInstanceIds.Tables[0].Rows[i]["ID_ACTIVITY_INST"]);

                    // Raise cancel exception
                    RaiseExceptionOnActivityInstance(processInstanceId, activityInstanceId, exceptionName, exceptionMessage);
                }
            }
        }

        /// <summary>
        /// Raises a cancel exception using workflow context
        /// </summary>
        /// <remarks>
        /// The workflow context should have REQUEST_ID and ACT_ID parameters OR REQUEST_ID and ACTIVITY_NAME parameters OR REQUEST_ID_LIST and ACTIVITY_NAME_LIST parameters with comma separated values
        /// If you raise multiple exceptions, use the same index among parameter name.
        /// Examples:
        /// WorkflowContext = "REQUEST_ID:555, ACTIVITY_NAME:PROC1.ACT4"
        /// WorkflowContext = "REQUEST_ID_LIST:111, 222, 333, ACTIVITY_NAME_LIST:PROC1.ACT6, PROC1.ACT7, PROC1.ACT8"
        /// WorkflowContext = "EX1_REQUEST_ID:444", EX1_ACTIVITY_NAME:PROC1.ACT6", "EX2_REQUEST_ID:555", EX2_ACTIVITY_NAME:PROC1.ACT9"
        /// </remarks>
        /// <param name="workflowContext">The workflow context</param>
        public void RaiseExceptionOnActivityInstanceWithContext(string workflowContext)
        {
            // Initialize variables
            DataRow dataRow;
            int requestId = 0;
            string activityName = null;
            string[] requestIdList = null;
            string[] activityNameList = null;
            bool singleValueFlag = false;
            bool multipleValuesFlag = false;
            bool multipleExceptionFlag = false;
            bool ignoreNothingToDoErrorFlag = false;
            string exceptionName = "CANCEL";
            string exceptionMessage = null;
            string applicationConfByPath = null;
            string applicationDataByPath = null;
            Dictionary<int, ContextParameter> requestIdExceptions = new Dictionary<int, ContextParameter>();
            Dictionary<int, ContextParameter> activityNameExceptions = new Dictionary<int, ContextParameter>();


            // Get context parameters      
            DalviVio.My.Data.ContextParameters contextParameters = new DalviVio.My.Data.ContextParameters(workflowContext);

            // Check number of parameters
            if (contextParameters.Count == 0) { throw new SoapException("RaiseException Error: DalviVio Context is empty", SoapException.ServerFaultCode); }

            // Check if web service path parameters are defined
            if (contextParameters.Contains("APP_CONFIG_PATH") && contextParameters["APP_CONFIG_PATH"].HasValue) { applicationConfByPath = (string)contextParameters["APP_CONFIG_PATH"].Value; }
            if (contextParameters.Contains("APP_DATA_PATH") && contextParameters["APP_DATA_PATH"].HasValue) { applicationDataByPath = (string)contextParameters["APP_DATA_PATH"].Value; }

            // load DalviVio settings
            settings = myWebServiceController.LoadSettings(applicationConfByPath, applicationDataByPath);

            // Get valid parameters context for exception
            if (contextParameters.Contains("ACTIVITY_NAME") && contextParameters.Contains("REQUEST_ID"))
            {
                // Set request identifier and activity name as single value
                ContextParameter requestIdParam = contextParameters["REQUEST_ID"];
                ContextParameter activityNameParam = contextParameters["ACTIVITY_NAME"];

                // Check if context parameters contains valid values
                requestId = Convert.ToInt32(requestIdParam.Value);
                activityName = Convert.ToString(activityNameParam.Value);

                singleValueFlag = true;
            }

            // Check if context contains multiple parameters
            if (contextParameters.Contains("ACTIVITY_NAME_LIST") && contextParameters.Contains("REQUEST_ID_LIST"))
            {
                // Set request identifier and activity name as multiple values
                ContextParameter requestIdParam = contextParameters["REQUEST_ID_LIST"];
                ContextParameter activityNameParam = contextParameters["ACTIVITY_NAME_LIST"];

                // Check if context parameters contains valid values
                requestIdList = Convert.ToString(requestIdParam.Value).Split(',');
                activityNameList = Convert.ToString(activityNameParam.Value).Split(',');

                multipleValuesFlag = true;
            }

            // Check if context contains multiple exception parameters
            foreach (ContextParameter param in contextParameters)
            {
                Match exRequestIdMatch = Regex.Match(param.Name, @"EX(\d+)_REQUEST_ID");
                Match exActivityNameMatch = Regex.Match(param.Name, @"EX(\d+)_ACTIVITY_NAME");
                if (exRequestIdMatch.Success)
                {
                    requestIdExceptions.Add(Convert.ToInt32(exRequestIdMatch.Groups[1].Value), param);
                }
                else if (exActivityNameMatch.Success)
                {
                    activityNameExceptions.Add(Convert.ToInt32(exActivityNameMatch.Groups[1].Value), param);
                }
            }
            if (activityNameExceptions.Count > 0 && requestIdExceptions.Count > 0)
            {
                multipleExceptionFlag = true;
            }

            // Check if context parameters are set correctly
            if (!singleValueFlag && !multipleValuesFlag && !multipleExceptionFlag) { throw new SoapException("RaiseException Error: Application parameters are not correctly entered", SoapException.ServerFaultCode); }

            // Check if 'ignore if nothing to do error' flag is defined
            if (contextParameters.Contains("IGNORE_NOTHINGTODO_ERROR") && Convert.ToString(contextParameters["IGNORE_NOTHINGTODO_ERROR"].Value) == "Y")
            {
                // Throw error if context contains No Activity error
                ignoreNothingToDoErrorFlag = true;
            }

            // Check if contexts is defining a specific exception
            if (contextParameters.Contains("EXCEPTION_NAME"))
            {
                exceptionName = Convert.ToString(contextParameters["EXCEPTION_NAME"].Value);

                // Check if error exception is defined and exception message has been set
                if (exceptionName == "ERROR" && contextParameters.Contains("EXCEPTION_MESSAGE"))
                {
                    exceptionMessage = Convert.ToString(contextParameters["EXCEPTION_MESSAGE"].Value);

                }
            }

            // Check exception name after try to find in context
            if (string.IsNullOrEmpty(exceptionName)) { exceptionName = "CANCEL"; }

            // Initialize dataset
            DataSet dataSet = InitializeDatasetStructure();

            // Check if workflow context has single value exception parameter
            if (singleValueFlag)
            {
                // Create datarow
                dataRow = dataSet.Tables["ACTIONS_REFERENCES"].NewRow();
                dataRow["REQUEST_ID"] = requestId;
                dataRow["ACTIVITY_NAME"] = activityName;
                dataRow["REQUEST_ID_PARAM"] = "REQUEST_ID";
                dataRow["ACTIVITY_NAME_PARAM"] = "ACTIVITY_NAME";

                // Add datarow to dataset action references table
                dataSet.Tables["ACTIONS_REFERENCES"].Rows.Add(dataRow);
            }

            // Check if workflow context has multiple values exception parameters
            if (multipleValuesFlag)
            {
                // Create Datarow for each values
                foreach (string workflowContextRequestId in requestIdList)
                {
                    foreach (string workflowContextActivityName in activityNameList)
                    {
                        // Create datarow
                        dataRow = dataSet.Tables["ACTIONS_REFERENCES"].NewRow();
                        dataRow["REQUEST_ID"] = Convert.ToInt32(workflowContextRequestId.Trim());
                        dataRow["ACTIVITY_NAME"] = workflowContextActivityName.Trim();
                        dataRow["REQUEST_ID_PARAM"] = "REQUEST_ID_LIST";
                        dataRow["ACTIVITY_NAME_PARAM"] = "ACTIVITY_NAME_LIST";

                        // Add datarow to dataset action references table
                        dataSet.Tables["ACTIONS_REFERENCES"].Rows.Add(dataRow);
                    }
                }
            }

            // Check if workflow context has multiple values exception parameters
            if (multipleExceptionFlag)
            {
                // Create Datarow for each exception values
                foreach (KeyValuePair<int, ContextParameter> requestIdException in requestIdExceptions)
                {
                    if (requestIdException.Key != 0 && requestIdException.Value != null)
                    {
                        foreach (KeyValuePair<int, ContextParameter> activityNameException in activityNameExceptions)
                        {
                            if (activityNameException.Key == requestIdException.Key && activityNameExceptions[Convert.ToInt32(requestIdException.Key)].Value != null)
                            {
                                // Create datarow
                                dataRow = dataSet.Tables["ACTIONS_REFERENCES"].NewRow();
                                dataRow["REQUEST_ID"] = Convert.ToInt32(requestIdException.Value.Value);
                                dataRow["ACTIVITY_NAME"] = Convert.ToString(activityNameExceptions[Convert.ToInt32(requestIdException.Key)].Value);
                                dataRow["REQUEST_ID_PARAM"] = "EX" + requestIdException.Key + "_REQUEST_ID";
                                dataRow["ACTIVITY_NAME_PARAM"] = "EX" + activityNameException.Key + "_ACTIVITY_NAME";

                                // Add datarow to dataset action references table
                                dataSet.Tables["ACTIONS_REFERENCES"].Rows.Add(dataRow);
                            }
                        }
                    }
                }
            }

            // Accept changes on dataset tables
            dataSet.AcceptChanges();

            // Fill all others activities Ids from references
            dataSet = FillActionsReferences(dataSet, ignoreNothingToDoErrorFlag);

            // Check if activity name exists
            ActivityNamesExists(dataSet);

            // Raise stock cancel exception on defined requests
            foreach (DataRow dataReferenceRow in dataSet.Tables["ACTIONS_REFERENCES"].Rows)
            {
                // Get defined values
                requestId = Convert.ToInt32(dataReferenceRow["REQUEST_ID"]);
                int actionId = Convert.ToInt32(dataReferenceRow["ACTION_ID"]);
                string parameterRequestId = Convert.ToString(dataReferenceRow["REQUEST_ID_PARAM"]);
                string parameterActivityName = Convert.ToString(dataReferenceRow["ACTIVITY_NAME_PARAM"]);

                // Raise exception on action defined by request identifier and action identifier
                if (requestId != 0 && actionId != 0)
                {
                    RaiseExceptionOnRequestAction(exceptionName, exceptionMessage, requestId, actionId, myWebServiceController.CurrentIdentityFullUsername);

                    // Check if request is stil opened
                    string requestStatus = GetActionIdStatus(requestId, actionId);
                    if (requestStatus == "open")
                    {
                        throw new SoapException("(RaiseException Error) Parameters : " + parameterRequestId + " / " + parameterActivityName + ", Error: DalviVio has raised a security exception.", SoapException.ServerFaultCode);
                    }
                }
            }

            // Dispose dataset
            dataSet.Dispose();
        }


        /// <summary>
        /// Raises a cancel exception on an initialized activity instance identified by requestId and actionId parameters.
        /// This action does nothing if the action is already cancelled or if the referenced activity is already closed.
        /// </summary>
        /// <remarks>
        /// This exception will be raised using the workflowsManager with the workflow security set in the configuration file.
        /// This method throws an exception if an error occured.
        /// </remarks>
        /// <param name="exceptionName">The exception name, if null, a default cancel exception is set.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="actionId">The activity identifier.</param>
        private void RaiseExceptionOnRequestAction(string exceptionName, int requestId, int actionId, string identityUsername)
        {
            // Call method with default null exception
            RaiseExceptionOnRequestAction(exceptionName, null, requestId, actionId, identityUsername);

        }

        /// <summary>
        /// Raises an exception on an initialized activity instance identified by requestId and actionId parameters.
        /// This action does nothing if the action is already cancelled or if the referenced activity is already closed.
        /// </summary>
        /// <remarks>
        /// This exception will be raised using the workflowsManager with the workflow security set in the configuration file.
        /// This method throws an exception if an error occured.
        /// </remarks>
        /// <param name="exceptionName">The exception name, if null, a default cancel exception is set.</param>
        /// <param name="exceptionMessage">The exception message, if null, a default message is set.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="actionId">The activity identifier.</param>
        private void RaiseExceptionOnRequestAction(string exceptionName, string exceptionMessage, int requestId, int actionId, string identityUsername)
        {
            // Initialize variable
            WorkflowException workflowException = null;

            try
            {
                // Initialize Workflows manager
                WorkflowsManager workflowsManager = new WorkflowsManager(settings, null);

                // Initialize current Identity
                WorkflowUserIdentity identity = new WorkflowUserIdentity(identityUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                // Check if message exception is set
                if (!string.IsNullOrEmpty(exceptionMessage)) { workflowException = new WorkflowException(WorkflowException.ExceptionCode.Error, null, exceptionMessage); }

                // Raise exception on action
                workflowsManager.CancelAction(requestId, actionId, identity, exceptionName, workflowException, true);
            }
            catch (System.Exception ex)
            {

                throw new SoapException("RaiseException Error: " + ex.Message, SoapException.ServerFaultCode);

            }
        }

        /// <summary>
        /// Completes a previously identified action and set the context given as an XML string as the process'new context.
        /// </summary>
        /// <param name="processInstanceId">The instance identifier of the process in which the task has been initialized previously.</param>
        /// <param name="activityInstanceId">The instance identifier of the initialized task instance to complete.</param>
        /// <param name="workflowContext">
        /// An XML string defining the new context, MUST BE of the same height as the GetProcessMInstanceContext operation.
        /// You can pass an empty string as this parameter. Empty means that there would be no data changed in the process context.
        /// </param>
        [WebMethod(Description = "Completes an open action.")]
        [SoapHeader("CompleteActivityInstanceHeader")]
        public void CompleteActivityInstance(int processInstanceId, int activityInstanceId, string workflowContext)
        {
            string overrideActionOwnerUsername = null;
            string overrideAdminUsername = null;
            bool isDelegated = false;
            WorkflowDelegatedUserIdentity delegatedIdentity = null;

            // Get override action owner username and override admin username depending on request type

            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    // SOAP 1.1 or SOAP 1.2
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        if (CompleteActivityInstanceHeader != null)
                        {
                            overrideActionOwnerUsername = CompleteActivityInstanceHeader.DelegateUsername;
                            overrideAdminUsername = CompleteActivityInstanceHeader.ImpersonateUsername;
                        }
                    }
                    // HTTP POST
                    else
                    {
                        overrideActionOwnerUsername = HttpContext.Current.Request["delegateUsername"];
                        overrideAdminUsername = HttpContext.Current.Request["impersonateUsername"];
                    }
                    break;

                // HTTP GET
                case "GET":
                    overrideActionOwnerUsername = HttpContext.Current.Request["delegateUsername"];
                    overrideAdminUsername = HttpContext.Current.Request["impersonateUsername"];
                    break;
            }


            settings = myWebServiceController.LoadSettings();
            DataAccess dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            WorkflowUserIdentity currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // Check if current user is an admin
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(overrideAdminUsername))
            {
                currentIdentity = new WorkflowUserIdentity(overrideAdminUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (!currentIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + overrideAdminUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            // Check if WSDL tries to override username
            if (!string.IsNullOrEmpty(overrideActionOwnerUsername))
            {
                delegatedIdentity = new WorkflowDelegatedUserIdentity(overrideActionOwnerUsername, currentIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (delegatedIdentity.IsIdentified)
                {
                    // Check if service has a valid delegation
                    if (delegatedIdentity.Participants.Count > 0)
                    {
                        isDelegated = true;
                    }
                    else
                    {
                        throw new SoapException("There are no active delegations found from delegate user '" + overrideActionOwnerUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException("The specified delegate username '" + overrideActionOwnerUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // load the context of the designated process instance and initialize it with the values of the XML string
            DataSet dsWorkflowContext = !string.IsNullOrEmpty(workflowContext) ? ContextHelper.GetContextFromXml(workflowContext) : ContextHelper.GetEmptyContext();

            // Get the identity to use when completing the action.
            WorkflowUserIdentity actionUserIdentity = isDelegated ? delegatedIdentity : currentIdentity;

            WorkflowsManager workflowsManager = new WorkflowsManager(settings, dataAccess);
            workflowsManager.CompleteAction(processInstanceId, activityInstanceId, actionUserIdentity, dsWorkflowContext);
            dsWorkflowContext.Dispose();
        }

        /// <summary>
        /// Completes a previously identified action using data fields defined in the WorkflowContext and set the context as the new process'context.
        /// </summary>
        /// <remarks>
        /// The workflow context should have REQUEST_ID parameter and either ACTION_ID, either ACTION_NAME parameter.
        /// Context can also be provided with an IMPERSONATE_USERNAME parameter in order to complete step on behalf of a specific user.
        /// <br />
        /// Examples:
        /// WorkflowContext = "REQUEST_ID:555, ACTION_ID:22"
        /// WorkflowContext = "REQUEST_ID:555, ACTION_NAME:PROC1.ACT4"
        /// WorkflowContext = "REQUEST_ID:555, ACTION_NAME:PROC1.ACT4, IMPERSONATE_USERNAME:CURRENT_USER"
        /// </remarks>
        /// <param name="workflowContext">The workflow context.</param>
        public void CompleteActivityInstanceWithContext(string workflowContext)
        {
            int identifierActivityInst = 0;

            // Initilaize variable
            string impersonateUsername = null;

            // Check if IDs are set
            if (string.IsNullOrEmpty(workflowContext))
            {
                throw new SoapException("Error : Parameter workflowContext is required.", SoapException.ClientFaultCode);
            }

            // Get data set from string XMl context
            DataSet dsWorkflowContext;
            try
            {
                // Get context from xml
                dsWorkflowContext = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch
            {
                // Context is invalid
                throw new SoapException("Error: Parameter workflowContext is invalid", SoapException.ClientFaultCode);
            }

            // Load DalviVio settings using the APP_CONFIG_PATH and APP_DATA_PATH
            DataView dataView = dsWorkflowContext.Tables["parameter"].DefaultView;
            dataView.Sort = "name";
            int paramIndex = dataView.Find("APP_CONFIG_PATH");
            string applicationConfigPath = null;
            string applicationDataPath = null;
            if (paramIndex >= 0)
            {
                applicationConfigPath = DataAccess.GetStringFieldValue(dataView[paramIndex], "textValue");
                dataView.Delete(paramIndex);
            }
            paramIndex = dataView.Find("APP_DATA_PATH");
            if (paramIndex >= 0)
            {
                applicationDataPath = DataAccess.GetStringFieldValue(dataView[paramIndex], "textValue");
                dataView.Delete(paramIndex);
            }
            settings = myWebServiceController.LoadSettings(applicationConfigPath, applicationDataPath);

            // Create data access
            DataAccess dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            WorkflowsManager workflowsManager = new WorkflowsManager(settings, dataAccess);

            // Get the request id
            paramIndex = dataView.Find("REQUEST_ID");
            if (paramIndex < 0)
            {
                throw new SoapException("workflowContext : REQUEST_ID parameter is required", SoapException.ClientFaultCode);
            }
            int requestId = DataAccess.GetInt32FieldValue(dataView[paramIndex], "numericValue", 0);
            dataView.Delete(paramIndex);

            dataView.Sort = "name";

            // Identify if action name is defined
            paramIndex = dataView.Find("ACTION_NAME");
            if (paramIndex >= 0)
            {
                string actionName = DataAccess.GetStringFieldValue(dataView[paramIndex], "textValue");

                // Get the actionId
                if (!string.IsNullOrEmpty(actionName))
                {
                    DataSet instantiations = GetActivityInstantiationsIdentifiers(actionName, requestId);

                    if (instantiations.Tables[0].Rows.Count == 0)
                    {
                        instantiations.Dispose();
                        return;
                    }

                    identifierActivityInst = DataAccess.GetInt32FieldValue(instantiations.Tables[0].Rows[0], "ID_ACTIVITY_INST", 0);

                    instantiations.Dispose();
                }

                dataView.Delete(paramIndex);
            }
            else
            {
                dataView.Sort = "name";

                // Get the actionId
                paramIndex = dataView.Find("ACTION_ID");
                if (paramIndex < 0)
                {
                    throw new SoapException("workflowContext : ACTION_ID parameter is required", SoapException.ClientFaultCode);
                }
                identifierActivityInst = DataAccess.GetInt32FieldValue(dataView[paramIndex], "numericValue", 0);
                dataView.Delete(paramIndex);
            }

            // Setting the out parameter and delete other in parameter
            dataView = dsWorkflowContext.Tables["parameter"].DefaultView;
            dataView.Sort = "name";

            // Check if there is an impersonate username
            paramIndex = dataView.Find("IMPERSONATE_USERNAME");
            if (paramIndex >= 0)
            {
                impersonateUsername = DataAccess.GetStringFieldValue(dataView[paramIndex], "textValue");
                dataView.Delete(paramIndex);
            }

            // Set all out parmeters
            foreach (DataRow dataRow in dataView.Table.Rows)
            {
                dataRow["direction"] = "OUT";
            }

            // Initialize current user identity
            WorkflowUserIdentity currentIdentity;

            // Check if impersonate username has been set
            if (!string.IsNullOrEmpty(impersonateUsername))
            {
                // Check if service has a valid user
                currentIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!currentIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                }

                // Check if impersonate user is active and not archived
                if (!currentIdentity.Active || currentIdentity.Archived)
                {
                    throw new SoapException("Security: The impersonate user cannot be set as inactive or be archived to access the web services.", SoapException.ClientFaultCode);

                }
            }
            else
            {
                currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            }

            workflowsManager.CompleteAction(requestId, identifierActivityInst, currentIdentity, dsWorkflowContext);
            dsWorkflowContext.Dispose();
        }

        /// <summary>
        /// Completes an open action without completing the process instance,
        /// without completing splits, joins and other activities that would otherwise have no more work to do.
        /// </summary>
        /// <param name="threadIndex">Composed number of the thread</param>
        /// <param name="workflowContext">A string that complies with the WorkflowContext XSD. Should be an empty string 
        /// if no parameters are being sent from the portal.</param>
        [WebMethod(Description = "Completes an open action.")]
        [SoapHeader("CompleteActivityInstanceHeader")]
        public void CompleteActivityInstanceFromThreadIndex(string threadIndex, string workflowContext)
        {
            string overrideActionOwnerUsername = null;
            string overrideAdminUsername = null;
            bool isDelegated = false;
            WorkflowDelegatedUserIdentity delegatedIdentity = null;

            // Get override action owner username and override admin username depending on request type

            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    // SOAP 1.1 or SOAP 1.2
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        if (CompleteActivityInstanceHeader != null)
                        {
                            overrideActionOwnerUsername = CompleteActivityInstanceHeader.DelegateUsername;
                            overrideAdminUsername = CompleteActivityInstanceHeader.ImpersonateUsername;
                        }
                    }
                    // HTTP POST
                    else
                    {
                        overrideActionOwnerUsername = HttpContext.Current.Request["delegateUsername"];
                        overrideAdminUsername = HttpContext.Current.Request["impersonateUsername"];
                    }
                    break;

                // HTTP GET
                case "GET":
                    overrideActionOwnerUsername = HttpContext.Current.Request["delegateUsername"];
                    overrideAdminUsername = HttpContext.Current.Request["impersonateUsername"];
                    break;
            }

            settings = myWebServiceController.LoadSettings();
            DataAccess dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            WorkflowsManager workflowsManager = new WorkflowsManager(settings, dataAccess);

            // Initialize current user identity
            WorkflowUserIdentity currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // Check if current user is an admin
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(overrideAdminUsername))
            {
                currentIdentity = new WorkflowUserIdentity(overrideAdminUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (!currentIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + overrideAdminUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            // Check if WSDL tries to override username
            if (!string.IsNullOrEmpty(overrideActionOwnerUsername))
            {
                delegatedIdentity = new WorkflowDelegatedUserIdentity(overrideActionOwnerUsername, currentIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (delegatedIdentity.IsIdentified)
                {
                    // Check if service has a valid delegation
                    if (delegatedIdentity.Participants.Count > 0)
                    {
                        isDelegated = true;
                    }
                    else
                    {
                        throw new SoapException("There are no active delegations found from delegate user '" + overrideActionOwnerUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException("The specified delegate username '" + overrideActionOwnerUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // Get the identity to use when completing the action.
            WorkflowUserIdentity actionUserIdentity = isDelegated ? delegatedIdentity : currentIdentity;

            try
            {
                workflowsManager.CompleteAction(threadIndex, actionUserIdentity, workflowContext);
            }
            catch (Exception ex)
            {

                throw new SoapException(ex.Message, SoapException.ServerFaultCode);

            }

        }

        /// <summary>
        /// Completes an open action and updates its context
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <param name="activityInstanceId">The activity identifier.</param>
        /// <param name="workflowContext">The workflow context in json format.</param>
        [WebMethod(Description = "Completes an open action and updates its context")]
        [SoapHeader("CompleteWebFormActivityInstanceHeader")]
        public void CompleteWebFormActivityInstance(int processInstanceId, int activityInstanceId, string workflowContext)
        {
            string overrideActionOwnerUsername = null;
            string overrideAdminUsername = null;
            bool isDelegated = false;
            WorkflowDelegatedUserIdentity delegatedIdentity = null;

            switch (HttpContext.Current.Request.HttpMethod) {
                case "POST":
                    // SOAP 1.1 or SOAP 1.2
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        if (CompleteWebFormActivityInstanceHeader != null)
                        {
                            overrideActionOwnerUsername = this.CompleteWebFormActivityInstanceHeader.DelegateUsername;
                            overrideAdminUsername = this.CompleteWebFormActivityInstanceHeader.ImpersonateUsername;
                        }
                    }
                    // HTTP POST
                    else
                    {
                        overrideActionOwnerUsername = HttpContext.Current.Request["delegateUsername"];
                        overrideAdminUsername = HttpContext.Current.Request["impersonateUsername"];
                    }
                    break;
                // HTTP GET
                case "GET":
                    overrideActionOwnerUsername = HttpContext.Current.Request["delegateUsername"];
                    overrideAdminUsername = HttpContext.Current.Request["impersonateUsername"];
                    break;
            }

            settings = myWebServiceController.LoadSettings();

            ContextParameters dict;
            DataAccess dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            WorkflowsManager workflowsManager = new WorkflowsManager(settings, dataAccess);
            WorkflowUserIdentity currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // Check if current user is an admin
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(overrideAdminUsername))
            {
                currentIdentity = new WorkflowUserIdentity(overrideAdminUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (!currentIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + overrideAdminUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            // Check if WSDL tries to override username
            if (!string.IsNullOrEmpty(overrideActionOwnerUsername))
            {
                delegatedIdentity = new WorkflowDelegatedUserIdentity(overrideActionOwnerUsername, currentIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (delegatedIdentity.IsIdentified)
                {
                    // Check if service has a valid delegation
                    if (delegatedIdentity.Participants.Count > 0)
                    {
                        isDelegated = true;
                    }
                    else
                    {
                        throw new SoapException("There are no active delegations found from delegate user '" + overrideActionOwnerUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException("The specified delegate username '" + overrideActionOwnerUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // Retrieve action data from the provided action id use it to check if action is still in open state

            DataRow dsActionData = workflowsManager.GetAction(processInstanceId, activityInstanceId);
            string actionState = DataAccess.GetStringFieldValue(dsActionData, "ID_STATE", string.Empty);

            // if the action has been already done, we raise an exception and do nothing
            if (actionState == "closed")
            {
                throw new System.InvalidOperationException("The action has already been done.");
            }

            // Create the ContextParameters instance

            try
            {
                XmlDocument doc = JsonConvert.DeserializeXmlNode(workflowContext);
                dict = doc != null ? new ContextParameters(doc) : dict = new ContextParameters();
            }
            catch (JsonReaderException)
            {
                // No "Json object", try as REST params
                try
                {
                    dict = new ContextParameters(workflowContext);
                }
                catch
                {
                    throw new SoapException("Invalid workflow context.", SoapException.ClientFaultCode);
                }
            }

            // Complete the action
            workflowsManager.CompleteWebFormAction(processInstanceId, activityInstanceId, dict, isDelegated ? delegatedIdentity : currentIdentity);
        }
    }
}
