/*
 * Renders the administration form that creates a new application record or edits a stored one,
 * writing the HTML response through the PageController. ShowForm rejects non-administrators, then
 * loads the row through ApplicationsManager and decrypts its password, or sets new-record defaults
 * when ID_APPLICATION is absent or -1. It emits client script that toggles rows per application
 * type and validates input, hidden helper forms for refresh, parameter listing, change checking
 * and proxy regeneration, and the main FORM_SAVE form, whose rows follow the stored type, the WSDL
 * URL and the built-in flag. The stored password reaches the page only as spaces of equal length.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.IO;

using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;

using Selnotec.Web.UI;
using Selnotec.Web.Services;
using Selnotec.Security;
using Selnotec.My.Text;
using Selnotec.My.Security;
using Selnotec.Workflow.Web.Services;
using Newtonsoft.Json;
using Selnotec.Workflow.Processes.Runtime;
using DynamicProxy = Selnotec.Workflow.Web.Services.DynamicProxy;

namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ApplicationPages
  {
    /// <summary>
    /// Writes either a complete page or an error message after whatever HTML was already written,
    /// because each error path returns at once. The delete-button code casts pageController to
    /// AbstractPageController inside a try block, so an argument of another type ends that step in
    /// the generic error message.
    /// </summary>
    public static void ShowForm(PageController pageController)
    {
      // Stays 0 for a new record; for a stored one it comes from DISP_ORDER and is only
      // round-tripped in a hidden FORM_SAVE field, since the form has no input for it.
      int applicationDispOrder = 0;
      // Count taken from NB_PARAMETERS; 0 selects the add-parameters link, and exactly 1 makes the
      // parameter summary drop its trailing semicolon.
      int parametersLen = 0;
      string applicationName = null;
      string applicationDesc = null;
      // applicationType and defaultActive have no initializer, so C# requires both branches of the
      // load step to assign them; the load branch's catch returns, which keeps that rule
      // satisfied.
      string applicationType;
      string applicationTypeDesc = null;
      string applicationURL = null;
      string applicationWSDL = null;

      string defaultWebMethod = null;
      string defaultUsername = null;
      string defaultPassword = null;
      string defaultEncodingType = null;
      string defaultApp = null;
      string defaultActive;
      string contextSchema = null;
      string contextInSchemaEmbedded = null;

      // Starts null and is built by concatenation in the parameters row; C# treats null as empty
      // in string concatenation, so the first row needs no special case.
      string defaultParametersValue = null;

      //Default params
      string defaultApplicationAssembly = null;
      string defaultApplicationClass = null;
      string defaultToken = null;
      string defaultApplicationClientId = null;

      // Declared outside the try blocks so the catch handlers can dispose a DataSet that was
      // created before the failure.
      DataSet dsApps = null;
      DataSet dsTypes = null;
      // Shared by the class list and the web method list; the class list sets it back to null
      // after use so the method list does not render stale class names.
      ArrayList methods = null;

      // Holds a failure from listing classes or methods so the select still closes and the page
      // completes; its message is shown as an alert near the end.
      Exception className_Exception = null;

      // True only when the stored WSDL URL is non-empty, regardless of the type column; it decides
      // the WSDL, web method, encoding, context format, parameter link and check-changes parts.
      bool isWebServices = false;
      // Fetched before the security check but written only after the header, as the
      // WFGEN_CSRF_TOKEN hidden field.
      string anti_forgery_token = pageController.GetDalviVioCsrfToken(true);

      // -1, the default when the parameter is absent, means a new record; nearly every later
      // branch tests against that value.
      int selectedApplicationId =
                pageController.GetInt32HttpParameter("ID_APPLICATION", -1);

      // Sort, paging and filter values are not used for rendering here; they are carried through
      // hidden fields of the refresh, check-changes, proxy and save forms so the next request
      // keeps the list state.
      string selectedSortBy =
        pageController.GetHttpParameter("SORTBY", "NAME");

      string selectedSortDirection =
        pageController.GetHttpParameter("ORDER", "ASC");

      int selectedPage =
        pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

      // Filter Bar
      string filterField =
        pageController.GetHttpParameter("FILTER_FIELD", "NAME");

      string filterValue =
        pageController.GetHttpParameter("FILTER_VALUE");

      string activeTaskOnlyFlag =
        pageController.GetHttpParameter("ACTIVE_ONLY", "N");

      // Null unless posted; a value makes the page end with either a regenerate-proxy confirm or a
      // plain alert, depending on HAS_CHANGED.
      string checkChangesMessage =
        pageController.GetHttpParameter("CHECK_CHANGES_MESSAGE", null);

      // Only the exact value Y counts; anything else, including a missing parameter, gives false.
      bool proxyContentsChanged =
        (pageController.GetHttpParameter("HAS_CHANGED") == "Y");

      ////////////////////////////////////////////////////////////////////////////
      //Security
      ////////////////////////////////////////////////////////////////////////////

      if (!pageController.CurrentUserIdentity.IsAdministrator)
      {
        // The check runs before ApplicationsManager is created, so a non-administrator gets only
        // the error message and this method reads nothing from the database.
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
        return;
      }

      // Used only to produce runs of spaces matching the password length; it is replaced with a
      // fresh builder before the password input is written.
      StringBuilder allProperties = new StringBuilder();

      // One manager serves the row load, the type list, the built-in name checks, the parameter
      // list and the delete check.
      ApplicationsManager am =
                new ApplicationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      if (selectedApplicationId != -1)
      {
        // Any failure in this block, including a missing row or column, is caught below and ends
        // the page with the generic unexpected-error message. GetApplication receives the column
        // list and the current user's language code in upper case.
        try
        {
          ////////////////////////////////////////////////////////////////////////////
          //Data
          ////////////////////////////////////////////////////////////////////////////

          dsApps = am.GetApplication(selectedApplicationId,
            new string[]{
              "NAME","DESCRIPTION","ID_APP_TYPE","URL","WSDL_URL","WEBMETHOD","USERNAME",
              "PASSWORD","ENCTYPE","DISP_ORDER","DEFAULTAPP","CONTEXT_SCHEMA","CONTEXT_SCHEMA_EMBEDDED",
              "ACTIVE","NB_PARAMETERS","TYPE_DESCRIPTION", ApplicationDefaultType, "CLASS", "TOKEN", "CLIENT_ID"},
            pageController.CurrentUserIdentity.LanguageCode.ToUpper(), false);

          // Only the first row is read; if the query returns none, the Rows[0] access throws and
          // the catch below reports it.
          DataRow dsAppsRow = dsApps.Tables[0].Rows[0];

          //Basic app information
          applicationName = DataAccess.GetStringFieldValue(dsAppsRow, "NAME");
          applicationDesc = DataAccess.GetStringFieldValue(dsAppsRow, "DESCRIPTION");
          applicationType = DataAccess.GetStringFieldValue(dsAppsRow, "ID_APP_TYPE");
          applicationTypeDesc = DataAccess.GetStringFieldValue(dsAppsRow, "TYPE_DESCRIPTION");

          //App info for web apps, web services, Workflow Apps
          applicationURL = DataAccess.GetStringFieldValue(dsAppsRow, "URL");
          applicationWSDL = DataAccess.GetStringFieldValue(dsAppsRow, "WSDL_URL");

          //App info for Custom Workflow application only
          defaultApplicationAssembly = DataAccess.GetStringFieldValue(dsAppsRow, ApplicationDefaultType);
          // The assembly value is read from the column named by ApplicationDefaultType, the same
          // constant used as a type value elsewhere; CLASS and WEBMETHOD complete the target used
          // by the class and method lists.
          defaultApplicationClass = DataAccess.GetStringFieldValue(dsAppsRow, "CLASS");
          defaultWebMethod = DataAccess.GetStringFieldValue(dsAppsRow, "WEBMETHOD");
          defaultUsername = DataAccess.GetStringFieldValue(dsAppsRow, "USERNAME");

          // A stored password is decrypted only when non-empty; otherwise defaultPassword stays
          // null and every masked password field below renders as an empty string.
          if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD")))
          {
            // Mode AES uses the configured symmetric key; any other mode goes to MD5Decrypt.
            if (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES")
            {
              defaultPassword = CryptographyHelper.DecryptAes(
                DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD"),
                pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
            }
            else
            {
              // With no key configured, the single-argument MD5Decrypt overload is used; otherwise
              // the key is passed along.
              defaultPassword = string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey) ?
              CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD")) :
              CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD"), pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
            }
          }

          defaultEncodingType = DataAccess.GetStringFieldValue(dsAppsRow, "ENCTYPE");
          applicationDispOrder = DataAccess.GetInt32FieldValue(dsAppsRow, "DISP_ORDER", 0);
          defaultApp = DataAccess.GetStringFieldValue(dsAppsRow, "DEFAULTAPP");
          defaultActive = DataAccess.GetStringFieldValue(dsAppsRow, "ACTIVE");

          // The context format read here also chooses the encoding options, the checked radio and
          // the embedded-schema checkbox state.
          contextSchema = DataAccess.GetStringFieldValue(dsAppsRow, "CONTEXT_SCHEMA");
          contextInSchemaEmbedded = DataAccess.GetStringFieldValue(dsAppsRow, "CONTEXT_SCHEMA_EMBEDDED");
          // TOKEN is posted back unchanged in a hidden field and, for INWEBHOOK records, builds
          // the displayed URL.
          defaultToken = DataAccess.GetStringFieldValue(dsAppsRow, "TOKEN");
          defaultApplicationClientId = DataAccess.GetStringFieldValue(dsAppsRow, "CLIENT_ID");

          // For example, a WEBSERVICE record with an empty WSDL_URL gets false here, so it shows
          // no WSDL row, no web method list and no check-changes button, but does show the
          // encoding and context format rows.
          isWebServices = !(String.IsNullOrEmpty(applicationWSDL));

          parametersLen = DataAccess.GetInt32FieldValue(dsAppsRow, "NB_PARAMETERS", 0);

          // Disposed as soon as the values are copied to locals; nothing later reads dsApps.
          dsApps.Dispose();
        }
        catch (Exception ex)
        {
          // dsApps is null when GetApplication itself threw, hence the check.
          if (dsApps != null)
          {
            dsApps.Dispose();
          }

          // Shows the generic message with the exception and returns before any page header has
          // been written.
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
          return;
        }
      }
      else
      {
        selectedApplicationId = -1;

        // A new record starts with Active checked and the type list preselected on
        // ApplicationDefaultType; the other loaded fields stay null.
        defaultActive = "Y";

        applicationType = ApplicationDefaultType;
      }

      ////////////////////////////////////////////////////////////////////////////
      //HTML stream
      ////////////////////////////////////////////////////////////////////////////

      pageController.BuildHtmlHeader(pageController.GetLabel("ApplicationPageTitle"), false, false, false, "HTML 5", true, true, true, "");

      //Dialog script
      pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
      // Both URLs carry the application version as a query string, so each version yields distinct
      // script and stylesheet URLs.
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

      //Inner script
      pageController.Write("<script type=\"text/javascript\">");

      //Name & Url & WSDL & Parameter check
      pageController.Write("$(document).ready(function(){");
      // This handler binds only to a select with id ID_APP_TYPE, which this method writes only for
      // a new record; for a stored record the type travels as a hidden field and the server-side
      // conditions below decide which rows exist.
      pageController.Write("  $(\"select[id='ID_APP_TYPE']\").change(function() {");

      // Each branch hides or shows whole table rows by walking from the input up to its tr.Row, so
      // a field and its caption toggle together.
      pageController.Write("    var $formSave = $(\"#FORM_SAVE\");");

      // WCFSERVICE keeps assembly, class, username, password, parameters and default flag visible
      // and hides the URL, WSDL, encoding, context format and CLIENT_ID rows.
      pageController.Write("    if ($(this).val() == 'WCFSERVICE') {");
      pageController.Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#USERNAMELABEL\").show();");
      pageController.Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#ParametersRow\").show();");
      pageController.Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      pageController.Write("      $formSave.find(\"#ACTIVELABEL\").show();");
      // Recomputed after every toggle so the wrapper's max-height matches the table's current
      // outer height plus one pixel.
      pageController.Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      pageController.Write("    }");
      // ASSEMBLY matches the WCFSERVICE layout except that the username and password rows are
      // hidden too.
      pageController.Write("    else if ($(this).val() == 'ASSEMBLY') {");
      pageController.Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#ParametersRow\").show();");
      pageController.Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      pageController.Write("      $formSave.find(\"#ACTIVELABEL\").show();");
      pageController.Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      pageController.Write("    }");
      // INWEBHOOK shows only the username row, under the impersonation caption, and hides
      // password, assembly, class, parameters, default flag and the active caption text.
      pageController.Write("    else if ($(this).val() == 'INWEBHOOK') {");
      pageController.Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#USERNAMELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").show();");
      pageController.Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ACTIVELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#ParametersRow\").hide();");
      pageController.Write("      $formSave.find(\"#DefaultApplicationRow\").hide();");
      pageController.Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      pageController.Write("    }");
      // NONINTERACTIVECLIENT is the INWEBHOOK layout plus the CLIENT_ID row.
      pageController.Write("    else if ($(this).val() == 'NONINTERACTIVECLIENT') {");
      pageController.Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#USERNAMELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").show();");
      pageController.Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ACTIVELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#ParametersRow\").hide();");
      pageController.Write("      $formSave.find(\"#DefaultApplicationRow\").hide();");
      pageController.Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      pageController.Write("    }");
      // WEBSERVICE shows URL, WSDL, username and password and hides assembly, class, encoding and
      // context format rows.
      pageController.Write("    else if ($(this).val() == 'WEBSERVICE') {");
      pageController.Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#USERNAMELABEL\").show();");
      pageController.Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#ParametersRow\").show();");
      pageController.Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      pageController.Write("      $formSave.find(\"#ACTIVELABEL\").show();");
      pageController.Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      pageController.Write("    }");
      // Every other type value shows the URL, encoding and context format rows and hides WSDL,
      // assembly, class and CLIENT_ID.
      pageController.Write("    else {");
      pageController.Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#USERNAME\").show();");
      pageController.Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      pageController.Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      pageController.Write("      $formSave.find(\"#USERNAMELABEL\").show();");
      pageController.Write("      $formSave.find(\"#JSONLABEL\").show();");
      pageController.Write("      $formSave.find(\"input:radio[id='CONTEXT_SCHEMA3']\").show();");
      pageController.Write("      $formSave.find(\"#ParametersRow\").show();");
      pageController.Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      pageController.Write("      $formSave.find(\"#ACTIVELABEL\").show();");

      // This server-side choice is written into the else branch, so each switch to such a type
      // re-checks the radio: JSON for a new record, and for a stored one JSON only when
      // CONTEXT_SCHEMA is JSON, else the XML radio.
      if (selectedApplicationId != -1)
      {
        if (contextSchema == "JSON")
        {
          pageController.Write("      document.getElementById(\"CONTEXT_SCHEMA3\").checked = true;");
        }
        else
        {
          pageController.Write("      document.getElementById(\"CONTEXT_SCHEMA2\").checked = true;");
        }
      }
      else
      {
        pageController.Write("      document.getElementById(\"CONTEXT_SCHEMA3\").checked = true;");
      }

      // Called after the radio is set so that controls tied to the context format follow the
      // checked radio; the radios' own onclick calls it too.
      pageController.Write("      onContextFormatSelect();");

      // These set the username and password rows themselves, since the earlier USERNAME line shows
      // only the input.
      pageController.Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").show();");
      pageController.Write("      $formSave.find(\"#ParametersRow\").show();");
      pageController.Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      pageController.Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      pageController.Write("    }");
      pageController.Write("  });");
      // Firing change once on load applies the matching layout to the preselected type before the
      // user touches the list.
      pageController.Write("  $(\"select[id='ID_APP_TYPE']\").change();");
      pageController.Write("});");

      //Refresh page
      pageController.Write("function refreshPage() {");
      // Posts FORM_REFRESH, which requests APPLICATION_FORM again for the same ID with the list
      // state.
      pageController.Write("document.getElementById('FORM_REFRESH').submit();");
      pageController.Write("}");

      //VerifApplication
      pageController.Write("function verifApplication() {");
      // verifApplication runs from FORM_SAVE's onsubmit and returns false to block the post. NAME
      // and DESCRIPTION are checked for every type; each checkFormFieldInformation call gets the
      // field and three labels, the third being the error dialog title, each passed through
      // FormatUnicodeStringToHexa before it is placed inside a double-quoted script literal.
      pageController.Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME,\"" +
                                    StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullName")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertSpaceName")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                     "\")){");
      pageController.Write("        return false;");
      pageController.Write("    }");

      pageController.Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION,\"" +
                                    StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullDesc")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertSpaceDesc")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                     "\")){");
      pageController.Write("        return false;");
      pageController.Write("    }");

      // For a new record the type is known only in the browser, so the type test is written into
      // the script; for a stored record the server picks which check to emit from applicationType.
      if (selectedApplicationId == -1)
      {
        // WCFSERVICE and ASSEMBLY require the assembly field; the same label is passed for both
        // alert messages.
        pageController.Write("    if ($(\"select[id='ID_APP_TYPE']\").val() == 'WCFSERVICE' || $(\"select[id='ID_APP_TYPE']\").val() == 'ASSEMBLY') {");
        pageController.Write("      if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').ASSEMBLY,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        pageController.Write("        return false;");
        pageController.Write("      }");
        pageController.Write("    }");

        // Every other type except WEBPROCASYNC, INWEBHOOK and NONINTERACTIVECLIENT requires a URL.
        pageController.Write("    else if ($(\"select[id='ID_APP_TYPE']\").val() != 'WEBPROCASYNC' && $(\"select[id='ID_APP_TYPE']\").val() != 'INWEBHOOK' && $(\"select[id='ID_APP_TYPE']\").val() != 'NONINTERACTIVECLIENT' ) {");
        pageController.Write("      if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').URL,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullURL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertSpaceURL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        pageController.Write("        return false;");
        pageController.Write("      }");
        pageController.Write("    }");
      }
      else
      if (applicationType == "WCFSERVICE" || applicationType == ApplicationDefaultType)
      {
        // Stored WCFSERVICE or default-type records need the assembly field, mirroring the
        // new-record check.
        pageController.Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').ASSEMBLY,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        pageController.Write("      return false;");
        pageController.Write("    }");
      }
      else
      if (applicationType != "WEBPROCASYNC" && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")
      {
        // Other stored types, apart from WEBPROCASYNC, INWEBHOOK and NONINTERACTIVECLIENT, need a
        // URL.
        pageController.Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').URL,\"" +
                                  StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullURL")) +
                                  "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertSpaceURL")) +
                                  "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                   "\")){");
        pageController.Write("      return false;");
        pageController.Write("    }");
      }

      if (applicationType == "WEBSERVICE")
      {
        // Emitted only when the server-side type is WEBSERVICE.
        pageController.Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').WSDL_URL,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullWSDL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertNullWSDL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        pageController.Write("      return false;");
        pageController.Write("    }");
      }

      pageController.Write("    return true;");
      pageController.Write("}");

      //Display popup with Nb param = 0 or displaying list of params saves in DB
      pageController.Write("function paramListDisplay() ");
      pageController.Write("{");
      // Opens the ApplicationParamListWin dialog first and then submits
      // APPLICATION_PARAMETERS_LIST, whose target is that window name, with QUERY filled in just
      // before; $WFD_APPLICATION_LVL2 is assigned by the final script at the end of the page.
      pageController.Write("        openDialog( null, 'ApplicationParamListWin',750,403, $WFD_APPLICATION_LVL2 ,'yes');");
      pageController.Write("        document.getElementById('APPLICATION_PARAMETERS_LIST').QUERY.value='APPLICATION_PARAMETERS_LIST';");
      pageController.Write("        document.getElementById('APPLICATION_PARAMETERS_LIST').submit();");
      pageController.Write("}");

      //Function for delete application
      pageController.Write("function removeApplication() {");
      // On confirmation, sets DEL_REQUEST to Y, restores NAME from NAME_ORIG so the stored name is
      // posted even if the input was edited, and calls submit(), which per the DOM does not fire
      // onsubmit, so verifApplication is skipped for deletion.
      pageController.Write("  $.confirm( ");
      pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
      pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
      pageController.Write("      function(){ ");
      pageController.Write("          document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
      pageController.Write("          document.getElementById('FORM_SAVE').NAME.value = document.getElementsByName('NAME_ORIG')[0].value;");
      pageController.Write("          document.getElementById('FORM_SAVE').submit();");
      pageController.Write("      },");
      pageController.Write("      function(){ } ");
      pageController.Write("\t);");
      pageController.Write("}");

      pageController.Write("</script>");
      pageController.Write("</head>");

      try
      {
        // The header mode follows selectedApplicationId. An AdministrationException reports only
        // its message; any other exception also passes the exception object to WriteErrorMessage.
        ShowHeader(pageController, (selectedApplicationId != -1 ? "EDIT" : "NEW"), false);
        // The anti-forgery token fetched at the start is registered right after the header.
        pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", anti_forgery_token);
      }
      catch (AdministrationException ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ex.Message);
        return;
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ex.Message, ex);
        return;
      }

      pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");

      if (selectedApplicationId != -1)
      {
        // A stored record shows its ID through the formatted header label; a new one gets an empty
        // cell.
        pageController.Write("<td class=\"Information\">"
                        + string.Format(pageController.GetLabel("ApplicationFormHeaderApplicationInformation"),
                        selectedApplicationId) + "</td>");
      }
      else
      {
        pageController.Write("<td class=\"Information\">&nbsp;</td>");
      }

      pageController.Write("</tr>");
      pageController.Write("</table>");

      // Holds QUERY empty until paramListDisplay fills it; the post goes to the named dialog
      // window with the current ID.
      pageController.Write("<form style=\"margin:0px\" id=\"APPLICATION_PARAMETERS_LIST\" method=\"post\" target=\"ApplicationParamListWin\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField("QUERY", "");
      pageController.RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      pageController.Write("</form>");

      // QUERY APPLICATION_FORM renders this page again for the same ID; a null filter value is
      // replaced with an empty string.
      pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField("QUERY", "APPLICATION_FORM");
      pageController.RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      pageController.RegisterHiddenField("SORTBY", selectedSortBy);
      pageController.RegisterHiddenField("ORDER", selectedSortDirection);
      pageController.RegisterHiddenField("FILTER_FIELD", filterField);
      pageController.RegisterHiddenField("FILTER_VALUE", filterValue ?? "");
      pageController.RegisterHiddenField("ACTIVE_ONLY", activeTaskOnlyFlag);
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", selectedPage);
      pageController.Write("</form>");

      // Posts a save request flagged with CHECK_CHANGES=Y, carrying the WSDL URL, username and
      // masked password, for the check-changes button shown only on records with a WSDL URL.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_CHECK_CHANGES\" method=\"post\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField("QUERY", "APPLICATION_SAVE");
      pageController.RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      pageController.RegisterHiddenField("SORTBY", selectedSortBy);
      pageController.RegisterHiddenField("ORDER", selectedSortDirection);
      pageController.RegisterHiddenField("CHECK_CHANGES", "Y");

      pageController.RegisterHiddenField("WSDL_URL", applicationWSDL);

      pageController.RegisterHiddenField("USERNAME", defaultUsername);

      // The builder turns the password length into spaces: an 8-character password gives 8 spaces,
      // and a null password gives an empty value.
      pageController.RegisterHiddenField("PASSWORD", (defaultPassword == null ? "" : allProperties.Append(' ', defaultPassword.Length).ToString()));

      pageController.Write("</form>");

      // Submitted only by the confirm written at the end of the page, when a change check reported
      // changed proxy contents.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_REGENERATE_PROXY\" method=\"post\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField("QUERY", "APPLICATION_REGENERATE_PROXY");
      pageController.RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      pageController.RegisterHiddenField("SORTBY", selectedSortBy);
      pageController.RegisterHiddenField("ORDER", selectedSortDirection);

      pageController.RegisterHiddenField("WSDL_URL", applicationWSDL);

      pageController.RegisterHiddenField("USERNAME", defaultUsername);

      // Same masking as the check-changes form, built with a new string of spaces instead of the
      // builder.
      pageController.RegisterHiddenField("PASSWORD", (defaultPassword == null ? "" : new string(' ', defaultPassword.Length)));

      pageController.Write("</form>");

      // The main form. Its submit buttons go through verifApplication, but the auto-submitting
      // ASSEMBLY, CLASS and WEBMETHOD lists and removeApplication call submit(), which skips that
      // handler.
      pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"javascript:{return verifApplication();}\">", false);
      pageController.RegisterHiddenField("QUERY", "APPLICATION_SAVE");
      pageController.RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      // Empty on a normal save; only removeApplication sets it to Y.
      pageController.RegisterHiddenField("DEL_REQUEST", "");
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", selectedPage);
      // DISP_ORDER and TOKEN have no visible input, so they are round-tripped as hidden values; a
      // new record posts 0 and its unset token.
      pageController.RegisterHiddenField("DISP_ORDER", applicationDispOrder);
      pageController.RegisterHiddenField("TOKEN", defaultToken);
      pageController.RegisterHiddenField("SORTBY", selectedSortBy);
      pageController.RegisterHiddenField("ORDER", selectedSortDirection);
      pageController.RegisterHiddenField("FILTER_FIELD", filterField);
      pageController.RegisterHiddenField("FILTER_VALUE", filterValue ?? "");
      pageController.RegisterHiddenField("ACTIVE_ONLY", activeTaskOnlyFlag);

      pageController.Write("<div id=\"FormBodyWrapper\">");
      pageController.Write("<table class=\"FormBody\" id=\"formBodyTable\" cellspacing=\"0\" cellpadding=\"0\">");

      //NAME
      pageController.Write("<tr class=\"Row\" >");
      pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyNameField") + "</span></td>");
      // Built-in applications show name, description, assembly, class and web method as read-only
      // text and post them as hidden fields. For a new record applicationName is still null when
      // this is tested.
      if (am.BuiltInApplications.Contains(applicationName))
      {
        pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(applicationName) + "</span></td>");
        pageController.RegisterHiddenField("NAME", applicationName);
      }
      else
      {
        // The name input allows 64 characters; for a stored record NAME_ORIG keeps the stored name
        // for removeApplication.
        pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"NAME\" name=\"NAME\" maxlength=\"64\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationName) : string.Empty) + "\"/>");
        if (selectedApplicationId != -1) pageController.RegisterHiddenField("NAME_ORIG", applicationName);
        pageController.Write("</td>");
      }
      pageController.Write("<td class=\"CellLinkValue\">");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      //DESCRIPTION
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyDescriptionField") + "</span></td>");
      if (am.BuiltInApplications.Contains(applicationName))
      {
        pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(applicationDesc) + "</span></td>");
        pageController.RegisterHiddenField("DESCRIPTION", applicationDesc);
      }
      else
      {
        // The description input allows 255 characters and starts empty for a new record.
        pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"DESCRIPTION\" name=\"DESCRIPTION\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationDesc) : string.Empty) + "\" /></td>");
      }
      pageController.Write("<td class=\"CellLinkValue\">");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      //TYPE
      if (selectedApplicationId != -1)
      {
        // A stored record's type cannot be changed here: its description is shown as text and its
        // ID is posted as a hidden field.
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyTypeField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(applicationTypeDesc) + "</span></td>");
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");

        pageController.RegisterHiddenField("ID_APP_TYPE", applicationType);
      }
      else
      {
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyTypeField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"ID_APP_TYPE\" name=\"ID_APP_TYPE\">", false);
        try
        {
          // Type options come from GetTypes in the user's upper-cased language code, with
          // applicationType preselected. A failure writes the error message and returns, leaving
          // the select unclosed.
          dsTypes = am.GetTypes(pageController.CurrentUserIdentity.LanguageCode.ToUpper());
          pageController.BuildSelectOptions(dsTypes.Tables[0], "ID_APP_TYPE", "DESCRIPTION", applicationType);
          dsTypes.Dispose();
        }
        catch (Exception ex)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
          if (dsTypes != null) dsTypes.Dispose();
          return;
        }
        pageController.Write("</select></td>");
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      //URL
      if (selectedApplicationId == -1 || ((selectedApplicationId != -1) && (applicationType != "WCFSERVICE" && applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        // The URL row appears for new records and for stored types other than WCFSERVICE, the
        // default type, INWEBHOOK and NONINTERACTIVECLIENT. An EFORMASPX record keeps its URL only
        // as a hidden field, so it is posted unchanged.
        if (applicationName == "EFORMASPX")
        {
          pageController.RegisterHiddenField("URL", applicationURL);
        }
        else
        {
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyURLField") + "</span></td>");
          pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"URL\" name=\"URL\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationURL) : string.Empty) + "\" /></td>");
          pageController.Write("<td class=\"CellLinkValue\">");
          pageController.Write("</td>");
          pageController.Write("</tr>");
        }
      }
      else if (applicationType == "INWEBHOOK")
      {
        // An incoming webhook's URL is not typed in but derived from its TOKEN and the application
        // URL, shown as text with a copy link and posted as a hidden field.
        applicationURL = GetIncomingWebhookUrl(defaultToken, pageController.ApplicationUrl);

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyURLField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\" style=\"width:500px\" ><span class=\"Label\" id=\"URLLABEL\">" + applicationURL + "</span></td>");
        pageController.Write("<td class=\"CellLinkValue\" style=\"vertical-align:top;padding-top:4px;float:left\" >");
        pageController.Write("<a class=\"Link Test\"  href=\"javascript:copyValueToClipBoardByIdElement('#URLLABEL');\" >" + pageController.GetLabel("CopyUrlLink") + "</a>", false);
        pageController.Write("</td>");
        pageController.Write("</tr>");

        pageController.RegisterHiddenField("URL", applicationURL);
      }

      //WSDLURL
      if ((selectedApplicationId == -1) || ((selectedApplicationId != -1) && isWebServices))
      {
        // Shown for every new record, where the type script hides it unless WEBSERVICE is chosen,
        // and for a stored record only when it has a WSDL URL.
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyWSDPathLField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"WSDL_URL\" name=\"WSDL_URL\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationWSDL) : string.Empty) + "\"/></td>");
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      //DefaultAssembly
      //DefaultClass
      if ((selectedApplicationId == -1) || ((selectedApplicationId != -1) && (applicationType == "WCFSERVICE" || applicationType == ApplicationDefaultType)))
      {
        // DefaultAssembly
        pageController.Write("<tr class=\"Row\">");
        // Assembly and class rows appear for new records and for stored WCFSERVICE or default-type
        // records.
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyAssemblyFullNameOrPathField") + "</span></td>");

        if (am.BuiltInApplications.Contains(applicationName))
        {
          pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(defaultApplicationAssembly) + "</span></td>");
          pageController.RegisterHiddenField(ApplicationDefaultType, defaultApplicationAssembly);
        }
        else
        {
          // Changing the assembly posts FORM_SAVE straight away through submit(), without running
          // verifApplication.
          pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"ASSEMBLY\" name=\"ASSEMBLY\" maxlength=\"1024\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultApplicationAssembly) : string.Empty) + "\" onchange=\"document.getElementById('FORM_SAVE').submit();\"/></td>");
        }
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");

        // DefaultClass
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyClassFullNameField") + "</span></td>");
        if (am.BuiltInApplications.Contains(applicationName))
        {
          pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(defaultApplicationClass) + "</span></td>");
          pageController.RegisterHiddenField("CLASS", defaultApplicationClass);
        }
        else
        {
          // The class list starts with a blank option, so an unset class shows an empty selection.
          pageController.Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"CLASS\" name=\"CLASS\" onchange=\"document.getElementById('FORM_SAVE').submit();\">");
          pageController.Write("<option></option>");
          try
          {
            // Classes are listed only when an assembly is set; otherwise methods stays null and
            // only the blank option is written.
            if (!string.IsNullOrEmpty(defaultApplicationAssembly))
            {
              methods =
                new ArrayList(DynamicAssembly.GetClasses(defaultApplicationAssembly).Values);
            }

            if (methods != null)
            {
              // Sorted with the default comparer before writing; an entry is preselected when its
              // text equals the stored CLASS.
              methods.Sort();
              foreach (object method in methods)
              {
                if (!string.IsNullOrEmpty(defaultApplicationClass) && (method.ToString() == defaultApplicationClass))
                {
                  pageController.Write("<option selected>" + method + "</option>", false);
                }
                else
                {
                  pageController.Write("<option>" + method + "</option>", false);
                }
              }

              // Cleared so the web method list below does not reuse these class names when it
              // finds no proxy DLL or no class.
              methods = null;
            }
          }
          catch (Exception e)
          {
            // Reading the assembly may throw; the message is kept for the alert at the end, and
            // the select is still closed.
            className_Exception = e;
          }
          pageController.Write("</select>");
          pageController.Write("</td>");
        }
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      //WebMethod
      if (selectedApplicationId != -1)
      {
        // The web method row exists only for stored records that have a WSDL URL or are of type
        // WCFSERVICE or the default type.
        if (isWebServices || (applicationType == "WCFSERVICE" || applicationType == ApplicationDefaultType))
        {
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyWebMethodField") + "</span></td>");
          if (am.BuiltInApplications.Contains(applicationName))
          {
            pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(defaultWebMethod) + "</span></td>");
            pageController.RegisterHiddenField("WEBMETHOD", defaultWebMethod);
          }
          else
          {
            pageController.Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"WEBMETHOD\" name=\"WEBMETHOD\" onchange=\"document.getElementById('FORM_SAVE').submit();\">");
            pageController.Write("<option></option>");
            try
            {
              if (isWebServices)
              {
                // The proxy path joins the proxies folder, WebService_, the ID and the latest
                // proxy version: ID 12 with version 3 gives the folder plus /WebService_12_3, and
                // .dll is appended when checking and loading.
                string proxyDefaultDLLName =
                  pageController.ApplicationWebServicesProxiesPath + "/"
                  + "WebService_" + selectedApplicationId
                  + "_" + GetLatestProxyVersion(selectedApplicationId, pageController);

                // No DLL at that path leaves methods null, so only the blank option appears.
                if (System.IO.File.Exists(proxyDefaultDLLName + ".dll"))
                {
                  methods =
                    new ArrayList(DynamicProxy.GetMethods(proxyDefaultDLLName + ".dll").Values);
                }
              }
              else
              {
                // Other records list the methods of the stored class in the stored assembly, only
                // once a class is chosen.
                if (!string.IsNullOrEmpty(defaultApplicationClass))
                {
                  methods =
                    new ArrayList(DynamicAssembly.GetMethods(defaultApplicationAssembly, defaultApplicationClass).Values);
                }
              }

              if (methods != null)
              {
                // Same sort and preselection as the class list, matching against the stored
                // WEBMETHOD.
                methods.Sort();
                foreach (object method in methods)
                {
                  if (!string.IsNullOrEmpty(defaultWebMethod) && (method.ToString() == defaultWebMethod))
                  {
                    pageController.Write("<option selected>" + method + "</option>", false);
                  }
                  else
                  {
                    pageController.Write("<option>" + method + "</option>", false);
                  }
                }
              }

            }
            catch (Exception e)
            {
              className_Exception = e;
            }

            pageController.Write("</select>");
            pageController.Write("</td>");
          }
          pageController.Write("<td class=\"CellLinkValue\">");
          pageController.Write("</td>");
          pageController.Write("</tr>");
        }
      }

      // Username
      // Password
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && (applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        // Username and password rows apply to new records and to stored types other than the
        // default type, INWEBHOOK and NONINTERACTIVECLIENT. EFORMASPX keeps both as hidden fields,
        // the password again as spaces.
        if (applicationName == "EFORMASPX")
        {
          pageController.RegisterHiddenField("USERNAME", defaultUsername);
          pageController.RegisterHiddenField("PASSWORD", (defaultPassword == null ? "" : new string(' ', defaultPassword.Length)));
        }
        else
        {
          pageController.Write("<tr class=\"Row\">");
          // A new record gets both caption spans so the type-change script can swap between the
          // username and impersonation captions; a stored record gets only the username caption.
          if (selectedApplicationId != -1)
          {
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\" id=\"USERNAMELABEL\">" + pageController.GetLabel("ApplicationFormBodyUsernameField") + "</span></td>");
          }
          else
          {
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\" id=\"USERNAMELABEL\">" + pageController.GetLabel("ApplicationFormBodyUsernameField") + "</span> <span class=\"Label\" id=\"IMPERSONATEUSERNAMELABEL\">" + pageController.GetLabel("ApplicationFormBodyImpersonateUsernameField") + "</span></td>");
          }
          pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"USERNAME\" name=\"USERNAME\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultUsername) : string.Empty) + "\" /></td>");
          pageController.Write("<td class=\"CellLinkValue\">");
          pageController.Write("</td>");
          pageController.Write("</tr>");

          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyPasswordField") + "</span></td>");
          // A fresh builder is needed here: the one used for FORM_CHECK_CHANGES already holds
          // spaces, and appending again would double them, 8 becoming 16.
          allProperties = new StringBuilder();
          // The password input shows spaces of the stored length for a stored record and nothing
          // for a new one; focusing it clears the value, so a save posts either the spaces or
          // newly typed text.
          pageController.Write("<td class=\"FieldValue\"><input type=\"password\" class=\"InputText\" id=\"PASSWORD\" name=\"PASSWORD\" maxlength=\"255\" onfocus=\"javascript:this.value='';\" value=\"" + (defaultPassword == null ? string.Empty : (selectedApplicationId != -1 ? allProperties.Append(' ', defaultPassword.Length).ToString() : string.Empty)) + "\" /></td>");
          pageController.Write("<td class=\"CellLinkValue\">");
          pageController.Write("</td>");
          pageController.Write("</tr>");
        }
      }
      else
        if (selectedApplicationId != -1)
        {
          // Stored INWEBHOOK and NONINTERACTIVECLIENT records show only the username, under the
          // impersonation caption, and no password row.
          if (applicationType == "INWEBHOOK" || applicationType == "NONINTERACTIVECLIENT")
          {
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\" id=\"IMPERSONATEUSERNAMELABEL\" >" + pageController.GetLabel("ApplicationFormBodyImpersonateUsernameField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\" style=\"float:left\"><input type=\"text\" class=\"InputText\" id=\"USERNAME\" name=\"USERNAME\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultUsername) : string.Empty) + "\" /></td>");
            pageController.Write("<td class=\"CellLinkValue\">");
            pageController.Write("</td>");
            pageController.Write("</tr>");
          }
        }

      //ENCTYPE
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && !isWebServices && (applicationType != "WCFSERVICE" && applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        // The encoding row appears for new records and for stored records without a WSDL URL whose
        // type is not WCFSERVICE, the default type, INWEBHOOK or NONINTERACTIVECLIENT. EFORMASPX
        // posts its stored value as a hidden field.
        if (applicationName == "EFORMASPX")
        {
          pageController.RegisterHiddenField("ENCTYPE", defaultEncodingType);
        }
        else
        {
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyContentTypeField") + "</span></td>");
          string[] byvalue;
          // The choices follow the stored context format: JSON on a WEBAPP record offers only
          // application/x-www-form-urlencoded, JSON on other types adds ApplicationDefaultEncoding
          // first, and any other value, including null for a new record, offers urlencoded,
          // multipart/form-data and XML.
          if (contextSchema == "JSON")
          {
            byvalue =
            (applicationType == "WEBAPP")
            ? new string[]{
              "application/x-www-form-urlencoded"}
            : new string[]{
              ApplicationDefaultEncoding,
              "application/x-www-form-urlencoded"};
          }
          else
          {
            byvalue =
            new string[]{
              "application/x-www-form-urlencoded",
              "multipart/form-data",
              "application/xml; charset=UTF-8"};
          }
          // Each option uses the same string as key and text; BuildSelectOptions preselects the
          // stored ENCTYPE.
          KeyedList contentType = new KeyedList();
          foreach (string item in byvalue)
          {
            contentType.Add(item, item);
          }
          pageController.Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"ENCTYPE\" name=\"ENCTYPE\">", false);
          pageController.BuildSelectOptions(contentType, defaultEncodingType);
          pageController.Write("</select></td>");
          pageController.Write("<td class=\"CellLinkValue\">");
          pageController.Write("</td>");
          pageController.Write("</tr>");
        }
      }

      //CLIENT_ID
      if (selectedApplicationId == -1 || applicationType == "NONINTERACTIVECLIENT")
      {
        // CLIENT_ID is written for new records, where the type script hides it unless
        // NONINTERACTIVECLIENT is chosen, and for stored NONINTERACTIVECLIENT records.
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\" id=\"CLIENTIDLABEL\" >" + pageController.GetLabel("ApplicationFormBodyClientIdField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\" style=\"float:left\"><input type=\"text\" class=\"InputText\" id=\"CLIENT_ID\" name=\"CLIENT_ID\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultApplicationClientId) : string.Empty) + "\" /></td>");
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      //CONTEXT_SCHEMA
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && !isWebServices && (applicationType != "WCFSERVICE" && applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        // Same conditions as the encoding row; EFORMASPX keeps both context values as hidden
        // fields.
        if (applicationName == "EFORMASPX")
        {
          pageController.RegisterHiddenField("CONTEXT_SCHEMA", contextSchema);
          pageController.RegisterHiddenField("CONTEXT_SCHEMA_EMBEDDED", contextInSchemaEmbedded);
        }
        else
        {
          //RADIOBUTTONS
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyContextFormatField") + "</span></td>");
          pageController.Write("<td class=\"FieldValue\">");
          // JSON is checked for new records and for stored JSON ones; the XML radio is checked
          // only when the stored value is WFCONTEXT, so any other stored value leaves both
          // unchecked.
          pageController.Write("  <input type=\"radio\" class=\"RadioButton\" id=\"CONTEXT_SCHEMA3\" name=\"CONTEXT_SCHEMA\" value=\"JSON\" onclick=\"onContextFormatSelect();\" " + ((selectedApplicationId == -1) || (selectedApplicationId != -1 && contextSchema == "JSON") ? "checked=\"checked\" " : string.Empty) + "/>");
          pageController.Write("  <label for=\"CONTEXT_SCHEMA3\" id=\"JSONLABEL\" class=\"RadioButtonLabel\">JSON</label>");
          pageController.Write("  <input type=\"radio\" class=\"RadioButton\" id=\"CONTEXT_SCHEMA2\" name=\"CONTEXT_SCHEMA\" value=\"WFCONTEXT\" onclick=\"onContextFormatSelect();\" " + ((selectedApplicationId != -1 && contextSchema == "WFCONTEXT") ? "checked=\"checked\" " : string.Empty) + "/>");
          pageController.Write("  <label for=\"CONTEXT_SCHEMA2\" class=\"RadioButtonLabel\">XML ADO.NET DataSet</label>");
          pageController.Write("</td>");
          pageController.Write("</tr>");
          //CONTEXT_SCHEMA_EMBEDDED
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\"><span id=\"CONTEXT_SCHEMA_EMBEDDED_LABEL\" class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyEmbeddedSchemaField") + "</span></td>");
          // The embedded-schema box is checked when the stored value is Y and disabled for new
          // records and JSON records; per HTML, a disabled checkbox is not posted with the form.
          pageController.Write("<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" id=\"CONTEXT_SCHEMA_EMBEDDED\" name=\"CONTEXT_SCHEMA_EMBEDDED\" value=\"Y\" " + ((selectedApplicationId != -1 && contextInSchemaEmbedded == "Y") ? "checked=\"checked\" " : string.Empty) + ((selectedApplicationId == -1) || (selectedApplicationId != -1 && contextSchema == "JSON") ? "disabled=\"disabled\" " : string.Empty) + "/>");
          pageController.Write("<span class=\"Label\" id=\"CONTEXT_SCHEMA_EMBEDDED_CONTENT\" >" + pageController.GetLabel("ApplicationFormBodyEmbeddedSchemaFieldText") + "</span>");
          pageController.Write("</tr>");
        }
      }

      // The parameters row is skipped only for stored INWEBHOOK and NONINTERACTIVECLIENT records.
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && (applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        //Parameters
        pageController.Write("<tr id=\"ParametersRow\" class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyParametersField") + "</span></td>");
        if (selectedApplicationId != -1)
        {
          //Parameters for Application
          if (parametersLen == 0)
          {
            // With no parameters, records without a WSDL URL get an add link; records with one get
            // no value cell at all.
            if (!isWebServices)
            {
              pageController.Write("<td class=\"FieldValue\">&nbsp;<a class=\"StaticLink\"   href=\"javascript:paramListDisplay();\">"
                + pageController.GetLabel("ApplicationFormBodyAddParametersField"));
              pageController.Write("</a></td>");
            }
          }
          else
          {
            try
            {
              KeyedList orderByFields = new KeyedList();
              orderByFields.Add("DIRECTION", "ASC");
              // Parameters are read with DIRECTION and NAME, ordered by DIRECTION ascending; a
              // failure ends the page with the generic error.
              DataSet dsParams = am.GetParameters(selectedApplicationId,
                            new string[]{"DIRECTION", "NAME"},
                            orderByFields, null);
              System.Collections.IEnumerator enumParams = dsParams.Tables[0].DefaultView.GetEnumerator();
              while (enumParams.MoveNext())
              {
                DataRowView currParamsRowView = (DataRowView)enumParams.Current;
                // Each row adds DIRECTION, a colon, NAME and a semicolon, so rows with directions
                // A and B and names X and Y give A:X;B:Y;.
                defaultParametersValue = defaultParametersValue
                                      + DataAccess.GetStringFieldValue(currParamsRowView, "DIRECTION")
                                      + ":"
                                      + DataAccess.GetStringFieldValue(currParamsRowView, "NAME")
                                      + ";";
              }

              dsParams.Dispose();

              if (parametersLen == 1)
              {
                // With exactly one parameter the trailing semicolon is removed, so A:X; becomes
                // A:X, while longer lists keep theirs.
                defaultParametersValue = defaultParametersValue.Substring(0, defaultParametersValue.Length - 1);
              }

              pageController.Write("<td class=\"FieldValue\"><a class=\"StaticLink\" Title=\"" + pageController.GetLabel("ApplicationFormToolTipEdit") + "\" href=\"javascript:paramListDisplay();\">");
              // The summary is shortened by Ellipses to AdministrationTruncateValue and links to
              // the parameter dialog.
              pageController.Write(StringsHelper.Ellipses(defaultParametersValue, pageController.AdministrationTruncateValue));
              pageController.Write("</a></td>");
            }
            catch (Exception ex)
            {
              pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
              return;
            }
          }
        }
        else
        {
          // A new record still has ID -1, so the add text is written as a disabled label instead
          // of a link.
          if (!isWebServices)
          {
            pageController.Write("<td class=\"FieldValue\">&nbsp;<span class=\"DisabledItem\">"
              + pageController.GetLabel("ApplicationFormBodyAddParametersField")
              + "</span></td>");
          }
        }
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      // Same condition as the parameters row; the box is checked only when DEFAULTAPP is Y, so new
      // records start unchecked.
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && (applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        //Default
        pageController.Write("<tr id=\"DefaultApplicationRow\" class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyDefaultAppField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" id=\"DEFAULTAPP\" name=\"DEFAULTAPP\" value=\"Y\"", false);
        if (defaultApp == "Y")
        {
          pageController.Write(" checked=\"checked\">", false);
        }
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyDefaultAppFieldText") + "</span>");
        pageController.Write("</td>");
        pageController.Write("<td class=\"CellLinkValue\">");
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      //Active
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ApplicationFormBodyActiveField") + "</span></td>");
      pageController.Write("<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" id=\"ACTIVE\" name=\"ACTIVE\" value=\"Y\"", false);
      // New records start checked because defaultActive was set to Y; stored records follow
      // ACTIVE.
      if (defaultActive == "Y")
      {
        pageController.Write(" checked=\"checked\">", false);
      }

      // The active caption text is omitted for stored INWEBHOOK and NONINTERACTIVECLIENT records,
      // matching what the type script hides for new ones.
      if (selectedApplicationId == -1 || (selectedApplicationId != -1 && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT"))
      {
        pageController.Write("<span class=\"Label\" id=\"ACTIVELABEL\">" + pageController.GetLabel("ApplicationFormBodyActiveFieldText") + "</span>");
      }

      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("</table>");
      // dynamicForm is called with 200 right after the table is closed, so the rows exist when it
      // runs.
      pageController.Write("<script type = 'text/javascript'> dynamicForm(" + 200 + ")");
      pageController.Write("</script>");
      pageController.Write("</div>");

      pageController.Write("<table class=\"FormFooter\">");
      pageController.Write("<tr>");
      pageController.Write("<td class=\"Buttons\">", false);

      if (selectedApplicationId != -1)
      {
        // Stored records get a Save submit button named EDIT and new ones an Add button named NEW;
        // both go through verifApplication.
        pageController.Write("<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + pageController.GetLabel("ApplicationFormFooterSaveButton") + "\" />", false);
        // Add new button to perform check changes
        if (isWebServices)
        {
          // Only records with a WSDL URL get the check-changes button, which posts
          // FORM_CHECK_CHANGES.
          pageController.Write("<input class=\"LargeButton\" type=\"button\" name=\"CHECK_CHANGES\" value=\"" + pageController.GetLabel("ApplicationFormFooterCheckChangesButton") + "\" onClick=\"document.getElementById('FORM_CHECK_CHANGES').submit();\" />", false);
        }

        try
        {
          // Delete is enabled only when the manager allows it, license properties exist and the
          // edition is neither php nor rest; otherwise a disabled button is shown. A failure here
          // ends the page with the generic error.
          if (am.CanDeleteApplication(selectedApplicationId) && pageController.LicenseProperties != null && pageController.LicenseProperties.Edition != Selnotec.Web.UI.LicenseProperties.Editions.php && pageController.LicenseProperties.Edition != Selnotec.Web.UI.LicenseProperties.Editions.rest)
          {
            ((AbstractPageController)pageController).Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + ((AbstractPageController)pageController).GetLabel("ApplicationFormFooterDelButton") + "\" onclick=\"removeApplication();\" />", false);
          }
          else
          {
            ((AbstractPageController)pageController).Write("<input class=\"Button\" type=\"button\" name=\"DEL\" disabled=\"disabled\" value=\"" + ((AbstractPageController)pageController).GetLabel("ApplicationFormFooterDelButton") + "\" />", false);
          }
        }
        catch (Exception ex)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
          return;
        }
      }
      else
      {
        pageController.Write("<input class=\"Button\" type=\"submit\" name=\"NEW\" value=\"" + pageController.GetLabel("ApplicationFormFooterAddButton") + "\" />", false);
      }

      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("</form>");

      if (checkChangesMessage != null)
      {
        // After a change check the message arrives in CHECK_CHANGES_MESSAGE; with HAS_CHANGED=Y
        // the user is asked and, on confirmation, FORM_REGENERATE_PROXY is posted. The script
        // follows that form in the output, so the element exists when it runs.
        if (proxyContentsChanged)
        {
          pageController.Write("<script type=\"text/javascript\">");
          pageController.Write("  if (confirm('" + StringsHelper.FormatUnicodeStringToHexa(checkChangesMessage) + "'))");
          pageController.Write("  {");
          pageController.Write("      document.getElementById('FORM_REGENERATE_PROXY').submit();");
          pageController.Write("  }");
          pageController.Write("</script>");
        }
        else
        {
          // Without reported changes, the message is shown as a plain alert.
          pageController.WriteAlert(checkChangesMessage);
        }
      }

      //Class name Exception
      if (className_Exception != null)
      {
        // Reports a failure from the class or method lists after the form has rendered.
        pageController.WriteAlert(className_Exception.Message);
      }

      //Dialog div
      pageController.Write("<div id=\"WFD_APPLICATION_LVL2\" style=\"display: none;\" ></div>");
      // Hidden containers for the dialogs created in the final script; paramListDisplay opens the
      // LVL2 one.
      pageController.Write("<div id=\"WFD_APPLICATION_LVL3\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

      pageController.Write("</body>");
      pageController.Write("</html>");

      //Final JavaScript section

      pageController.Write("<script type=\"text/javascript\">");
      // Written after the closing html tag, this script supplies the image path and the dialog
      // button labels in LabelsPopup, hex-encoded like the other labels.
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
      pageController.Write("  var LabelsPopup = new Array();");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonNo")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonYes")) + "\";");
      // Each container becomes a dialog that stays closed until opened; $WFD_APPLICATION_LVL2 has
      // to exist before paramListDisplay is used.
      pageController.Write("  $WFD_APPLICATION_LVL2 = $(\"#WFD_APPLICATION_LVL2\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_APPLICATION_LVL3 = $(\"#WFD_APPLICATION_LVL3\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      // Global handles: this window is stored as the form document, and the parameter list
      // document starts as null.
      pageController.Write("  $WFD_SHOW_FORM_APPLICATION_DOC = window;");
      pageController.Write("  $WFD_SHOW_LIST_APPLICATION_PARAMS_DOC = null; ");
      pageController.Write("</script>");
    }
  }
}
