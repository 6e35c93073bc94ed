/*
 * Renders and processes an administrator-only form that edits the signature-provider entries of
 * the web application's appSettings. ShowForm reads each setting through ConfigurationManager,
 * writes the values into named inputs and selects, and posts the form back with the hidden QUERY
 * value APPLICATION_SAVE. Save reads the same field names through GetHttpParameter, writes each
 * value into the opened web configuration, and then returns a small page that sends the browser
 * on. The RSA key is the one value kept outside appSettings: it is stored in a rsaKey.pem file
 * under the folder held in the static DocuSignRsaKeyPath, and both methods compute that folder the
 * same way. The input names in ShowForm and the parameter names in Save must stay in step, or Save
 * reads a parameter the form never posts.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Web;
using System.Web.Configuration;
using System.IO;
using Selnotec.Web.UI;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Configuration
{
  /// <summary>
  /// Wrapping of application configuration page functions
  /// </summary>
  public class ApplicationConfigPages
  {
    /// <summary>
    /// Folder that holds rsaKey.pem, built as ApplicationDataPath combined with Files and DocuSign.
    /// Because it is static, one value is shared by every request in the application domain.
    /// ShowForm sets it on every render, while Save rebuilds it only when it is still null, for
    /// example when Save is the first of the two to run after the application starts.
    /// </summary>
    internal static string DocuSignRsaKeyPath;
    /// <summary>
    /// Show the application configuration form
    /// </summary>
    /// <param name="pageController">The page to show</param>
    public static void ShowForm(PageController pageController)
    {
      // Both methods begin with the same administrator check. A non-administrator gets only the
      // error message, and no configuration value is read or rendered.
      if (!pageController.CurrentUserIdentity.IsAdministrator)
      {
        // Check Admin
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
        // Returning here leaves the response with only the error output, so none of the reads or
        // writes below may be moved above the check.
        return;
      }

      // AppSettings returns null for a key missing from the configuration. String concatenation
      // turns that null into an empty string, so a missing key shows as an empty input, or as a
      // select where no option matches.
      string clientId = ConfigurationManager.AppSettings["DocuSignClientId"];
      string userGuid = ConfigurationManager.AppSettings["DocuSignUserGuid"];
      string authServer = ConfigurationManager.AppSettings["DocuSignAuthServer"];
      string hostServer = ConfigurationManager.AppSettings["DocuSignHostServer"];
      // Each section has two log-level settings. They are compared below as strings against "0" to
      // "3"; the first select row shows what happens with any other value.
      string sendLogLevel = ConfigurationManager.AppSettings["DocuSignSendLogLevel"];
      string checkLogLevel = ConfigurationManager.AppSettings["DocuSignCheckLogLevel"];

      string AdobeSignClientId = ConfigurationManager.AppSettings["AdobeSignClientId"];
      string AdobeSignClientSecret = ConfigurationManager.AppSettings["AdobeSignClientSecret"];
      string AdobeSignHostServer = ConfigurationManager.AppSettings["AdobeSignHostServer"];
      string AdobeSignRefreshToken = ConfigurationManager.AppSettings["AdobeSignRefreshToken"];
      string AdobeSignSendLogLevel = ConfigurationManager.AppSettings["AdobeSignSendLogLevel"];
      string AdobeSignCheckLogLevel = ConfigurationManager.AppSettings["AdobeSignCheckLogLevel"];

      string DocaposteUsername = ConfigurationManager.AppSettings["DocaposteUsername"];
      string DocapostePassword = ConfigurationManager.AppSettings["DocapostePassword"];
      string DocaposteHostServer = ConfigurationManager.AppSettings["DocaposteHostServer"];
      string DocaposteOfferCode = ConfigurationManager.AppSettings["DocaposteOfferCode"];
      string DocaposteOrganizationalUnitCode = ConfigurationManager.AppSettings["DocaposteOrganizationalUnitCode"];
      string DocaposteSendLogLevel = ConfigurationManager.AppSettings["DocaposteSendLogLevel"];
      string DocaposteCheckLogLevel = ConfigurationManager.AppSettings["DocaposteCheckLogLevel"];

      // Recomputed on every render and stored in the static field, so that Save writes the key to
      // the same folder this check looks in.
      DocuSignRsaKeyPath = Path.Combine(pageController.ApplicationDataPath, "Files", "DocuSign");
      // Only the key file's existence is checked. Its contents are never read or sent to the
      // browser, and the result only chooses the textarea's placeholder text further down.
      bool rsaKeyExists = File.Exists(Path.Combine(DocuSignRsaKeyPath, "rsaKey.pem"));

      string htmlTitle = pageController.GetLabel("ApplicationConfigHeaderTitle");

      // The header call must leave the head element open: the dialog script and stylesheet are
      // appended next, and the head is closed by hand two lines below.
      pageController.BuildHtmlHeader(htmlTitle, false, false, false, "HTML 5", false, false, true, "configpanel");
      // The application Version is appended as a query string, so each new version gives the
      // browser a different URL for dialog.js and dialog.css.
      pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
      pageController.Write("</head>");

      // JS functions
      pageController.GetGlobalJsScript();

      pageController.ShowHeader("APPLICATION");

      // The form posts back to ScriptPath, carrying the hidden QUERY value APPLICATION_SAVE. A
      // normal submit is cancelled when validateForm returns false.
      pageController.Write("<form name=\"FORM_SAVE\" id=\"FORM_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return validateForm();\">");

      // Apart from the settings, these hidden fields are what Save reads. REDIRECT_QUERY and CLOSE
      // are rendered empty. Unless page script fills them first, Save therefore redirects with
      // QUERY APPLICATION_FORM and submits its redirect form rather than closing the window.
      pageController.RegisterHiddenField("QUERY", "APPLICATION_SAVE");
      pageController.RegisterHiddenField("REDIRECT_QUERY", string.Empty);
      pageController.RegisterHiddenField("CLOSE", "");
      // The language preference is carried through the post, so Save can pass it on to the page it
      // redirects to.
      pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());

      // The wrapper div holds all setting rows; the footer with the save button sits outside it.
      pageController.Write("<div id=\"formSaveDiv\">");

      // Every row has three columns: label, value and an empty link cell. Section titles span all
      // three.
      pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
      pageController.Write("<span class=\"Label\">DocuSign</span>", false);

      // The required-field legend appears only once, inside the first section title.
      pageController.Write("<div class=\"RequiredLabelTitle\">");
      pageController.Write("<span class=\"RequiredLabel\">* </span>");
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequiredFieldLabel") + "</span>");
      pageController.Write("</div>");

      pageController.Write("</td>");
      pageController.Write("</tr>");

      // Every text row follows the same pattern. The input name is the HTTP parameter that Save
      // maps back to the appSettings key read above, for example DOCUSIGN_CLIENT_ID back to
      // DocuSignClientId.
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocuSignClientId") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      // The stored value is HTML-encoded before it goes into the value attribute. A quote or angle
      // bracket in a setting therefore cannot end the attribute and break the markup.
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCUSIGN_CLIENT_ID\" value=\"" + pageController.Server.HtmlEncode(clientId) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocuSignUserGuid") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCUSIGN_USER_GUID\" value=\"" + pageController.Server.HtmlEncode(userGuid) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocuSignAuthServer") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCUSIGN_AUTH_SERVER\" value=\"" + pageController.Server.HtmlEncode(authServer) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocuSignHostServer") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCUSIGN_HOST_SERVER\" value=\"" + pageController.Server.HtmlEncode(hostServer) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      // The RSA key row differs from all other rows: its textarea is always rendered empty, so the
      // current key never leaves the server.
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocuSignRsaKey") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      // The opening tag is left unclosed here so that the placeholder attribute chosen below can
      // be added to it.
      pageController.Write("<textarea class=\"MultiLineInput\" rows=\"5\" onchange =\"blnDataChanged=true\" name=\"DOCUSIGN_RSA_KEY\"", false);
      // The placeholder tells the administrator whether rsaKey.pem exists. Leaving the box empty
      // keeps the current file, because Save writes the file only when the posted text is
      // non-empty.
      if (rsaKeyExists)
      {
        pageController.Write("placeholder=\"" + pageController.GetLabel("ApplicationConfigDocuSignRsaKeyDefined") + "\"", false);
      }
      else
      {
        pageController.Write("placeholder=\"" + pageController.GetLabel("ApplicationConfigDocuSignRsaKeyNotDefined") + "\"", false);
      }
      pageController.Write("></textarea>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      // Each log-level select offers the same fixed levels 0 to 3. All selects share the
      // ApplicationsLogLevel0 to ApplicationsLogLevel3 labels.
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocuSignSendLogLevel") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">");
      pageController.Write("<select id=\"DOCUSIGNSEND_LOG_TRACE_LEVEL\" title=\"" + pageController.GetLabel("ApplicationConfigDocuSignSendLogLevel") + "\" class=\"Select RaToggle\" name=\"DOCUSIGNSEND_LOG_TRACE_LEVEL\" onchange=\"blnDataChanged=true\">");
      // An option is marked selected only when the stored string equals its value exactly. With a
      // setting of "2", only the third option is selected. With null, " 2" or "4", none is: the
      // browser then shows the first option, and the next save posts "0" for that setting.
      pageController.Write("<option value=\"0\"" + (sendLogLevel == "0" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel0") + "</option>");
      pageController.Write("<option value=\"1\"" + (sendLogLevel == "1" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel1") + "</option>");
      pageController.Write("<option value=\"2\"" + (sendLogLevel == "2" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel2") + "</option>");
      pageController.Write("<option value=\"3\"" + (sendLogLevel == "3" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel3") + "</option>");
      pageController.Write("</select>");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocuSignCheckLogLevel") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">");
      pageController.Write("<select id=\"DOCUSIGNCHECK_LOG_TRACE_LEVEL\" title=\"" + pageController.GetLabel("ApplicationConfigDocuSignCheckLogLevel") + "\" class=\"Select RaToggle\" name=\"DOCUSIGNCHECK_LOG_TRACE_LEVEL\" onchange=\"blnDataChanged=true\">");
      pageController.Write("<option value=\"0\"" + (checkLogLevel == "0" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel0") + "</option>");
      pageController.Write("<option value=\"1\"" + (checkLogLevel == "1" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel1") + "</option>");
      pageController.Write("<option value=\"2\"" + (checkLogLevel == "2" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel2") + "</option>");
      pageController.Write("<option value=\"3\"" + (checkLogLevel == "3" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel3") + "</option>");
      pageController.Write("</select>");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      // Later section titles carry only the provider label, without the required-field legend.
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
      pageController.Write("<span class=\"Label\">AdobeSign</span>", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      // Same row pattern as in the first section; ADOBESIGN_CLIENT_ID maps back to
      // AdobeSignClientId in Save.
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigAdobeSignClientId") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"ADOBESIGN_CLIENT_ID\" value=\"" + pageController.Server.HtmlEncode(AdobeSignClientId) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigAdobeSignClientSecret") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      // The secret is masked by type password, but the stored value is still filled in. Saving
      // without retyping therefore posts the same value back and keeps it.
      pageController.Write("<input class=\"InputText\" type=\"password\" onchange=\"blnDataChanged=true\" name=\"ADOBESIGN_CLIENT_SECRET\" value=\"" + pageController.Server.HtmlEncode(AdobeSignClientSecret) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigAdobeSignHostServer") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"ADOBESIGN_HOST_SERVER\" value=\"" + pageController.Server.HtmlEncode(AdobeSignHostServer) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigAdobeSignRefreshToken") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      // The refresh token is an ordinary text input, so its value is shown in clear text.
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"ADOBESIGN_REFRESH_TOKEN\" value=\"" + pageController.Server.HtmlEncode(AdobeSignRefreshToken) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigAdobeSignSendLogLevel") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">");
      pageController.Write("<select id=\"ADOBESIGNSEND_LOG_TRACE_LEVEL\" title=\"" + pageController.GetLabel("ApplicationConfigAdobeSignSendLogLevel") + "\" class=\"Select RaToggle\" name=\"ADOBESIGNSEND_LOG_TRACE_LEVEL\" onchange=\"blnDataChanged=true\">");
      pageController.Write("<option value=\"0\"" + (AdobeSignSendLogLevel == "0" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel0") + "</option>");
      pageController.Write("<option value=\"1\"" + (AdobeSignSendLogLevel == "1" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel1") + "</option>");
      pageController.Write("<option value=\"2\"" + (AdobeSignSendLogLevel == "2" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel2") + "</option>");
      pageController.Write("<option value=\"3\"" + (AdobeSignSendLogLevel == "3" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel3") + "</option>");
      pageController.Write("</select>");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigAdobeSignCheckLogLevel") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">");
      pageController.Write("<select id=\"ADOBESIGNCHECK_LOG_TRACE_LEVEL\" title=\"" + pageController.GetLabel("ApplicationConfigAdobeSignCheckLogLevel") + "\" class=\"Select RaToggle\" name=\"ADOBESIGNCHECK_LOG_TRACE_LEVEL\" onchange=\"blnDataChanged=true\">");
      pageController.Write("<option value=\"0\"" + (AdobeSignCheckLogLevel == "0" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel0") + "</option>");
      pageController.Write("<option value=\"1\"" + (AdobeSignCheckLogLevel == "1" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel1") + "</option>");
      pageController.Write("<option value=\"2\"" + (AdobeSignCheckLogLevel == "2" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel2") + "</option>");
      pageController.Write("<option value=\"3\"" + (AdobeSignCheckLogLevel == "3" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel3") + "</option>");
      pageController.Write("</select>");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      // The third section follows the same row patterns; each input name maps back to the matching
      // Docaposte key in Save.
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
      pageController.Write("<span class=\"Label\">Docaposte</span>", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocaposteUsername") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCAPOSTE_USERNAME\" value=\"" + pageController.Server.HtmlEncode(DocaposteUsername) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocapostePassword") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      // Like the client secret: the field is masked but prefilled with the current value, so an
      // untouched field is saved unchanged.
      pageController.Write("<input class=\"InputText\" type=\"password\" onchange=\"blnDataChanged=true\" name=\"DOCAPOSTE_PASSWORD\" value=\"" + pageController.Server.HtmlEncode(DocapostePassword) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocaposteHostServer") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCAPOSTE_HOST_SERVER\" value=\"" + pageController.Server.HtmlEncode(DocaposteHostServer) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocaposteOfferCode") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCAPOSTE_OFFER_CODE\" value=\"" + pageController.Server.HtmlEncode(DocaposteOfferCode) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocaposteOrganizationalUnitCode") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      // The parameter name is shortened to DOCAPOSTE_ORGA_UNIT_CODE here, while the appSettings
      // key in Save is DocaposteOrganizationalUnitCode.
      pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"DOCAPOSTE_ORGA_UNIT_CODE\" value=\"" + pageController.Server.HtmlEncode(DocaposteOrganizationalUnitCode) + "\"></input>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellLinkValue\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocaposteSendLogLevel") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">");
      pageController.Write("<select id=\"DOCAPOSTESEND_LOG_TRACE_LEVEL\" title=\"" + pageController.GetLabel("ApplicationConfigDocaposteSendLogLevel") + "\" class=\"Select RaToggle\" name=\"DOCAPOSTESEND_LOG_TRACE_LEVEL\" onchange=\"blnDataChanged=true\">");
      pageController.Write("<option value=\"0\"" + (DocaposteSendLogLevel == "0" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel0") + "</option>");
      pageController.Write("<option value=\"1\"" + (DocaposteSendLogLevel == "1" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel1") + "</option>");
      pageController.Write("<option value=\"2\"" + (DocaposteSendLogLevel == "2" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel2") + "</option>");
      pageController.Write("<option value=\"3\"" + (DocaposteSendLogLevel == "3" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel3") + "</option>");
      pageController.Write("</select>");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellLabel\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationConfigDocaposteCheckLogLevel") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">");
      pageController.Write("<select id=\"DOCAPOSTECHECK_LOG_TRACE_LEVEL\" title=\"" + pageController.GetLabel("ApplicationConfigDocaposteCheckLogLevel") + "\" class=\"Select RaToggle\" name=\"DOCAPOSTECHECK_LOG_TRACE_LEVEL\" onchange=\"blnDataChanged=true\">");
      pageController.Write("<option value=\"0\"" + (DocaposteCheckLogLevel == "0" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel0") + "</option>");
      pageController.Write("<option value=\"1\"" + (DocaposteCheckLogLevel == "1" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel1") + "</option>");
      pageController.Write("<option value=\"2\"" + (DocaposteCheckLogLevel == "2" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel2") + "</option>");
      pageController.Write("<option value=\"3\"" + (DocaposteCheckLogLevel == "3" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ApplicationsLogLevel3") + "</option>");
      pageController.Write("</select>");
      pageController.Write("</td>");
      pageController.Write("</tr>");

      // Closes the settings table; the following line closes the formSaveDiv wrapper.
      pageController.Write("</table>");

      pageController.Write("</div>");

      // The footer sits inside the form but outside the settings wrapper.
      pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\">", false);
      // The button has type button, so clicking it does not submit the form by itself; submission
      // relies on script attached to the formSave id.
      pageController.Write("<input id=\"formSave\" class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("AdmConfigFooterSaveButton") + "\"></input>", false);
      pageController.Write("</tr>");
      pageController.Write("</table>");

      pageController.Write("</form>");

      // Empty containers that the script block below turns into hidden jQuery UI dialogs for
      // alerts and confirmations.
      pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

      // Client-side setup for the dialogs: the image folder path and the button labels that the
      // popups use.
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
      pageController.Write("  var LabelsPopup = new Array();");
      // Each label is converted by StringsHelper.FormatUnicodeStringToHexa before it is placed
      // between the double quotes of a JavaScript string literal. The OK label fills both the
      // confirm and the alert entries.
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertCancel")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertOK")) + "\";");
      // autoOpen false creates each dialog without showing it. It appears only when script opens
      // it later.
      pageController.Write("  $WFD_DATA = $(\"#WFD_DATA\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_DATA_LVL2 = $(\"#WFD_DATA_LVL2\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_SHOW_FORM_DOC = null;");
      pageController.Write("</script>");

      // The page ends here. Everything the form needs must be written before these closing tags.
      pageController.Write("</body>");
      pageController.Write("</html>");
    }

    /// <summary>
    /// Save the application settings to the web configuration
    /// </summary>
    /// <param name="pageController">Page with application settings fields</param>
    public static void Save(PageController pageController)
    {
      // Same check as in ShowForm. It runs before the configuration is opened or any file is
      // written, so a post from a non-administrator changes nothing.
      if (!pageController.CurrentUserIdentity.IsAdministrator)
      {
        // Check Admin
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
        return;
      }

      // Read first. An empty value makes the redirect at the end fall back to APPLICATION_FORM.
      string redirQuery = pageController.GetHttpParameter("REDIRECT_QUERY");

      // Maps each appSettings key to its posted value. Hashtable.Add throws ArgumentException on a
      // duplicate key, so each key may appear only once in the list below.
      Hashtable appSettingsToApdate = new Hashtable();

      // Changes are made on this configuration object. They are written to disk only by the single
      // Save call after the loop.
      System.Configuration.Configuration oConfiguration = pageController.OpenWebConfiguration();

      // Init document
      pageController.BuildHtmlHeader(pageController.GetLabel("AdmConfigHeaderTitle"), false, false, false, "HTML 5", false, false, false, null);

      // DocuSign
      appSettingsToApdate.Add("DocuSignClientId", pageController.GetHttpParameter("DOCUSIGN_CLIENT_ID"));
      appSettingsToApdate.Add("DocuSignUserGuid", pageController.GetHttpParameter("DOCUSIGN_USER_GUID"));
      appSettingsToApdate.Add("DocuSignAuthServer", pageController.GetHttpParameter("DOCUSIGN_AUTH_SERVER"));
      appSettingsToApdate.Add("DocuSignHostServer", pageController.GetHttpParameter("DOCUSIGN_HOST_SERVER"));
      appSettingsToApdate.Add("DocuSignSendLogLevel", pageController.GetHttpParameter("DOCUSIGNSEND_LOG_TRACE_LEVEL"));
      appSettingsToApdate.Add("DocuSignCheckLogLevel", pageController.GetHttpParameter("DOCUSIGNCHECK_LOG_TRACE_LEVEL"));

      // The RSA key does not go into appSettings; it is written to its own file in the steps
      // below.
      string rsaKey = pageController.GetHttpParameter("DOCUSIGN_RSA_KEY");
      // The static path can still be null when Save runs in an application domain where ShowForm
      // has not run yet. Saving the web configuration usually causes such a restart. The path is
      // then rebuilt exactly as in ShowForm.
      if (DocuSignRsaKeyPath == null)
      {
        DocuSignRsaKeyPath = Path.Combine(pageController.ApplicationDataPath, "Files", "DocuSign");
      }
      // CreateDirectory also creates a missing Files parent folder. This step runs even when no
      // key was posted.
      if (!Directory.Exists(DocuSignRsaKeyPath))
      {
        Directory.CreateDirectory(DocuSignRsaKeyPath);
      }
      // A null or empty post leaves any existing rsaKey.pem in place. A non-empty post overwrites
      // the whole file with the text exactly as posted.
      if (!String.IsNullOrEmpty(rsaKey))
      {
        // The key file is written before the configuration is saved, so a configuration save that
        // fails still leaves the new key on disk.
        File.WriteAllText(Path.Combine(DocuSignRsaKeyPath, "rsaKey.pem"), rsaKey);
      }

      // These parameter names must match the input names in ShowForm's second section; each
      // becomes the value of the appSettings key on the left.
      appSettingsToApdate.Add("AdobeSignClientId", pageController.GetHttpParameter("ADOBESIGN_CLIENT_ID"));
      appSettingsToApdate.Add("AdobeSignClientSecret", pageController.GetHttpParameter("ADOBESIGN_CLIENT_SECRET"));
      appSettingsToApdate.Add("AdobeSignHostServer", pageController.GetHttpParameter("ADOBESIGN_HOST_SERVER"));
      appSettingsToApdate.Add("AdobeSignRefreshToken", pageController.GetHttpParameter("ADOBESIGN_REFRESH_TOKEN"));
      appSettingsToApdate.Add("AdobeSignSendLogLevel", pageController.GetHttpParameter("ADOBESIGNSEND_LOG_TRACE_LEVEL"));
      appSettingsToApdate.Add("AdobeSignCheckLogLevel", pageController.GetHttpParameter("ADOBESIGNCHECK_LOG_TRACE_LEVEL"));

      // Same mapping for the third section. An unchanged masked password field posts its prefilled
      // value, so the stored password is kept.
      appSettingsToApdate.Add("DocaposteUsername", pageController.GetHttpParameter("DOCAPOSTE_USERNAME"));
      appSettingsToApdate.Add("DocapostePassword", pageController.GetHttpParameter("DOCAPOSTE_PASSWORD"));
      appSettingsToApdate.Add("DocaposteHostServer", pageController.GetHttpParameter("DOCAPOSTE_HOST_SERVER"));
      appSettingsToApdate.Add("DocaposteOfferCode", pageController.GetHttpParameter("DOCAPOSTE_OFFER_CODE"));
      appSettingsToApdate.Add("DocaposteOrganizationalUnitCode", pageController.GetHttpParameter("DOCAPOSTE_ORGA_UNIT_CODE"));
      appSettingsToApdate.Add("DocaposteSendLogLevel", pageController.GetHttpParameter("DOCAPOSTESEND_LOG_TRACE_LEVEL"));
      appSettingsToApdate.Add("DocaposteCheckLogLevel", pageController.GetHttpParameter("DOCAPOSTECHECK_LOG_TRACE_LEVEL"));

      // Hashtable enumeration order is unspecified. That does not matter here, because each key is
      // written on its own and the file is saved only once afterwards.
      System.Collections.IDictionaryEnumerator enumerator = appSettingsToApdate.GetEnumerator();

      while (enumerator.MoveNext())
      {
        // An existing key is updated in place, and a key not yet in the configuration is added.
        // For example, a first save adds a missing DocaposteOfferCode entry, and later saves
        // update that entry.
        KeyValueConfigurationElement appSetting = oConfiguration.AppSettings.Settings[enumerator.Key.ToString()];
        if (appSetting != null)
        {
          appSetting.Value = (string)enumerator.Value;
        }
        else
        {
          oConfiguration.AppSettings.Settings.Add(new KeyValueConfigurationElement(enumerator.Key.ToString(), (string)enumerator.Value));
        }
      }

      // Writes every change to the web configuration file in one step. In ASP.NET, changing
      // web.config usually restarts the application, which also resets DocuSignRsaKeyPath to null.
      oConfiguration.Save();

      // After saving, the response is a page that moves straight on, not a confirmation message.
      pageController.Write("<body>");
      pageController.Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
      // With REDIRECT_QUERY empty, as ShowForm renders it, QUERY becomes APPLICATION_FORM and the
      // browser posts back to show the form again with the saved values. A non-empty value sends
      // it to that query instead.
      pageController.RegisterHiddenField("QUERY", (String.IsNullOrEmpty(redirQuery) ? "APPLICATION_FORM" : redirQuery));
      pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());
      pageController.Write("</form>");

      pageController.Write("<script type=\"text/javascript\">");
      // A CLOSE value of exactly "Y" closes the window. Any other value, including the empty one
      // that ShowForm posts, submits FORM_REDIR. The script comes after the form markup, so
      // getElementById finds the form.
      pageController.Write((pageController.GetHttpParameter("CLOSE") == "Y") ? "self.close();" : "document.getElementById('FORM_REDIR').submit();");
      pageController.Write("</script>");

      pageController.Write("</body>");

      pageController.Write("</html>");
    }
  }
}
