/*
 * Reconciles a process's stored activity parameters with an edited e-form design posted as HTML,
 * after checking that the current user may manage the process. HtmlAgilityPack parses the markup.
 * Meta tags named formSectionsDeleted and formFieldsDeleted list removed control ids, and each
 * element whose oid attribute differs from its id marks a renamed control. These are collected
 * into KeyedList maps from old to new identifiers, including "^"-prefixed, "_*" and "_LABEL"
 * variants. When anything was removed or renamed, matching parameters are deleted or renamed and
 * the comma-separated form field lists are rewritten inside one transaction; afterwards each
 * control flagged for quick approval sync has its button parameters deleted or rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using Selnotec;
using Selnotec.Security;
using Selnotec.Web;
using Selnotec.Web.Services;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Web.Services;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using HtmlAgilityPack;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessFormPages
    {
		/// <summary>
		/// Updates page's parameters synchronization between e-forms and marked quick approval buttons
		/// </summary>
        private static void SyncActionParamWithForm(PageController pageController)
        {
            string sControlId;
            DataSet ds = null;
            FilterCriteriaCollection filters;
            // A missing ID_PROCESS yields -1, which is passed unchanged to the permission check
            // and every manager call below.
            int iProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            string sHtmlDesignContent = pageController.GetHttpParameter("HTML_DESIGN_CONTENT", string.Empty);
            int iApplicationId;
            ProcessWorkflowsManager objProcessWorkflowsManager;

            objProcessWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The application id for "EFORMASPX" scopes every delete, rename and quick approval
            // lookup below to e-form parameters of this process.
            iApplicationId = objProcessWorkflowsManager.GetApplicationId("EFORMASPX");
            
            //verify user privilegies
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(iProcessId))
            {
                // The check runs before the empty-content test, so an unauthorized caller gets
                // this exception even when there is nothing to synchronize.
                throw (new Exception(pageController.GetLabel("ErrorDescriptionUnauthorizedAccess")));
            }
			
            if (string.IsNullOrEmpty(sHtmlDesignContent))
            {
                //nothing to synchronize
                return;
            }

			//using HtmlAgilityPack
			
			HtmlDocument hdMarkup = new HtmlDocument();
			// Everything after this point reads ids from the parsed markup rather than from the
			// database, so the posted design is taken as the current state of the form.
			hdMarkup.LoadHtml(sHtmlDesignContent);
			
			//|------------------------------
			//| Delete Sections control paramenters
			
			//using KeyedList
			KeyedList klSectionsToRemove = new KeyedList();
			// The content attribute holds comma-separated section ids; blank entries and
			// surrounding spaces are dropped by the split and trim below.
			HtmlNode hnTemp = hdMarkup.DocumentNode.SelectSingleNode("//meta[@name='formSectionsDeleted']");
			if (hnTemp != null && !string.IsNullOrEmpty(hnTemp.Attributes["content"].Value))
			{
				// For a deleted section "S1", two entries are stored: "S1" mapped to "^S1", and
				// "S1_*" mapped to "^S1_*". Later matching checks both keys and values, so bare
				// and "^"-prefixed references are caught.
				foreach (string sFormSectionsToRemove in hnTemp.Attributes["content"].Value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
				{
					sControlId = sFormSectionsToRemove.Trim();
					if (sControlId != string.Empty)
					{
						// Contains guards keep a section listed twice in the meta content from
						// adding a duplicate key.
						if (!klSectionsToRemove.Contains(sControlId)) { klSectionsToRemove.Add(sControlId, "^" + sControlId); }
						if (!klSectionsToRemove.Contains(sControlId + "_*")) { klSectionsToRemove.Add(sControlId + "_*", "^" + sControlId + "_*"); }
					}
				}
			}
			//-------------------------------|
			
			KeyedList klFieldsToRemove = new KeyedList();
			KeyedList klFieldsLabelToRemove = new KeyedList();
			// Deleted fields are tracked in two lists: the field id itself and its "_LABEL"
			// companion, each also matched in "^"-prefixed form through the stored values.
			hnTemp = hdMarkup.DocumentNode.SelectSingleNode("//meta[@name='formFieldsDeleted']");
			if (hnTemp != null && !string.IsNullOrEmpty(hnTemp.Attributes["content"].Value))
			{
				foreach (string sFormFieldsToRemove in hnTemp.Attributes["content"].Value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
				{
					sControlId = sFormFieldsToRemove.Trim();
					if (sControlId != string.Empty)
					{
						// For a deleted field "F1", klFieldsToRemove gets "F1" mapped to "^F1",
						// and klFieldsLabelToRemove gets "F1_LABEL" mapped to "^F1_LABEL".
						if (!klFieldsToRemove.Contains(sControlId)) { klFieldsToRemove.Add(sControlId, "^" + sControlId); }
						if (!klFieldsLabelToRemove.Contains(sControlId + "_LABEL")) { klFieldsLabelToRemove.Add(sControlId + "_LABEL", "^" + sControlId + "_LABEL"); }
					}
				}
			}

			//using keyed lists
			KeyedList klFieldsControlsToRename = new KeyedList();
			KeyedList klFieldsForComments = new KeyedList();
			KeyedList klSectionsControlsToRename = new KeyedList();
			KeyedList klFieldsLabelToRename = new KeyedList();
			KeyedList klFieldsReferenceLabel = new KeyedList();

			//EXTRACT THE CONTROL ID OF ALL MARKED CONTROLS ON THE MARKUP
			
			HtmlNodeCollection hncAllRenamedObjects = hdMarkup.DocumentNode.SelectNodes("//*[@oid]");
			// SelectNodes returns null rather than an empty collection when no element carries an
			// oid, hence this check.
			if (hncAllRenamedObjects != null)
			{
				foreach (HtmlNode hnRenamedObject in hncAllRenamedObjects)
				{
					// The oid attribute holds the id the control had when the design was loaded; a
					// differing id means the control was renamed in the editor.
					if (!string.IsNullOrEmpty(hnRenamedObject.Attributes["id"].Value) && !string.IsNullOrEmpty(hnRenamedObject.Attributes["oid"].Value))
					{
						sControlId = hnRenamedObject.Attributes["id"].Value.Trim();
						string sOldControlId = hnRenamedObject.Attributes["oid"].Value.Trim();
						// Elements whose id still equals their oid are unchanged and produce no
						// mapping.
						if (sControlId != string.Empty && sOldControlId != string.Empty && sControlId != sOldControlId)
						{
							//Hack for Grid Detail fields
							if (hnRenamedObject.Attributes["class"] != null && hnRenamedObject.Attributes["class"].Value == "FieldValueInputGridviewBodyInput")
							{
								// Grid detail inputs are qualified with the id of the node four
								// levels up, which is taken to be the grid. For example, grid "G2"
								// (oid "G1") with input "F2" (oid "F1") gives new "G2.F2" and old
								// "G1.F1".
								sControlId = hnRenamedObject.ParentNode.ParentNode.ParentNode.ParentNode.Id + "." + sControlId;
								sOldControlId = hnRenamedObject.ParentNode.ParentNode.ParentNode.ParentNode.Attributes["oid"].Value + "." + sOldControlId;
							}

							// A section rename stores four mappings: old to new, "^old" to "^new",
							// "old_*" to "new_*" and "^old_*" to "^new_*". The continue keeps
							// sections out of the field maps below.
							if (hnRenamedObject.Attributes["class"] != null && (hnRenamedObject.Attributes["class"].Value == "Section" || hnRenamedObject.Attributes["class"].Value.StartsWith("Section ")))
							{
								if (!klSectionsControlsToRename.Contains(sOldControlId)) { klSectionsControlsToRename.Add(sOldControlId, sControlId); }
								if (!klSectionsControlsToRename.Contains("^" + sOldControlId)) { klSectionsControlsToRename.Add("^" + sOldControlId, "^" + sControlId); }
								if (!klSectionsControlsToRename.Contains(sOldControlId + "_*")) { klSectionsControlsToRename.Add(sOldControlId + "_*", sControlId + "_*"); }
								if (!klSectionsControlsToRename.Contains("^" + sOldControlId + "_*")) { klSectionsControlsToRename.Add("^" + sOldControlId + "_*", "^" + sControlId + "_*"); }
								continue;
							}
							

							// A field rename is split across four maps: plain id, "^" id, "_LABEL"
							// id and "^…_LABEL" id. Each map is consulted separately when form
							// field lists are rewritten.
							if (!klFieldsControlsToRename.Contains(sOldControlId)) { klFieldsControlsToRename.Add(sOldControlId, sControlId); }
							if (!klFieldsForComments.Contains("^" + sOldControlId)) { klFieldsForComments.Add("^" + sOldControlId, "^" + sControlId); }
							if (!klFieldsLabelToRename.Contains(sOldControlId + "_LABEL")) { klFieldsLabelToRename.Add(sOldControlId + "_LABEL", sControlId + "_LABEL"); }
							if (!klFieldsReferenceLabel.Contains("^" + sOldControlId + "_LABEL")) { klFieldsReferenceLabel.Add("^" + sOldControlId + "_LABEL", "^" + sControlId + "_LABEL"); }                                    
						}

					}
				}
			}            
			//-------------------------------|
			
			if ((klFieldsToRemove.Count + klSectionsToRemove.Count) > 0 || (klFieldsControlsToRename.Count + klSectionsControlsToRename.Count) > 0)
            {
				// All parameter deletes, renames and the form field list update share this
				// transaction; any exception escaping the block rolls it back and is rethrown.
				try
				{
					objProcessWorkflowsManager.BeginTransaction();

					//delete removed fields as parameter of activities
					if (klFieldsToRemove.Count > 0)
					{
						// The keys are the bare field ids, so the joined string is, for example,
						// "F1,F2" for two deleted fields.
						object[] arrFormFieldsToRemove = new object[klFieldsToRemove.Count];
						((List<object>)klFieldsToRemove.Keys).CopyTo(arrFormFieldsToRemove);
						try
						{
							//delete the fields references on Activity parameters                            
							string sFormFieldsToRemove = string.Join(",", arrFormFieldsToRemove);
							// These three calls share one try, so if the first throws, the other
							// two are skipped for this batch, while the outer transaction
							// continues.
							objProcessWorkflowsManager.DeleteActivityParameter(iProcessId, iApplicationId, sFormFieldsToRemove);                            
							objProcessWorkflowsManager.DeleteFieldQuickApprovalDecisionParameters(iProcessId, iApplicationId, sFormFieldsToRemove);
							objProcessWorkflowsManager.DeleteFieldQuickApprovalCommentParameters(iProcessId, iApplicationId, sFormFieldsToRemove);
						}
						catch
						{ 
							//ignore if error
						}
					}

					//rename field names inside process parameters
					if (klFieldsControlsToRename.Count > 0)
					{
						// A single filter collection is reused for every rename; only the
						// VALUE_TEXT criterion changes per iteration.
						filters = new FilterCriteriaCollection();
						// The IN value is passed as a pre-quoted list, restricting the update to
						// the quick approval return field and comment field parameters.
						filters.Add(new FilterCriteria("PARAM", "'Q1_RETURN_FIELDNAME','COMMENT_FIELDNAME'", ComparisonOperators.IN));
						filters.Add(new FilterCriteria("VALUE_TEXT", null));
						foreach (string sControlToRename in klFieldsControlsToRename.Keys)
						{
							try
							{
								// Setting VALUE_TEXT to the old id makes UpdateProcessParameter
								// touch only parameters that currently point at that id. Each
								// rename has its own try, so one failure does not stop the rest.
								filters["VALUE_TEXT"].Value = sControlToRename;
								objProcessWorkflowsManager.RenameActivityParameter(iProcessId, iApplicationId, sControlToRename, Convert.ToString(klFieldsControlsToRename[sControlToRename]));
								objProcessWorkflowsManager.UpdateProcessParameter(iProcessId, iApplicationId, "VALUE_TEXT", Convert.ToString(klFieldsControlsToRename[sControlToRename]), filters);
							}
							catch 
							{
							}
						}
					}
					
					// Loads the incoming text parameters that hold comma-separated lists of
					// required, read-only and hidden form fields for this process. These are
					// rewritten in memory and saved together.
					filters = new FilterCriteriaCollection();
					filters.Add(new FilterCriteria("ID_PROCESS", iProcessId));
					filters.Add(new FilterCriteria("DIRECTION", "IN"));
					filters.Add(new FilterCriteria("MAPTO", "TEXT"));
					filters.Add(new FilterCriteria("PARAM", "'FORM_FIELDS_REQUIRED','FORM_FIELDS_READONLY','FORM_FIELDS_HIDDEN'", ComparisonOperators.IN));
					ds = objProcessWorkflowsManager.GetProcessActivityParam(null, filters);

					// Each row is rebuilt only when one of its entries matched a removal or
					// rename. Otherwise the row is left untouched and HasChanges stays false for
					// it.
					foreach (DataRow drActivity in ds.Tables["WFACTIVITY_PARAM"].Rows)
					{
						if(drActivity["VALUE_TEXT"] != System.DBNull.Value)
						{
							string sFormFields = Convert.ToString(drActivity["VALUE_TEXT"]);
							// Values wrapped in angle brackets on both ends are skipped entirely
							// and are not treated as a comma-separated field list.
							if (!sFormFields.StartsWith("<") || !sFormFields.EndsWith(">"))
							{
								bool bChange = false;
								KeyedList klNewFormFields = new KeyedList();
								foreach (string sFormField in sFormFields.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
								{
									sControlId = sFormField.Trim();
									if (sControlId == string.Empty)
									{
										continue;
									}
									// Removal is checked before any rename and matches either key
									// or value, so "F1" and "^F1" are both dropped for a deleted
									// field "F1"; the entry is omitted while bChange is set.
									if (klSectionsToRemove.Contains(sControlId) || klSectionsToRemove.ContainsValue(sControlId) || klFieldsToRemove.Contains(sControlId) || klFieldsToRemove.ContainsValue(sControlId) || klFieldsLabelToRemove.Contains(sControlId) || klFieldsLabelToRemove.ContainsValue(sControlId))
									{
										bChange = true;
									}
									else if (klSectionsControlsToRename.Contains(sControlId))
									{
										// Rename lookups run in a fixed order: sections, plain
										// fields, "^" fields, labels, "^" labels. The first match
										// wins, and the new id is added only once even if several
										// old ids map to it.
										if (!klNewFormFields.Contains(klSectionsControlsToRename[sControlId])) { klNewFormFields.Add(klSectionsControlsToRename[sControlId], null); }
										bChange = true;
									}
									else if (klFieldsControlsToRename.Contains(sControlId))
									{
										if (!klNewFormFields.Contains(klFieldsControlsToRename[sControlId])) { klNewFormFields.Add(klFieldsControlsToRename[sControlId], null); }
										bChange = true;
									}
									else if (klFieldsForComments.Contains(sControlId))
									{
										if (!klNewFormFields.Contains(klFieldsForComments[sControlId])) { klNewFormFields.Add(klFieldsForComments[sControlId], null); }
										bChange = true;
									}
									else if (klFieldsLabelToRename.Contains(sControlId))
									{
										if (!klNewFormFields.Contains(klFieldsLabelToRename[sControlId])) { klNewFormFields.Add(klFieldsLabelToRename[sControlId], null); }
										bChange = true;
									}
									else if (klFieldsReferenceLabel.Contains(sControlId))
									{
										if (!klNewFormFields.Contains(klFieldsReferenceLabel[sControlId])) { klNewFormFields.Add(klFieldsReferenceLabel[sControlId], null); }
										bChange = true;
									}
									else if (!klNewFormFields.Contains(sControlId)) { klNewFormFields.Add(sControlId, null); }
								}
								// Example: with field "B" renamed to "D", the value "A,^B_LABEL,C"
								// matches klFieldsReferenceLabel and becomes "A,^D_LABEL,C".
								if (bChange)
								{
									if (klNewFormFields.Count > 0)
									{
										object[] arrFormFieldsRename = new object[klNewFormFields.Count];
										((List<object>)klNewFormFields.Keys).CopyTo(arrFormFieldsRename);
										drActivity["VALUE_TEXT"] = string.Join(",", arrFormFieldsRename);
									}
									else
									{
										// When every entry was removed, the list is cleared to
										// DBNull rather than stored as an empty string.
										drActivity["VALUE_TEXT"] = System.DBNull.Value;
									}
								}
							}
						}
					}
					// Only rows whose VALUE_TEXT was assigned above are marked changed, so no
					// update call is made when no list referenced a removed or renamed control.
					if (ds.HasChanges())
					{
						objProcessWorkflowsManager.UpdateActivityParameter(ds, pageController.CurrentUserIdentity);
					}
					
					objProcessWorkflowsManager.CommitTransaction();
				}
				catch
				{
					objProcessWorkflowsManager.RollBackTransaction();
					throw;
				}
				finally
				{
					// Runs after commit or rollback. ds is disposed here even though it is
					// reassigned again in the quick approval part below.
					if (ds != null) { ds.Dispose(); }
				}
            }

            //Synchronize Quick Approval Buttons with E-Form controls
            HtmlNodeCollection hncAllTables = hdMarkup.DocumentNode.SelectNodes("//table[@wfgsyncquickapproval] | //select[@wfgsyncquickapproval or @wfgsyncdeletequickapproval]");
            // Runs whether or not the transactional block above executed, since quick approval
            // flags depend only on the markup.
            try
            {
                // No table or select with the sync attributes means nothing to update; the return
                // still runs the finally block below.
                if (hncAllTables == null)
                {
                    return;
                }
                
                foreach (HtmlNode hnElementTemp in hncAllTables)
                {
                    // The element id names the quick approval button group whose stored parameters
                    // are loaded next.
                    string sButtonGroupControlId = hnElementTemp.Id;
                    // Presence of wfgsyncdeletequickapproval alone selects deletion mode, whatever
                    // its value. Only selects can carry it, because the XPath matches tables only
                    // by wfgsyncquickapproval.
                    bool bDeleteQuickApproval = hnElementTemp.Attributes.Contains("wfgsyncdeletequickapproval");

                    //Loop the current quick approval control info
                    ArrayList arrActivitiesIDs = new ArrayList();
                    ArrayList arrQuickApprovalValues = new ArrayList();
                    ArrayList arrQuickApprovalText = new ArrayList();
                    ds = objProcessWorkflowsManager.GetProcessQuickApprovalParams(iProcessId, iApplicationId, sButtonGroupControlId);
                    foreach (DataRow existingParameter in ds.Tables["WFACTIVITY_PARAM"].Rows)
                    {
                        // In delete mode every parameter of the group is deleted, and the
                        // activities owning a Q1_RETURN_FIELDNAME row are remembered so their
                        // comment parameters can be removed next.
                        if (bDeleteQuickApproval)
                        {
                            if (existingParameter["PARAM"].Equals("Q1_RETURN_FIELDNAME"))
                            {
                                arrActivitiesIDs.Add(Convert.ToString(existingParameter["ID_ACTIVITY"]));
                            }
                            existingParameter.Delete();
                        }
                        else
                        {
                            // In sync mode only Q1_RETURN_FIELDNAME rows survive. Their
                            // ID_ACTIVITY values are later used to attach freshly numbered result
                            // and keyword rows, so previous Q1_RESULT and Q1_KEYWORDS rows are
                            // replaced rather than merged.
                            if (!existingParameter["PARAM"].Equals("Q1_RETURN_FIELDNAME"))
                            {
                                existingParameter.Delete();
                            }
                        }
                    }
                    // Persists the deletions before any new rows are built, so old and new
                    // numbered rows never need to coexist in one save.
                    objProcessWorkflowsManager.UpdateActivityParameter(iProcessId, ds, pageController.CurrentUserIdentity);

                    if (bDeleteQuickApproval)
                    {
                        int li_Count = arrActivitiesIDs.Count;
                        // With no Q1_RETURN_FIELDNAME row there are no activity ids, and the
                        // comment cleanup is skipped.
                        if (li_Count > 0)
                        {
                            string[] activityIDs = new string[li_Count];
                            arrActivitiesIDs.CopyTo(activityIDs);

                            //Handle activity parameters
                            filters = new FilterCriteriaCollection();
                            // Selects COMMENT_FIELDNAME parameters for just the activities found
                            // above; the ids are joined with commas for the IN comparison.
                            filters.Add(new FilterCriteria("PARAM", "COMMENT_FIELDNAME"));
                            filters.Add(new FilterCriteria("ID_ACTIVITY", string.Join(",", activityIDs), ComparisonOperators.IN));
                            ds = objProcessWorkflowsManager.GetProcessParams(iProcessId, filters);
                            foreach (DataRow updatedParameter in ds.Tables["WFACTIVITY_PARAM"].Rows)
                            {
                                updatedParameter.Delete();
                            }
                            objProcessWorkflowsManager.UpdateActivityParameter(iProcessId, ds, pageController.CurrentUserIdentity);
                       }
                    }
                    else
                    {
                        //Check if select or table
                        if (hnElementTemp.Name.Equals("table"))
                        {
                            //Loop the updated quick approval values
                            HtmlNodeCollection hncAllInputs = hnElementTemp.SelectNodes(".//input");
                            // Each input with a non-empty value becomes one button. Its caption is
                            // read from a label element that is a direct child of the input's
                            // parent, and the value and caption lists stay index-aligned.
                            if (hncAllInputs != null)
                            {
                                foreach (HtmlNode hnInputsTemp in hncAllInputs)
                                {
                                    if (hnInputsTemp.Attributes["value"] != null && !string.IsNullOrEmpty(hnInputsTemp.Attributes["value"].Value))
                                    {
                                        arrQuickApprovalValues.Add(hnInputsTemp.Attributes["value"].Value);

                                        // SelectSingleNode with a relative "label" path looks only
                                        // at direct children of the parent node.
                                        HtmlNode hnLabelsTemp = hnInputsTemp.ParentNode.SelectSingleNode("label");

                                        arrQuickApprovalText.Add(hnLabelsTemp.InnerText);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Loop the updated quick approval values
                            HtmlNodeCollection hncAllOptions = hnElementTemp.SelectNodes(".//option");
                            if (hncAllOptions != null)
                            {
                                foreach (HtmlNode hnInputsTemp in hncAllOptions)
                                {
                                    if (hnInputsTemp.Attributes["value"] != null && !string.IsNullOrEmpty(hnInputsTemp.Attributes["value"].Value))
                                    {
                                        arrQuickApprovalValues.Add(hnInputsTemp.Attributes["value"].Value);

                                        // HtmlAgilityPack by default parses option as an empty
                                        // element, so the visible option text ends up in the node
                                        // that follows it; that sibling's InnerText is used as the
                                        // caption.
                                        arrQuickApprovalText.Add(hnInputsTemp.NextSibling.InnerText);
                                    }
                                }
                            }
                        }

                        //Check each activity in process
                        ArrayList arrActivityBulk = new ArrayList();
                        // Every row still in the group's data set is treated as one activity, and
                        // each receives a full set of numbered rows.
                        foreach (DataRow drTemp in ds.Tables["WFACTIVITY_PARAM"].Rows)
                        {
                            //Loop the pair of question and responses
                            for (int i = 0; i < arrQuickApprovalValues.Count; i++)
                            {
                                // Numbering is one-based: the first button produces Q1_RESULT_1
                                // and Q1_KEYWORDS_1, the second Q1_RESULT_2 and Q1_KEYWORDS_2, and
                                // so on.
                                int li_Counter = i + 1;

                                // Each button yields two rows for the activity: the value as
                                // Q1_RESULT_n and the caption as Q1_KEYWORDS_n, both incoming text
                                // parameters.
                                DataRow nQuickApprovalValuesRow = ds.Tables["WFACTIVITY_PARAM"].NewRow();
                                nQuickApprovalValuesRow["ID_PROCESS"] = iProcessId;
                                nQuickApprovalValuesRow["ID_ACTIVITY"] = drTemp["ID_ACTIVITY"];
                                nQuickApprovalValuesRow["PARAM"] = "Q1_RESULT_" + li_Counter.ToString();
                                nQuickApprovalValuesRow["DIRECTION"] = "IN";
                                nQuickApprovalValuesRow["MAPTO"] = "TEXT";
                                nQuickApprovalValuesRow["VALUE_TEXT"] = arrQuickApprovalValues[i];

                                DataRow nQuickApprovalTextRow = ds.Tables["WFACTIVITY_PARAM"].NewRow();
                                nQuickApprovalTextRow["ID_PROCESS"] = iProcessId;
                                nQuickApprovalTextRow["ID_ACTIVITY"] = drTemp["ID_ACTIVITY"];
                                nQuickApprovalTextRow["PARAM"] = "Q1_KEYWORDS_" + li_Counter.ToString();
                                nQuickApprovalTextRow["DIRECTION"] = "IN";
                                nQuickApprovalTextRow["MAPTO"] = "TEXT";
                                nQuickApprovalTextRow["VALUE_TEXT"] = arrQuickApprovalText[i];

                                // New rows are collected here rather than added at once, because
                                // adding to the Rows collection inside the foreach over it would
                                // invalidate the enumeration.
                                arrActivityBulk.Add(nQuickApprovalValuesRow);
                                arrActivityBulk.Add(nQuickApprovalTextRow);
                            }

                        }

                        //Bulk the updated  params to the process activities
                        if (arrActivityBulk.Count > 0)
                        {
                            // Rows are added only after the loop over the table has finished, and
                            // are then saved in a single update call.
                            foreach (DataRow drTemp in arrActivityBulk)
                            {
                                ds.Tables["WFACTIVITY_PARAM"].Rows.Add(drTemp);
                            }
                            objProcessWorkflowsManager.UpdateActivityParameter(ds, pageController.CurrentUserIdentity);
                        }

                    }

                }
            }
            catch
            {
                objProcessWorkflowsManager.RollBackTransaction();
                throw;
            }
            finally
            {
                if (ds != null) { ds.Dispose(); }
            }
        }

    }
}
