/*
 * Renders the administration dialog that maps directory attributes onto user or group fields, and
 * stores the mapping the administrator submits. ShowUserForm and ShowGroupForm each read one
 * directory row and turn its stored XML mapping, or a connector default when none is stored, into
 * a Hashtable through LoadFieldsMapping. They then call ShowHeader for the head, client script and
 * tabs, and write one table row per field through DisplayMappingLine. The form posts
 * QUERY=MAPPING_SAVE with OBJECT_TYPE, DIRECTORY_ID and CLOSE, which Save reads to rebuild the XML
 * and write it to FIELDS_MAPPING_USERS or FIELDS_MAPPING_GROUPS. All output goes through the one
 * PageController, so the calls must run in page order: header, then form body, then footer.
 */
using System;
using System.Data;
using System.Collections;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Directories.Synchronization;
using Selnotec.Directories.Synchronization.Connectors;

namespace Selnotec.Workflow.Web.UI.Administration
{
	using System.Xml; /// <summary>
	/// Directory mapping pages.
	/// </summary>
	public class DirectoryMappingPages
	{
		/// <summary>
		/// Displays a html mapping line (UI)
		/// </summary>
		/// <param name="fieldCaption">the field caption</param>
		/// <param name="fieldName">the field name</param>
		/// <param name="fieldsMapping">the existing field mapping</param>
		/// <param name="attributes">the list of avalaible attributes</param>
		/// <param name="readOnly">read only mode</param>
		/// <param name="displaySelectItems">display select or text</param>
		private static void DisplayMappingLine (  PageController pageController
											,     string fieldCaption
											,     string fieldName
											,     Hashtable fieldsMapping
											,     KeyedList attributes
											,     bool readOnly
											,     bool displaySelectItems )
		{
			// Emits one row: a caption cell and a value cell whose control is named after
			// fieldName. The posted key therefore equals the mapping key that Save reads back with
			// GetHttpParameter, and the key that verif checks in the client script.
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + fieldCaption + "</span></td>");
			pageController.Write("<td class=\"CellValue\">");
			if(displaySelectItems)
			{
				// With readOnly the select gets the disabled attribute. Under standard HTML a
				// disabled control is not submitted with the form.
				pageController.Write("<select class=\"Select\" style=\"width:245px;\" name=\"" + fieldName + "\" " + (readOnly ? "disabled" : "") + ">");
				// This first option has an empty value, so the administrator can leave a field
				// unmapped. Save writes no field element for an empty value.
				pageController.Write("<option value=\"\">" + pageController.GetLabel("MappingFormSelectItem") + "</option>");
				// Receives the current mapped value, or null when the map has no entry for
				// fieldName, because a Hashtable indexer returns null for a missing key.
				pageController.BuildSelectOptions(attributes, fieldsMapping[fieldName]);
				pageController.Write("</select>");
			}
			else
			{
				// For a missing key, ?.ToString() gives null and concatenation treats null as
				// empty, so value="" is written. Values that came from stored XML were already
				// HTML-encoded by LoadFieldsMapping before they reach this attribute.
				pageController.Write("<input type=\"text\" class=\"InputText\" name=\"" + fieldName + "\" maxlength=\"255\" value=\"" + fieldsMapping[fieldName]?.ToString() + "\" " + (readOnly ? "disabled" : "") + " />");
			}
			pageController.Write("</td>");
			pageController.Write("</tr>");
		}

		/// <summary>
		/// Loads the fields mapping.
		/// </summary>
		/// <param name="pageController">the page controller</param>
		/// <param name="xmlMapping">XML mapping</param>
		/// <param name="connector">the connector</param>
		/// <param name="objectType">the object type</param>
		/// <returns>Fields mapping</returns>
		private static Hashtable LoadFieldsMapping ( PageController pageController, string xmlMapping, string connector, string objectType )
		{
			// Returns field name to attribute name pairs. The map can come back empty, and every
			// row is then rendered with no value.
			Hashtable map = new Hashtable();
			XmlDocument doc = new XmlDocument();
			// With no stored XML, the defaults depend on the connector type. Any connector other
			// than ADS or SELF_PROVISIONING, or an objectType other than the ones matched below,
			// leaves the map empty. For example, an LDAP directory with no stored mapping opens
			// with every field blank.
			if(string.IsNullOrEmpty(xmlMapping))
			{
				switch(connector)
				{
					case "ADS":
					{
						switch(objectType)
						{
							case "User":
							{
								SynchronizationManager.LoadUserFieldsMapping(map);
								break;
							}
							case "Group":
							{
								SynchronizationManager.LoadGroupFieldsMapping(map);
								break;
							}
						}
						break;
					}
					// SELF_PROVISIONING has a default only for users, so a group request here
					// returns an empty map.
					case "SELF_PROVISIONING":
					{
						if(objectType == "User")
						{
							SynchronizationManager.LoadEmptyUserFieldsMapping(map);
						}
						break;
					}
				}
			} 
			else
			{
				// LoadXml throws on malformed XML. Both callers catch the exception and show the
				// mapping recovery error.
				doc.LoadXml(xmlMapping);
				// GetElementsByTagName finds field elements at any depth, in document order.
				XmlNodeList nodes = doc.GetElementsByTagName("field");
				for(int i=0; i<nodes.Count; i++)
				{
					// A field element without a key attribute is stored under String.Empty.
					var key =  nodes[i].Attributes["key"] != null ? nodes[i].Attributes["key"].Value : String.Empty;
					// The inner text is HTML-encoded here so it can be placed directly into the
					// value attribute of a text input. For example, a&b is stored as a&amp;b.
					var value = pageController.Server.HtmlEncode(nodes[i].InnerText);
					// Hashtable.Add throws on a duplicate key, so two field elements with the same
					// key, or two without a key, make the whole load fail and the caller shows the
					// recovery error.
					map.Add(key, value);
				}
			}
			return map;
		}

		/// <summary>
		/// Displays the header.
		/// </summary>
		/// <param name="pageController">the page controller</param>
		/// <param name="mappingType">the mapping type (user/group)</param>
		/// <param name="requiredFields">the required fields</param>
		/// <param name="activeUserMapping">allow user mapping type</param>
		/// <param name="activeGroupMapping">allow group mapping type</param>
		public static void ShowHeader ( PageController pageController, string mappingType, string[] requiredFields, bool activeUserMapping, bool activeGroupMapping )
		{
			// read connector fields attributes
			var fields = new KeyedList();
			// The captions used in the required-field alerts come from UserPages or GroupPages.
			// Any mappingType other than "User" takes the group list.
			if(mappingType == "User")
			{
				UserPages.BuildFilteredFields(pageController, fields);
			}
			else
			{
				GroupPages.BuildFilteredFields(pageController, fields);
			}

			// BuildHtmlHeader starts the document. This method writes the rest of the head and
			// closes it with </head> further down.
			pageController.BuildHtmlHeader(pageController.GetLabel("MappingHeaderTitle"), false, false, false, "HTML 5", true);
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
			pageController.Write("<script type=\"text/javascript\">");
			// Retitles the dialog in the parent window. The page is therefore meant to run inside
			// a frame whose parent defines $WFD_DIRECTORY_LVL2.
			pageController.Write("window.parent.$WFD_DIRECTORY_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("MappingHeaderTitle") + "\");");
			// verif is the client check run by both save buttons. It gets one if-block per
			// required field, in array order, so the first empty field raises an alert and stops
			// the submit.
			pageController.Write("function verif(saveAndClose)");
			pageController.Write("{");
			foreach(var field in requiredFields)
			{
				// The regex trims leading and trailing whitespace, so a value made only of spaces
				// counts as empty. The field name is read as a property of the form, so it must
				// match an input name written by DisplayMappingLine. For example, "USERNAME"
				// becomes document.getElementById('FORM_MAPPING').USERNAME.value.
				pageController.Write("if(document.getElementById('FORM_MAPPING')." + field + ".value.replace(/^\\s*|\\s*$/g,'') == '') {");
				// The field's caption from fields is inserted into the error label. Single quotes
				// are escaped so the JavaScript string literal is not cut short.
				pageController.Write("  alert('" + String.Format(pageController.GetLabel("ErrorMappingFieldMissing"), fields[field].ToString()).Replace("'", "\\'") + "', '" + pageController.GetLabel("ProcessMenuExitFullScreen") + "');");
				pageController.Write("  return false;");
				pageController.Write("}");
			}
			// Sets CLOSE to Y or N. Save reads this value to choose between closing the dialog and
			// showing the form again.
			pageController.Write("document.getElementById('FORM_MAPPING').CLOSE.value = (saveAndClose ? 'Y' : 'N');");
			pageController.Write("document.getElementById('FORM_MAPPING').submit();");
			pageController.Write("}");
			// Closes the parent dialog without submitting anything. Only the Close footer button
			// calls it.
			pageController.Write("function closeDialog()");
			pageController.Write("{");
			pageController.Write("  window.parent.$WFD_DIRECTORY_LVL2.dialog('close');");
			pageController.Write("}");
			pageController.Write("</script>");
			pageController.Write("</head>");
			pageController.Write("<body id=\"DialogWithHeaderTabs\" class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");
			pageController.Write("<table class=\"HeaderWithTabs\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellTabs\">");
			pageController.Write("<table class=\"TableTabs\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// The tab of the current mappingType gets the selected class, and the other gets
			// DisabledLink. The link works only when activeUserMapping is true: it changes QUERY
			// on FORM_MAPPING and submits, so DIRECTORY_ID is sent along. The script runs only on
			// click, after the form written by the caller exists.
			pageController.Write("<td class=\"CellTab\"><ul class=\"Tab\" id='Tab'><li " + (mappingType == "User" ? "class=\"selected\"" : "class=\"DisabledLink\"") + "><a class=\"Link\" " + (activeUserMapping ? "href=\"javascript:{document.getElementById('FORM_MAPPING').QUERY.value='MAPPING_USER_FORM';document.getElementById('FORM_MAPPING').submit();}\"" : "href=\"#\" disabled") + ">" + pageController.GetLabel("MappingMenuEditUser") + "</a></li>", false);
			// Same construction for the group tab, driven by activeGroupMapping and
			// QUERY=MAPPING_GROUP_FORM.
			pageController.Write("<li " + (mappingType == "Group" ? "class=\"selected\"" : "class=\"DisabledLink\"") + "><a class=\"Link\" " + (activeGroupMapping ? "href=\"javascript:{document.getElementById('FORM_MAPPING').QUERY.value='MAPPING_GROUP_FORM';document.getElementById('FORM_MAPPING').submit();}\"" : "href=\"#\" disabled") + ">" + pageController.GetLabel("MappingMenuEditGroup") + "</a></li>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
		}

		/// <summary>
		/// Show user mapping form
		/// </summary>
		/// <param name="pageController">the page controller</param>
		public static void ShowUserForm ( PageController pageController )
		{
			// Only administrators get the form. Anyone else gets only the security error message
			// and nothing else is written.
			if(!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
			bool activeMapping = false;
			Hashtable map;
			// Defaults to -1 when the parameter is absent. If the lookup then yields no table or
			// row, the access below throws and the catch reports that the record does not exist.
			int dirId = pageController.GetInt32HttpParameter("DIRECTORY_ID", -1);
			string xmlMapping;
			string syncType;
			string syncField;
			string ldapUsersQuery;
			string ldapGroupsQuery;
			bool readOnly;
			KeyedList ldapUsersAttributes = null;
			DataSet ds = null;
			var drtMgr = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			try
			{
				// The catch below handles any failure in this block. ds stays null there if
				// GetDirectory itself threw, which is why the catch disposes it with ?.
				ds = drtMgr.GetDirectory(dirId);
				DataRow userDr = ds.Tables["DIRECTORIES" ].Rows[0];
				xmlMapping = DataAccess.GetStringFieldValue(userDr, "FIELDS_MAPPING_USERS");
				syncType = DataAccess.GetStringFieldValue(userDr, "TYPE");
				ldapUsersQuery = DataAccess.GetStringFieldValue(userDr, "LDAP_QUERY_USERS");
				ldapGroupsQuery = DataAccess.GetStringFieldValue(userDr, "LDAP_QUERY_GROUPS");
				syncField = DataAccess.GetStringFieldValue(userDr, "SYNC_FIELD_USER");
				// ADS directories are shown read-only: DisplayMappingLine disables each control
				// and both save buttons are disabled.
				readOnly = syncType == "ADS";
				ds.Dispose();
			}
			catch
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
				ds?.Dispose();
				return;
			}
			try
			{
				// A malformed or duplicate-keyed stored mapping stops the page here, before any
				// header is written.
				map = LoadFieldsMapping(pageController, xmlMapping, syncType, "User");
			}
			catch
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorGeneralLoadingDataDescription"), pageController.GetLabel("ErrorDescriptionMappingRecovery"));
				return;
			}

			// Only LDAP directories get an attribute list. For other types ldapUsersAttributes
			// stays null and activeMapping stays false, so every row is a text box.
			if ( syncType == "LDAP" )
		    {
			    // A semicolon is appended when the query lacks one: "abc" is passed as "abc;",
			    // while "abc;" is passed unchanged. An empty query gives null and therefore text
			    // boxes.
			    ldapUsersAttributes = !string.IsNullOrEmpty(ldapUsersQuery) ? LdapConnector.GetLdapAttributes(
				    ldapUsersQuery.EndsWith(";") ? ldapUsersQuery : ldapUsersQuery + ";") : null;
			    // A select is shown unless the query asks for "*". Then the attributes cannot be
			    // listed, so a text box is shown instead. So is it when the list is null or empty.
			    activeMapping = ldapUsersAttributes != null && ldapUsersAttributes.Count > 0
				                    && !ldapUsersAttributes.Contains("*");
		    }
			// Recovery of directory fields
			string[] requiredFields = SynchronizationManager.GetRequiredUserFields(syncField); 
			
			// display page header
			ShowHeader(pageController, "User", requiredFields, true, (syncType != "LDAP" && syncType != "SELF_PROVISIONING" ) || (syncType == "LDAP" && !string.IsNullOrEmpty(ldapGroupsQuery)));
			// Form
			pageController.Write("<form style=\"margin:0px;\" method=\"post\" name=\"FORM_MAPPING\" id=\"FORM_MAPPING\" action=\"" + pageController.ScriptPath + "\">", false);
			// QUERY starts as MAPPING_SAVE, and CLOSE is filled in by verif before submit.
			// OBJECT_TYPE=USERS tells Save which field list and which column to use.
			pageController.RegisterHiddenField("QUERY", "MAPPING_SAVE");
			pageController.RegisterHiddenField("CLOSE", "");
			pageController.RegisterHiddenField("OBJECT_TYPE", "USERS");
			pageController.RegisterHiddenField("DIRECTORY_ID", dirId);
			pageController.Write("<div class=\"DivContentBodyWrapper\">");
			pageController.Write("<div class=\"DivContentBody mapping\">");
			pageController.Write("<table class=\"ContentBody\" cellspacing=\"0\" cellpadding=\"0\" >");
			// Display mapping line
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyUserNameField"), "USERNAME", map, ldapUsersAttributes, readOnly, activeMapping);
			// SELF_PROVISIONING directories get no PASSWORD row. Save still asks the request for
			// PASSWORD, finds nothing and writes no element for it.
			if(syncType != "SELF_PROVISIONING")
			{
				DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyPasswordField"), "PASSWORD", map, ldapUsersAttributes, readOnly, activeMapping);
			}
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyNameField"), "LASTNAME", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyFirstNameField"), "FIRSTNAME", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyEmailField"), "EMAIL", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyDefaultTimeZoneField"), "ID_TIMEZONE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyManagerField"), "MANAGER", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyPhoneField"), "PHONE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyMobileField"), "MOBILE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyFaxField"), "FAX", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyPagerField"), "PAGER", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyOfficeField"), "OFFICE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyDepartmentField"), "DEPARTMENT", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyCompanyField"), "COMPANY", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyJobTitleField"), "JOBTITLE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyEmployeeTypeField"), "EMPLOYEETYPE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyInitialsField"), "INITIALS", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyTitleField"), "PERSONALTITLE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyEmployeeNumberField"), "EMPLOYEENUMBER", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyPostalAddressField"), "POSTALADDRESS", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyZipCodeField"), "POSTALCODE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyCityField"), "CITY", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyStateAreaField"), "STATE", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyCountryField"), "COUNTRY", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyLdapPathField"), "ADS_PATH", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyDisplayNameField"), "ADS_CN", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyDistinctiveNameField"), "ADS_DN", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyExtendedAttribute1Field"), "EXTATT_1", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyExtendedAttribute2Field"), "EXTATT_2", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyExtendedAttribute3Field"), "EXTATT_3", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyExtendedAttribute4Field"), "EXTATT_4", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodyExtendedAttribute5Field"), "EXTATT_5", map, ldapUsersAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("UserFormBodySystemIdentifierField"), "OBJECTSID", map, ldapUsersAttributes, readOnly, activeMapping);
			pageController.Write("</form>");
			pageController.Write("</table>");
			pageController.Write("</div>");
			pageController.Write("</div>");
			// The footer buttons are outside the form and reach it through verif by its id. In
			// read-only mode only Close remains usable.
			pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("MappingFooterButtonClose") + "\" onclick=\"closeDialog()\"></input>");
			// verif(false) saves and redisplays the form; the Save and Close button below calls
			// verif(true), which saves and closes the dialog.
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("MappingFooterButtonSave") + "\" onClick=\"javascript:verif(false)\"" + (readOnly ? "disabled=\"disabled\" " : "") + "></input>");
			pageController.Write("<input class=\"ButtonCustomWidth\" type=\"button\" value=\"" + pageController.GetLabel("MappingFooterButtonSaveAndClose") + "\" onClick=\"javascript:verif(true)\"" + (readOnly ? "disabled=\"disabled\" " : "") + "></input>");
			pageController.Write("</td></tr>");
			pageController.Write("</table>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Show group mapping form
		/// </summary>
		/// <param name="pageController">the page controller</param>
		public static void ShowGroupForm ( PageController pageController )
		{
			// Same administrator check as the user form.
			if(!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
			bool activeMapping = false;
			int dirId = pageController.GetInt32HttpParameter("DIRECTORY_ID", -1);
			Hashtable map;
			string xmlMapping;
			string syncType;
			string syncField;
			string ldapUsersQuery;
			string ldapGroupsQuery;
			bool readOnly;
			KeyedList ldapGroupsAttributes = null;
			DataSet ds = null;
			var drtMgr = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			try
			{
				ds = drtMgr.GetDirectory(dirId);
				DataRow userDr = ds.Tables["DIRECTORIES" ].Rows[0];
				// Reads the group column and SYNC_FIELD_GROUP. The user query is still read
				// because it decides whether the user tab is active.
				xmlMapping = DataAccess.GetStringFieldValue(userDr, "FIELDS_MAPPING_GROUPS");
				syncType = DataAccess.GetStringFieldValue(userDr, "TYPE");
				ldapUsersQuery = DataAccess.GetStringFieldValue(userDr, "LDAP_QUERY_USERS");
				ldapGroupsQuery = DataAccess.GetStringFieldValue(userDr, "LDAP_QUERY_GROUPS");
				syncField = DataAccess.GetStringFieldValue(userDr, "SYNC_FIELD_GROUP");
				readOnly = syncType == "ADS";
				ds.Dispose();
			}
			catch
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
				ds?.Dispose();
				return;
			}
			try
			{
				// Group defaults exist only for ADS, so other connectors without stored XML open
				// with an empty map.
				map = LoadFieldsMapping(pageController, xmlMapping, syncType, "Group");
			}
			catch
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorGeneralLoadingDataDescription"), pageController.GetLabel("ErrorDescriptionMappingRecovery"));
				return;
			}

			if ( syncType == "LDAP" )
		    {
			    ldapGroupsAttributes = !string.IsNullOrEmpty(ldapGroupsQuery) ? LdapConnector.GetLdapAttributes(
				    ldapGroupsQuery.EndsWith(";") ? ldapGroupsQuery : ldapGroupsQuery + ";") : null;
			    // For example, an attribute list of cn and description gives select boxes, while a
			    // list containing "*", or an empty or null list, gives text boxes.
			    activeMapping = ldapGroupsAttributes != null && ldapGroupsAttributes.Count > 0
				                    && !ldapGroupsAttributes.Contains("*");
		    }

			// Recovery of directory fields
			string[] requiredFields = SynchronizationManager.GetRequiredGroupFields(syncField); 

			//  display page header
			ShowHeader(pageController, "Group", requiredFields, (syncType != "LDAP" || (syncType == "LDAP" && !string.IsNullOrEmpty(ldapUsersQuery))), true);

			// form
			pageController.Write("<form style=\"margin:0px;\" method=\"post\" name=\"FORM_MAPPING\" id=\"FORM_MAPPING\" action=\"" + pageController.ScriptPath + "\">", false);
			// OBJECT_TYPE=GROUPS makes Save build the group field list and write
			// FIELDS_MAPPING_GROUPS.
			pageController.RegisterHiddenField("QUERY", "MAPPING_SAVE");
			pageController.RegisterHiddenField("CLOSE", "");
			pageController.RegisterHiddenField("OBJECT_TYPE", "GROUPS");
			pageController.RegisterHiddenField("DIRECTORY_ID", dirId);
			pageController.Write("<div class=\"DivContentBodyWrapper\">");
			pageController.Write("<div class=\"DivContentBody\">");
			pageController.Write("<table class=\"ContentBody\" cellspacing=\"0\" cellpadding=\"0\">");
			// display mapping line
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodyNameField"), "GROUPNAME", map, ldapGroupsAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodyDescriptionField"), "DESCRIPTION", map, ldapGroupsAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodyEmailField"), "EMAIL", map, ldapGroupsAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodyGroupNumberField"), "GROUPNUMBER", map, ldapGroupsAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodyAdsPathField"), "ADS_PATH", map, ldapGroupsAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodyDisplayNameField"), "ADS_CN", map, ldapGroupsAttributes, readOnly, activeMapping);
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodyDistinctiveNameField"), "ADS_DN", map, ldapGroupsAttributes, readOnly, activeMapping);
			// OBJECTSID is the last row; the group form has no password or address rows.
			DisplayMappingLine(pageController, pageController.GetLabel("GroupFormBodySystemIdentifierField"), "OBJECTSID", map, ldapGroupsAttributes, readOnly, activeMapping);
			pageController.Write("</table>");
			pageController.Write("</div>");
			pageController.Write("</div>");
			// The form closes after its table, so the footer buttons reach the form through verif
			// by id.
			pageController.Write("</form>");
			pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("MappingFooterButtonClose") + "\" onclick=\"closeDialog()\"></input>");
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("MappingFooterButtonSave") + "\" onClick=\"javascript:verif(false)\"" + (readOnly ? "disabled=\"disabled\" " : "") + "></input>");
			pageController.Write("<input class=\"ButtonCustomWidth\" type=\"button\" value=\"" + pageController.GetLabel("MappingFooterButtonSaveAndClose") + "\" onClick=\"javascript:verif(true)\"" + (readOnly ? "disabled=\"disabled\" " : "") + "></input>");
			pageController.Write("</td></tr>");
			pageController.Write("</table>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Saves mapping infos (user or group)
		/// </summary>
		/// <param name="pageController">the page controller</param>
		public static void Save ( PageController pageController )
		{
			// The save is refused for non-administrators before anything is read or written.
			if(!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			int dirId = pageController.GetInt32HttpParameter("DIRECTORY_ID", -1);
			// Only the exact value "Y", set by verif(true), closes the dialog; any other value
			// redisplays the form.
			bool close = pageController.GetHttpParameter("CLOSE") == "Y";
			// Any OBJECT_TYPE other than USERS is treated as a group mapping.
			bool isUserMapping = pageController.GetHttpParameter("OBJECT_TYPE") == "USERS";
			KeyedList fields = new KeyedList();
			var enMgr = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// read connector fields attributes
			if(isUserMapping)
			{
				// Adds four keys that the user form posts, so their values are stored along with
				// the filtered list.
				UserPages.BuildFilteredFields(pageController, fields);
				fields.Add("FIRSTNAME", "FIRSTNAME");
				fields.Add("PASSWORD", "PASSWORD");
				fields.Add("ID_TIMEZONE", "ID_TIMEZONE");
				fields.Add("MANAGER", "MANAGER");
			}
			else
			{
				GroupPages.BuildFilteredFields(pageController, fields);
			}
			foreach(string key in fields.Keys)
			{
				fields[key] = pageController.GetHttpParameter(key);
			}

			// Builds the XML by concatenation. SecurityElement.Escape turns <, >, &, " and ' into
			// entities, so a value a<b is stored as a&lt;b, and LoadFieldsMapping reads back a<b
			// through InnerText.
			string xmlMapping = "<fieldsMapping>";
			foreach(string key in fields.Keys)
			{
				string value = pageController.GetHttpParameter( key );
				// An empty or absent parameter adds no element, so clearing a field removes it
				// from the mapping. If every field is cleared, the stored text is
				// <fieldsMapping></fieldsMapping>, which is not empty: LoadFieldsMapping then
				// parses it into an empty map instead of loading connector defaults.
				xmlMapping += !string.IsNullOrEmpty(value) ? "<field key=\"" + System.Security.SecurityElement.Escape(key) + "\">" + System.Security.SecurityElement.Escape(value) + "</field>" : "";
			}
			xmlMapping += "</fieldsMapping>";

			// save mapping
			enMgr.UpdateDirectoryField(dirId, "FIELDS_MAPPING_" + ( isUserMapping ? "USERS" : "GROUPS" ), xmlMapping);

			// display page header and close window
			pageController.Write("<html>");
			// The response page carries only a hidden FORM_REDIRECT form holding
			// QUERY=MAPPING_USER_FORM or MAPPING_GROUP_FORM and the same DIRECTORY_ID.
			pageController.Write("<body>");
			pageController.Write("<form style=\"margin:0px;\" method=\"post\" name=\"FORM_REDIRECT\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "MAPPING_" + (isUserMapping ? "USER" : "GROUP") + "_FORM");
			pageController.RegisterHiddenField("DIRECTORY_ID", dirId);
			pageController.Write("</form>");
			pageController.Write("<script type=\"text/javascript\">");
			// When close is set, this closes the parent dialog. Otherwise it submits
			// FORM_REDIRECT, which reloads the form just saved so it shows the stored values.
			pageController.Write(close ? "window.parent.$WFD_DIRECTORY_LVL2.dialog('close')" : "document.getElementById('FORM_REDIRECT').submit();");
			pageController.Write("</script>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}
	}
}
