/*
 * Serves the administration dialog that creates, edits, deletes and reorders the parameters of one
 * workflow activity, with all request handling and HTML/JavaScript output in one method. A post
 * with DELETE=Y removes the row and closes the dialog. A post with SAVE_PARAM=Y rewrites the row
 * in a transaction and checks it against the linked application parameter. Every request that does
 * not return early then reloads the parameter, from the database or from the posted fields when
 * CHANGE_DATA=Y, and renders the form. The emitted scripts post that form back to this same query
 * when the user saves, deletes, browses, navigates, or changes a data type or name.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using Selnotec.My.Collections;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;
using System.Collections.Generic;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowPages
    {
        /// <summary>
        /// Handles every request of the parameter edit dialog. pageController supplies the HTTP
        /// parameters, labels, database settings, user identity and output writer. Each failure
        /// writes an error message and returns, leaving the rest of the page unrendered. Local
        /// flags such as bSave and bIsApplicationParameter are reassigned between phases, so their
        /// meaning depends on where they are read.
        /// </summary>
        public static void ShowFormParamEdit(PageController pageController)
        {
            #region initialize variables

            // Stays 0 unless the activity type is SUBFLOW. It is then set to the sub-process
            // identifier, which is used as the ID_PROCESS filter for relevant data and passed to
            // the neighbour lookup.
            int iIdSubProcess = 0;
            int iIdApplication;
            int iNbOptionalParam;

            string sApplicationName;

            // Direction and data type of the parameter being shown. They come from the sub-process
            // or application definition when one matches, otherwise from the stored row or the
            // posted form. They drive the client script, the macro filtering and the preselected
            // options.
            string sDirection = null;
            string sCurrentParamDataType = null;

            // sParamNameToUse identifies the parameter being edited and becomes the PARAM_NAME
            // hidden field. sParamNameOld is the text placed in the editable name box. sNextParam
            // and sPreviousParam feed the navigation arrows.
            string sParamName = null;
            string sParamNameOld = null;
            string sParamNameToUse = null;
            string sNextParam = null;
            string sPreviousParam = null;

            // Filled only during a save, from the application parameter whose name equals the
            // posted one. The mapping check compares the new row against them.
            string sDirectionApplicationParam = null;
            string sDataTypeApplicationParam = null;

            string sValueText;
            string sTargetType = null, outActivityId = null, sMacroTarget;

            // Set during a save when the posted name matches an application parameter. It is reset
            // further down and reused to mean that a definition imposes the direction and data
            // type.
            bool bIsApplicationParameter = false;

            bool bIsSubProcess;

            // Decide which of the three value-source radios (text, macro, data) is rendered as
            // checked.
            bool bMappedValueContent = false;

            bool bMappedReldata = false;

            bool bIsMacro;

            Selnotec.My.Data.FilterCriteriaCollection filters;

            StringBuilder sb = null;

            DataSet dsApplications = null;
            DataSet dsAppParam = null;
            DataSet dsActivityParam = null;

            #endregion

            // Both identifiers fall back to -1 when absent. No record is expected to match -1, so
            // a missing identifier surfaces as a failed lookup further down.
            int iProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int iActivityId = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            string sDataTypeToUse = pageController.GetHttpParameter("DATATYPE", string.Empty);
            // Each flag is true only for the exact string "Y"; any other value, including a
            // missing one, counts as false.
            bool bSave = pageController.GetHttpParameter("SAVE_PARAM", "N") == "Y";
            bool bDelete = pageController.GetHttpParameter("DELETE", "N") == "Y";
            bool bRequired = pageController.GetHttpParameter("REQUIRED", "N") == "Y";
            // Set to Y by the client scripts switchReldata and switchAppParameter, which also
            // clear SAVE_PARAM. Such a post therefore only re-renders the form from the posted
            // values and never writes to the database.
            bool bChangeDataType = pageController.GetHttpParameter("CHANGE_DATA", "N") == "Y";

            // PARAM_NAME is the hidden copy of the name the form was loaded with and serves as the
            // key of the stored row. PARAM is the name box, which the user may have edited.
            string sParamNameToUseOri = pageController.GetHttpParameter("PARAM_NAME", string.Empty, true);
            string sParamNameToUseParam = pageController.GetHttpParameter("PARAM", string.Empty, true);
            string sMappedTo = pageController.GetHttpParameter("MAPTO", string.Empty);
            string sDirectionToUse = pageController.GetHttpParameter("DIRECTION", string.Empty);
            // ID_RELDATA is posted by the "receive into" data select. ID_RELDATA_DEFAULT is posted
            // by the "send the value of" data select. Either is -1 when not supplied.
            int iMappedIdReldata = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
            int iMappedReldataDefault = pageController.GetInt32HttpParameter("ID_RELDATA_DEFAULT", -1);
            // The text box and the macro select are both named VALUE_TEXT. Browsers do not submit
            // disabled controls, so this holds whichever of the two was enabled.
            string sValueTextToUse = pageController.GetHttpParameter("VALUE_TEXT", string.Empty);
            string sDataTypeToUseParam = pageController.GetHttpParameter("ID_DATATYPE", string.Empty);
            string sFilteredMode = pageController.GetHttpParameter("FILTERED_MODE", string.Empty);
            string sClose = pageController.GetHttpParameter("CLOSE", "N");
            // Value of the EXPRESSION radio group (JS or VBS). It is stored as PARAM_LANG only
            // under the conditions checked during save.
            string sParamLang = pageController.GetHttpParameter("EXPRESSION", string.Empty);
            string viewParam = pageController.GetHttpParameter("VIEW", string.Empty);

            // Each character maps to itself. The list is passed to Helper.EncodeName, together
            // with the ANSI-only setting, when the posted name is normalised.
            KeyedList special_characters = new KeyedList() {
                { ".", "." }, { "/", "/" }, { "@", "@" }, { "[", "[" }, { "]", "]" }, { "=", "=" }, { " ", " "}
            };

            // Instanciation of managers.
            ProcessWorkflowsManager procwfMgr = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Only processes for which IsSubflow is true offer the PARENT macro group in the macro
            // select.
            bool bIsSubflowProcess = procwfMgr.IsSubflow(iProcessId);

           // On a CHANGE_DATA resubmission the original PARAM_NAME is kept unchanged, so the
           // record lookups use the stored name while the typed text is only redisplayed.
           // Otherwise an empty PARAM stays empty and any other value is encoded. Example:
           // CHANGE_DATA=Y, PARAM_NAME "Amount" and box "Amount2" give "Amount".
           string sPostedParamName = bChangeDataType ? (sParamNameToUseOri)
                                                     : string.IsNullOrEmpty(sParamNameToUseParam) ? string.Empty
                                                                                                  : Helper.EncodeName(sParamNameToUseParam, false, special_characters, pageController.AdministrationRestrictNamesToAnsi);

            // The delete branch runs before the save branch. The FORM_SAVE post sent by
            // deleteParam also carries SAVE_PARAM=Y, and that value is never reached. The row is
            // matched by the original name, not by the edited one.
            if (bDelete)
            {
                filters = new Selnotec.My.Data.FilterCriteriaCollection();
                filters.Add(new Selnotec.My.Data.FilterCriteria("ID_PROCESS", iProcessId, 0));
                filters.Add(new Selnotec.My.Data.FilterCriteria("ID_ACTIVITY", iActivityId, 0));
                filters.Add(new Selnotec.My.Data.FilterCriteria("PARAM", sParamNameToUseOri, 0));
                procwfMgr.DeleteActivityParameter(filters, pageController.CurrentUserIdentity);
                // Asks the parent designer page to refresh its parameter list. No dialog HTML is
                // rendered for a delete request.
                pageController.Write("<script type=\"text/javascript\"> window.parent.$WFD_PARAMETER_DOC.refreshPage();</script>");
                // Replaces the dialog's close callback with an empty function before closing it,
                // guarded in case the parent holds no dialog reference.
                pageController.Write("<script type=\"text/javascript\"> if(parent.$WFD_PARAMETER_EDIT != null) {  parent.$WFD_PARAMETER_EDIT.dialog({ close : function(){ }}); parent.$WFD_PARAMETER_EDIT.dialog('close'); } </script>");
                return;
            }

            // Placeholder text shown in the disabled value box. The client scripts compare against
            // it so that it is cleared before submit and never saved as a real value.
            string sDefaultInit = pageController.GetLabel("ProcessWorkflowActivityParamFormEditFillOutTextValue");

            try
            {
                // These process-and-activity filters are kept in the shared variable and reused
                // unchanged by GetActivityApplication below, so no filter may be reassigned
                // between here and there.
                filters = new Selnotec.My.Data.FilterCriteriaCollection();
                filters.Add(new Selnotec.My.Data.FilterCriteria("ID_PROCESS", iProcessId, 0));
                filters.Add(new Selnotec.My.Data.FilterCriteria("ID_ACTIVITY", iActivityId, 0));
                dsApplications = procwfMgr.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY_TYPE" }, null, filters, false);
                // Rows[0] throws when the activity does not exist; the catch below reports that as
                // an unexpected error.
                bIsSubProcess = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsApplications.Tables["WFACTIVITY"].Rows[0], "ID_ACTIVITY_TYPE", string.Empty) == "SUBFLOW";
                dsApplications.Dispose();

            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                 ex);
                if (dsApplications != null)
                    dsApplications.Dispose();
                return;
            }

            try
            {
                // A SUBFLOW activity must resolve to a sub-process. A result of -1 stops the
                // request, because the relevant-data lookups filter on that identifier.
                if (bIsSubProcess)
                {
                    ProcessDefinitionsManager procdefMgr = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                    iIdSubProcess = procdefMgr.GetSubProcessActivityProcessIdentifier(iProcessId, iActivityId);
                    if (iIdSubProcess == -1)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"),
                                                         pageController.GetLabel("ProcessWorkflowSubProcessNotFound"));
                        return;
                    }
                }


                // The activity name becomes the prefix of the dialog title, for example "Approve -
                // Edit parameter".
                sTargetType = procwfMgr.GetActivityName(iProcessId, iActivityId);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                 ex);
                return;
            }

            // Macro datasets keyed by group name (SYSTEM, PROCESS, USER and so on). The groups are
            // read by those keys when the macro select is built, and a null result disables macro
            // detection.
            Dictionary<string, DataSet> listOfMacros = new MacroDefinitionsManager(pageController.Settings).GetMacroDataSet(pageController.CurrentUserIdentity.Language, null);


            try
            {
                // Reads the application linked to the activity with the filters built above. With
                // no linked application the name becomes empty, the identifier -1 and the optional
                // count 0.
                dsActivityParam = procwfMgr.GetActivityApplication(new string[] { "NAME", "ID_APPLICATION", "NB_OPTIONAL_PARAM" }, filters);

                if (dsActivityParam.Tables["WFACTIVITY_WFAPPLICATION"].Rows.Count > 0)
                {
                    sApplicationName = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_WFAPPLICATION"].Rows[0], "NAME", string.Empty);
                    iIdApplication = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dsActivityParam.Tables["WFACTIVITY_WFAPPLICATION"].Rows[0], "ID_APPLICATION", -1);
                    iNbOptionalParam = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dsActivityParam.Tables["WFACTIVITY_WFAPPLICATION"].Rows[0], "NB_OPTIONAL_PARAM", 0);
                }
                else
                {
                    sApplicationName = string.Empty;
                    iIdApplication = -1;
                    iNbOptionalParam = 0;
                }
                dsActivityParam.Dispose();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                 ex);
                if (dsActivityParam != null)
                    dsActivityParam.Dispose();
                return;
            }

            // The comparison upper-cases the name first, so any casing of EFORMASPX matches. The
            // flag also adds a ", false" argument to the client-side XML name validation.
            bool bIsSubFlowApplication = sApplicationName.ToUpperInvariant() == "EFORMASPX";
            // The Browse button and the showFieldSelect body are emitted only for that application
            // or when the application declares optional parameters.
            bool bCanUseParametersBrowser = bIsSubFlowApplication || iNbOptionalParam > 0;
            // Validation of the form.
            if (bSave)
            {
                // The save runs in one transaction. Any failure, duplicate or invalid mapping
                // rolls back, which also restores the row deleted first.
                try
                {
                    procwfMgr.BeginTransaction();

                    filters = new Selnotec.My.Data.FilterCriteriaCollection();
                    filters.Add(new Selnotec.My.Data.FilterCriteria("ID_PROCESS", iProcessId, 0));
                    filters.Add(new Selnotec.My.Data.FilterCriteria("ID_ACTIVITY", iActivityId, 0));
                    filters.Add(new Selnotec.My.Data.FilterCriteria("PARAM", sParamNameToUseOri, 0));
                    // Deleting the row stored under the original name comes first. Keeping or
                    // renaming a parameter then does not collide with itself in the uniqueness
                    // check that follows.
                    procwfMgr.DeleteActivityParameter(filters, pageController.CurrentUserIdentity);

                    // After the delete, a match can only be a different parameter already using
                    // the posted name. That case goes to the not-unique error in the else branch.
                    if (!procwfMgr.ParamAlreadyExists(sPostedParamName, iActivityId, iProcessId))
                    {
                        // Without a linked application (-1) there is no definition to check
                        // against, and the row is saved without mapping validation.
                        if (iIdApplication != -1)
                        {
                            filters = new Selnotec.My.Data.FilterCriteriaCollection();
                            filters.Add(new Selnotec.My.Data.FilterCriteria("ID_APPLICATION", iIdApplication, 0));
                            filters.Add(new Selnotec.My.Data.FilterCriteria("NAME", sPostedParamName, 0));
                            dsAppParam = procwfMgr.GetApplicationParam(new string[] { "NAME", "DIRECTION", "ID_DATATYPE" }, filters);
                            if (dsAppParam.Tables["WFAPPLICATION_PARAM"].Rows.Count > 0)
                            {
                                bIsApplicationParameter = true;
                                sDirectionApplicationParam = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsAppParam.Tables["WFAPPLICATION_PARAM"].Rows[0], "DIRECTION", string.Empty);
                                sDataTypeApplicationParam = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsAppParam.Tables["WFAPPLICATION_PARAM"].Rows[0], "ID_DATATYPE", string.Empty);
                            }
                            dsAppParam.Dispose();
                        }
                        filters = new Selnotec.My.Data.FilterCriteriaCollection();
                        filters.Add(new Selnotec.My.Data.FilterCriteria("ID_PROCESS", iProcessId, 0));
                        filters.Add(new Selnotec.My.Data.FilterCriteria("ID_ACTIVITY", iActivityId, 0));
                        filters.Add(new Selnotec.My.Data.FilterCriteria("PARAM", sParamNameToUseOri, 0));
                        // Filters on the original name; the returned dataset supplies a
                        // WFACTIVITY_PARAM table whose schema the new row is created from.
                        dsActivityParam = procwfMgr.GetProcessActivityParam(null, filters);
                        DataRow drActivityParamRow = dsActivityParam.Tables["WFACTIVITY_PARAM"].NewRow();
                        drActivityParamRow["ID_PROCESS"] = iProcessId;
                        drActivityParamRow["ID_ACTIVITY"] = iActivityId;
                        drActivityParamRow["PARAM"] = sPostedParamName;
                        // The direction is derived from which selects were filled. With an output
                        // data and an input data it is INOUT. With an output data and text or
                        // macro it is INOUT with VALUE_TEXT. With an output data alone it is OUT.
                        // With no output data it is IN, mapped either to the input data or to
                        // text.
                        if (iMappedIdReldata != -1)
                        {
                            drActivityParamRow["ID_RELDATA"] = iMappedIdReldata;
                            drActivityParamRow["MAPTO"] = "RELDATA";
                            if (iMappedReldataDefault != -1)
                            {
                                drActivityParamRow["DIRECTION"] = "INOUT";
                                // When both selects point to the same data, ID_RELDATA_DEFAULT is
                                // left null. Example: ID_RELDATA=12 and ID_RELDATA_DEFAULT=12
                                // store INOUT, RELDATA, 12 and a null default. The display switch
                                // below reads that shape back as a data mapping.
                                if (iMappedIdReldata != iMappedReldataDefault)
                                {
                                    drActivityParamRow["ID_RELDATA_DEFAULT"] = iMappedReldataDefault;
                                }
                            }
                            else if (sMappedTo == "TEXT" || sMappedTo == "MACRO")
                            {
                                drActivityParamRow["DIRECTION"] = "INOUT";
                                // An empty text is stored as null rather than as an empty string;
                                // the same rule applies in the IN branch.
                                drActivityParamRow["VALUE_TEXT"] = string.IsNullOrEmpty(sValueTextToUse) ? null : sValueTextToUse;

                            }
                            else
                            {
                                drActivityParamRow["DIRECTION"] = "OUT";
                            }
                        }
                        else
                        {
                            // Without an output data the parameter only sends a value. The input
                            // data is then stored in ID_RELDATA, not in ID_RELDATA_DEFAULT, which
                            // is why the IN display case tests ID_RELDATA.
                            drActivityParamRow["DIRECTION"] = "IN";
                            if (iMappedReldataDefault != -1)
                            {
                                drActivityParamRow["ID_RELDATA"] = iMappedReldataDefault;
                                drActivityParamRow["MAPTO"] = "RELDATA";
                            }
                            else
                            {
                                drActivityParamRow["VALUE_TEXT"] = string.IsNullOrEmpty(sValueTextToUse) ? null : sValueTextToUse;
                                drActivityParamRow["MAPTO"] = "TEXT";
                            }
                        }
                        // A scripting language is kept only for JS or VBS, a direction other than
                        // OUT, and an actual input (an input data or a non-empty text). Example:
                        // VBS with only an output data stores DBNull.
                        if ((sParamLang == "JS" || sParamLang == "VBS") && Convert.ToString(drActivityParamRow["DIRECTION"]) != "OUT" && 
                            (iMappedReldataDefault != -1 || !string.IsNullOrEmpty(sValueTextToUse)))
                        {
                            drActivityParamRow["PARAM_LANG"] = sParamLang;
                        }
                        else
                        {
                            drActivityParamRow["PARAM_LANG"] = DBNull.Value;
                        }
                        dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows.Add(drActivityParamRow);
                        // The row is written before it is validated. An invalid mapping is undone
                        // by the rollback below, not by skipping this update.
                        procwfMgr.UpdateActivityParameter(dsActivityParam, pageController.CurrentUserIdentity);

                        if (bIsApplicationParameter)
                        {
                            // The derived direction must equal the definition's direction exactly.
                            // Example: definition IN with both selects filled (INOUT) fails here.
                            bool bValidMapping = drActivityParamRow["DIRECTION"].ToString() == sDirectionApplicationParam;

                            if (bValidMapping)
                            {
                                // A null VALUE_TEXT reads as an empty string through
                                // DBNull.ToString(), so rows without text skip the value checks.
                                if (!string.IsNullOrEmpty(drActivityParamRow["VALUE_TEXT"].ToString()))
                                {
                                    string macro = drActivityParamRow["VALUE_TEXT"].ToString();
                                    // TryGetMacro reports whether the text is a known macro for
                                    // the user's language. Its first out value is compared with
                                    // data type names below.
                                    if (macro != null && listOfMacros != null)
                                        bIsMacro = new MacroDefinitionsManager(pageController.Settings).TryGetMacro(macro, pageController.CurrentUserIdentity.Language, out outActivityId, out sMacroTarget);
                                    else
                                        bIsMacro = false;
                                    if (bIsMacro)
                                    {
                                        // A macro is accepted when its type equals the
                                        // definition's type, or when a TEXT parameter receives a
                                        // NUMERIC or DATETIME macro. Example: definition NUMERIC
                                        // with a TEXT macro fails.
                                        bValidMapping = (sDataTypeApplicationParam == outActivityId) || (sDataTypeApplicationParam == "TEXT" && (outActivityId == "NUMERIC" || outActivityId == "DATETIME"));
                                    }
                                    else
                                    {
                                        // A literal text is checked against the definition's type.
                                        // TEXT accepts anything, NUMERIC and DATETIME must parse,
                                        // and any other type, such as FILE, rejects a literal.
                                        switch (sDataTypeApplicationParam)
                                        {
                                            case "TEXT":
                                                bValidMapping = true;
                                                break;
                                            case "NUMERIC":
                                                bValidMapping = Helper.IsNumeric(drActivityParamRow["VALUE_TEXT"]);
                                                break;
                                            case "DATETIME":
                                                bValidMapping = Helper.IsDateTime(drActivityParamRow["VALUE_TEXT"]);
                                                break;
                                            default:
                                                bValidMapping = false;
                                                break;
                                        }
                                    }
                                }
                                // When the row is mapped to data, GetReldata receives ID_RELDATA
                                // and the default identifier (-1 when null). Every returned row
                                // must then have the definition's data type.
                                if (bValidMapping && (drActivityParamRow["ID_RELDATA"] != DBNull.Value && Convert.ToInt32(drActivityParamRow["ID_RELDATA"]) != -1))
                                {
                                    DataSet reldata = procwfMgr.GetReldata(Convert.ToInt32(drActivityParamRow["ID_RELDATA"]), (drActivityParamRow["ID_RELDATA_DEFAULT"] != DBNull.Value) ? Convert.ToInt32(drActivityParamRow["ID_RELDATA_DEFAULT"]) : -1);
                                    DataView dvReldata = reldata.Tables["WFRELDATA"].DefaultView;
                                    // The filter keeps only rows whose data type differs from the
                                    // definition's, so a count of zero means every mapped data
                                    // matches.
                                    dvReldata.RowFilter = "ID_DATATYPE<>'" + sDataTypeApplicationParam + "'";
                                    bValidMapping = dvReldata.Count == 0;
                                    dvReldata.Dispose();
                                    reldata.Dispose();
                                }
                            }
                            // Rolls back both the delete and the new row, and shows the
                            // incorrect-properties error instead of the form.
                            if (!bValidMapping)
                            {
                                procwfMgr.RollBackTransaction();
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorProcessWorkflowIncorrectParameterProperties"),
                                                                  pageController.GetLabel("ErrorProcessWorkflowIncorrectParameterPropertiesDescription"));
                                if (dsActivityParam != null)
                                    dsActivityParam.Dispose();
                                return;
                            }
                        }
                        // After the commit the parent list is refreshed. With CLOSE=Y (Save and
                        // Close) the dialog is destroyed and nothing more is written; otherwise
                        // the form is re-rendered for the saved parameter.
                        procwfMgr.CommitTransaction();


                        pageController.Write("<script type=\"text/javascript\"> window.parent.$WFD_PARAMETER_DOC.refreshPage(); </script>");
                        if (sClose == "Y")
                        {
                            pageController.Write("<script type=\"text/javascript\">  parent.$WFD_PARAMETER_EDIT.dialog('destroy'); </script>");
                            return;
                        }
                    }
                    else
                    {
                        // Rolls back the delete of the original row and reports the duplicate
                        // name.
                        procwfMgr.RollBackTransaction();
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                                                         pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueName")));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the save rolls back, so a half-written parameter is not
                    // kept.
                    procwfMgr.RollBackTransaction();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                     pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                     ex);
                    return;
                }
            }

            // A required parameter takes its name, direction and data type from the sub-process
            // relevant data that has a direction, or from the activity's application parameter.
            // With no matching row those values stay null.
            if (bRequired)
            {
                try
                {
                    if (bIsSubProcess)
                    {
                        filters = new Selnotec.My.Data.FilterCriteriaCollection();
                        filters.Add(new Selnotec.My.Data.FilterCriteria("ID_PROCESS", iIdSubProcess, 0));
                        filters.Add(new Selnotec.My.Data.FilterCriteria("DIRECTION", Selnotec.My.Data.ComparisonOperators.IsNotNull));
                        filters.Add(new Selnotec.My.Data.FilterCriteria("NAME", sPostedParamName, 0));
                        dsActivityParam = procwfMgr.GetSubProcessRelevantData(new string[] { "NAME", "ID_DATATYPE", "DIRECTION" }, filters);
                    }
                    else
                    {
                        dsActivityParam = procwfMgr.GetProcessActivityApplicationParam(iProcessId, iActivityId, sPostedParamName);
                    }
                    // Tables[0] is used because the two calls return differently named tables.
                    if (dsActivityParam.Tables[0].Rows.Count > 0)
                    {
                        sParamNameToUse = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables[0].Rows[0], "NAME", string.Empty);
                        sDirection = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables[0].Rows[0], "DIRECTION", string.Empty);
                        sCurrentParamDataType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables[0].Rows[0], "ID_DATATYPE", string.Empty);
                    }
                    dsActivityParam.Dispose();
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                     pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                     ex);
                    if (dsActivityParam != null)
                        dsActivityParam.Dispose();
                    return;
                }
            }

            // Reset, because the save branch may have set it for a different purpose. From here on
            // it means the direction and type are fixed by a definition.
            bIsApplicationParameter = false;

            if (bRequired)
            {
                // Required parameters always come from a definition, so no application lookup is
                // needed.
                bIsApplicationParameter = true;
            }
            else
            {
                if (iIdApplication != -1)
                {
                    try
                    {
                        // Get the parameter of the application.

                        filters = new Selnotec.My.Data.FilterCriteriaCollection();
                        filters.Add(new Selnotec.My.Data.FilterCriteria("ID_APPLICATION", iIdApplication, 0));
                        // An empty posted name is replaced with a single space, so the NAME filter
                        // always receives a non-empty value.
                        filters.Add(new Selnotec.My.Data.FilterCriteria("NAME", (string.IsNullOrEmpty(sPostedParamName) ? " " : sPostedParamName), 0));
                        dsAppParam = procwfMgr.GetApplicationParam(new string[] { "NAME", "DIRECTION", "ID_DATATYPE" }, filters);
                        if (dsAppParam.Tables["WFAPPLICATION_PARAM"].Rows.Count > 0)
                        {
                            bIsApplicationParameter = true;
                            sDirection = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsAppParam.Tables["WFAPPLICATION_PARAM"].Rows[0], "DIRECTION", string.Empty);
                            sCurrentParamDataType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsAppParam.Tables["WFAPPLICATION_PARAM"].Rows[0], "ID_DATATYPE", string.Empty);
                        }
                        dsAppParam.Dispose();
                    }
                    catch (Exception ex)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                         pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                         ex);
                        return;
                    }
                }
            }

            try
            {
                // bSave is reused from here on to mean the parameter already exists. It selects
                // the Edit or Add title and controls the Delete and Add New buttons.
                dsActivityParam = procwfMgr.GetProcessActivityParam(iProcessId, iActivityId, sPostedParamName);
                bSave = dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows.Count > 0;

                // On a CHANGE_DATA resubmission the form keeps what the user had entered. Only
                // parameters without a definition take the posted direction and type. The text is
                // dropped when an input data is selected.
                if (bChangeDataType)
                {
                    sParamNameOld = sParamNameToUseParam;
                    sParamNameToUse = sParamNameToUseOri;
                    if (!bIsApplicationParameter)
                    {
                        sDirection = sDirectionToUse;
                        sCurrentParamDataType = sDataTypeToUseParam;
                    }

                    sValueText = iMappedReldataDefault != -1 ? string.Empty : sValueTextToUse;
                }
                else
                {
                    // Loads the stored row. Its PARAM_LANG replaces the posted EXPRESSION value,
                    // and the data type is read from the mapped data's ID_RELDATA_DATATYPE column.
                    if (dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows.Count > 0)
                    {
                        sParamNameToUse = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[0], "PARAM", string.Empty);
                        sParamNameOld = sParamNameToUse;
                        sParamLang = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[0], "PARAM_LANG", string.Empty);
                        if (!bIsApplicationParameter)
                        {
                            sDirection = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[0], "DIRECTION", string.Empty);
                            sCurrentParamDataType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[0], "ID_RELDATA_DATATYPE", string.Empty);
                        }
                        sValueText = Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[0], "VALUE_TEXT", string.Empty);
                        iMappedIdReldata = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[0], "ID_RELDATA", -1);
                        iMappedReldataDefault = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[0], "ID_RELDATA_DEFAULT", -1);
                    }
                    else
                    {
                        // A parameter not yet stored starts with no text and no data mappings.
                        sValueText = string.Empty;
                        iMappedIdReldata = -1;
                        iMappedReldataDefault = -1;
                    }
                }
                dsActivityParam.Dispose();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                 ex);
                return;
            }

            // A value text that TryGetMacro recognises is shown as a macro selection rather than
            // as literal text.
            if (sValueText != null && listOfMacros != null)
                bIsMacro = new MacroDefinitionsManager(pageController.Settings).TryGetMacro(sValueText, pageController.CurrentUserIdentity.Language, out outActivityId, out sMacroTarget);
            else
                bIsMacro = false;

            #region switch
            // Maps the stored shape back to the radios, mirroring the save rules. For IN, text
            // shows unless it is a macro, and ID_RELDATA shows as data. For INOUT, a default data
            // or a same-data row (ID_RELDATA set, no text) shows as data. OUT and an unknown
            // direction check nothing.
            switch (sDirection)
            {
                case "IN":
                    bMappedValueContent = !bIsMacro && !string.IsNullOrEmpty(sValueText);
                    bMappedReldata = iMappedIdReldata != -1;
                    break;
                case "INOUT":
                    bMappedValueContent = !bIsMacro && iMappedReldataDefault == -1 && !string.IsNullOrEmpty(sValueText);
                    bMappedReldata = (iMappedReldataDefault != -1) || ((iMappedIdReldata != -1) && string.IsNullOrEmpty(sValueText));
                    break;
                case "OUT":
                    bMappedValueContent = false;
                    bMappedReldata = false;
                    break;
                default:
                    break;
            }
            #endregion
            try
            {
                // Reads the ordered parameter list of the activity, or of the sub-process
                // definition, to find the neighbours of the current parameter. Example: with A, B,
                // C and current B, previous is A and next is C.
                dsActivityParam = procwfMgr.GetProcessActivityParam(iProcessId, iActivityId, iIdSubProcess, bRequired, bIsSubProcess);
                int i = 0;
                bool bAppParameterFound = true;

                // The flag stays true until the current name is found, which ends the loop. A new
                // parameter never matches, so both neighbours stay null and the navigation bar is
                // omitted.
                while (i < dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows.Count & bAppParameterFound)
                {
                    if (Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[i], "PARAM", string.Empty) == sParamNameToUse)
                    {
                        sPreviousParam = i > 0 ? Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[i - 1], "PARAM", string.Empty) : string.Empty;
                        sNextParam = i < dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows.Count - 1 ? Selnotec.My.Data.DataAccess.GetStringFieldValue(dsActivityParam.Tables["WFACTIVITY_PARAM"].Rows[i + 1], "PARAM", string.Empty) : string.Empty;
                        bAppParameterFound = false;
                    }
                    i = i + 1;
                }
                dsActivityParam.Dispose();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                 ex);
                return;
            }
            string htmlTitle;
            // The title says Edit for a stored or required parameter and Add otherwise.
            if (bSave | bRequired)
            {
                htmlTitle = sTargetType + " - " + pageController.GetLabel("ProcessWorkflowActivityParamFormEditTitleEditParameter");
            }
            else
            {
                htmlTitle = sTargetType + " - " + pageController.GetLabel("ProcessWorkflowActivityParamFormEditTitleAddParameter");
            }

            pageController.BuildHtmlHeader(htmlTitle, false, true, true, "HTML 5", false, true, true, "process.param.edit");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script type=\"text/javascript\">");
            // Label texts placed inside JavaScript string literals are first passed through
            // FormatUnicodeStringToHexa.
            pageController.Write("  var processWorkflowDesignTitleDialogError = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "';");
            pageController.Write("  var processWorkflowActivityParamFormEditDataMappingMismatchError = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditDataMappingMismatchError")) + "';");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            // Sets the parent dialog title and a no-op close callback. The parent can then reach
            // this frame through $WFD_PARAMETER_EDIT_DOC.
            pageController.Write("  window.parent.$WFD_PARAMETER_EDIT.dialog('option', 'title', \"" + HttpUtility.JavaScriptStringEncode(htmlTitle) + "\")");
            pageController.Write("  window.parent.$WFD_PARAMETER_EDIT.dialog({ close : function(){ }});");
            pageController.Write("  window.parent.$WFD_PARAMETER_EDIT_DOC = window;");
            // init runs on body load. It shows the server direction and the macro label. For
            // parameters with a definition it greys out and resets the input controls when the
            // direction is OUT, and the output select when it is IN.
            pageController.Write("function init() {");
            pageController.Write("	switchDirection('" + HttpUtility.JavaScriptStringEncode(sDirection) + "');");
            pageController.Write("	setMacroLabel(document.all.DEFAULT_VALUE_MACRO);");
            pageController.Write("	if (isApplicationParameter()[0]) {");
            // The server evaluates the direction test and writes a literal true or false into the
            // script.
            pageController.Write("		if (" + (sDirection == "OUT" ? "true" : "false") + ") {");
            pageController.Write("			document.all.IN_LABEL.style.color = 'gray';");
            pageController.Write("			document.all.MAPTO_TEXT.checked = false;");
            pageController.Write("			document.all.MAPTO_MACRO.checked = false;");
            pageController.Write("			document.all.MAPTO_RELDATA.checked = false;");
            pageController.Write("			document.all.DEFAULT_VALUE_TEXT.value = '" + Helper.ReplaceJs(sDefaultInit) + "';");
            pageController.Write("			document.all.ID_RELDATA_DEFAULT.selectedIndex = 0;");
            pageController.Write("			document.all.DEFAULT_VALUE_MACRO.selectedIndex = 0;");
            pageController.Write("			document.all.MAPTO_TEXT.disabled = true;");
            pageController.Write("			document.all.MAPTO_MACRO.disabled = true;");
            pageController.Write("			document.all.MAPTO_RELDATA.disabled = true;");
            pageController.Write("			document.all.DEFAULT_VALUE_TEXT.disabled = true;");
            pageController.Write("			document.all.ID_RELDATA_DEFAULT.disabled = true;");
            pageController.Write("			document.all.DEFAULT_VALUE_MACRO.disabled = true;");
            pageController.Write("		}");
            pageController.Write("		if (" + (sDirection == "IN" ? "true" : "false") + ") {");
            pageController.Write("			document.all.OUT_LABEL.style.color = 'gray';");
            pageController.Write("			document.all.ID_RELDATA.disabled = true;");
            pageController.Write("			document.all.ID_RELDATA.selectedIndex = 0;");
            pageController.Write("		}");
            pageController.Write("	}");
            if (!bRequired)
            {
                // The name box gets focus only when it is editable; required parameters render the
                // name as plain text.
                pageController.Write("document.getElementById('FORM_SAVE').PARAM.focus();");
            }
            pageController.Write("}");

            // isApplicationParameter returns [found, datatype, direction] for the upper-cased name
            // in the box. The lookup table is the array of definitions emitted by the server
            // below.
            pageController.Write("function isApplicationParameter() {");
            pageController.Write("	var strParamName = document.getElementById('FORM_SAVE').PARAM.value.toUpperCase();");
            // The definitions come from sub-process relevant data or from application parameters.
            // With neither, sb stays null, concatenates as an empty string and yields an empty
            // array, so the function always reports false.
            if (iIdApplication != -1 | bIsSubProcess)
            {
                try
                {
                    filters = new Selnotec.My.Data.FilterCriteriaCollection();
                    if (bIsSubProcess)
                    {
                        filters.Add(new Selnotec.My.Data.FilterCriteria("ID_PROCESS", iIdSubProcess, 0));
                        filters.Add(new Selnotec.My.Data.FilterCriteria("DIRECTION", Selnotec.My.Data.ComparisonOperators.IsNotNull));
                        dsActivityParam = procwfMgr.GetSubProcessRelevantData(new string[] { "NAME", "ID_DATATYPE", "DIRECTION" }, filters);
                    }
                    else
                    {
                        filters.Add(new Selnotec.My.Data.FilterCriteria("ID_APPLICATION", iIdApplication, 0));
                        dsActivityParam = procwfMgr.GetApplicationParam(new string[] { "NAME", "ID_DATATYPE", "DIRECTION" }, filters);
                    }
                    sb = new StringBuilder();
                    foreach (DataRow dr in dsActivityParam.Tables[0].Rows)
                    {
                        // Names are upper-cased on the server so that they compare equal to the
                        // client's toUpperCase value. Each entry is emitted as
                        // ['NAME','TYPE','DIR'].
                        sb.Append("['" + HttpUtility.JavaScriptStringEncode(Selnotec.My.Data.DataAccess.GetStringFieldValue(dr, "NAME", string.Empty).ToUpper()) + "','" + HttpUtility.JavaScriptStringEncode(Selnotec.My.Data.DataAccess.GetStringFieldValue(dr, "ID_DATATYPE", string.Empty)) + "','" + HttpUtility.JavaScriptStringEncode(Selnotec.My.Data.DataAccess.GetStringFieldValue(dr, "DIRECTION", string.Empty)) + "'],");
                    }
                    // Drops the trailing comma after the last entry, giving "new
                    // Array([...],[...])".
                    if (sb.Length > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    dsActivityParam.Dispose();
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                     pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                     ex);
                    return;
                }
            }
            pageController.Write("	var arrAppParam = new Array(" + sb + ")");
            pageController.Write("	for (var i=0; i<arrAppParam.length; i++) {");
            pageController.Write("		if (arrAppParam[i][0]==strParamName) {");
            pageController.Write("			return new Array(true,arrAppParam[i][1],arrAppParam[i][2]);");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("	return new Array(false,null,null);");
            pageController.Write("}");

            // verif is the onsubmit check of FORM_SAVE. It clears the placeholder, rejects an
            // empty or space-only name, and in required mode demands an input source and an output
            // data as the direction needs. It then type-checks literal text against the selected
            // output data.
            pageController.Write("function verif() {");
            pageController.Write("  if (!document.all.DEFAULT_VALUE_TEXT.disabled && document.all.DEFAULT_VALUE_TEXT.value=='" + Helper.ReplaceJs(sDefaultInit) + "') {");
            pageController.Write("	  document.all.DEFAULT_VALUE_TEXT.value='';");
            pageController.Write("  }");
            pageController.Write("  if(document.getElementById('FORM_SAVE').PARAM.value==''){");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditNameRequired")) + "\", ");
            pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("    );");
            pageController.Write("    document.getElementById('FORM_SAVE').PARAM.focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");
            // Counts leading spaces; reaching the end of the string means the name is only spaces.
            pageController.Write("  MyStr=document.getElementById('FORM_SAVE').PARAM.value;");
            pageController.Write("  i=0;");
            pageController.Write("  while (MyStr.charAt(i)==' '){ i++; }");
            pageController.Write("  if (i==MyStr.length){");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditNameNotValid")) + "\", ");
            pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("    );");
            pageController.Write("    document.getElementById('FORM_SAVE').PARAM.focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");
            if (bRequired)
            {
                // Needs a checked source: a macro or a data selection must not be the empty first
                // option.
                if (sDirection == "IN" || sDirection == "INOUT")
                {
                    pageController.Write("  if ((!$('#MAPTO_TEXT').get(0).checked && !$('#MAPTO_MACRO').get(0).checked && !$('#MAPTO_RELDATA').get(0).checked) || ($('#MAPTO_MACRO').get(0).checked && $('#DEFAULT_VALUE_MACRO').val()=='') || ($('#MAPTO_RELDATA').get(0).checked && $('#ID_RELDATA_DEFAULT').val()=='')) {");
                    pageController.Write("    alert( ");
                    pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditSendValueRequired")) + "\", ");
                    pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                    pageController.Write("    );");
                    pageController.Write("    return false;");
                    pageController.Write("  };");

                }
                // OUT and INOUT require parameters must name the process data that receives the
                // value.
                if (sDirection == "OUT" || sDirection == "INOUT")
                {
                    pageController.Write("  if ($('#INPUT_RELDATA').val()=='') {");
                    pageController.Write("    alert( ");
                    pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditDataRequired")) + "\", ");
                    pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                    pageController.Write("    );");
                    pageController.Write("    document.getElementById('FORM_SAVE').ID_RELDATA.focus();");
                    pageController.Write("    return false;");
                    pageController.Write("  };");
                }
            }
            // In required mode the server writes false, which disables this macro check for that
            // page.
            pageController.Write("  if (" + (bRequired ? "false" : "true") + " && (document.getElementById('FORM_SAVE').MAPTO.selectedIndex==1)) {");
            pageController.Write("	  if (document.all.INPUT_MACRO[document.all.INPUT_MACRO.selectedIndex].value=='') {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditMacroRequired")) + "\", ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("      );");
            pageController.Write("    	document.all.INPUT_MACRO.focus();");
            pageController.Write("    	return false;");
            pageController.Write("	  }");
            pageController.Write("  };");
            pageController.Write("  if (" + (bRequired ? "false" : "true") + " && (document.getElementById('FORM_SAVE').MAPTO.selectedIndex==2)) {");
            pageController.Write("	  if (document.all.INPUT_TEXT.value=='') {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditValueRequired")) + "\", ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("      );");
            pageController.Write("    	document.all.INPUT_TEXT.focus();");
            pageController.Write("    	return false;");
            pageController.Write("	  }");
            pageController.Write("  };");
            // Applies only when the text box is enabled and holds real text. Scripted values skip
            // the check when the expression box is enabled and checked. The type comes from the
            // datatype attribute of the selected output option, and FILE data cannot receive
            // literal text.
            pageController.Write("  if (!document.all.DEFAULT_VALUE_TEXT.disabled && document.all.DEFAULT_VALUE_TEXT.value!='" + Helper.ReplaceJs(sDefaultInit) + "') {");
            pageController.Write("  var sDatatype = document.all.INPUT_RELDATA.options[document.all.INPUT_RELDATA.selectedIndex].getAttribute('datatype');");
            pageController.Write("	  if ($('input#CHK_EXPRESSION').prop('disabled') || (!$('input#CHK_EXPRESSION').prop('disabled') && !$('input#CHK_EXPRESSION').prop('checked'))) {");
            pageController.Write("	    if (sDatatype=='NUMERIC') {");
            pageController.Write("        if(!jsCheckNumber(document.all.DEFAULT_VALUE_TEXT.value)){");
            pageController.Write("          alert( ");
            pageController.Write("            \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditValueMustBeNumeric")) + "\", ");
            pageController.Write("            \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("          );");
            pageController.Write("    	  	document.all.DEFAULT_VALUE_TEXT.focus();");
            pageController.Write("    		return false;");
            pageController.Write("  	  }");
            pageController.Write("	    } else if (sDatatype=='DATETIME') {");
            pageController.Write("  	  if (!jsCheckDate(document.all.DEFAULT_VALUE_TEXT.value)) {");
            pageController.Write("          alert( ");
            pageController.Write("            \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditIncorrectDateFormat")) + "\", ");
            pageController.Write("            \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("            );");
            pageController.Write("			  document.all.DEFAULT_VALUE_TEXT.focus();");
            pageController.Write("    		  return false;");
            pageController.Write("  	  }");
            pageController.Write("      } else if (sDatatype=='FILE') {");
            pageController.Write("        alert( ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditValueMustBeFileData")) + "\", ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("        );");
            pageController.Write("        return false;");
            pageController.Write("	    }");
            pageController.Write("	  }");
            pageController.Write("  }");
            pageController.Write("  return true;");
            pageController.Write("}");
            // switchReldata ignores parameters with a definition. If the chosen output data has a
            // different type than the hidden ID_DATATYPE, it locks the save buttons and resubmits
            // with CHANGE_DATA=Y, so the server re-renders the type-filtered macro list.
            pageController.Write("function switchReldata(obj) {");
            pageController.Write("	if (isApplicationParameter()[0]) return;");
            pageController.Write("	switchMapto();");
            pageController.Write("	if (obj.selectedIndex!=0) {");
            pageController.Write("		if (document.getElementById('FORM_SAVE').ID_DATATYPE.value!=obj.options[obj.selectedIndex].getAttribute('datatype')) {");
            pageController.Write("			document.getElementById('FORM_SAVE').AJOUTER.disabled=true;");
            pageController.Write("			document.getElementById('FORM_SAVE').EXIT.disabled=true;");
            pageController.Write("			document.getElementById('FORM_SAVE').ID_DATATYPE.value=obj.options[obj.selectedIndex].getAttribute('datatype');");
            pageController.Write("			document.getElementById('FORM_SAVE').CHANGE_DATA.value='Y';");
            pageController.Write("			document.getElementById('FORM_SAVE').SAVE_PARAM.value='';");
            pageController.Write("			document.getElementById('FORM_SAVE').submit();");
            pageController.Write("			return;");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("}");
            // switchMapto recomputes the direction client-side with the save rules. A source plus
            // output data gives INOUT, a source alone IN, output data alone OUT, and neither gives
            // undefined, shown as n/a.
            pageController.Write("function switchMapto() {");
            pageController.Write("	if (isApplicationParameter()[0]) return;");
            pageController.Write("	if (typeof(getSelectedMapto())!='undefined') {");
            pageController.Write("		if (document.getElementById('FORM_SAVE').ID_RELDATA.value=='') {");
            pageController.Write("			switchDirection('IN');");
            pageController.Write("		} else {");
            pageController.Write("			switchDirection('INOUT');");
            pageController.Write("		}");
            pageController.Write("	} else {");
            pageController.Write("		if (document.getElementById('FORM_SAVE').ID_RELDATA.value=='') {");
            pageController.Write("			switchDirection();");
            pageController.Write("		} else {");
            pageController.Write("			switchDirection('OUT');");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("}");
            // switchAppParameter always resubmits with CHANGE_DATA=Y. A name with a definition
            // takes that definition's type and direction; any other name clears the data type so
            // the server reloads an unconstrained form.
            pageController.Write("function switchAppParameter(sDatatype,sDirection) {");
            pageController.Write("	if (isApplicationParameter()[0]) {;");
            pageController.Write("		switchDirection(sDirection);");
            pageController.Write("		document.getElementById('FORM_SAVE').AJOUTER.disabled=true;");
            pageController.Write("		document.getElementById('FORM_SAVE').EXIT.disabled=true;");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_DATATYPE.value=sDatatype;");
            pageController.Write("		document.getElementById('FORM_SAVE').CHANGE_DATA.value='Y';");
            pageController.Write("		document.getElementById('FORM_SAVE').SAVE_PARAM.value='';");
            pageController.Write("		document.getElementById('FORM_SAVE').submit();");
            pageController.Write("	} else {");
            pageController.Write("		switchDirection();");
            pageController.Write("		document.getElementById('FORM_SAVE').AJOUTER.disabled=true;");
            pageController.Write("		document.getElementById('FORM_SAVE').EXIT.disabled=true;");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_DATATYPE.value='';");
            pageController.Write("		document.getElementById('FORM_SAVE').CHANGE_DATA.value='Y';");
            pageController.Write("		document.getElementById('FORM_SAVE').SAVE_PARAM.value='';");
            pageController.Write("		document.getElementById('FORM_SAVE').submit();");
            pageController.Write("	}");
            pageController.Write("}");

            // checkParam runs when the name changes. FILTERED_MODE records whether the previous
            // name matched a definition. A resubmit happens on entering a defined name, or on
            // leaving one; typing one free name after another does nothing.
            pageController.Write("function checkParam() {");
            pageController.Write("	var arrParam = isApplicationParameter();");
            pageController.Write("	var bParam = arrParam[0];");
            pageController.Write("	var sDatatype = arrParam[1];");
            pageController.Write("	var sDirection = arrParam[2];");
            pageController.Write("	if (isApplicationParameter()[0]) {");
            pageController.Write("		document.getElementById('FORM_SAVE').FILTERED_MODE.value = 'Y';");
            pageController.Write("		switchAppParameter(sDatatype,sDirection)");
            pageController.Write("	} else {");
            pageController.Write("		if (document.getElementById('FORM_SAVE').FILTERED_MODE.value=='') return;");
            pageController.Write("		document.getElementById('FORM_SAVE').FILTERED_MODE.value = '';");
            pageController.Write("		switchAppParameter();");
            pageController.Write("	}");
            pageController.Write("}");
            // Returns the value of the checked MAPTO radio, or undefined when none is checked.
            pageController.Write("function getSelectedMapto() {");
            pageController.Write("	for (i=0; i<document.getElementById('FORM_SAVE').MAPTO.length; i++)");
            pageController.Write("		if (document.getElementById('FORM_SAVE').MAPTO[i].checked)");
            pageController.Write("			return document.getElementById('FORM_SAVE').MAPTO[i].value;");
            pageController.Write("}");
            // Shows the selected macro's value, or n/a for the empty option; Internet Explorer is
            // given innerText instead of textContent.
            pageController.Write("function setMacroLabel(obj) {");
            pageController.Write("  if(navigator.appName != 'Microsoft Internet Explorer') {");
            pageController.Write("	    document.all.MACRO_LABEL.textContent=(obj.value!=''?obj.value:'n/a');");
            pageController.Write("  } else {");
            pageController.Write("	    document.all.MACRO_LABEL.innerText=(obj.value!=''?obj.value:'n/a');");
            pageController.Write("  }");
            pageController.Write("}");
            // Stores the direction in the hidden DIRECTION field that is posted, and writes its
            // localized description to the label.
            pageController.Write("function switchDirection(sDirection) {");
            pageController.Write("	document.getElementById('FORM_SAVE').DIRECTION.value=sDirection;");
            pageController.Write("  if(navigator.appName != 'Microsoft Internet Explorer') {");
            pageController.Write("	    if (sDirection=='IN') {");
            pageController.Write("		    document.all.DIRECTION_LABEL.textContent = sDirection + ' (" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditSendValueIntoParameter") + ")';");
            pageController.Write("	    } else if (sDirection=='INOUT') {");
            pageController.Write("		    document.all.DIRECTION_LABEL.textContent = sDirection + ' (" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditSendReceiveValueFromParameter") + ")';");
            pageController.Write("	    } else if (sDirection=='OUT') {");
            pageController.Write("		    document.all.DIRECTION_LABEL.textContent = sDirection + ' (" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditReceiveValueFromParameter") + ")';");
            pageController.Write("	    } else {");
            pageController.Write("		    document.all.DIRECTION_LABEL.textContent = 'n/a';");
            pageController.Write("	    }");
            pageController.Write("  } else {");
            pageController.Write("	    if (sDirection=='IN') {");
            pageController.Write("		    document.all.DIRECTION_LABEL.innerText = sDirection + ' (" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditSendValueIntoParameter") + ")';");
            pageController.Write("	    } else if (sDirection=='INOUT') {");
            pageController.Write("		    document.all.DIRECTION_LABEL.innerText = sDirection + ' (" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditSendReceiveValueFromParameter") + ")';");
            pageController.Write("	    } else if (sDirection=='OUT') {");
            pageController.Write("		    document.all.DIRECTION_LABEL.innerText = sDirection + ' (" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditReceiveValueFromParameter") + ")';");
            pageController.Write("	    } else {");
            pageController.Write("		    document.all.DIRECTION_LABEL.innerText = 'n/a';");
            pageController.Write("	    }");
            pageController.Write("  }");
            pageController.Write("}");
            // When not required, clicking the already checked source radio unchecks it, using
            // CURRENT_MAPTO to remember the last choice. The function then recomputes the
            // direction, enables only the control of the checked source, and puts the placeholder
            // back in the text box.
            pageController.Write("function enableDefaultValueCtrl(sMapto) {");
            pageController.Write("	if (" + (bRequired ? "false" : "true") + ") {");
            pageController.Write("		var sCurrMapto = document.all.CURRENT_MAPTO.value;");
            pageController.Write("		document.all.CURRENT_MAPTO.value = sMapto;");
            pageController.Write("		if (sMapto==sCurrMapto) {");
            pageController.Write("			if (sMapto=='TEXT') {");
            pageController.Write("				document.all.MAPTO_TEXT.checked=false;");
            pageController.Write("			} else if(sMapto=='MACRO') {");
            pageController.Write("				document.all.MAPTO_MACRO.checked=false;");
            pageController.Write("			} else if(sMapto=='RELDATA') {");
            pageController.Write("				document.all.MAPTO_RELDATA.checked=false;");
            pageController.Write("			}");
            pageController.Write("			document.all.CURRENT_MAPTO.value = '';");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("	switchMapto();");
            pageController.Write("	if (document.all.MAPTO_TEXT.checked) {");
            pageController.Write("		document.all.DEFAULT_VALUE_TEXT.disabled = false;");
            pageController.Write("		document.all.ID_RELDATA_DEFAULT.disabled = true;");
            pageController.Write("		document.all.DEFAULT_VALUE_MACRO.disabled = true;");
            pageController.Write("	} else if (document.all.MAPTO_MACRO.checked) {");
            pageController.Write("		document.all.DEFAULT_VALUE_TEXT.value = '" + Helper.ReplaceJs(sDefaultInit) + "';");
            pageController.Write("		document.all.DEFAULT_VALUE_TEXT.disabled = true;");
            pageController.Write("		document.all.ID_RELDATA_DEFAULT.disabled = true;");
            pageController.Write("		document.all.DEFAULT_VALUE_MACRO.disabled = false;");
            pageController.Write("	} else if (document.all.MAPTO_RELDATA.checked) {");
            pageController.Write("		document.all.DEFAULT_VALUE_TEXT.value = '" + Helper.ReplaceJs(sDefaultInit) + "';");
            pageController.Write("		document.all.DEFAULT_VALUE_TEXT.disabled = true;");
            pageController.Write("		document.all.ID_RELDATA_DEFAULT.disabled = false;");
            pageController.Write("		document.all.DEFAULT_VALUE_MACRO.disabled = true;");
            pageController.Write("	} else {");
            pageController.Write("		document.all.DEFAULT_VALUE_TEXT.value = '" + Helper.ReplaceJs(sDefaultInit) + "';");
            pageController.Write("		document.all.DEFAULT_VALUE_TEXT.disabled = true;");
            pageController.Write("		document.all.ID_RELDATA_DEFAULT.disabled = true;");
            pageController.Write("		document.all.DEFAULT_VALUE_MACRO.disabled = true;");
            pageController.Write("	}");
            pageController.Write("}");
            // Emitted with a body only when browsing is allowed. It opens the WinFieldSelect
            // dialog and posts FORM_FIELD_SELECT into it, requesting single selection when editing
            // a named parameter and multiple selection for a new one.
            pageController.Write("function showFieldSelect() {");
            if (bCanUseParametersBrowser)
            {
                pageController.Write("  openDialog(null,'WinFieldSelect',365,390, window.parent.$WFD_PARAMETER_EDIT_BROWSE);");
                pageController.Write("  document.getElementById('FORM_FIELD_SELECT').MULTI_SELECT.value='" + (!string.IsNullOrEmpty(sParamNameToUse) ? "N" : "Y") + "';");
                pageController.Write("  document.getElementById('FORM_FIELD_SELECT').submit();");
                pageController.Write("  window.parent.$WFD_PARAMETER_EDIT_BROWSE.dialog({minWidth: 365, minHeight: 420});");
            }
            pageController.Write("}");
            // After confirmation, FORM_SAVE is posted with DELETE=Y, which the server handles
            // before anything else.
            pageController.Write("function deleteParam() {");
            pageController.Write("  $.confirm(");
            pageController.Write("      \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowActivityParamFormEditConfirmParameterDeletion")) + "\" , ");
            pageController.Write("      \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\", ");
            pageController.Write("      function(){ ");
            pageController.Write("		    document.getElementById('FORM_SAVE').DELETE.value='Y';");
            pageController.Write("		    document.getElementById('FORM_SAVE').submit();");
            pageController.Write("	    }, ");
            pageController.Write("      function(){ } ");
            pageController.Write("  );");
            pageController.Write("}");

            // Posting FORM_MOVE with an empty name reopens the dialog as a blank Add form for the
            // same activity.
            pageController.Write("function addParam() {");
            pageController.Write("	document.getElementById('FORM_MOVE').PARAM.value='';");
            pageController.Write("	document.getElementById('FORM_MOVE').submit();");
            pageController.Write("}");

            // Posts FORM_MOVE with the neighbour's name. The server then loads that parameter from
            // the database because CHANGE_DATA is absent.
            pageController.Write("function moveNextParam() {");
            pageController.Write("	document.getElementById('FORM_MOVE').PARAM.value='" + HttpUtility.JavaScriptStringEncode(sNextParam) + "';");
            pageController.Write("	document.getElementById('FORM_MOVE').submit();");
            pageController.Write("}");

            pageController.Write("function movePreviousParam() {");
            pageController.Write("	document.getElementById('FORM_MOVE').PARAM.value='" + HttpUtility.JavaScriptStringEncode(sPreviousParam) + "';");
            pageController.Write("	document.getElementById('FORM_MOVE').submit();");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            pageController.Write("<BODY class=\"AdminDialogPage DialogWithHeaderBodyFooter NoWrapLabels\" onLoad=\"init();\">");

            // The navigation bar appears only when at least one neighbour exists; a missing side
            // is shown as a disabled arrow.
            if (!string.IsNullOrEmpty(sNextParam) || !string.IsNullOrEmpty(sPreviousParam))
            {
                pageController.Write("<table class=\"TableNavigation\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Navigation\" style=\"padding-top:0;\">", false);
                pageController.Write(!string.IsNullOrEmpty(sPreviousParam) ? "<a class=\"ButtonPrevious\" href=\"javascript:movePreviousParam();\"></a>" : "<a class=\"ButtonPrevious ButtonPreviousDisabled\"></a>", false);

                pageController.Write(!string.IsNullOrEmpty(sNextParam) ? "<a class=\"ButtonNext\" href=\"javascript:moveNextParam();\">" : "<a class=\"ButtonNext ButtonNextDisabled\"></a>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
            }


            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\">");
            pageController.Write("<div style=\"clear:both\"></div>");

            // FORM_FIELD_SELECT targets the WinFieldSelect window opened by showFieldSelect and
            // carries MULTI_SELECT, which that script fills in.
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_FIELD_SELECT\" action=\"" + pageController.ScriptPath + "\" target=\"WinFieldSelect\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_PARAM_FIELD_SELECT");
            pageController.RegisterHiddenField("ID_PROCESS", iProcessId);
            pageController.RegisterHiddenField("ID_ACTIVITY", iActivityId);
            pageController.RegisterHiddenField("MULTI_SELECT", string.Empty);
            pageController.RegisterHiddenField("VIEW", viewParam);
            pageController.Write("</form>");

            // FORM_MOVE has no PARAM_NAME field, so the next request starts from the PARAM value
            // alone, and it keeps the REQUIRED mode.
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_MOVE\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_PARAM_EDIT");
            pageController.RegisterHiddenField("ID_PROCESS", iProcessId);
            pageController.RegisterHiddenField("ID_ACTIVITY", iActivityId);
            pageController.RegisterHiddenField("PARAM", string.Empty);
            pageController.RegisterHiddenField("REQUIRED", (bRequired ? "Y" : string.Empty));
            pageController.RegisterHiddenField("DATATYPE", string.Empty);
            pageController.RegisterHiddenField("VIEW", viewParam);

            pageController.Write("</form>");

            // FORM_SAVE carries the loaded name in PARAM_NAME as the key of the row to replace.
            // SAVE_PARAM is Y by default and is cleared by the scripts that resubmit only for
            // re-rendering.
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return verif();\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_PARAM_EDIT");
            pageController.RegisterHiddenField("ID_PROCESS", iProcessId);
            pageController.RegisterHiddenField("ID_ACTIVITY", iActivityId);
            pageController.RegisterHiddenField("PARAM_NAME", sParamNameToUse);
            pageController.RegisterHiddenField("SAVE_PARAM", "Y");
            pageController.RegisterHiddenField("REQUIRED", (bRequired ? "Y" : string.Empty));
            // Echoes the requested DATATYPE, which is passed to the output data lookup at render
            // time.
            pageController.RegisterHiddenField("DATATYPE", sDataTypeToUse);
            pageController.RegisterHiddenField("CLOSE", string.Empty);
            pageController.RegisterHiddenField("DELETE", string.Empty);
            pageController.RegisterHiddenField("CHANGE_DATA", string.Empty);
            pageController.RegisterHiddenField("FILTERED_MODE", sFilteredMode);
            pageController.RegisterHiddenField("VIEW", viewParam);

            pageController.Write("<div class=\"DivContentBody\">");
            pageController.Write("<table class=\"ContentBody\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"vertical-align:top;padding-top:3px;\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormParameter") + "</span>");
            pageController.Write("</td>");
            // A required parameter's name is fixed and posted through a hidden PARAM field.
            // Otherwise it is an editable box whose change event calls checkParam.
            if (bRequired)
            {
                pageController.Write("<td class=\"CellValue\" colspan=\"2\" style=\"padding-top:3px;\">");
                pageController.RegisterHiddenField("PARAM", sParamNameToUse);
                pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(sParamNameToUse) + "</span>");
                pageController.Write("</td>");
            }
            else
            {
                pageController.Write("<td class=\"CellValue\" colspan=\"2\">");
                // The box shows sParamNameOld: the typed text after a CHANGE_DATA post, the stored
                // name otherwise, and nothing for a new parameter.
                pageController.Write("<textarea class=\"Textarea TextareaParamName" + (bCanUseParametersBrowser ? " WithBrowse" : "") + "\" name=\"PARAM\" id=\"PARAMETER_NAME\" maxlength=\"2000\" onchange=\"checkParam();\" onmouseover=\"$(this).attr('title', $(this).val().length + '/2000');\" onkeyup=\"$(this).attr('title', $(this).val().length + '/2000'); validateNameWithXmlRules(this.id, '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowNameDoesntFollowXmlRules")) + "'" + (bIsSubFlowApplication ? ", false" : string.Empty) + ");\">" + pageController.Server.HtmlEncode(sParamNameOld) + "</textarea>");
                if (bCanUseParametersBrowser)
                {
                    pageController.Write("&nbsp;<input class=\"Button InlineButton ButtonParamBrowse\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormBrowse") + "\" onclick=\"document.getElementById('FORM_SAVE').PARAM.focus();showFieldSelect();\">");
                }
                pageController.Write("</td>");
            }
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormDirection") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" colspan=\"2\">");
            pageController.Write("<span class=\"Label\" id=\"DIRECTION_LABEL\"></span>");
            // Initial direction. switchDirection keeps this hidden field in step with the user's
            // choices before submit.
            pageController.RegisterHiddenField("DIRECTION", sDirection);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"padding-top:20px;\">");
            // CURRENT_MAPTO starts as the source whose radio is checked. Macro is tested first,
            // which is consistent with text never being flagged when the value is a macro.
            if (bIsMacro)
            {
                pageController.RegisterHiddenField("CURRENT_MAPTO", "MACRO");
            }
            else if (bMappedValueContent)
            {
                pageController.RegisterHiddenField("CURRENT_MAPTO", "TEXT");
            }
            else if (bMappedReldata)
            {
                pageController.RegisterHiddenField("CURRENT_MAPTO", "RELDATA");
            }
            else
            {
                pageController.RegisterHiddenField("CURRENT_MAPTO", string.Empty);
            }
            pageController.Write("<span class=\"Label\" id=\"IN_LABEL\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormSendTheValueOf") + "</span></td>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"vertical-align:top;padding-top:8px; padding-left:15px;\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormAText") + "</span></td>");
            pageController.Write("<td class=\"CellValue CellValueParamInTextRadio\">");
            pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"MAPTO\" id=\"MAPTO_TEXT\" value=\"TEXT\" onclick=\"enableDefaultValueCtrl('TEXT');\" " + (bMappedValueContent ? "checked" : string.Empty) + ">");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue CellValueParamInText\">");
            // The box is enabled only for a text mapping. Otherwise it is disabled, shows the
            // placeholder and is left out of the post, so the macro select's VALUE_TEXT is the one
            // sent.
            pageController.Write("<textarea class=\"Textarea TextareaParamInText\" id=\"DEFAULT_VALUE_TEXT\" name=\"VALUE_TEXT\" onfocus=\"if (this.value == '" + Helper.ReplaceJs(sDefaultInit) + "') { this.value = ''; }\" onblurr=\"if (this.value == '') { this.value = '" + Helper.ReplaceJs(sDefaultInit) + "'; }\" onmouseover=\"$(this).attr('title', $(this).val().length);\" onkeyup=\"$(this).attr('title', $(this).val().length);\"" + (bMappedValueContent ? string.Empty : " disabled=\"disabled\"") + ">", true);
            pageController.Write(bMappedValueContent ? pageController.Server.HtmlEncode(sValueText) : sDefaultInit, true);
            pageController.Write("</textarea>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"padding-left:15px;\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormAMacro") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" colspan=\"1\" style=\"padding-left:10px;\">");
            pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"MAPTO\" id=\"MAPTO_MACRO\" value=\"MACRO\" onclick=\"enableDefaultValueCtrl('MACRO');\" " + (bIsMacro ? "checked" : string.Empty) + ">");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<select name=\"VALUE_TEXT\" id=\"DEFAULT_VALUE_MACRO\" class=\"Select\" style=\"width:380px;\" " + (bIsMacro ? string.Empty : "disabled") + " onChange=\"setMacroLabel(this);\">");
            pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormSelectAMacro") + "</option>");
            // TEXT parameters get every macro, passing an empty type. Other types pass the
            // parameter's data type to CreateMacroSet. The PARENT group is added only for subflow
            // processes, and the stored macro is preselected.
            if (sCurrentParamDataType == "TEXT")
            {

                Helper.CreateMacroSet(listOfMacros["SYSTEM"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroSystem"), pageController);
                Helper.CreateMacroSet(listOfMacros["PROCESS"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroProcess"), pageController);
                Helper.CreateMacroSet(listOfMacros["REQUEST"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroRequest"), pageController);
                Helper.CreateMacroSet(listOfMacros["ACTIVITY"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroAction"), pageController);
                Helper.CreateMacroSet(listOfMacros["ACTIVITY_INST"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroCurrentAction"), pageController);
                Helper.CreateMacroSet(listOfMacros["USER"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroCurrentUser"), pageController);
                Helper.CreateMacroSet(listOfMacros["ASSIGNEE"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroAssignedUser"), pageController);
                Helper.CreateMacroSet(listOfMacros["REQUESTER"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroRequester"), pageController);
                Helper.CreateMacroSet(listOfMacros["INITIATOR"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroActionInitiator"), pageController);
                if (bIsSubflowProcess)
                {
                    Helper.CreateMacroSet(listOfMacros["PARENT"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroParent"), pageController);
                }
                Helper.CreateMacroSet(listOfMacros["APP_SETTING"], string.Empty, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroAppSettings"), pageController);
            }
            else
            {
                Helper.CreateMacroSet(listOfMacros["SYSTEM"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroSystem"), pageController);
                Helper.CreateMacroSet(listOfMacros["PROCESS"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroProcess"), pageController);
                Helper.CreateMacroSet(listOfMacros["REQUEST"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroRequest"), pageController);
                Helper.CreateMacroSet(listOfMacros["ACTIVITY"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroAction"), pageController);
                Helper.CreateMacroSet(listOfMacros["ACTIVITY_INST"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroCurrentAction"), pageController);
                Helper.CreateMacroSet(listOfMacros["USER"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroCurrentUser"), pageController);
                Helper.CreateMacroSet(listOfMacros["ASSIGNEE"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroAssignedUser"), pageController);
                Helper.CreateMacroSet(listOfMacros["REQUESTER"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroRequester"), pageController);
                Helper.CreateMacroSet(listOfMacros["INITIATOR"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroActionInitiator"), pageController);
                if (bIsSubflowProcess)
                {
                    Helper.CreateMacroSet(listOfMacros["PARENT"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroParent"), pageController);
                }
                Helper.CreateMacroSet(listOfMacros["APP_SETTING"], sCurrentParamDataType, bIsMacro ? sValueText : string.Empty, pageController.GetLabel("MacroAppSettings"), pageController);
            }

            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" colspan=\"2\"></td>");
            pageController.Write("<td class=\"CellValue\" style=\"padding:3px 0 5px 10px;\">");
            pageController.Write("<span class=\"Label\" id=\"MACRO_LABEL\" style=\"color:gray;height:0px;\">");
            pageController.Write("</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"padding-left:15px;\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormAData") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" colspan=\"1\" style=\"padding-left:10px;\">");
            pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"MAPTO\" id=\"MAPTO_RELDATA\" value=\"RELDATA\" onclick=\"enableDefaultValueCtrl('RELDATA');\" " + (bMappedReldata ? "checked" : string.Empty) + ">");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<select name=\"ID_RELDATA_DEFAULT\" id=\"ID_RELDATA_DEFAULT\" class=\"Select\" style=\"width:380px;\" " + (bMappedReldata ? string.Empty : "disabled") + ">");
            pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormSelectAData") + "</option>");
            try
            {
                // Loads the process data of the four listed types for the "send the value of"
                // select.
                dsApplications = procwfMgr.GetProcessData(iProcessId, new string[] { "NUMERIC", "TEXT", "DATETIME", "FILE" });

                // Chooses which identifier to preselect. An IN parameter and a same-data INOUT row
                // (no default, no text) keep their input in ID_RELDATA; every other case uses
                // ID_RELDATA_DEFAULT. Example: INOUT, ID_RELDATA=12, no default, no text selects
                // option 12.
                if (sDirection == "IN" && iMappedIdReldata != -1 || sDirection == "INOUT" && iMappedReldataDefault == -1 && string.IsNullOrEmpty(sValueText))
                {
                    if (dsApplications.Tables["WFRELDATA"] != null)
                    {
                        foreach (DataRow dr in dsApplications.Tables["WFRELDATA"].Rows)
                        {
                            // The selection is decided by comparing string forms, so an identifier
                            // of -1 matches no option and the placeholder stays selected.
                            pageController.Write("<option datatype=\"" + pageController.Server.HtmlEncode(Selnotec.My.Data.DataAccess.GetFieldValue(dr, "ID_DATATYPE", string.Empty).ToString()) + "\" value=\"" + pageController.Server.HtmlEncode(Selnotec.My.Data.DataAccess.GetFieldValue(dr, "ID_RELDATA", string.Empty).ToString()) + "\"" + (dr["ID_RELDATA"].ToString() == iMappedIdReldata.ToString() ? " selected=\"selected\"" : string.Empty) + ">", false);
                            pageController.WriteEncoded(Selnotec.My.Data.DataAccess.GetFieldValue(dr, "NAME", string.Empty).ToString());
                            pageController.Write("</option>", false);
                        }
                    }
                }
                else
                {
                    if (dsApplications.Tables["WFRELDATA"] != null)
                    {
                        foreach (DataRow dr in dsApplications.Tables["WFRELDATA"].Rows)
                        {
                            pageController.Write("<option datatype=\"" + pageController.Server.HtmlEncode(Selnotec.My.Data.DataAccess.GetFieldValue(dr, "ID_DATATYPE", string.Empty).ToString()) + "\" value=\"" + pageController.Server.HtmlEncode(Selnotec.My.Data.DataAccess.GetFieldValue(dr, "ID_RELDATA", string.Empty).ToString()) + "\"" + (dr["ID_RELDATA"].ToString() == iMappedReldataDefault.ToString() ? " selected=\"selected\"" : string.Empty) + ">", false);
                            pageController.WriteEncoded(Selnotec.My.Data.DataAccess.GetFieldValue(dr, "NAME", string.Empty).ToString());
                            pageController.Write("</option>", false);
                        }
                    }
                }
                dsApplications.Dispose();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                 ex);
                return;
            }
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"padding-left:15px;\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormEvalAs") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" colspan=\"1\" style=\"padding-left:6px;\">");
            // The expression box is checked whenever a language is stored or posted. JavaScript is
            // preselected by default, and both language radios are disabled when there is none.
            pageController.Write("<input type=\"checkbox\" id=\"CHK_EXPRESSION\" name=\"CHK_EXPRESSION\" " + (sParamLang != string.Empty ? "checked" : string.Empty) + ">");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<span class=\"Label\" style=\"margin-top:5px;\"><span class=\"Label\" style=\"top:-2px;position:relative;margin-right:55px;\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormScriptingEnable") + "</span>");
            pageController.Write("<input type=\"radio\" name=\"EXPRESSION\" value=\"JS\" " + ((sParamLang == "JS" || sParamLang == string.Empty) ? "checked" : string.Empty) + (sParamLang == string.Empty ? " disabled " : string.Empty) + " style=\"margin-top:5px;\"><span class=\"Label\" style=\"top:-2px;position:relative;margin-right:15px;\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormJavaScript") + "</span>");
            pageController.Write("<input type=\"radio\" name=\"EXPRESSION\" value=\"VBS\" " + (sParamLang == "VBS" ? "checked" : string.Empty) + (sParamLang == string.Empty ? " disabled " : string.Empty) + " style=\"margin-top:5px;\"><span class=\"Label\" style=\"top:-2px;position:relative;\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormVBScript") + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"padding-top:20px;\">");
            pageController.Write("<span class=\"Label\" id=\"OUT_LABEL\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormReceiveTheValueInto") + "</span>");
            pageController.Write("</td></tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" style=\"padding-left:15px;\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormAData") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" width=\"100%\" style=\"padding-left:10px;\" colspan=\"2\">");

            // Current data type. switchReldata compares it with the chosen output data to decide
            // whether a resubmit is needed.
            pageController.RegisterHiddenField("ID_DATATYPE", sCurrentParamDataType);
            pageController.Write("<select name=\"ID_RELDATA\" class=\"Select\" style=\"width:404px;\" id=\"INPUT_RELDATA\" onChange=\"switchReldata(this);\">");
            pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditBodyFormSelectAData") + "</option>");
            try
            {
                // Output data candidates for this parameter. The mapped one is preselected only
                // for OUT and INOUT, because an IN parameter's ID_RELDATA is its input.
                dsApplications = procwfMgr.GetProcessData(iProcessId, iActivityId, sParamNameToUse, sDataTypeToUse, string.Empty, bRequired);
                foreach (DataRow dr in dsApplications.Tables["WFPROCESS_RELDATA"].Rows)
                {
                    pageController.Write("<option value=\"" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(dr, "PROCESS_ID_RELDATA", -1) + "\" datatype=\"" + pageController.Server.HtmlEncode(Selnotec.My.Data.DataAccess.GetStringFieldValue(dr, "ID_DATATYPE", string.Empty)) + "\" " + (Selnotec.My.Data.DataAccess.GetInt32FieldValue(dr, "PROCESS_ID_RELDATA", -1) == iMappedIdReldata && (sDirection == "OUT" || sDirection == "INOUT") ? "selected" : string.Empty) + ">" + pageController.Server.HtmlEncode(Selnotec.My.Data.DataAccess.GetStringFieldValue(dr, "NAME", string.Empty)) + "</option>");
                }
                dsApplications.Dispose();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                                                 ex);
                return;
            }
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");
            pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"  width=\"100%\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\" align=\"center\">");
            // Delete appears only for a stored parameter, and Add New only for a stored parameter
            // that is not required.
            if (bSave)
            {
                pageController.Write("<input type=\"button\" class=\"Button\" name=\"SUPPR\" value=\"" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditFooterButtonDelete") + "\" onclick=\"deleteParam()\">", false);
            }
            // Close destroys the parent dialog without posting, so unsaved edits are discarded.
            pageController.Write("<input type=\"button\" class=\"Button\" name=\"FERMER\" value=\"" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditFooterButtonClose") + "\" onclick=\"javascript:{ parent.$WFD_PARAMETER_EDIT.dialog('destroy');  }\">", false);
            if (bSave && !bRequired)
            {
                pageController.Write("<input type=\"button\" class=\"Button\" name=\"ADD_NEW\" value=\"" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditFooterButtonAdd") + "\" onclick=\"addParam()\">", false);
            }
            // Both submit buttons post FORM_SAVE through verif. CLOSE=Y makes the server destroy
            // the dialog after a successful save, while N re-renders it.
            pageController.Write("<input type=\"submit\" class=\"Button\" name=\"AJOUTER\" value=\"" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditFooterButtonSave") + "\" onclick=\"javascript:{document.getElementById('FORM_SAVE').CLOSE.value='N';}\">", false);
            pageController.Write("<input type=\"submit\" class=\"Button\" name=\"EXIT\" value=\"" + pageController.GetLabel("ProcessWorkflowActivityParamFormEditFooterButtonSaveAndClose") + "\" onclick=\"javascript:{document.getElementById('FORM_SAVE').CLOSE.value='Y'; }\">", false);
            pageController.Write("</td></tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
