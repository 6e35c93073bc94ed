/*
 * Two static handlers drive a dialog for choosing parameters to attach to a process activity.
 * ShowFormParamFieldSelectForm first checks that the user is an administrator or a process manager
 * of the process. It then works out which field source applies: the activity application's
 * parameters, the default dataset of a related data file, or the built-in form fields. From that
 * it writes a page with two forms. FORM_REFRESH reposts the same query so the list is rebuilt for
 * another source. FORM_SAVE carries the chosen names and the source ids (ID_DATASET_DEFAULT,
 * ID_APPLICATION), which are the values SaveFormParamFieldSelect reads. The save handler reloads
 * the same source, inserts one activity parameter per selected name that is not already present,
 * and then has the parent page refresh and close its dialogs.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
	#region Imports
    using System;
    using System.Data;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using System.Web;
    using System.Collections;

    using Selnotec.Web.UI;
    using Selnotec.My.Security;
    using Selnotec.My.Data;
    using Selnotec.My.Collections;
    using Selnotec.My.Text;
	using Selnotec.Workflow.Processes.Design;
	using Selnotec.Workflow.Engine;
	#endregion

	/// <summary>
	/// This class manages the code necessary to create presentation pages 
	/// for the administration of process workflows. 
	/// </summary>
	public partial class ProcessWorkflowPages
	{
		#region Pages
        /// <summary>
        /// Builds a list of select parameters to map with a process form.
        /// </summary>
        /// <param name="pageController">The current page controller.</param>
        /// <returns>
        /// Nothing.
        /// </returns>
        /// <remarks>None.</remarks>
		public static void ShowFormParamFieldSelectForm(PageController pageController)
		{

            // A missing parameter defaults to -1, which is used throughout as "none". MULTI_SELECT
            // is true only for exactly "Y".
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            string strMapTo = pageController.GetHttpParameter("MAPTO", string.Empty);
            int idRelData = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
            bool multiSelect = pageController.GetHttpParameter("MULTI_SELECT", "N") == "Y";
            
            // Unless the user is an administrator or a process manager member of idProcess, only
            // an error message is written and no data is loaded.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
            }
            else
            {
                // All managers share this one DataAccess, built from the configured provider and
                // connection string.
                DataAccess dataAccess = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                ProcessWorkflowsManager processWorkflowManager = new ProcessWorkflowsManager(dataAccess);
                ProcessDataManager processDataMananger = new ProcessDataManager(dataAccess);
                ProcessFormManager processFormManager = new ProcessFormManager(idProcess, dataAccess, pageController.Settings);
                
                #region Gets informations
                
                int idApplication;
                // When the source selector picked its "other parameters" option, MAPTO is
                // APPLICATION and ID_RELDATA carries an application id, since that option's value
                // is id_application. For example, MAPTO=APPLICATION and ID_RELDATA=7 give
                // idApplication 7 and idRelData -1, so no related data filter is applied later.
                if (strMapTo == "APPLICATION")
                {
                    idApplication = idRelData;
                    idRelData = -1;
                }
                else             
                    idApplication = -1;
                // Gets informations about the application mapped to the activity
                FilterCriteriaCollection filters;
                // Declared outside the try so the catch block can dispose it.
                DataSet activityParam = null;

                int id_application = 0;
                string applicationName = null;

                // Only the first row of the activity's application is read. If there is no row,
                // id_application stays 0 and applicationName stays null, so isWorkflow below is
                // false.
                try
                {
                    filters = new FilterCriteriaCollection();
                    filters.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    filters.Add(new FilterCriteria("ID_ACTIVITY", idActivity));
                    activityParam = processWorkflowManager.GetActivityApplication(new string[] { "ID_APPLICATION", "NAME" }, filters);

                    if (activityParam.Tables["WFACTIVITY_WFAPPLICATION"].Rows.Count > 0)
                    {
                        id_application = DataAccess.GetInt32FieldValue(activityParam.Tables["WFACTIVITY_WFAPPLICATION"].Rows[0], "ID_APPLICATION", -1);
                        applicationName = DataAccess.GetStringFieldValue(activityParam.Tables["WFACTIVITY_WFAPPLICATION"].Rows[0], "NAME", string.Empty);
                    }
                    activityParam.Dispose();
                }
                catch (Exception e)
                {
                    // On failure the error is written and the method returns before any page
                    // markup is produced.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    if (activityParam != null) activityParam.Dispose();
                    return;
                }
                
                // Gets informations about the dataset mapped to the activity
                bool isWorkflow = applicationName == "EFORMASPX";
                // isWorkflow is true only when the application name is exactly EFORMASPX. appParam
                // holds the parameters of the activity's application, and bWorkflowParams records
                // whether there are any.
                DataSet appParam = processWorkflowManager.GetApplicationParam(idProcess, idActivity);
                bool bWorkflowParams = appParam.Tables["WFAPPLICATION_PARAM"].Rows.Count > 0;
                DataSet relData = null, datasetDefault = null;
                
                bool isFormHTML = false;
                // When true, no source selector is drawn and ID_RELDATA travels as a hidden field
                // instead.
                bool forceApplication;
                int idDatasetDefault = -1, idSelectedDataset = -1;
      
                // For any application other than EFORMASPX, the list always shows that
                // application's parameters, and a MAPTO choice from the request is overridden.
                if(!isWorkflow)
                {
                    forceApplication = true;
                    idApplication = id_application;
                }
                else
                {
                    filters = new FilterCriteriaCollection();
                    filters.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    // Loads the process's related data files with their default dataset ids, for
                    // the source selector and for the default field set.
                    relData = processWorkflowManager.GetProcessRelDataFiles(new string[] { "WR.ID_RELDATA", "WR.NAME", "WPR.ID_DATASET_DEFAULT", "VALUE_FILE_NAME" }, filters);
                    // With application parameters, the selector appears as soon as one related
                    // data file exists, because the "other parameters" option adds a second entry.
                    // Without them, at least two files are needed. For example, one file plus
                    // parameters gives forceApplication false, while one file and no parameters
                    // gives true.
                    if (bWorkflowParams)
                        forceApplication = relData.Tables["WFPROCESS_RELDATA"].Rows.Count == 0;
                    else
                        forceApplication = relData.Tables["WFPROCESS_RELDATA"].Rows.Count <= 1;

                    // When no choice is offered but parameters exist, the application id comes
                    // from the first parameter row, so the list shows those parameters.
                    if (bWorkflowParams && forceApplication)
                        idApplication = DataAccess.GetInt32FieldValue(appParam.Tables["WFAPPLICATION_PARAM"].Rows[0], "ID_APPLICATION", -1);

                    // A chosen idRelData narrows the view to that row; otherwise the first related
                    // data row supplies the defaults. An id that matches no row leaves the view
                    // empty, and idDatasetDefault stays -1.
                    if(idRelData!=-1)
                        relData.Tables["WFPROCESS_RELDATA"].DefaultView.RowFilter = string.Format("ID_RELDATA={0}", idRelData);
                    if (relData.Tables["WFPROCESS_RELDATA"].DefaultView.Count > 0)
                    {
                        idDatasetDefault = DataAccess.GetInt32FieldValue(relData.Tables["WFPROCESS_RELDATA"].DefaultView[0], "ID_DATASET_DEFAULT", -1);
                        // A related data file named FORM_HTML (case-insensitive) switches to the
                        // built-in form fields instead of the XML fields of the dataset.
                        isFormHTML = DataAccess.GetStringFieldValue(relData.Tables["WFPROCESS_RELDATA"].DefaultView[0], "NAME").Equals("FORM_HTML",StringComparison.OrdinalIgnoreCase);
                    }

                    // Dataset fields are loaded only when no application is selected and the file
                    // has a default dataset. idSelectedDataset is posted as ID_DATASET_DEFAULT so
                    // the save step reads the same source; otherwise it stays -1 and the save step
                    // uses the application parameters.
                    if(idApplication == -1 && idDatasetDefault != -1) 
                    {
                        if (isFormHTML)
                            datasetDefault = processFormManager.GetFieldsDataSet();
                        else 
                        {
                            Hashtable nodes = new Hashtable();
                            Hashtable groups = new Hashtable();
                            // Reads the XML fields at NewDataSet/Table1 of dataset
                            // idDatasetDefault.
                            datasetDefault = processDataMananger.GetXmlFields(nodes, groups, "NewDataSet/Table1", true, idDatasetDefault,pageController.Settings);
                        }
                        idSelectedDataset = idDatasetDefault;
                    }
                }
                
                // A null activity name becomes empty. The result is used both as the page title
                // and as the parent dialog's title.
                string activityName = processWorkflowManager.GetActivityName(idProcess, idActivity);
                string activityDesc = (activityName != null ? activityName : string.Empty) + " - " + pageController.GetLabel("ProcessWorkflowPDFFormAddParameter");
                #endregion
				
                #region HTML

                pageController.BuildHtmlHeader(activityDesc, false, false, true, "HTML 5", false, true, false, string.Empty);
                // The version is appended as a query string, so each version is fetched from its
                // own URL.
                pageController.Write(string.Format("<script src=\"{0}dialog.js?v={1}\" type=\"text/javascript\"></script>", pageController.JsCommonFolderPath, pageController.Version));
                
                #region JS Part

                pageController.Write("<script type=\"text/javascript\">");
                // Text placed inside JavaScript string literals is passed through
                // FormatUnicodeStringToHexa first, here and in the alert below.
                pageController.Write("  window.parent.$WFD_PARAMETER_EDIT_BROWSE.dialog('option', 'title', \"" + StringsHelper.FormatUnicodeStringToHexa(activityDesc) + "\")");
                
                // Splits the input on its separator, reads each non-empty piece as a hexadecimal
                // character code, and joins the resulting characters.
                pageController.Write("function convertUnicodetoString(stringUnicode) {");
                pageController.Write("	var arrTest = stringUnicode.split('\\\\u');");
                pageController.Write("	var sRet = '';");
                pageController.Write("	for (i=0; i<arrTest.length; i++) {");
                pageController.Write("		if (arrTest[i]!='')");
                pageController.Write("			sRet += String.fromCharCode(parseInt(arrTest[i],16));");
                pageController.Write("	}");
                pageController.Write("	return sRet;");
                pageController.Write("}");
                // With nothing selected, validate shows an alert and returns false without
                // touching any form.
                pageController.Write("function validate() {");
                pageController.Write("  if (document.getElementById('SELECT_LIST').selectedIndex==-1) {");
                pageController.Write("    alert( ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowPDFFormSelectAParameter")) + "\", ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                pageController.Write("    );");
                pageController.Write("    return false;");
                pageController.Write("  }");
                // The count can exceed one only when the list was rendered with the multiple
                // attribute.
                pageController.Write("  var intNbElemSelected=0;");
                pageController.Write("	for(var inti = 0; inti < document.getElementById('SELECT_LIST').length; inti++) {");
                pageController.Write("	  if (document.getElementById('SELECT_LIST').options[inti].selected){");
                pageController.Write("	    intNbElemSelected++;");
                pageController.Write("	  }");
                pageController.Write("	}");
                // With exactly one selection, its value, datatype and direction go into the parent
                // edit document's FORM_SAVE, and its checkParam runs if defined. With several
                // selections, this page's FORM_SAVE is submitted with a QUERY value so each name
                // is stored.
                pageController.Write("  if (intNbElemSelected==1){ ");

                pageController.Write("	  window.parent.$WFD_PARAMETER_EDIT_DOC.document.getElementById('FORM_SAVE').PARAM.value=$(getSelectedItem()).val();");
                pageController.Write("	  window.parent.$WFD_PARAMETER_EDIT_DOC.document.getElementById('FORM_SAVE').DATATYPE.value=$(getSelectedItem()).attr('datatype');");
                pageController.Write("	  window.parent.$WFD_PARAMETER_EDIT_DOC.document.getElementById('FORM_SAVE').DIRECTION.value=$(getSelectedItem()).attr('direction');");
                pageController.Write("    if (typeof(window.parent.$WFD_PARAMETER_EDIT_DOC.checkParam)!='undefined') window.parent.$WFD_PARAMETER_EDIT_DOC.checkParam();");
                // The close option is replaced by an empty function before closing, so a close
                // handler set earlier on the dialog does not run.
                pageController.Write("    if(window.parent.$WFD_PARAMETER_EDIT_BROWSE != null) {  window.parent.$WFD_PARAMETER_EDIT_BROWSE.dialog({ close : function(){ }}); window.parent.$WFD_PARAMETER_EDIT_BROWSE.dialog('close'); }");
                pageController.Write("  } else {");
                pageController.Write("    document.getElementById('FORM_SAVE').QUERY.value='PROCESS_WORKFLOW_FORM_PARAM_FIELD_SAVE';");
                pageController.Write("    document.getElementById('FORM_SAVE').submit();");
                pageController.Write("  }");
                pageController.Write("}");
                
                pageController.Write("function getSelectedItem() {");
                // Returns the option at selectedIndex, which is the first selected one in a
                // multiple list.
                pageController.Write("  return document.getElementById('SELECT_LIST')[document.getElementById('SELECT_LIST').selectedIndex];");
                pageController.Write("}");
                pageController.Write("function getSelectedSource() {");
                // Returns the option currently chosen in FORM_REFRESH's ID_RELDATA selector.
                pageController.Write("  return document.getElementById('FORM_REFRESH').ID_RELDATA[document.getElementById('FORM_REFRESH').ID_RELDATA.selectedIndex];");
                pageController.Write("}");


                // MAPTO is posted as RELDATA by default and is switched to APPLICATION only when
                // the chosen option carries mapto APPLICATION. The form is then resubmitted to
                // rebuild the page for that source.
                pageController.Write("function changeSource() {");

                pageController.Write("  if (typeof(getSelectedSource().getAttribute('mapto')) != 'undefined') {");
                pageController.Write("	  if (getSelectedSource().getAttribute('mapto') == 'APPLICATION') {");
                pageController.Write("	    document.getElementById('FORM_REFRESH').MAPTO.value = 'APPLICATION';");
                pageController.Write("	  }");
                pageController.Write("	}");
                pageController.Write("	document.getElementById('FORM_REFRESH').submit();");
                pageController.Write("}");

                pageController.Write("</script>");

                #endregion
				
                pageController.Write("</head>");
                pageController.Write(@"<body class=""AdminDialogPage DialogWithHeaderBodyFooter "">");

                #region Header
                
                pageController.Write(@"<table class=""Header"" border=""0"" cellpadding=""0"" cellspacing=""0"">");
                pageController.Write(@"<tr class=""Row""><td class=""Cell""><span class=""Label"">" + pageController.GetLabel("ProcessWorkflowPDFFormHeaderTitleSelectAParameter") + @"</span></td></tr>");
                pageController.Write("</table>");

                #endregion

                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
                pageController.Write("<div class=\"ContentBodyNoBorder  DynamicHeight\">");
                pageController.Write("<table " + "" + " border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row Title\"><td class=\"Cell\">");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowPDFFormMainPanelHeaderAvailableParameters") + "</span>");
                pageController.Write("</td></tr>");

                
                // form refresh ID_RELDATA

                
                pageController.Write("<tr class=\"Row\">");
                // FORM_REFRESH reposts this same query with the process, activity and MULTI_SELECT
                // values, so the reloaded page keeps its context.
                pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_PARAM_FIELD_SELECT");
                pageController.RegisterHiddenField("ID_PROCESS", idProcess);
                pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
                pageController.RegisterHiddenField("MULTI_SELECT", multiSelect ? "Y" : "N");
                pageController.RegisterHiddenField("MAPTO", "RELDATA");

                // Each related data row becomes an option whose value is its ID_RELDATA and is
                // preselected when it equals the requested idRelData. If application parameters
                // exist, one more option follows, valued id_application and preselected whenever
                // idApplication is set.
                if (!forceApplication)
                {
                    
                    pageController.Write("<td class=\"CellLabel WithSelectBox\" style=\"padding:9px 0 0 0\">");
                    pageController.Write("<select class=\"SelectParameters\" name=\"ID_RELDATA\" style=\"width:100%\" onChange=\"changeSource();\">");  

                    foreach (DataRow x in relData.Tables["WFPROCESS_RELDATA"].Rows)
                    {
                        pageController.Write(string.Format(
                            "<option value=\"{0}\" {1} mapto=\"RELDATA\">{2}{3}</option>",
                            DataAccess.GetInt32FieldValue(x, "ID_RELDATA", -1),
                            DataAccess.GetInt32FieldValue(x, "ID_RELDATA", -1) == idRelData ? " selected" : string.Empty, // selected
                            pageController.GetLabel("ProcessWorkflowPDFFormSelectFormFields"),
                            DataAccess.GetStringFieldValue(x, "NAME", string.Empty)
                        ));
                    }
                    if (bWorkflowParams)
                    {
                        pageController.Write(string.Format(
                            "<option value=\"{0}\" {1} mapto=\"APPLICATION\">{2}</option>",
                            id_application,
                            idApplication!=-1?" selected":string.Empty,
                            pageController.GetLabel("ProcessWorkflowPDFFormSelectOthersParameters")
                        ));
                    }
                    
                    pageController.Write("</select>");
                    pageController.Write("</td>");
                }
                else
                {
                    // Without a selector, the current idRelData is still carried on a refresh.
                    pageController.RegisterHiddenField("ID_RELDATA", idRelData);
                }
                pageController.Write("</form>");

                pageController.Write("</tr>");

                // form save

                pageController.Write("<tr class=\"Row\">");
                
                // FORM_SAVE's QUERY stays empty until validate fills it. ID_DATASET_DEFAULT and
                // ID_APPLICATION tell the save step which source the selected names came from.
                pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\">",false);
                pageController.RegisterHiddenField("QUERY", string.Empty);
                pageController.RegisterHiddenField("ID_DATASET_DEFAULT", idSelectedDataset);
                pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
                pageController.RegisterHiddenField("ID_APPLICATION", idApplication);
                pageController.RegisterHiddenField("ID_PROCESS", idProcess);
                pageController.Write("<td class=\"CellLabel WithSelectBox\" style=\"padding:9px 0 0 0;vertical-align: top;\">");
                // The list gets 16 rows when no selector is drawn or there is no process, and 14
                // otherwise, leaving room for the selector.
                pageController.Write("<select class=\"SelectParameterData\" style=\"width:100%\" id=\"SELECT_LIST\"" + (multiSelect ? " multiple" : string.Empty) + " name=\"SELECT_LIST\" size=\"" + ((idProcess == -1 || forceApplication) ? "16" : "14") + "\" ondblclick=\"validate();\">");

                // Application parameters take precedence and are sorted by NAME. The option value
                // is the full name, while the visible text is cut to 30 characters by Ellipses.
                // The datatype and direction attributes are what validate copies into the parent
                // form.
                if (idApplication != -1)
                {
                    appParam.Tables["WFAPPLICATION_PARAM"].DefaultView.Sort = "NAME";
                    foreach (DataRowView applicationParameter in appParam.Tables["WFAPPLICATION_PARAM"].DefaultView)
                    {
                        pageController.Write("<option value=\"" + DataAccess.GetStringFieldValue(applicationParameter, "NAME", string.Empty) + "\" "
                            + "direction=\"" + DataAccess.GetStringFieldValue(applicationParameter, "DIRECTION", string.Empty) + "\" "
                            + "datatype=\"" + DataAccess.GetStringFieldValue(applicationParameter, "ID_DATATYPE", string.Empty) + "\" "
                            + "description=\"" + StringsHelper.FormatUnicodeStringToHexa(DataAccess.GetStringFieldValue(applicationParameter, "DESCRIPTION", string.Empty)) + "\">" + StringsHelper.Ellipses(DataAccess.GetStringFieldValue(applicationParameter, "NAME", string.Empty), 30) + "</option>");
                    }
                }
                else if (isWorkflow && datasetDefault != null)
                {
                    datasetDefault.Tables[0].DefaultView.Sort = "FIELD_NAME";
                    foreach (DataRowView field in datasetDefault.Tables[0].DefaultView)
                    {
                        pageController.Write("<option value=\"" + DataAccess.GetStringFieldValue(field, "FIELD_NAME", string.Empty) + "\" "
                            + "direction=\"IN\" "
                            + "datatype=\"" + DataAccess.GetStringFieldValue(field, "FIELD_DATATYPE", string.Empty) + "\" "
                            + "description=\"" + StringsHelper.FormatUnicodeStringToHexa(DataAccess.GetStringFieldValue(field, "FIELD_DESCRIPTION", string.Empty)) + "\">" + DataAccess.GetStringFieldValue(field, "FIELD_NAME", string.Empty) + "</option>");
                    }
                }
                // The datasets are released once the options are written, since nothing later
                // reads them.
                if(appParam!=null)
                    appParam.Dispose();
                if (datasetDefault != null)
                    datasetDefault.Dispose();
                if (relData != null)
                    relData.Dispose();
                pageController.Write("</select>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</div>");
                pageController.Write("</div>");

                #region Footer

                pageController.Write(@"<table class=""Footer"" cellpadding=""0"" cellspacing=""0"">");
                pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
                // Cancel destroys the parent's browse dialog without saving anything.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowPDFFormFooterButtonCancel") + "\""
                    + " onclick=\" window.parent.$WFD_PARAMETER_EDIT_BROWSE.dialog('destroy'); \"></input>", false);
                // OK runs the same validate as a double-click on the list.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowPDFFormFooterButtonOk") + "\""
                  + " onclick=\"validate();\"></input>", false);
                pageController.Write("</td></tr>");
                pageController.Write("</table>");
                #endregion

                pageController.Write("</form>");
                pageController.Write("</body>");
                pageController.Write("</html>");


                #endregion
            }
        }

        /// <summary>
        /// Saves a list of selected parameters.
        /// </summary>
        /// <param name="pageController">The current page controller.</param>
        /// <returns>
        /// Nothing.
        /// </returns>
        /// <remarks>None.</remarks> 
        public static void SaveFormParamFieldSelect(PageController pageController)
		{

            // These values come from FORM_SAVE's hidden fields. SELECT_LIST holds the selected
            // values, which are split on commas below.
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            int idApplication = pageController.GetInt32HttpParameter("ID_APPLICATION", -1);
            int idDatasetDefault = pageController.GetInt32HttpParameter("ID_DATASET_DEFAULT", -1);
            string selectList = pageController.GetHttpParameter("SELECT_LIST", string.Empty);

            // Same access rule as the display handler; a refused user gets only the error message.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
            }
            else
            {
                DataAccess dataAccess = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                ProcessWorkflowsManager processWorkflowManager = new ProcessWorkflowsManager(dataAccess);
                ProcessDataManager processDataMananger = new ProcessDataManager(dataAccess);
                ProcessFormManager processFormManager = new ProcessFormManager(idProcess, dataAccess, pageController.Settings);
                // Used only to read the file name of the default dataset.
                WorkflowDataManager workflowDataManager = new WorkflowDataManager(pageController.Settings, null);

                // Passed to Helper.EncodeName. Each of the four characters is mapped to itself.
                KeyedList mappingCharacters = new KeyedList
                {
                    {".", "."},
                    {"/", "/"},
                    {"@", "@"},
                    {" ", " "}
                };
                try
                {
                    #region Gets informations
                    // Gets informations about the dataset mapped to the activity
                    DataSet fieldParam = null;
                    // The source choice mirrors the display step. A dataset whose file name ends
                    // in .xml (case-insensitive) gives its XML fields. Otherwise the built-in form
                    // fields are used, but only if the process has a built-in form; if not,
                    // fieldParam stays null and nothing is saved. Without a dataset id, the
                    // application parameters are used.
                    if (idDatasetDefault != -1)
                    {
                        if(DataAccess.GetStringFieldValue(workflowDataManager.GetWorkflowDataValue(idDatasetDefault, new string[] { "VALUE_FILE_NAME" }), "VALUE_FILE_NAME").EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                        {
                            Hashtable nodes = new Hashtable();
                            Hashtable groups = new Hashtable();
                            fieldParam = processDataMananger.GetXmlFields(nodes, groups, "NewDataSet/Table1", true, idDatasetDefault, pageController.Settings);
                        }
                        else if(processDataMananger.IsProcessBuiltInForm(idProcess))
                        {
                            fieldParam=processFormManager.GetFieldsDataSet();
                        }
                    }
                    else
                    {
                        fieldParam = processWorkflowManager.GetApplicationParam(idProcess, idActivity);
                    }
                    #endregion

                    // This skeleton is written before any saving. If a later step throws, the
                    // error message follows this partial output.
                    pageController.Write("<html>");
                    pageController.Write("<head>");
                    pageController.Write("</head>");
                    pageController.Write("<body >");
                    // for each selected field a activity_param object is created and dataset is updated
                    if (fieldParam != null)
                    {
                        // Empty entries are dropped. Single quotes are doubled so the name can sit
                        // inside a RowFilter string literal, so O'Brien becomes 'O''Brien'.
                        foreach (string name in selectList.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries))
                        {
                            string escapedName = name.Replace("'", "''");
                            fieldParam.Tables[0].DefaultView.RowFilter = idDatasetDefault != -1 ? "FIELD_NAME='" + escapedName + "'" : "NAME='" + escapedName + "'";
                            // A name that is not found in the reloaded source is skipped without
                            // any message.
                            if (fieldParam.Tables[0].DefaultView.Count > 0)
                            {
                                // The stored name is the EncodeName result rather than the raw
                                // value, and the uniqueness check below uses that encoded name.
                                string FIELD_NAME = Helper.EncodeName(DataAccess.GetStringFieldValue(fieldParam.Tables[0].DefaultView[0], idDatasetDefault != -1 ? "FIELD_NAME" : "NAME", string.Empty), false, mappingCharacters, pageController.AdministrationRestrictNamesToAnsi);

                                // checks that field is not already in the database, if the control succeeds the parameter is saved
                                // since we have a unique control on PARAM in WFACTIVITY_PARAM
                                // this avoids primary keys violations
                                if (processWorkflowManager.IsProcessActivityParameterUnique(idProcess, idActivity, FIELD_NAME))
                                {
                                    // For dataset fields, a new row is added to the activity
                                    // parameter table and written back through
                                    // UpdateActivityParameter.
                                    if (idDatasetDefault != -1)
                                    {
                                        DataSet dataSet = processWorkflowManager.GetProcessActivityParam(idProcess,idActivity, (string)null);
                                        // records a new parameter

                                        DataRow dr = dataSet.Tables["WFACTIVITY_PARAM"].NewRow();

                                        dr["ID_PROCESS"] = idProcess;
                                        dr["ID_ACTIVITY"] = idActivity;
                                        dr["PARAM"] = FIELD_NAME;

                                        // if exists relData by the same exact name than a field it is registered as so
                                        DataSet dataSetRelData = processWorkflowManager.GetProcessReldata(idProcess, FIELD_NAME.ToUpper());
                                        // If a related data item matches the upper-cased field
                                        // name, the parameter maps to it as RELDATA with direction
                                        // OUT. Otherwise it is a TEXT parameter with direction IN.
                                        if (dataSetRelData.Tables["WFRELDATA"].Rows.Count > 0)
                                        {
                                            dr["MAPTO"] = "RELDATA";
                                            dr["DIRECTION"] = "OUT";
                                            dr["ID_RELDATA"] = DataAccess.GetInt32FieldValue(dataSetRelData.Tables[0].Rows[0], "ID_RELDATA", -1);
                                        }
                                        else
                                        {
                                            dr["MAPTO"] = "TEXT";
                                            dr["DIRECTION"] = "IN";
                                        }
                                        dataSetRelData.Dispose();
                                        dataSet.Tables["WFACTIVITY_PARAM"].Rows.Add(dr);
                                        processWorkflowManager.UpdateActivityParameter(dataSet, pageController.CurrentUserIdentity);
                                        dataSet.Dispose();
                                    }
                                    else
                                    {
                                        // For application parameters, the insert is made directly
                                        // and keyed by idApplication.
                                        processWorkflowManager.InsertActivityParam(idProcess, idActivity, idApplication, FIELD_NAME);
                                    }
                                }
                            }
                        }
                    }
                    // Reached only when no exception occurred; the catch path does not dispose it.
                    if (fieldParam != null) fieldParam.Dispose();
                }
                catch (Exception e)
                {
                    // Parameters inserted before the failure are kept. Because of the return, the
                    // parent page is neither refreshed nor closed.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    return;
                }

                #region JS Part

                // After success, the parent parameter page is refreshed, then the edit and browse
                // dialogs are closed, each with its close option emptied first.
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("  window.parent.$WFD_PARAMETER_DOC.refreshPage();");
                pageController.Write("  if (window.parent.$WFD_PARAMETER_EDIT != null) { window.parent.$WFD_PARAMETER_EDIT.dialog({ close : function() {}}); window.parent.$WFD_PARAMETER_EDIT.dialog('close'); }");
                pageController.Write("  if (window.parent.$WFD_PARAMETER_EDIT_BROWSE != null) { window.parent.$WFD_PARAMETER_EDIT_BROWSE.dialog({ close : function() {}}); window.parent.$WFD_PARAMETER_EDIT_BROWSE.dialog('close'); }");
                pageController.Write("</script>");
				
                #endregion
				
                pageController.Write("</html>");

            }
        }

		#endregion
    }
}
