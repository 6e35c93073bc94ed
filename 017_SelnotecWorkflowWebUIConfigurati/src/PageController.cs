namespace Selnotec.Workflow.Web.UI.Configuration
{
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using Selnotec.My.Globalization;
    using Selnotec.My.Text;
    using Selnotec.Web.UI;
	using System.Web.Configuration;
    using System.Web.UI.WebControls;

    /// <summary>
    /// This class contains the methods requested to handle the basic
    /// functionalities
    /// </summary>
    public class PageController : ConfigPageController
    {
        #region CONSTRUCTOR
        /// <summary>
        /// The resource type and assembly given here are what GetLabel lookups resolve against.
        /// </summary>
        public PageController()
            : base(typeof(Resource), typeof(PageController).Assembly)
        {
            LoadSettings();
        }

        #endregion CONSTRUCTOR

        #region METHODS

        private static void LoadSettings()
        {
			
        }

        private new void Page_Load(object sender, System.EventArgs e)
        {
            string csrfToken = GetDalviVioCsrfToken(true);
            RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            // The access check comes after this call, so the token and whatever the base load does
            // run for denied visitors too.
            base.Page_Load(sender, e);
            // Prevent unauthorized user to access the application using its url.
            if ((CurrentUserIdentity.IsIdentified == false) || (CurrentUserIdentity.Active == false) || (CurrentUserIdentity.Archived == true))
            {
                // A denied visitor gets only the error and returns before the language switch and
                // before any form or save runs.
                WriteErrorMessage(GetLabel("ErrorSecurityAccessDeniedTitle"), GetLabel("ErrorSecurityAccessDeniedDescription"));
                return;
            }

            // Changes the site language if the user is logged in with a parameter in the url.
            if (GetLanguagePrefParameter() != null)
            {
                string newLanguage = GetLanguagePrefParameter();
                // An unsupported culture is ignored silently, and the current language stays. The
                // preference and the UI culture change together or not at all.
                if (CulturesHelper.IsCultureSupported(newLanguage))
                {
                    CurrentUserIdentity.PreferredLanguage = newLanguage;
                    SwitchUiCulture(newLanguage);
                }
            }

            string function = Request["QUERY"];
            // Routine of the page, to call the right method with the query
            switch (function)
            {
                // These values must match the strings passed to confirmDataSave in ShowHeader and
                // to redirect. Matching is case-sensitive, and an absent or unknown QUERY falls
                // through to the general form.
                case "GENERAL_FORM":
                    GeneralConfigPages.ShowForm(this);
                    break;
                case "GENERAL_SAVE":
                    GeneralConfigPages.Save(this);
                    break;
                case "USER_SAVE":
                    UserConfigPages.Save(this);
                    break;
                case "USER_FORM":
                    UserConfigPages.ShowForm(this);
                    break;
                case "ADMIN_FORM":
                    AdmConfigPages.ShowForm(this);
                    break;
                case "ADMIN_SAVE":
                    AdmConfigPages.Save(this);
                    break;
                case "SYNCHRO_FORM":
                    SynchroConfigPages.ShowForm(this);
                    break;
                case "SYNCHRO_SAVE":
                    SynchroConfigPages.Save(this);
                    break;
                case "INTEGRATION_FORM":
                    IntegrationConfigPages.ShowForm(this);
                    break;
                case "INTEGRATION_SAVE":
                    IntegrationConfigPages.Save(this);
                    break;
                case "REMOTE_FORM":
                    RemoteApprovalConfigPages.ShowForm(this);
                    break;
                case "REMOTE_SAVE":
                    RemoteApprovalConfigPages.Save(this);
                    break;
                case "CHECK_APPLICATION_URL":
                    GeneralConfigPages.CheckWebSiteUrl(this);
                    break;
                case "CHECK_DBMS_CONNECTION":
                    GeneralConfigPages.CheckDbConnection(this);
                    break;
                case "CHECK_SMTP_SERVER":
                    GeneralConfigPages.CheckSmtpServer(this);
                    break;
                case "CHECK_BANNER_URL":
                    UserConfigPages.CheckWebSiteUrl(this);
                    break;
                case "PRODUCT_FORM":
                    ProductConfigPages.ShowForm(this);
                    break;
                case "PRODUCT_SAVE":
                    ProductConfigPages.Save(this);
                    break;
                case "DIAGNOSTIC_FORM":
                    DiagnosticConfigPages.ShowForm(this);
                    break;
                case "APPLICATION_FORM":
                    ApplicationConfigPages.ShowForm(this);
                    break;
                case "APPLICATION_SAVE":
                    ApplicationConfigPages.Save(this);
                    break;
                default:
                    GeneralConfigPages.ShowForm(this);
                    break;
            }
        }

        /// <summary>
        /// Writes the shared script, the opening body tag and the redirect form. ShowHeader and the
        /// row writers rely on confirmDataSave, redirect and blnDataChanged defined here.
        /// </summary>
        public void GetGlobalJsScript()
        {
            // The version query value makes browsers fetch the script again when the version
            // changes.
            Write("<script src=\"" + JsFolderPath + "wfg_app.js?v=" + this.Version + "\" type=\"text/javascript\"></script>");
            Write("<script type=\"text/javascript\">");
            Write("var blnDataChanged = false;");
            Write("localStrings = new Array();");
            // Each label goes through FormatUnicodeStringToHexa before it is put inside a
            // double-quoted script literal. The keys are the label resource names.
            Write("localStrings[\"ErrorValidateRequired\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateRequired")) + "\";");
            Write("localStrings[\"ErrorValidateNumber\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateNumber")) + "\";");
            Write("localStrings[\"ErrorValidateEmail\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateEmail")) + "\";");
            Write("localStrings[\"ErrorValidateTime\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateTime")) + "\";");
            Write("localStrings[\"ErrorValidatePositive\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidatePositive")) + "\";");
            Write("localStrings[\"ErrorValidateDigits\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateDigits")) + "\";");
            Write("localStrings[\"ErrorValidateMaxLengthInt\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateMaxLengthInt")) + "\";");
            Write("localStrings[\"ErrorValidateUsername\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateUsername")) + "\";");
            Write("localStrings[\"ErrorValidateEncryptionKey\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("ErrorValidateEncryptionKey")) + "\";");
            Write("localStrings[\"RemoteApprovalWarningMustRestartWinSvc\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(GetLabel("RemoteApprovalWarningMustRestartWinSvc")) + "\";");
            
            // redirect functions 
            Write("function changePreferences()");
            Write("{");
            // Setting CHANGE_LANGUAGE to 'Y' makes the reloaded page replay the current QUERY; see
            // the check at the end of this method.
            Write("    document.getElementById('FORM_PREFERENCES').CHANGE_LANGUAGE.value = 'Y'");
            Write("    document.getElementById('FORM_PREFERENCES').submit();");
            Write("}");
            Write("function redirect(query)");
            Write("{");
            // Posting QUERY back to ScriptPath routes the request through the switch in Page_Load
            // again.
            Write("  document.getElementById('FORM_REDIRECT').QUERY.value=query;");
            Write("  document.getElementById('FORM_REDIRECT').submit();");
            Write("}");
            // The dialog script is inlined into confirmDataSave and uses its locals save, valid
            // and strCategory, so renaming any of them there breaks this string. On accept,
            // validateForm runs only if the page defines one, and REDIRECT_QUERY is set so the
            // save lands on the chosen tab. On decline, the page navigates without saving.
            string overrideFunc ="$.confirm(\r\n" +
                "                '"+ StringsHelper.FormatUnicodeStringToHexa(GetLabel("JavaScriptAlertQueryModifyData"))+"',\r\n" +
                "                '"+GetLabel("JavascriptAlertTitleConfirm")+ "',\r\n" +
                "                function(){\r\n" +
                "                        if(typeof validateForm == 'function'){ \r\n" +
                "                          valid = validateForm();\r\n" +
                "                        }\r\n" +
                "                        if (validateFormFields() && valid) \r\n                        {\r\n" +
                "                            if(save.REDIRECT_QUERY) { save.REDIRECT_QUERY.value = strCategory; }\r\n" +
                "                            save.submit(); \r\n" +
                "                        }\r\n" +
                "                  },\r\n" +
                "                  function(){ redirect(strCategory)})";
            Write("function confirmDataSave(strCategory){");
            Write("    var save = document.getElementById('FORM_SAVE')");
            Write("    var valid = true");
            // blnDataChanged is set by the onchange handlers of the written rows. If nothing
            // changed, the tab switches with no prompt.
            Write("	if(blnDataChanged==true){");
            Write("    " + overrideFunc + "");
            Write("	}else{");
            Write("		redirect(strCategory);");
            Write("	}");
            Write("}");

            Write("</script>");

            Write("<body class=\"WebConfigPage DialogWithHeaderBodyFooter\">");
            Write("<form style=\"margin:0px;\" id=\"FORM_REDIRECT\" method=\"POST\" action=\"" + ScriptPath + "\">", false);
            Write("<input type=\"hidden\" name=\"QUERY\" value=\"\" />", false);
            // The value is echoed from the request into an attribute, hence the HTML encoding. It
            // carries the language choice through each redirect post.
            Write("<input type=\"hidden\" name=\"LANGUAGE_PREF\" value=\"" + Server.HtmlEncode(GetHttpParameter("LANGUAGE_PREF", string.Empty)) + "\" />", false);
            Write("</form>");
            // After a language change the page re-posts the previous QUERY, so the user stays on
            // the same tab. FORM_REDIRECT must already be written above, because this script runs
            // immediately.
            if(GetHttpParameter("CHANGE_LANGUAGE") == "Y"){
            Write("<script>redirect('" + HttpUtility.JavaScriptStringEncode(GetHttpParameter("QUERY")) + "');</script>");
            }
        }

        /// <summary>
        /// currentViewName must equal one of the fixed names below to mark a tab as selected; any
        /// other value leaves none selected. These names differ from the QUERY values the links
        /// send.
        /// </summary>
        public void ShowHeader(string currentViewName)
        {
            Write("<table class=\"HeaderWithTabs\" cellspacing=\"0\" cellpadding=\"0\">");
            Write("<tr class=\"RowTitle\">");
            Write("<td class=\"Title\"><span class=\"Label\" id=\"LocatorLevel2\">" + GetLabel("GeneralConfigHeaderTitle") + "</span></td>");
            Write("</tr>");
            Write("<tr class=\"Row\" cellspacing=\"0\" cellpadding=\"0\">");
            Write("<td class=\"CellTabs\" cellspacing=\"0\" cellpadding=\"0\">");
            Write("<table class=\"TableTabs\" cellspacing=\"0\" cellpadding=\"0\">");
            Write("<tr class=\"Row\">");
            Write("<td class=\"CellTab\">", false);
            Write("<ul class=\"Tab\" id='Tab'>", false);
            Write("<li" + (currentViewName == "GENERAL" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('GENERAL_FORM')\">" + GetLabel("GeneralHeaderMenuGeneral") + "</a></li>", false);
            Write("<li" + (currentViewName == "USERMODULE" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('USER_FORM')\">" + GetLabel("GeneralHeaderMenuUserModule") + "</a></li>", false);
            Write("<li" + (currentViewName == "ADMINISTRATION" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('ADMIN_FORM')\">" + GetLabel("GeneralHeaderMenuAdministrativeModule") + "</a></li>", false);
            Write("<li" + (currentViewName == "SYNCHRONIZATION" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('SYNCHRO_FORM')\">" + GetLabel("GeneralHeaderMenuSynchronization") + "</a></li>", false);
            Write("<li" + (currentViewName == "INTEGRATION" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('INTEGRATION_FORM')\">" + GetLabel("GeneralHeaderMenuIntegration") + "</a></li>", false);
            Write("<li" + (currentViewName == "APPLICATION" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('APPLICATION_FORM')\">" + GetLabel("GeneralHeaderMenuApplication") +"</a></li>", false);
			Write("<li" + (currentViewName == "REMOTE" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('REMOTE_FORM')\">" + GetLabel("GeneralHeaderMenuRemoteApproval") + "</a></li>", false);
            Write("<li" + (currentViewName == "DIAGNOSTIC" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('DIAGNOSTIC_FORM')\">" + GetLabel("GeneralHeaderMenuDiagnostic") + "</a></li>", false);
            Write("<li" + (currentViewName == "PRODUCTINFO" ? " class=\"selected\"" : "") + "><a class=\"Link\" href=\"javascript:confirmDataSave('PRODUCT_FORM')\">" + GetLabel("GeneralHeaderMenuAbout") + "</a></li>", false);
            Write("</ul>");
            Write("</td>");
            Write("</tr>");
            Write("</table>");
            Write("</td>");
            Write("</tr>");
            Write("</table>");
        }

        /// <summary>
        /// Page_Load hides the base member, so it runs only through the subscription made here. It
        /// calls base.Page_Load itself.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Rows assume a three-column table of label, value and link, hence colspan 3. The title is
        /// written as given, so callers pass markup-ready text.
        /// </summary>
        public void WriteSubHeaderTitleHtml(string title, bool displayRequiredLabel)
        {
            Write("<tr class=\"Row\">");
            Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            Write("<span class=\"Label\">" + title + "</span>", false);
            if (displayRequiredLabel)
            {
                Write("<div class=\"RequiredLabelTitle\">");
                Write("<span class=\"RequiredLabel\">* </span>");
                Write("<span class=\"Label\">" + GetLabel("RequiredFieldLabel") + "</span>");
                Write("</div>");
            }
            Write("</td>");
            Write("</tr>");
            Write("<tr class=\"RowSpacingSectionTitle\">");
            Write("<td class=\"Cell\"></td>");
            Write("<td class=\"Cell\">&nbsp;</td>");
            Write("<td class=\"Cell\"></td>");
            Write("</tr>");

        }

        public void WriteTextareaRow(string label, string inputName, string defaultValue, int nbRows, bool isRequired)
        {
            Write("<tr class=\"Row\">");
            Write("<td class=\"CellLabel AlignWithTextarea\">", false);
            Write("<span class=\"Label\">"+label+"</span>", false);
            Write("</td>");
                                                        
            Write("<td class=\"CellValue\">", false);
            // Any edit sets blnDataChanged, which makes leaving the tab ask for confirmation.
            // defaultValue is written between the tags as given.
            Write("<textarea class=\"MultiLineInput\" rows=\"" + nbRows.ToString() + "\" onchange=\"blnDataChanged=true\" name=\"" + inputName +"\"", true);
            Write(">" + defaultValue + "</textarea>");
            Write("</td>");
            Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            Write("</tr>");
        }

        /// <summary>
        /// Write a checkbox row with a label and a text beside the checkbox, and no required label input
        /// </summary>
        public void WriteSingleCheckboxRow(string label, string inputText, string inputName, bool isChecked)
        {
            Write("<tr class=\"Row\">");
            Write("<td class=\"CellLabel CellLabelCheckboxAlign\">", false);
            Write("<span class=\"Label\">" + label + "</span>", false);
            Write("</td>");
            Write("<td class=\"CellValue\" >", false);
            Write("<table class=\"CheckboxAlignTable\" cellpadding=\"0\" cellspacing=\"0\"><tr><td class=\"CheckboxCell\">");
            // Only a checked box posts its value "Y". An unchecked box sends nothing, so savers
            // must treat a missing field as unchecked.
            Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"" + inputName + "\" value=\"Y\" type=\"checkbox\"" + (isChecked ? " checked=\"checked\"" : "") + "></input>", false);
            Write("</td><td>");
            Write("<span class=\"Label\">" + inputText + "</span>");
            Write("</td></tr></table>");
            Write("</td>");
            Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            Write("</tr>");
        }

        #endregion METHODS

    }
}
