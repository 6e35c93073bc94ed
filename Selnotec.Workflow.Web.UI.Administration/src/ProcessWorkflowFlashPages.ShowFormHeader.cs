#region Using Directives

using System;
using System.Data.Common;
using System.Xml.Serialization;

using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

using Selnotec.My.Text;
using Selnotec.My.Data;

#endregion

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// This class emits the HTML and script for the activity edit dialog of the process designer.
    /// </summary>
    public partial class ProcessWorkflowFlashPages
    {
        #region Private methods

        /// <summary>
        /// Display the header of the activity edit dialog
        /// </summary>
        private static void ShowFormHeader(PageController pageController, string pageMode)
        {
            // Variables
            int intProcessId = 0;
            int intActivityId = 0;
            string strNavigate = null;
            string strPath = null;
            string strParticipant = pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty);
            // Both parent page indexes default to 1 when the request does not carry them.
            int intParentPage = pageController.GetInt32HttpParameter("PARENT_PAGE", 1);
            int intParentPage2 = pageController.GetInt32HttpParameter("PARENT2_PAGE", 1);

            strNavigate = pageController.GetHttpParameter("QUERY", string.Empty);
            // -1 marks a missing process or activity identifier.
            intProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            intActivityId = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            ProcessWorkflowsManager manager = null;
            try
            {
                // Create the main object
                manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                // Case we add a new information
                if (pageMode.Substring(0, 3) == "ADD")
                {
                    // Extra title
                    pageController.GetLabel("ProcessWorkflowFormAddHeaderExtraTitle");
                }
                else
                {
                    // Get the activity type
                    pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle");
                    // strPath is only filled outside the ADD modes. The parameters-tab test below
                    // checks the ADD prefix first, so it never reaches a null strPath.
                    strPath = manager.GetProcessActivityType(intProcessId, intActivityId);
                }

                // Initialize the save function
                pageController.Write("<" + "script type=\"text/javascript\">");

                // Track data changes
                pageController.Write("var blnDataChange = false;");

                // Case we edit an information
                if ((pageMode != "ADD") && (pageMode != "ADDINFO"))
                {
                    // confirmDataSave is written only when editing. In ADD and ADDINFO the tab
                    // links are rendered as DisabledLink, so nothing calls it there.
                    pageController.Write("function confirmDataSave(strCategory, blnCloseWindow){");
                    pageController.Write("	if(blnDataChange==true){");
                    pageController.Write("		if(confirm('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormConfirmSave")) + "')){");

                    // We want to slide to an other tab 
                    pageController.Write("			if (!blnCloseWindow){");
                    // The form is submitted only if verif() returns true. Otherwise blnDataChange
                    // stays true, so the user is asked again on the next tab click or close.
                    pageController.Write("				if(verif()){");
                    // Do not propose to save again
                    pageController.Write("					blnDataChange=false;");
                    // Access into the tabs can be done
                    pageController.Write("					strClickButton='true';");
                    // Activate the save of the activity
                    pageController.Write("					strSaveActivity='true';");
                    // Keep opened the edit window
                    pageController.Write("					document.getElementById('FORM_SAVE').CLOSE.value='';");

                    // Specify the category we want to show
                    pageController.Write("					document.getElementById('FORM_SAVE').TAB_DISPLAY.value=strCategory;");

                    // Submit the form
                    pageController.Write("					document.getElementById('FORM_SAVE').submit();");
                    pageController.Write("				}");


                    // We want to close the window
                    pageController.Write("			}else{");
                    // Closing saves through the same FORM_SAVE submit, but CLOSE is set to 'Y' so
                    // the server closes the window after saving.
                    pageController.Write("				if(verif()){");
                    // Do not propose to save again
                    pageController.Write("					blnDataChange=false;");
                    // Access out of the tabs can be done
                    pageController.Write("					strClickButton='false';");
                    // Activate the save of the activity
                    pageController.Write("					strSaveActivity='false';");
                    // Close the edit window
                    pageController.Write("					document.getElementById('FORM_SAVE').CLOSE.value='Y';");

                    // Submit the form
                    pageController.Write("					document.getElementById('FORM_SAVE').submit();");
                    pageController.Write("				}");
                    pageController.Write("			}");
                    // The user declined to save. Switching tabs goes through FORM_REFRESH, so the
                    // pending changes are discarded and not posted.
                    pageController.Write("		}else{");


                    // We want to slide to an other tab 
                    pageController.Write("			if (!blnCloseWindow){");
                    // Do not propose to save again
                    pageController.Write("				blnDataChange=false;");
                    // Access out of the tabs can be done
                    pageController.Write("				document.getElementById('FORM_REFRESH').QUERY.value=strCategory;");

                    // Submit the form
                    pageController.Write("				document.getElementById('FORM_REFRESH').submit();");
                    pageController.Write("			}");


                    // We want to close the window
                    pageController.Write("			else{");
                    // Access out of the tabs can be done
                    pageController.Write("				strClickButton='false';");
                    pageController.Write("              strSaveActivity='false';");

                    pageController.Write("              window.close();");
                    pageController.Write("			}");

                    // If we are in a participant dynamic creation, we close the window and reload the create form
                    if (!string.IsNullOrEmpty(strParticipant))
                    {
                        // This is emitted inside the declined-save branch and runs after both the
                        // tab and the close paths. It is only written when PARTICIPANT_NAME was
                        // passed, so the opener can cancel its pending participant update.
                        pageController.Write("      window.opener.cancelActivityParticipantUpdate('true');");
                    }

                    pageController.Write("		}");
                    // There are no unsaved changes, so tabs are switched or the window is closed
                    // without any prompt.
                    pageController.Write("	}else{");

                    // We want to slide to an other tab 
                    pageController.Write("		if (!blnCloseWindow){");
                    // Do not propose to save again
                    pageController.Write("			blnDataChange=false;");
                    // Access out of the tabs can be done
                    pageController.Write("			document.getElementById('FORM_REFRESH').QUERY.value=strCategory;");

                    // Submit the form
                    pageController.Write("			document.getElementById('FORM_REFRESH').submit();");
                    pageController.Write("		}else{");
                    // Do not propose to save again
                    pageController.Write("			blnDataChange=false;");
                    // Both flags are cleared before closing so no further save is triggered from
                    // the window.
                    pageController.Write("          strClickButton='false';strSaveActivity='false';");
                    pageController.Write("			window.close();");
                    pageController.Write("		}");

                    pageController.Write("	}");
                    pageController.Write("}");
                }
                // In the add modes the script block holds only the blnDataChange declaration.
                pageController.Write("</" + "script>");

                // Close the tag
                pageController.Write("</" + "head>");
                // The onload handler is added only in EDIT and ADDINFO modes. It always calls
                // init(), and also puts focus on the NAME field unless the process is read-only
                // and its status is ACTIVE. In that case the form is not meant to be edited, so
                // focus is left alone. This reads the first row of the process query, so the
                // process must exist.
                pageController.Write("<" + "body id=\"DialogWithHeaderTabs\" class=\"AdminDialogPage ProcessWorkflowDialogPage DialogWithHeaderBodyFooter\" onbeforeunload=\"updateWfCanvasFlash();\"" + ((pageMode == "EDIT") || (pageMode == "ADDINFO") ? " onload=\"init()" + (manager.IsProcessReadOnly(intProcessId) && DataAccess.GetStringFieldValue(manager.GetProcess(intProcessId, new string[] { "ID_PROCESS_STATUS" }, false).Tables[0].Rows[0], "ID_PROCESS_STATUS").Equals("ACTIVE") ? string.Empty : ";document.getElementById('FORM_SAVE').NAME.focus();") + "\"" : string.Empty) + ">");

                // Hidden form to refresh the main page : this form is used since the YUI drag and drop has to be reinitialized
                pageController.Write("<" + "form style=\"margin:0px;\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">");

                // The current page
                pageController.RegisterHiddenField("QUERY", strNavigate);
                // ID_PROCESS and ID_ACTIVITY are posted back so the refresh reloads the same
                // activity. They are -1 when the request did not supply them.
                pageController.RegisterHiddenField("ID_PROCESS", intProcessId);
                pageController.RegisterHiddenField("ID_ACTIVITY", intActivityId);

                // Empty parameters to avoid you can navigate from an object in an other object
                pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));
                pageController.RegisterHiddenField("ACTIVITY_ICON_SIZE", pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", string.Empty));
                // VIEW is read without a default value, unlike the neighbouring parameters.
                pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW"));

                // Keep parent page
                pageController.RegisterHiddenField("PARENT_PAGE", intParentPage);
                pageController.RegisterHiddenField("PARENT2_PAGE", intParentPage2);

                // End the form
                pageController.Write("</" + "form>");

                // Case we edit the information
                if (pageMode != "ADD")
                {
                    // Create the table
                    pageController.Write("<" + "table class=\"HeaderWithTabs\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<" + "tr class=\"Row\">");
                    pageController.Write("<" + "td class=\"CellTabs\">");

                    // Create the table of tabs
                    pageController.Write("<" + "table class=\"TableTabs\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<" + "tr class=\"Row\">");
                    pageController.Write("<" + "td class=\"CellTab\" style=\"padding-top:1px\">");
                    pageController.Write("<" + "ul class=\"Tab\" id='Tab'>");

                    // General information
                    pageController.Write("<" + "li " + ((strNavigate == "PROCESS_WORKFLOW_FORM") ? "class=\"selected\"" : "") + ">" + "<" + "a class=\"" + ((pageMode != "ADDINFO") ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuGeneralInformation") + "<" + "/a></li>", false);

                    // It's an activity which can contain other processes
                    if (!pageMode.Substring(0, 3).Equals("ADD") &&
                        (strPath.Equals("APPLICATION") || strPath.Equals("SUBFLOW")))
                    {
                        // Parameters
                        pageController.Write("<" + "li " + ((strNavigate == "PROCESS_WORKFLOW_FORM_PARAM") ? "class=\"selected\"" : "") + ">" + "<" + "a class=\"" + ((pageMode != "ADDINFO") ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM_PARAM',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuParameters") + "<" + "/a></li>", false);
                    }
                    else
                    {
                        // Activity types other than APPLICATION and SUBFLOW carry no parameters,
                        // so the tab is shown but cannot be clicked.
                        pageController.Write("<" + "li " + ((strNavigate == "PROCESS_WORKFLOW_FORM_PARAM") ? "class=\"selected\"" : "") + ">" + "<" + "a class=\"DisabledLink\">" + pageController.GetLabel("ProcessWorkflowFormMenuParameters") + "<" + "/a></li>", false);
                    }

                    // Next actions
                    pageController.Write("<" + "li " + ((strNavigate == "PROCESS_WORKFLOW_FORM_TRANSITION") ? "class=\"selected\"" : "") + ">" + "<" + "a class=\"" + ((pageMode != "ADDINFO") ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM_TRANSITION',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuNextActions") + "<" + "/a></li>", false);

                    // Notifications
                    pageController.Write("<" + "li " + ((strNavigate == "PROCESS_WORKFLOW_FORM_NOTIFY") ? "class=\"selected\"" : "") + ">" + "<" + "a class=\"" + ((pageMode != "ADDINFO") ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM_NOTIFY',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuNotifications") + "<" + "/a></li>", false);

                    // Close the list
                    pageController.Write("<" + "/ul>");

                    pageController.Write("<" + "/td>");
                    pageController.Write("<" + "/tr>");
                    pageController.Write("<" + "/table>");

                    pageController.Write("<" + "/td>");
                    pageController.Write("<" + "/tr>");
                    pageController.Write("<" + "/table>");
                }
            }
            finally
            {
                // Only the local reference is dropped here. The manager is not closed or disposed
                // explicitly.
                manager = null;
            }
        }


        #endregion
    }
}
