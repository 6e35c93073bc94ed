/*
 * Serves the configuration pages: Page_Load registers a hidden token field, runs the base load,
 * rejects users who are not identified, inactive or archived, applies a supported language taken
 * from the request, then routes on the QUERY value to a tab's ShowForm, Save or check method, with
 * the general form as the fallback. The tab classes call the public helpers here to write the
 * shared script, the tab bar and the form rows. A settings tab is an array of string arrays;
 * ShowSettingsForm renders it from appSettings and SaveSettings writes the posted values into
 * web.config, then posts back to a tab.
 */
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
        /// Hands the Resource type and this class's assembly to the base controller before
        /// LoadSettings runs.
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

        /// <summary>
        /// Hides the base Page_Load and is attached to the Load event by InitializeComponent, so it
        /// must call base.Page_Load itself; the hidden field is registered before that call.
        /// </summary>
        private new void Page_Load(object sender, System.EventArgs e)
        {
            // Registered before the access check, so the field is registered on every request,
            // including ones that end with the access-denied message.
            string csrfToken = GetDalviVioCsrfToken(true);
            RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            base.Page_Load(sender, e);
            // Prevent unauthorized user to access the application using its url.
            if ((CurrentUserIdentity.IsIdentified == false) || (CurrentUserIdentity.Active == false) || (CurrentUserIdentity.Archived == true))
            {
                // Returning here skips the language switch and the QUERY routing, so a rejected
                // user reaches no tab and no check.
                WriteErrorMessage(GetLabel("ErrorSecurityAccessDeniedTitle"), GetLabel("ErrorSecurityAccessDeniedDescription"));
                return;
            }

            // Changes the site language if the user is logged in with a parameter in the url.
            if (GetLanguagePrefParameter() != null)
            {
                // Only a culture that CulturesHelper reports as supported changes both the stored
                // preference and the UI culture; any other value is ignored without a message.
                string newLanguage = GetLanguagePrefParameter();
                if (CulturesHelper.IsCultureSupported(newLanguage))
                {
                    CurrentUserIdentity.PreferredLanguage = newLanguage;
                    SwitchUiCulture(newLanguage);
                }
            }

            // The HttpRequest indexer looks the name up in the query string, form, cookies and
            // server variables, so both a link and a posted form can set it; when it is absent the
            // value is null and the default case applies.
            string function = Request["QUERY"];
            // Routine of the page, to call the right method with the query
            switch (function)
            {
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
                // The CHECK_ queries run a test instead of showing a tab; the test links written
                // by WriteSettingRows open URLs with such a QUERY in a new window.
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
                // An unknown or missing QUERY falls back to the general form rather than to an
                // error.
                default:
                    GeneralConfigPages.ShowForm(this);
                    break;
            }
        }

        /// <summary>
        /// Writes the client script that every tab page shares, then opens the body and the
        /// FORM_REDIRECT form. The script file URL carries the version, so it changes with each
        /// version. Validation messages are passed through FormatUnicodeStringToHexa before they go
        /// into JavaScript string literals. blnDataChanged starts false and is set to true by the
        /// onchange handlers the row helpers write; confirmDataSave reads it.
        /// </summary>
        public void GetGlobalJsScript()
        {
            Write("<script src=\"" + JsFolderPath + "wfg_app.js?v=" + this.Version + "\" type=\"text/javascript\"></script>");
            Write("<script type=\"text/javascript\">");
            Write("var blnDataChanged = false;");
            Write("localStrings = new Array();");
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
            Write("    document.getElementById('FORM_PREFERENCES').CHANGE_LANGUAGE.value = 'Y'");
            Write("    document.getElementById('FORM_PREFERENCES').submit();");
            Write("}");
            Write("function redirect(query)");
            Write("{");
            Write("  document.getElementById('FORM_REDIRECT').QUERY.value=query;");
            Write("  document.getElementById('FORM_REDIRECT').submit();");
            Write("}");
            // When the user confirms, the dialog runs validateForm if the page defines one, then
            // validateFormFields. It submits FORM_SAVE only when both pass, after putting the
            // target tab in REDIRECT_QUERY so SaveSettings posts back to that tab. Declining
            // redirects to the target without saving. save, valid and strCategory are the
            // variables of the enclosing confirmDataSave.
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
            // Asks for confirmation only after a field has changed; with no change it goes
            // straight to the requested tab's QUERY.
            Write("function confirmDataSave(strCategory){");
            Write("    var save = document.getElementById('FORM_SAVE')");
            Write("    var valid = true");
            Write("	if(blnDataChanged==true){");
            Write("    " + overrideFunc + "");
            Write("	}else{");
            Write("		redirect(strCategory);");
            Write("	}");
            Write("}");

            Write("</script>");

            Write("<body class=\"WebConfigPage DialogWithHeaderBodyFooter\">");
            // redirect() fills QUERY and posts this form back to the same script, so moving
            // between tabs is a POST that keeps the language preference, which is HTML-encoded
            // when it is written back.
            Write("<form style=\"margin:0px;\" id=\"FORM_REDIRECT\" method=\"POST\" action=\"" + ScriptPath + "\">", false);
            Write("<input type=\"hidden\" name=\"QUERY\" value=\"\" />", false);
            Write("<input type=\"hidden\" name=\"LANGUAGE_PREF\" value=\"" + Server.HtmlEncode(GetHttpParameter("LANGUAGE_PREF", string.Empty)) + "\" />", false);
            Write("</form>");
            // CHANGE_LANGUAGE is "Y" after changePreferences submits; the page then immediately
            // posts to the QUERY it received, and JavaScriptStringEncode keeps that value inside
            // the quoted argument.
            if(GetHttpParameter("CHANGE_LANGUAGE") == "Y"){
            Write("<script>redirect('" + HttpUtility.JavaScriptStringEncode(GetHttpParameter("QUERY")) + "');</script>");
            }
        }

        /// <summary>
        /// Writes the tab bar. The tab whose name equals currentViewName (GENERAL, USERMODULE,
        /// ADMINISTRATION, SYNCHRONIZATION, INTEGRATION, APPLICATION, REMOTE, DIAGNOSTIC,
        /// PRODUCTINFO) gets the selected class; any other value leaves no tab selected. Every link
        /// goes through confirmDataSave with that tab's _FORM query, so unsaved changes prompt
        /// before leaving.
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
        /// InitializeComponent runs before base.OnInit, so Page_Load is attached to Load before the
        /// base initialization runs.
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
        /// Writes a section title spanning the three columns of a row (label, value, link),
        /// optionally followed by the legend for the asterisk, then a spacer row of three cells.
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

        /// <summary>
        /// Writes a three-column row whose textarea is nbRows high and holds defaultValue as its
        /// content; a change sets blnDataChanged so leaving the tab asks for confirmation.
        /// </summary>
        public void WriteTextareaRow(string label, string inputName, string defaultValue, int nbRows, bool isRequired)
        {
            Write("<tr class=\"Row\">");
            Write("<td class=\"CellLabel AlignWithTextarea\">", false);
            Write("<span class=\"Label\">"+label+"</span>", false);
            Write("</td>");
                                                        
            Write("<td class=\"CellValue\">", false);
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
            // The box posts "Y" only when checked; browsers post nothing for an unchecked box,
            // which is why SaveSettings falls back to "N" for CHECK entries.
            Write("<tr class=\"Row\">");
            Write("<td class=\"CellLabel CellLabelCheckboxAlign\">", false);
            Write("<span class=\"Label\">" + label + "</span>", false);
            Write("</td>");
            Write("<td class=\"CellValue\" >", false);
            Write("<table class=\"CheckboxAlignTable\" cellpadding=\"0\" cellspacing=\"0\"><tr><td class=\"CheckboxCell\">");
            Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"" + inputName + "\" value=\"Y\" type=\"checkbox\"" + (isChecked ? " checked=\"checked\"" : "") + "></input>", false);
            Write("</td><td>");
            Write("<span class=\"Label\">" + inputText + "</span>");
            Write("</td></tr></table>");
            Write("</td>");
            Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            Write("</tr>");
        }

        /// <summary>
        /// The site's web.config, opened as a plain configuration file for the tabs to save: under Mono,
        /// a configuration opened through WebConfigurationManager saves the machine's merged sections in
        /// place of the file's own (its connection strings, data providers and modules are lost).
        /// </summary>
        public System.Configuration.Configuration OpenWebConfiguration()
        {
            // Save on the returned object writes to the file mapped here, the application's own
            // web.config.
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = Server.MapPath("~/web.config") }, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Writes the rows of a settings tab. Each setting is { kind, appSettings key, label key, extra }:
        /// SECTION (a sub header), TEXT, NUMBER, PASSWORD (never echoed), CHECK (extra: the label beside
        /// the box), SELECT (extra: "value=labelKey;..." or CULTURES); a TEXT extra is the QUERY that checks it. The input is
        /// named after the key.
        /// </summary>
        public void WriteSettingRows(string[][] settings)
        {
            // Takes each row's shown value from ConfigurationManager.AppSettings, with a missing
            // key shown as empty. For example { "CHECK", "K", "L1", "L2" } with K set to "Y"
            // writes a checked box named K, labelled by L1 with L2 beside it.
            foreach (string[] setting in settings)
            {
                // SECTION rows may leave the key null; the empty-string fallback keeps the lookup
                // from getting a null key.
                string value = ConfigurationManager.AppSettings[setting[1] ?? string.Empty] ?? string.Empty;
                switch (setting[0])
                {
                    case "SECTION":
                        WriteSubHeaderTitleHtml(GetLabel(setting[2]), false);
                        break;
                    case "CHECK":
                        WriteSingleCheckboxRow(GetLabel(setting[2]), GetLabel(setting[3]), setting[1], value == "Y");
                        break;
                    case "SELECT":
                        Write("<tr class=\"Row\">");
                        Write("<td class=\"CellLabel\"><span class=\"Label\">" + GetLabel(setting[2]) + "</span></td>", false);
                        Write("<td class=\"CellValue\">", false);
                        Write("<select class=\"Select\" onchange=\"blnDataChanged=true\" name=\"" + setting[1] + "\">", false);
                        System.Collections.Specialized.OrderedDictionary options = new System.Collections.Specialized.OrderedDictionary();
                        // CULTURES lists an empty value first, labelled with the user-preferences
                        // label, then the supported cultures in the order CulturesHelper returns
                        // them.
                        if (setting[3] == "CULTURES")
                        {
                            options.Add(string.Empty, GetLabel("GeneralConfigMainPanelUserPreferences"));
                            foreach (System.Collections.DictionaryEntry culture in (System.Collections.IDictionary)CulturesHelper.GetSupportedCultures())
                            {
                                options.Add(culture.Key, culture.Value);
                            }
                        }
                        else
                        {
                            // Each entry must contain '='. For example "Y=LabelYes;15=15" gives Y
                            // with the text of LabelYes, and 15 with the text "15" when no label
                            // exists for it. A repeated value makes OrderedDictionary.Add throw.
                            foreach (string option in setting[3].Split(';'))
                            {
                                // The text is the label of that key, or the text given when no label has it (days of the month).
                                string text = GetLabel(option.Split('=')[1]);
                                options.Add(option.Split('=')[0], string.IsNullOrEmpty(text) ? option.Split('=')[1] : text);
                            }
                        }
                        // Receives the options together with the stored value for the key.
                        BuildSelectOptions(options, value);
                        Write("</select>", false);
                        Write("</td>");
                        Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                        Write("</tr>");
                        break;
                    default:
                        // TEXT, NUMBER, PASSWORD and any unknown kind become a text input named
                        // after the key. NUMBER adds the client-side classes and a maximum of 9
                        // characters; nine digits stay within an int (999,999,999 is below
                        // 2,147,483,647), so the server's int.TryParse accepts any value that
                        // passes. PASSWORD is written with an empty value. Any kind with a fourth
                        // entry gets a test link that URI-encodes the unsaved field value from
                        // FORM_SAVE; for example { "TEXT", "AppUrl", "L", "CHECK_APPLICATION_URL"
                        // } opens ScriptPath?QUERY=CHECK_APPLICATION_URL&AppUrl=<value>.
                        Write("<tr class=\"Row\">");
                        Write("<td class=\"CellLabel\"><span class=\"Label\">" + GetLabel(setting[2]) + "</span></td>", false);
                        Write("<td class=\"CellValue\">", false);
                        Write("<input class=\"InputText" + (setting[0] == "NUMBER" ? " digits positive maxlengthint\" maxlength=\"9\" datatype=\"INT" : string.Empty) + "\" onchange=\"blnDataChanged=true\" name=\"" + setting[1] + "\""
                            + (setting[0] == "PASSWORD" ? " type=\"password\" autocomplete=\"off\" value=\"\"" : " value=\"" + Server.HtmlEncode(value) + "\"") + "></input>", false);
                        Write("</td>");
                        // A fourth entry names the QUERY that checks the value, opened in a new window.
                        Write("<td class=\"CellLinkValue\">" + (setting.Length > 3 ? "<a class=\"Link Test\" href=\"javascript:window.open('" + ScriptPath + "?QUERY=" + setting[3] + "&amp;" + setting[1]
                            + "=' + encodeURIComponent(document.getElementById('FORM_SAVE')." + setting[1] + ".value));\">" + GetLabel("GeneralTestLink") + "</a>" : "&nbsp;") + "</td>");
                        Write("</tr>");
                        break;
                }
            }
        }

        /// <summary>
        /// Saves the posted values of a settings tab (see WriteSettingRows) into web.config: an unchecked
        /// box saves "N", an empty password keeps the stored one, and a number that does not parse stops
        /// the save with an error. Then posts back to the chosen tab, or closes the window.
        /// </summary>
        public void SaveSettings(string[][] settings, string title, string formQuery)
        {
            // The header is written before the check, so an unauthorized user sees the error
            // inside a page.
            BuildHtmlHeader(title, false, false, false, "HTML 5", false, false, false);
            if (!CurrentUserIdentity.IsAdministrator)
            {
                WriteErrorMessage(GetLabel("ErrorTitleSecurity"), GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // All values are set on one configuration object and written by a single Save at the
            // end, so a NUMBER that fails part way returns before Save and nothing is stored, not
            // even the entries already set.
            System.Configuration.Configuration config = OpenWebConfiguration();
            foreach (string[] setting in settings)
            {
                // SECTION rows hold no value, and an empty password means the stored one stays as
                // it is.
                if (setting[0] == "SECTION" || (setting[0] == "PASSWORD" && string.IsNullOrEmpty(GetHttpParameter(setting[1]))))
                {
                    continue;
                }
                // Missing parameters save "N" for a CHECK entry and an empty string for the
                // others.
                string value = GetHttpParameter(setting[1], setting[0] == "CHECK" ? "N" : string.Empty, true);
                int number;
                // An empty number is accepted and saved as empty. "12a" fails, and so does
                // "2147483648", because it overflows an int.
                if (setting[0] == "NUMBER" && value.Length > 0 && !int.TryParse(value, out number))
                {
                    WriteErrorMessage(GetLabel("ConfigurationDialogTitleError"), GetLabel("JavaScriptAlertFieldDoesNotRespectDataType") + " " + GetLabel(setting[2]));
                    return;
                }
                // An existing key is updated in place; a key not yet in appSettings is added.
                KeyValueConfigurationElement element = config.AppSettings.Settings[setting[1]];
                if (element != null)
                    element.Value = value;
                else
                    config.AppSettings.Settings.Add(new KeyValueConfigurationElement(setting[1], value));
            }
            config.Save();

            // REDIRECT_QUERY is empty when the save button posts the form and holds the target tab
            // when confirmDataSave submits on a tab change; an empty value returns to formQuery,
            // the tab that was saved.
            string query = GetHttpParameter("REDIRECT_QUERY");
            Write("<body>");
            Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + ScriptPath + "\">");
            RegisterHiddenField("QUERY", string.IsNullOrEmpty(query) ? formQuery : query);
            RegisterHiddenField("LANGUAGE_PREF", GetLanguagePrefParameter());
            Write("</form>");
            Write("<script type=\"text/javascript\">");
            // CLOSE equal to "Y" closes the window instead of posting FORM_REDIR.
            Write(GetHttpParameter("CLOSE") == "Y" ? "self.close();" : "document.getElementById('FORM_REDIR').submit();");
            Write("</script>");
            Write("</body>");
            Write("</html>");
        }

        /// <summary>
        /// Writes a settings tab: header, tabs, the save form with the rows of the settings, and the
        /// save button. Administrators only.
        /// </summary>
        public void ShowSettingsForm(string[][] settings, string title, string viewName, string saveQuery, string saveLabel)
        {
            // The check comes before BuildHtmlHeader, so a non-administrator gets only the error
            // message, without the page header.
            if (!CurrentUserIdentity.IsAdministrator)
            {
                WriteErrorMessage(GetLabel("ErrorTitleSecurity"), GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }
            // The order builds the page: header, end of head, shared script with the body and
            // FORM_REDIRECT, then the tab bar marked for viewName.
            BuildHtmlHeader(title, false, false, false, "HTML 5", false, false, true, "configpanel");
            Write("</head>");
            GetGlobalJsScript();
            ShowHeader(viewName);
            // FORM_SAVE is the id that confirmDataSave and the test links look up. QUERY routes
            // the post to the tab's Save, and REDIRECT_QUERY and CLOSE start empty for the script
            // to fill.
            Write("<form name=\"FORM_SAVE\" id=\"FORM_SAVE\" method=\"post\" action=\"" + ScriptPath + "\" onsubmit=\"return validateFormFields()\">");
            RegisterHiddenField("QUERY", saveQuery);
            RegisterHiddenField("REDIRECT_QUERY", string.Empty);
            RegisterHiddenField("CLOSE", string.Empty);
            RegisterHiddenField("LANGUAGE_PREF", GetLanguagePrefParameter());
            Write("<div id=\"formSaveDiv\">");
            Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");
            WriteSettingRows(settings);
            Write("</table>");
            Write("</div>");
            Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            Write("<tr class=\"Row\">");
            Write("<td class=\"Cell\">", false);
            // Submitting with this button skips confirmDataSave, so REDIRECT_QUERY stays empty and
            // SaveSettings returns to the same tab.
            Write("<input id=\"formSave\" class=\"Button\" type=\"submit\" value=\"" + GetLabel(saveLabel) + "\"></input>", false);
            Write("</td>");
            Write("</tr>");
            Write("</table>");
            Write("</form>");
            Write("</body>");
            Write("</html>");
        }

        #endregion METHODS

    }
}
