/*
 * Handles two administration tasks for applications: rebuilding an application's compiled Web
 * Service proxy from a new WSDL download, and drawing the header and filter form of the
 * application pages. RegenerateProxy checks administrator rights and refuses applications linked
 * to a process activity. It then downloads and parses the WSDL, writes the .wsdl, .cs and .dll
 * files under a new numbered name, clears the application's stored parameters and web method, and
 * finally posts back to the application form. ShowHeader reads the list state (sort, order,
 * filter, page) from the request and writes it back as hidden fields, so list navigation keeps it.
 * Both methods build an ApplicationsManager from the page controller's database provider and
 * connection string, and write their HTML through the page controller.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
	using System;
	using System.IO;
	using System.Data;
	using System.Xml;
	using System.Net;
	using System.CodeDom.Compiler;
	using System.Web;
	using System.Web.Services;
	using System.Web.Services.Description;
	using Selnotec.Workflow;
	using Selnotec.Workflow.Engine;
	using Selnotec.Workflow.Processes.Design;
	using Selnotec.Web.UI;
	using Selnotec.Web.Services;
	using Selnotec.My.Data;
	using Selnotec.My.Collections;

	/// <summary>
	/// Defines a class that exposes methods to provide all the logic for the application pages.
	/// </summary>
	/// <remarks>
	/// This class is in charge of all the server side tasks performed with the application pages.
	/// </remarks>
	public partial class ApplicationPages 
	{
		#region externals...

		/// <summary>
		/// Regenerates the Web Service proxy
		/// </summary>
		/// <param name="pageController"></param>
		public static void RegenerateProxy(PageController pageController)
		{
			//Regenerates the proxy of a Web Service referenced by a specific IQ Automation Resource.
   
			#region getting needed parameters...
			int idApplication = pageController.GetInt32HttpParameter("ID_APPLICATION",-1);
			// The URL is the only input of the download; USERNAME and PASSWORD become the network
			// credentials of that request.
			string wsdlURL    = pageController.GetHttpParameter("WSDL_URL");
			string username	  = pageController.GetHttpParameter("USERNAME");
			string password	  = pageController.GetHttpParameter("PASSWORD");
			#endregion

			#region checking if the current user has the appropriate permissions
			// The rights check runs before any database, network or file work, so a
			// non-administrator causes no side effect.
			if(!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(
					pageController.GetLabel("ErrorTitleSecurity"),
					pageController.GetLabel("ErrorDescriptionUnauthorizedAccess")	
					);
				return;
			}
			#endregion

            #region Operations
			ApplicationsManager aManager = new ApplicationsManager(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);

			// The version is one above the number returned by GetLatestProxyVersion. For example,
			// a returned 3 for application 12 gives the base name WebService_12_4, which the
			// .wsdl, .cs and .dll extensions are appended to.
			int version = GetLatestProxyVersion(idApplication, pageController) + 1;
			string proxyFileFullName = pageController.ApplicationWebServicesProxiesPath + "/WebService_" + idApplication.ToString() + "_" + version.ToString();
			
			// Regeneration goes on only when the application is not linked to a process activity.
			// Otherwise an error is shown and nothing is written to disk.
			if (aManager.IsApplicationAssociatedToAProcessActivity(idApplication) == true)
			{
				pageController.WriteErrorMessage(
					pageController.GetLabel("ErrorTitleDeletionNotAllowed"),
					pageController.GetLabel("ErrorDescriptionProxyRegenerationNotAllowed")	
					);
				return;
			}

			HttpWebRequest wSDLRequest;
			try
			{
				// A malformed URI or an unknown scheme makes Create throw, and a scheme whose
				// request is not an HttpWebRequest fails the cast; the bare catch reports all of
				// these as an invalid WSDL URI.
				wSDLRequest = (HttpWebRequest)WebRequest.Create(wsdlURL); 
			}
			catch
			{
				pageController.WriteErrorMessage(
					pageController.GetLabel("ErrorTitleExecution"),
					pageController.GetLabel("ErrorDescriptionInvalidWSDLUri")	
					);
				return;
			}

			// The application form posts the stored password as spaces of the same length: the
			// stored one is then decrypted, as the application save does.
			if (!string.IsNullOrEmpty(password) && string.IsNullOrEmpty(password.Trim()))
			{
				// Reads the PASSWORD column of the first row of the APPLICATIONS table, so the
				// application must exist for this lookup to succeed.
				string storedPassword = DataAccess.GetStringFieldValue(aManager.GetApplication(idApplication, new string[] { "PASSWORD" }, pageController.CurrentUserIdentity.LanguageCode.ToUpper(), false).Tables["APPLICATIONS"].Rows[0], "PASSWORD");
				if (!string.IsNullOrEmpty(storedPassword))
				{
					// Mode "AES" uses DecryptAes with the configured key; any other mode uses
					// MD5Decrypt, with the key when one is set and without it when the key is null
					// or empty.
					password = pageController.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES"
						? Selnotec.My.Security.CryptographyHelper.DecryptAes(storedPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey)
						: (string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey) ? Selnotec.My.Security.CryptographyHelper.MD5Decrypt(storedPassword) : Selnotec.My.Security.CryptographyHelper.MD5Decrypt(storedPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey));
				}
			}

			wSDLRequest.Credentials = new NetworkCredential(username, password);

			WebResponse wSDLResponse = null;
			XmlTextReader tReader;
			try
			{
				// GetResponse throws a WebException for HTTP error statuses, which the handler
				// below sorts by message text.
				wSDLResponse = wSDLRequest.GetResponse();
				tReader = new XmlTextReader(wSDLResponse.GetResponseStream());     
			}
			catch(Exception e)
			{
				// Only exceptions of exactly type WebException are matched, and the tests run in
				// order: text containing "404" gives the not-found message, then "401" gives
				// unauthorized, then the timeout text gives the timeout message; anything else is
				// rethrown with its stack intact.
				if(e.GetType() == typeof(System.Net.WebException) && e.Message.Contains("404"))
				{
					pageController.WriteErrorMessage(
						pageController.GetLabel("ErrorTitleExecution"),
						pageController.GetLabel("ErrorDescriptionWSDLNotFound")	
						);
				}
				else
				{
					if(e.GetType() == typeof(System.Net.WebException) && e.Message.Contains("401"))
					{
						pageController.WriteErrorMessage(
							pageController.GetLabel("ErrorTitleExecution"),
							pageController.GetLabel("ErrorDescriptionWebServiceUnauthorizedAccess")	
							);
					}
					else
					{
						if(e.GetType() == typeof(System.Net.WebException) && e.Message.Contains("The operation has timed out"))
						{
							pageController.WriteErrorMessage(
								pageController.GetLabel("ErrorTitleExecution"),
								pageController.GetLabel("ErrorDescriptionWebServiceTimeoutAccess")
								);
						}
						else
						{
							throw;
						}
					}
				}

				// Every handled case stops here before any file is written.
				return;
			}

			// With no resolver, the reader does not fetch external DTDs or entities that the
			// downloaded document refers to.
			tReader.XmlResolver = null;

			ServiceDescription wSDLDocument; 
			try
			{
				// The true argument asks Read to validate the document against the WSDL schema; a
				// failure of parsing or validation is reported as an invalid WSDL.
				wSDLDocument = ServiceDescription.Read(tReader,true);
			}
			catch(Exception)
			{
				// the WSDL document is not valid:
				pageController.WriteErrorMessage(
					pageController.GetLabel("ErrorTitleHelpTextValidation"),
					pageController.GetLabel("ErrorDescriptionInvalidWSDL")	
					);
				return;
			}
			finally
			{
				// The finally block runs both on success and on the return in the catch, so the
				// reader and the response are closed either way; the response is set here because
				// reaching this block requires GetResponse to have succeeded.
				tReader.Close();
				wSDLResponse.Close();
			}
	
			// The WSDL file on disk is the input that DynamicProxy.Generate reads just below.
			wSDLDocument.Write(proxyFileFullName + ".wsdl");

			CompilerResults compilerResults = DynamicProxy.Generate(
				proxyFileFullName + ".wsdl",
				proxyFileFullName + ".cs",
				proxyFileFullName + ".dll"
				);
    		
			// On compilation errors the .wsdl and .cs files of this version are deleted and the
			// application's parameters and web method are left untouched.
			if(compilerResults.Errors.HasErrors == true)
			{
				#region dealing with errors...
				string fileZeClient = proxyFileFullName + ".wsdl";
			
				if(File.Exists(fileZeClient))
				{
					File.Delete(fileZeClient);
				}
			
				fileZeClient = proxyFileFullName + ".cs";
			
				if(File.Exists(fileZeClient))
				{
					File.Delete(fileZeClient);
				}

				string errors = "<br>";

				foreach(CompilerError error in compilerResults.Errors)
				{
					errors += "<br>" 
						+ error.ErrorText
						+ " in file " 
						+ error.FileName
						+ " (" 
						+ error.Line.ToString() 
						+ "," 
						+ error.Column.ToString() 
						+ ")";
				}

				pageController.WriteErrorMessage(
					pageController.GetLabel("ErrorTitleExecution"),
					pageController.GetLabel("ErrorDescriptionWebServiceCannotGenerateProxy"
					,errors
					)
					,false
					);

				return;
				#endregion
			}

			#region Removing Parameters
			// Every stored parameter of the application is removed one by one by its NUM_PARAM
			// value, which reads as -1 when the field is missing.
			DataSet dsParameters = aManager.GetParameters(idApplication,new string[] {"NUM_PARAM"}, null, null);

			foreach(DataRow row in dsParameters.Tables[0].Rows)
			{
				aManager.RemoveParameterCore(idApplication,DataAccess.GetInt32FieldValue(row,"NUM_PARAM",-1));
			}
			#endregion

			#region Removing WebMethod 
			// Passing null as the column list loads the whole application row, so
			// UpdateApplicationCore writes back a full row with only WEBMETHOD changed to null.
			DataSet ds = aManager.GetApplication(idApplication,null
				,pageController.CurrentUserIdentity.LanguageCode.ToUpper(),false);

			ds.Tables[0].Rows[0]["WEBMETHOD"] = DBNull.Value;

			aManager.UpdateApplicationCore(ds,false);
			#endregion
            #endregion

			#region Redirecting to the List Form
			// The page posts an auto-submitting form instead of redirecting, so ID_APPLICATION,
			// QUERY and the sort state reach the application form in the request body; sorting
			// defaults to NAME ascending.
			pageController.Write("<html>");
			pageController.Write("<body>");
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">",false);
			pageController.RegisterHiddenField("ID_APPLICATION",idApplication);
			pageController.RegisterHiddenField("QUERY","APPLICATION_FORM");
			pageController.RegisterHiddenField("SORTBY",pageController.GetHttpParameter("SORTBY","NAME"));
			pageController.RegisterHiddenField("ORDER",pageController.GetHttpParameter("ORDER","ASC"));
			pageController.Write("</form>");
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  document.getElementById('FORM_REDIR').submit();");
			pageController.Write("</script>");
			pageController.Write("</body>");
			pageController.Write("</html>");
			#endregion
        }

		#endregion
        
		#region internals...

		/// <summary>
		/// Show the header in the Application List and Form Pages.
		/// </summary>
		/// <param name="pageController"></param>
		/// <param name="pageMode">EDIT | NEW | LIST</param>
		/// <param name="showFilterFields"></param>
		private static void ShowHeader(PageController pageController,string pageMode,bool showFilterFields)
		{
			#region getting needed parameters...
			string locatorText		 = null;
			string objectName		 = null;
			// The default sort here is DISP_ORDER, and ACTIVE_ONLY counts as set only when its
			// value is exactly "Y".
			string sortBy			 = pageController.GetHttpParameter("SORTBY","DISP_ORDER");
			string order			 = pageController.GetHttpParameter("ORDER","ASC");
			string filter			 = pageController.GetHttpParameter("FILTER_FIELD");
			string filterValue		 = pageController.GetHttpParameter("FILTER_VALUE");
			bool isActiveResources   = pageController.GetHttpParameter("ACTIVE_ONLY","N")=="Y";
			int absolutePage		 = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE",1);
			int idApplication        = pageController.GetInt32HttpParameter("ID_APPLICATION",-1);
			#endregion

			#region getting data...
			ApplicationsManager aManager = new ApplicationsManager(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);

			// The two body tags differ only in the id attribute. In LIST mode the onload handler
			// refreshes FORM_SELECTION; otherwise it focuses NAME when that field is a text input,
			// or else DESCRIPTION.
			if(pageController.Request["QUERY"]=="APPLICATION_LIST")
			{
				pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\"" + (pageMode=="LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{if(document.getElementById('FORM_SAVE').NAME.type=='text'){document.getElementById('FORM_SAVE').NAME.focus();}else{document.getElementById('FORM_SAVE').DESCRIPTION.focus();}}\"") + ">");
			}
			else
			{
				pageController.Write("<body class=\"AdminPage\"" + (pageMode=="LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{if(document.getElementById('FORM_SAVE').NAME.type=='text'){document.getElementById('FORM_SAVE').NAME.focus();}else{document.getElementById('FORM_SAVE').DESCRIPTION.focus();}}\"") + ">");
			}

			pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

			// The application name is loaded only when an ID_APPLICATION parameter is present, and
			// -1 means none. A load failure is rethrown with a localized message and the original
			// exception as its inner exception.
			if(idApplication!=-1)
			{           
				DataSet ds;

				try 
				{
					ds = aManager.GetApplication(idApplication,new string [] {"NAME"}
						,pageController.CurrentUserIdentity.LanguageCode.ToUpper(),false);
				}
				catch(Exception ex)
				{
					throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"),ex);
				}
				
				objectName = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0],"NAME");
			}

			#region Register hidden fields.
			// FORM_PROCESS carries the application id under the ID_FOLDER field name.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">",false);
			pageController.RegisterHiddenField("QUERY","APPLICATION_LIST");
			pageController.RegisterHiddenField("ID_FOLDER",idApplication);
			pageController.Write("</form>");
			#endregion

			// An unrecognised page mode leaves locatorText null, so the title cell renders an
			// empty label.
			switch(pageMode)
			{
				#region pageMode EDIT
				case "LIST":
					locatorText = pageController.GetLabel("ApplicationHeaderTitleApplicationList");
					break;
				case "EDIT":
					pageController.Write("<tr class=\"Row\">");

					pageController.Write("<td class=\"Locator\">",false);
					pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("ApplicationHeaderExtraTitle") + "</a><span class=\"Label\"></span>",false);
					pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_PROCESS').submit();\"></a>",false);
					pageController.Write("</td>");

					pageController.Write("</tr>");

					// The name comes from the database and is HTML-encoded before it goes into the
					// markup.
					locatorText = HttpContext.Current.Server.HtmlEncode(objectName);
					break;
				#endregion
				#region pageMode NEW
				case "NEW":
					pageController.Write("<tr class=\"Row\">");

					pageController.Write("<td class=\"Locator\">",false);
					pageController.Write("<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("ApplicationHeaderExtraTitle")  + "</a>",false);
					pageController.Write("</td>");

					pageController.Write("</tr>");

					locatorText = pageController.GetLabel("ApplicationHeaderTitleAddApplication");
					break;
				#endregion
			}
			pageController.Write("<tr class=\"RowTitle\">");
			pageController.Write("<td class=\"Title\"><span class=\"Label\">" + locatorText + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			// When showFilterFields is false the filter table is hidden with display:none but
			// still rendered, so FORM_FILTER exists for the header links that submit it.
			pageController.Write("<table style=\"" + (showFilterFields ? "" : "display:none;") + "\" class=\"Filter\" cellpadding=\"0\"  cellspacing=\"0\" >");
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">",false);
			pageController.RegisterHiddenField("QUERY","APPLICATION_LIST");
			pageController.RegisterHiddenField("SHOWLIST",string.Empty);
			pageController.RegisterHiddenField("SORTBY",sortBy);
			pageController.RegisterHiddenField("ORDER",order);
			// ID_APPLICATION is posted empty, so a submission of the filter form carries no
			// selected application.
			pageController.RegisterHiddenField("ID_APPLICATION",string.Empty);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE",absolutePage);
			#endregion
			
			#region ----- Filter ---

			pageController.Write("<tr>");
			pageController.Write("<td class=\"FormValue\" width=\"100%\">",false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationFormHeaderFilterSearchOn") + "</span>",false);

			// The filter can search on two fields only, NAME and DESCRIPTION, each with a
			// localized label; the current FILTER_FIELD value is passed to BuildSelectOptions
			// together with these options.
			KeyedList filterKeyedList = new KeyedList();

			filterKeyedList.Add("NAME",pageController.GetLabel("ApplicationListBodyCellHeaderName"));

			filterKeyedList.Add("DESCRIPTION",pageController.GetLabel("ApplicationListBodyCellHeaderDescription"));

			pageController.Write("<select class=\"Select\" name=\"FILTER_FIELD\" >",false);

			pageController.BuildSelectOptions(filterKeyedList,filter);

			pageController.Write("</select>",false);

			// The posted filter value is echoed back HTML-encoded, so characters such as quotes
			// cannot close the value attribute.
			pageController.Write("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\"" + HttpContext.Current.Server.HtmlEncode(filterValue) + "\" />",false);

			// The Ok button sets SHOWLIST to Y just before the form submits.
			pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ApplicationFormHeaderFilterOk") + "\" onclick=\"document.getElementById('FORM_FILTER').SHOWLIST.value='Y'\" />",false);

			pageController.Write("<span class=\"Label\">&nbsp;&nbsp;&nbsp;" + pageController.GetLabel("ApplicationFormHeaderFilterActive") + "</span>",false);
  
			// Clicking the checkbox resets ABSOLUTE_PAGE to 1 and submits at once, so changing the
			// active-only filter always restarts the list at the first page.
			pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" name=\"ACTIVE_ONLY\" "
				+ (isActiveResources	 ? " checked=\"checked\"" : "")
				+ " value=\"Y\" onclick=\"javascript:{document.getElementById('FORM_FILTER').ABSOLUTE_PAGE.value=1;document.getElementById('FORM_FILTER').submit()}\" />",false);
			pageController.Write("</td>");

			pageController.Write("</tr>");
			#endregion
			
			pageController.Write("<tr class=\"ExtraLine\">");
			pageController.Write("<td></td>");
			pageController.Write("</tr>");
			// FORM_FILTER is closed only here, after the filter row, so the select, the text input
			// and the checkbox are all posted with it.
			pageController.Write("</form>");

			pageController.Write("</table>");
		}
		#endregion
	}
}
