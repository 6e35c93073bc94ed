/*
 * Manages workflow application definitions and their parameters, stored in the WFAPPLICATION and
 * WFAPPLICATION_PARAM tables, through the shared DataAccess instance. Create and update both go
 * through CreateOrUpdateApplication. It validates input by application type, fills a DataRow, and
 * saves it with UpdateApplicationCore. It then rebuilds parameters from an assembly method or from
 * a web service proxy compiled from a WSDL into a Ws\Proxies folder. Import and export move one
 * application and its parameters to and from an XML document whose values are HTML-encoded. Every
 * write method joins an open DataAccess transaction if one exists, and otherwise begins and ends
 * its own.
 */
using Selnotec.Web.Services;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Web.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Services.Description;
using System.Xml;

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Every query and update runs through the one DataAccess held in myDataAccess. Transactions
    /// opened by a caller on that object are therefore joined, not committed, by the methods below.
    /// </summary>
    public class ApplicationsManager
    {
        /// <summary>
        /// Returns whether a named parameter may be removed. It throws ArgumentException first when
        /// the application or the parameter name is unknown, so false always means the parameter
        /// exists but is protected.
        /// </summary>
        public bool CanRemoveParameter(int applicationId, string parameterName)
        {
            if (!this.ApplicationExists(applicationId))
                throw new ArgumentException("The application does not exist.");

            if (!this.ParameterExists(applicationId, parameterName))
                throw new ArgumentException("The application parameter does not exist.");

            // A parameter is protected only when it is required and the application is referenced
            // by at least one WFACTIVITY row. Example: REQUIRED = 'N' returns true at once, and
            // REQUIRED = 'Y' with no activity using the application also returns true.
            return !this.IsParameterRequired(applicationId, parameterName)
                || !this.IsApplicationAssociatedToAProcessActivity(applicationId);
        }

        /// <summary>
        /// Resolves the number to a name first, so an unknown number throws from GetParameter
        /// before any existence check on the name.
        /// </summary>
        public bool CanRemoveParameter(int applicationId, int parameterNumber)
            => this.CanRemoveParameter(applicationId, this.GetParameterName(applicationId, parameterNumber));

        /// <summary>
        /// Updating a parameter follows the same rule as removing it: it is blocked only for a
        /// required parameter of an application already used by an activity.
        /// </summary>
        public bool CanUpdateParameter(int applicationId, string parameterName)
            => this.CanRemoveParameter(applicationId, parameterName);

        /// <summary>
        /// Queries application 0 with no filter so the caller gets an APPLICATION_PARAMETERS table
        /// with the full column schema. Callers use it as a template for NewRow.
        /// </summary>
        public DataSet GetEmptyParameter() => this.GetParameters(0, null, null, null);

        /// <summary>
        /// Takes the highest NUM_PARAM of the application plus one. Example: existing numbers 1, 2
        /// and 5 give 6. With no rows, MAX returns NULL, GetInt32FieldValue falls back to 0, and
        /// the result is 1.
        /// </summary>
        public int GetNewParameterNumber(int applicationId)
        {
            string query = "SELECT MAX(NUM_PARAM) FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION =@ID_APPLICATION";
            Hashtable parameters = new Hashtable() { { (object)"@ID_APPLICATION", (object)applicationId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) + 1;
        }

        /// <summary>
        /// Set once by a constructor and shared by every method, including the transaction state
        /// read through IsActiveTransaction.
        /// </summary>
        private readonly DataAccess myDataAccess;

        /// <summary>
        /// Builds a SELECT over WFAPPLICATION_PARAM for one application. It can narrow the columns,
        /// add extra filters and sort the rows. The result table is always named
        /// APPLICATION_PARAMETERS, which the update adapters rely on.
        /// </summary>
        public DataSet GetParameters(
          int applicationId,
          string[] selectedColumns,
          KeyedList sortColumns,
          FilterCriteriaCollection filterCriteria)
        {
            string columns;
            if (selectedColumns == null)
            {
                columns = "*";
            }
            else
            {
                Hashtable columnsTable = new Hashtable();
                foreach (string selectedColumn in selectedColumns)
                    columnsTable.Add((object)this.myDataAccess.DbmsNativeSql.EncloseReservedKeyword(selectedColumn), (object)null);
                // The column list comes from enumerating a Hashtable, so its order is not the
                // order of selectedColumns.
                columns = this.myDataAccess.BuildSelectStatement((IDictionary)columnsTable);
            }
            string query = "SELECT " + columns + " FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION =@ID_APPLICATION";
            Hashtable parameters = new Hashtable();
            // The joiner is AND because the base query already has a WHERE clause.
            // BuildFilterCriterias adds its own bind values into the same parameters table.
            query += this.myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "AND");
            if (sortColumns != null)
                query += this.myDataAccess.BuildOrderByStatement(sortColumns);
            // The application id is bound after the filters are built, so its key is added
            // alongside any keys the filter builder created.
            parameters.Add((object)"@ID_APPLICATION", (object)applicationId);
            return this.myDataAccess.ExecuteQuery(query, parameters, "APPLICATION_PARAMETERS");
        }

        /// <summary>
        /// Casts NAME straight to string from the first row. GetParameter has already thrown when
        /// there is no row.
        /// </summary>
        public string GetParameterName(int applicationId, int parameterNumber)
            => (string)this.GetParameter(applicationId, parameterNumber, new string[1]
            {
                "NAME"
            }).Tables[0].Rows[0]["NAME"];

        public DataSet GetParameter(int applicationId, int parameterNumber)
            => this.GetParameter(applicationId, parameterNumber, (string[])null);

        /// <summary>
        /// Reads one parameter by number and throws ArgumentException when no row matches. Passing
        /// null for columns selects all of them.
        /// </summary>
        public DataSet GetParameter(int applicationId, int parameterNumber, string[] columns)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            // The number is matched with the Like comparison operator, combined through AND with
            // the application id in GetParameters.
            filterCriteria.Add(new FilterCriteria("NUM_PARAM", (object)parameterNumber, ComparisonOperators.Like));
            DataSet parameters = this.GetParameters(applicationId, columns, (KeyedList)null, filterCriteria);
            return parameters.Tables[0].Rows.Count != 0 ? parameters : throw new ArgumentException("The application parameter does not exist.");
        }

        /// <summary>
        /// Counts rows for this name and application whose REQUIRED flag is the literal 'Y'. Any
        /// other value, including NULL, counts as not required.
        /// </summary>
        private bool IsParameterRequired(int applicationId, string parameterName)
        {
            string query = "SELECT COUNT(AP.NUM_PARAM) FROM WFAPPLICATION_PARAM AP WHERE AP.NAME=@NAME AND AP.ID_APPLICATION =@ID_APPLICATION AND AP.REQUIRED = 'Y'";
            Hashtable parameters = new Hashtable() { { (object)"@NAME", (object)parameterName }, { (object)"@ID_APPLICATION", (object)applicationId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) > 0;
        }

        /// <summary>
        /// True when no other parameter of the application has this name. The row with
        /// parameterNumber itself is excluded, so renaming a parameter to its current name still
        /// passes.
        /// </summary>
        public bool IsParameterUnique(int applicationId, string parameterName, int parameterNumber)
        {
            string query = "SELECT COUNT(WFAPPLICATION_PARAM.NUM_PARAM) FROM WFAPPLICATION_PARAM WHERE WFAPPLICATION_PARAM.NAME=@NAME" +
               " AND WFAPPLICATION_PARAM.NUM_PARAM <> @NUM_PARAM AND WFAPPLICATION_PARAM.ID_APPLICATION =@ID_APPLICATION";
            Hashtable parameters = new Hashtable() { { (object)"@NAME", (object)parameterName }, { (object)"@ID_APPLICATION", (object)applicationId }, { (object)"@NUM_PARAM", (object)parameterNumber } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) == 0;
        }

        /// <summary>
        /// Existence test by number. The count is greater than zero when the pair (application,
        /// NUM_PARAM) is present.
        /// </summary>
        public bool ParameterExists(int applicationId, int parameterNumber)
        {
            string query = "SELECT COUNT(WFAPPLICATION_PARAM.NUM_PARAM) FROM WFAPPLICATION_PARAM WHERE WFAPPLICATION_PARAM.NUM_PARAM =@NUM_PARAM " +
              "AND WFAPPLICATION_PARAM.ID_APPLICATION =@ID_APPLICATION";
            Hashtable parameters = new Hashtable() { { (object)"@ID_APPLICATION", (object)applicationId }, { (object)"@NUM_PARAM", (object)parameterNumber } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) > 0;
        }

        /// <summary>
        /// Existence test by name within one application. AddParameter uses it to reject duplicate
        /// names after encoding.
        /// </summary>
        public bool ParameterExists(int applicationId, string parameterName)
        {
            string query = "SELECT COUNT(WFAPPLICATION_PARAM.NUM_PARAM) FROM WFAPPLICATION_PARAM WHERE WFAPPLICATION_PARAM.NAME=@NAME AND " +
                "ID_APPLICATION =@ID_APPLICATION";
            Hashtable parameters = new Hashtable() { { (object)"@NAME", (object)parameterName }, { (object)"@ID_APPLICATION", (object)applicationId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) > 0;
        }

        /// <summary>
        /// Enum.IsDefined with a string matches member names exactly and case-sensitively. This is
        /// why generated parameters upper-case their direction before reaching AddParameter.
        /// </summary>
        private static bool ParameterDirectionExists(string direction)
            => Enum.IsDefined(typeof(ActivityParameterDirection), (object)direction);

        /// <summary>
        /// Public create entry point. Passes isUpdateMode false and id 0, and the real id is
        /// assigned inside CreateOrUpdateApplication.
        /// </summary>
        public int CreateApplication(
          Hashtable inputFields,
          bool restrictNamesToAnsi,
          string passwordSymmetricEncryptionMode,
          string passwordSymmetricEncryptionKey,
          string applicationDataPath)
            => this.CreateOrUpdateApplication(false, 0, inputFields, restrictNamesToAnsi, passwordSymmetricEncryptionMode, passwordSymmetricEncryptionKey, applicationDataPath);

        /// <summary>
        /// Shared create and update path. It first obtains a DataSet and row, either loaded with
        /// its DEFAULT_APPLICATION rows or new from an empty template. It then applies each input
        /// key the type allows, saves through UpdateApplicationCore, and finally regenerates
        /// parameters when a "method" key was given. On update, only keys present in inputFields
        /// change the row. On create, the required keys must be present and non-empty.
        /// </summary>
        private int CreateOrUpdateApplication(
          bool isUpdateMode,
          int applicationId,
          Hashtable inputFields,
          bool restrictNamesToAnsi,
          string passwordSymmetricEncryptionMode,
          string passwordSymmetricEncryptionKey,
          string applicationDataPath)
        {
            DataSet dataSet;
            DataRow dataRow;
            bool hasWsdl;
            string type;
            if (isUpdateMode)
            {
                // Update mode always loads the DEFAULT_APPLICATION table, so the default flag can
                // be cleared on every other application if this one becomes default.
                dataSet = this.GetApplication(applicationId, (string[])null, "EN", true);
                dataRow = dataSet.Tables[0].Rows[0];
                // Rows whose NAME is in BuiltInApplications are rejected before any field is
                // touched.
                if (this.BuiltInApplications.Contains(DataAccess.GetStringFieldValue(dataRow, "NAME")))
                    throw new ArgumentException("Built-in applications cannot be updated.");
                // On update the type comes from the stored row and cannot be changed. hasWsdl
                // reflects the stored WSDL_URL, not the input.
                type = DataAccess.GetStringFieldValue(dataRow, "ID_APP_TYPE");
                hasWsdl = !string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dataRow, "WSDL_URL"));
            }
            else
            {
                // The empty template includes DEFAULT_APPLICATION only when the caller asks for a
                // default application. Without that table, the later clearing loop would have
                // nothing to read.
                dataSet = this.GetEmptyApplication(inputFields.Contains((object)"isDefault") && (bool)inputFields[(object)"isDefault"]);
                dataRow = dataSet.Tables["APPLICATIONS"].NewRow();
                // The new id is MAX(ID_APPLICATION) + 1, read before the row is saved.
                applicationId = this.GetNewApplicationIdentifier();
                dataRow["ID_APPLICATION"] = (object)applicationId;
                // On create, the presence of a non-empty "wsdl" input decides whether content type
                // and context format are skipped and a proxy is built.
                hasWsdl = !string.IsNullOrEmpty(inputFields.Contains((object)"wsdl") ? (string)inputFields[(object)"wsdl"] : (string)null);
                // Reads the "type" key, then requires it both to be present and non-empty.
                // Otherwise it throws before any type lookup.
                type = inputFields.Contains((object)"type") ? (string)inputFields[(object)"type"] : (string)null;
                if (inputFields.Contains((object)"type") && !string.IsNullOrEmpty(type))
                    type = (string)inputFields[(object)"type"];
                else
                    throw new ArgumentException("An application type is required.");
                // TypeExists checks WFAPPLICATION_TYPE. A type found there but absent from the key
                // map below makes the dictionary indexer throw KeyNotFoundException.
                if (!this.TypeExists(type))
                    throw new ArgumentException("The application type is not valid.");
                dataRow["ID_APP_TYPE"] = (object)type;
                // A new application is placed after all others: MAX(DISP_ORDER) + 1.
                dataRow["DISP_ORDER"] = (object)this.GetNewApplicationDisplayOrder();
            }
            bool hasName = inputFields.Contains((object)"name");
            string name = hasName ? (string)inputFields[(object)"name"] : (string)null;
            // The | operator binds tighter than &&, so this reads as (create or name supplied) and
            // name empty. A create needs a name. An update fails only if it sends an empty "name",
            // and leaving the key out keeps the stored name.
            if (!isUpdateMode | hasName && string.IsNullOrEmpty(name))
                throw new ArgumentException("An application name is required.");
            if (hasName)
            {
                // The name is encoded before the uniqueness test, so two raw inputs that encode
                // alike collide. In update mode the check ignores this application's own row.
                name = Helper.EncodeName(name, true, (KeyedList)null, restrictNamesToAnsi);
                if (this.ApplicationNameExists(name, applicationId, isUpdateMode))
                    throw new ArgumentException("The application name already exists.");
                dataRow["NAME"] = (object)name;
            }
            bool hasDescription = inputFields.Contains((object)"description");
            string description = hasDescription ? (string)inputFields[(object)"description"] : (string)null;
            // Same precedence rule as for the name: required on create, optional on update, never
            // empty when supplied.
            if (!isUpdateMode | hasDescription && string.IsNullOrEmpty(description))
                throw new ArgumentException("An application description is required.");
            if (hasDescription)
                dataRow["DESCRIPTION"] = (object)description;
            // Maps each application type to the input keys it accepts. Keys outside the type's
            // list are ignored by every block below. Example: a "url" sent for an ASSEMBLY
            // application is never written.
            List<string> stringList = (List<string>)new Dictionary<string, object>()
            {
                {
                    "ASSEMBLY",
                    (object) new List<string>()
                    {
                        "assemblyName",
                        "assemblyClassName",
                        "method",
                        "isDefault"
                    }
                },
                {
                    "WCFSERVICE",
                    (object) new List<string>()
                    {
                        "assemblyName",
                        "assemblyClassName",
                        "method",
                        "username",
                        "password",
                        "isDefault"
                    }
                },
                {
                    "WEBPROCASYNC",
                    (object) new List<string>()
                    {
                        "url",
                        "username",
                        "password",
                        "contentType",
                        "contextFormat",
                        "isDefault"
                    }
                },
                {
                    "WEBSERVICE",
                    (object) new List<string>()
                    {
                        "url",
                        "username",
                        "password",
                        "wsdl",
                        "contentType",
                        "contextFormat",
                        "isDefault"
                    }
                },
                {
                    "WEBAPP",
                    (object) new List<string>()
                    {
                        "url",
                        "username",
                        "password",
                        "contentType",
                        "contextFormat",
                        "isDefault"
                    }
                },
                {
                    "WEBPROC",
                    (object) new List<string>()
                    {
                        "url",
                        "username",
                        "password",
                        "contentType",
                        "contextFormat",
                        "isDefault"
                    }
                },
                {
                    "INWEBHOOK",
                    (object) new List<string>() { "username", "token" }
                },
                {
                    "NONINTERACTIVECLIENT",
                    (object) new List<string>() { "username", "clientId" }
                }
            }[type];
            // The assembly name follows the same create-required, update-optional rule.
            if (stringList.Contains("assemblyName"))
            {
                bool hasAssemblyName = inputFields.Contains((object)"assemblyName");
                string assemblyName = hasAssemblyName ? (string)inputFields[(object)"assemblyName"] : (string)null;
                if (!isUpdateMode | hasAssemblyName && string.IsNullOrEmpty(assemblyName))
                    throw new ArgumentException("An assembly name is required.");
                if (hasAssemblyName)
                {
                    // A new assembly on update clears CLASS and WEBMETHOD and removes all existing
                    // parameters. Each removal goes through RemoveParameter, which throws for a
                    // required parameter of an application used by an activity.
                    if (isUpdateMode)
                    {
                        dataRow["CLASS"] = (object)DBNull.Value;
                        dataRow["WEBMETHOD"] = (object)DBNull.Value;
                        this.RemoveParameters(applicationId);
                    }
                    dataRow["ASSEMBLY"] = (object)assemblyName;
                }
            }
            // The class is written first and validated after. Validation uses the assembly now in
            // the row, whether just set or previously stored.
            if (stringList.Contains("assemblyClassName") && inputFields.Contains((object)"assemblyClassName"))
            {
                string className = (string)inputFields[(object)"assemblyClassName"];
                dataRow["CLASS"] = (object)className;
                // The class must be one of the values returned by DynamicAssembly.GetClasses for
                // that assembly. The check is skipped when either the assembly or the class is
                // empty.
                if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dataRow, "ASSEMBLY", string.Empty))
                    && !string.IsNullOrEmpty(className)
                    && !new ArrayList((ICollection)DynamicAssembly.GetClasses(DataAccess.GetStringFieldValue(dataRow, "ASSEMBLY", string.Empty)).Values).Contains((object)className))
                    throw new ArgumentException("The given class name is invalid.");
                // Changing the class on update resets the method and removes the old parameters,
                // since both depended on the previous class.
                if (isUpdateMode)
                {
                    dataRow["WEBMETHOD"] = (object)DBNull.Value;
                    this.RemoveParameters(applicationId);
                }
            }
            // This block handles assembly-based types only. WEBSERVICE methods are validated
            // against the generated proxy further down.
            if (stringList.Contains("method") && (type == "ASSEMBLY" || type == "WCFSERVICE"))
            {
                if (inputFields.Contains((object)"method"))
                {
                    string assemblyNameOrPath = DataAccess.GetStringFieldValue(dataRow, "ASSEMBLY", string.Empty);
                    string classAssemblyQualifiedName = DataAccess.GetStringFieldValue(dataRow, "CLASS", string.Empty);
                    string method = (string)inputFields[(object)"method"];
                    dataRow["WEBMETHOD"] = (object)method;
                    // The method must appear among DynamicAssembly.GetMethods for the stored
                    // assembly and class. An empty assembly, class or method skips validation but
                    // is still written.
                    if (!string.IsNullOrEmpty(assemblyNameOrPath) && !string.IsNullOrEmpty(classAssemblyQualifiedName) && (!string.IsNullOrEmpty(method) && !new ArrayList((ICollection)DynamicAssembly.GetMethods(assemblyNameOrPath, classAssemblyQualifiedName).Values).Contains((object)method)))
                        throw new ArgumentException("The given web method is invalid.");
                }
            }
            if (stringList.Contains("url"))
            {
                bool hasUrl = inputFields.Contains((object)"url");
                string url = hasUrl ? (string)inputFields[(object)"url"] : (string)null;
                // WEBPROCASYNC is exempt from the URL requirement. For other types the
                // create-required, update-optional rule applies.
                if (type != "WEBPROCASYNC" && !isUpdateMode | hasUrl && string.IsNullOrEmpty(url))
                    throw new ArgumentException("A URL is required.");
                if (hasUrl)
                    dataRow["URL"] = (object)url;
            }
            // USERNAME is copied as given, with no emptiness check.
            if (stringList.Contains("username") && inputFields.Contains((object)"username"))
                dataRow["USERNAME"] = (object)(string)inputFields[(object)"username"];
            if (stringList.Contains("password") && inputFields.Contains((object)"password"))
            {
                string password = (string)inputFields[(object)"password"];
                // Non-empty passwords are encrypted with the configured mode and key before
                // storage. An empty string is stored as is, which clears a stored password.
                if (!string.IsNullOrEmpty(password))
                    password = Selnotec.Workflow.Processes.Design.ApplicationsManager.EncryptPassword(password, passwordSymmetricEncryptionMode, passwordSymmetricEncryptionKey);
                dataRow["PASSWORD"] = (object)password;
            }
            // Skipped whenever a WSDL applies, so WSDL-based web services store no content type.
            // Otherwise the value must exactly match an entry in contentTypes.
            if (stringList.Contains("contentType") && !hasWsdl)
            {
                bool hasContentType = inputFields.Contains((object)"contentType");
                string contentType = hasContentType ? (string)inputFields[(object)"contentType"] : (string)null;
                // On create the content type is required and must be in the list. On update it is
                // checked only when the key is sent.
                if (!isUpdateMode | hasContentType)
                {
                    if (string.IsNullOrEmpty(contentType))
                        throw new ArgumentException("A content type is required.");
                    if (!this.contentTypes.Contains(contentType))
                        throw new ArgumentException("The content type is not valid.");
                }
                if (hasContentType)
                    dataRow["ENCTYPE"] = (object)contentType;
            }
            // Same rule as content type, against contextFormats. It is likewise skipped when a
            // WSDL applies.
            if (stringList.Contains("contextFormat") && !hasWsdl)
            {
                bool hasContextFormat = inputFields.Contains((object)"contextFormat");
                string contextFormat = hasContextFormat ? (string)inputFields[(object)"contextFormat"] : (string)null;
                if (!isUpdateMode | hasContextFormat)
                {
                    if (string.IsNullOrEmpty(contextFormat))
                        throw new ArgumentException("A context format is required.");
                    if (!this.contextFormats.Contains(contextFormat))
                        throw new ArgumentException("The context format is not valid.");
                }
                if (hasContextFormat)
                    dataRow["CONTEXT_SCHEMA"] = (object)contextFormat;
                // The embedded-schema flag is stored as "Y" or "N". It is read only inside this
                // block, so types without contextFormat ignore it.
                if (inputFields.Contains((object)"isSchemaDefinitionEmbedded"))
                    dataRow["CONTEXT_SCHEMA_EMBEDDED"] = (object)((bool)inputFields[(object)"isSchemaDefinitionEmbedded"] ? "Y" : "N");
            }
            bool includeDefaultApplication = false;
            if (stringList.Contains("isDefault") && inputFields.Contains((object)"isDefault"))
            {
                // Only types listing "isDefault" reach here. For them, includeDefaultApplication
                // later tells UpdateApplicationCore to save the DEFAULT_APPLICATION rows as well.
                includeDefaultApplication = (bool)inputFields[(object)"isDefault"];
                if (includeDefaultApplication)
                {
                    DataSet applications = dataSet;
                    // Clears DEFAULTAPP on every other application loaded into
                    // DEFAULT_APPLICATION, so at most this row keeps "Y".
                    for (int index = 0; index < applications.Tables["DEFAULT_APPLICATION"].Rows.Count; ++index)
                        applications.Tables["DEFAULT_APPLICATION"].Rows[index]["DEFAULTAPP"] = (object)DBNull.Value;
                }
                dataRow["DEFAULTAPP"] = (object)(includeDefaultApplication ? "Y" : "N");
            }
            // ACTIVE is written for every type whenever the key is present, since it is not gated
            // by the type map.
            if (inputFields.Contains((object)"isActive"))
            {
                bool isActive = (bool)inputFields[(object)"isActive"];
                dataRow["ACTIVE"] = (object)(isActive ? "Y" : "N");
            }
            string path = applicationDataPath + "\\Ws\\Proxies";
            // Builds the proxy file prefix from the highest existing proxy version. Example: data
            // path "root", id 7 and existing WebService_7_3.dll give
            // "root\Ws\Proxies\WebService_7_3". This runs for every type and creates the proxies
            // folder if it is absent.
            string proxyFilenamePrefix = path + "\\WebService_" + applicationId.ToString() + "_" + (object)Selnotec.Workflow.Processes.Design.ApplicationsManager.GetLatestWebServiceProxyVersion(applicationId, path);
            // Proxy work happens only for WEBSERVICE with a WSDL, taken from the input on create
            // or from the stored row on update.
            if (stringList.Contains("wsdl") & hasWsdl)
            {
                bool hasWsdlUrl = inputFields.Contains((object)"wsdl");
                string wsdlUrl = hasWsdlUrl ? (string)inputFields[(object)"wsdl"] : (string)null;
                if (!isUpdateMode | hasWsdlUrl && string.IsNullOrEmpty(wsdlUrl))
                    throw new ArgumentException("A WSDL URL is required.");
                if (hasWsdlUrl)
                {
                    dataRow["WSDL_URL"] = (object)wsdlUrl;
                    // A new WSDL on update invalidates the chosen method and its parameters, so
                    // both are cleared before the proxy is rebuilt.
                    if (isUpdateMode)
                    {
                        dataRow["WEBMETHOD"] = (object)DBNull.Value;
                        this.RemoveParameters(applicationId);
                    }
                    // The row holds the encrypted password, whether stored earlier or set from
                    // input above. It is decrypted so the WSDL request can send it as a network
                    // credential.
                    string password = DataAccess.GetStringFieldValue(dataRow, "PASSWORD");
                    if (!string.IsNullOrEmpty(password))
                        password = Selnotec.Workflow.Processes.Design.ApplicationsManager.DecryptPassword(password, passwordSymmetricEncryptionMode, passwordSymmetricEncryptionKey);
                    // The proxy is generated before the row is saved. A WSDL that fails to
                    // download or compile therefore throws before anything reaches the database.
                    Selnotec.Workflow.Processes.Design.ApplicationsManager.CreateWebServiceProxy(proxyFilenamePrefix, path, wsdlUrl, DataAccess.GetStringFieldValue(dataRow, "USERNAME"), password);
                }
                if (inputFields.Contains((object)"method"))
                {
                    string webMethod = (string)inputFields[(object)"method"];
                    dataRow["WEBMETHOD"] = (object)webMethod;
                    // The web method is validated against the method names reported by the
                    // compiled proxy .dll at the current prefix.
                    if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dataRow, "WSDL_URL", string.Empty)) && !string.IsNullOrEmpty(webMethod))
                    {
                        ArrayList methods = (ArrayList)null;
                        if (File.Exists(proxyFilenamePrefix + ".dll"))
                            methods = new ArrayList((ICollection)Selnotec.Workflow.Web.Services.DynamicProxy.GetMethods(proxyFilenamePrefix + ".dll").Values);
                        if (!methods.Contains((object)webMethod))
                            throw new ArgumentException("The given web method is invalid.");
                    }
                }
            }
            // Tokens are set only on create. An empty or absent token is replaced by the Base64 of
            // the UTF-8 text of a new GUID, and a supplied token must not already belong to
            // another INWEBHOOK application.
            if (stringList.Contains("token") && !isUpdateMode)
            {
                string token = inputFields.Contains((object)"token") ? (string)inputFields[(object)"token"] : (string)null;
                if (string.IsNullOrEmpty(token))
                    token = Convert.ToBase64String(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString()));
                else if (this.IncomingWebhookAppTokenExists(token))
                    throw new ArgumentException("The provided token is already associated to another INWEBHOOK application.");
                dataRow["TOKEN"] = (object)token;
            }
            if (stringList.Contains("clientId") && inputFields.Contains((object)"clientId"))
                dataRow["CLIENT_ID"] = (object)(string)inputFields[(object)"clientId"];
            // A new row is attached to APPLICATIONS only now. An update row is already in the
            // table and is saved as a modification.
            if (!isUpdateMode)
                dataSet.Tables["APPLICATIONS"].Rows.Add(dataRow);
            // Saves the application and, when the default flag was set, the cleared
            // DEFAULT_APPLICATION rows, in one transaction unless a caller's transaction is
            // active.
            this.UpdateApplicationCore(dataSet, includeDefaultApplication);
            // Without a "method" input the parameters are left as they are, and the call ends
            // here.
            if (!inputFields.Contains((object)"method"))
                return applicationId;
            // Parameters are removed again on update so the set below replaces them, whatever
            // earlier blocks already removed.
            if (isUpdateMode)
                this.RemoveParameters(applicationId);
            string methodName = DataAccess.GetStringFieldValue(dataRow, "WEBMETHOD", string.Empty);
            if (string.IsNullOrEmpty(methodName))
                return applicationId;
            // Of the non-assembly types, only WEBSERVICE with a WSDL gets generated parameters.
            // Every other such type returns after saving.
            if (type != "ASSEMBLY" && type != "WCFSERVICE")
            {
                if (type != "WEBSERVICE" || !hasWsdl)
                    return applicationId;
                // Each parameter reported by the proxy method becomes a required application
                // parameter. It is named after the method parameter, which also serves as its
                // description, with type and direction upper-cased.
                foreach (DataRow row in (InternalDataCollectionBase)Selnotec.Workflow.Web.Services.DynamicProxy.GetParameters(proxyFilenamePrefix + ".dll", methodName).Tables[0].Rows)
                {
                    // The three WFG_WS_* names are reserved for the parameters appended below, so
                    // a method using one of them is rejected.
                    if (DataAccess.GetStringFieldValue(row, "PARAM_NAME", string.Empty).Equals("WFG_WS_URL") || DataAccess.GetStringFieldValue(row, "PARAM_NAME", string.Empty).Equals("WFG_WS_USERNAME") || DataAccess.GetStringFieldValue(row, "PARAM_NAME", string.Empty).Equals("WFG_WS_PASSWORD"))
                        throw new Exception("The parameter name is invalid.");
                    string parameterName = DataAccess.GetStringFieldValue(row, "PARAM_NAME");
                    this.AddParameter(applicationId, parameterName, parameterName, DataAccess.GetStringFieldValue(row, "WFG_TYPE").ToUpper(), DataAccess.GetStringFieldValue(row, "PARAM_DIRECTION").ToUpper(), false, true, restrictNamesToAnsi);
                }
                // Appends three optional IN TEXT parameters carrying URL, username and password.
                // These additions run after the application row was saved, each through
                // AddParameter.
                this.AddParameter(applicationId, "WFG_WS_URL", "Url of the web service", "TEXT", ActivityParameterDirection.IN.ToString(), false, false, restrictNamesToAnsi);
                this.AddParameter(applicationId, "WFG_WS_USERNAME", "Username to access the web service", "TEXT", ActivityParameterDirection.IN.ToString(), false, false, restrictNamesToAnsi);
                this.AddParameter(applicationId, "WFG_WS_PASSWORD", "Password to access the web service", "TEXT", ActivityParameterDirection.IN.ToString(), false, false, restrictNamesToAnsi);
            }
            else
            {
                string assemblyNameOrPath = DataAccess.GetStringFieldValue(dataRow, "ASSEMBLY");
                string classAssemblyQualifiedName = DataAccess.GetStringFieldValue(dataRow, "CLASS");
                ParameterInfo[] parametersInfo = DynamicAssembly.GetParametersInfo(assemblyNameOrPath, classAssemblyQualifiedName, methodName);
                bool isContextParameter = false;
                // A method whose single parameter is named workflowcontext or wfgen_context,
                // compared case-insensitively, is treated as taking the whole context and gets no
                // parameters.
                if (parametersInfo.Length == 1)
                    isContextParameter = parametersInfo[0].Name != null && (parametersInfo[0].Name.ToLower() == "workflowcontext" || parametersInfo[0].Name.ToLower() == "wfgen_context");
                if (isContextParameter)
                    return applicationId;
                // Otherwise every method parameter reported by DynamicAssembly becomes a required
                // application parameter, as for web services.
                foreach (DataRow row in (InternalDataCollectionBase)DynamicAssembly.GetParameters(assemblyNameOrPath, classAssemblyQualifiedName, methodName).Tables[0].Rows)
                {
                    string parameterName = DataAccess.GetStringFieldValue(row, "PARAM_NAME");
                    this.AddParameter(applicationId, parameterName, parameterName, DataAccess.GetStringFieldValue(row, "WFG_TYPE").ToUpper(), DataAccess.GetStringFieldValue(row, "PARAM_DIRECTION").ToUpper(), false, true, restrictNamesToAnsi);
                }
            }
            return applicationId;
        }

        /// <summary>
        /// Downloads a WSDL with the given credentials, saves it as prefix.wsdl, and compiles it
        /// into prefix.cs and prefix.dll. On failure it deletes the .wsdl and .cs files and throws.
        /// </summary>
        private static void CreateWebServiceProxy(
          string proxyFilenamePrefix,
          string webServicesProxiesPath,
          string wsdl,
          string username,
          string password)
        {
            // The folder is normally already present, because GetLatestWebServiceProxyVersion
            // creates it. Creation failures are rethrown as InvalidOperationException.
            if (!Directory.Exists(webServicesProxiesPath))
            {
                try
                {
                    Directory.CreateDirectory(webServicesProxiesPath);
                }
                catch (Exception)
                {
                    throw new InvalidOperationException("Unable to create the folder.");
                }
            }
            WebRequest request;
            try
            {
                // A non-HTTP scheme makes the cast to HttpWebRequest throw, as does a malformed
                // URI. Both surface as "The WSDL URL format is invalid."
                request = (HttpWebRequest)WebRequest.Create(wsdl);
            }
            catch
            {
                throw new ArgumentException("The WSDL URL format is invalid.");
            }
            request.Credentials = (ICredentials)new NetworkCredential(username, password);
            XmlTextReader xmlTextReader;
            try
            {
                // A null response stream raises InvalidOperationException, which reaches the catch
                // below and, matching no known message, is rethrown unchanged.
                xmlTextReader = new XmlTextReader(request.GetResponse().GetResponseStream() ?? throw new InvalidOperationException());
            }
            catch (Exception ex)
            {
                // WebException messages are matched by substring, 404, 401, timeout and 500, to
                // produce specific errors. Any other exception is rethrown as is.
                if (ex.GetType() == typeof(WebException) && ex.Message.Contains("404"))
                    throw new ArgumentException("The WSDL file was not found at the specified URL.");
                if (ex.GetType() == typeof(WebException) && ex.Message.Contains("401"))
                    throw new ArgumentException("Access to the web service was refused. Please provide valid credentials.");
                if (ex.GetType() == typeof(WebException) && ex.Message.Contains("The operation has timed out"))
                    throw new InvalidOperationException("The operation has timed out when retrieving the WSDL file.");
                if (ex.GetType() == typeof(WebException) && ex.Message.Contains("(500) Internal Server Error"))
                    throw new InvalidOperationException("The web service is inaccessible.");
                throw;
            }
            // With a null resolver, the reader does not fetch external resources that the WSDL
            // document references.
            xmlTextReader.XmlResolver = (XmlResolver)null;
            ServiceDescription serviceDescription;
            try
            {
                // Any parse or validation failure of the document is reported as an invalid WSDL.
                serviceDescription = ServiceDescription.Read((XmlReader)xmlTextReader, true);
            }
            catch (Exception)
            {
                throw new ArgumentException("The given WSDL file is invalid.");
            }
            serviceDescription.Write(proxyFilenamePrefix + ".wsdl");
            // When compilation has no errors the method returns and leaves all three files in
            // place. Otherwise the .wsdl and .cs files are removed before throwing.
            if (!Selnotec.Web.Services.DynamicProxy.Generate(proxyFilenamePrefix + ".wsdl", proxyFilenamePrefix + ".cs", proxyFilenamePrefix + ".dll").Errors.HasErrors)
                return;
            string path = proxyFilenamePrefix + ".wsdl";
            if (File.Exists(path))
                File.Delete(path);
            path = proxyFilenamePrefix + ".cs";
            if (File.Exists(path))
                File.Delete(path);
            throw new InvalidOperationException("Cannot generate the proxy for this web service.");
        }

        /// <summary>
        /// Deletes an application when CanDeleteApplication allows it. It then recomputes display
        /// orders and removes web service proxy files.
        /// </summary>
        public void DeleteApplication(int applicationId, string applicationDataPath)
        {
            if (!this.CanDeleteApplication(applicationId))
                throw new InvalidOperationException("The application cannot be deleted.");
            // Type and WSDL URL are read before the row is deleted, because DeleteWebServiceProxy
            // needs them afterwards.
            DataRow row = this.GetApplication(applicationId, new string[2]
            {
                "ID_APP_TYPE",
                "WSDL_URL"
            }, (string)null, true).Tables[0].Rows[0];
            string applicationType = DataAccess.GetStringFieldValue(row, "ID_APP_TYPE");
            string wsdlUrl = DataAccess.GetStringFieldValue(row, "WSDL_URL");
            // Order matters: the row goes first, the display order is recomputed over the
            // remaining rows, and file cleanup happens last.
            this.DeleteApplicationCore(applicationId);
            this.ReOrderApplications();
            Selnotec.Workflow.Processes.Design.ApplicationsManager.DeleteWebServiceProxy(applicationId, applicationType, wsdlUrl, applicationDataPath);
        }

        /// <summary>
        /// Deletes the WFAPPLICATION row through a data adapter. The row is loaded, marked Deleted,
        /// and passed to ExecuteUpdates with a DELETE command.
        /// </summary>
        public void DeleteApplicationCore(int applicationId)
        {
            DbDataAdapter deleteAdapter = (DbDataAdapter)null;
            DataSet dataSet = (DataSet)null;
            // A transaction is begun, committed and rolled back here only when none is already
            // active. Inside a caller's transaction the caller keeps control.
            bool ownsTransaction = !this.myDataAccess.IsActiveTransaction;
            if (ownsTransaction)
                this.myDataAccess.BeginTransaction();
            try
            {
                string deleteCommandText = "DELETE FROM WFAPPLICATION WHERE WFAPPLICATION.ID_APPLICATION=@ID_APPLICATION";
                deleteAdapter = this.myDataAccess.CreateDeleteAdapter(deleteCommandText);
                // GetApplication throws ArgumentException for an unknown id, which the catch
                // rethrows after any rollback.
                dataSet = this.GetApplication(applicationId, new string[1]
                {
                    "ID_APPLICATION"
                }, (string)null, false);
                if (dataSet.Tables[0].Rows.Count > 0)
                    dataSet.Tables[0].Rows[0].Delete();
                this.myDataAccess.ExecuteUpdates(deleteAdapter, dataSet, "APPLICATIONS");
                if (ownsTransaction)
                    this.myDataAccess.CommitTransaction();
            }
            catch
            {
                if (ownsTransaction)
                    this.myDataAccess.RollbackTransaction();
                throw;
            }
            finally
            {
                // The adapter and DataSet are disposed on both success and failure.
                deleteAdapter?.Dispose();
                dataSet?.Dispose();
            }
        }

        /// <summary>
        /// Deletes proxy files for a WEBSERVICE application that has a WSDL URL. Every other
        /// application returns at once.
        /// </summary>
        private static void DeleteWebServiceProxy(
          int applicationId,
          string applicationType,
          string wsdl,
          string applicationDataPath)
        {
            if (!applicationType.Equals("WEBSERVICE") || string.IsNullOrEmpty(wsdl))
                return;
            // The pattern "WebService_{id}_*.*" matches every version of this application's proxy.
            // Example: id 7 matches WebService_7_1.dll but not WebService_70_1.dll, because an
            // underscore follows the id.
            foreach (string file in Directory.GetFiles(applicationDataPath + WebServiceProxyPath, "WebService_" + applicationId.ToString() + "_*.*", SearchOption.TopDirectoryOnly))
            {
                if (!File.Exists(file))
                    continue;
                // Non-.dll files are deleted and any error propagates. Errors deleting .dll files
                // are swallowed, so the loop continues.
                if (!file.EndsWith(".dll"))
                {
                    File.Delete(file);
                }
                else
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Imports an application from XML in applicationProperties["applicationDefinition"]. An
        /// existing application of the same name is replaced only when replaceIfExists is true.
        /// Returns a Hashtable holding the resulting applicationId.
        /// </summary>
        public Hashtable ImportApplication(
          Hashtable applicationProperties,
          string applicationSecurityPasswordSymmetricEncryptionMode,
          string applicationSecurityPasswordSymmetricEncryptionKey)
        {
            int applicationId;
            string applicationDefinition = (string)null;
            bool applicationExists = false;
            // Convert.ToBoolean(object) returns false for a null value, so absent flags mean no
            // replace, not default, and no ANSI restriction.
            bool replaceIfExists = Convert.ToBoolean(applicationProperties[(object)"replaceIfExists"]);
            bool isDefault = Convert.ToBoolean(applicationProperties[(object)"defaultApp"]);
            bool restrictNamesToAnsi = Convert.ToBoolean(applicationProperties[(object)"restrictAnsi"]);
            DataTable applicationTable;
            DataTable parameterTable = (DataTable)null;
            Hashtable result = new Hashtable();
            XmlDocument definitionDocument = new XmlDocument();
            DataSet definitionData = new DataSet();
            // As elsewhere, a transaction is opened here only when none is active. Failures while
            // parsing roll it back.
            bool ownsTransaction = !this.myDataAccess.IsActiveTransaction;
            if (ownsTransaction)
                this.myDataAccess.BeginTransaction();
            try
            {
                if (applicationProperties[(object)"applicationDefinition"] != null)
                    applicationDefinition = Convert.ToString(applicationProperties[(object)"applicationDefinition"]);
                // A null definition throws so that the catch reports it as an invalid definition.
                // The XML is read into a DataSet whose tables follow the element names.
                definitionDocument.LoadXml(applicationDefinition ?? throw new InvalidOperationException());
                XmlReader reader = new XmlNodeReader((XmlNode)definitionDocument);
                definitionData.ReadXml(reader);
            }
            catch
            {
                if (ownsTransaction)
                    this.myDataAccess.RollbackTransaction();
                throw new Exception("Invalid application definition.");
            }
            // The definition must produce an "Application" table. A "Parameter" table is optional
            // and holds the rows written under Parameters by CreateApplicationXml.
            if (definitionData.Tables.Contains("Application"))
            {
                applicationTable = definitionData.Tables["Application"];
            }
            else
            {
                if (ownsTransaction)
                    this.myDataAccess.RollbackTransaction();
                throw new Exception("Invalid application definition.");
            }
            if (definitionData.Tables.Contains("Parameter"))
                parameterTable = definitionData.Tables["Parameter"];
            try
            {
                if (applicationTable.Rows.Count > 0)
                {
                    DataRow definitionRow = applicationTable.Rows[0];
                    string name;
                    // The name is encoded before the emptiness test, so a name that encodes to
                    // empty is rejected as missing.
                    if (!applicationTable.Columns.Contains("Name") || string.IsNullOrEmpty(name = Helper.EncodeName(Convert.ToString(definitionRow["Name"]), true, (KeyedList)null, restrictNamesToAnsi)))
                        throw new Exception("Application definition must have a name.");
                    if (!applicationTable.Columns.Contains("Description") || string.IsNullOrEmpty(Convert.ToString(definitionRow["Description"])))
                        throw new Exception("Application definition must have a description.");
                    string type;
                    if (!applicationTable.Columns.Contains("Type") || string.IsNullOrEmpty(type = Convert.ToString(definitionRow["Type"])))
                        throw new Exception("Application definition must have a type.");
                    // Values were HTML-encoded at export, so each imported value is HTML-decoded.
                    // Example: "a&amp;b" becomes "a&b".
                    string applicationType = HttpUtility.HtmlDecode(type);
                    FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
                    filterCriteria.Add(new FilterCriteria("NAME", (object)name, ComparisonOperators.Equal));
                    // Looks up an application with the same encoded name, selecting every column
                    // the row may need, including the computed NB_PARAMETERS and TYPE_DESCRIPTION.
                    DataSet existingApplications = this.GetApplications(0, 0, new string[21]
                    {
                        "ID_APPLICATION",
                        "NAME",
                        "DESCRIPTION",
                        "ID_APP_TYPE",
                        "URL",
                        "WSDL_URL",
                        "WEBMETHOD",
                        "USERNAME",
                        "PASSWORD",
                        "ENCTYPE",
                        "DISP_ORDER",
                        "DEFAULTAPP",
                        "CONTEXT_SCHEMA",
                        "CONTEXT_SCHEMA_EMBEDDED",
                        "ACTIVE",
                        "NB_PARAMETERS",
                        "TYPE_DESCRIPTION",
                        "ASSEMBLY",
                        "CLASS",
                        "TOKEN",
                        "CLIENT_ID"
                    }, (KeyedList)null, filterCriteria, "EN", false);
                    DataRow applicationRow;
                    DataSet applicationData;
                    // An existing application is reused: its id is kept, and its parameters are
                    // removed before new ones are written.
                    if (existingApplications.Tables[0].Rows.Count > 0)
                    {
                        if (!replaceIfExists)
                            throw new Exception("Application already exists in the target environment.");
                        applicationExists = true;
                        applicationId = DataAccess.GetInt32FieldValue(existingApplications.Tables[0].Rows[0], "ID_APPLICATION", -1);
                        // Removal goes through RemoveParameter, so a required parameter of an
                        // application used by an activity throws and aborts the import.
                        foreach (DataRow row in (InternalDataCollectionBase)this.GetParameters(applicationId, new string[6]
                        {
                            "NUM_PARAM",
                            "NAME",
                            "ID_DATATYPE",
                            "DIRECTION",
                            "REQUIRED",
                            "DEFAULT"
                        }, new KeyedList(), (FilterCriteriaCollection)null).Tables[0].Rows)
                            this.RemoveParameter(applicationId, DataAccess.GetInt32FieldValue(row, "NUM_PARAM", -1));
                        // When the import marks the application as default, the row is reloaded
                        // with the DEFAULT_APPLICATION table that UpdateApplicationCore will
                        // clear.
                        applicationData = isDefault ? this.GetApplication(applicationId, (string[])null, "EN", true) : existingApplications;
                        applicationRow = applicationData.Tables["APPLICATIONS"].Rows[0];
                    }
                    else
                    {
                        // A new application gets MAX + 1 for both its id and its display order, as
                        // in CreateOrUpdateApplication.
                        applicationData = this.GetEmptyApplication(isDefault);
                        applicationRow = applicationData.Tables["APPLICATIONS"].NewRow();
                        applicationId = this.GetNewApplicationIdentifier();
                        applicationRow["DISP_ORDER"] = (object)this.GetNewApplicationDisplayOrder();
                    }
                    if (applicationType.Equals("INWEBHOOK"))
                    {
                        // A missing or empty token gets a fresh Base64 GUID token. A supplied
                        // token is accepted when it equals the row's current token or is not used
                        // by another INWEBHOOK application.
                        if (!applicationTable.Columns.Contains("Token") || string.IsNullOrEmpty(Convert.ToString(definitionRow["Token"])))
                        {
                            applicationRow["TOKEN"] = (object)Convert.ToBase64String(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString()));
                        }
                        else
                        {
                            string token = HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Token"]));
                            if (token != DataAccess.GetStringFieldValue(applicationRow, "TOKEN") && this.IncomingWebhookAppTokenExists(token))
                                throw new Exception("The provided token is already associated to another INWEBHOOK application in the target environment.");
                            applicationRow["TOKEN"] = (object)token;
                        }
                    }
                    applicationRow["ID_APPLICATION"] = (object)applicationId;
                    // DEFAULTAPP is always overwritten from the import flag, so replacing an
                    // existing default without defaultApp sets it to "N".
                    applicationRow["DEFAULTAPP"] = (object)(isDefault ? "Y" : "N");
                    applicationRow["NAME"] = (object)name;
                    applicationRow["DESCRIPTION"] = (object)(applicationTable.Columns.Contains("Description") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Description"])) : (string)null);
                    applicationRow["ID_APP_TYPE"] = (object)applicationType;
                    applicationRow["ENCTYPE"] = (object)(applicationTable.Columns.Contains("Encoding") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Encoding"])) : (string)null);
                    // Webhook URLs are not imported. The exported Url for INWEBHOOK is the hook
                    // address built from the token, not a stored URL.
                    applicationRow["URL"] = (object)(!applicationType.Equals("INWEBHOOK") && applicationTable.Columns.Contains("Url") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Url"])) : (string)null);
                    applicationRow["WSDL_URL"] = (object)(applicationTable.Columns.Contains("Wsdl") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Wsdl"])) : (string)null);
                    applicationRow["CONTEXT_SCHEMA"] = (object)(applicationTable.Columns.Contains("ContextSchema") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["ContextSchema"])) : (string)null);
                    applicationRow["CONTEXT_SCHEMA_EMBEDDED"] = (object)(applicationTable.Columns.Contains("EmbeddedContextSchema") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["EmbeddedContextSchema"])) : (string)null);
                    applicationRow["USERNAME"] = (object)(applicationTable.Columns.Contains("Username") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Username"])) : (string)null);
                    // A non-empty password is encrypted with the target environment's mode and
                    // key. Otherwise PASSWORD is not assigned, and an existing row keeps its
                    // stored value.
                    if (applicationTable.Columns.Contains("Password") && !string.IsNullOrEmpty(Convert.ToString(definitionRow["Password"])))
                        applicationRow["PASSWORD"] = (object)Selnotec.Workflow.Processes.Design.ApplicationsManager.EncryptPassword(HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Password"])), applicationSecurityPasswordSymmetricEncryptionMode, applicationSecurityPasswordSymmetricEncryptionKey);
                    applicationRow["ACTIVE"] = (object)(applicationTable.Columns.Contains("Active") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Active"])) : (string)null);
                    applicationRow["ASSEMBLY"] = (object)(applicationTable.Columns.Contains("Assembly") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Assembly"])) : (string)null);
                    applicationRow["CLASS"] = (object)(applicationTable.Columns.Contains("Class") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Class"])) : (string)null);
                    applicationRow["WEBMETHOD"] = (object)(applicationTable.Columns.Contains("Method") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["Method"])) : (string)null);
                    // CLIENT_ID is kept only for NONINTERACTIVECLIENT, and every other type gets
                    // null.
                    applicationRow["CLIENT_ID"] = (object)(applicationType.Equals("NONINTERACTIVECLIENT") && applicationTable.Columns.Contains("ClientId") ? HttpUtility.HtmlDecode(Convert.ToString(definitionRow["ClientId"])) : (string)null);
                    if (!applicationExists)
                        applicationData.Tables["APPLICATIONS"].Rows.Add(applicationRow);
                    // The application row is saved before the parameters, because the parameter
                    // rows reference its id.
                    this.UpdateApplicationCore(applicationData, isDefault);
                    if (parameterTable != null && parameterTable.Rows.Count > 0)
                    {
                        // Imported parameters are numbered 1, 2, 3… in document order. They are
                        // written directly through UpdateParameterCore without the checks in
                        // AddParameter.
                        int parameterNumber = 1;
                        foreach (DataRow parameterRow in (InternalDataCollectionBase)parameterTable.Rows)
                        {
                            DataSet parameterData = this.GetEmptyParameter();
                            DataRow newParameterRow = parameterData.Tables["APPLICATION_PARAMETERS"].NewRow();
                            newParameterRow["ID_APPLICATION"] = (object)applicationId;
                            newParameterRow["NUM_PARAM"] = (object)parameterNumber;
                            newParameterRow["NAME"] = (object)(parameterTable.Columns.Contains("Name") ? Helper.EncodeName(Convert.ToString(parameterRow["Name"]), true, (KeyedList)null, restrictNamesToAnsi) : (string)null);
                            newParameterRow["DESCRIPTION"] = (object)(parameterTable.Columns.Contains("Description") ? HttpUtility.HtmlDecode(Convert.ToString(parameterRow["Description"])) : (string)null);
                            newParameterRow["ID_DATATYPE"] = (object)(parameterTable.Columns.Contains("DataType") ? HttpUtility.HtmlDecode(Convert.ToString(parameterRow["DataType"])) : (string)null);
                            newParameterRow["DIRECTION"] = (object)(parameterTable.Columns.Contains("Direction") ? HttpUtility.HtmlDecode(Convert.ToString(parameterRow["Direction"])) : (string)null);
                            newParameterRow["DEFAULT"] = (object)(parameterTable.Columns.Contains("Default") ? HttpUtility.HtmlDecode(Convert.ToString(parameterRow["Default"])) : (string)null);
                            newParameterRow["REQUIRED"] = (object)(parameterTable.Columns.Contains("Required") ? HttpUtility.HtmlDecode(Convert.ToString(parameterRow["Required"])) : (string)null);
                            parameterData.Tables["APPLICATION_PARAMETERS"].Rows.Add(newParameterRow);
                            this.UpdateParameterCore(parameterData);
                            ++parameterNumber;
                        }
                    }
                }
                else
                {
                    throw new Exception("Invalid application definition.");
                }
            }
            catch
            {
                this.myDataAccess.RollbackTransaction();
                throw;
            }
            if (ownsTransaction)
                this.myDataAccess.CommitTransaction();
            // The result carries only "applicationId", either the reused id of the replaced
            // application or the newly assigned one.
            result[(object)"applicationId"] = (object)applicationId;
            return result;
        }

        /// <summary>
        /// Renumbers DISP_ORDER over WFAPPLICATION in sortColumns order, then moves the given
        /// application by moveAction. The renumbering comes first so the move starts from a
        /// consistent sequence.
        /// </summary>
        public void MoveApplicationDisplayOrder(int identifier, RowMoveAction moveAction, KeyedList sortColumns)
        {
            this.myDataAccess.ReOrderColumn("DISP_ORDER", new string[1] { "ID_APPLICATION" }, "WFAPPLICATION", (FilterCriteriaCollection)null, sortColumns);
            this.myDataAccess.MoveRow(identifier, moveAction, "DISP_ORDER", new string[1] { "ID_APPLICATION" }, "WFAPPLICATION", sortColumns);
        }

        /// <summary>
        /// Recomputes DISP_ORDER across all applications sorted by their current DISP_ORDER
        /// ascending. DeleteApplication calls it after removing a row.
        /// </summary>
        public void ReOrderApplications()
            => this.myDataAccess.ReOrderColumn("DISP_ORDER", new string[1] { "ID_APPLICATION" }, "WFAPPLICATION", (FilterCriteriaCollection)null, new KeyedList() { { (object)"DISP_ORDER", (object)"ASC" } });

        /// <summary>
        /// Public update entry point. Only keys present in inputFields change the stored row, as
        /// described in CreateOrUpdateApplication.
        /// </summary>
        public int UpdateApplication(
          int applicationId,
          Hashtable inputFields,
          bool restrictNamesToAnsi,
          string passwordSymmetricEncryptionMode,
          string passwordSymmetricEncryptionKey,
          string applicationDataPath)
            => this.CreateOrUpdateApplication(true, applicationId, inputFields, restrictNamesToAnsi, passwordSymmetricEncryptionMode, passwordSymmetricEncryptionKey, applicationDataPath);

        /// <summary>
        /// Saves the APPLICATIONS table, and optionally DEFAULT_APPLICATION, through adapters built
        /// from the same column list. Both tables are written by one ExecuteUpdates call.
        /// </summary>
        public void UpdateApplicationCore(DataSet updatedData, bool includeDefaultApplication)
        {
            KeyedList adapters = new KeyedList();
            bool ownsTransaction = !this.myDataAccess.IsActiveTransaction;
            if (ownsTransaction)
                this.myDataAccess.BeginTransaction();
            try
            {
                string query;
                if (includeDefaultApplication)
                {
                    // Every DEFAULT_APPLICATION row has DEFAULTAPP set to null here, even if the
                    // caller already cleared it. Without this table in updatedData,
                    // includeDefaultApplication true fails at this lookup.
                    foreach (DataRow row in (InternalDataCollectionBase)updatedData.Tables["DEFAULT_APPLICATION"].Rows)
                        row["DEFAULTAPP"] = (object)DBNull.Value;
                    query = "SELECT ID_APPLICATION, NAME, DESCRIPTION, ID_APP_TYPE, ENCTYPE, URL, WSDL_URL, WEBMETHOD, CONTEXT_SCHEMA, CONTEXT_SCHEMA_EMBEDDED, USERNAME, PASSWORD, DEFAULTAPP, DISP_ORDER, ACTIVE, ASSEMBLY, CLASS, TOKEN, CLIENT_ID FROM WFAPPLICATION WHERE ID_APPLICATION=@ID_APPLICATION";
                    adapters.Add((object)"DEFAULT_APPLICATION", (object)this.myDataAccess.CreateAdapter(query, true));
                }
                query = "SELECT ID_APPLICATION, NAME, DESCRIPTION, ID_APP_TYPE, ENCTYPE, URL, WSDL_URL, WEBMETHOD, CONTEXT_SCHEMA, CONTEXT_SCHEMA_EMBEDDED, USERNAME, PASSWORD, DEFAULTAPP, DISP_ORDER, ACTIVE, ASSEMBLY, CLASS, TOKEN, CLIENT_ID FROM WFAPPLICATION WHERE ID_APPLICATION=@ID_APPLICATION";
                // The KeyedList keys name the DataSet tables each adapter updates, so the table
                // names must match those produced by GetApplications.
                adapters.Add((object)"APPLICATIONS", (object)this.myDataAccess.CreateAdapter(query, true));
                this.myDataAccess.ExecuteUpdates(adapters, updatedData);
                if (ownsTransaction)
                    this.myDataAccess.CommitTransaction();
            }
            catch
            {
                if (ownsTransaction)
                    this.myDataAccess.RollbackTransaction();
                throw;
            }
            finally
            {
                // Every adapter created is disposed. If CreateAdapter throws partway, only those
                // already added are disposed.
                foreach (DbDataAdapter adapter in adapters.Values)
                    adapter.Dispose();
            }
        }

        /// <summary>
        /// Convenience overload that packs values into the Hashtable form. It is used when
        /// generating parameters from a method signature.
        /// </summary>
        private void AddParameter(
          int applicationId,
          string name,
          string description,
          string dataType,
          string direction,
          bool isDefault,
          bool isRequired,
          bool restrictNamesToAnsi)
        {
            Hashtable inputFields = new Hashtable()
            {
                { (object)"name", (object)name },
                { (object)"description", (object)description },
                { (object)"dataType", (object)dataType },
                { (object)"direction", (object)direction },
                { (object)"isDefault", (object)isDefault },
                { (object)"isRequired", (object)isRequired }
            };
            this.AddParameter(applicationId, inputFields, restrictNamesToAnsi);
        }

        /// <summary>
        /// Validates and inserts one parameter, returning its new number. Name, description, data
        /// type and direction are required, and data type and direction must exist.
        /// </summary>
        public int AddParameter(int applicationId, Hashtable inputFields, bool restrictNamesToAnsi)
        {
            if (!this.ApplicationExists(applicationId))
                throw new ArgumentException("The application does not exist.");
            if (!inputFields.Contains((object)"name") || string.IsNullOrEmpty((string)inputFields[(object)"name"]))
                throw new ArgumentException("A parameter name is required.");
            // The name is encoded before the duplicate check, so uniqueness applies to the stored
            // form.
            string name = Helper.EncodeName((string)inputFields[(object)"name"], true, (KeyedList)null, restrictNamesToAnsi);
            if (this.ParameterExists(applicationId, name))
                throw new ArgumentException("The parameter name already exists.");
            if (!inputFields.Contains((object)"description") || string.IsNullOrEmpty((string)inputFields[(object)"description"]))
                throw new ArgumentException("A parameter description is required.");
            string description = (string)inputFields[(object)"description"];
            if (!inputFields.Contains((object)"dataType") || string.IsNullOrEmpty((string)inputFields[(object)"dataType"]))
                throw new ArgumentException("A parameter data type is required.");
            string dataType = (string)inputFields[(object)"dataType"];
            // Data types are checked against WFDATATYPE by id.
            if (!this.DataTypeExists(dataType))
                throw new ArgumentException("The parameter data type is not valid.");
            if (!inputFields.Contains((object)"direction") || string.IsNullOrEmpty((string)inputFields[(object)"direction"]))
                throw new ArgumentException("A parameter direction is required.");
            string direction = (string)inputFields[(object)"direction"];
            // Direction must be a name of ActivityParameterDirection with exact case.
            if (!Selnotec.Workflow.Processes.Design.ApplicationsManager.ParameterDirectionExists(direction))
                throw new ArgumentException("The parameter direction is not valid.");
            bool isDefault = inputFields.Contains((object)"isDefault") && (bool)inputFields[(object)"isDefault"];
            bool isRequired = inputFields.Contains((object)"isRequired") && (bool)inputFields[(object)"isRequired"];
            // A required parameter cannot be added once any activity uses the application,
            // matching the rule in CanRemoveParameter.
            if (isRequired && this.IsApplicationAssociatedToAProcessActivity(applicationId))
                throw new ArgumentException("The application parameter cannot be added.");
            DataSet parameterData = this.GetEmptyParameter();
            // The number is MAX + 1 for this application, so gaps left by removals are not reused.
            int parameterNumber = this.GetNewParameterNumber(applicationId);
            DataRow row = parameterData.Tables["APPLICATION_PARAMETERS"].NewRow();
            row["NUM_PARAM"] = (object)parameterNumber;
            row["ID_APPLICATION"] = (object)applicationId;
            row["NAME"] = (object)name;
            row["DESCRIPTION"] = (object)description;
            row["ID_DATATYPE"] = (object)dataType;
            row["DIRECTION"] = (object)direction;
            // Booleans are stored as "Y"/"N", the values IsParameterRequired compares against.
            row["DEFAULT"] = (object)(isDefault ? "Y" : "N");
            row["REQUIRED"] = (object)(isRequired ? "Y" : "N");
            parameterData.Tables["APPLICATION_PARAMETERS"].Rows.Add(row);
            this.UpdateParameterCore(parameterData);
            return parameterNumber;
        }

        /// <summary>
        /// Public removal. It is refused when CanRemoveParameter returns false, and throws for an
        /// unknown application or number.
        /// </summary>
        public void RemoveParameter(int applicationId, int parameterNumber)
        {
            if (!this.CanRemoveParameter(applicationId, parameterNumber))
                throw new ArgumentException("The application parameter cannot be removed.");
            this.RemoveParameterCore(applicationId, parameterNumber);
        }

        /// <summary>
        /// Deletes one parameter row through a delete adapter, under the same transaction ownership
        /// rule as DeleteApplicationCore.
        /// </summary>
        public void RemoveParameterCore(int applicationId, int parameterNumber)
        {
            DbDataAdapter deleteAdapter = (DbDataAdapter)null;
            DataSet dataSet = (DataSet)null;
            bool ownsTransaction = !this.myDataAccess.IsActiveTransaction;
            if (ownsTransaction)
                this.myDataAccess.BeginTransaction();
            try
            {
                string deleteCommandText = "DELETE FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION=@ID_APPLICATION AND NUM_PARAM = @NUM_PARAM";
                deleteAdapter = this.myDataAccess.CreateDeleteAdapter(deleteCommandText);
                // GetParameter throws for an unknown number, so the row-count test below always
                // finds a row.
                dataSet = this.GetParameter(applicationId, parameterNumber, new string[2]
                {
                    "ID_APPLICATION",
                    "NUM_PARAM"
                });
                if (dataSet.Tables[0].Rows.Count > 0)
                    dataSet.Tables[0].Rows[0].Delete();
                this.myDataAccess.ExecuteUpdates(deleteAdapter, dataSet, "APPLICATION_PARAMETERS");
                if (ownsTransaction)
                    this.myDataAccess.CommitTransaction();
            }
            catch
            {
                if (ownsTransaction)
                    this.myDataAccess.RollbackTransaction();
                throw;
            }
            finally
            {
                deleteAdapter?.Dispose();
                dataSet?.Dispose();
            }
        }

        /// <summary>
        /// Removes every parameter of the application one by one through RemoveParameter, so each
        /// removal is subject to CanRemoveParameter.
        /// </summary>
        private void RemoveParameters(int applicationId)
        {
            foreach (DataRow row in (InternalDataCollectionBase)this.GetParameters(applicationId, (string[])null, (KeyedList)null, (FilterCriteriaCollection)null).Tables[0].Rows)
                this.RemoveParameter(applicationId, DataAccess.GetInt32FieldValue(row, "NUM_PARAM", -1));
        }

        /// <summary>
        /// Inserts or updates the rows of the APPLICATION_PARAMETERS table through an adapter keyed
        /// on application id and parameter number.
        /// </summary>
        public void UpdateParameterCore(DataSet updatedData)
        {
            DbDataAdapter adapter = (DbDataAdapter)null;
            bool ownsTransaction = !this.myDataAccess.IsActiveTransaction;
            if (ownsTransaction)
                this.myDataAccess.BeginTransaction();
            try
            {
                // DEFAULT is a reserved word, so it is enclosed using the database's quoting
                // before being placed in the column list.
                string query = "SELECT ID_APPLICATION, NUM_PARAM, NAME, DESCRIPTION, ID_DATATYPE, DIRECTION, " + this.myDataAccess.DbmsNativeSql.EncloseReservedKeyword("DEFAULT") + ", REQUIRED FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION= @ID_APPLICATION AND NUM_PARAM = @NUM_PARAM";
                adapter = this.myDataAccess.CreateAdapter(query, true);
                this.myDataAccess.ExecuteUpdates(adapter, updatedData, "APPLICATION_PARAMETERS");
                if (ownsTransaction)
                    this.myDataAccess.CommitTransaction();
            }
            catch
            {
                if (ownsTransaction)
                    this.myDataAccess.RollbackTransaction();
                throw;
            }
            finally
            {
                adapter?.Dispose();
            }
        }

        /// <summary>
        /// Accepted ENCTYPE values, compared with exact, case-sensitive list membership.
        /// </summary>
        private readonly IList<string> contentTypes = (IList<string>)new List<string>()
    {
      "application/json",
      "application/x-www-form-urlencoded",
      "multipart/form-data",
      "application/xml; charset=UTF-8",
      "application/xml"
    };
        /// <summary>
        /// Accepted CONTEXT_SCHEMA values, also matched exactly.
        /// </summary>
        private readonly IList<string> contextFormats = (IList<string>)new List<string>()
    {
      "JSON",
      "WFCONTEXT"
    };
        /// <summary>
        /// Application names that cannot be updated, and that CanDeleteApplication refuses to
        /// delete unless they are INWEBHOOK or NONINTERACTIVECLIENT types.
        /// </summary>
        public readonly IList<string> BuiltInApplications = (IList<string>)new List<string>()
    {
      "EFORMASPX",
      "GETUSERSFROMDIR",
      "XMLTODATABASE",
      "XMLTRANS",
      "RAISEEXCEPTION",
      "UPDATEPROCESSDATA",
      "COMPLETEACTION",
      "CANCELREQUEST",
      "GETPROCESSDATA",
      "GETFORMDATA",
      "STARTPROCESS",
      "MERGEFORM",
      "COPYDATA",
      "SENDMESSAGE",
      "SENDHTTPPOST",
      "SENDHTTPPOST",
      "RESTAPICLIENT",
      "EXECSQL",
      "JSONTODATA",
      "DOCUSIGNSEND",
      "DOCUSIGNCHECK",
      "ADOBESIGNSEND",
      "ADOBESIGNCHECK",
      "DOCAPOSTESEND",
      "DOCAPOSTECHECK"
    };
        /// <summary>
        /// Subfolder, under the application data path, where proxy .wsdl, .cs and .dll files are
        /// written and deleted.
        /// </summary>
        private const string WebServiceProxyPath = "\\Ws\\Proxies";
        private const string WebserviceProxyName = "WebService";

        /// <summary>
        /// Creates a private DataAccess, so transactions begin and end inside each write method.
        /// </summary>
        public ApplicationsManager(string providerName, string connectionString)
          => this.myDataAccess = new DataAccess(providerName, connectionString);

        /// <summary>
        /// Shares the caller's DataAccess, so an outer transaction is joined and left for the
        /// caller to commit or roll back.
        /// </summary>
        public ApplicationsManager(DataAccess parentDataAccess) => this.myDataAccess = parentDataAccess;

        /// <summary>
        /// True when any application has exactly this name, with no exclusion.
        /// </summary>
        public bool ApplicationExists(string applicationName)
        {
            string query = "SELECT COUNT(ID_APPLICATION) FROM WFAPPLICATION WHERE NAME=@NAME";
            Hashtable parameters = new Hashtable() { { (object)"@NAME", (object)applicationName } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) != 0;
        }

        /// <summary>
        /// On update, the application's own row is excluded so it can keep its name. On create, any
        /// match counts.
        /// </summary>
        public bool ApplicationNameExists(string applicationName, int applicationId, bool isUpdateMode)
        {
            string query = "SELECT COUNT(ID_APPLICATION) FROM WFAPPLICATION WHERE NAME=@NAME";
            Hashtable parameters = new Hashtable() { { (object)"@NAME", (object)applicationName } };
            if (isUpdateMode)
            {
                query += " AND ID_APPLICATION <> @ID_APPLICATION";
                parameters.Add((object)"@ID_APPLICATION", (object)applicationId);
            }
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) != 0;
        }

        /// <summary>
        /// Existence test by id. AddParameter and CanRemoveParameter use it as a precondition.
        /// </summary>
        public bool ApplicationExists(int applicationId)
        {
            string query = "SELECT COUNT(ID_APPLICATION) FROM WFAPPLICATION WHERE ID_APPLICATION=@ID_APPLICATION";
            Hashtable parameters = new Hashtable() { { (object)"@ID_APPLICATION", (object)applicationId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) != 0;
        }

        /// <summary>
        /// Suggests a free name made of the prefix plus a number one above the highest numeric
        /// suffix found.
        /// </summary>
        public string BuildApplicationName(string suggestedName)
        {
            string query = "SELECT NAME FROM WFAPPLICATION WHERE NAME LIKE @APPLICATION_NAME";
            Hashtable parameters = new Hashtable() { { (object)"@APPLICATION_NAME", (object)(suggestedName + "%") } };
            DataSet dataSet = this.myDataAccess.ExecuteQuery(query, parameters, "WFAPPLICATION");
            int number = 1;
            if (dataSet.Tables["WFAPPLICATION"].Rows.Count <= 0)
                return suggestedName + number.ToString();
            foreach (DataRow row in (InternalDataCollectionBase)dataSet.Tables["WFAPPLICATION"].Rows)
            {
                // Example with prefix "APP" and existing names "APP", "APP3" and "APPX". "" and
                // "X" fail to parse and count as 0, giving 1. "3" gives 4. The result is "APP4".
                // With no matching names it returns "APP1".
                int nextNumber = (int.TryParse(DataAccess.GetStringFieldValue(row, "NAME").Replace(suggestedName, ""), out int suffix) ? suffix : 0) + 1;
                if (nextNumber > number)
                    number = nextNumber;
            }
            return suggestedName + number.ToString();
        }

        /// <summary>
        /// GetApplication throws for an unknown id, so this never returns false for a missing
        /// application.
        /// </summary>
        public bool CanDeleteApplication(int applicationId)
        {
            DataRow row = this.GetApplication(applicationId, (string[])null, (string)null).Tables[0].Rows[0];
            string applicationType = DataAccess.GetStringFieldValue(row, "ID_APP_TYPE");
            // Webhook and non-interactive client applications can be deleted exactly when ACTIVE
            // is not "Y". The built-in and activity checks are skipped for them.
            if (applicationType == "INWEBHOOK" || applicationType == "NONINTERACTIVECLIENT")
                return DataAccess.GetStringFieldValue(row, "ACTIVE") != "Y";
            return !this.BuiltInApplications.Contains(DataAccess.GetStringFieldValue(row, "NAME"))
                && !this.IsApplicationAssociatedToAProcessActivity(applicationId);
        }

        /// <summary>
        /// Counts applications, and BuildFilterCriterias prefixes its conditions with WHERE because
        /// the base query has none.
        /// </summary>
        public int CountApplications(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string query = "SELECT COUNT(ID_APPLICATION) FROM WFAPPLICATION";
            string filteredQuery = query + this.myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(filteredQuery, parameters), 0);
        }

        /// <summary>
        /// Builds the export XML: an Application root with a structure revision, a product version
        /// and a UTC creation timestamp. Child elements follow the info keys, then an optional
        /// Parameters list. When filterFields holds XML, only elements whose Application/... path
        /// appears in it are written.
        /// </summary>
        private static XmlDocument CreateApplicationXml(
          Hashtable info,
          DataSet parameters,
          string filterFields)
        {
            XmlDocument filterDocument = (XmlDocument)null;
            XmlDocument document = new XmlDocument();
            Hashtable appVerInfo = Helper.GetAppVerInfo();
            // The version string joins three values with dots. Example: 9, 2 and 5 give "9.2.5",
            // and a missing part leaves an empty segment.
            string version = appVerInfo[(object)"majorVersion"]?.ToString() + "." + appVerInfo[(object)"minorVersion"]?.ToString() + "." + appVerInfo[(object)"wfgBuild"]?.ToString();
            if (!string.IsNullOrEmpty(filterFields))
            {
                filterDocument = new XmlDocument();
                filterDocument.LoadXml(filterFields);
            }
            XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", "UTF-8", (string)null);
            document.InsertBefore((XmlNode)declaration, (XmlNode)document.DocumentElement);
            XmlNode element = document.CreateElement("Application");
            // The attribute name is written exactly as spelled here. Consumers reading it must use
            // the same spelling.
            XmlAttribute attribute = document.CreateAttribute("xmlStructureRevisision");
            attribute.InnerText = "1.0";
            if (element.Attributes != null)
            {
                element.Attributes.Append(attribute);
                attribute = document.CreateAttribute("wfgVersion");
                attribute.InnerText = version;
                element.Attributes.Append(attribute);
                attribute = document.CreateAttribute("createdUtc");
                attribute.InnerText = DateTime.UtcNow.ToString((IFormatProvider)CultureInfo.InvariantCulture);
                element.Attributes.Append(attribute);
            }
            XmlNode root = document.AppendChild(element);
            // Name, Description and Type are written whenever the filter allows, even when the
            // info value is null, which then gives empty text. The later elements are written only
            // when their info value is non-null.
            if (filterDocument == null || filterDocument.SelectSingleNode("Application/Name") != null)
            {
                element = document.CreateElement("Name");
                // Values are HTML-encoded before InnerText adds XML escaping. ImportApplication
                // HTML-decodes after parsing to reverse the first encoding.
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Name"]));
                root.AppendChild(element);
            }
            if (filterDocument == null || filterDocument.SelectSingleNode("Application/Description") != null)
            {
                element = document.CreateElement("Description");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Description"]));
                root.AppendChild(element);
            }
            if (filterDocument == null || filterDocument.SelectSingleNode("Application/Type") != null)
            {
                element = document.CreateElement("Type");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"TypeId"]));
                root.AppendChild(element);
            }
            if (info[(object)"Encoding"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Encoding") != null))
            {
                element = document.CreateElement("Encoding");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Encoding"]));
                root.AppendChild(element);
            }
            if (info[(object)"Url"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Url") != null))
            {
                element = document.CreateElement("Url");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Url"]));
                root.AppendChild(element);
            }
            if (info[(object)"WSDL"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Wsdl") != null))
            {
                element = document.CreateElement("Wsdl");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"WSDL"]));
                root.AppendChild(element);
            }
            if (info[(object)"WebMethod"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Method") != null))
            {
                element = document.CreateElement("Method");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"WebMethod"]));
                root.AppendChild(element);
            }
            if (info[(object)"Username"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Username") != null))
            {
                element = document.CreateElement("Username");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Username"]));
                root.AppendChild(element);
            }
            if (info[(object)"Password"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Password") != null))
            {
                element = document.CreateElement("Password");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Password"]));
                root.AppendChild(element);
            }
            if (info[(object)"Active"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Active") != null))
            {
                element = document.CreateElement("Active");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Active"]));
                root.AppendChild(element);
            }
            if (info[(object)"AssemblyFullNameOrPath"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Assembly") != null))
            {
                element = document.CreateElement("Assembly");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"AssemblyFullNameOrPath"]));
                root.AppendChild(element);
            }
            if (info[(object)"ClassFullName"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Class") != null))
            {
                element = document.CreateElement("Class");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"ClassFullName"]));
                root.AppendChild(element);
            }
            if (info[(object)"XmlSchema"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/ContextSchema") != null))
            {
                element = document.CreateElement("ContextSchema");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"XmlSchema"]));
                root.AppendChild(element);
            }
            if (info[(object)"EmbeddedSchema"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/EmbeddedContextSchema") != null))
            {
                element = document.CreateElement("EmbeddedContextSchema");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"EmbeddedSchema"]));
                root.AppendChild(element);
            }
            if (info[(object)"Token"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/Token") != null))
            {
                element = document.CreateElement("Token");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"Token"]));
                root.AppendChild(element);
            }
            if (info[(object)"ClientId"] != null && (filterDocument == null || filterDocument.SelectSingleNode("Application/ClientId") != null))
            {
                element = document.CreateElement("ClientId");
                element.InnerText = HttpUtility.HtmlEncode(Convert.ToString(info[(object)"ClientId"]));
                root.AppendChild(element);
            }
            // Parameters are omitted when there are none or the filter leaves out
            // Application/Parameters. In both cases the document ends after the application
            // fields.
            if (parameters == null || parameters.Tables[0].Rows.Count <= 0 || filterDocument != null && filterDocument.SelectSingleNode("Application/Parameters") == null)
                return document;
            XmlNode parametersNode = document.CreateElement("Parameters");
            root.AppendChild(parametersNode);
            // Each parameter row becomes a Parameter element holding six children, the columns
            // ImportApplication reads back.
            foreach (DataRow row in (InternalDataCollectionBase)parameters.Tables[0].Rows)
            {
                XmlNode parameterNode = document.CreateElement("Parameter");
                parametersNode.AppendChild(parameterNode);
                element = document.CreateElement("Name");
                element.InnerText = HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "NAME"));
                parameterNode.AppendChild(element);
                element = document.CreateElement("Description");
                element.InnerText = HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "DESCRIPTION"));
                parameterNode.AppendChild(element);
                element = document.CreateElement("DataType");
                element.InnerText = HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "ID_DATATYPE"));
                parameterNode.AppendChild(element);
                element = document.CreateElement("Direction");
                element.InnerText = HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "DIRECTION"));
                parameterNode.AppendChild(element);
                element = document.CreateElement("Required");
                element.InnerText = HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "REQUIRED"));
                parameterNode.AppendChild(element);
                element = document.CreateElement("Default");
                element.InnerText = HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "DEFAULT"));
                parameterNode.AppendChild(element);
            }
            return document;
        }

        /// <summary>
        /// Exports one application, found by id when the id is positive and by name otherwise, as
        /// indented XML under "applicationDefinition". Throws when neither is given or no
        /// application matches.
        /// </summary>
        public Hashtable ExportApplication(
          Hashtable applicationProperties,
          string applicationUrl,
          string applicationSecurityPasswordSymmetricEncryptionMode,
          string applicationSecurityPasswordSymmetricEncryptionKey)
        {
            int applicationId = Convert.ToInt32(applicationProperties[(object)"applicationId"]);
            string applicationName = Convert.ToString(applicationProperties[(object)"applicationName"]);
            string uiFilterFields = Convert.ToString(applicationProperties[(object)"filterFields"]);
            string[] selectedColumns = new string[21]
            {
        "ID_APPLICATION",
        "NAME",
        "DESCRIPTION",
        "ID_APP_TYPE",
        "URL",
        "WSDL_URL",
        "WEBMETHOD",
        "USERNAME",
        "PASSWORD",
        "ENCTYPE",
        "DISP_ORDER",
        "DEFAULTAPP",
        "CONTEXT_SCHEMA",
        "CONTEXT_SCHEMA_EMBEDDED",
        "ACTIVE",
        "NB_PARAMETERS",
        "TYPE_DESCRIPTION",
        "ASSEMBLY",
        "CLASS",
        "TOKEN",
        "CLIENT_ID"
            };
            DataSet applications;
            if (applicationId > 0)
            {
                // GetApplication throws ArgumentException itself for an unknown id, before the
                // "not found" check below.
                applications = this.GetApplication(applicationId, selectedColumns, "EN", false);
            }
            else
            {
                if (string.IsNullOrEmpty(applicationName))
                    throw new Exception("Application id or application name is missing.");
                FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
                filterCriteria.Add(new FilterCriteria("NAME", (object)applicationName, ComparisonOperators.Equal));
                applications = this.GetApplications(0, 0, selectedColumns, (KeyedList)null, filterCriteria, "EN", false);
            }
            DataSet parameters = (DataSet)null;
            Hashtable info = new Hashtable();
            Hashtable applicationDefinition = new Hashtable();
            if (applications.Tables[0].Rows.Count > 0)
            {
                DataRow row = applications.Tables[0].Rows[0];
                string url;
                // For INWEBHOOK the exported Url is the hook address built from applicationUrl
                // plus "/hooks/" plus the token, not the stored URL column.
                if (DataAccess.GetStringFieldValue(row["ID_APP_TYPE"]).Equals("INWEBHOOK"))
                    url = applicationUrl + "/hooks/" + DataAccess.GetStringFieldValue(row["TOKEN"]);
                else
                    url = DataAccess.GetStringFieldValue(row["URL"]);
                applicationId = DataAccess.GetInt32FieldValue(row, "ID_APPLICATION", -1);
                int parameterCount = DataAccess.GetInt32FieldValue(row, "NB_PARAMETERS", 0);
                info[(object)"Name"] = (object)DataAccess.GetStringFieldValue(row, "NAME");
                info[(object)"Description"] = (object)DataAccess.GetStringFieldValue(row, "DESCRIPTION");
                info[(object)"TypeId"] = (object)DataAccess.GetStringFieldValue(row, "ID_APP_TYPE");
                info[(object)"Url"] = (object)url;
                info[(object)"WSDL"] = (object)DataAccess.GetStringFieldValue(row, "WSDL_URL");
                info[(object)"AssemblyFullNameOrPath"] = (object)DataAccess.GetStringFieldValue(row, "ASSEMBLY");
                info[(object)"ClassFullName"] = (object)DataAccess.GetStringFieldValue(row, "CLASS");
                info[(object)"WebMethod"] = (object)DataAccess.GetStringFieldValue(row, "WEBMETHOD");
                info[(object)"Username"] = (object)DataAccess.GetStringFieldValue(row, "USERNAME");
                // A stored password is decrypted with this environment's mode and key before
                // export, so the XML carries the plain value and ImportApplication re-encrypts it.
                if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "PASSWORD")))
                {
                    if (applicationSecurityPasswordSymmetricEncryptionMode == "AES")
                        info[(object)"Password"] = (object)CryptographyHelper.DecryptAes(DataAccess.GetStringFieldValue(row, "PASSWORD"), applicationSecurityPasswordSymmetricEncryptionKey);
                    else if (string.IsNullOrEmpty(applicationSecurityPasswordSymmetricEncryptionKey))
                        info[(object)"Password"] = (object)CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(row, "PASSWORD"));
                    else
                        info[(object)"Password"] = (object)CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(row, "PASSWORD"), applicationSecurityPasswordSymmetricEncryptionKey);
                }
                info[(object)"Encoding"] = (object)DataAccess.GetStringFieldValue(row, "ENCTYPE");
                info[(object)"Active"] = (object)DataAccess.GetStringFieldValue(row, "ACTIVE");
                info[(object)"XmlSchema"] = (object)DataAccess.GetStringFieldValue(row, "CONTEXT_SCHEMA");
                info[(object)"EmbeddedSchema"] = (object)DataAccess.GetStringFieldValue(row, "CONTEXT_SCHEMA_EMBEDDED");
                // ClientId and Token are added to info only for their own types. Otherwise the key
                // stays absent and the element is not written.
                if (DataAccess.GetStringFieldValue(row, "ID_APP_TYPE").Equals("NONINTERACTIVECLIENT"))
                    info[(object)"ClientId"] = (object)DataAccess.GetStringFieldValue(row, "CLIENT_ID");
                if (DataAccess.GetStringFieldValue(row, "ID_APP_TYPE").Equals("INWEBHOOK"))
                    info[(object)"Token"] = (object)DataAccess.GetStringFieldValue(row, "TOKEN");
                // Parameters are loaded only when the computed NB_PARAMETERS count is positive.
                if (parameterCount > 0)
                    parameters = this.GetParameters(applicationId, new string[6]
                    {
            "NAME",
            "DESCRIPTION",
            "ID_DATATYPE",
            "DIRECTION",
            "REQUIRED",
            "DEFAULT"
                    }, (KeyedList)null, (FilterCriteriaCollection)null);
                XmlDocument applicationXml = Selnotec.Workflow.Processes.Design.ApplicationsManager.CreateApplicationXml(info, parameters, uiFilterFields);
                applicationDefinition["applicationDefinition"] = (object)Helper.GetIndentedXmlString(applicationXml);
                return applicationDefinition;
            }
            throw new Exception("Application was not found.");
        }

        /// <summary>
        /// Filters on ID_APPLICATION = -1 to get an APPLICATIONS table with the full schema and no
        /// rows. Optionally it adds every application as DEFAULT_APPLICATION, since all ids differ
        /// from -1.
        /// </summary>
        public DataSet GetEmptyApplication(bool includesDefaultApplication)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("ID_APPLICATION", (object)-1, ComparisonOperators.Equal));
            return this.GetApplications(0, 0, (string[])null, (KeyedList)null, filterCriteria, (string)null, includesDefaultApplication);
        }

        public DataSet GetEmptyApplication() => this.GetEmptyApplication(false);

        /// <summary>
        /// Reads one application by id and throws ArgumentException when no row matches. With
        /// includeDefaultApplication, every other application is loaded too.
        /// </summary>
        public DataSet GetApplication(
          int applicationId,
          string[] selectedColumns,
          string userLanguageCode,
          bool includeDefaultApplication)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("ID_APPLICATION", (object)applicationId, ComparisonOperators.Equal));
            DataSet applications = this.GetApplications(0, 0, selectedColumns, (KeyedList)null, filterCriteria, userLanguageCode, includeDefaultApplication);
            return applications.Tables[0].Rows.Count != 0 ? applications : throw new ArgumentException("The application does not exist.");
        }

        /// <summary>
        /// Lookup by exact name. It never loads DEFAULT_APPLICATION, because that path reads an
        /// ID_APPLICATION filter.
        /// </summary>
        public DataSet GetApplication(
          string applicationName,
          string[] selectedColumns,
          string userLanguageCode)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("NAME", (object)applicationName, ComparisonOperators.Equal));
            DataSet applications = this.GetApplications(0, 0, selectedColumns, (KeyedList)null, filterCriteria, userLanguageCode, false);
            return applications.Tables[0].Rows.Count != 0 ? applications : throw new ArgumentException("The application does not exist.");
        }

        public DataSet GetApplication(
          int applicationId,
          string[] selectedColumns,
          string userLanguageCode)
            => this.GetApplication(applicationId, selectedColumns, userLanguageCode, false);

        /// <summary>
        /// Central query for applications. It builds the column list, with computed columns on
        /// request, adds filters and sort, and runs the query into the APPLICATIONS table.
        /// </summary>
        public DataSet GetApplications(
          int pageNumber,
          int pageSize,
          string[] selectedColumns,
          KeyedList sortColumns,
          FilterCriteriaCollection filterCriteria,
          string userLanguageCode,
          bool includeDefaultApplication)
        {
            Hashtable parameters = new Hashtable();
            // Only "FR" selects the French type description. Every other code, including null,
            // selects English.
            string languageCode = userLanguageCode == "FR" ? "FR" : "EN";
            string columns;
            if (selectedColumns == null)
            {
                columns = "*";
            }
            else
            {
                Hashtable columnsTable = new Hashtable();
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        // Computed columns are passed as correlated subqueries keyed by their
                        // alias. Plain columns carry a null value. Example: NB_PARAMETERS counts
                        // this application's WFAPPLICATION_PARAM rows.
                        case "NB_PARAMETERS":
                            columnsTable.Add((object)column, (object)"(SELECT COUNT(ID_APPLICATION) FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION=WFAPPLICATION.ID_APPLICATION)");
                            continue;
                        case "NB_UTILIZATION":
                            columnsTable.Add((object)column, (object)"(SELECT COUNT(ID_APPLICATION)  FROM WFACTIVITY  WHERE ID_APPLICATION=WFAPPLICATION.ID_APPLICATION)");
                            continue;
                        case "TYPE_DESCRIPTION":
                            // The language code is limited to FR or EN above before being
                            // concatenated into the column name.
                            columnsTable.Add((object)column, (object)("(SELECT DESCRIPTION_" + languageCode + "  FROM WFAPPLICATION_TYPE  WHERE ID_APP_TYPE=WFAPPLICATION.ID_APP_TYPE)"));
                            continue;
                        default:
                            columnsTable.Add((object)column, (object)null);
                            continue;
                    }
                }
                columns = this.myDataAccess.BuildSelectStatement((IDictionary)columnsTable);
            }
            string query = "SELECT " + columns + " FROM WFAPPLICATION";
            string filteredQuery = query + this.myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            if (sortColumns != null)
                filteredQuery += this.myDataAccess.BuildOrderByStatement(sortColumns);
            DataSet applications = this.myDataAccess.ExecuteQuery(filteredQuery, parameters, "APPLICATIONS", pageNumber, pageSize);
            // Without the default-application option the DataSet has the single APPLICATIONS
            // table.
            if (!includeDefaultApplication)
                return applications;
            // DEFAULT_APPLICATION gets every application except the filtered id, using the same
            // columns. The id comes from the caller's ID_APPLICATION filter, which GetApplication
            // and GetEmptyApplication both supply.
            string defaultApplicationQuery = "SELECT " + columns + " FROM WFAPPLICATION WHERE ID_APPLICATION <> @ID_APPLICATION";
            parameters.Add((object)"@ID_APPLICATION", filterCriteria["ID_APPLICATION"].Value);
            this.myDataAccess.FillTableFromQuery(defaultApplicationQuery, parameters, applications, "DEFAULT_APPLICATION");
            return applications;
        }

        /// <summary>
        /// Resolves a name to its id through the exact-name lookup, which throws for an unknown
        /// name.
        /// </summary>
        public int GetApplicationId(string applicationName)
            => DataAccess.GetInt32FieldValue(this.GetApplication(applicationName, new string[1]
            {
                "ID_APPLICATION"
            }, (string)null).Tables[0].Rows[0], "ID_APPLICATION", -1);

        /// <summary>
        /// Resolves an id to its name, throwing for an unknown id.
        /// </summary>
        public string GetApplicationName(int applicationId)
            => DataAccess.GetStringFieldValue(this.GetApplication(applicationId, new string[1]
            {
                "NAME"
            }, (string)null, true).Tables[0].Rows[0], "NAME", (string)null);

        /// <summary>
        /// Next id is MAX + 1, and 1 for an empty table, because a NULL maximum falls back to 0.
        /// </summary>
        public int GetNewApplicationIdentifier()
        {
            string query = "SELECT MAX(WFAPPLICATION.ID_APPLICATION) FROM WFAPPLICATION";
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query), 0) + 1;
        }

        /// <summary>
        /// Next display order is MAX(DISP_ORDER) + 1, which places a new application last.
        /// </summary>
        public int GetNewApplicationDisplayOrder()
        {
            string query = "SELECT MAX(WFAPPLICATION.DISP_ORDER) FROM WFAPPLICATION";
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query), 0) + 1;
        }

        public DataSet GetTypes(string userLanguageCode)
            => this.GetTypes(userLanguageCode, (FilterCriteriaCollection)null);

        /// <summary>
        /// Lists application types with a localized description, sorted by that description. FR
        /// selects French and every other code English.
        /// </summary>
        private DataSet GetTypes(string userLanguageCode, FilterCriteriaCollection filterCriteria)
        {
            string languageCode = userLanguageCode == "FR" ? "FR" : "EN";
            Hashtable parameters = new Hashtable();
            string query = "SELECT ID_APP_TYPE,DESCRIPTION_" + languageCode + " AS DESCRIPTION FROM WFAPPLICATION_TYPE";
            string filteredQuery = query + this.myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            string orderedQuery = filteredQuery + " ORDER BY DESCRIPTION_" + languageCode + " ASC";
            return this.myDataAccess.ExecuteQuery(orderedQuery, parameters, "APPLICATION_TYPE");
        }

        /// <summary>
        /// Filters data types by exact id. DataTypeExists reads its row count.
        /// </summary>
        private DataSet GetDataType(string userLanguageCode, string type)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("ID_DATATYPE", (object)type, ComparisonOperators.Equal));
            return this.GetDataTypes(userLanguageCode, filterCriteria);
        }

        public DataSet GetDataTypes(string userLanguageCode)
            => this.GetDataTypes(userLanguageCode, (FilterCriteriaCollection)null);

        private DataSet GetDataTypes(string userLanguageCode, FilterCriteriaCollection filterCriteria)
        {
            // Unlike GetTypes, both "FR" and "EN" are kept, and any other value falls back to
            // "EN". Rows are sorted by WFDATATYPE.DISP_ORDER.
            string languageCode = userLanguageCode != "FR" && userLanguageCode != "EN" ? "EN" : userLanguageCode;
            Hashtable parameters = new Hashtable();
            string query = "SELECT ID_DATATYPE, DESCRIPTION_" + languageCode + " AS DESCRIPTION FROM WFDATATYPE";
            string filteredQuery = query + this.myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE") + " ORDER BY DISP_ORDER ASC";
            return this.myDataAccess.ExecuteQuery(filteredQuery, parameters, "DATA_TYPE");
        }

        private bool DataTypeExists(string dataType)
            => this.GetDataType("EN", dataType).Tables[0].Rows.Count > 0;

        /// <summary>
        /// Mode "AES" uses AES with the key. Any other mode uses the MD5-named helpers, with the
        /// key when one is given and without it otherwise. It must mirror EncryptPassword for
        /// stored values to round-trip.
        /// </summary>
        private static string DecryptPassword(
          string password,
          string passwordSymmetricEncryptionMode,
          string passwordSymmetricEncryptionKey)
        {
            if (passwordSymmetricEncryptionMode == "AES")
                password = CryptographyHelper.DecryptAes(password, passwordSymmetricEncryptionKey);
            else
                password = string.IsNullOrEmpty(passwordSymmetricEncryptionKey) ? CryptographyHelper.MD5Decrypt(password) : CryptographyHelper.MD5Decrypt(password, passwordSymmetricEncryptionKey);
            return password;
        }

        /// <summary>
        /// Counterpart of DecryptPassword, choosing the same helper pair from the same mode and key
        /// rules.
        /// </summary>
        private static string EncryptPassword(
          string password,
          string passwordSymmetricEncryptionMode,
          string passwordSymmetricEncryptionKey)
        {
            if (passwordSymmetricEncryptionMode == "AES")
                password = CryptographyHelper.EncryptAes(password, passwordSymmetricEncryptionKey);
            else
                password = string.IsNullOrEmpty(passwordSymmetricEncryptionKey) ? CryptographyHelper.MD5Encrypt(password) : CryptographyHelper.MD5Encrypt(password, passwordSymmetricEncryptionKey);
            return password;
        }

        /// <summary>
        /// Returns the highest version number among this application's proxy .dll files, or 1 when
        /// there are none. It creates the folder if absent.
        /// </summary>
        private static int GetLatestWebServiceProxyVersion(
          int applicationId,
          string webServicesProxiesPath)
        {
            string searchFilenamePattern = "WebService_" + (object)applicationId;
            DirectoryInfo directoryInfo = new DirectoryInfo(webServicesProxiesPath);
            if (!directoryInfo.Exists)
                directoryInfo.Create();
            // File names split on '_' and '.' put the version at index 2. Example:
            // "WebService_7_3.dll" becomes [WebService, 7, 3, dll], giving 3. The appended -1
            // keeps Max defined on an empty list.
            int latestVersion = directoryInfo.GetFiles(searchFilenamePattern + "_*.dll", SearchOption.TopDirectoryOnly)
                .Select<FileInfo, string[]>(currentFile => currentFile.Name.Split('_', '.'))
                .Select<string[], int>(splitAssemblyName => Convert.ToInt32(splitAssemblyName[2]))
                .Concat<int>((IEnumerable<int>)new int[1]
                {
                    -1
                }).Max();
            // No files yields -1, mapped to 1. The returned number is the latest existing version,
            // not the next one.
            return latestVersion == -1 ? 1 : latestVersion;
        }

        /// <summary>
        /// True when any WFACTIVITY row references the application. This blocks deletion, removal
        /// of required parameters and adding required parameters.
        /// </summary>
        public bool IsApplicationAssociatedToAProcessActivity(int applicationId)
        {
            string query = "SELECT COUNT(ID_APPLICATION) FROM WFACTIVITY WHERE ID_APPLICATION=@ID_APPLICATION";
            Hashtable parameters = new Hashtable() { { (object)"@ID_APPLICATION", (object)applicationId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) != 0;
        }

        /// <summary>
        /// Checks token uniqueness among INWEBHOOK applications only, since tokens on other types
        /// are not counted.
        /// </summary>
        public bool IncomingWebhookAppTokenExists(string token)
        {
            string query = "SELECT COUNT(ID_APPLICATION) FROM WFAPPLICATION WHERE TOKEN=@TOKEN AND ID_APP_TYPE = 'INWEBHOOK'";
            Hashtable parameters = new Hashtable() { { (object)"@TOKEN", (object)token } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) > 0;
        }

        /// <summary>
        /// True when no other application has this name. The given id is excluded so an application
        /// can keep its own name.
        /// </summary>
        public bool IsApplicationNameAvailable(string applicationName, int applicationId)
        {
            string query = "SELECT COUNT(ID_APPLICATION) FROM WFAPPLICATION WHERE NAME=@NAME AND ID_APPLICATION <> @ID_APPLICATION";
            Hashtable parameters = new Hashtable() { { (object)"@NAME", (object)applicationName }, { (object)"@ID_APPLICATION", (object)applicationId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) == 0;
        }

        /// <summary>
        /// Valid when WFAPPLICATION_TYPE has a row with this exact id, using the English listing.
        /// </summary>
        private bool TypeExists(string type)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("ID_APP_TYPE", (object)type, ComparisonOperators.Equal));
            return this.GetTypes("EN", filterCriteria).Tables[0].Rows.Count > 0;
        }
    }
}
