/*
 * Rebuilds the HTML archive of a web form after an action. It picks a source HTML file from the
 * action's or the request's context, fills the form fields named after the updated parameters with
 * their new values, and saves the result as a new file. The action context's FORM_ARCHIVE
 * parameter is then replaced by a reference to that file and written back alone through
 * ContextParameters.Update(name), so other pending parameter changes are not written by this call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using HtmlAgilityPack;

namespace DalviVio.My.Data
{
    /// <summary>
    /// Writes the values of a completed web form action into its form archive (FORM_ARCHIVE, the
    /// HTML copy of the form kept with the request).
    /// </summary>
    public static class FormArchiveHelper
    {
        private const string FormArchiveParameterName = "FORM_ARCHIVE";
        private const string FormHtmlParameterName = "FORM_HTML";
        private const string DefaultFileName = "form_archive.htm";

        /// <summary>
        /// Takes the action's form archive, else the request's form archive, else the request's form
        /// HTML; sets in it the field of each parameter to update (an element whose id or name is the
        /// parameter name) to the updated value, dates and numbers written in the user's language;
        /// saves it in the temporary folder of the action and points the context's FORM_ARCHIVE at it.
        /// The portal URL becomes the base of the archive's relative links.
        /// </summary>
        public static void UpdateFormArchive(int processInstanceId, int activityInstanceId, ContextParameters requestContextParameters, ContextParameters contextParameters, ContextParameters updatedContextParameters, LinkedList<string> contextParametersToUpdate, string language, string portalUrl, string tempFolderPath)
        {
            var formArchiveParameter = contextParameters[FormArchiveParameterName];
            // Without a FORM_ARCHIVE parameter in the action's context, nothing is read, saved or
            // changed.
            if (formArchiveParameter == null)
                return;
            // Candidates are tried in this order, and one counts only if it is a file reference
            // whose path names an existing file; null and text values drop out through OfType.
            var sourceFile = new[]
                {
                    formArchiveParameter.Value,
                    requestContextParameters[FormArchiveParameterName]?.Value,
                    requestContextParameters[FormHtmlParameterName]?.Value
                }
                .OfType<ContextFileReference>()
                .FirstOrDefault(f => !string.IsNullOrEmpty(f.Path) && File.Exists(f.Path));

            var document = new HtmlDocument { OptionOutputOriginalCase = true };
            // With no source, the document stays empty, so no field or base tag is set, yet an
            // empty archive is still saved.
            if (sourceFile != null)
                document.Load(sourceFile.Path, Encoding.UTF8);
            var culture = string.IsNullOrEmpty(language) ? CultureInfo.InvariantCulture : new CultureInfo(language);

            foreach (var name in contextParametersToUpdate)
            {
                var parameter = updatedContextParameters[name];
                if (parameter == null || parameter.Type == typeof(ContextFileReference))
                    continue;
                // No value clears the field. Dates use the culture's short date pattern and other
                // values use its formats, so 1234.5 with language fr-FR becomes 1234,5.
                string value = !parameter.HasValue ? string.Empty
                    : parameter.Value is DateTime date ? date.ToString("d", culture)
                    : Convert.ToString(parameter.Value, culture);
                // Every element carrying the name as id or name is set, for example each radio
                // button of one group; SelectNodes gives null when none matches.
                var nodes = document.DocumentNode.SelectNodes($"//*[@id='{name}' or @name='{name}']");
                if (nodes == null)
                    continue;
                foreach (var node in nodes)
                    SetFieldValue(node, value);
            }

            if (!string.IsNullOrEmpty(portalUrl))
            {
                var head = document.DocumentNode.SelectSingleNode("//head");
                // A base element already in the head is kept, and an archive with no head gets
                // none.
                if (head != null && head.SelectSingleNode("base") == null)
                {
                    var baseNode = document.CreateElement("base");
                    baseNode.SetAttributeValue("href", portalUrl);
                    head.PrependChild(baseNode);
                }
            }

            var now = DateTime.UtcNow;
            // The folder is the temporary folder, then the UTC year, month and day, then the
            // process and activity instance ids.
            var folderPath = Path.Combine(tempFolderPath, now.ToString("yyyy"), now.ToString("MM"), now.ToString("dd"), processInstanceId.ToString(CultureInfo.InvariantCulture), activityInstanceId.ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(folderPath);
            var fileName = sourceFile?.Name ?? DefaultFileName;
            // A new GUID names the file and keeps only the extension of the source name (.htm by
            // default), while the reference's Name keeps the source name itself.
            var filePath = Path.Combine(folderPath, Guid.NewGuid() + Path.GetExtension(fileName));
            document.Save(filePath, Encoding.UTF8);

            var file = new FileInfo(filePath);
            formArchiveParameter.Value = new ContextFileReference
            {
                Name = fileName,
                Description = sourceFile?.Description,
                ContentType = "text/html",
                Size = file.Length,
                Path = file.FullName,
                OriginalPath = file.FullName,
                DateLastModified = now
            };
            contextParameters.Update(FormArchiveParameterName);
        }

        private static void SetFieldValue(HtmlNode node, string value)
        {
            switch (node.Name.ToLowerInvariant())
            {
                case "input":
                    var type = node.GetAttributeValue("type", "text").ToLowerInvariant();
                    if (type == "checkbox" || type == "radio")
                    {
                        // A check box or radio button is checked only when its value, "on" when
                        // absent, equals the text exactly: a box without a value is checked by
                        // "on" but not by "true".
                        if (node.GetAttributeValue("value", "on") == value)
                            node.SetAttributeValue("checked", "checked");
                        else
                            node.Attributes.Remove("checked");
                    }
                    else
                    {
                        node.SetAttributeValue("value", value);
                    }
                    break;
                case "select":
                    foreach (var option in node.Elements("option"))
                    {
                        // An option matches on its value attribute, or on its text when it has
                        // none; only direct option children are looked at.
                        if (option.GetAttributeValue("value", option.InnerText) == value)
                            option.SetAttributeValue("selected", "selected");
                        else
                            option.Attributes.Remove("selected");
                    }
                    break;
                default:
                    // Any other element, a textarea or span for example, gets the text
                    // HTML-encoded as its content.
                    node.InnerHtml = HttpUtility.HtmlEncode(value);
                    break;
            }
        }
    }
}
