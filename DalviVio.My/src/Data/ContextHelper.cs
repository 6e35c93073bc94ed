using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalviVio.My.Data
{
    /// <summary>
    /// Builds and converts workflow contexts. A context is a data set with a "parameter" table
    /// (name, dataType TEXT/NUMERIC/DATETIME/FILE, direction IN/OUT/INOUT, one value column per
    /// data type and the file columns) and a "session" table (processInstanceId,
    /// activityInstanceId, replyTo). Its XML is the data set's XML; its JSON has one array per
    /// table.
    /// </summary>
    public static class ContextHelper
    {
        /// <summary>
        /// Gets a context with its two tables and no rows; "parameter" is the first table.
        /// </summary>
        public static DataSet GetEmptyContext()
        {
            var context = new DataSet();
            var parameter = context.Tables.Add("parameter");
            parameter.Columns.Add("name", typeof(string));
            parameter.Columns.Add("dataType", typeof(string));
            parameter.Columns.Add("direction", typeof(string));
            parameter.Columns.Add("textValue", typeof(string));
            parameter.Columns.Add("numericValue", typeof(double));
            parameter.Columns.Add("dateTimeValue", typeof(DateTime));
            parameter.Columns.Add("fileName", typeof(string));
            parameter.Columns.Add("fileDescription", typeof(string));
            parameter.Columns.Add("fileContentType", typeof(string));
            parameter.Columns.Add("fileSize", typeof(double));
            parameter.Columns.Add("fileOriginalPath", typeof(string));
            parameter.Columns.Add("fileDateLastModified", typeof(DateTime));
            parameter.Columns.Add("filePath", typeof(string));
            var session = context.Tables.Add("session");
            session.Columns.Add("processInstanceId", typeof(int));
            session.Columns.Add("activityInstanceId", typeof(int));
            session.Columns.Add("replyTo", typeof(string));
            return context;
        }

        /// <summary>
        /// Reads a context XML, with or without an embedded schema, into a typed context.
        /// </summary>
        public static DataSet GetContextFromXml(string contextXml)
        {
            var context = GetEmptyContext();
            using (var reader = new StringReader(contextXml))
            {
                context.ReadXml(reader, XmlReadMode.IgnoreSchema);
            }
            context.AcceptChanges();
            return context;
        }

        public static string GetXmlFromContext(DataSet context, bool isSchemaEmbedded)
        {
            if (!isSchemaEmbedded)
                return context.GetXml();
            using (var writer = new StringWriter())
            {
                context.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }

        public static string GetJsonFromContext(DataSet context)
        {
            return JsonConvert.SerializeObject(context);
        }

        /// <summary>
        /// Reads a context JSON ({"parameter":[…],"session":[…]}, possibly under one root
        /// property) into a typed context.
        /// </summary>
        public static DataSet GetContextFromJson(string contextJson)
        {
            var context = GetEmptyContext();
            var json = JObject.Parse(contextJson);
            if (json.Count == 1 && !context.Tables.Contains(json.Properties().First().Name) && json.Properties().First().Value is JObject root)
                json = root;
            foreach (DataTable table in context.Tables)
            {
                if (!(json.GetValue(table.TableName, StringComparison.OrdinalIgnoreCase) is JArray rows))
                    continue;
                foreach (var item in rows.OfType<JObject>())
                {
                    var row = table.NewRow();
                    foreach (var property in item.Properties())
                    {
                        var column = table.Columns[property.Name];
                        if (column == null)
                            continue;
                        row[column] = property.Value.Type == JTokenType.Null ? DBNull.Value : property.Value.ToObject(column.DataType);
                    }
                    table.Rows.Add(row);
                }
            }
            context.AcceptChanges();
            return context;
        }

        /// <summary>
        /// Tells whether a text is a JSON object or array.
        /// </summary>
        public static bool IsJson(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;
            text = text.Trim();
            if (!(text.StartsWith("{") && text.EndsWith("}")) && !(text.StartsWith("[") && text.EndsWith("]")))
                return false;
            try
            {
                JToken.Parse(text);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        public static T GetParameterValue<T>(ContextParameters contextParameters, string name, T defaultValue)
        {
            return contextParameters.GetParameterValue(name, defaultValue);
        }

        /// <summary>
        /// Gets the values of name1, name2… in order, up to the first missing index.
        /// </summary>
        public static List<string> GetNumberedValues(ContextParameters contextParameters, string name)
        {
            var values = new List<string>();
            for (int i = 1; contextParameters.Contains($"{name}{i}"); i++)
            {
                values.Add(GetParameterValue(contextParameters, $"{name}{i}", string.Empty));
            }
            return values;
        }

        public static void SetParameterValue(ContextParameters contextParameters, string name, object value)
        {
            contextParameters.SetParameterValue(name, value);
        }

        /// <summary>
        /// Copies the value of each source parameter into the target parameter of the same name,
        /// which keeps its own type and direction; with update, the target's context is then
        /// updated.
        /// </summary>
        public static void UpdateContextParameters(ContextParameters source, ContextParameters target, bool update)
        {
            foreach (var parameter in source)
            {
                var targetParameter = target[parameter.Name];
                if (targetParameter == null)
                    continue;
                targetParameter.Value = parameter.Value;
            }
            if (update)
                target.Update();
        }
    }
}
