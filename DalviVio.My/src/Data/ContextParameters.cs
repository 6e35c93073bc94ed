using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace DalviVio.My.Data
{
    /// <summary>
    /// The parameters of a workflow context (the WFGEN_CONTEXT data set) as typed objects.
    /// Changes made to the parameters (values, Add, Remove) reach the context data set, and so
    /// GetXml and Save, only when Update is called.
    /// </summary>
    public class ContextParameters : IEnumerable<ContextParameter>, IDisposable
    {
        /// <summary>
        /// How ApplyFilter selects the parameters whose name contains the filter text.
        /// </summary>
        public enum ComparisonOperators
        {
            /// <summary>Every parameter whose name contains the text.</summary>
            Like,
            /// <summary>Only those that also have a value.</summary>
            NotNull
        }

        private readonly DataSet context;
        private List<ContextParameter> parameters;
        private string filterText;
        private ComparisonOperators filterOperator;

        public ContextParameters() : this(ContextHelper.GetEmptyContext())
        {
        }

        public ContextParameters(string contextXml)
        {
            context = ContextHelper.GetContextFromXml(contextXml);
            Load();
        }

        public ContextParameters(XmlDocument contextDocument) : this(contextDocument.OuterXml)
        {
        }

        public ContextParameters(DataSet contextDataSet)
        {
            context = ContextHelper.GetContextFromXml(contextDataSet.GetXml());
            Load();
        }

        #region Properties

        /// <summary>
        /// Gets the parameter of that name, or null when the context has none.
        /// </summary>
        public ContextParameter this[string name]
        {
            get { return parameters.FirstOrDefault(p => p.Name == name); }
        }

        /// <summary>
        /// Gets the parameter at that position among the parameters the filter lets through.
        /// </summary>
        public ContextParameter this[int index]
        {
            get { return Items[index]; }
        }

        /// <summary>
        /// Number of parameters the filter lets through.
        /// </summary>
        public int Count
        {
            get { return Items.Count; }
        }

        public int ProcessInstanceId
        {
            get { return GetSessionValue("processInstanceId"); }
        }

        public int ActivityInstanceId
        {
            get { return GetSessionValue("activityInstanceId"); }
        }

        private List<ContextParameter> Items
        {
            get
            {
                if (filterText == null)
                    return parameters;
                return parameters.Where(p => p.Name.Contains(filterText) && (filterOperator != ComparisonOperators.NotNull || p.HasValue)).ToList();
            }
        }

        #endregion

        #region Methods

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(ContextParameter parameter)
        {
            parameters.RemoveAll(p => p.Name == parameter.Name);
            parameters.Add(parameter);
        }

        public void Remove(string name)
        {
            parameters.RemoveAll(p => p.Name == name);
        }

        /// <summary>
        /// Gets the value of a parameter converted to the type of the default value; the default
        /// value when the parameter is absent, has no value or cannot be converted.
        /// </summary>
        public T GetParameterValue<T>(string name, T defaultValue)
        {
            var parameter = this[name];
            if (parameter == null || !parameter.HasValue)
                return defaultValue;
            if (parameter.Value is T value)
                return value;
            try
            {
                return (T)Convert.ChangeType(parameter.Value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of a parameter; does nothing when the context has no such parameter.
        /// </summary>
        public void SetParameterValue(string name, object value)
        {
            var parameter = this[name];
            if (parameter != null)
                parameter.Value = value;
        }

        /// <summary>
        /// Only the parameters whose name contains the text are counted and enumerated until
        /// RemoveFilter.
        /// </summary>
        public void ApplyFilter(string text, ComparisonOperators comparisonOperator = ComparisonOperators.Like)
        {
            filterText = text;
            filterOperator = comparisonOperator;
        }

        /// <summary>
        /// Removes the filter and reloads the parameters from the context: changes not yet
        /// written by Update are dropped, and parameters removed since are back.
        /// </summary>
        public void RemoveFilter()
        {
            filterText = null;
            Load();
        }

        /// <summary>
        /// Writes every parameter into the context data set; rows of removed parameters are deleted.
        /// </summary>
        public void Update()
        {
            var table = context.Tables["parameter"];
            foreach (var row in table.Rows.Cast<DataRow>().ToList())
            {
                if (!Contains((string)row["name"]))
                    row.Delete();
            }
            foreach (var parameter in parameters)
                WriteRow(parameter);
            context.AcceptChanges();
        }

        /// <summary>
        /// Writes one parameter into the context data set, or deletes its row if it was removed.
        /// </summary>
        public void Update(string name)
        {
            var parameter = this[name];
            if (parameter == null)
            {
                foreach (var row in FindRows(name))
                    row.Delete();
            }
            else
            {
                WriteRow(parameter);
            }
            context.AcceptChanges();
        }

        public string GetXml()
        {
            return context.GetXml();
        }

        public void Save(string path)
        {
            context.WriteXml(path, XmlWriteMode.IgnoreSchema);
        }

        public IEnumerator<ContextParameter> GetEnumerator()
        {
            // A copy, so that a loop may remove parameters.
            return Items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            context.Dispose();
        }

        #endregion

        #region Private methods

        private void Load()
        {
            parameters = context.Tables["parameter"].Rows.Cast<DataRow>().Select(ReadRow).ToList();
        }

        private int GetSessionValue(string column)
        {
            var session = context.Tables["session"];
            if (session.Rows.Count == 0 || session.Rows[0][column] == DBNull.Value)
                return 0;
            return (int)session.Rows[0][column];
        }

        private DataRow[] FindRows(string name)
        {
            return context.Tables["parameter"].Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && (string)r["name"] == name).ToArray();
        }

        private static ContextParameter ReadRow(DataRow row)
        {
            string dataType = row["dataType"] as string;
            object value;
            switch (dataType)
            {
                case "NUMERIC":
                    value = row["numericValue"];
                    break;
                case "DATETIME":
                    value = row["dateTimeValue"];
                    break;
                case "FILE":
                    value = new ContextFileReference
                    {
                        Name = row["fileName"] as string,
                        Description = row["fileDescription"] as string,
                        ContentType = row["fileContentType"] as string,
                        Size = row["fileSize"] == DBNull.Value ? 0 : (double)row["fileSize"],
                        Path = row["filePath"] as string,
                        OriginalPath = row["fileOriginalPath"] as string,
                        DateLastModified = row["fileDateLastModified"] == DBNull.Value ? DateTime.MinValue : (DateTime)row["fileDateLastModified"]
                    };
                    break;
                default:
                    value = row["textValue"];
                    break;
            }
            return new ContextParameter(ContextParameter.GetType(dataType), value == DBNull.Value ? null : value, (string)row["name"])
            {
                Direction = ContextParameter.GetDirection(row["direction"] as string)
            };
        }

        private void WriteRow(ContextParameter parameter)
        {
            var table = context.Tables["parameter"];
            var row = FindRows(parameter.Name).FirstOrDefault();
            if (row == null)
            {
                row = table.NewRow();
                row["name"] = parameter.Name;
                table.Rows.Add(row);
            }
            string dataType = ContextParameter.GetDataType(parameter.Type);
            row["dataType"] = dataType;
            row["direction"] = ContextParameter.GetDirection(parameter.Direction);
            object value = parameter.HasValue ? parameter.Value : null;
            switch (dataType)
            {
                case "NUMERIC":
                    row["numericValue"] = value == null ? DBNull.Value : (object)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;
                case "DATETIME":
                    row["dateTimeValue"] = value == null ? DBNull.Value : (object)Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    break;
                case "FILE":
                    var file = value as ContextFileReference;
                    row["fileName"] = (object)file?.Name ?? DBNull.Value;
                    row["fileDescription"] = (object)file?.Description ?? DBNull.Value;
                    row["fileContentType"] = (object)file?.ContentType ?? DBNull.Value;
                    row["fileSize"] = file == null ? DBNull.Value : (object)file.Size;
                    row["filePath"] = (object)file?.Path ?? DBNull.Value;
                    row["fileOriginalPath"] = (object)file?.OriginalPath ?? DBNull.Value;
                    row["fileDateLastModified"] = file == null ? DBNull.Value : (object)file.DateLastModified;
                    break;
                default:
                    row["textValue"] = value == null ? DBNull.Value : (object)Convert.ToString(value, CultureInfo.InvariantCulture);
                    break;
            }
        }

        #endregion
    }
}
