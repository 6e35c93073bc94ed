/*
 * Lets an administrator view and change a set of application-wide settings stored in the
 * appSettings section of Web.config. ShowForm reads the current values through
 * ConfigurationManager and renders them as an HTML form whose field names match the names Save
 * reads back from the request. Save maps each posted field to its appSettings key, updates or adds
 * the entries, and saves the configuration once. It then emits a small page that either closes the
 * window or posts back to the script. Both methods first turn away any user who is not an
 * administrator, and no state is kept between requests: the form and its hidden fields carry
 * everything.
 */
using Selnotec.Workflow.Directories;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.UI;
using Selnotec.My.Configuration;
using Selnotec.My.Globalization;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Configuration
{
	/// <summary>
	/// Holds only static page handlers that write their whole response through the PageController
	/// passed in; it has no fields, so nothing is shared between calls or requests.
	/// </summary>
	public class AdmConfigPages
	{
        #region Methods
		#region Actions

        /// <summary>
		/// Sauvegarde les préférences d'administration dans le fichier Web.config.
		/// </summary>
		/// <param name="pageController">Le contrôleur de la page.</param>
		public static void Save(PageController pageController)
		{
			// The check comes before any parameter is read or the configuration is opened, so a
			// non-administrator gets only the error message and Web.config is left untouched.
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
            // Filled from the hidden field of the same name that ShowForm renders empty; an empty
            // or missing value makes the redirect form below fall back to ADMIN_FORM.
            string query = pageController.GetHttpParameter("REDIRECT_QUERY");
			string title = pageController.GetLabel("AdmConfigHeaderTitle");

            // Maps each appSettings key to its posted value. The loop below walks it in whatever
            // order Hashtable yields, which does not matter because each key is written on its
            // own.
            System.Collections.Hashtable modifiedKeys = new System.Collections.Hashtable();

            // Opened before the loop so a single Configuration object gathers every change and is
            // written once by config.Save below.
            System.Configuration.Configuration config = pageController.OpenWebConfiguration();
            /*
            * Header HTML
            */
            pageController.BuildHtmlHeader(title, false, false, false, "HTML 5", false, false, false);

            // Text fields and selects are copied exactly as posted, without parsing or range
            // checks; the digit and length rules on the numeric inputs exist only in the markup
            // ShowForm renders.
            modifiedKeys.Add("AdministrationUniqueLanguage", pageController.GetHttpParameter("ADMIN_UNIQUE_LANGUAGE"));
            modifiedKeys.Add("AdministrationListPageSize", pageController.GetHttpParameter("ADMIN_LIST_PAGE_SIZE"));
            modifiedKeys.Add("AdministrationListPageCount", pageController.GetHttpParameter("ADMIN_LIST_PAGE_COUNT"));
            modifiedKeys.Add("AdministrationMaxMapToUsers", pageController.GetHttpParameter("ADMIN_MAX_MAPTO_USERS"));
            // Unlike the three checkbox fields below, this one is read without an "N" default, so
            // an unchecked box stores whatever GetHttpParameter returns for a field that was not
            // posted.
            modifiedKeys.Add("AdministrationRestrictNamesToAnsi", pageController.GetHttpParameter("ADMIN_RESTRICT_NAMES_TO_ANSI"));
            // The request field is ADMIN_FORM_DATA_PROVIDER_NAMES, the textarea in ShowForm, while
            // the setting key ends in the singular Name; both sides must keep these exact strings.
            modifiedKeys.Add("AdministrationFormDataProviderName", pageController.GetHttpParameter("ADMIN_FORM_DATA_PROVIDER_NAMES"));
            modifiedKeys.Add("AdministrationFormDesignUndoLimit", pageController.GetHttpParameter("ADMIN_FORM_MAX_UNDO_COUNT"));
            modifiedKeys.Add("DirectoryNewUserDefaultLanguage", pageController.GetHttpParameter("USER_DEFAULT_LANGUAGE"));
            // Browsers send a checkbox only when it is checked, and then with its value "Y". The
            // "N" default turns the absence of an unchecked box into an explicit "N". ShowForm
            // treats anything but "Y" as off, so both values read back consistently.
            modifiedKeys.Add("AdministrationEnableDeletionRulesCheck", pageController.GetHttpParameter("ADMIN_DIR_ENFORCE_DEL_RULES", "N"));
            modifiedKeys.Add("AdministrationRestrictManagerToModifyGlobalParticipant", pageController.GetHttpParameter("ADMIN_MGR_MOD_GLOB_PART", "N"));
            modifiedKeys.Add("AdministrationAssociatedActivitiesToSwimlane", pageController.GetHttpParameter("ADMIN_ACTV_SWIMLANE_ASSOCIATED", "N"));
            // Receives the select that ShowForm builds from its VBS/JS table, so when the form is
            // used as rendered the stored value is one of those two keys.
            modifiedKeys.Add("AdministrationDefaultConditionLanguage", pageController.GetHttpParameter("DEFAULT_CONDITION_LANGUAGE"));

            // Twelve keys are processed. Each existing element is overwritten in place, and a key
            // missing from Web.config is added, so the first save also creates any absent
            // settings.
            IDictionaryEnumerator modifiedKeysEnumerator = modifiedKeys.GetEnumerator();
            while (modifiedKeysEnumerator.MoveNext())
            {
                // The Settings indexer returns null for an unknown key, which is what sends a
                // missing key to the Add branch instead of the assignment.
                var keyvalueElement = config.AppSettings.Settings[modifiedKeysEnumerator.Key.ToString()];
                if (keyvalueElement != null)
                    keyvalueElement.Value = (string)modifiedKeysEnumerator.Value;
                else
                    config.AppSettings.Settings.Add(new KeyValueConfigurationElement(modifiedKeysEnumerator.Key.ToString(), (string)modifiedKeysEnumerator.Value));
            }
            // Runs only after every key has been set, and before any body markup is written, so
            // the redirect script is emitted only once Save has returned.
            config.Save();

            pageController.Write("<body>");

            // The redirect form posts back to the same script, and its hidden fields become the
            // parameters of the next request.
            pageController.Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
            // Example: ShowForm posts REDIRECT_QUERY as an empty string, so QUERY becomes
            // ADMIN_FORM here and the next request asks for the form again.
            pageController.RegisterHiddenField("QUERY", string.IsNullOrEmpty(query) ? "ADMIN_FORM" : query);
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());
            pageController.Write("</form>");

            pageController.Write("<script type=\"text/javascript\">");
            // ShowForm's submitChanges sets CLOSE to Y before submitting, and in that case the
            // window closes. Otherwise the hidden form submits itself at once, so the user reaches
            // the page named by QUERY without a further click.
            pageController.Write(pageController.GetHttpParameter("CLOSE") == "Y" ? "self.close();" :
                "document.getElementById('FORM_REDIR').submit();"); 
            pageController.Write("</script>");

            pageController.Write("</body>");
            pageController.Write("</html>");
        }
		#endregion
		#region Pages

		/// <summary>
		/// Affiche la page du formulaire de modification des préférences d'administration.
		/// </summary>
		/// <param name="pageController">Le contrôleur de la page.</param>
		public static void ShowForm(PageController pageController)
		{
			// Same administrator gate as in Save; it runs before any setting is read or any markup
			// is written.
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{                
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
            string title = pageController.GetLabel("AdmConfigHeaderTitle");

            // Values come from the running application's configuration, and a key missing from
            // Web.config yields null. Concatenating null produces empty text, so a missing numeric
            // setting shows as an empty input.
            string uniqueLanguage = ConfigurationManager.AppSettings["AdministrationUniqueLanguage"];
            string listPageSize = ConfigurationManager.AppSettings["AdministrationListPageSize"];
            string listPageCount = ConfigurationManager.AppSettings["AdministrationListPageCount"];
            string maxMapToUsers = ConfigurationManager.AppSettings["AdministrationMaxMapToUsers"];
            string restrictNamesToAnsi = ConfigurationManager.AppSettings["AdministrationRestrictNamesToAnsi"];
            // This is a constant, so the test on it when the swimlane checkbox is rendered always
            // leaves that box enabled.
            string editionFormat = "HTML5";
            string formDataProviderName = ConfigurationManager.AppSettings["AdministrationFormDataProviderName"];
            string formDesignUndoLimit = ConfigurationManager.AppSettings["AdministrationFormDesignUndoLimit"];
            string newUserDefaultLanguage = ConfigurationManager.AppSettings["DirectoryNewUserDefaultLanguage"];
            // Only the exact string "Y" counts as on; "N", a missing key or any other text leaves
            // the matching checkbox unchecked.
            bool enableDeletionRulesCheck = ConfigurationManager.AppSettings["AdministrationEnableDeletionRulesCheck"] == "Y";
            bool restrictManagerToModifyGlobalParticipant = ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y";
            bool associatedActivitiesToSwimlane = ConfigurationManager.AppSettings["AdministrationAssociatedActivitiesToSwimlane"] == "Y";
            string defaultConditionLanguage = ConfigurationManager.AppSettings["AdministrationDefaultConditionLanguage"];

            /*
            * Header HTML
            */
            pageController.BuildHtmlHeader(title, false, false, false, "HTML 5", false, false, true, "configpanel");

            /*
             * Scripts spécifiques
             */
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            // The stylesheet and the script above carry the Version value in their query string,
            // so the URLs change from one Version value to another.
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            pageController.Write("<script type=\"text/javascript\">");

            // Sets the hidden CLOSE field to Y and then submits, which makes Save answer with
            // self.close() instead of the redirect.
            pageController.Write("function submitChanges()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_SAVE').CLOSE.value='Y';");
            pageController.Write("  document.getElementById('FORM_SAVE').submit();");
            pageController.Write("}");

            pageController.Write("function enableAssociationBetweenActionsAndSwimLanes()");
            pageController.Write("{");
            pageController.Write("    document.FORM_SAVE.ADMIN_ACTV_SWIMLANE_ASSOCIATED.disabled=!document.FORM_SAVE.ADMIN_WORKFLOW_GRAPHICAL_MODE.checked;");
            pageController.Write("}");

            pageController.Write("</script>");
            pageController.Write("</head>");

            pageController.GetGlobalJsScript();
            pageController.ShowHeader("ADMINISTRATION");
            /*
             * Formulaire
             */
            pageController.Write("<form name=\"FORM_SAVE\" id=\"FORM_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return validateFormFields()\">");
            // Besides the settings, these are the fields Save reads: REDIRECT_QUERY goes out
            // empty, so Save falls back to ADMIN_FORM, and CLOSE stays empty unless submitChanges
            // fills it.
            pageController.RegisterHiddenField("QUERY", "ADMIN_SAVE");
            pageController.RegisterHiddenField("REDIRECT_QUERY", string.Empty);
            pageController.RegisterHiddenField("CLOSE", "");
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());


            pageController.Write("<div id=\"formSaveDiv\">");

            // One table holds every settings row. Each WriteSubHeaderTitleHtml call adds a section
            // heading inside it; the first call passes true and the later ones pass false.
            pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");

            pageController.WriteSubHeaderTitleHtml(pageController.GetLabel("AdmConfigMainPanelDisplay"), true);

            /*
             * Default Administrator Language
             */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelApplicationLanguage") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Every control on the page sets blnDataChanged when its value changes, which marks
            // the form as edited.
            pageController.Write("<select class=\"Select\" name=\"ADMIN_UNIQUE_LANGUAGE\" onchange=\"blnDataChanged=true;\" >", false);
            // The empty-value first option is marked selected only when the key is absent from
            // Web.config. BuildSelectOptions then adds the supported cultures and is given the
            // current value.
            pageController.Write("<option value=\"\"" + (uniqueLanguage == null ? "selected=\"selected\"" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelUserPreferences") + "</option>", false);
            pageController.BuildSelectOptions(CulturesHelper.GetSupportedCultures(), uniqueLanguage);
            pageController.Write("</select>", false);
            pageController.Write("</td>"); 
            pageController.Write("</tr>");


            /*
             * List page size
             */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelNumberOfRecordsDisplayed") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // maxlength 6 limits the entry to six characters, for example 999999 at most. The
            // required, digits, positive and maxlengthint classes are left to the client-side
            // check that the form's onsubmit runs.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"ADMIN_LIST_PAGE_SIZE\" value=\"" + pageController.Server.HtmlEncode(listPageSize) + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            /*
             * List page count
             */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelNumberOfPagesDisplayed") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">",false);
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"ADMIN_LIST_PAGE_COUNT\" value=\"" + pageController.Server.HtmlEncode(listPageCount) + "\"></input>",false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            /*
             * Max Map To Users
             */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelMaxNumberOfUsersBeforeFiltering") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">",false);
            // Posted as ADMIN_MAX_MAPTO_USERS, which Save stores under AdministrationMaxMapToUsers
            // as the raw string.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"ADMIN_MAX_MAPTO_USERS\" value=\"" + pageController.Server.HtmlEncode(maxMapToUsers) + "\"></input>",false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            /*
             * Restrict Url Save Names To Ansi Chars
             */ 
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">",false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelRestrictAnsiChars") + "</span>",false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">",false);
            // The box posts Y only when checked, and it is checked only when the stored value is
            // exactly "Y".
            pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"ADMIN_RESTRICT_NAMES_TO_ANSI\" value=\"Y\" type=\"checkbox\"" + ((restrictNamesToAnsi == "Y") ? " checked=\"checked\"" : "") + "\"></input>",false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelRestrictAnsiCharsText") + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");


            /*
             * Formulaires
             */
            pageController.WriteSubHeaderTitleHtml(pageController.GetLabel("AdmConfigMainPanelForm"), false);

            /*
             * Form Data Provider
             */
            pageController.WriteTextareaRow( pageController.GetLabel("AdmConfigMainPanelFormDataProviders"), "ADMIN_FORM_DATA_PROVIDER_NAMES", pageController.Server.HtmlEncode(formDataProviderName), 3, true);


            /*
               * Form Max Undo Count
               */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelFormMaxUndoCount") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Same six-character numeric input as the list sizes; Save stores it under
            // AdministrationFormDesignUndoLimit.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"ADMIN_FORM_MAX_UNDO_COUNT\" value=\"" + pageController.Server.HtmlEncode(formDesignUndoLimit) + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>", false);
            pageController.Write("</tr>");

            /*
             * WorkFlows HTML
             */
            pageController.WriteSubHeaderTitleHtml(pageController.GetLabel("AdmConfigMainPanelWorkflowHtml"), false);


            /*
                * Associated Activities to Swimlanes
                */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelWorkFlowHtmlActivitiesAssignToSwimlanes") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The disabled attribute depends on editionFormat, which is the constant HTML5, so it
            // is never added. Save stores N when this box is unchecked.
            pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"ADMIN_ACTV_SWIMLANE_ASSOCIATED\" value=\"Y\" type=\"checkbox\"" + (associatedActivitiesToSwimlane ? " checked=\"checked\"" : "") + ((editionFormat == "HTML5") ? string.Empty : " disabled") + "></input>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelWorkFlowHtmlActivitiesAssignToSwimlanesText") + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            /*
            * Default Condition Language
            */
            Hashtable dicLng = new Hashtable() {
                {"VBS",pageController.GetLabel("AdmConfigMainPanelWorkFlowHtmlDefaultConditionLanguageVBS")},
                {"JS", pageController.GetLabel("AdmConfigMainPanelWorkFlowHtmlDefaultConditionLanguageJS")}};
            // The table built just above maps the keys VBS and JS to localized labels; the key is
            // the option value that Save stores under AdministrationDefaultConditionLanguage.
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelWorkFlowHtmlDefaultConditionLanguage") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select class=\"Select\" onchange=\"blnDataChanged=true\" name=\"DEFAULT_CONDITION_LANGUAGE\">", false);
            // Gets the current setting so the stored key can be shown as selected; if the setting
            // is missing, null is passed.
            pageController.BuildSelectOptions(dicLng, defaultConditionLanguage);
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            /*
             * Annuaires
             */
            pageController.WriteSubHeaderTitleHtml(pageController.GetLabel("AdmConfigMainPanelUser"), false);

            /*
             * New User Default Langauge
             */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelNewUserDefaultLanguage") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select class=\"Select\" onchange=\"blnDataChanged=true\" name=\"USER_DEFAULT_LANGUAGE\">", false);
            // Uses the same culture list as the administrator language but has no empty first
            // option, so the posted value is one of the options BuildSelectOptions writes.
            pageController.BuildSelectOptions(CulturesHelper.GetSupportedCultures(), newUserDefaultLanguage);
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            /*
             * Enforce Deletion rules Checks
             */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelDeletionRulesCheck") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Save reads ADMIN_DIR_ENFORCE_DEL_RULES with an "N" default, so clearing this box
            // stores N under AdministrationEnableDeletionRulesCheck.
            pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"ADMIN_DIR_ENFORCE_DEL_RULES\" value=\"Y\" type=\"checkbox\"" + (enableDeletionRulesCheck ? " checked=\"checked\"" : "") + "\"></input>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelDeletionRulesCheckText") + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            /*
             * Securite
             */
            pageController.WriteSubHeaderTitleHtml(pageController.GetLabel("AdmConfigMainPanelSecurity"), false);


            /*
            * Manager modify global participant
            */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelManagerModifyGlobalParticipant") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Checked state comes from AdministrationRestrictManagerToModifyGlobalParticipant
            // being "Y"; Save writes back Y or, when the box is unchecked, N.
            pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"ADMIN_MGR_MOD_GLOB_PART\" value=\"Y\" type=\"checkbox\"" + (restrictManagerToModifyGlobalParticipant ? " checked=\"checked\"" : "") + "\"></input>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelManagerModifyGlobalParticipantText") + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");


            pageController.Write("</table>");

            pageController.Write("</div>");

            /*
             * Commands
             */
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">",false);
            // The button has type button, so clicking it does not submit the form through the
            // browser's default behaviour.
            pageController.Write("<input id=\"formSave\" class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("AdmConfigFooterSaveButton") + "\"></input>",false);
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("</form>");


            // Alert
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            // Confirm
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            // Scripts

            pageController.Write("<script type=\"text/javascript\">");
            // Exposes the image folder path as a global variable for the client-side dialog
            // scripts.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            // labels
            pageController.Write("  var LabelsPopup = new Array();");
            // Each label passes through FormatUnicodeStringToHexa before it is placed inside a
            // double-quoted JavaScript literal. The same OK label fills both the confirm and the
            // alert keys.
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + pageController.GetLabel("JavascriptAlertCancel").FormatUnicodeStringToHexa() + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + pageController.GetLabel("JavascriptAlertOK").FormatUnicodeStringToHexa() + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + pageController.GetLabel("JavascriptAlertOK").FormatUnicodeStringToHexa() + "\";");
            // Each dialog is created closed because autoOpen is false. The WFD_ALERT and
            // WFD_CONFIRM divs written above stay hidden until script opens them.
            pageController.Write("  $WFD_DATA = $(\"#WFD_DATA\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_DATA_LVL2 = $(\"#WFD_DATA_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_SHOW_FORM_DOC = null;");
            pageController.Write("</script>");

            pageController.Write("</body>");
            pageController.Write("</html>");
        }
		#endregion
        #endregion
        
    }
}
