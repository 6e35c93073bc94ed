/*
 * Handles the save request of the application administration page, covering application creation,
 * update, single and multiple deletion, and checking a web service WSDL for changes. It reads
 * every form value up front and rejects non-administrators. Only then does it build an
 * ApplicationsManager, and the flags derived from the ID, DEL_REQUEST, MULTI_DEL_REQUEST,
 * CHECK_CHANGES and WSDL_URL values pick exactly one branch. Web service applications also keep
 * proxy files (.wsdl, .cs, .dll) named after the application ID in
 * ApplicationWebServicesProxiesPath, and these are generated or removed together with the database
 * row. Every path that does not return early ends by writing a hidden form that posts itself back
 * to the list or edit view.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Web.Services.Description;
using System.CodeDom.Compiler;
using System.Text;
using System.Data;
using System.Reflection;

using Selnotec.Web.UI;
using Selnotec.Web.Services;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Security;

using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Web.Services;


namespace Selnotec.Workflow.Web.UI.Administration
{

	public partial class ApplicationPages
	{

		/// <summary>
		/// Errors are reported through pageController.WriteErrorMessage followed by a return, so
		/// the redirect form is written only when the chosen branch finished; exceptions rethrown
		/// from the check-changes branch propagate out of Save.
		/// </summary>
		public static void Save(PageController pageController)
		{
			string strMessage = null;
			string strTemporaryProxyFilePath;
			bool bIsConfigurationUpdated = false;
			bool bPasswordUpdated = false;
			bool bWebServiceContext = false;

			int nID_APPLICATION;
			string strSORTBY;
			string strORDER;
			System.Data.DataSet dataset;
			System.Data.DataRow datarow;
			string strNAME;
			string strDESCRIPTION;
			string strDEFAULTAPP;
			string strID_APP_TYPE;
			string strURL;
			string strWSDL_URL;
			string strWEBMETHOD;
			string strUSERNAME;
			string strPASSWORD;
			string strENCTYPE;
			int nDISP_ORDER;
			string strACTIVE;
			string strCONTEXT_SCHEMA;
			string strCONTEXT_SCHEMA_EMBEDDED;
			string strASSEMBLY;
			string strCLASS;
			string strTOKEN;
			string strCLIENT_ID;
			string strDEL_REQUEST;
			string strFILTER_FIELD;
			string strFILTER_VALUE;
			string strACTIVE_ONLY;
			int nABSOLUTE_PAGE;
			string strMULTI_DEL_REQUEST;
			bool bCHECK_CHANGES;

			bool bDELETION;
			bool bUPDATE;
			bool bROLLBACK;
			bool bAPP_RESTRICTED;

			// ID_APPLICATION defaults to -1, and any negative value selects the creation path
			// through bDELETION; positive values address an existing row.
			nID_APPLICATION = pageController.GetInt32HttpParameter("ID_APPLICATION", -1);
			strSORTBY = pageController.GetHttpParameter("SORTBY", "NAME");
			strORDER = pageController.GetHttpParameter("ORDER", "ASC");
			// The raw NAME parameter is read twice, once for the empty test and once for
			// Helper.EncodeName, so an empty name stays empty instead of being encoded.
			strNAME = (string.IsNullOrEmpty(pageController.GetHttpParameter("NAME")) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME"), true, null, pageController.AdministrationRestrictNamesToAnsi));
			strDESCRIPTION = pageController.GetHttpParameter("DESCRIPTION");
			strDEFAULTAPP = pageController.GetHttpParameter("DEFAULTAPP");
			strID_APP_TYPE = pageController.GetHttpParameter("ID_APP_TYPE", string.Empty);
			strURL = pageController.GetHttpParameter("URL");
			strWSDL_URL = pageController.GetHttpParameter("WSDL_URL");
			strWEBMETHOD = pageController.GetHttpParameter("WEBMETHOD");
			strUSERNAME = pageController.GetHttpParameter("USERNAME");
			strPASSWORD = pageController.GetHttpParameter("PASSWORD", string.Empty);
			strENCTYPE = pageController.GetHttpParameter("ENCTYPE", ApplicationDefaultEncoding);
			nDISP_ORDER = pageController.GetInt32HttpParameter("DISP_ORDER", 0);
			strACTIVE = pageController.GetHttpParameter("ACTIVE");
			strCONTEXT_SCHEMA = pageController.GetHttpParameter("CONTEXT_SCHEMA");
			strCONTEXT_SCHEMA_EMBEDDED = pageController.GetHttpParameter("CONTEXT_SCHEMA_EMBEDDED");
			// The assembly path is read from the request parameter whose name is the value of
			// ApplicationDefaultType, the same key later used as a column name on the row.
			strASSEMBLY = pageController.GetHttpParameter(ApplicationDefaultType);
			strCLASS = pageController.GetHttpParameter("CLASS");
			strTOKEN = pageController.GetHttpParameter("TOKEN");
			strCLIENT_ID = pageController.GetHttpParameter("CLIENT_ID");
			strDEL_REQUEST = pageController.GetHttpParameter("DEL_REQUEST", "N");
			strFILTER_FIELD = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
			strFILTER_VALUE = pageController.GetHttpParameter("FILTER_VALUE");
			strACTIVE_ONLY = pageController.GetHttpParameter("ACTIVE_ONLY", "N");
			nABSOLUTE_PAGE = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			strMULTI_DEL_REQUEST = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N");
			bCHECK_CHANGES = pageController.GetHttpParameter("CHECK_CHANGES") == "Y";

			Selnotec.Security.UserIdentity userIdentity = pageController.CurrentUserIdentity;
			// The authorization check comes before the manager is created, so a non-administrator
			// gets only the error page and no database or file work is done.
			if (!userIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			ApplicationsManager applicationsManager = new ApplicationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// When the name or description is missing and an assembly is given, both are derived
			// from the assembly name; without an assembly they stay empty and are stored as such.
			if (string.IsNullOrEmpty(strNAME) || string.IsNullOrEmpty(strDESCRIPTION))
			{
				if (!string.IsNullOrEmpty(strASSEMBLY))
				{
					string strTmp;
					bool bIsFileName = false;
					// For "C:\libs\My.Tools.dll" the last path segment "My.Tools.dll" splits into
					// My, Tools, dll; the loop keeps all but the last part, giving "MY_TOOLS_",
					// and the extension is dropped.
					if (strASSEMBLY.Contains("/") || strASSEMBLY.Contains(@"\"))
					{
						bIsFileName = true;
						// Label and Description are optional only for .NET Components
						string[] temp = strASSEMBLY.Split(new char[] { '\\', '/' });
						strTmp = temp[temp.Length - 1];
					}
					else
					{
						strTmp = strASSEMBLY;
					}
					string[] nameParts = strTmp.Split(new char[] { '.' });
					strTmp = "";

					for (int partIndex = 0; partIndex <= nameParts.Length - 2; partIndex++)
					{
						strTmp += nameParts[partIndex].ToUpper();
						strTmp += "_";
					}
					// A plain assembly name has no extension, so its last part is kept too:
					// "My.Tools" becomes "MY_" and then "MY_TOOLS_" before it is passed to
					// BuildApplicationName.
					if (!bIsFileName)
					{
						strTmp += nameParts[nameParts.Length - 1].ToUpper();
						strTmp += "_";
					}
					strTmp = applicationsManager.BuildApplicationName(strTmp);
					if (string.IsNullOrEmpty(strNAME))
					{
						strNAME = strTmp;
					}
					if (string.IsNullOrEmpty(strDESCRIPTION))
					{
						strDESCRIPTION = strTmp;
					}
				}
			}

			// A missing webhook token is generated from a new Guid's 36-character string; its 36
			// UTF-8 bytes encode to a 48-character Base64 token.
			if (strID_APP_TYPE.Equals("INWEBHOOK") && string.IsNullOrEmpty(strTOKEN))
			{
				Guid uuidGenerated = Guid.NewGuid();
				strTOKEN = Convert.ToBase64String(Encoding.UTF8.GetBytes(uuidGenerated.ToString()));
			}

			// A password made only of whitespace on an existing application is swapped for the
			// stored one, decrypted with the configured mode and key, and bPasswordUpdated then
			// stops the PASSWORD column from being rewritten further down.
			if (!string.IsNullOrEmpty(strPASSWORD) && string.IsNullOrEmpty(strPASSWORD.Trim()))
			{
				if (nID_APPLICATION > 0)
				{
					bPasswordUpdated = true;
					dataset = applicationsManager.GetApplication(nID_APPLICATION, new string[] { "PASSWORD" }, userIdentity.LanguageCode.ToUpper(), strDEFAULTAPP == "Y");
					datarow = dataset.Tables["APPLICATIONS"].Rows[0];
					if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(datarow, "PASSWORD")))
					{
						if (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES")
						{
							strPASSWORD = CryptographyHelper.DecryptAes(DataAccess.GetStringFieldValue(datarow, "PASSWORD"), pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
						}
						else
						{
							try
							{
								// Without a configured key the single-argument MD5Decrypt overload
								// is used; a decryption failure ends the request with the
								// exception message.
								strPASSWORD = (string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey)) ? CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(datarow, "PASSWORD")) : CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(datarow, "PASSWORD"), pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
							}
							catch (Exception exc)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), exc.Message);
								return;
							}
						}
					}
				}
			}

			// bDELETION is set for a negative ID and leads to the new-row path. bAPP_RESTRICTED
			// marks a single deletion. bROLLBACK asks for a name uniqueness check on an existing
			// row that is neither being deleted nor checked, and bUPDATE marks a request carrying
			// a WSDL URL.
			bool bArraySelection = strMULTI_DEL_REQUEST == "Y";
			bDELETION = nID_APPLICATION < 0;
			bAPP_RESTRICTED = strDEL_REQUEST == "Y";
			bROLLBACK = nID_APPLICATION > 0 && !bAPP_RESTRICTED && !bCHECK_CHANGES;
			bUPDATE = !string.IsNullOrEmpty(strWSDL_URL);

			pageController.BuildHtmlHeader(pageController.GetLabel("ApplicationPageTitle"), true, false,false, "HTML 5", true, true, true);
			// The version query string makes the script and stylesheet URLs change whenever
			// pageController.Version changes.
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
			if (bArraySelection)
			{
				// SELECTION is a comma-separated list of IDs; entries that are not valid Int32
				// values are skipped silently.
				foreach (var selectionEntry in pageController.GetHttpParameter("SELECTION").Split(Convert.ToChar(",")))
				{
					if ((ConvertHelper.IsInt32(selectionEntry)))
					{
						int applicationId = Convert.ToInt32(selectionEntry);
						try
						{
							// ID_APP_TYPE, NAME and bUPDATE are reloaded from each stored row
							// because the form values describe no single application here; the
							// name is used in the proxy-deletion alert.
							dataset = applicationsManager.GetApplication(applicationId, new string[] { "NAME", "ID_APP_TYPE", "WSDL_URL" }, userIdentity.LanguageCode.ToUpper(), true);
							strID_APP_TYPE = DataAccess.GetStringFieldValue(dataset.Tables[0].Rows[0], "ID_APP_TYPE");
							bUPDATE = DataAccess.GetStringFieldValue(dataset.Tables[0].Rows[0], "WSDL_URL", string.Empty) != string.Empty;
							strNAME = DataAccess.GetStringFieldValue(dataset.Tables[0].Rows[0], "NAME");
							// The first missing, undeletable or failing ID stops the loop with an
							// error, so IDs already processed stay deleted and ReOrderApplications
							// is not run.
							if (applicationsManager.ApplicationExists(applicationId))
							{
								if (applicationsManager.CanDeleteApplication(applicationId))
								{
									applicationsManager.DeleteApplicationCore(applicationId);
									if (strID_APP_TYPE.Equals("WEBSERVICE") & bUPDATE)
									{
										strTemporaryProxyFilePath = pageController.ApplicationWebServicesProxiesPath + "/WebService_" + applicationId.ToString() + ".wsdl";
										if (File.Exists(strTemporaryProxyFilePath))
										{
											File.Delete(strTemporaryProxyFilePath);
										}
										strTemporaryProxyFilePath = pageController.ApplicationWebServicesProxiesPath + "/WebService_" + applicationId.ToString() + ".cs";
										if (File.Exists(strTemporaryProxyFilePath))
										{
											File.Delete(strTemporaryProxyFilePath);
										}
										strTemporaryProxyFilePath = pageController.ApplicationWebServicesProxiesPath + "/WebService_" + applicationId.ToString() + ".dll";
										if (File.Exists(strTemporaryProxyFilePath))
										{
											try
											{
												File.Delete(strTemporaryProxyFilePath);
											}
											catch (Exception exc)
											{
												pageController.WriteAlert(string.Format(pageController.GetLabel("ErrorDescriptionProxyDLLMultiDeletion"), strNAME, exc.Message));
											}
										}
									}
								}
								else
								{
									pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionApplicationDeletionNotAllowed"));
									return;
								}
							}
							else
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
								return;
							}
						}
						catch (Exception exc)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
							return;
						}
					}
				}
				try
				{
					// Display orders are recomputed once after the whole selection is deleted
					// rather than after each row.
					applicationsManager.ReOrderApplications();
				}
				catch (Exception exc)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), exc);
					return;
				}
			}
			else if (bCHECK_CHANGES)
			{
				bool bI;
				try
				{
					// The WSDL at strWSDL_URL is compared, using the form credentials, with the
					// locally saved file WebService_<id>_<version>.wsdl, whose version part comes
					// from GetLatestProxyVersion.
					bI = Selnotec.Web.Services.DynamicProxy.IsWsdlChanged(pageController.ApplicationWebServicesProxiesPath + "/WebService_" + nID_APPLICATION.ToString() + "_" + GetLatestProxyVersion(nID_APPLICATION, pageController).ToString() + ".wsdl", strWSDL_URL, strUSERNAME, strPASSWORD);
				}
				catch (Exception exc)
				{
					// Only a WebException whose message contains "(500) Internal Server Error"
					// becomes a friendly error; any other exception is rethrown and leaves Save.
					if ((exc.GetType() == typeof(WebException) && exc.Message.Contains("(500) Internal Server Error")))
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionWebServiceInnaccessible"));
						return;
					}
					else
					{
						throw;
					}
				}

				// The result is only reported: strMessage and bIsConfigurationUpdated are posted
				// back through the CHECK_CHANGES_MESSAGE and HAS_CHANGED hidden fields and nothing
				// is saved.
				if (bI)
				{
					strMessage = pageController.GetLabel("ApplicationFormMessageCheckChangesChanged");
					bIsConfigurationUpdated = true;
				}
				else
				{
					strMessage = pageController.GetLabel("ApplicationFormMessageCheckChangesOK");
					bIsConfigurationUpdated = false;
				}
			}
			else
			{
				bool bNameExists;
				try
				{
					// This lookup is by name, not ID, and serves two checks: creation needs the
					// name to be absent, and single deletion needs it to be present.
					bNameExists = applicationsManager.ApplicationExists(strNAME);
				}
				catch (Exception exc)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
					return;
				}

				// On the creation path (negative ID) an existing application with the same name
				// blocks the insert.
				if (bDELETION & bNameExists)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueRecordAppName")));
					return;
				}

				try
				{
					// CanDeleteApplication is called only when a deletion was requested, because
					// && short-circuits; on other paths no deletion rule is evaluated.
					if (bAPP_RESTRICTED && !applicationsManager.CanDeleteApplication(nID_APPLICATION))
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionApplicationDeletionNotAllowed"));
						return;
					}
				}
				catch (Exception exc)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
					return;
				}

				if (bAPP_RESTRICTED && !bNameExists)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
					return;
				}
				// For an existing row the name must be free apart from this row's own ID, so
				// saving without renaming passes.
				if (bROLLBACK)
				{
					bool bNameAvailable;
					try
					{
						bNameAvailable = applicationsManager.IsApplicationNameAvailable(strNAME, nID_APPLICATION);
					}
					catch (Exception exc)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
						return;
					}

					if (!bNameAvailable)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueRecordAppName")));
						return;
					}
				}


				if (bAPP_RESTRICTED)
				{
					try
					{
						// The row is deleted before the proxy files are removed; a failure while
						// deleting a non-.dll file reaches the catch below after the row is
						// already gone, and ReOrderApplications is then skipped.
						applicationsManager.DeleteApplicationCore(nID_APPLICATION);

						if (strID_APP_TYPE.Equals("WEBSERVICE") & bUPDATE)
						{
							// Every file named "WebService_<id>" or starting with "WebService_<id>_" is removed, which covers
							// all proxy versions; a .dll that cannot be deleted only raises an
							// alert so the row deletion still stands.
							foreach (string strDirectory in Directory.GetFiles(pageController.ApplicationWebServicesProxiesPath, "WebService_" + nID_APPLICATION.ToString() + "*.*", SearchOption.TopDirectoryOnly))
							{
								if (File.Exists(strDirectory) && (string.Equals(Path.GetFileNameWithoutExtension(strDirectory), "WebService_" + nID_APPLICATION.ToString(), StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(strDirectory).StartsWith("WebService_" + nID_APPLICATION.ToString() + "_", StringComparison.OrdinalIgnoreCase)))
								{
									if (!strDirectory.EndsWith(".dll"))
									{
										File.Delete(strDirectory);
									}
									else
									{
										try
										{
											File.Delete(strDirectory);
										}
										catch (Exception e)
										{
											pageController.WriteAlert(pageController.GetLabel("ErrorDescriptionProxyDLLDeletion", e.Message));
										}
									}
								}
							}
						}

						applicationsManager.ReOrderApplications();
					}
					catch (Exception exc)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
						return;
					}
				}
				else
				{
					try
					{
						if (bDELETION)
						{
							// On the creation path an empty dataset supplies the table schema and
							// a detached new row that is only added to the table just before
							// saving.
							dataset = applicationsManager.GetEmptyApplication(strDEFAULTAPP == "Y");
							datarow = dataset.Tables["APPLICATIONS"].NewRow();
						}
						else
						{
							// The loaded column list covers all columns this method may write, so
							// the later assignments work on the one loaded row.
							dataset = applicationsManager.GetApplication(nID_APPLICATION, new string[] { "ID_APPLICATION", "NAME", "DESCRIPTION", "DEFAULTAPP", "ID_APP_TYPE", "URL", "WSDL_URL", "WEBMETHOD", "USERNAME", "PASSWORD", "ENCTYPE", "NB_UTILIZATION", "DISP_ORDER", "ACTIVE", "CONTEXT_SCHEMA", "CONTEXT_SCHEMA_EMBEDDED", ApplicationDefaultType, "CLASS", "TOKEN", "CLIENT_ID" }, userIdentity.LanguageCode.ToUpper(), strDEFAULTAPP == "Y");
							datarow = dataset.Tables["APPLICATIONS"].Rows[0];
						}
						if (bDELETION)
						{
							// A new ID that already has a WebService_<id>.dll in the proxy folder
							// is increased until free: if 12 is proposed and WebService_12.dll
							// exists, 13 is tried next.
							datarow["ID_APPLICATION"] = applicationsManager.GetNewApplicationIdentifier();
							datarow["DISP_ORDER"] = applicationsManager.GetNewApplicationDisplayOrder();
							while (File.Exists(pageController.ApplicationWebServicesProxiesPath + "/WebService_" + datarow["ID_APPLICATION"]?.ToString() + ".dll"))
							{
								datarow["ID_APPLICATION"] = Convert.ToInt32(datarow["ID_APPLICATION"]) + 1;
							}
						}
						else
						{
							datarow["DISP_ORDER"] = nDISP_ORDER;
						}
						// Making this application the default clears DEFAULTAPP on every row of
						// the DEFAULT_APPLICATION table, which is saved along with the dataset.
						if (strDEFAULTAPP == "Y")
						{
							for (int i = 0; i <= dataset.Tables["DEFAULT_APPLICATION"].Rows.Count - 1; i++)
							{
								dataset.Tables["DEFAULT_APPLICATION"].Rows[i]["DEFAULTAPP"] = null;
							}
						}
						datarow["NAME"] = strNAME;
						datarow["DESCRIPTION"] = strDESCRIPTION;
						// Webhook and non-interactive client types never get a DEFAULTAPP value
						// written, so their column keeps whatever the row already held.
						if (strID_APP_TYPE != "INWEBHOOK" && strID_APP_TYPE != "NONINTERACTIVECLIENT")
						{
							datarow["DEFAULTAPP"] = (strDEFAULTAPP == "Y") ? "Y" : "N";
						}
						datarow["ID_APP_TYPE"] = strID_APP_TYPE;
						// For component types a change of assembly clears class and method, and a
						// change of class clears method. On a new row the stored assembly is
						// DBNull, whose ToString is empty, so any non-empty assembly counts as a
						// change.
						if ((strID_APP_TYPE == "WCFSERVICE") || (strID_APP_TYPE == ApplicationDefaultType))
						{
							if (datarow[ApplicationDefaultType].ToString() != strASSEMBLY)
							{
								strCLASS = string.Empty;
								strWEBMETHOD = string.Empty;
							}
							datarow[ApplicationDefaultType] = strASSEMBLY;
							if (datarow["CLASS"].ToString() != strCLASS)
							{
								strWEBMETHOD = string.Empty;
							}
							datarow["CLASS"] = strCLASS;
							// Parameters are rebuilt only for an existing application whose method
							// changed; every stored parameter is removed first, and none are
							// recreated when the new method is empty.
							if (!bDELETION && Convert.ToString(datarow["WEBMETHOD"]) != strWEBMETHOD)
							{
								datarow["WEBMETHOD"] = strWEBMETHOD;
								dataset = applicationsManager.GetParameters(nID_APPLICATION, new string[] { "NUM_PARAM", "NAME", "ID_DATATYPE", "DIRECTION", "REQUIRED", "DEFAULT" }, new Selnotec.My.Collections.KeyedList(), null);
								foreach (DataRow dataAppRow in dataset.Tables[0].Rows)
								{
									applicationsManager.RemoveParameterCore(nID_APPLICATION, DataAccess.GetInt32FieldValue(dataAppRow, "NUM_PARAM", -1));
								}
								dataset.Dispose();

								// Context verification
								if (!string.IsNullOrEmpty(strWEBMETHOD))
								{
									ParameterInfo[] webMethodParameters = DynamicAssembly.GetParametersInfo(strASSEMBLY, strCLASS, strWEBMETHOD);
									if (webMethodParameters.Length == 1)
									{
										// A method taking exactly one parameter named
										// workflowcontext or wfgen_context, in any letter case,
										// runs in context mode and gets no individual parameters.
										bWebServiceContext = webMethodParameters[0].Name != null && (webMethodParameters[0].Name.ToLower() == "workflowcontext" || webMethodParameters[0].Name.ToLower() == "wfgen_context");
									}
									if (!bWebServiceContext)
									{
										dataset = DynamicAssembly.GetParameters(strASSEMBLY, strCLASS, strWEBMETHOD);
										DataSet currentAppParams = applicationsManager.GetEmptyParameter();
										DataSet dataTypes = applicationsManager.GetDataTypes("EN");
										// Each reflected parameter's WFG_TYPE is matched against
										// the DESCRIPTION of the English data types; the first
										// match gives ID_DATATYPE, and no match leaves it null.
										foreach (DataRow methodParamRow in dataset.Tables[0].Rows)
										{
											DataRow currentParam = currentAppParams.Tables["APPLICATION_PARAMETERS"].NewRow();
											// A number is requested for each row, and
											// UpdateParameterCore runs after each row is added and
											// before the next number is requested.
											currentParam["NUM_PARAM"] = applicationsManager.GetNewParameterNumber(nID_APPLICATION);
											string idDataType = null;
											foreach (DataRow dataTypesRow in dataTypes.Tables[0].Rows)
											{
												if ((dataTypesRow["DESCRIPTION"].ToString() == methodParamRow["WFG_TYPE"].ToString()))
												{
													idDataType = dataTypesRow["ID_DATATYPE"].ToString();
													break;
												}
											}

											currentParam["ID_APPLICATION"] = nID_APPLICATION;
											currentParam["NAME"] = (string.IsNullOrEmpty(methodParamRow["PARAM_NAME"].ToString()) ? string.Empty : Helper.EncodeName(methodParamRow["PARAM_NAME"].ToString(), false, null, pageController.AdministrationRestrictNamesToAnsi));
											currentParam["DESCRIPTION"] = methodParamRow["PARAM_NAME"].ToString();
											currentParam["ID_DATATYPE"] = idDataType;
											currentParam["DIRECTION"] = methodParamRow["PARAM_DIRECTION"].ToString();
											currentParam["DEFAULT"] = "N";
											currentParam["REQUIRED"] = "Y";

											currentAppParams.Tables["APPLICATION_PARAMETERS"].Rows.Add(currentParam);
											applicationsManager.UpdateParameterCore(currentAppParams);
										}

										dataset.Dispose();
										dataTypes.Dispose();
										currentAppParams.Dispose();
									}
								}
							}
						}
						else if (!strID_APP_TYPE.Equals("INWEBHOOK") && !strID_APP_TYPE.Equals("NONINTERACTIVECLIENT"))
						{
							datarow["URL"] = strURL;
						}

						if (strID_APP_TYPE.Equals("WEBSERVICE") & bUPDATE)
						{
							// The proxy base path combines the row's ID with the version from
							// GetLatestProxyVersion; the .wsdl, .cs and .dll files all share it.
							string strProxyBasePath = pageController.ApplicationWebServicesProxiesPath + "/WebService_" + datarow["ID_APPLICATION"]?.ToString() + "_" + GetLatestProxyVersion(nID_APPLICATION, pageController).ToString();
							if (bDELETION)
							{
								// Creation
								datarow["WSDL_URL"] = strWSDL_URL;
								// The proxy folder is created on demand; if that fails the request
								// ends before any row is added.
								if (!Directory.Exists(pageController.ApplicationWebServicesProxiesPath))
								{
									try
									{
										Directory.CreateDirectory(pageController.ApplicationWebServicesProxiesPath);
									}
									catch (Exception)
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionCannotCreateFolder"));
										return;
									}
								}
								// Load WSDL file
								HttpWebRequest httpWSDLRequest;
								try
								{
									httpWSDLRequest = (HttpWebRequest)WebRequest.Create(strWSDL_URL);
								}
								catch
								{
									pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionInvalidWSDLUri"));
									return;
								}
								// The form credentials are sent with the WSDL request, so
								// protected WSDL endpoints can be read.
								httpWSDLRequest.Credentials = new NetworkCredential(strUSERNAME, strPASSWORD);

								XmlTextReader tr;
								try
								{
									tr = new XmlTextReader(httpWSDLRequest.GetResponse().GetResponseStream());
								}
								catch (Exception exc)
								{
									// WebException messages are matched by substring: 404, 401,
									// timeout and 500 each get their own message, and anything
									// else is rethrown to the generic catch below.
									if ((exc.GetType() == typeof(WebException) && exc.Message.Contains("404")))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionWSDLNotFound"));
										return;
									}
									else if ((exc.GetType() == typeof(WebException) && exc.Message.Contains("401")))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionWebServiceUnauthorizedAccess"));
										return;
									}
									else if ((exc.GetType() == typeof(WebException) && exc.Message.Contains("The operation has timed out")))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionWebServiceTimeoutAccess"));
										return;
									}
									else if ((exc.GetType() == typeof(WebException) && exc.Message.Contains("(500) Internal Server Error")))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionWebServiceInnaccessible"));
										return;
									}
									else
									{
										throw;
									}
								}
								// With no resolver, external resources referenced by the WSDL are
								// not loaded while it is parsed.
								tr.XmlResolver = null;

								ServiceDescription sd;
								try
								{
									// A response that is not a valid WSDL ends the request with a
									// validation error before any file is written.
									sd = ServiceDescription.Read(tr, true);
								}
								catch (Exception)
								{
									pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleHelpTextValidation"), pageController.GetLabel("ErrorDescriptionInvalidWSDL"));
									return;
								}

								// The WSDL is saved to disk first because DynamicProxy.Generate
								// takes file paths and writes the .cs source and the compiled .dll
								// next to it.
								sd.Write(strProxyBasePath + ".wsdl");
								CompilerResults objCompileResult = Selnotec.Web.Services.DynamicProxy.Generate(strProxyBasePath + ".wsdl", strProxyBasePath + ".cs", strProxyBasePath + ".dll");

								// On compile errors the .wsdl and .cs files are removed and the
								// row is not saved; each error appears as "<br>text in file name
								// (line,column)" inside the message.
								if (objCompileResult.Errors.HasErrors)
								{
									strTemporaryProxyFilePath = strProxyBasePath + ".wsdl";
									if (File.Exists(strTemporaryProxyFilePath))
									{
										File.Delete(strTemporaryProxyFilePath);
									}
									strTemporaryProxyFilePath = strProxyBasePath + ".cs";
									if (File.Exists(strTemporaryProxyFilePath))
									{
										File.Delete(strTemporaryProxyFilePath);
									}

									string strErrors = "<br>";
									foreach (CompilerError err in objCompileResult.Errors)
									{
										strErrors += "<br>" + err.ErrorText + " in file " + err.FileName + " (" + err.Line.ToString() + "," + err.Column.ToString() + ")";
									}
									pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionWebServiceCannotGenerateProxy", strErrors));

									return;
								}
							}
							else
							{
								// On update the proxy is not regenerated; only the stored WSDL_URL
								// is replaced when it differs.
								if (DataAccess.GetStringFieldValue(datarow, "WSDL_URL") != strWSDL_URL)
								{
									datarow["WSDL_URL"] = strWSDL_URL;
								}

								// An existing web service application must have a method chosen
								// before anything else is saved.
								if (string.IsNullOrEmpty(strWEBMETHOD))
								{
									pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleHelpTextValidation"), pageController.GetLabel("ErrorDescriptionNoWebMethodSelected"));
									return;
								}

								if (datarow["WEBMETHOD"].ToString() != strWEBMETHOD)
								{
									datarow["WEBMETHOD"] = strWEBMETHOD;
									dataset = applicationsManager.GetParameters(nID_APPLICATION, new string[] { "NUM_PARAM", "NAME", "ID_DATATYPE", "DIRECTION", "REQUIRED", "DEFAULT" }, new Selnotec.My.Collections.KeyedList(), null);
									foreach (DataRow dataAppRow in dataset.Tables[0].Rows)
									{
										applicationsManager.RemoveParameterCore(nID_APPLICATION, DataAccess.GetInt32FieldValue(dataAppRow, "NUM_PARAM", -1));
									}
									dataset.Dispose();
									// The new parameter list is read from the existing proxy DLL
									// for the chosen method, after all stored parameters have been
									// removed.
									dataset = Selnotec.Workflow.Web.Services.DynamicProxy.GetParameters(strProxyBasePath + ".dll", strWEBMETHOD);
									DataSet currentAppParams = applicationsManager.GetEmptyParameter();
									DataSet dataTypes = applicationsManager.GetDataTypes("EN");
									DataRow currentParam;
									foreach (DataRow appParamRow in dataset.Tables[0].Rows)
									{
										// Gérer si l'application fourni déjà à son proxy les champs de connexion au WEBSERVICE
										if (DataAccess.GetStringFieldValue(appParamRow, "PARAM_NAME", string.Empty).Equals("WFG_WS_URL") || DataAccess.GetStringFieldValue(appParamRow, "PARAM_NAME", string.Empty).Equals("WFG_WS_USERNAME") || DataAccess.GetStringFieldValue(appParamRow, "PARAM_NAME", string.Empty).Equals("WFG_WS_PASSWORD"))
										{
											pageController.WriteErrorMessage(pageController.GetLabel("ApplicationParameterErrorDescriptionCreation"), pageController.GetLabel("ApplicationParameterErrorDescriptionNotSupportedParameterName"));
											return;
										}

										currentParam = currentAppParams.Tables["APPLICATION_PARAMETERS"].NewRow();
										currentParam["NUM_PARAM"] = applicationsManager.GetNewParameterNumber(nID_APPLICATION);
										string idDataType = null;
										foreach (DataRow dataTypesRow in dataTypes.Tables[0].Rows)
										{
											if ((dataTypesRow["DESCRIPTION"].ToString() == appParamRow["WFG_TYPE"].ToString()))
											{
												idDataType = dataTypesRow["ID_DATATYPE"].ToString();
												break;
											}
										}
										currentParam["ID_APPLICATION"] = nID_APPLICATION;
										currentParam["NAME"] = (string.IsNullOrEmpty(appParamRow["PARAM_NAME"].ToString()) ? string.Empty : Helper.EncodeName(appParamRow["PARAM_NAME"].ToString(), false, null, pageController.AdministrationRestrictNamesToAnsi));
										currentParam["DESCRIPTION"] = appParamRow["PARAM_NAME"].ToString();
										currentParam["ID_DATATYPE"] = idDataType;
										currentParam["DIRECTION"] = appParamRow["PARAM_DIRECTION"].ToString();
										currentParam["DEFAULT"] = "N";
										currentParam["REQUIRED"] = "Y";

										currentAppParams.Tables["APPLICATION_PARAMETERS"].Rows.Add(currentParam);
										applicationsManager.UpdateParameterCore(currentAppParams);
									}

									// Ajouter des paramètres supplémentaires pour le connexion au web service selon les règles de gestion
									currentParam = currentAppParams.Tables["APPLICATION_PARAMETERS"].NewRow();
									currentParam["NUM_PARAM"] = applicationsManager.GetNewParameterNumber(nID_APPLICATION);
									currentParam["ID_APPLICATION"] = nID_APPLICATION;
									currentParam["NAME"] = "WFG_WS_URL";
									currentParam["DESCRIPTION"] = "Url of the web service";
									currentParam["ID_DATATYPE"] = "TEXT";
									currentParam["DIRECTION"] = "IN";
									currentParam["DEFAULT"] = "N";
									currentParam["REQUIRED"] = "N";

									currentAppParams.Tables["APPLICATION_PARAMETERS"].Rows.Add(currentParam);
									applicationsManager.UpdateParameterCore(currentAppParams);

									currentParam = currentAppParams.Tables["APPLICATION_PARAMETERS"].NewRow();
									currentParam["NUM_PARAM"] = applicationsManager.GetNewParameterNumber(nID_APPLICATION);
									currentParam["ID_APPLICATION"] = nID_APPLICATION;
									currentParam["NAME"] = "WFG_WS_USERNAME";
									currentParam["DESCRIPTION"] = "Username to accces the web service";
									currentParam["ID_DATATYPE"] = "TEXT";
									currentParam["DIRECTION"] = "IN";
									currentParam["DEFAULT"] = "N";
									currentParam["REQUIRED"] = "N";

									currentAppParams.Tables["APPLICATION_PARAMETERS"].Rows.Add(currentParam);
									applicationsManager.UpdateParameterCore(currentAppParams);

									currentParam = currentAppParams.Tables["APPLICATION_PARAMETERS"].NewRow();
									currentParam["NUM_PARAM"] = applicationsManager.GetNewParameterNumber(nID_APPLICATION);
									currentParam["ID_APPLICATION"] = nID_APPLICATION;
									currentParam["NAME"] = "WFG_WS_PASSWORD";
									currentParam["DESCRIPTION"] = "Password to access the web service";
									currentParam["ID_DATATYPE"] = "TEXT";
									currentParam["DIRECTION"] = "IN";
									currentParam["DEFAULT"] = "N";
									currentParam["REQUIRED"] = "N";

									currentAppParams.Tables["APPLICATION_PARAMETERS"].Rows.Add(currentParam);
									applicationsManager.UpdateParameterCore(currentAppParams);

									dataset.Dispose();
									dataTypes.Dispose();
									currentAppParams.Dispose();
								}
							}
						}

						// The component type (ApplicationDefaultType) stores no credentials. Other
						// types store USERNAME, and PASSWORD is skipped when a whitespace-only
						// password kept the stored value or the type is webhook or non-interactive
						// client.
						if (strID_APP_TYPE != ApplicationDefaultType)
						{
							datarow["USERNAME"] = strUSERNAME;

							if (!bPasswordUpdated && strID_APP_TYPE != "INWEBHOOK" && strID_APP_TYPE != "NONINTERACTIVECLIENT")
							{
								if (!string.IsNullOrEmpty(strPASSWORD))
								{
									// AES mode uses the configured key; otherwise MD5Encrypt is
									// used with the key if one is set and without it if not, and
									// an empty password stores DBNull.
									if (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES")
									{
										datarow["PASSWORD"] = CryptographyHelper.EncryptAes(strPASSWORD, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
									}
									else if (string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey))
									{
										datarow["PASSWORD"] = CryptographyHelper.MD5Encrypt(strPASSWORD);
									}
									else
									{
										datarow["PASSWORD"] = CryptographyHelper.MD5Encrypt(strPASSWORD, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
									}
								}
								else
								{
									datarow["PASSWORD"] = DBNull.Value;
								}
							}
						}

						datarow["ACTIVE"] = (strACTIVE == "Y") ? "Y" : "N";
						// Encoding and context schema apply only to applications without a WSDL
						// URL and outside the component, webhook and non-interactive client types.
						if (!bUPDATE && strID_APP_TYPE != "WCFSERVICE" && strID_APP_TYPE != ApplicationDefaultType && strID_APP_TYPE != "INWEBHOOK" && strID_APP_TYPE != "NONINTERACTIVECLIENT")
						{
							datarow["ENCTYPE"] = strENCTYPE;
							datarow["CONTEXT_SCHEMA"] = strCONTEXT_SCHEMA;
							datarow["CONTEXT_SCHEMA_EMBEDDED"] = (strCONTEXT_SCHEMA_EMBEDDED == "Y") ? "Y" : "N";
						}

						switch (strID_APP_TYPE)
						{
							case "INWEBHOOK":
								datarow["TOKEN"] = strTOKEN;
								break;
							case "NONINTERACTIVECLIENT":
								datarow["CLIENT_ID"] = strCLIENT_ID;
								break;
						}

						if (bDELETION)
						{
							// A new row is added to the table only now, after all its columns are
							// filled, so a failure earlier leaves nothing to insert.
							dataset.Tables["APPLICATIONS"].Rows.Add(datarow);
						}
						// The ID is read back from the row before saving, so after a creation the
						// redirect opens the new application's ID rather than -1.
						nID_APPLICATION = DataAccess.GetInt32FieldValue(datarow, "ID_APPLICATION", -1);
						applicationsManager.UpdateApplicationCore(dataset, strDEFAULTAPP == "Y");
						dataset.Dispose();
					}
					catch (Exception exc)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
						return;
					}
				}
			}

			pageController.Write("<body>");

			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
			// After a single or multiple deletion the redirect goes to the list with no ID;
			// otherwise it reopens the edit form of the saved application.
			pageController.RegisterHiddenField("ID_APPLICATION", (bAPP_RESTRICTED | bArraySelection) ? string.Empty : nID_APPLICATION.ToString());
			pageController.RegisterHiddenField("QUERY", (bAPP_RESTRICTED | bArraySelection) ? "APPLICATION_LIST" : "APPLICATION_FORM");
			// Sort, filter, active-only and page values are posted back unchanged, so the list
			// returns to the state it had before the save.
			pageController.RegisterHiddenField("SORTBY", strSORTBY);
			pageController.RegisterHiddenField("ORDER", strORDER);
			pageController.RegisterHiddenField("FILTER_FIELD", strFILTER_FIELD);
			pageController.RegisterHiddenField("FILTER_VALUE", strFILTER_VALUE);
			pageController.RegisterHiddenField("ACTIVE_ONLY", strACTIVE_ONLY);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", nABSOLUTE_PAGE);

			if (bCHECK_CHANGES)
			{
				pageController.RegisterHiddenField("CHECK_CHANGES_MESSAGE", strMessage);
				pageController.RegisterHiddenField("HAS_CHANGED", bIsConfigurationUpdated ? "Y" : "N");
			}

			pageController.Write("</form>");
			// The script submits the hidden form as soon as the page loads, which performs the
			// redirect as a POST.
			pageController.Write("<script>");
			pageController.Write("document.getElementById('FORM_REDIR').submit();");
			pageController.Write("</script>");

			pageController.Write("</body>");
			pageController.Write("</html>");
		}

	}
}
