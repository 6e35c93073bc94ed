/*
 * Runs the external application tied to one workflow activity instance and returns the updated
 * workflow context as a DataSet. The constructor loads the application's database row, decrypts
 * its password and, for assembly, WCF and WSDL web service types, resolves the target method's
 * parameters. Execute then sends web procedures and non-WSDL web services to ExecuteWebProcedure,
 * which posts the serialized context over HTTP and parses the reply. It sends the other supported
 * types to ExecuteAssemblyMethod, which maps context parameters onto method arguments and writes
 * the return value back into the context.
 */
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.IO;
using Selnotec.My.Security;
using Selnotec.Web.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using DalviVio.My.Data;
using DataAccess = Selnotec.My.Data.DataAccess;
using ParameterInfo = System.Reflection.ParameterInfo;
using XmlElement = System.Xml.XmlElement;

namespace Selnotec.Workflow.Engine;

/// <summary>
/// Each instance is bound to one process instance and activity instance, and all of its
/// configuration is fixed once the constructor finishes.
/// </summary>
internal class ActionApplicationExecutor
{
	#region Constants

	/// <summary>
	/// Fallback body encoding when the application row has no ENCTYPE; it also selects the
	/// WFGEN_CONTEXT form body and the HTML decoding of XML replies.
	/// </summary>
	private const string ApplicationDefaultEncoding = "application/x-www-form-urlencoded";
	/// <summary>
	/// Prefix of generated proxy DLL names, which take the form
	/// WebService_{applicationId}_{version}.dll.
	/// </summary>
	private const string WebServiceProxyName = "WebService";
	/// <summary>
	/// Appended directly to ApplicationDataPath; later path pieces are joined with a backslash, so
	/// a trailing slash here would double it.
	/// </summary>
	private const string TempFolder = @"\Ws\Files"; // No ending slash

	#endregion

	#region Fields

	/// <summary>
	/// A 32-character hex GUID created per instance; together with the creation time it lets trace
	/// entries from one executor be grouped.
	/// </summary>
	private readonly string classInstanceId;
	private readonly DateTime classInstanceCreatedAt;
	private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.ActionApplicationExecutor");

	#endregion

	#region Context Fields

	/// <summary>
	/// Set from the ID_APP_TYPE column; Execute dispatches on this value and the constructor only
	/// resolves methodParameters for the types routed to ExecuteAssemblyMethod.
	/// </summary>
	private readonly Settings settings;
	private readonly int processInstanceId;
	private readonly int activityInstanceId;
	private readonly int applicationId;
	private readonly string url;
	private readonly string name;
	private readonly string type;
	private readonly string webMethod;
	private readonly string username;
	private readonly string password;
	private readonly string encType;
	private readonly string contextSchema;
	private readonly bool isContextSchemaEmbedded;
	private readonly string assemblyFilePath;
	/// <summary>
	/// Filled only for WSDL web services, ASSEMBLY and WCFSERVICE, which are exactly the types
	/// Execute sends to ExecuteAssemblyMethod; for every other type it stays null.
	/// </summary>
	private readonly ParameterInfo[] methodParameters;
	private readonly string assemblyFullNameOrPath;
	private readonly string assemblyClassFullName;
	/// <summary>
	/// True when the application row has a non-empty WSDL_URL; it decides whether a WEBSERVICE is
	/// called through a generated proxy or by an HTTP POST.
	/// </summary>
	private readonly bool isWsdlMode;
	/// <summary>
	/// Root folder for files written back from FILE output parameters, for example
	/// ApplicationDataPath "D:\data" gives "D:\data\Ws\Files".
	/// </summary>
	private readonly string tempFolderPath;

	#endregion

	#region Internals

	/// <summary>
	/// Every method creates its own TraceMethod through this helper so that all entries carry this
	/// instance's id and creation time.
	/// </summary>
	TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
	{
		return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
	}

	#endregion

	/// <summary>
	/// Entry point: validates the context and chooses the execution path from the application type;
	/// the input DataSet itself is not changed, since both paths work on a copy.
	/// </summary>
	public DataSet Execute(DataSet context)
	{
		var trace = GetTrace("Execute", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("context", context)
		});
		trace.TraceEnter();

		// Parameter validation
		if (context is null)
		{
			var error = new ArgumentNullException("context");
			trace.TraceThrow(error);
			throw error;
		}

		DataSet result;
		// Case order matters: "WEBSERVICE when !isWsdlMode" must come before the plain
		// "WEBSERVICE" case so that only WSDL-mode services reach the assembly path.
		switch (type)
		{
			case "WEBPROC":
			case "WEBPROCASYNC":
			case "WEBSERVICE" when !isWsdlMode:
				result = ExecuteWebProcedure(context);
				break;
			case "WEBSERVICE":
			case "WCFSERVICE":
			case "ASSEMBLY":
				result = ExecuteAssemblyMethod(context);
				break;
			default:
				const string message = "The application type is not supported";
				var error = new InvalidOperationException(message);
				trace.TraceThrow(error);
				throw error;
		}
		trace.TraceReturnValue(result);
		return result;
	}


	#region Private methods

	/// <summary>
	/// Calls a .NET method, either through a generated web service proxy or a loaded assembly, and
	/// maps its arguments and return value to and from the context parameters.
	/// </summary>
	private DataSet ExecuteAssemblyMethod(DataSet context)
	{
		var trace = GetTrace("ExecuteAssemblyMethod", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("context", context)
		});
		trace.TraceEnter();

		// Parameter validation
		if (context is null)
		{
			var error = new ArgumentNullException("context");
			trace.TraceThrow(error);
			throw error;
		}
		// All changes, such as added APP_* rows and output values, go into this copy and not into
		// the caller's DataSet.
		DataSet result = context.Copy();

		// Retrieving context web service parameters
		string currentUrl = url;
		string currentUsername = username;
		string currentPassword = password;
		// IN parameters named WFG_WS_URL, WFG_WS_USERNAME and WFG_WS_PASSWORD override the
		// configured endpoint and credentials for this call only; the ASSEMBLY branch below does
		// not receive them.
		foreach (DataRow parameter in result.Tables["parameter"].Rows)
		{
			if (parameter["direction"].ToString() != "IN") continue;
			string currentParameterName = parameter["name"].ToString();
			// Unrecognized WFG_WS_ names are skipped silently.
			if (!currentParameterName.StartsWith("WFG_WS_")) continue;
			string name = DataAccess.GetStringFieldValue(parameter, "name", string.Empty);
			if (name.Equals("WFG_WS_URL"))
				currentUrl = DataAccess.GetStringFieldValue(parameter, "textValue", string.Empty);
			else if (name.Equals("WFG_WS_USERNAME"))
				currentUsername = DataAccess.GetStringFieldValue(parameter, "textValue", string.Empty);
			else if (name.Equals("WFG_WS_PASSWORD"))
				currentPassword = DataAccess.GetStringFieldValue(parameter, "textValue", string.Empty);
		}

		// Preparing parameters to send
		object[] parameters = null;
		bool workflowContextAsParameter = false;
		// A method with exactly one parameter named workflowcontext or wfgen_context (any case)
		// receives the whole context as an XML string instead of individual values.
		if (methodParameters.Length == 1)
		{
			workflowContextAsParameter = methodParameters[0].Name != null && (methodParameters[0].Name.ToLower() == "workflowcontext" || methodParameters[0].Name.ToLower() == "wfgen_context");

			if (workflowContextAsParameter)
			{
				parameters = new object[1];

				// Ajout d'informations de contexte applicatif
				// On contrôle le nom de la fonction, pour les cas d'utilisation natifs de Workflow
				// Afin d'éviter les potentielles collisions :
				// si APP_DATA_PATH ou APP_CONFIG_PATH existent déjà dans la table, on ne fait rien
				if (new List<string> { "EFORMASPX", "GETUSERSFROMDIR", "XMLTODATABASE", "XMLTRANS", "RAISEEXCEPTION", "UPDATEPROCESSDATA", "COMPLETEACTION", "CANCELREQUEST", "GETPROCESSDATA", "GETFORMDATA", "STARTPROCESS", "MERGEFORM", "COPYDATA","SENDMESSAGE", "SENDHTTPPOST", "RESTAPICLIENT", "EXECSQL", "JSONTODATA","DOCUSIGNSEND","DOCUSIGNCHECK","ADOBESIGNSEND","ADOBESIGNCHECK","DOCAPOSTESEND","DOCAPOSTECHECK"}.Contains(name))
				{
					// For the listed application names, APP_CONFIG_PATH and APP_DATA_PATH are
					// added as TEXT IN parameters, but only when no row with that name exists yet;
					// the view is sorted on name so Find can look them up.
					var parameterView = result.Tables["parameter"].DefaultView;
					parameterView.Sort = "name";
					int configIndex = parameterView.Find("APP_CONFIG_PATH");
					if (configIndex == -1)
					{
						DataRow newCredentialParameter = result.Tables["parameter"].NewRow();
						newCredentialParameter["name"] = "APP_CONFIG_PATH";
						newCredentialParameter["dataType"] = "TEXT";
						newCredentialParameter["direction"] = "IN";
						newCredentialParameter["textValue"] = settings.ApplicationConfigFilePath;
						result.Tables["parameter"].Rows.Add(newCredentialParameter);
					}

					// The view follows the table, so a row added just above is visible to this
					// second Find.
					int dbIndex = parameterView.Find("APP_DATA_PATH");
					if (dbIndex == -1)
					{
						DataRow newCredentialParameter = result.Tables["parameter"].NewRow();
						newCredentialParameter["name"] = "APP_DATA_PATH";
						newCredentialParameter["dataType"] = "TEXT";
						newCredentialParameter["direction"] = "IN";
						newCredentialParameter["textValue"] = settings.ApplicationDataPath;
						result.Tables["parameter"].Rows.Add(newCredentialParameter);
					}
				}

				// On ajoute le context parameter
				parameters[0] = result.GetXml();
			}
		}

		// Any other method signature takes positional arguments built from the context; this call
		// can replace result with a filtered DataSet.
		if (workflowContextAsParameter == false)
		{
			parameters = InitializeMethodParameters(ref result);
		}

		// Invocation de la méthode
		object objectResult;
		try
		{
			// WEBSERVICE goes through the proxy DLL at assemblyFilePath, WCFSERVICE through the
			// assembly with the overridden credentials, and ASSEMBLY through the assembly without
			// any credentials.
			switch (type)
			{
				case "WEBSERVICE":
					objectResult = DynamicProxy.Invoke(assemblyFilePath, webMethod, parameters, currentUrl, currentUsername, currentPassword);
					break;
				case "WCFSERVICE":
					objectResult = DynamicAssembly.Invoke(assemblyFullNameOrPath, assemblyClassFullName, webMethod, parameters, true, currentUsername, currentPassword);
					break;
				default:
					objectResult = DynamicAssembly.Invoke(assemblyFullNameOrPath, assemblyClassFullName, webMethod, parameters);
					break;
			}
		}
		catch (FileNotFoundException error)
		{
			trace.TraceCatch(error);
			var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebServiceCall, trace.MethodName, "The following file could not be found : " + assemblyFilePath + "\nException : " + error.Message, error);
			trace.TraceThrow(exception);
			throw exception;
		}
		catch (Exception error)
		{
			trace.TraceCatch(error);
			var exception = new WorkflowException(
				WorkflowException.ExceptionCode.ErrorWebServiceCall,
				trace.MethodName,
				"Error while invoking the web method " + webMethod + " : " + error.Message + (error.InnerException != null
					? " : " + error.InnerException
					: ""),
				error);
			trace.TraceThrow(exception);
			throw exception;
		}

		// retour du point d'entrée de Workflow
		if (workflowContextAsParameter)
		{
			// A non-empty string return value is parsed as a new XML context that replaces the
			// copy; null, an empty string or a non-string result leaves the copy as it is.
			if (objectResult is not null)
			{
				if (objectResult is string strReturnedContext && !string.IsNullOrEmpty(strReturnedContext))
					result = ContextHelper.GetContextFromXml(strReturnedContext);
			}
			trace.TraceReturnValue(result);
			return result;
		}

		// Only the first OUT parameter receives the return value; any later OUT rows are left
		// unchanged.
		foreach (DataRow parameter in result.Tables["parameter"].Rows)
		{
			if (parameter["direction"].ToString() != "OUT") continue;
			SetContextParameterValue(parameter, objectResult);
			break;
		}
		trace.TraceReturnValue(result);
		return result;
	}

	/// <summary>
	/// Posts the context to the application URL as JSON, XML or a form field and, except for
	/// WEBPROCASYNC, replaces the context with the one parsed from the reply.
	/// </summary>
	private DataSet ExecuteWebProcedure(DataSet context)
	{
		var trace = GetTrace("ExecuteWebProcedure", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("context", context)
		});
		trace.TraceEnter();

		// Parameter validation
		if (context is null)
		{
			var error = new ArgumentNullException("context");
			trace.TraceThrow(error);
			throw error;
		}
		// Returned as is by the early exits for WEBPROCASYNC; the synchronous path replaces it
		// with the parsed reply.
		DataSet result = context.Copy();

		// Skip call if the web proc URL is not defined and the application type is WEBPROCASYNC
		if (type.Equals("WEBPROCASYNC", StringComparison.Ordinal) && string.IsNullOrEmpty(url))
		{
			trace.TraceReturnValue(result);
			return result;
		}

		// Built only for WEBPROCASYNC so the application can report completion to the portal
		// later.
		string replyTo = null;
		string errorMessage = null;
		string appUrl = url;
		// A URL starting with "/" is relative to ApplicationBaseUrl, for example "/forms/a.aspx"
		// becomes ApplicationBaseUrl + "/forms/a.aspx".
		switch (type)
		{
			case "WEBPROC":
			case "WEBPROCASYNC":
				if ((url is not null) && url.StartsWith("/"))
					appUrl = settings.ApplicationBaseUrl + url;
				break;
			case "WEBSERVICE":
				if ((url is not null) && url.StartsWith("/"))
					appUrl = settings.ApplicationBaseUrl + url;
				break;
		}

		// Generating appUrl
		if (type.Equals("WEBPROC") || type.Equals("WEBPROCASYNC"))
		{ // .NET's HttpWebResponse needs parameters in URL for WebForms (ASPX) apps
			// Adds "?" when the URL has no query yet and "&" otherwise, then the ids, for example
			// "...a.aspx?WFGEN_ID_PROCESS_INST=5&WFGEN_ID_ACTIVITY_INST=9&WFGEN_ENCTYPE=..." for
			// process 5 and activity 9.
			appUrl += (url is not null) && url.IndexOf("?", StringComparison.Ordinal).Equals(-1) ? "?" : "&";
			appUrl += "WFGEN_ID_PROCESS_INST=" + processInstanceId + "&";
			appUrl += "WFGEN_ID_ACTIVITY_INST=" + activityInstanceId + "&";
			appUrl += "WFGEN_ENCTYPE=" + HttpUtility.UrlEncode(encType);

			if (type.Equals("WEBPROCASYNC"))
			{
				// The reply URL points to the portal with QUERY=APPLICATION_COMPLETE and the same
				// ids, and is URL-encoded again when added as WFGEN_REPLY_TO.
				replyTo = "?QUERY=APPLICATION_COMPLETE&";
				replyTo += "ID_PROCESS_INST=" + processInstanceId + "&";
				replyTo += "ID_ACTIVITY_INST=" + activityInstanceId + "&";
				replyTo += "ENCTYPE=" + HttpUtility.UrlEncode(encType) + "&";
				replyTo += "ID_APP_TYPE=" + type;
				replyTo = settings.PortalUrl + replyTo;
				appUrl += "&WFGEN_REPLY_TO=" + HttpUtility.UrlEncode(replyTo);
			}
		}

		// propager le reply to dans le contexte si nécessaire
		if (type.Equals("WEBPROCASYNC") && contextSchema == "JSON")
		{
			// JSON contexts also carry the reply URL in the first session row, so it is set before
			// serialization.
			result.Tables["session"].Rows[0]["replyTo"] = replyTo;
		}

		// Processing context
		string strContext;
		try
		{
			// A CONTEXT_SCHEMA of "JSON" selects JSON; any other value gives XML, with the schema
			// embedded when CONTEXT_SCHEMA_EMBEDDED is "Y".
			strContext = contextSchema == "JSON"
				? ContextHelper.GetJsonFromContext(result)
				: ContextHelper.GetXmlFromContext(result, isContextSchemaEmbedded);
		}
		catch (Exception error)
		{
			trace.TraceCatch(error);
			var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebprocCall, trace.MethodName, "An error occurred when converting the context to the string representation.", error);
			trace.TraceThrow(exception);
			throw exception;
		}

		// Sending context, catching reply
		HttpWebRequest appRequest;
		HttpWebResponse response;
		try
		{
			appRequest = (HttpWebRequest)WebRequest.Create(new Uri(appUrl ?? throw new InvalidOperationException("appUrl must not be null")));
			NetworkCredential credentials = new NetworkCredential();
			if (!string.IsNullOrEmpty(username))
			{
				// Getting username and domain 
				if (username.IndexOf(@"\", StringComparison.Ordinal) > 0)
				{
					// IndexOf greater than 0 is required, so a name that starts with a backslash
					// is not split and is sent whole.
					string domain = username.Substring(0, username.IndexOf('\\'));
					credentials.UserName = username.Substring(username.IndexOf('\\') + 1);
					credentials.Password = password;
					credentials.Domain = domain;
				}
				else
				{
					credentials.UserName = username;
					credentials.Password = password;
				}
			}
			else
			{
				credentials.UserName = username;
				credentials.Password = password;
			}
			appRequest.Credentials = credentials;
			appRequest.Method = "POST";
			// The timeout is half the script timeout in milliseconds, for example 110 seconds
			// gives 55000 ms; when there is no current HTTP context or setting the value throws,
			// 90 seconds is used.
			try
			{
				// Selon les fichiers de conf, il se peut que l'attribut serverRuntime soit absent
				appRequest.Timeout = (int)(HttpContext.Current.Server.ScriptTimeout * 1000 * 0.5);
			}
			catch
			{
				appRequest.Timeout = 90000;
			}
			string requestContent;
			// JSON and XML enc types send the serialized context as the raw body; any other value,
			// including unknown ones, forces form encoding with a single WFGEN_CONTEXT field.
			switch (encType)
			{
				case "application/json":
					appRequest.ContentType = encType;
					requestContent = strContext;
					break;
				case "application/xml; charset=UTF-8":
				case "application/xml":
					appRequest.ContentType = encType;
					requestContent = strContext;
					break;
				default:
					appRequest.ContentType = ApplicationDefaultEncoding;
					requestContent = "WFGEN_CONTEXT=" + HttpUtility.UrlEncode(strContext);
					break;
			}
			// The body is encoded as UTF-8; the form-encoded body is already ASCII after URL encoding.
			byte[] requestBytes = Encoding.UTF8.GetBytes(requestContent);
			// ContentLength must be the UTF-8 byte count rather than the character count, since
			// the two differ for non-ASCII JSON or XML.
			appRequest.ContentLength = requestBytes.Length;
			Stream requestStream = appRequest.GetRequestStream();
			requestStream.Write(requestBytes, 0, requestBytes.Length);
			requestStream.Close();
		}
		catch (Exception error)
		{
			trace.TraceCatch(error);
			var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebprocCall, trace.MethodName, "An error occurred while calling the Web Procedure: " + error.Message);
			trace.TraceThrow(exception);
			throw exception;
		}

		// Parsing reply
		try
		{
			// Non-success HTTP statuses surface as a WebException that carries the error response,
			// which the handler below turns into a message.
			response = (HttpWebResponse)appRequest.GetResponse();
		}
		catch (WebException error)
		{
			// The message starts with "Error " and the status code; a 401 adds the
			// WWW-Authenticate header, and other statuses add the response body.
			HttpWebResponse errorResponse = null;
			if (error.Response is not null)
			{
				errorResponse = (HttpWebResponse)error.Response;
				errorMessage = "Error " + errorResponse.StatusCode;
			}
			WorkflowException exception;
			if (errorResponse is not null && errorResponse.StatusCode == HttpStatusCode.Unauthorized)
			{
				errorMessage += "\nThe authentication has failed.";
				var authHeader = errorResponse.GetResponseHeader("WWW-Authenticate");
				if (authHeader is not null)
				{
					errorMessage += "\n" + authHeader;
				}
			}
			else if (errorResponse is not null)
			{
				var errStr = new StreamReader(error.Response.GetResponseStream(), Encoding.UTF8);
				// Filtering wssoap errors, keeping only the WebException message
				errorMessage += "\n\n" + errStr.ReadToEnd();
				errStr.Close();
				// For web services the SOAP fault XML is cut off, keeping only the text before
				// "<?xml"; since the message already starts with "Error", any match lies past
				// index 0.
				if (type.Equals("WEBSERVICE") && errorMessage.IndexOf("<?xml", StringComparison.Ordinal) > 0)
				{
					errorMessage = errorMessage.Substring(0, errorMessage.IndexOf("<?xml", StringComparison.Ordinal));
				}
			}
			else
			{
				// With no response, for example on a DNS failure or timeout, the WebException's
				// own message is used.
				errorMessage = error.Message;
			}
			exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebprocCall, trace.MethodName, errorMessage);
			trace.TraceThrow(exception);
			throw exception;
		}
		catch (Exception error)
		{
			trace.TraceCatch(error);
			var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebprocCall, trace.MethodName, error.Message);
			trace.TraceThrow(exception);
			throw exception;
		}

		// Retrieving response
		if (type.Equals("WEBPROCASYNC"))
		{
			// Asynchronous procedures report completion later through the reply URL, so the body
			// is ignored and the outgoing context is returned.
			response?.Close();
			trace.TraceReturnValue(result);
			return result;
		}
		try
		{
			// The body is read before the finally block below closes the response.
			var reader = new StreamReader(response.GetResponseStream());
			strContext = reader.ReadToEnd();
			try
			{
				if (contextSchema == "JSON")
				{
					// A JSON context that did not come back as application/json may be
					// HTML-encoded or wrapped in an XML <string> element, as an ASMX web service
					// returns it, so both are undone first.
					if (encType != "application/json")
					{
						strContext = HttpUtility.HtmlDecode(strContext);
						if (strContext.Contains("</string>"))
						{
							// The <string> element's namespace is read from the document element
							// so the XPath matches whatever namespace the service uses; its inner
							// XML is the returned context.
							var xmldoc = new XmlDocument();
							xmldoc.LoadXml(strContext);
							var ns = new XmlNamespaceManager(xmldoc.NameTable);
							ns.AddNamespace("ns", xmldoc.DocumentElement.NamespaceURI);
							strContext = xmldoc.SelectSingleNode("/ns:string", ns).InnerXml;
						}
					}
					// The plain Exception thrown here is not a WorkflowException, so it is handled
					// by the outer catch and reported as "2. Incorrect result format".
					if (!ContextHelper.IsJson(strContext))
						throw new Exception("Invalid JSON context");
				}
				else
				{
					// XML replies are HTML-decoded only for form-encoded applications; raw XML
					// replies are parsed as received.
					if (encType == ApplicationDefaultEncoding)
					{
						strContext = HttpUtility.HtmlDecode(strContext);
					}
					if (strContext.Contains("</string>")) // Case web service - only works for happy flow context returned
					{
						var xmldoc = new XmlDocument();
						xmldoc.LoadXml(strContext);
						var ns = new XmlNamespaceManager(xmldoc.NameTable);
						ns.AddNamespace("ns", xmldoc.DocumentElement.NamespaceURI);
						strContext = xmldoc.SelectSingleNode("/ns:string", ns).InnerXml;
					}
				}
			}
			catch (WorkflowException error)
			{
				// Both handlers use the ErrorWebprocClose code; the numbers 1 and 2 in the
				// messages tell which level caught the error.
				trace.TraceCatch(error);
				var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebprocClose, trace.MethodName, "1. Incorrect result format", error);
				trace.TraceThrow(exception);
				throw exception;
			}
			reader.Close();
		}
		catch (Exception error)
		{
			trace.TraceCatch(error);
			var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebprocClose, trace.MethodName, "2. Incorrect result format", error);
			trace.TraceThrow(exception);
			throw exception;
		}
		finally
		{
			// Runs on success and on failure, so the response is released even when reading or
			// unwrapping throws.
			response?.Close();
		}
		try
		{
			// The parsed reply replaces the whole context, so any table or row the application
			// leaves out is missing from the result.
			result = contextSchema == "JSON"
					? ContextHelper.GetContextFromJson(strContext)
					: ContextHelper.GetContextFromXml(strContext);
		}
		catch (Exception error)
		{
			trace.TraceCatch(error);
			var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorWebprocCall, trace.MethodName, "The Web Procedure " + name + " returned an invalid context.\n" + error.Message);
			trace.TraceThrow(exception);
			throw exception;
		}
		trace.TraceReturnValue(result);
		return result;
	}

	#endregion

	#region Constructor

	/// <exception cref="ArgumentNullException">
	///		<para>A required object is missing.</para>
	/// </exception>
	/// <exception cref="InvalidOperationException">
	///		<para>If the application doesn't exist.</para>
	/// </exception>
	public ActionApplicationExecutor(Settings settings, DataAccess dataAccess, int processInstanceId, int activityInstanceId)
	{
		// The trace identity is set first because GetTrace reads it for the constructor's own
		// trace.
		var guid = Guid.NewGuid();
		classInstanceId = guid.ToString("N");
		classInstanceCreatedAt = DateTime.Now;
		var trace = GetTrace("ActionApplicationExecutor", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("settings", settings),
			new KeyValuePair<string, object>("dataAccess", dataAccess),
			new KeyValuePair<string, object>("processInstanceId", processInstanceId),
			new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
		});
		trace.TraceEnter();

		// Parameters validation
		if (settings is null)
		{
			var error = new ArgumentNullException("settings");
			trace.TraceThrow(error);
			throw error;
		}
		if (dataAccess is null)
		{
			var error = new ArgumentNullException("dataAccess");
			trace.TraceThrow(error);
			throw error;
		}

		// Initialization of the simple properties
		this.settings = settings;
		// Only the path string is stored here; the folder is created when a FILE output is
		// written.
		tempFolderPath = settings.ApplicationDataPath + TempFolder;
		this.processInstanceId = processInstanceId;
		this.activityInstanceId = activityInstanceId;
		// Joins the activity instance to its activity definition and then to the application,
		// giving at most the application row for that activity.
		string sql = "SELECT APP.* FROM WFACTIVITY_INST PAI,WFACTIVITY PA, WFAPPLICATION APP WHERE PAI.ID_PROCESS_INST=@ID_PROCESS_INST ";
		sql += "AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND PAI.ID_PROCESS=PA.ID_PROCESS AND PAI.ID_ACTIVITY=PA.ID_ACTIVITY ";
		sql += "AND PA.ID_APPLICATION=APP.ID_APPLICATION";
		var parameters = new Hashtable
			{
				{ "@ID_PROCESS_INST", processInstanceId },
				{ "@ID_ACTIVITY_INST", activityInstanceId }
			};
		DataSet ds = dataAccess.ExecuteQuery(sql, parameters, "WFAPPLICATION");

		// No row means the activity has no application, which is reported as
		// InvalidOperationException.
		if (ds.Tables[0].Rows.Count == 0)
		{
			ds.Dispose();
			var error = new InvalidOperationException("The application associated to the action does not exist.");
			trace.TraceThrow(error);
			throw error;
		}
		// Only the first row is used.
		DataRow row = ds.Tables[0].Rows[0];
		ds.Dispose();

		// Initializing class attributes with retrieved application values
		applicationId = DataAccess.GetInt32FieldValue(row, "ID_APPLICATION", -1);
		url = DataAccess.GetStringFieldValue(row, "URL", null);
		name = DataAccess.GetStringFieldValue(row, "NAME");
		type = DataAccess.GetStringFieldValue(row, "ID_APP_TYPE");
		webMethod = DataAccess.GetStringFieldValue(row, "WEBMETHOD", null);
		username = DataAccess.GetStringFieldValue(row, "USERNAME", null);
		var encryptedPassword = DataAccess.GetStringFieldValue(row, "PASSWORD", null);
		// An empty or missing PASSWORD column gives a null password and skips decryption.
		password = !string.IsNullOrEmpty(encryptedPassword) ? Decrypt(encryptedPassword) : null;
		// An empty ENCTYPE falls back to form encoding, so encType is never null or empty.
		encType = !string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "ENCTYPE")) ? DataAccess.GetStringFieldValue(row, "ENCTYPE") : ApplicationDefaultEncoding;
		contextSchema = DataAccess.GetStringFieldValue(row, "CONTEXT_SCHEMA", null);
		isContextSchemaEmbedded = DataAccess.GetStringFieldValue(row, "CONTEXT_SCHEMA_EMBEDDED", "N") == "Y";

		// Any non-empty WSDL_URL switches a WEBSERVICE application to proxy mode; the URL's value
		// is not used here.
		isWsdlMode = !string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "WSDL_URL", string.Empty));

		switch (type)
		{
			case "WEBSERVICE" when isWsdlMode:
				{
					// With version 3 for application 12 the path becomes
					// ApplicationWebServiceProxiesPath + "\WebService_12_3.dll".
					var proxyVersion = GetLatestProxyVersion();
					assemblyFilePath = string.Concat(
						settings.ApplicationWebServiceProxiesPath, 
						"\\",
						WebServiceProxyName, 
						"_", 
						applicationId, 
						"_", 
						proxyVersion, 
						".dll");
						
					// Reading the parameters loads the proxy DLL at this point, so a missing proxy
					// fails here, while the executor is being built.
					methodParameters = DynamicProxy.GetParametersInfo(assemblyFilePath, webMethod);

					// In proxy mode the relative URL is made absolute here, because
					// ExecuteAssemblyMethod passes url to the proxy unchanged.
					if (url != null && url.StartsWith("/"))
					{
						url = settings.ApplicationBaseUrl + url;
					}
				}
				break;
			case "ASSEMBLY":
			case "WCFSERVICE":
				{
					// ASSEMBLY holds an assembly full name or a path, and CLASS the full name of
					// the type that declares WEBMETHOD.
					assemblyFullNameOrPath = DataAccess.GetStringFieldValue(row, "ASSEMBLY");
					assemblyClassFullName = DataAccess.GetStringFieldValue(row, "CLASS");
					methodParameters = DynamicAssembly.GetParametersInfo(assemblyFullNameOrPath, assemblyClassFullName, webMethod);
				}
				break;
		}
		trace.TraceReturn(null);
	}

	#endregion

	#region Functions

	/// <summary>
	/// Decrypts the stored application password using the mode and key from settings; empty input
	/// is returned unchanged.
	/// </summary>
	private string Decrypt(string encryptedPassword)
	{
		var trace = GetTrace("Decrypt", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("encryptedPassword", encryptedPassword)
		});
		trace.TraceEnter();
		if (string.IsNullOrEmpty(encryptedPassword))
		{
			trace.TraceReturnValue(encryptedPassword);
			return encryptedPassword;
		}
		// Any mode other than "AES" uses MD5Decrypt, with the configured key when one is set and
		// the overload without a key otherwise.
		if (settings.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES")
		{
			encryptedPassword = CryptographyHelper.DecryptAes(encryptedPassword, settings.ApplicationSecurityPasswordSymmetricEncryptionKey);
		}
		else
		{
			encryptedPassword = string.IsNullOrEmpty(settings.ApplicationSecurityPasswordSymmetricEncryptionKey) ?
				CryptographyHelper.MD5Decrypt(encryptedPassword) :
				CryptographyHelper.MD5Decrypt(encryptedPassword, settings.ApplicationSecurityPasswordSymmetricEncryptionKey);
		}
		// The trace records a mask instead of the decrypted value.
		trace.TraceReturnValue("*****");
		return encryptedPassword;
	}

	/// <summary>
	/// Converts one context parameter row into a method argument of the requested type; a FILE
	/// whose path does not exist gives null.
	/// </summary>
	private object GetContextParameterValue(DataRow contextParameter, Type parameterType)
	{
		var trace = GetTrace("GetContextParameterValue", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("contextParameter", contextParameter),
			new KeyValuePair<string, object>("parameterType", parameterType)
		});
		trace.TraceEnter();
		object value = null;
		string dataType = contextParameter["dataType"].ToString();
		switch (dataType)
		{
			// Missing values default to 0 for NUMERIC, an empty string for TEXT and
			// DateTime.MinValue for DATETIME; an unknown dataType gives null.
			case "NUMERIC":
				value = DataAccess.GetFieldValue(contextParameter, "numericValue", 0);
				break;
			case "TEXT":
				value = DataAccess.GetStringFieldValue(contextParameter, "textValue", string.Empty);
				break;
			case "DATETIME":
				value = DataAccess.GetDateTimeFieldValue(contextParameter, "dateTimeValue", DateTime.MinValue);
				break;
			case "FILE":
				string filePath = contextParameter["filePath"].ToString();
				if (File.Exists(filePath) == false)
				{
					trace.TraceInformation($"File {contextParameter["filePath"]} does not exist");
					break;
				}
				// XML-typed parameters accept the file directly when its name ends in .xml or its
				// content type is text/xml; otherwise the file is wrapped in a WorkflowFile and
				// passed as that object's XML form.
				if (parameterType == typeof(XmlDocument) || parameterType == typeof(XmlNode) || parameterType == typeof(XmlElement))
				{
					// Either test is enough, and both ignore case.
					if (contextParameter["filename"].ToString().EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase) || 
						contextParameter["filecontenttype"].ToString().Equals("text/xml", StringComparison.InvariantCultureIgnoreCase))
					{
						var doc = new XmlDocument();
						doc.Load(contextParameter["filePath"].ToString());
						if (parameterType == typeof(XmlElement))
						{
							value = doc.DocumentElement;
						}
						else
						{
							value = doc;
						}
						break;
					}

					var file = new WorkflowFile(contextParameter["filePath"].ToString())
					{
						Name = contextParameter["filename"].ToString(),
						Description = contextParameter["fileDescription"].ToString(),
						ContentType = contextParameter["filecontenttype"].ToString(),
						DateLastModified = (DateTime)contextParameter["filedatelastmodified"],
						OriginalPath = contextParameter["fileoriginalpath"].ToString()
					};
					if (parameterType == typeof(XmlElement))
					{
						value = file.GetXmlDoc().DocumentElement;
					}
					else
					{
						value = file.GetXmlDoc();
					}
				}
				else if (parameterType == typeof(WorkflowFile))
				{
					var file = new WorkflowFile(contextParameter["filePath"].ToString())
					{
						Name = contextParameter["filename"].ToString(),
						Description = contextParameter["fileDescription"].ToString(),
						ContentType = contextParameter["filecontenttype"].ToString(),
						DateLastModified = (DateTime)contextParameter["filedatelastmodified"],
						OriginalPath = contextParameter["fileoriginalpath"].ToString()
					};
					value = file;
				}
				else
				{
					// Any other parameter type is read by deserializing the file's contents as
					// UTF-8 XML into that type.
					var serializer = new XmlSerializer(parameterType);
					var stream = new StreamReader(contextParameter["filePath"].ToString(), Encoding.UTF8);
					value = serializer.Deserialize(stream);
					stream.Close();
				}
				break;
		}
		return value;
	}

	/// <summary>
	/// Gets the latest version of the proxy for the web service method. Returns 1 if there is no proxy.
	/// </summary>
	private int GetLatestProxyVersion()
	{
		var trace = GetTrace("GetLatestProxyVersion");
		trace.TraceEnter();
		// Only the top folder is searched, for files named WebService_{applicationId}_*.dll.
		var di = new DirectoryInfo(settings.ApplicationWebServiceProxiesPath);
		string filterName = WebServiceProxyName + "_" + applicationId;
		FileInfo[] files = di.GetFiles(filterName + "_*.dll", SearchOption.TopDirectoryOnly);
		// Splitting on '_' and '.' turns "WebService_12_3.dll" into WebService, 12, 3, dll, so
		// index 2 is the version 3.
		var versions = from currentFile in files
					   let splitAssemblyName = currentFile.Name.Split('_', '.')
					   select Convert.ToInt32(splitAssemblyName[2]);
		// The extra -1 keeps Max from throwing when no file matches, and that case is then mapped
		// to version 1.
		int latestVersion = versions.Concat(new[] { -1 }).Max();
		int result = latestVersion != -1 ? latestVersion : 1;
		trace.TraceReturnValue(result);
		return result;
	}

	/// <summary>
	/// Builds a reduced context with the session table and only the parameter rows whose names
	/// match a method parameter, plus the first OUT row.
	/// </summary>
	private DataSet GetMethodContext(DataSet context)
	{
		var trace = GetTrace("GetMethodContext", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("context", context)
		});
		trace.TraceEnter();

		// On épure le contexte des infos qui ne sont pas utiles dans la méthode (on mute les infos sur les paramètres "WFG_WS_*")
		DataSet methodContext = new DataSet();
		// Copying the tables keeps their schema; the parameter rows are cleared and then re-added
		// selectively.
		methodContext.Tables.Add(context.Tables["session"].Copy());
		methodContext.Tables.Add(context.Tables["parameter"].Copy());
		methodContext.Tables["parameter"].Rows.Clear();

		// Add specified method application parameters
		foreach (ParameterInfo methodParameter in methodParameters)
		{
			// Names are compared without case, and rows are imported in method-parameter order,
			// which fixes the argument order used by InitializeMethodParameters.
			foreach (DataRow parameter in context.Tables["parameter"].Rows)
			{
				if (parameter["name"].ToString().ToLower().Equals(methodParameter.Name.ToLower()))
				{
					methodContext.Tables["parameter"].ImportRow(parameter);
				}
			}
		}

		// Add out parameter : revert value
		foreach (DataRow parameter in context.Tables["parameter"].Rows)
		{
			// The OUT row is kept so the return value can be written into it; a matching IN row
			// and this row can both be present.
			if (parameter["direction"].ToString() != "OUT") continue;
			methodContext.Tables["parameter"].ImportRow(parameter);
			break;
		}
		return methodContext;
	}

	/// <summary>
	/// Builds the positional argument array for the target method; context is replaced with the
	/// filtered context that later receives the output value.
	/// </summary>
	private object[] InitializeMethodParameters(ref DataSet context)
	{
		var trace = GetTrace("InitializeMethodParameters", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("context", context)
		});
		trace.TraceEnter();
		// A method with no parameters gets an empty array and the context is left unfiltered.
		if (methodParameters.Length == 0)
		{
			return new object[0];
		}
		context = GetMethodContext(context);

		// The array is sized and filled from the filtered context.
		// Each IN parameter that is not a WFG_WS_ parameter takes one slot.
		int i = 0; // Contains the number of 'IN' parameters
		// Counts the IN rows that are not WFG_WS_ overrides; this count is the argument array
		// length.
		foreach (DataRow parameter in context.Tables["parameter"].Rows)
		{
			if (parameter["direction"].ToString() == "IN" && !parameter["name"].ToString().StartsWith("WFG_WS_"))
			{
				i++;
			}
		}
		var methodArguments = new object[i];
		var parameterTypes = new Hashtable();

		// Maps each method parameter name to its declared type so each value can be converted to
		// what the method expects.
		foreach (ParameterInfo parameter in methodParameters)
		{
			parameterTypes.Add(parameter.Name, parameter.ParameterType);
		}
		int j = 0;
		foreach (DataRow parameter in context.Tables["parameter"].Rows)
		{
			if (parameter["direction"].ToString() != "IN" || parameter["name"].ToString().StartsWith("WFG_WS_"))
				continue;
			// The type is looked up by the row's name exactly as stored.
			methodArguments[j] = GetContextParameterValue(parameter, (Type)parameterTypes[parameter["name"]]);
			j++;
		}
		trace.TraceReturnValue(methodArguments);
		return methodArguments;
	}

	/// <exception cref="ArgumentNullException"><paramref name="contextParameter"/> is <see langword="null" />.</exception>
	private void SetContextParameterValue(DataRow contextParameter, object value)
	{
		var trace = GetTrace("SetContextParameterValue", new List<KeyValuePair<string, object>>
		{
			new KeyValuePair<string, object>("contextParameter", contextParameter),
			new KeyValuePair<string, object>("value", value)
		});
		trace.TraceEnter();

		// Parameter validation
		if (contextParameter is null)
		{
			var error = new ArgumentNullException("contextParameter");
			trace.TraceThrow(error);
			throw error;
		}
		// Writes a method return value into an output parameter row; NUMERIC, TEXT and DATETIME
		// values are stored as returned.
		string dataType = contextParameter["dataType"].ToString();
		switch (dataType)
		{
			case "NUMERIC":
				contextParameter["numericValue"] = value;
				break;
			case "TEXT":
				contextParameter["textValue"] = value;
				break;
			case "DATETIME":
				contextParameter["dateTimeValue"] = value;
				break;
			// FILE outputs are written to disk under a folder per date, process instance and
			// activity instance, and the row's file columns are updated to describe the new file.
			case "FILE":
				// A method that returns no file leaves the parameter as it was.
				if (value is null)
					break;
				// The same UTC time is passed to DeleteTemporalFolders and used for the folder
				// path and the fallback modified date.
				DateTime now = DateTime.UtcNow;
				IOHelper.DeleteTemporalFolders(tempFolderPath, now);
				// The layout is tempFolderPath\yyyy\MM\dd\processInstanceId\activityInstanceId.
				var tempDstPath = $@"{tempFolderPath}\{now.Year:D4}\{now.Month:D2}\{now.Day:D2}\{processInstanceId}\{activityInstanceId}";
				Directory.CreateDirectory(tempDstPath);
				bool isWorkflowFile = false;
				// An XmlElement is copied into its own XmlDocument so the checks and serialization
				// below work on a whole document.
				XmlElement xmlElementValue = value as XmlElement;
				if (xmlElementValue is not null)
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(xmlElementValue.OuterXml);
					value = xmlDoc;
				}

				WorkflowFile workflowFile = null;
				// A WorkflowFile is saved as is, and an XML document is treated as one only when
				// WorkflowFile.IsWorkflowFile accepts it; anything else is serialized to XML.
				switch (value)
				{
					case WorkflowFile file:
						isWorkflowFile = true;
						workflowFile = file;
						break;
					case XmlDocument or XmlNode:
					{
						var workflowFileContent = (XmlDocument)value;
						isWorkflowFile = WorkflowFile.IsWorkflowFile(workflowFileContent);
						if (isWorkflowFile)
						{
							workflowFile = new WorkflowFile(workflowFileContent);
						}
						break;
					}
				}
				string filePath;
				string fileDescription;
				string fileContentType;
				string dateLastModified;
				string originalPath;
				// The file's own name and metadata are kept, and its path under tempDstPath
				// becomes the new location.
				if (isWorkflowFile)
				{
					workflowFile.Save(tempDstPath);
					filePath = tempDstPath + "\\" + workflowFile.Name;
					fileDescription = workflowFile.Description;
					fileContentType = workflowFile.ContentType;
					dateLastModified = workflowFile.DateLastModified.ToString(System.Globalization.CultureInfo.InvariantCulture);
					originalPath = workflowFile.OriginalPath;
				}
				else
				{
					// Other values are written as "{application name}.xml" with content type
					// text/xml and the current UTC time as the modified date.
					string fileName = name + ".xml";
					filePath = tempDstPath + "\\" + fileName;
					fileDescription = string.Empty;
					fileContentType = "text/xml";
					dateLastModified = now.ToString(System.Globalization.CultureInfo.InvariantCulture);
					originalPath = filePath;
					var serializer = new XmlSerializer(value.GetType());
					var stream = new StreamWriter(filePath, false, Encoding.UTF8);
					serializer.Serialize(stream, value);
					stream.Close();
				}
				// The size comes from the file just written, so the row reflects what is on disk.
				var fileInfo = new FileInfo(filePath);
				contextParameter["fileName"] = fileInfo.Name;
				contextParameter["fileSize"] = fileInfo.Length;
				contextParameter["fileContentType"] = fileContentType;
				contextParameter["fileDescription"] = fileDescription;
				contextParameter["fileOriginalPath"] = originalPath;
				contextParameter["fileDateLastModified"] = dateLastModified;
				contextParameter["filePath"] = filePath;
				break;
		}
	}

	#endregion
}
