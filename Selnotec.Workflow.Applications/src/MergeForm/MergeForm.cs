/*
 * Merges field data from other forms into the workflow's FORM_DATA dataset and, when FORM_ARCHIVE
 * is set, merges HTML sections from other archives into it, returning the updated context XML.
 * Merge loads settings, the temp folder and the daily log path, reads FORM_DATA into a DataSet,
 * and hands it to MergeFormData. MergeFormData walks FORM_DATA_SOURCE1, 2 and onward, copying
 * whole tables through ReplaceTable and single fields of Table1 through MergeColumn.
 * MergeFormArchive then does the same for FORM_ARCHIVE_SOURCEn through MergeSection. Each merge
 * writes its result to a new temp file and points the context's file reference at it. The instance
 * fields are set in Merge and read by the other methods, so Merge must run first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;
using DalviVio.My.Data;
using LogsHelper = Selnotec.My.Logs.LogsHelper;
using Selnotec.My.IO;
using Selnotec.My.Convertion;
using System.IO;
using DalviVio.My;
using HtmlAgilityPack;

namespace Selnotec.Workflow.Applications.MergeForm
{
    /// <summary>
    /// This class merges the FORM_DATA parameter with the form data of other forms (FORM_DATA_SOURCE parameters),
    /// and optionally the FORM_ARCHIVE parameter with the archives of other forms (FORM_ARCHIVE_SOURCE parameters).
    /// </summary>
    public class MergeForm
    {
        private const LogsHelper.LogLevel DefaultLogLevel = LogsHelper.LogLevel.None;
        /// <summary>
        /// Appended to the application data path; merged outputs are written under dated folders
        /// that IOHelper creates below this path.
        /// </summary>
        private const string FilePath = @"\Files\MergeForm";
        private const string LogPath = @"\LogFiles\MergeForm";
        private const string FormDataParam = "FORM_DATA";

        private string tempFolderPath;
        private string logFilePath;
        /// <summary>
        /// Holds "#&lt;request&gt;;" only when Table1 has both CURRENT_REQUEST and CURRENT_ACTION.
        /// While unset it is null and adds nothing to log lines, but a value set by an earlier
        /// Merge on the same instance is kept.
        /// </summary>
        private string logPrefix;
        private LogsHelper.LogLevel currentLogLevel;

        /// <summary>
        ///  Merge context 
        /// </summary>
        /// <param name="workflowContext">Context XML</param>
        /// <returns>Context XML</returns>
        public string Merge(string workflowContext)
        {

            ContextParameters contextDalviVio = new ContextParameters(workflowContext);
            Helper.InitConfiguration(ref contextDalviVio, out Configuration config, out string appDataPath);
            // Cleanup runs only when this setting parses to true; the default passed is false.
            bool enableFileCleanUp = ConvertHelper.Parse(config.AppSettings.Settings["MergeFormEnableFilesCleanUp"]?.Value, false);
            this.currentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config.AppSettings.Settings["MergeFormLogLevel"]?.Value, 0);
            this.tempFolderPath = appDataPath + FilePath;
            DateTime now = DateTime.UtcNow;
            // One log file per UTC day, for example ...\LogFiles\MergeForm\YYYY-MM-DD.log.
            this.logFilePath = $@"{appDataPath}{LogPath}\{now.Year:D4}-{now.Month:D2}-{now.Day:D2}.log";

            this.WriteLog("MergeForm: BEGIN", LogsHelper.LogLevel.All);

            if (enableFileCleanUp)
            {
                try
                {
                    this.WriteLog("MergeForm: Deleting temporal folders...", LogsHelper.LogLevel.All);
                    // A cleanup failure is logged at Information level and does not stop the
                    // merge.
                    IOHelper.DeleteTemporalFolders(this.tempFolderPath, DateTime.UtcNow);
                }
                catch (Exception e)
                {
                    this.WriteLog("MergeForm: " + e.Message, LogsHelper.LogLevel.Information);
                }
            }

            // Get the context parameters
            this.WriteLog("MergeForm: Reading the context parameters", LogsHelper.LogLevel.All);
            // FORM_DATA must exist and be a file reference; otherwise the context is disposed and
            // an ArgumentException is thrown.
            if (contextDalviVio.Contains(FormDataParam) && contextDalviVio[FormDataParam].Type == typeof(DalviVio.My.Data.ContextFileReference))
            {
                this.WriteLog("MergeForm: Reading the FORM_DATA parameter.", LogsHelper.LogLevel.All);
                DalviVio.My.Data.ContextFileReference formDataSource = (DalviVio.My.Data.ContextFileReference)contextDalviVio[FormDataParam].Value;
                XmlReader reader = null; DataSet dsSource = null;

                try
                {
                    reader = new XmlTextReader(formDataSource.Path);
                    dsSource = new DataSet();
                    dsSource.ReadXml(reader);
                    // The reader is closed right after loading; the finally block closes it again
                    // if an exception skipped this line.
                    reader.Close();

                    // Table1 must exist, or the indexer returns null and this line throws. Rows[0]
                    // requires at least one row.
                    if (dsSource.Tables["Table1"].Columns.Contains("CURRENT_REQUEST") && dsSource.Tables["Table1"].Columns.Contains("CURRENT_ACTION"))
                    {
                        this.logPrefix = $"#{dsSource.Tables["Table1"].Rows[0]["CURRENT_REQUEST"]};";
                        this.WriteLog($@"Current request: #{dsSource.Tables["Table1"].Rows[0]["CURRENT_REQUEST"]}", LogsHelper.LogLevel.All);
                    }

                    // Merge forms
                    this.MergeFormData(contextDalviVio, dsSource);
                }
                finally
                {
                    if (reader != null) { reader.Close(); }

                    // The dataset is disposed only after MergeFormData has already written it to
                    // the temp file.
                    dsSource?.Dispose();
                }
            }
            else
            {
                // The context is disposed before the exception, because no result XML will be
                // produced.
                contextDalviVio.Dispose();

                this.WriteLog("MergeForm: The FORM_DATA parameter is missing or invalid.", LogsHelper.LogLevel.Information);
                throw new ArgumentException("The FORM_DATA parameter is missing or invalid.");
            }

            // Merge the optional FORM_ARCHIVE form, if present
            this.MergeFormArchive(contextDalviVio);

            // GetXml is called after both merges so that the repointed FORM_DATA and FORM_ARCHIVE
            // references are included.
            string contextReturn = contextDalviVio.GetXml();

            contextDalviVio.Dispose();

            // The whole returned context XML is logged at the All level.
            this.WriteLog("MergeForm: contextReturn: " + contextReturn, LogsHelper.LogLevel.All);
            this.WriteLog("MergeForm: END", LogsHelper.LogLevel.All);

            return contextReturn;
        }


        /// <summary>
        /// Applies the numbered sources to dsTarget in ascending order, so when two sources supply
        /// the same table or field, the higher-numbered one wins. It always rewrites FORM_DATA,
        /// even when no source is present.
        /// </summary>
        private void MergeFormData(ContextParameters contextDalviVio, DataSet dsTarget)
        {
            // Numbering starts at 1, and the loop stops at the first number that is missing or not
            // a file reference. With only SOURCE1 and SOURCE3 set, SOURCE3 is never read.
            int formDataSuffixInt = 1;
            string formDataSuffixStr = "FORM_DATA_SOURCE" + formDataSuffixInt.ToString();
            string formFieldsMergeSuffixStr = "FORM_FIELDS_MERGE" + formDataSuffixInt.ToString();
            // One reader variable is reused across iterations; the finally block below closes
            // whichever reader is current.
            XmlReader reader = null;

            this.WriteLog("MergeFormData: BEGIN", LogsHelper.LogLevel.All);

            while (contextDalviVio.Contains(formDataSuffixStr) && contextDalviVio[formDataSuffixStr].Type == typeof(DalviVio.My.Data.ContextFileReference))
            {
                this.WriteLog("MergeFormData: Reading the " + formDataSuffixStr + " parameter.", LogsHelper.LogLevel.All);
                DalviVio.My.Data.ContextFileReference formDataSource = (DalviVio.My.Data.ContextFileReference)contextDalviVio[formDataSuffixStr].Value;
                // An empty path still advances both parameter names, so the walk continues to the
                // next number.
                if (string.IsNullOrEmpty(formDataSource.Path))
                {
                    this.WriteLog("MergeFormData: " + formDataSuffixStr + " is null or empty, skipping to the next parameter.", LogsHelper.LogLevel.All);
                    formDataSuffixInt++;
                    formDataSuffixStr = "FORM_DATA_SOURCE" + formDataSuffixInt.ToString();
                    formFieldsMergeSuffixStr = "FORM_FIELDS_MERGE" + formDataSuffixInt.ToString();
                    continue;
                }

                string[] fieldsToMerge = null;
                // FORM_FIELDS_MERGEn is a comma-separated list of table or field names. Split does
                // not trim, so "A, B" looks for " B".
                if (contextDalviVio.Contains(formFieldsMergeSuffixStr) && contextDalviVio[formFieldsMergeSuffixStr].Type == typeof(string) && !string.IsNullOrEmpty(contextDalviVio[formFieldsMergeSuffixStr].Value.ToString()))
                {
                    string strFormsFieldsMerge = contextDalviVio[formFieldsMergeSuffixStr].Value.ToString();
                    this.WriteLog("MergeFormData: " + formFieldsMergeSuffixStr + ": " + strFormsFieldsMerge, LogsHelper.LogLevel.All);
                    fieldsToMerge = strFormsFieldsMerge.Split(',');
                }
                else
                {
                    this.WriteLog("MergeFormData: " + formFieldsMergeSuffixStr + " is null, all fields will be merged.", LogsHelper.LogLevel.All);
                }

                // Load a a dataset with the form fields
                try
                {
                    reader = new XmlTextReader(formDataSource.Path);
                    DataSet dsSource = new DataSet();
                    dsSource.ReadXml(reader);
                    reader.Close();

                    // If no fields to merge were specified, attempt merge all form fields
                    if (fieldsToMerge == null || fieldsToMerge.Length == 0)
                    {
                        // All tables except the first one (HIDDEN_FIELD table) can be replaced at once (table in a table definition object may not be defined yet)
                        foreach (DataTable table in dsSource.Tables)
                        {
                            // Table1 is the single-row hidden-fields table; it is merged column by
                            // column rather than replaced, so target fields absent from this
                            // source are kept.
                            if (!table.TableName.Equals("Table1"))
                            {
                                this.WriteLog("MergeFormData: Merging table: " + table.TableName, LogsHelper.LogLevel.All);
                                MergeForm.ReplaceTable(dsTarget, table);
                            }
                        }

                        // Merge only the columns inside the first table (HIDDEN_FIELD table)
                        foreach (DataColumn column in dsSource.Tables["Table1"].Columns)
                        {
                            this.WriteLog("MergeFormData: Merging field: " + column.ColumnName, LogsHelper.LogLevel.All);
                            // Copies every Table1 column, adding any column the target lacks.
                            MergeForm.MergeColumn(dsSource, dsTarget, "Table1", column.ColumnName);
                        }
                    }
                    else
                    {
                        // Merge only the tables and fields specified in the fieldsToMerge array
                        foreach (string fieldToMerge in fieldsToMerge)
                        {
                            // Support for wildcards (*) in form fields (table + column names)
                            if (fieldToMerge.EndsWith("*"))
                            {
                                // "Grid*" gives the prefix "Grid" and matches every non-Table1
                                // table and every Table1 column starting with it. A lone "*" gives
                                // an empty prefix, which matches everything.
                                string fieldPrefix = fieldToMerge.Substring(0, fieldToMerge.Length - 1);

                                foreach (DataTable table in dsSource.Tables)
                                {
                                    if (!table.TableName.Equals("Table1"))
                                    {
                                        if (table.TableName.StartsWith(fieldPrefix))
                                        {
                                            this.WriteLog("MergeFormData: Merging table: " + table.TableName, LogsHelper.LogLevel.All);
                                            MergeForm.ReplaceTable(dsTarget, table);
                                        }
                                    }
                                }
                                foreach (DataColumn column in dsSource.Tables["Table1"].Columns)
                                {
                                    if (column.ColumnName.StartsWith(fieldPrefix))
                                    {
                                        this.WriteLog("MergeFormData: Merging field: " + column.ColumnName, LogsHelper.LogLevel.All);
                                        MergeForm.MergeColumn(dsSource, dsTarget, "Table1", column.ColumnName);
                                    }
                                }
                            }
                            else
                            {
                                // A table name takes precedence over a Table1 column with the same
                                // name; names that match neither are ignored without a log entry.
                                if (dsSource.Tables.Contains(fieldToMerge))
                                {
                                    this.WriteLog("MergeFormData: Merging table: " + fieldToMerge, LogsHelper.LogLevel.All);
                                    MergeForm.ReplaceTable(dsTarget, dsSource.Tables[fieldToMerge]);
                                }
                                else if (dsSource.Tables["Table1"].Columns.Contains(fieldToMerge))
                                {
                                    this.WriteLog("MergeFormData: Merging field: " + fieldToMerge, LogsHelper.LogLevel.All);
                                    MergeForm.MergeColumn(dsSource, dsTarget, "Table1", fieldToMerge);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Also closes the reader when loading or merging throws.
                    reader?.Close();
                }

                formDataSuffixInt++;
                formDataSuffixStr = "FORM_DATA_SOURCE" + formDataSuffixInt.ToString();
                formFieldsMergeSuffixStr = "FORM_FIELDS_MERGE" + formDataSuffixInt.ToString();
            }

            // Overwrite the FORM_DATA context parameter in DalviVio with the merged form data
            string tempFile = IOHelper.CreateTemporalFolders(this.tempFolderPath, DateTime.UtcNow) + $@"\{Guid.NewGuid()}.xml";
            this.WriteLog("MergeFormData: Writing temporary file: " + tempFile, LogsHelper.LogLevel.All);
            // WriteSchema stores the schema inline, so added columns keep their data types when
            // the file is read back.
            dsTarget.WriteXml(tempFile, XmlWriteMode.WriteSchema);

            FileInfo file = new FileInfo(tempFile);
            // The reference object taken from the context is modified in place (size, path,
            // timestamp), and Update is then called for the parameter.
            DalviVio.My.Data.ContextFileReference formDataNew = (DalviVio.My.Data.ContextFileReference)contextDalviVio[FormDataParam].Value;

            formDataNew.Size = file.Length;
            formDataNew.Path = tempFile;
            formDataNew.DateLastModified = DateTime.UtcNow;

            contextDalviVio.Update(FormDataParam);

            this.WriteLog("MergeFormData: END", LogsHelper.LogLevel.All);
        }

        /// <summary>
        /// Merges source column to existing target column. Replace target column value by source value.
        /// </summary>
        /// <param name="source">Form data</param>
        /// <param name="target">Destination</param>
        /// <param name="table">Table to be merge</param>
        /// <param name="columnName">Target column</param>
        private static void MergeColumn(DataSet source, DataSet target, string table, string columnName)
        {
            // A missing column is added with the source column's data type. Only row 0 is copied,
            // so both Table1 tables need at least one row.
            if (!target.Tables[table].Columns.Contains(columnName))
            {
                target.Tables[table].Columns.Add(columnName, source.Tables[table].Columns[columnName].DataType);
            }

            target.Tables[table].Rows[0][columnName] = source.Tables[table].Rows[0][columnName];
        }

        /// <summary>
        /// The copy is needed because a DataTable can belong to only one DataSet; adding the
        /// source's own table would throw, since it still belongs to dsSource.
        /// </summary>
        private static void ReplaceTable(DataSet target, DataTable newTable)
        {
            if (target.Tables.Contains(newTable.TableName))
            {
                // The table is removed by name and the copy appended, so a replaced table moves to
                // the end of the Tables collection.
                target.Tables.Remove(newTable.TableName);
                target.Tables.Add(newTable.Copy());
            }
            else
            {
                target.Tables.Add(newTable.Copy());
            }
        }

        /// <summary>
        /// Follows the same numbered walk as MergeFormData, using FORM_ARCHIVE_SOURCEn for the
        /// files and FORM_FIELDS_ARCHIVEn for comma-separated section ids.
        /// </summary>
        private void MergeFormArchive(ContextParameters contextDalviVio)
        {

            int formArchiveSuffixInt = 1;
            string formDataSuffixStr = "FORM_ARCHIVE_SOURCE" + formArchiveSuffixInt.ToString();
            string formFieldsMergeSuffixStr = "FORM_FIELDS_ARCHIVE" + formArchiveSuffixInt.ToString();

            this.WriteLog("MergeFormArchive: BEGIN", LogsHelper.LogLevel.All);

            HtmlAgilityPack.HtmlDocument docTarget;
            HtmlAgilityPack.HtmlNode targetSections;
            HtmlAgilityPack.HtmlNode targetLastSectionNode;

            // FORM_ARCHIVE is optional; without it the method returns before reading any source,
            // and no archive file is written.
            if (contextDalviVio.Contains("FORM_ARCHIVE") && contextDalviVio["FORM_ARCHIVE"].Type == typeof(DalviVio.My.Data.ContextFileReference))
            {
                this.WriteLog("MergeFormArchive: Reading the FORM_ARCHIVE parameter.", LogsHelper.LogLevel.All);
                DalviVio.My.Data.ContextFileReference formArchiveTarget = (DalviVio.My.Data.ContextFileReference)contextDalviVio["FORM_ARCHIVE"].Value;

                // OptionOutputOriginalCase keeps the original tag and attribute case when the
                // document is saved.
                docTarget = new HtmlAgilityPack.HtmlDocument { OptionOutputOriginalCase = true };
                docTarget.Load(formArchiveTarget.Path);
                // Takes the first div anywhere in the document whose class starts with "Sections";
                // new sections are inserted into it.
                targetSections = docTarget.DocumentNode.SelectSingleNode("//div[starts-with(@class,'Sections')]");
                if (targetSections == null)
                {
                    throw new Exception("MergeFormArchive: The FORM_ARCHIVE does not contain a Sections div. The class attribute of the div must start with 'Sections'.");
                }

                // The last direct child div whose class starts with "Section" is the anchor after
                // which new sections are appended.
                targetLastSectionNode = targetSections.SelectSingleNode($"./div[starts-with(@class,'Section')][last()]");
                if (targetLastSectionNode == null)
                {
                    throw new Exception("MergeFormArchive: The FORM_ARCHIVE does not contain a Section div. The class attribute of the div must start with 'Section' and be a child of the Sections div.");
                }
            }
            else
            {
                this.WriteLog("MergeFormArchive: The optional FORM_ARCHIVE parameter is not set.", LogsHelper.LogLevel.All);
                return;
            }

            // The walk stops at the first missing or non-file FORM_ARCHIVE_SOURCEn, as in
            // MergeFormData.
            while (contextDalviVio.Contains(formDataSuffixStr) && contextDalviVio[formDataSuffixStr].Type == typeof(DalviVio.My.Data.ContextFileReference))
            {
                this.WriteLog("MergeFormArchive: Reading the " + formDataSuffixStr + " parameter.", LogsHelper.LogLevel.All);
                DalviVio.My.Data.ContextFileReference formDataSource = (DalviVio.My.Data.ContextFileReference)contextDalviVio[formDataSuffixStr].Value;

                if (string.IsNullOrEmpty(formDataSource.Path))
                {
                    this.WriteLog("MergeFormArchive: " + formDataSuffixStr + " is null or empty, skipping to the next parameter.", LogsHelper.LogLevel.All);
                    formArchiveSuffixInt++;
                    formDataSuffixStr = "FORM_ARCHIVE_SOURCE" + formArchiveSuffixInt.ToString();
                    formFieldsMergeSuffixStr = "FORM_FIELDS_ARCHIVE" + formArchiveSuffixInt.ToString();
                    continue;
                }

                string[] sectionsToMerge = null;
                if (contextDalviVio.Contains(formFieldsMergeSuffixStr) && contextDalviVio[formFieldsMergeSuffixStr].Type == typeof(string) && !string.IsNullOrEmpty(contextDalviVio[formFieldsMergeSuffixStr].Value.ToString()))
                {
                    string strSectionsToMerge = contextDalviVio[formFieldsMergeSuffixStr].Value.ToString();
                    this.WriteLog("MergeFormArchive: " + formFieldsMergeSuffixStr + ": " + strSectionsToMerge, LogsHelper.LogLevel.All);
                    // Ids are split on commas without trimming, so spaces become part of the id
                    // looked up.
                    sectionsToMerge = strSectionsToMerge.Split(',');
                }
                else
                {
                    this.WriteLog("MergeFormArchive: " + formFieldsMergeSuffixStr + " is null, all sections will be merged.", LogsHelper.LogLevel.All);
                }

                HtmlAgilityPack.HtmlDocument docSource = new HtmlAgilityPack.HtmlDocument { OptionOutputOriginalCase = true };
                docSource.Load(formDataSource.Path);

                // If no sections to merge were specified, attempt merge all form sections
                if (sectionsToMerge == null || sectionsToMerge.Length == 0)
                {
                    // Merge all sections into the target node
                    var sourceSections = docSource.DocumentNode.SelectNodes($"//div[starts-with(@class,'Sections')]/div[starts-with(@class,'Section')]");
                    // If the source has no matching sections, SelectNodes returns null and this
                    // foreach throws.
                    foreach (var sourceSectionNode in sourceSections)
                    {
                        this.WriteLog("MergeFormArchive: Merging section: " + sourceSectionNode.Id, LogsHelper.LogLevel.All);
                        // The clone is passed so the node can be inserted into the target without
                        // being taken from docSource.
                        MergeForm.MergeSection(docTarget, sourceSectionNode.Clone(), ref targetSections, ref targetLastSectionNode);
                        this.WriteLog("MergeFormArchive: Section " + sourceSectionNode.Id + " merged.", LogsHelper.LogLevel.All);
                    }
                }
                else
                {
                    // Merge only the sections specified
                    foreach (var sectionToMerge in sectionsToMerge)
                    {
                        this.WriteLog("MergeFormArchive: Searching section " + sectionToMerge + " in source.", LogsHelper.LogLevel.All);
                        // The id is placed inside single quotes in the XPath, and the match must
                        // also have a class starting with "Section". Ids that are not found are
                        // logged and skipped.
                        HtmlAgilityPack.HtmlNode sectionSourceNode = docSource.DocumentNode.SelectSingleNode($"//div[@id='{sectionToMerge}'][starts-with(@class,'Section')]");
                        if (sectionSourceNode != null)
                        {
                            this.WriteLog("MergeFormArchive: Merging section: " + sectionSourceNode.Id, LogsHelper.LogLevel.All);
                            MergeForm.MergeSection(docTarget, sectionSourceNode.Clone(), ref targetSections, ref targetLastSectionNode);
                            this.WriteLog("MergeFormArchive: Section " + sectionSourceNode.Id + " merged.", LogsHelper.LogLevel.All);
                        }
                        else
                        {
                            this.WriteLog("MergeFormArchive: Section " + sectionToMerge + " not found.", LogsHelper.LogLevel.All);
                        }
                    }
                }

                // Advances to the next pair of parameter names.
                formArchiveSuffixInt++;
                formDataSuffixStr = "FORM_ARCHIVE_SOURCE" + formArchiveSuffixInt.ToString();
                formFieldsMergeSuffixStr = "FORM_FIELDS_ARCHIVE" + formArchiveSuffixInt.ToString();
            }

            // Overwrite the FORM_ARCHIVE context parameter in DalviVio with the merged form data
            string tempFile = IOHelper.CreateTemporalFolders(this.tempFolderPath, DateTime.UtcNow) + $@"\{Guid.NewGuid()}.htm";
            this.WriteLog("MergeFormArchive: Writing temporary file: " + tempFile, LogsHelper.LogLevel.All);
            // The merged archive is saved to a new GUID-named .htm file, and the FORM_ARCHIVE
            // reference is repointed to it below.
            docTarget.Save(tempFile);

            FileInfo file = new FileInfo(tempFile);
            DalviVio.My.Data.ContextFileReference formDataNew = (DalviVio.My.Data.ContextFileReference)contextDalviVio["FORM_ARCHIVE"].Value;

            formDataNew.Size = file.Length;
            formDataNew.Path = tempFile;
            formDataNew.DateLastModified = DateTime.UtcNow;

            contextDalviVio.Update("FORM_ARCHIVE");

            this.WriteLog("MergeFormArchive: END", LogsHelper.LogLevel.All);
        }

        /// <summary>
        /// Merges a single section into the target document. If a corresponding section already exists, it is replaced with the new merged section content (innerHtml).
        /// </summary>
        /// <param name="docTarget">The target (destination) document</param>
        /// <param name="newSection">The new merged section</param>
        /// <param name="targetSections">The target's parent div node that contains the sections</param>
        /// <param name="targetLastSectionNode">The target's last section node which is used to merge new sections after it</param>
        private static void MergeSection(HtmlAgilityPack.HtmlDocument docTarget, HtmlAgilityPack.HtmlNode newSection, ref HtmlAgilityPack.HtmlNode targetSections, ref HtmlAgilityPack.HtmlNode targetLastSectionNode)
        {

            // The id is searched in the whole target document, not only under targetSections. A
            // match keeps its own element and attributes and receives the new inner HTML; a miss
            // appends the section after the current last one.
            var targetSection = docTarget.DocumentNode.SelectSingleNode($"//div[@id='{newSection.Id}'][starts-with(@class,'Section')]");
            if (targetSection != null)
            {
                // An existing section was found in the target. Replace all child-elements with the new section.
                targetSection.InnerHtml = newSection.InnerHtml;
            }
            else
            {
                // No existing section was found in the target. Add the new section to the end of the last section.
                targetSections.InsertAfter(newSection, targetLastSectionNode);
                // The anchor moves to the inserted node, so new sections keep their source order:
                // with target A,B, merging C then D yields A,B,C,D.
                targetLastSectionNode = newSection;
            }
        }

        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            // logPrefix is prepended, and CR and LF are removed so multi-line text such as the
            // context XML fits on one log line.
            LogsHelper.LogFile.WriteLogEntry(this.logFilePath, this.logPrefix + Regex.Replace(message, "\n|\r", ""), this.currentLogLevel, messageLogLevel);
        }
    }
}
