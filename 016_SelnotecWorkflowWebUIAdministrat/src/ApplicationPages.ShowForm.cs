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
    public static void ShowForm(PageController pageController)
    {
      int applicationDispOrder = 0;
      int parametersLen = 0;
      string applicationName = null;
      string applicationDesc = null;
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

      string defaultParametersValue = null;

      //Default params
      string defaultApplicationAssembly = null;
      string defaultApplicationClass = null;
      string defaultToken = null;
      string defaultApplicationClientId = null;

      DataSet dsApps = null;
      DataSet dsTypes = null;
      ArrayList methods = null;

      Exception className_Exception = null;

      bool isWebServices = false;
      string anti_forgery_token = ((AbstractPageController)pageController).GetDalviVioCsrfToken(true);

      int selectedApplicationId =
                ((AbstractPageController)pageController).GetInt32HttpParameter("ID_APPLICATION", -1);

      string selectedSortBy =
        ((AbstractPageController)pageController).GetHttpParameter("SORTBY", "NAME");

      string selectedSortDirection =
        ((AbstractPageController)pageController).GetHttpParameter("ORDER", "ASC");

      int selectedPage =
        ((AbstractPageController)pageController).GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

      // Filter Bar
      string filterField =
        ((AbstractPageController)pageController).GetHttpParameter("FILTER_FIELD", "NAME");

      string filterValue =
        ((AbstractPageController)pageController).GetHttpParameter("FILTER_VALUE");

      string activeTaskOnlyFlag =
        ((AbstractPageController)pageController).GetHttpParameter("ACTIVE_ONLY", "N");

      string checkChangesMessage =
        ((AbstractPageController)pageController).GetHttpParameter("CHECK_CHANGES_MESSAGE", null);

      bool proxyContentsChanged =
        (((AbstractPageController)pageController).GetHttpParameter("HAS_CHANGED") == "Y");

      ////////////////////////////////////////////////////////////////////////////
      //Security
      ////////////////////////////////////////////////////////////////////////////

      if (!pageController.CurrentUserIdentity.IsAdministrator)
      {
        ((AbstractPageController)pageController).WriteErrorMessage(((AbstractPageController)pageController).GetLabel("ErrorTitleSecurity"), ((AbstractPageController)pageController).GetLabel("ErrorDescriptionUnauthorizedAccess"));
        return;
      }

      StringBuilder allProperties = new StringBuilder();

      ApplicationsManager am =
                new ApplicationsManager(((AbstractPageController)pageController).DatabaseProviderName, ((AbstractPageController)pageController).DatabaseConnectionString);

      if (selectedApplicationId != -1)
      {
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
          defaultApplicationClass = DataAccess.GetStringFieldValue(dsAppsRow, "CLASS");
          defaultWebMethod = DataAccess.GetStringFieldValue(dsAppsRow, "WEBMETHOD");
          defaultUsername = DataAccess.GetStringFieldValue(dsAppsRow, "USERNAME");

          if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD")))
          {
            if (((AbstractPageController)pageController).ApplicationSecurityPasswordSymmetricEncryptionMode == "AES")
            {
              defaultPassword = CryptographyHelper.DecryptAes(
                DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD"),
                ((AbstractPageController)pageController).ApplicationSecurityPasswordSymmetricEncryptionKey);
            }
            else
            {
              defaultPassword = string.IsNullOrEmpty(((AbstractPageController)pageController).ApplicationSecurityPasswordSymmetricEncryptionKey) ?
              CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD")) :
              CryptographyHelper.MD5Decrypt(DataAccess.GetStringFieldValue(dsAppsRow, "PASSWORD"), ((AbstractPageController)pageController).ApplicationSecurityPasswordSymmetricEncryptionKey);
            }
          }

          defaultEncodingType = DataAccess.GetStringFieldValue(dsAppsRow, "ENCTYPE");
          applicationDispOrder = DataAccess.GetInt32FieldValue(dsAppsRow, "DISP_ORDER", 0);
          defaultApp = DataAccess.GetStringFieldValue(dsAppsRow, "DEFAULTAPP");
          defaultActive = DataAccess.GetStringFieldValue(dsAppsRow, "ACTIVE");

          contextSchema = DataAccess.GetStringFieldValue(dsAppsRow, "CONTEXT_SCHEMA");
          contextInSchemaEmbedded = DataAccess.GetStringFieldValue(dsAppsRow, "CONTEXT_SCHEMA_EMBEDDED");
          defaultToken = DataAccess.GetStringFieldValue(dsAppsRow, "TOKEN");
          defaultApplicationClientId = DataAccess.GetStringFieldValue(dsAppsRow, "CLIENT_ID");

          isWebServices = !(String.IsNullOrEmpty(applicationWSDL));

          parametersLen = DataAccess.GetInt32FieldValue(dsAppsRow, "NB_PARAMETERS", 0);

          dsApps.Dispose();
        }
        catch (Exception ex)
        {
          if (dsApps != null)
          {
            dsApps.Dispose();
          }

          ((AbstractPageController)pageController).WriteErrorMessage(((AbstractPageController)pageController).GetLabel("ErrorTitleUnexpectedError"), ((AbstractPageController)pageController).GetLabel("ErrorDescriptionUnexpectedError"), ex);
          return;
        }
      }
      else
      {
        selectedApplicationId = -1;

        defaultActive = "Y";

        applicationType = ApplicationDefaultType;
      }

      ////////////////////////////////////////////////////////////////////////////
      //HTML stream
      ////////////////////////////////////////////////////////////////////////////

      ((AbstractPageController)pageController).BuildHtmlHeader(((AbstractPageController)pageController).GetLabel("ApplicationPageTitle"), false, false, false, "HTML 5", true, true, true, "");

      //Dialog script
      ((AbstractPageController)pageController).Write("<script src=\"" + ((AbstractPageController)pageController).JsCommonFolderPath + "dialog.js?v=" + ((AbstractPageController)pageController).Version + "\" type=\"text/javascript\"></script>");
      ((AbstractPageController)pageController).Write("<link href=\"" + ((AbstractPageController)pageController).CssCommonFolderPath + "dialog.css?v=" + ((AbstractPageController)pageController).Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

      //Inner script
      ((AbstractPageController)pageController).Write("<script type=\"text/javascript\">");

      //Name & Url & WSDL & Parameter check
      ((AbstractPageController)pageController).Write("$(document).ready(function(){");
      ((AbstractPageController)pageController).Write("  $(\"select[id='ID_APP_TYPE']\").change(function() {");

      ((AbstractPageController)pageController).Write("    var $formSave = $(\"#FORM_SAVE\");");

      ((AbstractPageController)pageController).Write("    if ($(this).val() == 'WCFSERVICE') {");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAMELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ParametersRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ACTIVELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      ((AbstractPageController)pageController).Write("    }");
      ((AbstractPageController)pageController).Write("    else if ($(this).val() == 'ASSEMBLY') {");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ParametersRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ACTIVELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      ((AbstractPageController)pageController).Write("    }");
      ((AbstractPageController)pageController).Write("    else if ($(this).val() == 'INWEBHOOK') {");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAMELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ACTIVELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ParametersRow\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#DefaultApplicationRow\").hide();");
      ((AbstractPageController)pageController).Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      ((AbstractPageController)pageController).Write("    }");
      ((AbstractPageController)pageController).Write("    else if ($(this).val() == 'NONINTERACTIVECLIENT') {");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAMELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ACTIVELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ParametersRow\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#DefaultApplicationRow\").hide();");
      ((AbstractPageController)pageController).Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      ((AbstractPageController)pageController).Write("    }");
      ((AbstractPageController)pageController).Write("    else if ($(this).val() == 'WEBSERVICE') {");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAMELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ParametersRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ACTIVELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      ((AbstractPageController)pageController).Write("    }");
      ((AbstractPageController)pageController).Write("    else {");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#WSDL_URL\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ASSEMBLY\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLASS\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#URL\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ENCTYPE\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"input:radio[name='CONTEXT_SCHEMA']\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CONTEXT_SCHEMA_EMBEDDED\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAME\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#IMPERSONATEUSERNAMELABEL\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#CLIENT_ID\").parents(\"tr.Row\").hide();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAMELABEL\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#JSONLABEL\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"input:radio[id='CONTEXT_SCHEMA3']\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ParametersRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ACTIVELABEL\").show();");

      if (selectedApplicationId != -1)
      {
        if (contextSchema == "JSON")
        {
          ((AbstractPageController)pageController).Write("      document.getElementById(\"CONTEXT_SCHEMA3\").checked = true;");
        }
        else
        {
          ((AbstractPageController)pageController).Write("      document.getElementById(\"CONTEXT_SCHEMA2\").checked = true;");
        }
      }
      else
      {
        ((AbstractPageController)pageController).Write("      document.getElementById(\"CONTEXT_SCHEMA3\").checked = true;");
      }

      ((AbstractPageController)pageController).Write("      onContextFormatSelect();");

      ((AbstractPageController)pageController).Write("      $formSave.find(\"#USERNAME\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#PASSWORD\").parents(\"tr.Row\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#ParametersRow\").show();");
      ((AbstractPageController)pageController).Write("      $formSave.find(\"#DefaultApplicationRow\").show();");
      ((AbstractPageController)pageController).Write("      $('#FormBodyWrapper').css('max-height',$('table.FormBody').outerHeight() + 1)");
      ((AbstractPageController)pageController).Write("    }");
      ((AbstractPageController)pageController).Write("  });");
      ((AbstractPageController)pageController).Write("  $(\"select[id='ID_APP_TYPE']\").change();");
      ((AbstractPageController)pageController).Write("});");

      //Refresh page
      ((AbstractPageController)pageController).Write("function refreshPage() {");
      ((AbstractPageController)pageController).Write("document.getElementById('FORM_REFRESH').submit();");
      ((AbstractPageController)pageController).Write("}");

      //VerifApplication
      ((AbstractPageController)pageController).Write("function verifApplication() {");
      ((AbstractPageController)pageController).Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME,\"" +
                                    StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullName")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertSpaceName")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                     "\")){");
      ((AbstractPageController)pageController).Write("        return false;");
      ((AbstractPageController)pageController).Write("    }");

      ((AbstractPageController)pageController).Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION,\"" +
                                    StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullDesc")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertSpaceDesc")) +
                                    "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                     "\")){");
      ((AbstractPageController)pageController).Write("        return false;");
      ((AbstractPageController)pageController).Write("    }");

      if (selectedApplicationId == -1)
      {
        ((AbstractPageController)pageController).Write("    if ($(\"select[id='ID_APP_TYPE']\").val() == 'WCFSERVICE' || $(\"select[id='ID_APP_TYPE']\").val() == 'ASSEMBLY') {");
        ((AbstractPageController)pageController).Write("      if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').ASSEMBLY,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        ((AbstractPageController)pageController).Write("        return false;");
        ((AbstractPageController)pageController).Write("      }");
        ((AbstractPageController)pageController).Write("    }");

        ((AbstractPageController)pageController).Write("    else if ($(\"select[id='ID_APP_TYPE']\").val() != 'WEBPROCASYNC' && $(\"select[id='ID_APP_TYPE']\").val() != 'INWEBHOOK' && $(\"select[id='ID_APP_TYPE']\").val() != 'NONINTERACTIVECLIENT' ) {");
        ((AbstractPageController)pageController).Write("      if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').URL,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullURL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertSpaceURL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        ((AbstractPageController)pageController).Write("        return false;");
        ((AbstractPageController)pageController).Write("      }");
        ((AbstractPageController)pageController).Write("    }");
      }
      else
      if (applicationType == "WCFSERVICE" || applicationType == ApplicationDefaultType)
      {
        ((AbstractPageController)pageController).Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').ASSEMBLY,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullAssemblyFullNameOrPath")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        ((AbstractPageController)pageController).Write("      return false;");
        ((AbstractPageController)pageController).Write("    }");
      }
      else
      if (applicationType != "WEBPROCASYNC" && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")
      {
        ((AbstractPageController)pageController).Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').URL,\"" +
                                  StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullURL")) +
                                  "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertSpaceURL")) +
                                  "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                   "\")){");
        ((AbstractPageController)pageController).Write("      return false;");
        ((AbstractPageController)pageController).Write("    }");
      }

      if (applicationType == "WEBSERVICE")
      {
        ((AbstractPageController)pageController).Write("    if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').WSDL_URL,\"" +
                                      StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullWSDL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ApplicationFormAlertNullWSDL")) +
                                      "\",\"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogError")) +
                                       "\")){");
        ((AbstractPageController)pageController).Write("      return false;");
        ((AbstractPageController)pageController).Write("    }");
      }

      ((AbstractPageController)pageController).Write("    return true;");
      ((AbstractPageController)pageController).Write("}");

      //Display popup with Nb param = 0 or displaying list of params saves in DB
      ((AbstractPageController)pageController).Write("function paramListDisplay() ");
      ((AbstractPageController)pageController).Write("{");
      ((AbstractPageController)pageController).Write("        openDialog( null, 'ApplicationParamListWin',750,403, $WFD_APPLICATION_LVL2 ,'yes');");
      ((AbstractPageController)pageController).Write("        document.getElementById('APPLICATION_PARAMETERS_LIST').QUERY.value='APPLICATION_PARAMETERS_LIST';");
      ((AbstractPageController)pageController).Write("        document.getElementById('APPLICATION_PARAMETERS_LIST').submit();");
      ((AbstractPageController)pageController).Write("}");

      //Function for delete application
      ((AbstractPageController)pageController).Write("function removeApplication() {");
      ((AbstractPageController)pageController).Write("  $.confirm( ");
      ((AbstractPageController)pageController).Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
      ((AbstractPageController)pageController).Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
      ((AbstractPageController)pageController).Write("      function(){ ");
      ((AbstractPageController)pageController).Write("          document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
      ((AbstractPageController)pageController).Write("          document.getElementById('FORM_SAVE').NAME.value = document.getElementsByName('NAME_ORIG')[0].value;");
      ((AbstractPageController)pageController).Write("          document.getElementById('FORM_SAVE').submit();");
      ((AbstractPageController)pageController).Write("      },");
      ((AbstractPageController)pageController).Write("      function(){ } ");
      ((AbstractPageController)pageController).Write("\t);");
      ((AbstractPageController)pageController).Write("}");

      ((AbstractPageController)pageController).Write("</script>");
      ((AbstractPageController)pageController).Write("</head>");

      try
      {
        ShowHeader(pageController, (selectedApplicationId != -1 ? "EDIT" : "NEW"), false);
        ((AbstractPageController)pageController).RegisterHiddenField("WFGEN_CSRF_TOKEN", anti_forgery_token);
      }
      catch (AdministrationException ex)
      {
        ((AbstractPageController)pageController).WriteErrorMessage(((AbstractPageController)pageController).GetLabel("AdministrationErrorTitle"), ex.Message);
        return;
      }
      catch (Exception ex)
      {
        ((AbstractPageController)pageController).WriteErrorMessage(((AbstractPageController)pageController).GetLabel("AdministrationErrorTitle"), ex.Message, ex);
        return;
      }

      ((AbstractPageController)pageController).Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
      ((AbstractPageController)pageController).Write("<tr class=\"Row\">");

      if (selectedApplicationId != -1)
      {
        ((AbstractPageController)pageController).Write("<td class=\"Information\">"
                        + string.Format(((AbstractPageController)pageController).GetLabel("ApplicationFormHeaderApplicationInformation"),
                        selectedApplicationId) + "</td>");
      }
      else
      {
        ((AbstractPageController)pageController).Write("<td class=\"Information\">&nbsp;</td>");
      }

      ((AbstractPageController)pageController).Write("</tr>");
      ((AbstractPageController)pageController).Write("</table>");

      ((AbstractPageController)pageController).Write("<form style=\"margin:0px\" id=\"APPLICATION_PARAMETERS_LIST\" method=\"post\" target=\"ApplicationParamListWin\" action=\"" + ((AbstractPageController)pageController).ScriptPath + "\">", false);
      ((AbstractPageController)pageController).RegisterHiddenField("QUERY", "");
      ((AbstractPageController)pageController).RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      ((AbstractPageController)pageController).Write("</form>");

      ((AbstractPageController)pageController).Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + ((AbstractPageController)pageController).ScriptPath + "\">", false);
      ((AbstractPageController)pageController).RegisterHiddenField("QUERY", "APPLICATION_FORM");
      ((AbstractPageController)pageController).RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      ((AbstractPageController)pageController).RegisterHiddenField("SORTBY", selectedSortBy);
      ((AbstractPageController)pageController).RegisterHiddenField("ORDER", selectedSortDirection);
      ((AbstractPageController)pageController).RegisterHiddenField("FILTER_FIELD", filterField);
      ((AbstractPageController)pageController).RegisterHiddenField("FILTER_VALUE", filterValue ?? "");
      ((AbstractPageController)pageController).RegisterHiddenField("ACTIVE_ONLY", activeTaskOnlyFlag);
      ((AbstractPageController)pageController).RegisterHiddenField("ABSOLUTE_PAGE", selectedPage);
      ((AbstractPageController)pageController).Write("</form>");

      ((AbstractPageController)pageController).Write("<form style=\"margin:0px\" id=\"FORM_CHECK_CHANGES\" method=\"post\" action=\"" + ((AbstractPageController)pageController).ScriptPath + "\">", false);
      ((AbstractPageController)pageController).RegisterHiddenField("QUERY", "APPLICATION_SAVE");
      ((AbstractPageController)pageController).RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      ((AbstractPageController)pageController).RegisterHiddenField("SORTBY", selectedSortBy);
      ((AbstractPageController)pageController).RegisterHiddenField("ORDER", selectedSortDirection);
      ((AbstractPageController)pageController).RegisterHiddenField("CHECK_CHANGES", "Y");

      ((AbstractPageController)pageController).RegisterHiddenField("WSDL_URL", applicationWSDL);

      ((AbstractPageController)pageController).RegisterHiddenField("USERNAME", defaultUsername);

      ((AbstractPageController)pageController).RegisterHiddenField("PASSWORD", (defaultPassword == null ? "" : allProperties.Append(' ', defaultPassword.Length).ToString()));

      ((AbstractPageController)pageController).Write("</form>");

      ((AbstractPageController)pageController).Write("<form style=\"margin:0px\" id=\"FORM_REGENERATE_PROXY\" method=\"post\" action=\"" + ((AbstractPageController)pageController).ScriptPath + "\">", false);
      ((AbstractPageController)pageController).RegisterHiddenField("QUERY", "APPLICATION_REGENERATE_PROXY");
      ((AbstractPageController)pageController).RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      ((AbstractPageController)pageController).RegisterHiddenField("SORTBY", selectedSortBy);
      ((AbstractPageController)pageController).RegisterHiddenField("ORDER", selectedSortDirection);

      ((AbstractPageController)pageController).RegisterHiddenField("WSDL_URL", applicationWSDL);

      ((AbstractPageController)pageController).RegisterHiddenField("USERNAME", defaultUsername);

      ((AbstractPageController)pageController).RegisterHiddenField("PASSWORD", (defaultPassword == null ? "" : new string(' ', defaultPassword.Length)));

      ((AbstractPageController)pageController).Write("</form>");

      ((AbstractPageController)pageController).Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=\"" + ((AbstractPageController)pageController).ScriptPath + "\" onsubmit=\"javascript:{return verifApplication();}\">", false);
      ((AbstractPageController)pageController).RegisterHiddenField("QUERY", "APPLICATION_SAVE");
      ((AbstractPageController)pageController).RegisterHiddenField("ID_APPLICATION", selectedApplicationId);
      ((AbstractPageController)pageController).RegisterHiddenField("DEL_REQUEST", "");
      ((AbstractPageController)pageController).RegisterHiddenField("ABSOLUTE_PAGE", selectedPage);
      ((AbstractPageController)pageController).RegisterHiddenField("DISP_ORDER", applicationDispOrder);
      ((AbstractPageController)pageController).RegisterHiddenField("TOKEN", defaultToken);
      ((AbstractPageController)pageController).RegisterHiddenField("SORTBY", selectedSortBy);
      ((AbstractPageController)pageController).RegisterHiddenField("ORDER", selectedSortDirection);
      ((AbstractPageController)pageController).RegisterHiddenField("FILTER_FIELD", filterField);
      ((AbstractPageController)pageController).RegisterHiddenField("FILTER_VALUE", filterValue ?? "");
      ((AbstractPageController)pageController).RegisterHiddenField("ACTIVE_ONLY", activeTaskOnlyFlag);

      ((AbstractPageController)pageController).Write("<div id=\"FormBodyWrapper\">");
      ((AbstractPageController)pageController).Write("<table class=\"FormBody\" id=\"formBodyTable\" cellspacing=\"0\" cellpadding=\"0\">");

      //NAME
      ((AbstractPageController)pageController).Write("<tr class=\"Row\" >");
      ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyNameField") + "</span></td>");
      if (am.BuiltInApplications.Contains(applicationName))
      {
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(applicationName) + "</span></td>");
        ((AbstractPageController)pageController).RegisterHiddenField("NAME", applicationName);
      }
      else
      {
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"NAME\" name=\"NAME\" maxlength=\"64\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationName) : string.Empty) + "\"/>");
        if (selectedApplicationId != -1) ((AbstractPageController)pageController).RegisterHiddenField("NAME_ORIG", applicationName);
        ((AbstractPageController)pageController).Write("</td>");
      }
      ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
      ((AbstractPageController)pageController).Write("</td>");
      ((AbstractPageController)pageController).Write("</tr>");

      //DESCRIPTION
      ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
      ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyDescriptionField") + "</span></td>");
      if (am.BuiltInApplications.Contains(applicationName))
      {
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(applicationDesc) + "</span></td>");
        ((AbstractPageController)pageController).RegisterHiddenField("DESCRIPTION", applicationDesc);
      }
      else
      {
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"DESCRIPTION\" name=\"DESCRIPTION\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationDesc) : string.Empty) + "\" /></td>");
      }
      ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
      ((AbstractPageController)pageController).Write("</td>");
      ((AbstractPageController)pageController).Write("</tr>");

      //TYPE
      if (selectedApplicationId != -1)
      {
        ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyTypeField") + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(applicationTypeDesc) + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");

        ((AbstractPageController)pageController).RegisterHiddenField("ID_APP_TYPE", applicationType);
      }
      else
      {
        ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyTypeField") + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"ID_APP_TYPE\" name=\"ID_APP_TYPE\">", false);
        try
        {
          dsTypes = am.GetTypes(pageController.CurrentUserIdentity.LanguageCode.ToUpper());
          ((AbstractPageController)pageController).BuildSelectOptions(dsTypes.Tables[0], "ID_APP_TYPE", "DESCRIPTION", applicationType);
          dsTypes.Dispose();
        }
        catch (Exception ex)
        {
          ((AbstractPageController)pageController).WriteErrorMessage(((AbstractPageController)pageController).GetLabel("ErrorTitleUnexpectedError"), ((AbstractPageController)pageController).GetLabel("ErrorDescriptionUnexpectedError"), ex);
          if (dsTypes != null) dsTypes.Dispose();
          return;
        }
        ((AbstractPageController)pageController).Write("</select></td>");
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");
      }

      //URL
      if (selectedApplicationId == -1 || ((selectedApplicationId != -1) && (applicationType != "WCFSERVICE" && applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        if (applicationName == "EFORMASPX")
        {
          ((AbstractPageController)pageController).RegisterHiddenField("URL", applicationURL);
        }
        else
        {
          ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
          ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyURLField") + "</span></td>");
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"URL\" name=\"URL\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationURL) : string.Empty) + "\" /></td>");
          ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
          ((AbstractPageController)pageController).Write("</td>");
          ((AbstractPageController)pageController).Write("</tr>");
        }
      }
      else if (applicationType == "INWEBHOOK")
      {
        applicationURL = GetIncomingWebhookUrl(defaultToken, ((AbstractPageController)pageController).ApplicationUrl);

        ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyURLField") + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\" style=\"width:500px\" ><span class=\"Label\" id=\"URLLABEL\">" + applicationURL + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\" style=\"vertical-align:top;padding-top:4px;float:left\" >");
        ((AbstractPageController)pageController).Write("<a class=\"Link Test\"  href=\"javascript:copyValueToClipBoardByIdElement('#URLLABEL');\" >" + ((AbstractPageController)pageController).GetLabel("CopyUrlLink") + "</a>", false);
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");

        ((AbstractPageController)pageController).RegisterHiddenField("URL", applicationURL);
      }

      //WSDLURL
      if ((selectedApplicationId == -1) || ((selectedApplicationId != -1) && isWebServices))
      {
        ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyWSDPathLField") + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"WSDL_URL\" name=\"WSDL_URL\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(applicationWSDL) : string.Empty) + "\"/></td>");
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");
      }

      //DefaultAssembly
      //DefaultClass
      if ((selectedApplicationId == -1) || ((selectedApplicationId != -1) && (applicationType == "WCFSERVICE" || applicationType == ApplicationDefaultType)))
      {
        // DefaultAssembly
        ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyAssemblyFullNameOrPathField") + "</span></td>");

        if (am.BuiltInApplications.Contains(applicationName))
        {
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(defaultApplicationAssembly) + "</span></td>");
          ((AbstractPageController)pageController).RegisterHiddenField(ApplicationDefaultType, defaultApplicationAssembly);
        }
        else
        {
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"ASSEMBLY\" name=\"ASSEMBLY\" maxlength=\"1024\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultApplicationAssembly) : string.Empty) + "\" onchange=\"document.getElementById('FORM_SAVE').submit();\"/></td>");
        }
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");

        // DefaultClass
        ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyClassFullNameField") + "</span></td>");
        if (am.BuiltInApplications.Contains(applicationName))
        {
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(defaultApplicationClass) + "</span></td>");
          ((AbstractPageController)pageController).RegisterHiddenField("CLASS", defaultApplicationClass);
        }
        else
        {
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"CLASS\" name=\"CLASS\" onchange=\"document.getElementById('FORM_SAVE').submit();\">");
          ((AbstractPageController)pageController).Write("<option></option>");
          try
          {
            if (!string.IsNullOrEmpty(defaultApplicationAssembly))
            {
              methods =
                new ArrayList(DynamicAssembly.GetClasses(defaultApplicationAssembly).Values);
            }

            if (methods != null)
            {
              methods.Sort();
              foreach (object method in methods)
              {
                if (!string.IsNullOrEmpty(defaultApplicationClass) && (method.ToString() == defaultApplicationClass))
                {
                  ((AbstractPageController)pageController).Write("<option selected>" + method + "</option>", false);
                }
                else
                {
                  ((AbstractPageController)pageController).Write("<option>" + method + "</option>", false);
                }
              }

              methods = null;
            }
          }
          catch (Exception e)
          {
            className_Exception = e;
          }
          ((AbstractPageController)pageController).Write("</select>");
          ((AbstractPageController)pageController).Write("</td>");
        }
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");
      }

      //WebMethod
      if (selectedApplicationId != -1)
      {
        if (isWebServices || (applicationType == "WCFSERVICE" || applicationType == ApplicationDefaultType))
        {
          ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
          ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyWebMethodField") + "</span></td>");
          if (am.BuiltInApplications.Contains(applicationName))
          {
            ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(defaultWebMethod) + "</span></td>");
            ((AbstractPageController)pageController).RegisterHiddenField("WEBMETHOD", defaultWebMethod);
          }
          else
          {
            ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"WEBMETHOD\" name=\"WEBMETHOD\" onchange=\"document.getElementById('FORM_SAVE').submit();\">");
            ((AbstractPageController)pageController).Write("<option></option>");
            try
            {
              if (isWebServices)
              {
                string proxyDefaultDLLName =
                  ((AbstractPageController)pageController).ApplicationWebServicesProxiesPath + "/"
                  + "WebService_" + selectedApplicationId
                  + "_" + GetLatestProxyVersion(selectedApplicationId, pageController);

                if (System.IO.File.Exists(proxyDefaultDLLName + ".dll"))
                {
                  methods =
                    new ArrayList(DynamicProxy.GetMethods(proxyDefaultDLLName + ".dll").Values);
                }
              }
              else
              {
                if (!string.IsNullOrEmpty(defaultApplicationClass))
                {
                  methods =
                    new ArrayList(DynamicAssembly.GetMethods(defaultApplicationAssembly, defaultApplicationClass).Values);
                }
              }

              if (methods != null)
              {
                methods.Sort();
                foreach (object method in methods)
                {
                  if (!string.IsNullOrEmpty(defaultWebMethod) && (method.ToString() == defaultWebMethod))
                  {
                    ((AbstractPageController)pageController).Write("<option selected>" + method + "</option>", false);
                  }
                  else
                  {
                    ((AbstractPageController)pageController).Write("<option>" + method + "</option>", false);
                  }
                }
              }

            }
            catch (Exception e)
            {
              className_Exception = e;
            }

            ((AbstractPageController)pageController).Write("</select>");
            ((AbstractPageController)pageController).Write("</td>");
          }
          ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
          ((AbstractPageController)pageController).Write("</td>");
          ((AbstractPageController)pageController).Write("</tr>");
        }
      }

      // Username
      // Password
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && (applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        if (applicationName == "EFORMASPX")
        {
          ((AbstractPageController)pageController).RegisterHiddenField("USERNAME", defaultUsername);
          ((AbstractPageController)pageController).RegisterHiddenField("PASSWORD", (defaultPassword == null ? "" : new string(' ', defaultPassword.Length)));
        }
        else
        {
          ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
          if (selectedApplicationId != -1)
          {
            ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\" id=\"USERNAMELABEL\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyUsernameField") + "</span></td>");
          }
          else
          {
            ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\" id=\"USERNAMELABEL\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyUsernameField") + "</span> <span class=\"Label\" id=\"IMPERSONATEUSERNAMELABEL\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyImpersonateUsernameField") + "</span></td>");
          }
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"USERNAME\" name=\"USERNAME\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultUsername) : string.Empty) + "\" /></td>");
          ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
          ((AbstractPageController)pageController).Write("</td>");
          ((AbstractPageController)pageController).Write("</tr>");

          ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
          ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyPasswordField") + "</span></td>");
          allProperties = new StringBuilder();
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"password\" class=\"InputText\" id=\"PASSWORD\" name=\"PASSWORD\" maxlength=\"255\" onfocus=\"javascript:this.value='';\" value=\"" + (defaultPassword == null ? string.Empty : (selectedApplicationId != -1 ? allProperties.Append(' ', defaultPassword.Length).ToString() : string.Empty)) + "\" /></td>");
          ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
          ((AbstractPageController)pageController).Write("</td>");
          ((AbstractPageController)pageController).Write("</tr>");
        }
      }
      else
        if (selectedApplicationId != -1)
        {
          if (applicationType == "INWEBHOOK" || applicationType == "NONINTERACTIVECLIENT")
          {
            ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
            ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\" ><span class=\"Label\" id=\"IMPERSONATEUSERNAMELABEL\" >" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyImpersonateUsernameField") + "</span></td>");
            ((AbstractPageController)pageController).Write("<td class=\"FieldValue\" style=\"float:left\"><input type=\"text\" class=\"InputText\" id=\"USERNAME\" name=\"USERNAME\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultUsername) : string.Empty) + "\" /></td>");
            ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
            ((AbstractPageController)pageController).Write("</td>");
            ((AbstractPageController)pageController).Write("</tr>");
          }
        }

      //ENCTYPE
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && !isWebServices && (applicationType != "WCFSERVICE" && applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        if (applicationName == "EFORMASPX")
        {
          ((AbstractPageController)pageController).RegisterHiddenField("ENCTYPE", defaultEncodingType);
        }
        else
        {
          ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
          ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyContentTypeField") + "</span></td>");
          string[] byvalue;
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
          KeyedList contentType = new KeyedList();
          foreach (string item in byvalue)
          {
            contentType.Add(item, item);
          }
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><select class=\"Select\" id=\"ENCTYPE\" name=\"ENCTYPE\">", false);
          ((AbstractPageController)pageController).BuildSelectOptions(contentType, defaultEncodingType);
          ((AbstractPageController)pageController).Write("</select></td>");
          ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
          ((AbstractPageController)pageController).Write("</td>");
          ((AbstractPageController)pageController).Write("</tr>");
        }
      }

      //CLIENT_ID
      if (selectedApplicationId == -1 || applicationType == "NONINTERACTIVECLIENT")
      {
        ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\" ><span class=\"Label\" id=\"CLIENTIDLABEL\" >" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyClientIdField") + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\" style=\"float:left\"><input type=\"text\" class=\"InputText\" id=\"CLIENT_ID\" name=\"CLIENT_ID\" maxlength=\"255\" value=\"" + (selectedApplicationId != -1 ? pageController.Server.HtmlEncode(defaultApplicationClientId) : string.Empty) + "\" /></td>");
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");
      }

      //CONTEXT_SCHEMA
      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && !isWebServices && (applicationType != "WCFSERVICE" && applicationType != ApplicationDefaultType && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        if (applicationName == "EFORMASPX")
        {
          ((AbstractPageController)pageController).RegisterHiddenField("CONTEXT_SCHEMA", contextSchema);
          ((AbstractPageController)pageController).RegisterHiddenField("CONTEXT_SCHEMA_EMBEDDED", contextInSchemaEmbedded);
        }
        else
        {
          //RADIOBUTTONS
          ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
          ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyContextFormatField") + "</span></td>");
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\">");
          ((AbstractPageController)pageController).Write("  <input type=\"radio\" class=\"RadioButton\" id=\"CONTEXT_SCHEMA3\" name=\"CONTEXT_SCHEMA\" value=\"JSON\" onclick=\"onContextFormatSelect();\" " + ((selectedApplicationId == -1) || (selectedApplicationId != -1 && contextSchema == "JSON") ? "checked=\"checked\" " : string.Empty) + "/>");
          ((AbstractPageController)pageController).Write("  <label for=\"CONTEXT_SCHEMA3\" id=\"JSONLABEL\" class=\"RadioButtonLabel\">JSON</label>");
          ((AbstractPageController)pageController).Write("  <input type=\"radio\" class=\"RadioButton\" id=\"CONTEXT_SCHEMA2\" name=\"CONTEXT_SCHEMA\" value=\"WFCONTEXT\" onclick=\"onContextFormatSelect();\" " + ((selectedApplicationId != -1 && contextSchema == "WFCONTEXT") ? "checked=\"checked\" " : string.Empty) + "/>");
          ((AbstractPageController)pageController).Write("  <label for=\"CONTEXT_SCHEMA2\" class=\"RadioButtonLabel\">XML ADO.NET DataSet</label>");
          ((AbstractPageController)pageController).Write("</td>");
          ((AbstractPageController)pageController).Write("</tr>");
          //CONTEXT_SCHEMA_EMBEDDED
          ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
          ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span id=\"CONTEXT_SCHEMA_EMBEDDED_LABEL\" class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyEmbeddedSchemaField") + "</span></td>");
          ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" id=\"CONTEXT_SCHEMA_EMBEDDED\" name=\"CONTEXT_SCHEMA_EMBEDDED\" value=\"Y\" " + ((selectedApplicationId != -1 && contextInSchemaEmbedded == "Y") ? "checked=\"checked\" " : string.Empty) + ((selectedApplicationId == -1) || (selectedApplicationId != -1 && contextSchema == "JSON") ? "disabled=\"disabled\" " : string.Empty) + "/>");
          ((AbstractPageController)pageController).Write("<span class=\"Label\" id=\"CONTEXT_SCHEMA_EMBEDDED_CONTENT\" >" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyEmbeddedSchemaFieldText") + "</span>");
          ((AbstractPageController)pageController).Write("</tr>");
        }
      }

      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && (applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        //Parameters
        ((AbstractPageController)pageController).Write("<tr id=\"ParametersRow\" class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyParametersField") + "</span></td>");
        if (selectedApplicationId != -1)
        {
          //Parameters for Application
          if (parametersLen == 0)
          {
            if (!isWebServices)
            {
              ((AbstractPageController)pageController).Write("<td class=\"FieldValue\">&nbsp;<a class=\"StaticLink\"   href=\"javascript:paramListDisplay();\">"
                + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyAddParametersField"));
              ((AbstractPageController)pageController).Write("</a></td>");
            }
          }
          else
          {
            try
            {
              KeyedList orderByFields = new KeyedList();
              orderByFields.Add("DIRECTION", "ASC");
              DataSet dsParams = am.GetParameters(selectedApplicationId,
                            new string[]{"DIRECTION", "NAME"},
                            orderByFields, null);
              System.Collections.IEnumerator enumParams = dsParams.Tables[0].DefaultView.GetEnumerator();
              while (enumParams.MoveNext())
              {
                DataRowView currParamsRowView = (DataRowView)enumParams.Current;
                defaultParametersValue = defaultParametersValue
                                      + DataAccess.GetStringFieldValue(currParamsRowView, "DIRECTION")
                                      + ":"
                                      + DataAccess.GetStringFieldValue(currParamsRowView, "NAME")
                                      + ";";
              }

              dsParams.Dispose();

              if (parametersLen == 1)
              {
                defaultParametersValue = defaultParametersValue.Substring(0, defaultParametersValue.Length - 1);
              }

              ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><a class=\"StaticLink\" Title=\"" + ((AbstractPageController)pageController).GetLabel("ApplicationFormToolTipEdit") + "\" href=\"javascript:paramListDisplay();\">");
              ((AbstractPageController)pageController).Write(StringsHelper.Ellipses(defaultParametersValue, pageController.AdministrationTruncateValue));
              ((AbstractPageController)pageController).Write("</a></td>");
            }
            catch (Exception ex)
            {
              ((AbstractPageController)pageController).WriteErrorMessage(((AbstractPageController)pageController).GetLabel("ErrorTitleUnexpectedError"), ((AbstractPageController)pageController).GetLabel("ErrorDescriptionUnexpectedError"), ex);
              return;
            }
          }
        }
        else
        {
          if (!isWebServices)
          {
            ((AbstractPageController)pageController).Write("<td class=\"FieldValue\">&nbsp;<span class=\"DisabledItem\">"
              + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyAddParametersField")
              + "</span></td>");
          }
        }
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");
      }

      if ((selectedApplicationId == -1) ||
          ((selectedApplicationId != -1) && (applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT")))
      {
        //Default
        ((AbstractPageController)pageController).Write("<tr id=\"DefaultApplicationRow\" class=\"Row\">");
        ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyDefaultAppField") + "</span></td>");
        ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" id=\"DEFAULTAPP\" name=\"DEFAULTAPP\" value=\"Y\"", false);
        if (defaultApp == "Y")
        {
          ((AbstractPageController)pageController).Write(" checked=\"checked\">", false);
        }
        ((AbstractPageController)pageController).Write("<span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyDefaultAppFieldText") + "</span>");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
        ((AbstractPageController)pageController).Write("</td>");
        ((AbstractPageController)pageController).Write("</tr>");
      }

      //Active
      ((AbstractPageController)pageController).Write("<tr class=\"Row\">");
      ((AbstractPageController)pageController).Write("<td class=\"FieldCaption\"><span class=\"Label\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyActiveField") + "</span></td>");
      ((AbstractPageController)pageController).Write("<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" id=\"ACTIVE\" name=\"ACTIVE\" value=\"Y\"", false);
      if (defaultActive == "Y")
      {
        ((AbstractPageController)pageController).Write(" checked=\"checked\">", false);
      }

      if (selectedApplicationId == -1 || (selectedApplicationId != -1 && applicationType != "INWEBHOOK" && applicationType != "NONINTERACTIVECLIENT"))
      {
        ((AbstractPageController)pageController).Write("<span class=\"Label\" id=\"ACTIVELABEL\">" + ((AbstractPageController)pageController).GetLabel("ApplicationFormBodyActiveFieldText") + "</span>");
      }

      ((AbstractPageController)pageController).Write("</td>");
      ((AbstractPageController)pageController).Write("<td class=\"CellLinkValue\">");
      ((AbstractPageController)pageController).Write("</td>");
      ((AbstractPageController)pageController).Write("</tr>");

      ((AbstractPageController)pageController).Write("</table>");
      ((AbstractPageController)pageController).Write("<script type = 'text/javascript'> dynamicForm(" + 200 + ")");
      ((AbstractPageController)pageController).Write("</script>");
      ((AbstractPageController)pageController).Write("</div>");

      ((AbstractPageController)pageController).Write("<table class=\"FormFooter\">");
      ((AbstractPageController)pageController).Write("<tr>");
      ((AbstractPageController)pageController).Write("<td class=\"Buttons\">", false);

      if (selectedApplicationId != -1)
      {
        ((AbstractPageController)pageController).Write("<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + ((AbstractPageController)pageController).GetLabel("ApplicationFormFooterSaveButton") + "\" />", false);
        // Add new button to perform check changes
        if (isWebServices)
        {
          ((AbstractPageController)pageController).Write("<input class=\"LargeButton\" type=\"button\" name=\"CHECK_CHANGES\" value=\"" + ((AbstractPageController)pageController).GetLabel("ApplicationFormFooterCheckChangesButton") + "\" onClick=\"document.getElementById('FORM_CHECK_CHANGES').submit();\" />", false);
        }

        try
        {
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
          ((AbstractPageController)pageController).WriteErrorMessage(((AbstractPageController)pageController).GetLabel("ErrorTitleUnexpectedError"), ((AbstractPageController)pageController).GetLabel("ErrorDescriptionUnexpectedError"), ex);
          return;
        }
      }
      else
      {
        ((AbstractPageController)pageController).Write("<input class=\"Button\" type=\"submit\" name=\"NEW\" value=\"" + ((AbstractPageController)pageController).GetLabel("ApplicationFormFooterAddButton") + "\" />", false);
      }

      ((AbstractPageController)pageController).Write("</td>");
      ((AbstractPageController)pageController).Write("</tr>");
      ((AbstractPageController)pageController).Write("</table>");
      ((AbstractPageController)pageController).Write("</form>");

      if (checkChangesMessage != null)
      {
        if (proxyContentsChanged)
        {
          ((AbstractPageController)pageController).Write("<script type=\"text/javascript\">");
          ((AbstractPageController)pageController).Write("  if (confirm('" + StringsHelper.FormatUnicodeStringToHexa(checkChangesMessage) + "'))");
          ((AbstractPageController)pageController).Write("  {");
          ((AbstractPageController)pageController).Write("      document.getElementById('FORM_REGENERATE_PROXY').submit();");
          ((AbstractPageController)pageController).Write("  }");
          ((AbstractPageController)pageController).Write("</script>");
        }
        else
        {
          ((AbstractPageController)pageController).WriteAlert(checkChangesMessage);
        }
      }

      //Class name Exception
      if (className_Exception != null)
      {
        ((AbstractPageController)pageController).WriteAlert(className_Exception.Message);
      }

      //Dialog div
      ((AbstractPageController)pageController).Write("<div id=\"WFD_APPLICATION_LVL2\" style=\"display: none;\" ></div>");
      ((AbstractPageController)pageController).Write("<div id=\"WFD_APPLICATION_LVL3\" style=\"display: none;\" ></div>");
      ((AbstractPageController)pageController).Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
      ((AbstractPageController)pageController).Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

      ((AbstractPageController)pageController).Write("</body>");
      ((AbstractPageController)pageController).Write("</html>");

      //Final JavaScript section

      ((AbstractPageController)pageController).Write("<script type=\"text/javascript\">");
      ((AbstractPageController)pageController).Write("  var imagesFolderPath = '" + ((AbstractPageController)pageController).ImagesFolderPath + "';");
      ((AbstractPageController)pageController).Write("  var LabelsPopup = new Array();");
      ((AbstractPageController)pageController).Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
      ((AbstractPageController)pageController).Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
      ((AbstractPageController)pageController).Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
      ((AbstractPageController)pageController).Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignConfirmButtonNo")) + "\";");
      ((AbstractPageController)pageController).Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(((AbstractPageController)pageController).GetLabel("ProcessWorkflowDesignConfirmButtonYes")) + "\";");
      ((AbstractPageController)pageController).Write("  $WFD_APPLICATION_LVL2 = $(\"#WFD_APPLICATION_LVL2\").dialog({ autoOpen : false });");
      ((AbstractPageController)pageController).Write("  $WFD_APPLICATION_LVL3 = $(\"#WFD_APPLICATION_LVL3\").dialog({ autoOpen : false });");
      ((AbstractPageController)pageController).Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
      ((AbstractPageController)pageController).Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      ((AbstractPageController)pageController).Write("  $WFD_SHOW_FORM_APPLICATION_DOC = window;");
      ((AbstractPageController)pageController).Write("  $WFD_SHOW_LIST_APPLICATION_PARAMS_DOC = null; ");
      ((AbstractPageController)pageController).Write("</script>");
    }
  }
}
