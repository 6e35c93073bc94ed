/*
 * Two static handlers render admin pages that run inside a parent window's dialog, writing HTML
 * and script through the PageController in the order the calls are made. ShowFieldSelectForm lets
 * an administrator or process manager pick fields of one of the process's reference data files.
 * The fields come from an XML dataset or from the FORM_HTML form. One pick is handed back to the
 * parent page by script, while several picks post FORM_SAVE with QUERY PROCESS_DATA_SAVE.
 * ShowParticipantSelectForm lets an administrator or process folder manager edit which
 * participants are restricted for a reference data file. It first saves any posted list, then
 * renders the available and selected participant lists.
 */
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using System;
using System.Collections;
using System.Data;
using System.Web;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// This partial class manages workflow process data in admin pages.
    /// </summary>
    public partial class ProcessDataPages
    {
        /// <summary>
        /// Reads ID_PROCESS, ID_RELDATA and MULTI_SELECT, loads the fields of the chosen reference
        /// data, then writes the whole dialog page, or only an error message when access or loading
        /// fails.
        /// </summary>
        public static void ShowFieldSelectForm(PageController pageController)
        {
            // Stays false unless the process has more than one reference data file, in which case
            // a chooser form is written above the field list.
            bool blShowReferenceDataSelector = false;
            bool blXmlReferenceData;
            bool isFormHtmlData;
            // Remains null when the selected reference data is neither an XML file nor FORM_HTML,
            // which leaves the field list empty.
            DataSet dataSetFields = null;
            DataSet dataSetRelDatas;

            // HTTP parameters
            int intIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // -1 means no reference data was requested, and the first reference data row of the
            // process is used instead.
            int intIdRelData = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
            // Only the exact value "Y" turns on multiple selection; a missing parameter defaults
            // to "N".
            bool multiSelect = pageController.GetHttpParameter("MULTI_SELECT", "N") == "Y";

            // Administrators pass; anyone else must belong to the manager group of ID_PROCESS. On
            // failure only the error message is written, with no header or form.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(intIdProcess))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // One DataAccess built from the page's provider and connection string is shared by
            // every manager created below.
            DataAccess dataAccess = new(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            try
            {
                // Limits the reference data files to the requested process.
                FilterCriteriaCollection filterCriterias = new()
                {
                    new FilterCriteria("ID_PROCESS", intIdProcess, ComparisonOperators.Equal)
                };
                ProcessWorkflowsManager processWorkflowManager = new(dataAccess);
                // VALUE_FILE_NAME decides the XML case, NAME decides the FORM_HTML case, and
                // ID_DATASET_DEFAULT is the dataset later read for XML fields.
                dataSetRelDatas = processWorkflowManager.GetProcessRelDataFiles(new[] { "WR.ID_RELDATA", "WR.NAME", "WPR.ID_DATASET_DEFAULT", "VALUE_FILE_NAME" }, filterCriterias);
                // With a single file there is nothing to switch between, so the chooser needs at
                // least two rows.
                blShowReferenceDataSelector = dataSetRelDatas.Tables[0].Rows.Count > 1;

                // if the id_reldata is NOT provided, get the default reference data for the process
                if (intIdRelData == -1)
                {
                    // Falls back to the first row in the order GetProcessRelDataFiles returns
                    // them, so the id is resolved before the view is filtered.
                    intIdRelData = DataAccess.GetInt32FieldValue(dataSetRelDatas.Tables[0].Rows[0], "ID_RELDATA", -1);
                }

                // filters the selected reference data
                dataSetRelDatas.Tables[0].DefaultView.RowFilter = "ID_RELDATA=" + intIdRelData;

                // The RowFilter narrows the default view to the selected id, so DefaultView[0] is
                // that file's row. For example, ID_RELDATA=12 leaves only row 12 in the view.
                int intIdDataSetDefault = DataAccess.GetInt32FieldValue(dataSetRelDatas.Tables[0].DefaultView[0], "ID_DATASET_DEFAULT", -1);

                // get the list of fields for the selected reference data
                blXmlReferenceData = DataAccess.GetStringFieldValue(dataSetRelDatas.Tables["WFPROCESS_RELDATA"].DefaultView[0], "VALUE_FILE_NAME").EndsWith(".xml", StringComparison.OrdinalIgnoreCase);
                // Both tests ignore case, so "Data.XML" counts as XML and "form_html" matches
                // FORM_HTML. If both tests hold, the XML branch below wins because it is tested
                // first.
                isFormHtmlData = DataAccess.GetStringFieldValue(dataSetRelDatas.Tables["WFPROCESS_RELDATA"].DefaultView[0], "NAME").Equals("FORM_HTML", StringComparison.OrdinalIgnoreCase);

                if (blXmlReferenceData)
                {
                    ProcessDataManager processDataManager = new(dataAccess);
                    Hashtable attributesErrors = new();
                    Hashtable ignoredAttributes = new();
                    // XML fields are read from the selected file's default dataset, identified by
                    // intIdDataSetDefault.
                    dataSetFields = processDataManager.GetXmlFields(attributesErrors, ignoredAttributes, "NewDataSet/Table1", true, intIdDataSetDefault, pageController.Settings);
                }
                else if (isFormHtmlData)
                {
                    // FORM_HTML fields come from the process's form and are built from the process
                    // id, not the reference data id.
                    ProcessFormManager processFormManager = new(intIdProcess, dataAccess, pageController.Settings);
                    dataSetFields = processFormManager.GetFieldsDataSet();
                }
            }
            catch (Exception exc)
            {
                // No header has been written yet, so on any loading failure the generic error
                // message is the whole response.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
                return;
            }

            // The header is written only after data loading succeeded, so the head and the body
            // that follows belong to one successful page.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDataPdfSelectPageTitle"), false, false, true, "HTML 5", false, true, true, string.Empty);
            
            pageController.Write(string.Format("<script src=\"{0}\" type=\"text/javascript\"></script>", pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version));

            pageController.Write("<script type=\"text/javascript\">");
            // Sets the title of the parent's $WFD_DATA_LVL2 dialog, so the page expects to be
            // loaded inside that dialog.
            pageController.Write("  window.parent.$WFD_DATA_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("ProcessDataPdfSelectPageTitle") + "\")");
            // validate() has three outcomes. With nothing selected it shows an alert and stops.
            // With exactly one option it reads that option's attributes, passes them to the
            // parent's $WFD_SHOW_FORM_DOC.updateSelectedField and closes the dialog. With several
            // options it submits FORM_SAVE.
            pageController.Write("  function validate() {");
            pageController.Write("    if (document.getElementById('FORM_SAVE').SELECT_LIST.selectedIndex==-1) {");
            pageController.Write("        alert( ");
            // Labels are embedded in hexadecimal form through FormatUnicodeStringToHexa, so quotes
            // or non-ASCII text in them cannot break the script string literal.
            pageController.Write("            \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataPdfSelectAlertParameter")) + "\", ");
            pageController.Write("            \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\", ");
            pageController.Write("            function() { ");
            pageController.Write("                return false;");
            pageController.Write("            }");
            pageController.Write("\t      );");
            pageController.Write("        return false;");
            pageController.Write("    }");
            // selectedIndex only gives the first selected option, so the options are counted to
            // tell a single pick from a multiple one.
            pageController.Write("    var intNbElemSelected=0;");
            pageController.Write("    for(var inti = 0; inti < document.getElementById('FORM_SAVE').SELECT_LIST.length; inti++) {");
            pageController.Write("        if (document.getElementById('FORM_SAVE').SELECT_LIST.options[inti].selected){");
            pageController.Write("                intNbElemSelected++;");
            pageController.Write("        }");
            pageController.Write("    }");
            pageController.Write("    if (intNbElemSelected==1){ ");
            pageController.Write("        var selectedItem = document.getElementById('FORM_SAVE').SELECT_LIST[document.getElementById('FORM_SAVE').SELECT_LIST.selectedIndex];");
            pageController.Write("        var fieldName = selectedItem.value;");
            pageController.Write("        var fieldDirection = selectedItem.getAttributeNode('direction').value;");
            pageController.Write("        var fieldDatatype = selectedItem.getAttributeNode('datatype').value;");
            // The description attribute holds the hex form written by the option loop below, so it
            // is passed through convertUnicodeToString before being handed to the parent.
            pageController.Write("        var fieldDescription = convertUnicodeToString(selectedItem.getAttributeNode('description').value);");
            pageController.Write("        window.parent.$WFD_SHOW_FORM_DOC.updateSelectedField(fieldName,fieldDirection,fieldDatatype,fieldDescription);");
            pageController.Write("        window.parent.$WFD_DATA_LVL2.dialog('close');");
            pageController.Write("    }else{");
            // Posts every selected SELECT_LIST value together with the hidden QUERY, ID_PROCESS
            // and ID_RELDATA fields.
            pageController.Write("        document.getElementById('FORM_SAVE').submit();");
            pageController.Write("    }");
            pageController.Write("  }");
            pageController.Write("</script>");
            pageController.Write("</head>");
            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");
            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
            pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\">");
            pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row Title\"><td class=\"Cell\" style=\"padding-top:0;\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessDataPdfSelectMainPanelTitle") + "</span>", false);
            pageController.Write("</td></tr>");
            // FORM_REFRESH reposts this same page with QUERY PROCESS_DATA_FIELD_SELECT and the
            // newly chosen ID_RELDATA. MULTI_SELECT is carried along so the selection mode
            // survives the reload.
            if (blShowReferenceDataSelector)
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "PROCESS_DATA_FIELD_SELECT");
                pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
                pageController.RegisterHiddenField("MULTI_SELECT", multiSelect ? "Y" : "N");
                pageController.Write("<td class=\"CellLabel WithSelectBox\" style=\"padding:9px 0 0 0\">");
                pageController.Write("<select  class=\"SelectParameters\" name=\"ID_RELDATA\" style=\"width:100%\" onChange=\"document.getElementById('FORM_REFRESH').submit();\">");
                // The resolved intIdRelData is passed as the selected value, so the current file,
                // including a fallback one, shows as chosen.
                pageController.BuildSelectOptions(dataSetRelDatas.Tables[0], "ID_RELDATA", new[] { "NAME" }, pageController.GetLabel("ProcessDataPdfSelectFormFields"), intIdRelData);
                pageController.Write("</select>");
                pageController.Write("</td>");
                pageController.Write("</form>");
                pageController.Write("</tr>");
            }
            // The reference data rows are no longer needed once the chooser is written, so the
            // dataset is disposed here, whether or not the chooser was shown.
            dataSetRelDatas.Dispose();
            pageController.Write("<tr class=\"Row\">");
            // FORM_SAVE stays open until after the footer buttons and is closed near the end of
            // the page.
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_DATA_SAVE");
            pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
            // Posts the resolved id, which is the fallback first row when no ID_RELDATA was given,
            // rather than the raw parameter.
            pageController.RegisterHiddenField("ID_RELDATA", intIdRelData);
            pageController.Write("<td class=\"CellLabel WithSelectBox\" style=\"padding:9px 0 0 0;vertical-align: top;\">");
            // The list is 15 rows tall when the chooser takes space above it and 17 rows
            // otherwise. A double click runs the same validate() as the OK button.
            pageController.Write("<select class=\"SelectParameterData\" style=\"width:100%\" " + (multiSelect ? " multiple" : string.Empty) + " size=\"" + (blShowReferenceDataSelector ? "15" : "17") + "\" name=\"SELECT_LIST\" ondblclick=\"validate();\">");
            // Options are written only when one of the two branches actually produced a dataset.
            if ((blXmlReferenceData | isFormHtmlData) && dataSetFields != null)
            {
                // Enumerating the sorted DefaultView gives the options in FIELD_NAME order rather
                // than load order.
                dataSetFields.Tables[0].DefaultView.Sort = "FIELD_NAME";
                IEnumerator enumerator = dataSetFields.Tables[0].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataRowView row = (DataRowView)enumerator.Current;
                    string fieldName = DataAccess.GetStringFieldValue(row, "FIELD_NAME");
                    string fieldDescription = DataAccess.GetStringFieldValue(row, "FIELD_DESCRIPTION");
                    string intDatatype = DataAccess.GetStringFieldValue(row, "FIELD_DATATYPE");
                    // Every option is marked direction IN. The name and datatype are HTML-encoded,
                    // and the description is hex-encoded or left empty. validate() reads these
                    // three attributes back.
                    pageController.Write("<option value=\"" + HttpUtility.HtmlEncode(fieldName) + "\" direction=\"IN\" datatype=\"" + HttpUtility.HtmlEncode(intDatatype) + "\" description=\"" + (string.IsNullOrEmpty(fieldDescription) ? string.Empty : StringsHelper.FormatUnicodeStringToHexa(fieldDescription)) + "\">" + HttpUtility.HtmlEncode(fieldName) + "</option>");
                }
                dataSetFields.Dispose();
            }
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            // Cancel closes the parent dialog without posting anything; OK runs validate().
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessDataPdfSelectFooterButtonCancel") + "\" onclick=\"window.parent.$WFD_DATA_LVL2.dialog('close');\"></input>");
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessDataPdfSelectFooterButtonOk") + "\" onclick=\"validate();\"></input>");
            pageController.Write("</td></tr>");
            pageController.Write("</table>");
            // Closes FORM_SAVE, which was opened before the field list, so the footer buttons sit
            // inside that form.
            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Shows the list of participants who may see and/or modify the reference data fields.
        /// </summary>
        /// <param name="pageController">Current user's page information.</param>
        public static void ShowParticipantSelectForm(PageController pageController)
        {
            // Both datasets start as null so the catch block can dispose whichever of them was
            // loaded before a failure.
            DataSet dataSetParticipants = null;
            DataSet dataSetRestrictedParticipants = null;
            int intIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int intIdRelData = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
            // ITEM holds the comma-separated participant ids posted from the selected list.
            string strSelectedItems = pageController.GetHttpParameter("ITEM", string.Empty);
            // This page's own form always posts SAVE_REQUEST=Y. A first open therefore only
            // displays the lists, while a post saves first and then redisplays them.
            bool blSaveRequest = pageController.GetHttpParameter("SAVE_REQUEST", "N") == "Y";

            // The manager is built from the provider name and connection string and serves both
            // the access check, through the folder id lookup, and all data calls below.
            ProcessDataManager processDataManager = new(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // Access here depends on the manager group of the process's folder, unlike the field
            // picker, which checks the process's own manager group.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processDataManager.GetProcessFolderIdentifier(intIdProcess)))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // The header is written before the try block, so any error message below is written
            // after the head.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDataParticipantSelectPageTitle"), false, false, true, "HTML 5", false, true, true, "");
            pageController.Write(string.Format("<script src=\"{0}\" type=\"text/javascript\"></script>", pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version));
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("if(window.parent.$WFD_DATA_LVL2 != null) { window.parent.$WFD_DATA_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("ProcessDataParticipantSelectPageTitle") + "\"); }");
            // verifOpener() calls selectAll('ITEM') so every option in the selected list is
            // posted, not only the highlighted ones, and then submits FORM_ITEMS.
            pageController.Write("function verifOpener() {");
            pageController.Write("    selectAll('ITEM');");
            pageController.Write("    document.getElementById('FORM_ITEMS').submit();");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");
            try
            {
                if (blSaveRequest)
                {
                    // Keeps only tokens that are integers and belong to a participant of the
                    // process. For example, "4,x,7" with 7 outside the process gives [4]. An empty
                    // ITEM gives one empty token, which fails the integer test, so the list is
                    // empty.
                    IEnumerator enumerator = strSelectedItems.Split(Convert.ToChar(",")).GetEnumerator();
                    var arrList = new ArrayList();
                    while (enumerator.MoveNext())
                    {
                        if (ConvertHelper.IsInt32(enumerator.Current) && processDataManager.IsParticipantInProcess(intIdProcess, Convert.ToInt32(enumerator.Current)))
                        {
                            arrList.Add(Convert.ToInt32(enumerator.Current));
                        }
                    }
                    // The filtered id list is handed to UpdateRestrictParticipant for this process
                    // and reference data pair.
                    processDataManager.UpdateRestrictParticipant(intIdProcess, intIdRelData, arrList);

                    pageController.Write("<script type=\"text/javascript\"> ");
                    // After saving, the parent form is resubmitted. The dialog's close handler is
                    // replaced by an empty function before the dialog is closed.
                    pageController.Write("  window.parent.$WFD_SHOW_FORM_DOC.submitForm();");
                    pageController.Write("  if(window.parent.$WFD_DATA_LVL2 != null) { window.parent.$WFD_DATA_LVL2.dialog({ close : function(){ }}); window.parent.$WFD_DATA_LVL2.dialog('close'); }");
                    pageController.Write("</script>");
                }

                // Both lists are loaded after any save, so the page shows the state that was just
                // stored.
                dataSetParticipants = processDataManager.GetProcessParticipants(intIdProcess);
                FilterCriteriaCollection filterCriterias = new()
                {
                    new FilterCriteria("ID_PROCESS", intIdProcess, ComparisonOperators.Equal),
                    new FilterCriteria("ID_RELDATA", intIdRelData, ComparisonOperators.Equal)
                };
                // Restricted participants are returned sorted by NAME in ascending order.
                KeyedList keyedList = new()
                {
                    { "NAME", "ASC" }
                };

                // Only participants restricted for this exact process and reference data pair are
                // loaded.
                dataSetRestrictedParticipants = processDataManager.GetRestrictParticipants(new[] { "ID_PARTICIPANT", "WFPARTICIPANT.NAME" }, keyedList, filterCriterias);
            }
            catch (Exception exc)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
                // Disposes whichever dataset was loaded before returning, since the page is not
                // completed after an error.
                dataSetParticipants?.Dispose();
                dataSetRestrictedParticipants?.Dispose();
                return;
            }

            pageController.Write("<table class=\"Header\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\"><td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ProcessDataParticipantSelectHeaderTitle") + "</span></td></tr>");
            pageController.Write("</table>");
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_ITEMS\" action=\"" + pageController.ScriptPath + "\">", false);
            // QUERY is echoed back from the request, so posting the form returns to this same
            // handler.
            pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY"));
            pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
            pageController.RegisterHiddenField("ID_RELDATA", intIdRelData);
            // Marks the next post as a save, which makes the handler store the ITEM list before
            // rendering again.
            pageController.RegisterHiddenField("SAVE_REQUEST", "Y");

            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
            pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\" >");
            pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row Title\">");
            pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessDataParticipantSelectMainPanelBodyFormAvailable") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
            pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessDataParticipantSelectMainPanelBodyFormSelected") + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
            // The left list shows all process participants. The >> button or a double click calls
            // addItem(), and the << button calls removeItem().
            pageController.Write("<select class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\" ondblclick=\"addItem();\">");
            pageController.BuildSelectOptions(dataSetParticipants.Tables[0], "ID_PARTICIPANT", "NAME", null);
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellButtonTransfer\">");
            pageController.Write("<div class=\"SwitchButtonsWrapperV\">");
            pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addItem();\" value=\"&gt;&gt;\" />&nbsp;", false);
            pageController.Write("<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeItem();\" value=\"&lt;&lt;\" />");
            pageController.Write("</div>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
            pageController.Write("<select class=\"SelectSelected DynamicHeight\" size=\"12\" multiple=\"multiple\" name=\"ITEM\" ondblclick=\"removeItem();\">");
            // The right list is named ITEM, so its options, once all selected by verifOpener(),
            // are what the save post sends.
            pageController.BuildSelectOptions(dataSetRestrictedParticipants.Tables[0], "ID_PARTICIPANT", "NAME", null);
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
            // Close shuts the dialog without posting; Save runs verifOpener(), which posts the
            // selected list.
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessDataParticipantSelectFooterButtonClose") + "\" onclick=\"window.parent.$WFD_DATA_LVL2.dialog('close');\"></input>");
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessDataParticipantSelectFooterButtonSave") + "\" onclick=\"verifOpener();\"></input>", false);
            pageController.Write("</td></tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
