/*
 * Handles the save post of the process data administration dialog. It first checks that the user
 * administers the process. Then it deletes several data definitions, deletes one, creates
 * definitions from fields picked in a list, or adds or updates one definition with its default
 * value. Every branch builds or loads a DataSet spanning the WFRELDATA, WFPROCESS_RELDATA,
 * WFDATASET and WFDATASET_VALUE tables and passes it to ProcessDataManager, and a rename also
 * rewrites matching notification and transition conditions. On success the process date is updated
 * and a short page is written whose script either closes the parent dialog and refreshes its list,
 * or reposts to reload the form.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using System.Text;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDataPages
    {
        /// <summary>
        /// Reads all its input from the request through pageController and writes either an error
        /// message or the redirect page; any early return after an error skips the process date
        /// update and the redirect script.
        /// </summary>
        public static void Save(PageController pageController)
        {
            int intID;
            string strValueDateTime, strFileName;
            string strOldProcessDataName = "";
            bool boolWrongFormatDateTime = false;
            DateTime dateTime;
            HttpPostedFile httpPostedFile = null;

            DataSet dsProcessData;
            // drNewValue starts as null because it is only given a row when a value will be stored
            // or an existing value row is found; the later drNewValue?.Delete() relies on that.
            DataRow drProcessData, drProcessRelData, drDataset, drNewValue = null;

            ProcessFormManager opfm = null;

            string strView = pageController.GetHttpParameter("VIEW");
            int intIdRelData = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
            int intPageIndex = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string strSort = pageController.GetHttpParameter("SORTBY", "PROCESS_NAME");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            int intIdFolder = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            int intIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int intVersion = pageController.GetInt32HttpParameter("VERSION", 1);

            // Each character maps to itself and the list is passed to Helper.EncodeName with every
            // name; the select-list branch adds three more entries before encoding field names
            // taken from a file.
            KeyedList charsList = new()
            {
                { ".", "." },
                { "/", "/" },
                { "@", "@" },
                { " ", " " }
            };
            string strName = pageController.GetHttpParameter("NAME", string.Empty);
            // The name is only encoded when one was posted, so an empty NAME stays empty and goes
            // straight to the uniqueness check and the row.
            if (!string.IsNullOrEmpty(strName))
                strName = Helper.EncodeName(strName, true, charsList, pageController.AdministrationRestrictNamesToAnsi);
            string strDescription = pageController.GetHttpParameter("DESCRIPTION", string.Empty);
            string strIdDataType = pageController.GetHttpParameter("ID_DATATYPE", string.Empty);
            string strDirection = pageController.GetHttpParameter("DIRECTION", string.Empty);
            string strFormatString = pageController.GetHttpParameter("FORMAT_STRING", string.Empty);
            string strFormatCulture = pageController.GetHttpParameter("FORMAT_CULTURE", string.Empty);
            int intFormatPrecision = pageController.GetInt32HttpParameter("FORMAT_PRECISION", 0);
            int intFormatTimezone = pageController.GetInt32HttpParameter("FORMAT_TIMEZONE", 0);
            string strRestrictAll = pageController.GetHttpParameter("RESTRICT_ALL", "N");
            bool boolVisible = (pageController.GetHttpParameter("DATA_VISIBILITY", "N") == "Y");
            bool boolSearch = (pageController.GetHttpParameter("DATA_DEFAULT_SEARCH", "N") == "Y");
            bool boolDefaultColumn = (pageController.GetHttpParameter("DATA_DEFAULT_COLUMN", "N") == "Y");
            bool boolHomeColumn = (pageController.GetHttpParameter("DATA_HOME_COLUMN", "N") == "Y");
            int intDispSize = pageController.GetInt32HttpParameter("DISP_SIZE", -1);
            string strReadOnly = pageController.GetHttpParameter("READ_ONLY", "N");
            string strValueText = pageController.GetHttpParameter("VALUE_TEXT", string.Empty);
            string strFilenameEditor = pageController.GetHttpParameter("FILENAME_EDITOR", string.Empty);
            string strDataEditor = pageController.GetHttpParameter("DATA_EDITOR", string.Empty);
            bool boolFromEditor = (pageController.GetHttpParameter("FROM_EDITOR", "N") == "Y");
            // Only a FILE data type picks up the uploaded file, so for every other type
            // httpPostedFile stays null, which keeps it out of both the value-exists test and the
            // delete-file test.
            if (strIdDataType == "FILE")
                httpPostedFile = pageController.Request.Files["VALUE_FILE_UPDATE"];

            bool boolMultiDelRequest = (pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N") == "Y");
            bool boolDelRequest = (pageController.GetHttpParameter("DEL_REQUEST", "N") == "Y");
            bool boolDelFile = (pageController.GetHttpParameter("DEL_FILE_REQUEST", "N") == "Y");
            bool boolClose = (pageController.GetHttpParameter("CLOSE", "N") == "Y");

            string selectList = pageController.GetHttpParameter("SELECT_LIST", string.Empty);

            // "NO" is the form's way of saying no direction; the empty string is later written as
            // DBNull to DIRECTION.
            if (strDirection == "NO")
                strDirection = string.Empty;

            // A missing ID_RELDATA falls back to -1, so any negative identifier means a new
            // definition is being added rather than an existing one updated.
            bool boolAdd = (intIdRelData < 0);
            bool boolSelectList = !string.IsNullOrEmpty(selectList);
            ProcessDataManager pdm = new(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // The permission check comes before any database write and before the page header is
            // built, so an unauthorized request only gets the error message.
            if (!(pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsMemberOfProcessManager(intIdProcess)))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            WorkflowDataManager wdm = new(pageController.Settings);
            // opfm is only created for built-in form processes; the select-list branch uses it
            // only in that case, when the default value file is not XML.
            bool boolReadOnly = pdm.IsProcessReadOnly(intIdProcess);
            bool boolIsBuiltInForm = pdm.IsProcessBuiltInForm(intIdProcess);
            if (boolIsBuiltInForm)
                opfm = new ProcessFormManager(intIdProcess, pageController.DatabaseProviderName, pageController.DatabaseConnectionString, pageController.Settings);

            // A read-only process posts one VALUE_DATETIME field, which may be absent (null);
            // otherwise separate date and time fields are joined with a space, so even two empty
            // fields give " ", which is not empty and goes to the conversion below.
            if (boolReadOnly)
                strValueDateTime = pageController.GetHttpParameter("VALUE_DATETIME", null);
            else
                strValueDateTime = pageController.GetHttpParameter("VALUE_DATE", string.Empty) + " " + pageController.GetHttpParameter("VALUE_TIME", string.Empty);

            // After this block dateTime is either the converted UTC value or DateTime.MinValue
            // with boolWrongFormatDateTime set; the DATETIME case later only stores a value when
            // the flag is clear.
            if (!string.IsNullOrEmpty(strValueDateTime))
            {
                try
                {
                    dateTime = pageController.GetUtcFromLocal(strValueDateTime);
                }
                catch
                {
                    // Any exception from the conversion is treated as an unusable date rather than
                    // an error for the user.
                    dateTime = DateTime.MinValue;
                    boolWrongFormatDateTime = true;
                }
            }
            else
            {
                dateTime = DateTime.MinValue;
                boolWrongFormatDateTime = true;
            }

            double valueNumeric;
            // Presence of VALUE_NUMERIC is tested on the raw parameter because valueNumeric alone
            // cannot tell a missing field from a posted value; -1 is only the fallback handed to
            // GetDoubleHttpParameter.
            bool boolNumNull = (pageController.GetHttpParameter("VALUE_NUMERIC", null) == null);
            valueNumeric = pageController.GetDoubleHttpParameter("VALUE_NUMERIC", -1);
            // A value counts as supplied if any one input is present, whatever the data type: a
            // number, a usable date, non-empty text, editor content, an upload, or, for FILE, an
            // already stored value that is not being deleted. When this is false an existing value
            // row is deleted further down.
            bool boolValueExists = !boolNumNull || !boolWrongFormatDateTime || !string.IsNullOrEmpty(strValueText) || boolFromEditor ||
                httpPostedFile != null || (pdm.IsProcessDataTypeValueExist(intIdProcess, intIdRelData, strIdDataType) && (strIdDataType == "FILE") && !boolDelFile);

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDataPageTitle"), displayCancel: true, displayHelpButton: false, displayRefesh: true, doctype: "HTML 5", includePageHeaderContent: false, renderScriptManager: true, contentWithoutForm: "");
            // Branch order matters: a multiple delete wins over a single delete, which wins over a
            // selection list; only when none of these is requested is the definition added or
            // updated.
            if (boolMultiDelRequest)
            {
                //«if multiple data deleted»
                string[] destroyRequestList = pageController.GetHttpParameter("SELECTION", string.Empty).Split(Convert.ToChar(","));
                try
                {
                    foreach (string destroyRequest in destroyRequestList)
                    {
                        if (ConvertHelper.IsInt32(destroyRequest))
                        {
                            int idDataToDelete = Convert.ToInt32(destroyRequest);
                            // Deletion stops at the first identifier that may not be deleted;
                            // deletions already made for earlier identifiers in the list are not
                            // undone here, and display order is not recomputed on that path.
                            if (pdm.IsProcessDataDeletionAllowed(idDataToDelete, intIdProcess))
                                pdm.DeleteProcessData(idDataToDelete, intIdProcess, pageController.Settings);
                            else
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                                return;
                            }
                        }
                    }
                    // Display order is recomputed once after all deletions so the remaining
                    // definitions are renumbered in a single pass.
                    pdm.ReOrderProcessData(intIdProcess, pageController.CurrentUserIdentity.LanguageCode);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), ex);
                    return;
                }
            }
            else if (boolDelRequest)
            {
                //«if data deleted»
                if (!pdm.IsProcessDataDeletionAllowed(intIdRelData, intIdProcess))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDataDeletionNotAllowed"));
                    return;
                }

                try
                {
                    // Deletion and reordering share one try block, so a failure in either shows
                    // the unexpected-error message and skips the redirect page.
                    pdm.DeleteProcessData(intIdRelData, intIdProcess, pageController.Settings);
                    pdm.ReOrderProcessData(intIdProcess, pageController.CurrentUserIdentity.LanguageCode);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
            }
            else if (boolSelectList)
            {
                //«else select data from list»
                bool isProcessRelDataStoreInDatabase = pdm.IsProcessRelDataStoreInDatabase(intIdProcess);
                // The field catalogue comes from the default value of the definition given by
                // ID_RELDATA: its file name decides whether fields are read from that XML file or
                // from the built-in form.
                intID = pdm.GetDataSetDefaultId(intIdRelData, intIdProcess);
                strFileName = DataAccess.GetStringFieldValue(wdm.GetWorkflowDataValue(intID, new[] { "VALUE_FILE_NAME" }), "VALUE_FILE_NAME");
                DataSet dsFields = null;
                if (strFileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    Hashtable xPathAllFields = new();
                    Hashtable orderedFields = new();
                    // The two hashtables are filled by GetXmlFields and not used afterwards here;
                    // rows are read from the NewDataSet/Table1 path of the file.
                    dsFields = pdm.GetXmlFields(xPathAllFields, orderedFields, "NewDataSet/Table1", true, intID, pageController.Settings);
                }
                else if (boolIsBuiltInForm)
                    dsFields = opfm.GetFieldsDataSet();

                // UnEncode space for name field, in case of encoded character into file
                charsList.Add("[", "[");
                // These extra characters are added only for this branch and only affect the names
                // encoded inside the loop below, which pass false as the second argument instead
                // of true.
                charsList.Add("]", "]");
                charsList.Add("=", "=");
                // With no field catalogue, for example a non-XML file in a process that is not a
                // built-in form, nothing is created but the redirect page is still written.
                if (dsFields != null)
                {
                    foreach (string nameSelected in selectList.Split([","], StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Names that are already defined on the process are skipped silently;
                        // passing -1 excludes no existing definition from the duplicate check.
                        strName = string.IsNullOrEmpty(nameSelected) ? string.Empty : Helper.EncodeName(nameSelected.Trim(), false, charsList, pageController.AdministrationRestrictNamesToAnsi);
                        if (!string.IsNullOrEmpty(strName) && !pdm.ProcessDataExists(intIdProcess, strName, -1))
                        {
                            // Single quotes are doubled so a name such as O'Brien stays inside the
                            // RowFilter string literal; a selected name not found in the catalogue
                            // creates nothing.
                            dsFields.Tables[0].DefaultView.RowFilter = "FIELD_NAME='" + strName.Replace("'", "''") + "'";
                            if (dsFields.Tables[0].DefaultView.Count > 0)
                            {
                                strName = DataAccess.GetStringFieldValue(dsFields.Tables[0].DefaultView[0], "FIELD_NAME");
                                strDescription = DataAccess.GetStringFieldValue(dsFields.Tables[0].DefaultView[0], "FIELD_DESCRIPTION");
                                strIdDataType = DataAccess.GetStringFieldValue(dsFields.Tables[0].DefaultView[0], "FIELD_DATATYPE");
                                strValueText = DataAccess.GetStringFieldValue(dsFields.Tables[0].DefaultView[0], "FIELD_DEFAULT_VALUE", string.Empty);
                                // From here on, whether a value exists depends only on the field's
                                // default value, overriding whatever the request said.
                                boolValueExists = !string.IsNullOrEmpty(strValueText);

                                // A missing description falls back to the name and a missing type
                                // to TEXT, so every created definition has both.
                                if (string.IsNullOrEmpty(strDescription))
                                    strDescription = strName;
                                if (string.IsNullOrEmpty(strIdDataType))
                                    strIdDataType = "TEXT";
                                if (boolValueExists)
                                {
                                    switch (strIdDataType)
                                    {
                                        case "TEXT":
                                            strValueText = DataAccess.GetStringFieldValue(dsFields.Tables[0].DefaultView[0], "FIELD_DEFAULT_VALUE");

                                            break;
                                        case "NUMERIC":
                                            try
                                            {
                                                valueNumeric = Convert.ToDouble(DataAccess.GetStringFieldValue(dsFields.Tables[0].DefaultView[0], "FIELD_DEFAULT_VALUE"));
                                            }
                                            catch
                                            {
                                                boolValueExists = false;
                                            }

                                            break;
                                        case "DATETIME":
                                            try
                                            {
                                                // The default text is parsed as local time and
                                                // converted to UTC; a failed parse, or a result
                                                // equal to DateTime.MinValue, leaves the definition
                                                // without a value.
                                                dateTime = pageController.GetUtcFromLocal(Convert.ToDateTime(DataAccess.GetStringFieldValue(dsFields.Tables[0].DefaultView[0], "FIELD_DEFAULT_VALUE")));
                                            }
                                            catch
                                            {
                                                boolValueExists = false;
                                            }

                                            if (dateTime == DateTime.MinValue)
                                                boolValueExists = false;

                                            break;
                                        case "FILE":
                                            // FILE fields never get a default value from the
                                            // catalogue, since there is no file content to store.
                                            boolValueExists = false;

                                            break;
                                    }
                                }

                                // Each selected field gets its own fresh DataSet, identifiers and
                                // display order, and is saved on its own before the next name is
                                // handled.
                                dsProcessData = pdm.GetEmptyProcessData();

                                drProcessData = dsProcessData.Tables["WFRELDATA"].NewRow();
                                drProcessRelData = dsProcessData.Tables["WFPROCESS_RELDATA"].NewRow();
                                drDataset = dsProcessData.Tables["WFDATASET"].NewRow();
                                drNewValue = dsProcessData.Tables["WFDATASET_VALUE"].NewRow();

                                // intIdRelData is overwritten for each created definition, so the
                                // redirect later posts the identifier of the last one created, or
                                // the original value if none were created.
                                intIdRelData = pdm.GetNewProcessDataIdentifier();
                                drProcessData["ID_RELDATA"] = intIdRelData;
                                drProcessRelData["ID_RELDATA"] = intIdRelData;
                                // The new dataset identifier links three tables: the default
                                // dataset of the process relation, the dataset row itself, and its
                                // value row.
                                intID = pdm.GetWfCounter("WFDATASET.ID_DATASET");
                                drProcessRelData["ID_DATASET_DEFAULT"] = intID;
                                drDataset["ID_DATASET"] = intID;
                                drNewValue["ID_DATASET"] = intID;
                                drProcessRelData["DISP_ORDER"] = pdm.GetNewProcessDataDispOrder(intIdProcess);
                                drDataset["DATE_CREATION"] = DateTime.UtcNow;
                                drDataset["DATE_UPDATE"] = DateTime.UtcNow;
                                drDataset["RUNTIME"] = "N";
                                drDataset["STOREINDB"] = isProcessRelDataStoreInDatabase ? "Y" : "N";

                                drProcessData["ID_PROCESS"] = intIdProcess;
                                drProcessData["NAME"] = strName;
                                drProcessData["DESCRIPTION"] = strDescription;
                                // Format settings come from the request and are the same for every
                                // created definition, while the display flags below are fixed
                                // defaults rather than posted values.
                                drProcessData["FORMAT_STRING"] = strFormatString;
                                drProcessData["FORMAT_CULTURE"] = strFormatCulture;
                                drProcessData["FORMAT_PRECISION"] = intFormatPrecision;
                                drProcessData["FORMAT_TIMEZONE"] = intFormatTimezone;
                                drProcessData["ID_DATATYPE"] = strIdDataType;
                                drDataset["ID_DATATYPE"] = strIdDataType;

                                drProcessRelData["ID_PROCESS"] = intIdProcess;
                                if (!string.IsNullOrEmpty(strDirection))
                                    drProcessRelData["DIRECTION"] = strDirection;
                                else
                                    drProcessRelData["DIRECTION"] = DBNull.Value;
                                drProcessRelData["RESTRICT_ALL"] = "N";
                                drProcessRelData["VISIBLE"] = "Y";
                                drProcessRelData["DISP_SEARCH"] = "N";
                                drProcessRelData["DISP_LIST"] = "N";
                                drProcessRelData["DISP_HOME"] = "N";
                                drProcessRelData["DISP_SIZE"] = DBNull.Value;
                                drProcessRelData["READ_ONLY"] = "N";

                                dsProcessData.Tables["WFRELDATA"].Rows.Add(drProcessData);
                                dsProcessData.Tables["WFPROCESS_RELDATA"].Rows.Add(drProcessRelData);
                                dsProcessData.Tables["WFDATASET"].Rows.Add(drDataset);
                                // The value row is only added when a default survived parsing,
                                // with NUM_VALUE set to 1 and only the column matching the type
                                // filled.
                                if (boolValueExists)
                                {
                                    drNewValue["NUM_VALUE"] = 1;

                                    switch (strIdDataType)
                                    {
                                        case "TEXT":
                                            drNewValue["VALUE_TEXT"] = strValueText;

                                            break;
                                        case "DATETIME":
                                            drNewValue["VALUE_DATETIME"] = dateTime;

                                            break;
                                        case "NUMERIC":
                                            drNewValue["VALUE_NUMERIC"] = valueNumeric;

                                            break;
                                    }

                                    dsProcessData.Tables["WFDATASET_VALUE"].Rows.Add(drNewValue);
                                }

                                pdm.UpdateProcessData(dsProcessData);
                            }
                        }
                    }
                    // The field catalogue is disposed only when one was loaded; the null case
                    // never reaches this line.
                    dsFields.Dispose();
                }
            }
            else
            {
                //«if update or add data»
                try
                {
                    // Passing intIdRelData excludes the record being edited, so saving an
                    // unchanged name is accepted; on add the identifier is negative and every
                    // existing name counts.
                    if (pdm.ProcessDataExists(intIdProcess, strName, intIdRelData))
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                            pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueProcessDataName")),
                            true, onClientClickTryAgainButton: "closeDataDialog()");
                        return;
                    }

                    if (boolAdd)
                    {
                        // A new definition starts from the empty table structure; a value row is
                        // created only when a value was supplied, which keeps drNewValue null
                        // otherwise.
                        dsProcessData = pdm.GetEmptyProcessData();
                        drProcessData = dsProcessData.Tables["WFRELDATA"].NewRow();
                        drProcessRelData = dsProcessData.Tables["WFPROCESS_RELDATA"].NewRow();
                        drDataset = dsProcessData.Tables["WFDATASET"].NewRow();
                        if (boolValueExists)
                            drNewValue = dsProcessData.Tables["WFDATASET_VALUE"].NewRow();
                    }
                    else
                    {
                        // On update the first row of each table is taken as the definition being
                        // edited, so the load must return rows for all three tables.
                        dsProcessData = pdm.GetProcessData(intIdRelData);
                        drProcessData = dsProcessData.Tables["WFRELDATA"].Rows[0];
                        drProcessRelData = dsProcessData.Tables["WFPROCESS_RELDATA"].Rows[0];
                        drDataset = dsProcessData.Tables["WFDATASET"].Rows[0];

                        // The earlier permission check was made against the posted ID_PROCESS;
                        // this ties the loaded record to that same process so a record of another
                        // process is refused.
                        if (DataAccess.GetInt32FieldValue(drProcessData, "ID_PROCESS", -1) != intIdProcess)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                            return;
                        }

                        // The old name is kept for rewriting conditions after the save, when it
                        // may have changed.
                        strOldProcessDataName = drProcessData["NAME"].ToString();
                        if (dsProcessData.Tables["WFDATASET_VALUE"].Rows.Count > 0)
                        {
                            drNewValue = dsProcessData.Tables["WFDATASET_VALUE"].Rows[0];

                            if (!boolDelFile)
                                boolDelFile = ((DataAccess.GetStringFieldValue(drProcessData, "ID_DATATYPE") == "FILE") && ((strIdDataType != "FILE") || ((strIdDataType == "FILE") && (httpPostedFile != null))));

                            if (boolDelFile)
                            {
                                // After the stored value is deleted the definition is reloaded so
                                // the rows below reflect the state without that value, and a fresh
                                // value row is created if a new value is coming.
                                wdm.DeleteWorkflowDataValue(DataAccess.GetInt32FieldValue(drDataset, "ID_DATASET", -1));
                                dsProcessData = pdm.GetProcessData(intIdRelData);
                                drProcessData = dsProcessData.Tables["WFRELDATA"].Rows[0];
                                drProcessRelData = dsProcessData.Tables["WFPROCESS_RELDATA"].Rows[0];
                                drDataset = dsProcessData.Tables["WFDATASET"].Rows[0];

                                if (boolValueExists)
                                    drNewValue = dsProcessData.Tables["WFDATASET_VALUE"].NewRow();
                            }
                        }
                        else if (boolValueExists)
                            drNewValue = dsProcessData.Tables["WFDATASET_VALUE"].NewRow();
                    }

                    if (boolAdd)
                    {
                        // Identifiers and display order are only assigned on add; on update the
                        // existing dataset identifier is reused for the value row.
                        intIdRelData = pdm.GetNewProcessDataIdentifier();
                        drProcessData["ID_RELDATA"] = intIdRelData;
                        drProcessRelData["ID_RELDATA"] = intIdRelData;
                        intID = pdm.GetWfCounter("WFDATASET.ID_DATASET");
                        drProcessRelData["ID_DATASET_DEFAULT"] = intID;
                        drDataset["ID_DATASET"] = intID;
                        if (boolValueExists)
                            drNewValue["ID_DATASET"] = intID;
                        drProcessRelData["DISP_ORDER"] = pdm.GetNewProcessDataDispOrder(intIdProcess);

                        drDataset["DATE_CREATION"] = DateTime.UtcNow;
                        drDataset["DATE_UPDATE"] = DateTime.UtcNow;
                        drDataset["RUNTIME"] = "N";
                    }
                    else
                    {
                        intID = DataAccess.GetInt32FieldValue(drDataset, "ID_DATASET", -1);
                        if (boolValueExists)
                            drNewValue["ID_DATASET"] = intID;
                    }
                    // The storage location is re-read from the process on each save and is also
                    // what the FILE case below checks to choose between database content and a
                    // file on disk.
                    drDataset["STOREINDB"] = pdm.IsProcessRelDataStoreInDatabase(intIdProcess) ? "Y" : "N";

                    drProcessData["ID_PROCESS"] = intIdProcess;
                    drProcessData["NAME"] = strName;
                    drProcessData["DESCRIPTION"] = strDescription;
                    drProcessData["FORMAT_STRING"] = strFormatString;
                    drProcessData["FORMAT_CULTURE"] = strFormatCulture;
                    drProcessData["FORMAT_PRECISION"] = intFormatPrecision;
                    drProcessData["FORMAT_TIMEZONE"] = intFormatTimezone;
                    drProcessData["ID_DATATYPE"] = strIdDataType;
                    drDataset["ID_DATATYPE"] = strIdDataType;

                    drProcessRelData["ID_PROCESS"] = intIdProcess;
                    //«if not readonly»
                    if (!boolReadOnly)
                    {
                        if (!string.IsNullOrEmpty(strDirection))
                            drProcessRelData["DIRECTION"] = strDirection;
                        else
                            drProcessRelData["DIRECTION"] = DBNull.Value;
                        drProcessRelData["RESTRICT_ALL"] = strRestrictAll;
                        if (strRestrictAll == "Y")
                            pdm.UpdateRestrictParticipant(intIdProcess, intIdRelData, new ArrayList(0));
                        drProcessRelData["READ_ONLY"] = strReadOnly;
                    }
                    drProcessRelData["VISIBLE"] = boolVisible ? "Y" : "N";
                    drProcessRelData["DISP_SEARCH"] = boolSearch ? "Y" : "N";
                    drProcessRelData["DISP_LIST"] = boolDefaultColumn ? "Y" : "N";
                    drProcessRelData["DISP_HOME"] = boolHomeColumn ? "Y" : "N";
                    // A missing DISP_SIZE falls back to -1, and any negative size is stored as
                    // DBNull.
                    if (intDispSize < 0)
                        drProcessRelData["DISP_SIZE"] = DBNull.Value;
                    else
                        drProcessRelData["DISP_SIZE"] = intDispSize;

                    //«if value exists, add</update/delete(value=null) value»
                    if (boolValueExists)
                    {
                        // File metadata is cleared only when the new type is not FILE, so an
                        // existing file keeps its name and size when a FILE definition is saved
                        // without a new upload.
                        if (strIdDataType != "FILE")
                        {
                            drNewValue["VALUE_FILE_NAME"] = DBNull.Value;
                            drNewValue["VALUE_FILE_CONTENTTYPE"] = DBNull.Value;
                            drNewValue["VALUE_FILE_SIZE"] = DBNull.Value;
                            drNewValue["VALUE_FILE_DESCRIPTION"] = DBNull.Value;
                            drNewValue["VALUE_FILE_ORIGINALPATH"] = DBNull.Value;
                            drNewValue["VALUE_FILE_DATELASTMODIFIED"] = DBNull.Value;
                        }
                        // All typed columns are cleared first and then only the one matching the
                        // type is filled, so changing the type from TEXT to NUMERIC leaves no
                        // stale text behind.
                        drNewValue["VALUE_TEXT"] = DBNull.Value;
                        drNewValue["VALUE_DATETIME"] = DBNull.Value;
                        drNewValue["VALUE_NUMERIC"] = DBNull.Value;

                        drNewValue["NUM_VALUE"] = 1;
                        switch (strIdDataType)
                        {
                            case "TEXT":

                                if (!string.IsNullOrEmpty(strValueText))
                                    drNewValue["VALUE_TEXT"] = strValueText;

                                break;
                            case "DATETIME":

                                if (!boolWrongFormatDateTime)
                                    drNewValue["VALUE_DATETIME"] = dateTime;

                                break;
                            case "NUMERIC":

                                if (!boolNumNull)
                                    drNewValue["VALUE_NUMERIC"] = valueNumeric;

                                break;
                            case "FILE":
                                // An existing file name is reused for the stored copy; null means
                                // no file value yet.
                                strFileName = DataAccess.GetStringFieldValue(drNewValue, "VALUE_FILE_NAME", null);

                                if (httpPostedFile != null)
                                {
                                    // if current value type is already a file, then we update this value
                                    // else we create a new value[1]
                                    if (strFileName == null)
                                    {
                                        // A new stored name is built from the dataset identifier,
                                        // for example identifier 42 and upload report.pdf give
                                        // 42-1.pdf.
                                        strFileName = intID + "-1" + System.IO.Path.GetExtension(httpPostedFile.FileName);
                                    }
                                    // on ne garde pas l'extension du fichier stocké mais celle provenant de l'upload
                                    if (strFileName.LastIndexOf('.') >= 0 && httpPostedFile.FileName.LastIndexOf('.') >= 0)
                                        strFileName = strFileName.Substring(0, strFileName.LastIndexOf('.')) + httpPostedFile.FileName.Substring(httpPostedFile.FileName.LastIndexOf('.'));

                                    // With database storage the upload is read into
                                    // VALUE_FILE_CONTENT, with 65536 passed as the buffer size;
                                    // otherwise it is saved under the folder derived from the
                                    // dataset's creation date, falling back to now when none is
                                    // set.
                                    if (DataAccess.GetStringFieldValue(drDataset, "STOREINDB", "N") == "Y")
                                        drNewValue["VALUE_FILE_CONTENT"] = Helper.StreamToByteArray(httpPostedFile.InputStream, 65536);
                                    else
                                        httpPostedFile.SaveAs(wdm.CreateWorkflowDataFileFolder(DataAccess.GetDateTimeFieldValue(drDataset, "DATE_CREATION", DateTime.UtcNow), false) + "/" + strFileName);

                                    drDataset["DATE_UPDATE"] = DateTime.UtcNow;

                                    // The row records the uploaded file's own name and path, while
                                    // strFileName only names the copy written to disk.
                                    drNewValue["VALUE_FILE_NAME"] = System.IO.Path.GetFileName(httpPostedFile.FileName);
                                    drNewValue["VALUE_FILE_CONTENTTYPE"] = httpPostedFile.ContentType;
                                    drNewValue["VALUE_FILE_SIZE"] = httpPostedFile.ContentLength;
                                    drNewValue["VALUE_FILE_ORIGINALPATH"] = httpPostedFile.FileName;
                                    drNewValue["VALUE_FILE_DATELASTMODIFIED"] = DateTime.UtcNow;
                                }

                                else if (boolFromEditor)
                                {
                                    // Editor content always gets a stored name from the dataset
                                    // identifier and the editor file's extension, replacing any
                                    // earlier stored name.
                                    strFileName = intID + "-1" + System.IO.Path.GetExtension(strFilenameEditor);
                                    // An editor name with no base part, such as ".txt", is renamed
                                    // after the definition, for example Notes.txt for a definition
                                    // named Notes.
                                    if (System.IO.Path.GetFileNameWithoutExtension(strFilenameEditor) == "")
                                        strFilenameEditor = strName + System.IO.Path.GetExtension(strFilenameEditor);


                                    if (DataAccess.GetStringFieldValue(drDataset, "STOREINDB", "N") == "Y")
                                    {
                                        // Database storage keeps the UTF-8 bytes of the text and
                                        // records their count as the size.
                                        byte[] fileContents = Encoding.UTF8.GetBytes(strDataEditor);
                                        drNewValue["VALUE_FILE_CONTENT"] = fileContents;
                                        drNewValue["VALUE_FILE_SIZE"] = fileContents.Length;
                                    }
                                    else
                                    {
                                        string filePath = wdm.CreateWorkflowDataFileFolder(DataAccess.GetDateTimeFieldValue(drDataset, "DATE_CREATION", DateTime.UtcNow), false) + "/" + strFileName;
                                        using (StreamWriter writer = new(filePath, false, Encoding.UTF8))
                                        {
                                            writer.Write(strDataEditor);
                                            writer.Close();
                                            writer.Dispose();
                                        }
                                        // The size is read back from disk after writing, so it
                                        // includes everything the UTF-8 writer emitted, including
                                        // its byte order mark.
                                        drNewValue["VALUE_FILE_SIZE"] = new System.IO.FileInfo(filePath).Length;
                                    }

                                    drDataset["DATE_UPDATE"] = DateTime.UtcNow;

                                    drNewValue["VALUE_FILE_NAME"] = System.IO.Path.GetFileName(strFilenameEditor);
                                    // The content type is derived from the editor file name's
                                    // extension.
                                    drNewValue["VALUE_FILE_CONTENTTYPE"] = System.Web.MimeMapping.GetMimeMapping(strFilenameEditor);
                                    drNewValue["VALUE_FILE_ORIGINALPATH"] = strFilenameEditor;
                                    drNewValue["VALUE_FILE_DATELASTMODIFIED"] = DateTime.UtcNow;
                                }
                                break;
                        }
                    }
                    else
                        drNewValue?.Delete(); //«else delete any value»

                    if (boolAdd)
                    {
                        dsProcessData.Tables["WFRELDATA"].Rows.Add(drProcessData);
                        dsProcessData.Tables["WFPROCESS_RELDATA"].Rows.Add(drProcessRelData);
                        dsProcessData.Tables["WFDATASET"].Rows.Add(drDataset);
                    }

                    // Only a newly created value row needs adding; an existing one is already in
                    // the table and is saved as modified or deleted.
                    if ((dsProcessData.Tables["WFDATASET_VALUE"].Rows.Count == 0) & boolValueExists)
                        dsProcessData.Tables["WFDATASET_VALUE"].Rows.Add(drNewValue);

                    // All table changes, including additions, edits and the value row deletion,
                    // are persisted in one call before the condition rewrite.
                    pdm.UpdateProcessData(dsProcessData);
                    dsProcessData.Dispose();

                    // Update all notification conditions and transition conditions
                    if (!boolAdd)
                    {
                        ProcessWorkflowsManager pwm = new(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                        FilterCriteriaCollection fcc = new FilterCriteriaCollection();
                        fcc.Add(new FilterCriteria("ID_PROCESS", intIdProcess, ComparisonOperators.Equal));
                        // Conditions refer to data by name in angle brackets; the filter selects
                        // notifications and transitions of this process whose condition matches
                        // the old name.
                        fcc.Add(new FilterCriteria("CONDITION", "<" + strOldProcessDataName + ">", ComparisonOperators.Like));

                        dsProcessData = pwm.GetActivityNotifications(null, null, fcc);
                        if (dsProcessData.Tables["WFACTIVITY_NOTIFY"].Rows.Count > 0)
                        {
                            foreach (DataRow drNotifyRow in dsProcessData.Tables["WFACTIVITY_NOTIFY"].Rows)
                            {
                                string condition = drNotifyRow["CONDITION"].ToString();
                                // Replace is case-sensitive, so only upper-case references change:
                                // old name Amount and new name " Total " turn <AMOUNT> into
                                // <TOTAL>. When the name is unchanged the text stays the same but
                                // is still saved.
                                condition = condition.Replace("<" + strOldProcessDataName.ToUpper() + ">", "<" + strName.Trim().ToUpper() + ">");
                                drNotifyRow["CONDITION"] = condition;
                            }
                            pwm.UpdateActivityNotification(dsProcessData, pageController.CurrentUserIdentity);
                        }
                        dsProcessData.Dispose();

                        // The same filter is reused for transitions, and the DataSet variable is
                        // reassigned to each result in turn.
                        dsProcessData = pwm.GetProcessTransitions(null, null, fcc);
                        if (dsProcessData.Tables["WFPROCESS_TRANSITION"].Rows.Count > 0)
                        {
                            foreach (DataRow drActivityRow in dsProcessData.Tables["WFPROCESS_TRANSITION"].Rows)
                            {
                                string condition = drActivityRow["CONDITION"].ToString();
                                condition = condition.Replace("<" + strOldProcessDataName.ToUpper() + ">", "<" + strName.Trim().ToUpper() + ">");
                                drActivityRow["CONDITION"] = condition;
                            }
                            pwm.UpdateProcessCondition(dsProcessData, pageController.CurrentUserIdentity);
                        }
                        dsProcessData.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
            }

            // Reached only when the chosen branch succeeded, so the process modification date is
            // touched once per successful save or deletion.
            pdm.UpdateProcessDate(intIdProcess, pageController.CurrentUserIdentity);

            pageController.Write("<body>");
            // The form reposts to the same script with the hidden fields below so the page can
            // reload with its list position, sort and filters intact.
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);

            // After a multiple delete the repost returns to the list; every other case returns to
            // the data form.
            pageController.RegisterHiddenField("QUERY", boolMultiDelRequest ? "PROCESS_DATA_LIST" : "PROCESS_DATA_FORM");

            // On add this is the newly assigned identifier, so the reloaded form shows the saved
            // record rather than an empty one.
            pageController.RegisterHiddenField("ID_RELDATA", intIdRelData);
            pageController.RegisterHiddenField("ID_FOLDER", intIdFolder);
            pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
            pageController.RegisterHiddenField("VERSION", intVersion);
            pageController.RegisterHiddenField("SORTBY", strSort);
            pageController.RegisterHiddenField("ORDER", strOrder);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", intPageIndex);
            pageController.RegisterHiddenField("VIEW", strView ?? string.Empty);
            pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
            pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));

            pageController.Write("</form>");
            pageController.Write("<script type=\"text/javascript\">");
            // Single delete, close and list selection close the parent dialog and refresh the
            // parent list; the close handler is first replaced with an empty function so closing
            // does not run its usual callback.
            if (boolDelRequest | boolClose | boolSelectList)
            {
                pageController.Write("if(window.parent.$WFD_DATA !== undefined) { window.parent.$WFD_DATA.dialog({ close : function(){} });  window.parent.$WFD_DATA.dialog('close'); }");
                pageController.Write("if(window.parent.$WFD_SHOW_LIST_DATA_DOC != null) { window.parent.$WFD_SHOW_LIST_DATA_DOC.getElementById('FORM_REFRESH').submit(); }");
            }
            else
            {
                // Every other outcome, multiple delete included, flags the parent that data
                // changed and submits the repost form.
                pageController.Write("window.parent.$WFD_DATA_CHANGED = true; ");
                pageController.Write("document.getElementById('FORM_REDIR').submit();");
            }
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
