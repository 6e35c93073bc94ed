namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml;
    using Selnotec.My.Data;
    using Selnotec.My.Text;
    using Selnotec.Workflow.Directories;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;

    using DalviVio.My.Data;

    #endregion Using Directives

    public partial class RuntimeService : WebService
    {
        #region GetProcessInstanceListCount

        /// <summary>
        /// Method GetProcessInstanceListCount returns the number of processes created by a user.
        /// </summary>
        /// <param name="query">Specify the request collection to count (InProgress, Closed, SupervisedInProgress or SupervisedClosed).</param>
        /// <returns>Integer representing number of published requests created by the current user.</returns>
        /// <exception cref="SoapException">
        /// Security: You are not a valid member of the specified process &lt;processName&gt;.
        /// or
        /// The specified process name &lt;processName&gt; is not a valid process in DalviVio.
        /// or
        /// Security: Impersonate username &lt;username&gt; does not exist.
        /// or
        /// There are no active delegations found from delegate user &lt;username&gt; to current user &lt;username&gt;.
        /// or
        /// The specified delegate username &lt;username&gt; is not a valid user in DalviVio.
        /// or
        /// The specified process mode &lt;mode&gt; is invalid. The process mode must be one of the following values: All (by default if null or empty), Test or Real.
        /// </exception>
        [WebMethod(Description = "Returns the number of requests.")]
        [SoapHeader("ProcessInstanceListHeader")]
        public int GetProcessInstanceListCount(string query)
        {
            string processName = null;
            string processMode = null;
            string delegateUsername = null;

            string impersonateUsername = null;

            int processInstanceListCount = 0;
            bool isDelegationModeActivated = false;
            WorkflowDelegatedUserIdentity delegatedUser = null;
            string query2;

            var httpRequest = HttpContext.Current.Request;

            switch (httpRequest.HttpMethod)
            {
                case "POST":
                    // SOAP Headers are defined
                    if (!string.IsNullOrEmpty(httpRequest.Headers["SOAPAction"]) || httpRequest.ContentType.Contains("application/soap+xml"))
                    {
                        if (ProcessInstanceListHeader != null)
                        {
                            processName = ProcessInstanceListHeader.ProcessName;
                            processMode = ProcessInstanceListHeader.ProcessMode;
                            delegateUsername = ProcessInstanceListHeader.DelegateUsername;
                            impersonateUsername = ProcessInstanceListHeader.ImpersonateUsername;
                        }
                    }
                    else
                    {
                        processName = httpRequest["processName"];
                        processMode = httpRequest["processMode"];
                        delegateUsername = httpRequest["delegateUsername"];
                        impersonateUsername = httpRequest["impersonateusername"];
                    }

                    break;

                case "GET":
                    // REST Request
                    processName = httpRequest["processName"];
                    processMode = httpRequest["processMode"];
                    delegateUsername = httpRequest["delegateUsername"];
                    impersonateUsername = httpRequest["impersonateusername"];
                    break;
            }

            #region Check parameters

            //Request Query (InProgress, Closed, SupervisedInProgress or SupervisedClosed)
            if (string.IsNullOrEmpty(query))
                throw new SoapException("The request query must be specified with one of the following values: InProgress, Closed, SupervisedInProgress or SupervisedClosed.", SoapException.ClientFaultCode);

            query2 = query.ToLower();
            if (query2 != "inprogress" && query2 != "closed" && query2 != "supervisedinprogress" && query2 != "supervisedclosed")
                throw new SoapException("The specified request query '" + query + "' is invalid. The request query must be one of the following values: InProgress, Closed, SupervisedInProgress or SupervisedClosed.", SoapException.ClientFaultCode);

            //Process Mode (All, Test or Real)
            if (string.IsNullOrEmpty(processMode))
            {
                processMode = "all";
            }
            else
            {
                processMode = processMode.ToLower();
                if (processMode != "all" && processMode != "test" && processMode != "real")
                    throw new SoapException("The specified process mode '" + processMode + "' is invalid. The process mode must be one of the following values: All (by default if null or empty), Test or Real.", SoapException.ClientFaultCode);
            }
            #endregion

            settings = myWebServiceController.LoadSettings();
            var requestsListManager = new RequestsListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            #region Is current user valid ?
            WorkflowUserIdentity currentUser = new WorkflowUserIdentity(
                myWebServiceController.CurrentIdentityFullUsername,
                myWebServiceController.DalviVioProviderName,
                myWebServiceController.DalviVioConnectionString,
                myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                currentUser = new WorkflowUserIdentity(
                    impersonateUsername,
                    myWebServiceController.DalviVioProviderName,
                    myWebServiceController.DalviVioConnectionString,
                    myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (!currentUser.IsIdentified)
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
            }

            int userId = currentUser.UserId;
            #endregion

            #region Is there delegation coming from a delegate user?
            if (!string.IsNullOrEmpty(delegateUsername))
            {
                delegatedUser = new WorkflowDelegatedUserIdentity(
                    delegateUsername,
                    currentUser.UserId,
                    myWebServiceController.DalviVioProviderName,
                    myWebServiceController.DalviVioConnectionString,
                    myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (delegatedUser.IsIdentified)
                {
                    if (delegatedUser.Participants.Count > 0)
                    {
                        userId = delegatedUser.UserId;
                        isDelegationModeActivated = true;
                    }
                    else
                        throw new SoapException("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
                }
                else
                    throw new SoapException("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
            }
            #endregion

            if (isDelegationModeActivated)
            {
                //SupervisedInProgress or SupervisedClosed lists are not allowed in delegation mode
                if (query2 == "supervisedinprogress" || query2 == "supervisedclosed")
                    throw new SoapException("The delegation mode is not allowed in follow-up of the requests in progress or closed lists.", SoapException.ClientFaultCode);
                //Test Requests are not allowed in delegation mode
                if (processMode == "test")
                    throw new SoapException("The process mode '" + processMode + "' is not allowed in delegation mode.", SoapException.ClientFaultCode);
            }

            #region Validate if there is an active process and if user is in this process
            if (!string.IsNullOrEmpty(processName))
            {
                int processId = requestsListManager.GetLastVersionProcessIdentifier(processName);
                if (processId != -1)
                {
                    if (!isDelegationModeActivated)
                    {
                        if (!currentUser.IsMemberOfProcess(processId))
                            throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
                    }
                    else
                    {
                        if (!delegatedUser.IsMemberOfProcess(processId))
                            throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
                    }
                }
                else
                    throw new SoapException("The specified process name '" + processName + "' is not a valid process in DalviVio.", SoapException.ClientFaultCode);
            }
            #endregion

            #region Create criteria
            var processInstanceListCriteria = new FilterCriteriaCollection();

            switch (query2)
            {
                case "inprogress":
                case "closed":
                    processInstanceListCriteria.Add(new FilterCriteria("ID_STATE", (query2 == "inprogress" ? "open" : "closed"), "PI.ID_STATE"));

                    if (!string.IsNullOrEmpty(processName))
                        processInstanceListCriteria.Add(new FilterCriteria("PROCESS_NAME", processName, "WFPROCESS.NAME"));

                    processInstanceListCriteria.Add(new FilterCriteria("ID_USER_REQUESTER", userId, "PI.ID_USER_REQUESTER"));

                    if (isDelegationModeActivated)
                    {
                        if (!delegatedUser.IsFullyDelegated)
                            processInstanceListCriteria.Add(new FilterCriteria("ID_PROCESS_DELEGATION", (delegatedUser.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", delegatedUser.ProcessesAsRequester.Keys) : "-1"), "PI.ID_PROCESS", ComparisonOperators.EqualOrInList));

                        processInstanceListCriteria.Add(new FilterCriteria("TEST_DELEGATION", "Y", "PI.TEST", ComparisonOperators.NotEqual));
                    }
                    else
                    {
                        switch (processMode)
                        {
                            case "test":
                                processInstanceListCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
                                break;

                            case "real":
                                processInstanceListCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
                                break;
                        }
                    }

                    processInstanceListCount = requestsListManager.CountListOfRequest(processInstanceListCriteria, (query2 == "inprogress" ? "open" : "closed"), "ID_PROCESS_INST", "ASC");
                    break;

                case "supervisedinprogress":
                case "supervisedclosed":
                    processInstanceListCriteria.Add(new FilterCriteria("ID_STATE", (query2 == "supervisedinprogress" ? "open" : "closed"), "PI.ID_STATE"));

                    if (!currentUser.IsAdministrator)
                    {
                        string idProcessNotAdmin;
                        if (currentUser.ProcessesAsManager.Count > 0)
                        {
                            idProcessNotAdmin = StringsHelper.Join(",", currentUser.ProcessesAsManager.Keys) +
                                                (currentUser.ProcessesAsSupervisor.Count > 0
                                                    ? "," + StringsHelper.Join(",", currentUser.ProcessesAsSupervisor.Keys)
                                                    : string.Empty);
                        }
                        else
                        {
                            idProcessNotAdmin = (currentUser.ProcessesAsSupervisor.Count > 0 ? StringsHelper.Join(",", currentUser.ProcessesAsSupervisor.Keys) : "-1");
                        }
                        processInstanceListCriteria.Add(new FilterCriteria("ID_PROCESS_NOTADMIN", idProcessNotAdmin, "PI.ID_PROCESS", ComparisonOperators.EqualOrInList));
                    }

                    if (!string.IsNullOrEmpty(processName))
                        processInstanceListCriteria.Add(new FilterCriteria("NAME", processName, "P.NAME"));

                    switch (processMode)
                    {
                        case "test":
                            processInstanceListCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
                            break;

                        case "real":
                            processInstanceListCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
                            break;
                    }

                    string accessRightFilter;
                    if (currentUser.IsProcessSupervisorWithLimitedAccessRight)
                    {
                        ProcessesManager processesManager = new ProcessesManager(settings);

                        List<int> processIdList;
                        if (!string.IsNullOrEmpty(processName))
                            processIdList = processesManager.GetProcessIdList(processName);
                        else
                            processIdList = new List<int>();

                        accessRightFilter = currentUser.GetRequestsForSuperUsersSQLQuery("PI", processIdList);
                    }
                    else
                        accessRightFilter = string.Empty;

                    var manageInstancesManager = new ManageInstancesManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
                    processInstanceListCount = manageInstancesManager.GetRequestListCount(processInstanceListCriteria, string.Empty, new Hashtable(), string.Empty, false, currentUser.IsProcessSupervisorWithLimitedAccessRight, accessRightFilter);
                    break;
            }

            #endregion

            return processInstanceListCount;
        }

        #endregion

        #region GetProcessInstanceContext

        /// <summary>
        /// Method GetProcessInstanceContext returns the context corresponding to the specified request instance ID.
        /// </summary>
        /// <param name="processInstanceId">Request ID</param>
        /// <param name="workflowContext">workflowContext is an xml string used to pass multiple parameters.
        /// When the parameter exist, other parameters are ignored. If parameter is not defined then REQUEST_ID is required into workflowContext.
        /// Context xml document format :
        /// NewDataset
        /// |-- parameter
        /// |-- name           (naming the parameter)
        /// |-- direction      (IN, OUT, IN/OUT or RETURN)
        /// |-- dataType       (TEXT, NUMERIC, DATETIME or FILE)
        /// |-- textValue      (required if dataType is TEXT)
        /// |-- numericValue   (required if dataType is NUMERIC)
        /// |-- dateTimeValue  (required if dataType is DATETIME)
        /// |-- OUTPUT FIELDS
        /// |-- REQUEST_ID     (required into the DataSet with numericValue root node)
        /// |-- FORM_DATA_NAME (optional into the DataSet with textValue root node - Default : FORM_DATA)
        /// |-- OPTIONAL PARAMETERS
        /// |-- APP_CONFIG_PATH
        /// |-- APP_DATA_PATH
        /// |-- COOKIES (Processing is not available with SOAP parameters)
        /// |-------- NAME
        /// |-------- VALUE
        /// |-------- PATH
        /// |-------- DOMAIN
        /// </param>
        /// <returns>Context xml string</returns>
        /// <exception cref="SoapException">
        /// Security: You are not authorized to use the web service.
        /// </exception>
        [WebMethod(Description = "Get the context of an open request.")]
        [SoapHeader("GetProcessInstanceContextHeader")]
        public string GetProcessInstanceContext(int processInstanceId, string workflowContext)
        {
            // Validate current user
            settings = myWebServiceController.LoadSettings();
            #region Is allowed user ?
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
                throw new SoapException("Security: You are not authorized to use this web service.", SoapException.ClientFaultCode);
            #endregion

            DataSet dsContext;

            WorkflowsManager wfManager = new WorkflowsManager(settings);
            try
            {
                if (!string.IsNullOrEmpty(workflowContext))
                {
                    DataSet dsContextDalviVio = ContextHelper.GetContextFromXml(workflowContext);

                    dsContext = wfManager.GetRequestContext(Convert.ToInt32(processInstanceId), dsContextDalviVio);
                }
                else
                {
                    dsContext = wfManager.GetRequestContext(Convert.ToInt32(processInstanceId), null);
                }
            }
            catch (Exception ex)
            {
                throw (new SoapException(ex.Message, SoapException.ClientFaultCode));
            }

            return dsContext.GetXml();
        }

        /// <summary>
        /// Method GetProcessInstanceContextWithContext returns the context corresponding to the context dataset indentified by ID_PROCESS_INST parameter.
        /// </summary>
        /// <param name="workflowContext">Context xml string</param>
        /// <returns>
        /// Context xml string
        /// </returns>
        /// <exception cref="SoapException">
        /// Error : Parameter workflowContext is required.
        /// or
        /// Error: Parameter workflowContext is invalid
        /// or
        /// Error: no process data to retrieve defined in the parameters.
        /// </exception>
        public string GetProcessInstanceContextWithContext(string workflowContext)
        {
            DataSet dsContextGetInstanceContext;
            string _settingApplicationConfigPath = null;
            string strApplicationDataPath = null;

            if (string.IsNullOrEmpty(workflowContext))
                throw new SoapException("Error : Parameter workflowContext is required.", SoapException.ClientFaultCode);

            try
            {
                dsContextGetInstanceContext = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch
            {
                throw new SoapException("Error: Parameter workflowContext is invalid", SoapException.ClientFaultCode);
            }

            DataView dvParameter = dsContextGetInstanceContext.Tables["parameter"].DefaultView;
            dvParameter.Sort = "name";
            int index = dvParameter.Find("APP_CONFIG_PATH");
            if (index >= 0)
            {
                _settingApplicationConfigPath = DataAccess.GetStringFieldValue(dvParameter[index], "textValue");
                dvParameter.Delete(index);
            }
            index = dvParameter.Find("APP_DATA_PATH");
            if (index >= 0)
            {
                strApplicationDataPath = DataAccess.GetStringFieldValue(dvParameter[index], "textValue");
                dvParameter.Delete(index);
            }

            // Mandatory Parameters
            index = dvParameter.Find("REQUEST_ID");
            if (index < 0)
            {
                dvParameter.Dispose();
                dsContextGetInstanceContext.Dispose();
                throw new SoapException("Workflow Context : REQUEST_ID parameter is required", SoapException.ClientFaultCode);
            }

            int processInstanceId = DataAccess.GetInt32FieldValue(dvParameter[index], "numericValue");
            dvParameter.Delete(index); // REQUEST_ID is not processed

            if (dvParameter.Count == 0)
            {
                dvParameter.Dispose();
                dsContextGetInstanceContext.Dispose();
                throw new SoapException("Error: no process data to retrieve defined in the parameters.", SoapException.ClientFaultCode);
            }

            settings = myWebServiceController.LoadSettings(_settingApplicationConfigPath, strApplicationDataPath);
            WorkflowsManager wfManager = new WorkflowsManager(settings);

            DataSet dsContextResult;
            try
            {
                dsContextResult = wfManager.GetRequestContext(processInstanceId, dsContextGetInstanceContext);
            }
            catch (Exception ex)
            {
                throw (new SoapException(ex.Message, SoapException.ClientFaultCode));
            }

            // Context resources clean up
            dvParameter.Dispose();
            dsContextGetInstanceContext.Dispose();

            return dsContextResult.GetXml();
        }

        #endregion

        #region CancelProcessInstance

        /// <summary>
        /// Method CanCancelProcessInstance returns a boolean value to define if the current user can cancel an open process instance.
        /// </summary>
        /// <param name="processInstanceId">Process Instance ID to cancel.</param>
        /// <param name="isSuperUserMode">Indicates if the user can cancel as supervisor.</param>
        /// <returns>System.Boolean indicating if the user can cancel an open process instance.</returns>
        /// <exception cref="SoapException">
        /// The specified process instance does not exist.
        /// or
        /// Security: You are not a valid member of the specified process.
        /// or
        /// The specified process instance is closed.
        /// </exception>
        [WebMethod(Description = "Verify if the user can cancel an open request.")]
        [SoapHeader("CancelProcessInstanceHeader")]
        public bool CanCancelProcessInstance(int processInstanceId, bool isSuperUserMode)
        {
            #region Get or set properties for invoked web method
            string impersonateUsername = GetWebMethodOptionalParameterStringValue("ImpersonateUsername", CancelProcessInstanceHeader);
            string delegateUsername = GetWebMethodOptionalParameterStringValue("DelegateUsername", CancelProcessInstanceHeader);
            #endregion

            #region Verify if current user can cancel the open process instance

            settings = myWebServiceController.LoadSettings();
            // Get current user context
            GetCurrentUserContext(impersonateUsername, delegateUsername,
                out WorkflowUserIdentity currentUser,
                out WorkflowDelegatedUserIdentity delegatedUser,
                out _, out bool isUserDelegated, out _, out _, out _);
            try
            {
                return (isUserDelegated ? delegatedUser : currentUser).CanCancelRequest(processInstanceId, isSuperUserMode);
            }
            catch (Exception ex)
            {
                throw (new SoapException(ex.Message, SoapException.ClientFaultCode));
            }
            #endregion
        }

        #endregion

        #region UpdateProcessInstanceData

        /// <summary>
        /// Method UpdateProcessInstanceData updates the process instance associated data that is, the data associated with the different steps of the process.
        /// </summary>
        /// <param name="processInstanceId">Process instance ID.</param>
        /// <param name="workflowContext">To verify context data format, refer to the integration guide.</param>
        /// <exception cref="SoapException">
        /// Security: You are not authorized to use this web service.
        /// or
        /// Error : Parameter workflowContext is required.
        /// or
        /// Error: Parameter workflowContext is invalid
        /// </exception>
        [WebMethod(Description = "Update process instance associated data")]
        public void UpdateProcessInstanceData(int processInstanceId, string workflowContext)
        {
            #region Is allowed user ?

            settings = myWebServiceController.LoadSettings();
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
                throw new SoapException("Security: You are not authorized to use this web service.", SoapException.ClientFaultCode);
            #endregion

            if (string.IsNullOrEmpty(workflowContext))
                throw new SoapException("Error : Parameter workflowContext is required.", SoapException.ClientFaultCode);

            // Check if XML document is valid
            DataSet dsContext;
            try
            {
                dsContext = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch
            {
                throw new SoapException("Error: Parameter workflowContext is invalid", SoapException.ClientFaultCode);
            }

            UpdateProcessInstanceDataWithContextDataSet(processInstanceId, dsContext);

            dsContext.Dispose();
        }

        /// <summary>
        /// Method UpdateProcessInstanceDataWithContext updates the process instance associated data that is, the data associated with the different steps of the process.
        /// Settings are get from Web.config in the Web Services Runtime folder
        /// </summary>
        /// <param name="workflowContext">To verify context data format, refer to the integration guide.</param>
        /// <exception cref="SoapException">
        /// Error : Parameter workflowContext is required.
        /// or
        /// Error: Parameter workflowContext is invalid
        /// </exception>
        public void UpdateProcessInstanceDataWithContext(string workflowContext)
        {
            string appConfigPath = null;
            string appDataPath = null;

            if (string.IsNullOrEmpty(workflowContext))
                throw new SoapException("Error : Parameter workflowContext is required.", SoapException.ClientFaultCode);

            // Check if XML document is valid
            DataSet contextDataSet;
            try
            {
                contextDataSet = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch
            {
                throw new SoapException("Error: Parameter workflowContext is invalid", SoapException.ClientFaultCode);
            }

            var contextDataView = contextDataSet.Tables["parameter"].DefaultView;
            contextDataView.Sort = "name";
            var index = contextDataView.Find("APP_CONFIG_PATH");
            if (index >= 0)
            {
                appConfigPath = DataAccess.GetStringFieldValue(contextDataView[index], "textValue");
                contextDataView.Delete(index);
            }
            index = contextDataView.Find("APP_DATA_PATH");
            if (index >= 0)
            {
                appDataPath = DataAccess.GetStringFieldValue(contextDataView[index], "textValue");
                contextDataView.Delete(index);
            }
            // Mandatory Parameters
            index = contextDataView.Find("REQUEST_ID");
            if (index < 0)
            {
                throw new SoapException("Workflow Context : REQUEST_ID parameter is required", SoapException.ClientFaultCode);
            }

            var processInstanceId = DataAccess.GetInt32FieldValue(contextDataView[index], "numericValue");
            contextDataView.Delete(index); // REQUEST_ID is not processed

            settings = myWebServiceController.LoadSettings(appConfigPath, appDataPath);
            UpdateProcessInstanceDataWithContextDataSet(processInstanceId, contextDataSet);

            contextDataSet.Dispose();
        }

        /// <summary>
        /// Updates the process instance data with context data set.
        /// </summary>
        /// <param name="processInstanceId">Process instance id.</param>
        /// <param name="contextDataSet">Context string.</param>
        /// <exception cref="SoapException">
        /// The specified process instance does not exist.
        /// or
        /// The specified process instance is closed.
        /// </exception>
        private void UpdateProcessInstanceDataWithContextDataSet(int processInstanceId, DataSet contextDataSet)
        {
            WorkflowUserIdentity currentUser = new WorkflowUserIdentity(
                myWebServiceController.CurrentIdentityFullUsername,
                myWebServiceController.DalviVioProviderName,
                myWebServiceController.DalviVioConnectionString,
                myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            WorkflowsManager wfManager = new WorkflowsManager(settings);
            try
            {
                // Update process instance data and log data history
                wfManager.UpdateRequestDataset(processInstanceId, contextDataSet, currentUser, true);
            }
            catch (Exception ex)
            {
                throw (new SoapException(ex.ToString(), SoapException.ClientFaultCode));
            }
        }

        #endregion

        #region GetProcessInstanceFormData

        /// <summary>
        /// Gets the process accessible public fields defined in the Start-Of-Workflow.
        /// </summary>
        /// <param name="workflowContext">Context xml string</param>
        /// <returns>
        /// Context xml string
        /// </returns>
        /// <exception cref="SoapException">
        /// Error : Parameter workflowContext is required.
        /// or
        /// Error: Parameter workflowContext is invalid
        /// or
        /// Workflow Context : REQUEST_ID parameter is required
        /// or
        /// No form fields to retrieve defined in the parameters.
        /// or
        /// Exception The form data cannot be found...
        /// or
        /// Exception The specific fields cannot be found...
        /// </exception>
        public string GetProcessInstanceFormDataWithContext(string workflowContext)
        {
            const string FORM_DATA_NAME = "FORM_DATA";
            string formDataName = FORM_DATA_NAME;

            DataSet contextDataSet;
            const string XPATH_ROOT = "NewDataSet/Table1/";
            string appConfigPath = null;
            string appDataPath = null;

            if (string.IsNullOrEmpty(workflowContext))
                throw new SoapException("Error : Parameter workflowContext is required.", SoapException.ClientFaultCode);

            // Check if XML document is valid
            try
            {
                contextDataSet = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch
            {
                throw new SoapException("Error: Parameter workflowContext is invalid", SoapException.ClientFaultCode);
            }

            var contextDataView = contextDataSet.Tables["parameter"].DefaultView;
            contextDataView.Sort = "name";
            int index = contextDataView.Find("APP_CONFIG_PATH");
            if (index >= 0)
            {
                appConfigPath = DataAccess.GetStringFieldValue(contextDataView[index], "textValue");
                contextDataView.Delete(index);
            }
            index = contextDataView.Find("APP_DATA_PATH");
            if (index >= 0)
            {
                appDataPath = DataAccess.GetStringFieldValue(contextDataView[index], "textValue");
                contextDataView.Delete(index);
            }

            // Mandatory Parameters
            index = contextDataView.Find("REQUEST_ID");
            if (index < 0)
            {
                contextDataView.Dispose();
                contextDataSet.Dispose();
                throw new SoapException("Workflow Context : REQUEST_ID parameter is required", SoapException.ClientFaultCode);
            }

            int instanceId = DataAccess.GetInt32FieldValue(contextDataView[index], "numericValue");
            contextDataView.Delete(index);  // REQUEST_ID is not processed

            // Look for the form data field name
            index = contextDataView.Find("FORM_DATA_NAME");
            if (index >= 0)
            {
                formDataName = DataAccess.GetStringFieldValue(contextDataView[index], "textValue");
                contextDataView.Delete(index);
            }

            if (contextDataView.Count == 0)
            {
                contextDataView.Dispose();
                contextDataSet.Dispose();
                throw new SoapException("No form fields to retrieve defined in the parameters.", SoapException.ClientFaultCode);
            }

            // Parameters to retrieve fields data context
            DataSet newContextDataSet = ContextHelper.GetEmptyContext();
            var newContextRow = newContextDataSet.Tables["parameter"].NewRow();

            newContextRow["name"] = "REQUEST_ID";
            newContextRow["direction"] = "OUT";
            newContextRow["dataType"] = "NUMERIC";
            newContextRow["numericValue"] = instanceId;

            newContextDataSet.Tables["parameter"].Rows.Add(newContextRow);

            newContextRow = newContextDataSet.Tables["parameter"].NewRow();
            newContextRow["name"] = formDataName;
            newContextRow["direction"] = "OUT";
            newContextRow["dataType"] = "TEXT";
            newContextDataSet.Tables["parameter"].Rows.Add(newContextRow);

            if (!string.IsNullOrEmpty(appConfigPath))
            {
                newContextRow = newContextDataSet.Tables["parameter"].NewRow();
                newContextRow["name"] = "APP_CONFIG_PATH";
                newContextRow["direction"] = "IN";
                newContextRow["dataType"] = "TEXT";
                newContextRow["textValue"] = appConfigPath;

                newContextDataSet.Tables["parameter"].Rows.Add(newContextRow);
            }

            if (!string.IsNullOrEmpty(appDataPath))
            {
                newContextRow = newContextDataSet.Tables["parameter"].NewRow();
                newContextRow["name"] = "APP_DATA_PATH";
                newContextRow["direction"] = "IN";
                newContextRow["dataType"] = "TEXT";
                newContextRow["textValue"] = appDataPath;

                newContextDataSet.Tables["parameter"].Rows.Add(newContextRow);
            }

            // Retrieve form data path
            DataSet formDataContext = ContextHelper.GetContextFromXml(GetProcessInstanceContextWithContext(newContextDataSet.GetXml()));
            if (formDataContext.Tables["parameter"].Rows.Count == 0)
                throw new Exception("Form data cannot be found in the process instance.");

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            try
            {
                using (var formDataReader = new StreamReader(formDataContext.Tables["parameter"].Rows[0]["filePath"].ToString()))
                    xmlDocument.Load(formDataReader);
            }
            catch (Exception exp)
            {
                throw new Exception("Form data file loading error: " + exp.Message);
            }

            foreach (DataRowView drvField in contextDataView)
            {
                // Get the relevant node in the form data
                XmlNode fieldData = xmlDocument.SelectSingleNode(XPATH_ROOT + drvField["name"]);
                if (fieldData != null)
                {
                    string dataType = drvField["dataType"].ToString();

                    switch (dataType)
                    {
                        case "TEXT":
                            drvField["textValue"] = fieldData.InnerXml;
                            break;

                        case "NUMERIC":
                            if (double.TryParse(fieldData.InnerXml, out _))
                                drvField["numericValue"] = fieldData.InnerXml;
                            break;

                        case "DATETIME":
                            if (DateTime.TryParse(fieldData.InnerXml, out _))
                                drvField["dateTimeValue"] = fieldData.InnerXml;
                            break;
                    }
                }
            }

            return contextDataView.Table.DataSet.GetXml();
        }

        /// <summary>
        /// Method GetProcessInstanceFormData gets the form data values of a request.
        /// </summary>
        /// <param name="processInstanceId">Request ID.</param>
        /// <param name="workflowContext">To verify context data format, refer to the integration guide.</param>
        /// <returns>String representing context data as an XML document.</returns>
        /// <exception cref="SoapException">
        /// Security: You are not authorized to use the web service.
        /// or
        /// Error: Parameter workflowContext is invalid
        /// </exception>
        [WebMethod(Description = "Get the form data values of a request.")]
        [SoapHeader("GetProcessInstanceFormDataHeader")]
        public string GetProcessInstanceFormData(int processInstanceId, string workflowContext)
        {
            // Validate current user
            settings = myWebServiceController.LoadSettings();

            #region Is allowed user ?

            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
                throw new SoapException("Security: You are not authorized to use this web service.", SoapException.ClientFaultCode);
            #endregion

            // return data
            string strResult;

            string strFormDataName = GetWebMethodOptionalParameterStringValue("FormDataName", GetProcessInstanceFormDataHeader);

            DataSet dsContext;
            try
            {
                dsContext = ContextHelper.GetContextFromXml(workflowContext);
            }
            catch
            {
                throw new SoapException("Error: Parameter workflowContext is invalid", SoapException.ClientFaultCode);
            }
            var drpInstanceId = dsContext.Tables["parameter"].NewRow();
            drpInstanceId["name"] = "REQUEST_ID";
            drpInstanceId["direction"] = "IN";
            drpInstanceId["dataType"] = "NUMERIC";
            drpInstanceId["numericValue"] = processInstanceId.ToString();
            dsContext.Tables["parameter"].Rows.Add(drpInstanceId);
            if (!string.IsNullOrEmpty(strFormDataName))
            {
                drpInstanceId = dsContext.Tables["parameter"].NewRow();
                drpInstanceId["name"] = "FORM_DATA_NAME";
                drpInstanceId["direction"] = "IN";
                drpInstanceId["dataType"] = "TEXT";
                drpInstanceId["textValue"] = strFormDataName;
                dsContext.Tables["parameter"].Rows.Add(drpInstanceId);
            }
            try
            {
                strResult = GetProcessInstanceFormDataWithContext(dsContext.GetXml());
            }
            catch (Exception ex)
            {
                throw (new SoapException(ex.Message, SoapException.ClientFaultCode));
            }

            return strResult;
        }

        #endregion

        #region CreateUser

        /// <summary>
        /// Creates a new user.
        /// </summary>
        /// <param name="userDefinition">User definition xml</param>
        /// <returns>
        /// ID of the created user
        /// </returns>
        /// <exception cref="SoapException">
        /// Security error: User is not part of the allowed users.
        /// or
        /// Security error: User does not have the required privileges.
        /// </exception>
        [WebMethod(Description = "Creates a new user")]
        [SoapHeader("UserHeader")]
        public int CreateUser(string userDefinition)
        {
            settings = myWebServiceController.LoadSettings();

            #region Is allowed user ?
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            #endregion
            #region Does user have admin privillages
            WorkflowUserIdentity currentUser = new WorkflowUserIdentity(
                myWebServiceController.CurrentIdentityFullUsername,
                myWebServiceController.DalviVioProviderName,
                myWebServiceController.DalviVioConnectionString,
                myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            if (!currentUser.IsAdministrator)
                throw new SoapException("Security error: User does not have the required privileges.", SoapException.ClientFaultCode);
            #endregion

            Hashtable createUserParameters = new Hashtable();

            createUserParameters["userDefinition"] = userDefinition;
            createUserParameters["ignoreMissingAssociations"] = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", UserHeader, true).Value;

            try
            {
                DirectoriesManager directoriesManager = new DirectoriesManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
                int userId = directoriesManager.CreateUserWithBusinessLogic(
                            createUserParameters,
                            settings.DirectoryNewUserDefaultProfileId,
                            settings.DirectoryNewUserDefaultLanguage,
                            settings.DirectoryNewUserDefaultTimeZoneId,
                            settings.ApplicationSecurityMinimumPasswordLength,
                            settings.ApplicationSecurityPasswordManagementMode);
                return userId;
            }
            catch (Exception ex)
            {
                throw (new SoapException(ex.Message, SoapException.ClientFaultCode));
            }
        }
        #endregion
    }
}
