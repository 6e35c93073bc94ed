/*
 * Lets an administrator view and edit the GraphQL, hooks and runtime web service access settings
 * kept as appSettings keys in the web configuration. ShowForm reads each key through
 * ConfigurationManager.AppSettings and writes an HTML form that posts its fields, with a hidden
 * QUERY of INTEGRATION_SAVE, back to ScriptPath. Save reads the posted fields under the same
 * names, checks the numeric ones, gathers key/value pairs in a Hashtable and writes them into the
 * configuration opened by PageController in one Save call. It then emits a page that resubmits to
 * INTEGRATION_FORM, or to the posted REDIRECT_QUERY, or closes the window. The form field names
 * and the names Save reads must stay identical, including GRAPQHQL_DEFAULT_PAGE_NUMBER exactly as
 * spelled.
 */
using Selnotec.Web.UI;
using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Web.Configuration;
using System.Web.UI;

namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// Static entry points only, with no fields, so each call works only from the PageController
    /// passed in and from the configuration it reads or writes.
    /// </summary>
    public class IntegrationConfigPages
    {
        /// <summary>
        /// Validates the posted integration fields in a fixed order and stops at the first one that
        /// fails, so the configuration is saved either with every field or not at all. The page
        /// header is built before validation, so any error message is written after it. On success
        /// the method writes the redirect page body itself, after the header.
        /// </summary>
        public static void Save(PageController pageController)
        {
            // A non-administrator gets the security error and the method returns before any
            // parameter is read or the configuration is opened.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Read up front and used only at the end: an empty or missing value sends the browser
            // back to INTEGRATION_FORM. ShowForm posts this field as an empty string.
            string redirectQuery = pageController.GetHttpParameter("REDIRECT_QUERY");
            // Keys are appSettings names and values are strings. Hashtable.Add throws on a
            // duplicate key, so each key must be added only once below; the enumeration order of
            // the table does not matter because each key is written on its own.
            Hashtable settings = new Hashtable();
            // Changes made to this object stay in memory until configuration.Save near the end, so
            // every early return below leaves the stored settings exactly as they were.
            System.Configuration.Configuration configuration = pageController.OpenWebConfiguration();

            // Built before any validation so that both the error messages and the redirect body
            // follow a header.
            pageController.BuildHtmlHeader(pageController.GetLabel("AdmConfigHeaderTitle"), false, false, false, "HTML 5", false, false, false, null);

            // int.TryParse fails for null, empty, non-numeric or out-of-range text, so "abc", a
            // missing field and "3000000000" all take the else branch. Surrounding whitespace and
            // a sign are accepted: " 50 " parses to 50, and "-5" parses but is rejected by the
            // range check.
            int outVal;
            if (int.TryParse(pageController.GetHttpParameter("GRAPHQL_MAX_PAGE_SIZE"), out outVal))
            {
                // Zero passes the check, so 0 is a storable value; only negatives are refused
                // here.
                if (outVal >= 0)
                {
                    // Storing the parsed number rather than the raw text normalizes it, e.g. "007"
                    // is saved as "7".
                    settings.Add("GraphqlMaxPageSize", outVal.ToString());
                }
                else
                {
                    // The second label is passed as an argument to the first; the GraphQL section
                    // label identifies where the bad value came from. The negative and unparsable
                    // cases give the same message.
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputMaxPageSize",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    // Returning here discards every value already gathered, because nothing has
                    // been written to the configuration yet.
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputMaxPageSize",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // Read under GRAPQHQL_DEFAULT_PAGE_NUMBER, the same spelling ShowForm uses for the
            // input name; renaming one without the other would make every save fail here.
            int defaultPageNumber;
            if (int.TryParse(pageController.GetHttpParameter("GRAPQHQL_DEFAULT_PAGE_NUMBER"), out defaultPageNumber))
            {
                // Same rule as the page size: 0 and above are stored, negatives stop the save.
                if (defaultPageNumber >= 0)
                {
                    settings.Add("GraphqlDefaultPageNumber", defaultPageNumber.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputDefaultPageNumber",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    return;
                }

            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputDefaultPageNumber",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // Checked on its own with no comparison to the maximum page size, so a default of 500
            // with a maximum of 100 is accepted and stored as given.
            int defaultPageSize;
            if (int.TryParse(pageController.GetHttpParameter("GRAPHQL_DEFAULT_PAGE_SIZE"), out defaultPageSize))
            {
                if (defaultPageSize >= 0)
                {
                    settings.Add("GraphqlDefaultPageSize", defaultPageSize.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputDefaultPageSize",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputDefaultPageSize",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // An unchecked checkbox is not sent by the browser, and ShowForm gives each checkbox
            // the value Y, so anything other than exactly "Y" is stored as "N".
            settings.Add("GraphqlGraphiqlEnabled", pageController.GetHttpParameter("GRAPHQL_GRAPHIQL_ENABLED") == "Y" ? "Y" : "N");

            settings.Add("GraphqlLoadersCacheEnabled", pageController.GetHttpParameter("GRAPHQL_LOADERS_CACHE_ENABLED") == "Y" ? "Y" : "N");

            settings.Add("GraphqlDebugEnabled", pageController.GetHttpParameter("GRAPHQL_DEBUG_ENABLED") == "Y" ? "Y" : "N");

            // The posted name carries an _MS suffix, but the value is stored under
            // GraphqlQueryTimeout as the plain parsed integer.
            int queryTimeout;
            if (int.TryParse(pageController.GetHttpParameter("GRAPHQL_QUERY_TIMEOUT_MS"), out queryTimeout))
            {
                if (queryTimeout >= 0)
                {
                    settings.Add("GraphqlQueryTimeout", queryTimeout.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputQueryTimeout",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputQueryTimeout",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // This variable is reused later for the hooks operation timeout; its GraphQL value is
            // already in the table by then.
            int operationTimeout;
            if (int.TryParse(pageController.GetHttpParameter("GRAPHQL_OPERATION_TIMEOUT_MS"), out operationTimeout))
            {
                if (operationTimeout >= 0)
                {
                    settings.Add("GraphqlOperationTimeout", operationTimeout.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputOperationTimeout",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputOperationTimeout",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // Same parse-and-range pattern; stored under GraphqlMaxOperationCount, the key
            // ShowForm reads back.
            int maxOperationCount;
            if (int.TryParse(pageController.GetHttpParameter("GRAPHQL_MAX_OPERATIONS_PER_QUERY"), out maxOperationCount))
            {
                if (maxOperationCount >= 0)
                {
                    settings.Add("GraphqlMaxOperationCount", maxOperationCount.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputMaxOperationsCount",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputMaxOperationsCount",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // The matching input allows eight characters, so the largest value typed there,
            // 99999999, still fits an int and parses.
            int maxInputFileSize;
            if (int.TryParse(pageController.GetHttpParameter("GRAPHQL_MAX_INPUT_FILE_SIZE"), out maxInputFileSize))
            {
                if (maxInputFileSize >= 0)
                {
                    settings.Add("GraphqlMaxInputFileSize", maxInputFileSize.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileSize",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileSize",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // This variable is reused for the hooks content size further down.
            int maxInputFileContentSize;
            if (int.TryParse(pageController.GetHttpParameter("GRAPHQL_MAX_INPUT_FILE_CONTENT_SIZE"), out maxInputFileContentSize))
            {
                if (maxInputFileContentSize >= 0)
                {
                    settings.Add("GraphqlMaxInputFileContentSize", maxInputFileContentSize.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSize",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSize",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeGraphqlApplication")));
                return;
            }

            // Normalizes a comma-separated list: entries are trimmed and empty ones dropped, so "
            // a , ,b, " becomes "a,b". A missing or empty field leaves the empty string, which
            // then overwrites any stored list and clears it.
            string inputFileAllowedFolders = string.Empty;
            if (!string.IsNullOrEmpty(pageController.GetHttpParameter("GRAPHQL_INPUT_FILE_ALLOWED_FOLDERS")))
            {
                inputFileAllowedFolders = string.Join(",",
                    pageController.GetHttpParameter("GRAPHQL_INPUT_FILE_ALLOWED_FOLDERS")
                    .Split(',')
                    .Select(s => s.Trim())
                    .Where(s => !string.IsNullOrEmpty(s.Trim())));
            }
            // Always added, even when empty, so saving the form with the field blank clears the
            // setting instead of keeping the old one.
            settings.Add("GraphqlInputFileAllowedFolders", inputFileAllowedFolders);

            // The same variable is reused for the URL list, reset first so a folder list cannot
            // carry over when the URL field is empty.
            inputFileAllowedFolders = string.Empty;
            if (!string.IsNullOrEmpty(pageController.GetHttpParameter("GRAPHQL_INPUT_FILE_ALLOWED_HTTP_URLS")))
            {
                // Same trimming rule as the folder list: "a, b ,," is stored as "a,b".
                inputFileAllowedFolders = string.Join(",",
                    pageController.GetHttpParameter("GRAPHQL_INPUT_FILE_ALLOWED_HTTP_URLS")
                    .Split(',')
                    .Select(s => s.Trim())
                    .Where(s => !string.IsNullOrEmpty(s.Trim())));
            }
            settings.Add("GraphqlInputFileAllowedHttpUrls", inputFileAllowedFolders);

            // Same checkbox rule as the GraphQL flags: only a posted "Y" is stored as "Y".
            settings.Add("HooksDebugEnabled", pageController.GetHttpParameter("HOOKS_DEBUG_ENABLED") == "Y" ? "Y" : "N");

            // Reuses operationTimeout; the error text passes the hooks section label, so the same
            // message names the hooks section instead of GraphQL.
            if (int.TryParse(pageController.GetHttpParameter("HOOKS_OPERATION_TIMEOUT_MS"), out operationTimeout))
            {
                if (operationTimeout >= 0)
                {
                    settings.Add("HooksOperationTimeout", operationTimeout.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputOperationTimeout",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeHooksApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputOperationTimeout",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeHooksApplication")));
                return;
            }

            // Same rule as the GraphQL file size: non-negative integers only, stored in normalized
            // form.
            int hooksMaxInputFileSize;
            if (int.TryParse(pageController.GetHttpParameter("HOOKS_MAX_INPUT_FILE_SIZE"), out hooksMaxInputFileSize))
            {
                if (hooksMaxInputFileSize >= 0)
                {
                    settings.Add("HooksMaxInputFileSize", hooksMaxInputFileSize.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileSize",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeHooksApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileSize",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeHooksApplication")));
                return;
            }

            // Reuses maxInputFileContentSize, which already holds the GraphQL value; that value is
            // in the table, so overwriting the variable is harmless.
            if (int.TryParse(pageController.GetHttpParameter("HOOKS_MAX_INPUT_FILE_CONTENT_SIZE"), out maxInputFileContentSize))
            {
                if (maxInputFileContentSize >= 0)
                {
                    settings.Add("HooksMaxInputFileContentSize", maxInputFileContentSize.ToString());
                }
                else
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ConfigurationDialogTitleError"),
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSize",
                        pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeHooksApplication")));
                    return;
                }
            }
            else
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ConfigurationDialogTitleError"),
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSize",
                    pageController.GetLabel("ConfigurationIntegrationInvalidInputFileContentSizeHooksApplication")));
                return;
            }

            // Reset before the hooks folder list so the GraphQL URL list left in the variable is
            // not stored under the hooks key when this field is empty.
            inputFileAllowedFolders = string.Empty;
            if (!string.IsNullOrEmpty(pageController.GetHttpParameter("HOOKS_INPUT_FILE_ALLOWED_FOLDERS")))
            {
                inputFileAllowedFolders = string.Join(",",
                    pageController.GetHttpParameter("HOOKS_INPUT_FILE_ALLOWED_FOLDERS")
                    .Split(',')
                    .Select(s => s.Trim())
                    .Where(s => !string.IsNullOrEmpty(s.Trim())));
            }
            settings.Add("HooksInputFileAllowedFolders", inputFileAllowedFolders);

            inputFileAllowedFolders = string.Empty;
            // Same normalization as the other lists; an empty field clears
            // HooksInputFileAllowedHttpUrls.
            if (!string.IsNullOrEmpty(pageController.GetHttpParameter("HOOKS_INPUT_FILE_ALLOWED_HTTP_URLS")))
            {
                inputFileAllowedFolders = string.Join(",",
                    pageController.GetHttpParameter("HOOKS_INPUT_FILE_ALLOWED_HTTP_URLS")
                    .Split(',')
                    .Select(s => s.Trim())
                    .Where(s => !string.IsNullOrEmpty(s.Trim())));
            }
            settings.Add("HooksInputFileAllowedHttpUrls", inputFileAllowedFolders);

            // Stored exactly as posted, with no trimming, splitting or validation, unlike the list
            // fields above.
            settings.Add("ProcessesRuntimeWebServiceAllowedUsers", pageController.GetHttpParameter("WFG_ADMIN_SYSTEM_ACCESS"));

            // Writes each collected pair into the in-memory appSettings: an existing key gets its
            // value replaced, a new key is appended. Keys present in the file but not collected
            // here are left untouched.
            foreach (DictionaryEntry entry in settings)
            {
                // The collection indexer returns null for a key that is not in appSettings, which
                // selects the add branch below.
                KeyValueConfigurationElement keyValueConfigurationElement = configuration.AppSettings.Settings[entry.Key.ToString()];
                if (keyValueConfigurationElement != null)
                {
                    keyValueConfigurationElement.Value = (string)entry.Value;
                }
                else
                {
                    // Reached for any key the configuration file does not have yet, such as a
                    // first save on a file without integration settings.
                    configuration.AppSettings.Settings.Add(new KeyValueConfigurationElement(entry.Key.ToString(), (string)entry.Value));
                }
            }
            // The only point at which the file is written; a failure here throws before any
            // redirect markup is written.
            configuration.Save();

            pageController.Write("<body>");

            // A hidden form posting back to ScriptPath, submitted by the script below, so the
            // browser leaves this response with a fresh request instead of showing it.
            pageController.Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
            // ShowForm posts REDIRECT_QUERY empty, so unless it is changed in the browser the user
            // lands on INTEGRATION_FORM again and sees the saved values.
            pageController.RegisterHiddenField("QUERY", string.IsNullOrEmpty(redirectQuery) ? "INTEGRATION_FORM" : redirectQuery);
            // Carries the language preference through the redirect so the next page uses the same
            // labels.
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());
            pageController.Write("</form>");

            pageController.Write("<script type=\"text/javascript\">");
            // CLOSE set to "Y" closes the window instead of submitting the redirect form; ShowForm
            // posts CLOSE empty, which selects the submit.
            pageController.Write(pageController.GetHttpParameter("CLOSE") == "Y" ? "self.close();" : "document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");

            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Renders the settings form from the current appSettings values. Missing keys come out as
        /// empty inputs or unchecked boxes. The input names written here are the parameter names
        /// Save reads, so the two methods must change together.
        /// </summary>
        public static void ShowForm(PageController pageController)
        {
            // Flags start false so a key missing from appSettings renders an unchecked box.
            bool graphqlEnableGraphiQl = false;
            bool graphqlEnableLoadersCache = false;
            bool graphqlEnableDegugging = false;
            bool hooksEnableDegugging = false;

            // Checked before any setting is read, so a non-administrator sees only the security
            // error.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Read through ConfigurationManager.AppSettings, which returns null for a missing key;
            // a null is concatenated into the value attribute as an empty string, giving an empty
            // input.
            string graphqlMaxPageSize = ConfigurationManager.AppSettings["GraphqlMaxPageSize"];
            string graphqlDefaultPageNumber = ConfigurationManager.AppSettings["GraphqlDefaultPageNumber"];
            string graphqlDefaultPageSize = ConfigurationManager.AppSettings["GraphqlDefaultPageSize"];
            string graphqlQueryTimeout = ConfigurationManager.AppSettings["GraphqlQueryTimeout"];
            string graphqlOperationTimeout = ConfigurationManager.AppSettings["GraphqlOperationTimeout"];
            string graphqlMaxOperationCount = ConfigurationManager.AppSettings["GraphqlMaxOperationCount"];
            string graphqlMaxInputFileSize = ConfigurationManager.AppSettings["GraphqlMaxInputFileSize"];
            string graphqlInputFileAllowedFolders = ConfigurationManager.AppSettings["GraphqlInputFileAllowedFolders"];
            string graphqlMaxInputFileContentSize = ConfigurationManager.AppSettings["GraphqlMaxInputFileContentSize"];
            string graphqlInputFileAllowedHttpUrls = ConfigurationManager.AppSettings["GraphqlInputFileAllowedHttpUrls"];
            string hooksOperationTimeout = ConfigurationManager.AppSettings["HooksOperationTimeout"];
            string hooksMaxInputFileSize = ConfigurationManager.AppSettings["HooksMaxInputFileSize"];
            string hooksInputFileAllowedFolders = ConfigurationManager.AppSettings["HooksInputFileAllowedFolders"];
            string hooksMaxInputFileContentSize = ConfigurationManager.AppSettings["HooksMaxInputFileContentSize"];
            string hooksInputFileAllowedHttpUrls = ConfigurationManager.AppSettings["HooksInputFileAllowedHttpUrls"];
            // Free text; rendered through HtmlEncode below because it is shown inside a quoted
            // attribute.
            string processesRuntimeWebServiceAllowedUsers = ConfigurationManager.AppSettings["ProcessesRuntimeWebServiceAllowedUsers"];
            string graphqlEnableGraphiQlString = ConfigurationManager.AppSettings["GraphqlGraphiqlEnabled"];
            // Null means the key is absent and the box stays unchecked; ToUpper makes "y" count as
            // checked too, while Save always writes "Y" or "N".
            if (graphqlEnableGraphiQlString != null)
            {
                graphqlEnableGraphiQl = graphqlEnableGraphiQlString.ToUpper() == "Y";
            }
            string graphqlEnableLoadersCacheString = ConfigurationManager.AppSettings["GraphqlLoadersCacheEnabled"];
            if (graphqlEnableLoadersCacheString != null)
            {
                graphqlEnableLoadersCache = graphqlEnableLoadersCacheString.ToUpper() == "Y";
            }
            // Same rule for the GraphQL debug flag.
            string graphqlEnableDeggugingString = ConfigurationManager.AppSettings["GraphqlDebugEnabled"];
            if (graphqlEnableDeggugingString != null)
            {
                graphqlEnableDegugging = graphqlEnableDeggugingString.ToUpper() == "Y";
            }
            // Same rule for the hooks debug flag.
            string hooksEnableDeggugingString = ConfigurationManager.AppSettings["HooksDebugEnabled"];
            if (hooksEnableDeggugingString != null)
            {
                hooksEnableDegugging = hooksEnableDeggugingString.ToUpper() == "Y";
            }

            string headerTitle = pageController.GetLabel("IntegrationConfigHeaderTitle");
            // Unlike Save, this call passes true and "configpanel" for the last two arguments,
            // giving the form page its panel layout.
            pageController.BuildHtmlHeader(headerTitle, false, false, false, "HTML 5", false, false, true, "configpanel");

            // Version is appended as a query string so a new version value changes the script and
            // style URLs the browser requests.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            // The head is closed here because the header call left it open for the two lines
            // above.
            pageController.Write("</head>");
            pageController.GetGlobalJsScript();
            // Writes the page header for the INTEGRATION section.
            pageController.ShowHeader("INTEGRATION");

            // Posts to ScriptPath; the browser calls validateForm on submit and submits only when
            // it returns true.
            pageController.Write("<form name=\"FORM_SAVE\" id=\"FORM_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return validateForm();\">");
            // QUERY INTEGRATION_SAVE is what the posted request carries to select the save action.
            pageController.RegisterHiddenField("QUERY", "INTEGRATION_SAVE");
            // Posted empty; Save treats empty as a return to INTEGRATION_FORM.
            pageController.RegisterHiddenField("REDIRECT_QUERY", string.Empty);
            // Posted empty, so Save redirects instead of closing the window.
            pageController.RegisterHiddenField("CLOSE", string.Empty);
            // Keeps the language preference across the post.
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());

            pageController.Write("<div id=\"formSaveDiv\">");
            pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");

            // Section title row for the GraphQL settings, including the legend that explains the
            // red asterisk.
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainPanelGraphQLSettings") + "</span>", false);
            pageController.Write("<div class=\"RequiredLabelTitle\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequiredFieldLabel") + "</span>");
            pageController.Write("</div>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Rows marked with the asterisk are the numeric fields Save rejects when empty,
            // non-numeric or negative.
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainMaxPageSize") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // maxlength 6 caps typed input at six characters, well inside the int range Save
            // parses.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"GRAPHQL_MAX_PAGE_SIZE\" value=\"" + graphqlMaxPageSize + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainDefaultPageNumber") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The name GRAPQHQL_DEFAULT_PAGE_NUMBER is the one Save reads; both must keep this
            // spelling.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"GRAPQHQL_DEFAULT_PAGE_NUMBER\" value=\"" + graphqlDefaultPageNumber + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainDefaultPageSize") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Stored by Save under GraphqlDefaultPageSize, which is the key read above.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"GRAPHQL_DEFAULT_PAGE_SIZE\" value=\"" + graphqlDefaultPageSize + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainGraphiql") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Value Y is what Save looks for; when unchecked the field is not posted and Save
            // stores "N".
            pageController.Write(
                "<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" id=\"GRAPHQL_GRAPHIQL_ENABLED\" name=\"GRAPHQL_GRAPHIQL_ENABLED\" value=\"Y\" type=\"checkbox\" " + (graphqlEnableGraphiQl ? "checked=\"checked\" " : string.Empty) + "></input>",
                false);
            // The same label key is used as the text beside each checkbox on this page.
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingEnableLogsYes") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainLoadersCache") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Same checkbox pattern for the loaders cache flag, read by Save as
            // GRAPHQL_LOADERS_CACHE_ENABLED.
            pageController.Write(
                "<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" id=\"GRAPHQL_LOADERS_CACHE_ENABLED\" name=\"GRAPHQL_LOADERS_CACHE_ENABLED\" value=\"Y\" type=\"checkbox\" " + (graphqlEnableLoadersCache ? "checked=\"checked\" " : string.Empty) + "></input>",
                false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingEnableLogsYes") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainGraphqlDebug") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Same checkbox pattern for the GraphQL debug flag.
            pageController.Write(
                "<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" id=\"GRAPHQL_DEBUG_ENABLED\" name=\"GRAPHQL_DEBUG_ENABLED\" value=\"Y\" type=\"checkbox\" " + (graphqlEnableDegugging ? "checked=\"checked\" " : string.Empty) + "></input>",
                false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingEnableLogsYes") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainQueryTimeout") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Posted as GRAPHQL_QUERY_TIMEOUT_MS and stored by Save under GraphqlQueryTimeout.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"GRAPHQL_QUERY_TIMEOUT_MS\" value=\"" + graphqlQueryTimeout + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainOperationTimeout") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Posted as GRAPHQL_OPERATION_TIMEOUT_MS and stored under GraphqlOperationTimeout.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"GRAPHQL_OPERATION_TIMEOUT_MS\" value=\"" + graphqlOperationTimeout + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainMaxOperationsPerQuery") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Posted as GRAPHQL_MAX_OPERATIONS_PER_QUERY and stored under
            // GraphqlMaxOperationCount.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"GRAPHQL_MAX_OPERATIONS_PER_QUERY\" value=\"" + graphqlMaxOperationCount + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainMaxInputFileSize") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The two file size fields allow eight characters instead of six, with the
            // maxlengthint8 class in place of maxlengthint.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint8\" maxlength=\"8\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"GRAPHQL_MAX_INPUT_FILE_SIZE\" value=\"" + graphqlMaxInputFileSize + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainMaxInputFileContentSize") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Also given an id, so page script can look it up by id as well as by name.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint8\" maxlength=\"8\" datatype=\"INT\" onchange=\"blnDataChanged=true\" id=\"GRAPHQL_MAX_INPUT_FILE_CONTENT_SIZE\" name=\"GRAPHQL_MAX_INPUT_FILE_CONTENT_SIZE\" value=\"" + graphqlMaxInputFileContentSize + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainInputFileAllowedFolders") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // HtmlEncode keeps quotes and angle brackets in the stored list from ending the
            // attribute; Save stores the list comma-joined, so this shows "a,b".
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" id=\"GRAPHQL_INPUT_FILE_ALLOWED_FOLDERS\" name=\"GRAPHQL_INPUT_FILE_ALLOWED_FOLDERS\" value=\"" + pageController.Server.HtmlEncode(graphqlInputFileAllowedFolders) + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainInputFileAllowedHttpUrls") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Same encoding for the URL list, which Save also stores comma-joined.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" id=\"GRAPHQL_INPUT_FILE_ALLOWED_HTTP_URLS\" name=\"GRAPHQL_INPUT_FILE_ALLOWED_HTTP_URLS\" value=\"" + pageController.Server.HtmlEncode(graphqlInputFileAllowedHttpUrls) + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("</tr>");

            // Hooks section title; the hooks fields reuse the GraphQL field labels but post under
            // HOOKS_ names.
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainPanelHooksSettings") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainHooksDebug") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Checkbox posted as HOOKS_DEBUG_ENABLED with value Y.
            pageController.Write(
                "<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" id=\"HOOKS_DEBUG_ENABLED\" name=\"HOOKS_DEBUG_ENABLED\" value=\"Y\" type=\"checkbox\" " + (hooksEnableDegugging ? "checked=\"checked\" " : string.Empty) + "></input>",
                false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingEnableLogsYes") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainOperationTimeout") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Posted as HOOKS_OPERATION_TIMEOUT_MS; Save reports errors for it with the hooks
            // section label.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"HOOKS_OPERATION_TIMEOUT_MS\" value=\"" + hooksOperationTimeout + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainMaxInputFileSize") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Same eight-character limit as the GraphQL file size field.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint8\" maxlength=\"8\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"HOOKS_MAX_INPUT_FILE_SIZE\" value=\"" + hooksMaxInputFileSize + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainMaxInputFileContentSize") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Stored by Save under HooksMaxInputFileContentSize.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint8\" maxlength=\"8\" datatype=\"INT\" onchange=\"blnDataChanged=true\" id=\"HOOKS_MAX_INPUT_FILE_CONTENT_SIZE\" name=\"HOOKS_MAX_INPUT_FILE_CONTENT_SIZE\" value=\"" + hooksMaxInputFileContentSize + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainInputFileAllowedFolders") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Encoded like the GraphQL list fields.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" id=\"HOOKS_INPUT_FILE_ALLOWED_FOLDERS\" name=\"HOOKS_INPUT_FILE_ALLOWED_FOLDERS\" value=\"" + pageController.Server.HtmlEncode(hooksInputFileAllowedFolders) + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainInputFileAllowedHttpUrls") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Encoded like the other URL list.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" id=\"HOOKS_INPUT_FILE_ALLOWED_HTTP_URLS\" name=\"HOOKS_INPUT_FILE_ALLOWED_HTTP_URLS\" value=\"" + pageController.Server.HtmlEncode(hooksInputFileAllowedHttpUrls) + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("</tr>");

            // Section for the runtime web service access setting.
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("IntegrationConfigMainPanelSecurityWebServersSettings") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSystemAccessUsers") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Posted as WFG_ADMIN_SYSTEM_ACCESS and stored by Save, untrimmed, under
            // ProcessesRuntimeWebServiceAllowedUsers.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"WFG_ADMIN_SYSTEM_ACCESS\" value=\"" + pageController.Server.HtmlEncode(processesRuntimeWebServiceAllowedUsers) + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("</table>");
            pageController.Write("</div>");

            // Footer row holding the save button.
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // A type="button" input does not submit the form by itself; it only carries the id
            // formSave and the localized caption.
            pageController.Write("<input id=\"formSave\" class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("AdmConfigFooterSaveButton") + "\"></input>", false);
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");

            // Empty hidden containers that the dialogs created in the script below attach to.
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

            pageController.Write("<script type=\"text/javascript\">");
            // Exposes the images folder path as a global for page script.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

            // Popup button captions keyed by name; each label goes through
            // FormatUnicodeStringToHexa before it is placed inside a double-quoted JavaScript
            // string.
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertOK")) + "\";");
            // Each dialog is created with autoOpen false, so it stays hidden until script opens
            // it.
            pageController.Write("  $WFD_DATA = $(\"#WFD_DATA\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_DATA_LVL2 = $(\"#WFD_DATA_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            // Cleared so page script starts with no document form dialog.
            pageController.Write("  $WFD_SHOW_FORM_DOC = null;");

            pageController.Write("</script>");

            // Closes the body and document that the header call and the lines above opened.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
