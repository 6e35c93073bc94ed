/*
 * Provides administrator-only SOAP operations for managing users: update, delete, add or remove
 * groups, and read a user as XML. It also holds private helpers for the wider service: resolving
 * the caller's effective identity, reading optional parameters, and loading localized labels. Each
 * public operation reloads the shared `settings` field first, then requires the caller to be in
 * the allowed-users configuration and to be an administrator, and only then calls a
 * `DirectoriesManager` built from those settings. Optional values such as UserId and
 * IgnoreMissingAssociations come from the SOAP header or the HTTP request through one lookup
 * helper, and typed wrappers convert them. Labels are read from .resx files and cached per culture
 * in `labelList`, so `settings` must be loaded before any label or language helper runs.
 */
namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    using Selnotec.My.Collections;
    using Selnotec.My.Globalization;
    using Selnotec.Security;
    using Selnotec.Workflow.Directories;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Design;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;
    using System;
    using System.Collections;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Security;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Windows.Forms;


    public partial class RuntimeService : WebService
    {
        /// <summary>
        /// Settings are loaded before anything else because the directory manager's provider, its
        /// connection string and the password rules passed below all come from the `settings`
        /// field. A caller must pass both checks: membership in the allowed users, then the
        /// administrator flag.
        /// </summary>
        [WebMethod(Description = "Update a user")]
        [SoapHeader("UserHeader")]
        public void UpdateUser(string username, string userDefinition)
        {
            // get current DalviVio settings
            settings = this.myWebServiceController.LoadSettings();

            // Check identity and authorization
            if (!this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }
            // The caller's identity is resolved through the controller's own provider name and
            // connection string. The directory manager further down uses the database values read
            // from `settings` instead.
            WorkflowUserIdentity currentUserIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new SoapException("Security error: User does not have the required privileges.", SoapException.ClientFaultCode);
            }

            // check parameter
            if (string.IsNullOrEmpty(username))
            {
                // An empty username is rejected here, before the directory manager is created or
                // any transaction is started.
                throw new SoapException("The username parameter is required.", SoapException.ClientFaultCode);
            }

            // IgnoreMissingAssociations defaults to true when it is absent, so `.Value` cannot hit
            // a null. A value that is present but not boolean throws a plain Exception here,
            // outside the try block, so it is not wrapped as a client SoapException.
            Hashtable parameters = new Hashtable { { "userDefinition", userDefinition }, { "ignoreMissingAssociations", GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", this.UserHeader, true).Value } };

            // Instantiate a manager object for User XML Wrappers.
            DirectoriesManager directoriesManager = new DirectoriesManager(this.settings.DatabaseProviderName, this.settings.DatabaseConnectionString);

            // Try to update the user with a real transaction to avoid corruption.
            try
            {
                // The minimum password length and the password management mode travel with the
                // call, so the manager can apply the configured password policy while it updates
                // the user.
                directoriesManager.UpdateUserWithBusinessLogic(username, parameters, this.settings.ApplicationSecurityMinimumPasswordLength, this.settings.ApplicationSecurityPasswordManagementMode);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the client. DeleteUser and the group methods
                // send `ex.ToString()` instead, which includes the exception type and the stack
                // trace.
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// This operation has no SoapHeader attribute and reads no optional parameters. The user is
        /// identified by the username alone, which is passed unchecked to the manager.
        /// </summary>
        [WebMethod(Description = "Delete a user")]
        public void DeleteUser(string username)
        {
            // get current DalviVio settings
            settings = this.myWebServiceController.LoadSettings();

            // Check identity and authorization
            if (!this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }
            WorkflowUserIdentity currentUserIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new SoapException("Security error: User does not have the required privileges.", SoapException.ClientFaultCode);
            }

            // Instantiate a manager object for Directory
            DirectoriesManager directoriesManager = new DirectoriesManager(this.settings.DatabaseProviderName, this.settings.DatabaseConnectionString);

            // Try to delete the user.
            try
            {
                directoriesManager.DeleteUserWithBusinessLogic(username);
            }
            catch (Exception ex)
            {
                // `ToString()` sends the full exception text, including the inner exception and
                // stack trace, back in the fault.
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// The user can be identified by username and also by an optional UserId. That value comes
        /// from the header on SOAP calls or from the request on plain HTTP calls.
        /// </summary>
        [WebMethod(Description = "Add specified group to a user.")]
        [SoapHeader("UserHeader")]
        public void AddGroupsToUser(string username, string groupsDefinition)
        {
            // get current DalviVio settings
            settings = this.myWebServiceController.LoadSettings();

            // Instantiate a manager object for User XML Wrappers.
            DirectoriesManager directoriesManager = new DirectoriesManager(this.settings.DatabaseProviderName, this.settings.DatabaseConnectionString);

            // Check identity and authorization
            if (!this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }
            WorkflowUserIdentity currentUserIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new SoapException("Security error: User does not have the required privileges.", SoapException.ClientFaultCode);
            }

            // UserId defaults to -1 when it is absent, so the nullable result is never null here.
            // Convert.ToInt32 therefore yields -1 rather than 0 when no id is supplied. A
            // non-numeric value throws before the try block.
            int? userId = GetWebMethodOptionalParameterIntValue("UserId", this.UserHeader, -1);
            bool ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", this.UserHeader, true).Value;

            try
            {
                // `groupsDefinition` is handed to the manager unchanged. With no UserId header the
                // call becomes, for example, `AddGroupsToUser("jdoe", -1, groupsDefinition,
                // true)`.
                directoriesManager.AddGroupsToUser(username, Convert.ToInt32(userId), groupsDefinition, ignoreMissingAssociations);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Follows the same order as AddGroupsToUser: settings, manager, both security checks, then
        /// the optional UserId and IgnoreMissingAssociations values.
        /// </summary>
        [WebMethod(Description = "Add specified group to a user.")]
        [SoapHeader("UserHeader")]
        public void RemoveGroupsFromUser(string username, string groupsDefinition)
        {
            // get current DalviVio settings
            settings = this.myWebServiceController.LoadSettings();

            // Instantiate a manager object for User XML Wrappers.
            DirectoriesManager directoriesManager = new DirectoriesManager(this.settings.DatabaseProviderName, this.settings.DatabaseConnectionString);

            // Check identity and authorization
            if (!this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }
            WorkflowUserIdentity currentUserIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new SoapException("Security error: User does not have the required privileges.", SoapException.ClientFaultCode);
            }

            int? userId = GetWebMethodOptionalParameterIntValue("UserId", this.UserHeader, -1);
            bool ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", this.UserHeader, true).Value;

            try
            {
                // Uses the same defaults as the add operation: a UserId of -1 and ignoring missing
                // associations unless the caller sends false.
                directoriesManager.RemoveGroupsFromUser(username, Convert.ToInt32(userId), groupsDefinition, ignoreMissingAssociations);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Returns the manager's XML text for one user. `filterFields` is passed through unchanged.
        /// </summary>
        [WebMethod(Description = "Gets a user")]
        [SoapHeader("UserHeader")]
        public string GetUser(string username, string filterFields)
        {
            // get current DalviVio settings
            settings = this.myWebServiceController.LoadSettings();

            // Check identity and authorization
            if (!this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            }
            WorkflowUserIdentity currentUserIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new SoapException("Security error: User does not have the required privileges.", SoapException.ClientFaultCode);
            }

            // `xml` is assigned only inside the try block. Every catch path throws, so the return
            // statement is reached only after a successful call.
            string xml;

            // Both lookup keys go into one table: the boxed UserId (-1 when absent) and the
            // username. The manager decides which of them is used.
            Hashtable parameters = new Hashtable { { "userId", GetWebMethodOptionalParameterIntValue("UserId", this.UserHeader, -1) }, { "username", username } };
            try
            {
                // Instantiate a manager object for User XML Wrappers.
                DirectoriesManager directoriesManager = new DirectoriesManager(this.settings.DatabaseProviderName, this.settings.DatabaseConnectionString);

                // Calling method
                xml = directoriesManager.GetUserXmlWrapper(parameters, filterFields);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }

            // Return new XML.
            return xml;
        }

        /// <summary>
        /// Returns its argument unchanged. It has no WebMethod attribute, so ASP.NET does not
        /// publish it as a web service operation.
        /// </summary>
        public string CopyDataWithContext(string workflowContext)
        {
            return workflowContext;
        }

        /// <summary>
        /// Works out who the request acts as. Impersonation is resolved first, and delegation is
        /// then checked against that possibly impersonated identity. `userId` becomes the
        /// delegate's id in delegation mode and the current user's id otherwise. Language, culture
        /// and time zone always come from `currentUserIdentity`, never from the delegate. Failures
        /// are plain Exceptions, not SoapExceptions.
        /// </summary>
        private void GetCurrentUserContext(string impersonateUsername, string delegateUsername, out WorkflowUserIdentity currentUserIdentity, out WorkflowDelegatedUserIdentity delegateUserIdentity, out int userId, out bool isDelegationMode, out string userLanguage, out CultureInfo userCulture, out TimeZoneInformation userTimeZone)
        {
            // Initialize default value.
            isDelegationMode = false;
            // Delegation mode and the delegate identity start as "none". They change only when a
            // delegate username is given and then validated.
            delegateUserIdentity = null;

            // Get the identity object of the current user for identification.
            currentUserIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // If specified, impersonate another user
            if (!string.IsNullOrEmpty(impersonateUsername))
            {
                // Impersonation requires only that the real caller is in the allowed users
                // configuration. No administrator check is made on this path.
                if (this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
                {
                    // Overriding current user identity with te impersonated one.
                    currentUserIdentity = new WorkflowUserIdentity(impersonateUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                    // Check for the impersonated username existence.
                    if (!currentUserIdentity.IsIdentified)
                    {
                        // The identity object is built even for an unknown name. `IsIdentified` is
                        // what tells whether the impersonated account exists.
                        throw new Exception("Security: Impersonate username '" + impersonateUsername + "' does not exist.");
                    }
                }
                else
                {
                    // The user is not allowed to impersonate someone else.
                    throw new Exception("Security: You are not authorized to impersonate an user.");
                }
            }

            // If specified, get the delegate identity object of the delegate user for identification.
            if (!string.IsNullOrEmpty(delegateUsername))
            {
                // The delegate identity is built with the current (possibly impersonated) user's
                // id. This ties its `Participants` to delegations between the delegate and that
                // user.
                delegateUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, currentUserIdentity.UserId, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                // In case the delegate user is incorrect, raise an error
                if (delegateUserIdentity.IsIdentified)
                {
                    // In case no delegations was found for the delegate user , raise an error
                    if (delegateUserIdentity.Participants.Count > 0)
                    {
                        // In delegation mode the returned user id is the delegate's id, while
                        // `currentUserIdentity` still refers to the acting user.
                        userId = delegateUserIdentity.UserId;
                        isDelegationMode = true;
                    }
                    else
                    {
                        // The message names the real caller's full username, even when another
                        // user is being impersonated.
                        throw new Exception("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + this.myWebServiceController.CurrentIdentityFullUsername + "'.");
                    }
                }
                else
                {
                    // The delegate user is not a valid DalviVio identity object for identification, return error to the calling activity
                    throw new Exception("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.");
                }
            }
            else
            {
                // Without a delegate username, the id comes from the current identity. Every
                // non-throwing path assigns `userId`, as an out parameter requires.
                userId = currentUserIdentity.UserId;
            }

            userLanguage = this.GetUserLanguage(currentUserIdentity);
            // `CreateSpecificCulture` turns a neutral name into a specific culture, so "fr"
            // becomes "fr-FR". An unknown language name throws CultureNotFoundException.
            userCulture = CultureInfo.CreateSpecificCulture(userLanguage);
            // If the user's time zone id cannot be resolved to a zone, the default time zone is
            // used instead.
            userTimeZone = TimeZoneInformation.GetTimeZone(currentUserIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();
        }

        /// <summary>
        /// Get an optional webmethod parameter in the other incoming parameters or in the UserHeader
        /// </summary>
        /// <param name="parameterName">this value is the same as in the webmethod value</param>
        /// <returns></returns>
        private static string GetWebMethodOptionalParameterStringValue(string parameterName, SoapHeader soapHeader, string defaultValue = null)
        {
            // The type is used only to name the expected type in the error message.
            Type localType = typeof(string);
            object parameterValueObj = GetWebMethodOptionalParameterValue(parameterName, soapHeader, defaultValue);

            // The lookup helper has already replaced a missing value with `defaultValue`. This
            // branch is therefore reached only when the default is null too, and then it returns
            // null.
            if (parameterValueObj == null)
            {
                return defaultValue;
            }

            try
            {
                return Convert.ToString(parameterValueObj);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Concat("Invalid value ", parameterValueObj, " defined for parameter ", parameterName, " (", localType.Name, "). Error: ", ex.Message));
            }
        }

        /// <summary>
        /// Header properties that are already bool pass straight through. Request strings must be
        /// "true" or "false" in any letter case, so "TRUE" works, while "yes" or "1" throws
        /// FormatException and is rethrown with the parameter name.
        /// </summary>
        private static bool? GetWebMethodOptionalParameterBoolValue(string parameterName, SoapHeader soapHeader, bool? defaultValue = null)
        {
            Type localType = typeof(bool);
            // The nullable default is boxed, so a null default stays null and a true default
            // becomes a boxed true.
            object parameterValueObj = GetWebMethodOptionalParameterValue(parameterName, soapHeader, defaultValue);
            if (parameterValueObj == null)
            {
                return defaultValue;
            }

            try
            {
                return Convert.ToBoolean(parameterValueObj);
            }
            catch
            {
                throw new Exception(string.Concat("Invalid value ", parameterValueObj, " defined for parameter ", parameterName, " (", localType.Name, "). Accepted values are true or false."));
            }
        }

        /// <summary>
        /// A string such as "42" becomes 42. Both "abc" and "3000000000", which overflows Int32,
        /// throw and are rethrown as a plain Exception that names the parameter.
        /// </summary>
        private static int? GetWebMethodOptionalParameterIntValue(string parameterName, SoapHeader soapHeader, int? defaultValue = null)
        {
            Type localType = typeof(int);
            object parameterValueObj = GetWebMethodOptionalParameterValue(parameterName, soapHeader, defaultValue);
            if (parameterValueObj == null)
            {
                return defaultValue;
            }

            try
            {
                return Convert.ToInt32(parameterValueObj);
            }
            catch
            {
                throw new Exception(string.Concat("Invalid value ", parameterValueObj, " defined for parameter ", parameterName, " (", localType.Name, "). Only numeric values are accepted."));
            }
        }

        /// <summary>
        /// Chooses where an optional value comes from, based on the HTTP verb and SOAP markers. Any
        /// source that yields null falls back to `defaultValue`.
        /// </summary>
        private static object GetWebMethodOptionalParameterValue(string parameterName, SoapHeader soapHeader, object defaultValue = null)
        {
            object parameterValueObj = null;

            // Without an HTTP context there is no request or header to read, so the default is
            // returned directly.
            if (HttpContext.Current == null)
            {
                // call is from web service/ standalone; parameter value is default value
                return defaultValue;
            }

            // Only POST and GET are handled. Any other verb leaves the value null, so the default
            // is returned.
            string methodType = HttpContext.Current.Request.HttpMethod;
            switch (methodType)
            {
                case "POST":
                    // if the POST is from a SOAP request, GET the value from the soapHeader
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        if (soapHeader != null)
                        {
                            // The parameter name must match a public property on the header's
                            // runtime type exactly, because `GetProperty` is case-sensitive. If no
                            // such property exists, the value stays null and the default applies.
                            PropertyInfo pi = soapHeader.GetType().GetProperty(parameterName);
                            if (pi != null)
                            {
                                // A property that exists but holds null also ends in the default
                                // value at the final return.
                                parameterValueObj = pi.GetValue(soapHeader, null);
                            }
                        }
                    }
                    else
                    {
                        // otherwise GET the value from the request parameters
                        object requestInfo = HttpContext.Current.Request[parameterName];
                        // The `HttpRequest` indexer searches the query string, form fields,
                        // cookies and server variables in that order. A form POST can therefore
                        // supply the value.
                        if (requestInfo != null)
                        {
                            parameterValueObj = requestInfo;
                        }
                    }
                    break;
                // The same indexer is used for GET, so the lookup is not limited to the query
                // string.
                case "GET":
                    // if the GET is from HTTP request, GET the value from the query string
                    object queryStringInfo = HttpContext.Current.Request[parameterName];
                    if (queryStringInfo != null)
                    {
                        parameterValueObj = queryStringInfo;
                    }
                    break;
            }

            // An empty string from the request is not null, so it is returned as is. The typed
            // wrappers then try to convert it.
            return parameterValueObj ?? defaultValue;
        }

        /// <summary>
        /// The order of precedence is: a configured portal-wide language overrides everything, then
        /// the user's own language, then the engine notification default. For example, with no
        /// portal language and a user language of "de-DE", the result is "de-DE".
        /// </summary>
        private string GetUserLanguage(WorkflowUserIdentity currentUserIdentity)
        {
            if (!string.IsNullOrEmpty(this.settings.PortalUniqueLanguage))
            {
                return this.settings.PortalUniqueLanguage;
            }
            if (string.IsNullOrEmpty(currentUserIdentity.Language))
            {
                return this.settings.EngineNotificationDefaultLanguage;
            }
            return currentUserIdentity.Language;
        }

        /// <summary>
        /// Returns an empty string when the culture has no labels or the key is missing.
        /// `Convert.ToString` also turns a null value into an empty string, so the result is never
        /// null.
        /// </summary>
        private string GetLabel(string culture, string key)
        {
            KeyedList labelDictionary = this.GetLabelDictionary(culture);
            string label = string.Empty;

            if (labelDictionary.Count > 0)
            {
                if (labelDictionary.Contains(key))
                {
                    label = Convert.ToString(labelDictionary[key]);
                }
            }

            return label;
        }

        /// <summary>
        /// Dictionaries are cached in `labelList` under the requested culture, even when the
        /// default language's file was loaded. Later calls for that culture then skip the file
        /// checks. When neither file exists, the empty dictionary is not cached, so the file checks
        /// run again on the next call.
        /// </summary>
        private KeyedList GetLabelDictionary(string culture)
        {
            KeyedList labelDictionary;
            if (this.labelList.Contains(culture))
            {
                labelDictionary = (KeyedList)this.labelList[culture];
            }
            else
            {
                labelDictionary = new KeyedList();

                // get the labels from the associated culture if exists otherwise get the labels from the default language
                string lang;
                // The requested culture's file is preferred. Otherwise the engine notification
                // default language's file is used, and otherwise no labels are loaded.
                if (File.Exists(this.GetResourceFilePath(culture)))
                {
                    lang = culture;
                }
                else if (File.Exists(this.GetResourceFilePath(this.settings.EngineNotificationDefaultLanguage)))
                {
                    lang = this.settings.EngineNotificationDefaultLanguage;
                }
                else
                {
                    lang = string.Empty;
                }

                if (!string.IsNullOrEmpty(lang))
                {
                    // `ResXResourceReader` enumerates every entry in the .resx file as key/value
                    // pairs, and each pair is copied into the dictionary.
                    ResXResourceReader resEnum = new ResXResourceReader(this.GetResourceFilePath(lang));
                    IDictionaryEnumerator myEnum = resEnum.GetEnumerator();

                    while (myEnum.MoveNext())
                    {
                        // A null key throws InvalidOperationException instead of being added to
                        // the dictionary.
                        labelDictionary.Add(myEnum.Key ?? throw new InvalidOperationException(), myEnum.Value);
                    }

                    this.labelList.Add(culture, labelDictionary);
                }
            }

            return labelDictionary;
        }

        /// <summary>
        /// "en-US" maps to the base .resx file with no culture suffix. Any other culture gets its
        /// name inserted, so "fr-FR" gives "...Runtime.fr-FR.resx". The resources path is joined
        /// with a backslash.
        /// </summary>
        private string GetResourceFilePath(string culture)
        {
            if (culture.Equals("en-US"))
            {
                return this.settings.ApplicationGlobalResourcesPath + "\\Selnotec.Workflow.Web.Services.Processes.Runtime.resx";
            }
            else
            {
                return this.settings.ApplicationGlobalResourcesPath + "\\Selnotec.Workflow.Web.Services.Processes.Runtime." + culture + ".resx";
            }
        }

        // Return the current DalviVio version
        private static string GetDalviVioVersion()
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return fileVersionInfo.FileMajorPart.ToString() + "." + fileVersionInfo.FileMinorPart.ToString() + "." + fileVersionInfo.FileBuildPart.ToString();
        }

        /// <summary>
        /// Maps each XPDL import error key to its localized text under the same key. `language`
        /// must be a culture name that GetResourceFilePath can use, and keys missing from the file
        /// map to empty strings.
        /// </summary>
        private Hashtable GetImportXpdlLabels(string language)
        {
            return new Hashtable { { "ProcessXPDLManagerErrorTheApplication", this.GetLabel(language, "ProcessXPDLManagerErrorTheApplication") }, { "ProcessXPDLManagerErrorUsedByTheProcessWasNotFound", this.GetLabel(language, "ProcessXPDLManagerErrorUsedByTheProcessWasNotFound") }, { "ProcessXPDLManagerErrorInsertingDataErrorDetails", this.GetLabel(language, "ProcessXPDLManagerErrorInsertingDataErrorDetails") }, { "ProcessXPDLManagerErrorInsertingDataSubprocess", this.GetLabel(language, "ProcessXPDLManagerErrorInsertingDataSubprocess") }, { "ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable", this.GetLabel(language, "ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable") }, { "ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess", this.GetLabel(language, "ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess") }, { "ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction", this.GetLabel(language, "ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction") }, { "ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity", this.GetLabel(language, "ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity") }, { "ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification", this.GetLabel(language, "ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification") }, { "ProcessXPDLManagerErrorXmlNotValidXPDL", this.GetLabel(language, "ProcessXPDLManagerErrorXmlNotValidXPDL") }, { "ProcessXPDLManagerErrorVersionNumberTaken", this.GetLabel(language, "ProcessXPDLManagerErrorVersionNumberTaken") }, { "ProcessXPDLManagerErrorGlobalParticipantsRights", this.GetLabel(language, "ProcessXPDLManagerErrorGlobalParticipantsRights") } };
        }
    }
}
