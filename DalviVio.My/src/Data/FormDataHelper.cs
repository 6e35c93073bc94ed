using System;
using System.Data;
using System.IO;

namespace DalviVio.My.Data
{
    /// <summary>
    /// Writes the values of a completed web form action into its form data (FORM_DATA, a data set
    /// XML whose first row of Table1 holds one column per form field).
    /// </summary>
    public static class FormDataHelper
    {
        private const string FormDataParameterName = "FORM_DATA";
        private const string FormDataTableName = "Table1";

        /// <summary>
        /// Copies the form data of the context into a new file of the temporary folder, sets there
        /// every non-file parameter of the updated context as the field of the same name, and points
        /// the context's FORM_DATA at the new file.
        /// </summary>
        public static void UpdateFormData(ContextParameters contextParameters, ContextParameters updatedContextParameters, string tempFolderPath)
        {
            var formDataParameter = contextParameters[FormDataParameterName];
            if (formDataParameter == null)
                return;
            var formDataFile = formDataParameter.Value as ContextFileReference;

            var formData = new DataSet("NewDataSet");
            if (!string.IsNullOrEmpty(formDataFile?.Path) && File.Exists(formDataFile.Path))
                formData.ReadXml(formDataFile.Path);
            var table = formData.Tables.Contains(FormDataTableName) ? formData.Tables[FormDataTableName] : formData.Tables.Add(FormDataTableName);
            if (table.Rows.Count == 0)
                table.Rows.Add(table.NewRow());
            var row = table.Rows[0];

            foreach (var parameter in updatedContextParameters)
            {
                if (parameter.Type == typeof(ContextFileReference))
                    continue;
                if (!table.Columns.Contains(parameter.Name))
                    table.Columns.Add(parameter.Name, parameter.Type);
                row[parameter.Name] = parameter.HasValue ? parameter.Value : DBNull.Value;
            }

            var now = DateTime.UtcNow;
            var folderPath = Path.Combine(tempFolderPath, now.ToString("yyyy"), now.ToString("MM"), now.ToString("dd"));
            Directory.CreateDirectory(folderPath);
            var filePath = Path.Combine(folderPath, Guid.NewGuid() + ".xml");
            formData.WriteXml(filePath, XmlWriteMode.WriteSchema);
            formData.Dispose();

            var file = new FileInfo(filePath);
            formDataParameter.Value = new ContextFileReference
            {
                Name = string.IsNullOrEmpty(formDataFile?.Name) ? file.Name : formDataFile.Name,
                Description = formDataFile?.Description,
                ContentType = "text/xml",
                Size = file.Length,
                Path = file.FullName,
                OriginalPath = file.FullName,
                DateLastModified = now
            };
            contextParameters.Update(FormDataParameterName);
        }
    }
}
