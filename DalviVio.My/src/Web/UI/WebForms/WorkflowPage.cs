using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using DalviVio.My.Web.UI.WebControls;
using Selnotec.My.Security;

namespace DalviVio.My.Web.UI.WebForms
{
    /// <summary>
    /// Base page of the web forms the form designer generates (WfApps/WebForms/&lt;process&gt;/V&lt;n&gt;/Default.aspx).
    /// The portal posts the WFGEN_* fields of the action's work folder to the form; the page shows the
    /// values of the work folder's data (dataOUT.xml, Table1) in the controls whose ids are the data
    /// names. On submit it writes the controls' values back into that file, with FORM_DRAFT and an HTML
    /// copy of the form (FORM_ARCHIVE, form_archive.htm in the work folder), and sends the browser to
    /// WFGEN_REPLY_TO, where the portal completes the action with those values.
    /// </summary>
    public class WorkflowPage : Page
    {
        private const string ValidationGroupName = "WFGENPage";
        private const string FormArchiveFileName = "form_archive.htm";
        private const string DefaultParamsXPath = "NewDataSet/Table1";
        private const string ReadOnlyKeyPrefix = "WFGEN_READONLY_";
        private const string GridKeyPrefix = "WFGEN_GRID_";
        private static readonly string[] WorkflowFieldNames = { "WFGEN_INSTANCE_PATH", "WFGEN_REPLY_TO", "WFGEN_STORAGE_PATH", "WFGEN_LANG", "WFGEN_USER_TZ", "WFGEN_USER_TZ_INFO", "WFGEN_PARAMS_XPATH" };

        private readonly Dictionary<string, string> workflowFields = new Dictionary<string, string>();
        private bool submitted;

        public WorkflowPage()
        {
            FieldsHelper = new FieldsHelper(this);
        }

        #region Settings of the generated form

        /// <summary>
        /// When false, the WFGEN_* fields are kept in the session (where the upload control of
        /// DalviVio.My.Web.Handlers reads them); when true, in hidden fields of the form.
        /// </summary>
        public bool IsSessionLess { get; set; }

        /// <summary>
        /// Set by forms whose designer asked for a signed form data; nothing signs it here.
        /// </summary>
        public bool IsXmlSigningEnabled { get; set; }

        /// <summary>
        /// Cleared by forms that use AJAX; it changes nothing here.
        /// </summary>
        public bool UseClientSideOptimization { get; set; } = true;

        public string RequiredFieldsErrorMessage { get; set; } = "The required fields are empty.";
        public string InvalidNumberErrorMessage { get; set; } = "The number is not valid.";
        public string InvalidCurrencyErrorMessage { get; set; } = "The currency amount is not valid.";
        public string InvalidDateErrorMessage { get; set; } = "The date is not valid.";
        public string InvalidTimeErrorMessage { get; set; } = "The time is not valid.";
        public string RequiredGridViewsErrorMessage { get; set; } = "The required grid views are empty.";
        public string RequiredColumnsInGridViewsErrorMessage { get; set; } = "The required columns in the grid views are empty.";
        public string InvalidCurrencyGridViewsErrorMessage { get; set; } = "A currency amount in the grid views is not valid.";
        public string InvalidDateGridViewErrorMessage { get; set; } = "A date in the grid view is not valid.";
        public string InvalidNumberGridViewErrorMessage { get; set; } = "A number in the grid view is not valid.";

        public Color RequiredFieldsBorderColor { get; set; } = Color.Red;

        public Color ReadOnlyFieldsBorderColor { get; set; } = Color.Silver;

        #endregion

        /// <summary>
        /// The form data: the work folder's dataOUT.xml, whose Table1 row 0 holds one column per
        /// action data and per field of the form.
        /// </summary>
        public DataSet FormData { get; private set; }

        public FieldsHelper FieldsHelper { get; }

        /// <summary>
        /// "Y" when the form is saved as a draft: written into the form data as FORM_DRAFT.
        /// </summary>
        protected TextBox FORM_DRAFT { get; } = new TextBox { ID = "FORM_DRAFT", Text = "N" };

        /// <summary>
        /// Name of the action the form is opened for (its CURRENT_ACTION data).
        /// </summary>
        public string CurrentWorkflowActionName => Convert.ToString(FormData.Tables["Table1"].Rows[0]["CURRENT_ACTION"]);

        internal StateBag State => ViewState;

        /// <summary>
        /// Physical path of the work folder, where uploaded files are saved.
        /// </summary>
        internal string StoragePath => PhysicalPath("WFGEN_STORAGE_PATH");

        #region Life cycle

        protected override void OnPreInit(EventArgs e)
        {
            foreach (string name in WorkflowFieldNames)
            {
                string value = Request.Form[name] ?? Request.QueryString[name];
                if (!IsSessionLess)
                {
                    if (value != null)
                        Session[name] = value;
                    value = (string)Session[name];
                }
                workflowFields[name] = value;
            }
            try
            {
                if (WorkflowField("WFGEN_LANG").Length > 0)
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(WorkflowField("WFGEN_LANG"));
            }
            catch (CultureNotFoundException)
            {
            }
            base.OnPreInit(e);
        }

        protected override void OnInit(EventArgs e)
        {
            FormData = new DataSet("NewDataSet");
            string path = PhysicalPath("WFGEN_INSTANCE_PATH");
            if (path.Length > 0 && File.Exists(path))
                using (var stream = File.OpenRead(path))
                    FormData.ReadXml(stream, XmlReadMode.InferSchema);
            var table = FormData.Tables["Table1"] ?? FormData.Tables.Add("Table1");
            if (!table.Columns.Contains("CURRENT_ACTION"))
                table.Columns.Add("CURRENT_ACTION");
            if (table.Rows.Count == 0)
                table.Rows.Add(table.NewRow());

            if (FindControl("submitButton") is IButtonControl submit)
                submit.Click += (sender, args) => SubmitToWorkflow(false);
            MethodInfo saveAsDraft = GetType().GetMethod("saveButton_Click", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(object), typeof(EventArgs) }, null);
            if (FindControl("saveAsDraftButton") is IButtonControl draft && saveAsDraft != null)
                draft.Click += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), this, saveAsDraft);
            base.OnInit(e);
        }

        /// <summary>
        /// On the first load, fills each field from the column of the same name and binds each grid
        /// view to the table of the same name. On a post-back, read-only text boxes get back their
        /// value (Mono's text box takes the posted one even when read-only), and each grid's table
        /// is the one kept in the view state, as its Edit, Update, Cancel and Delete buttons left it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            foreach (var box in Fields(this).OfType<TextBox>().Where(b => IsPostBack && b.ReadOnly && ViewState[ReadOnlyKeyPrefix + b.UniqueID] != null))
                box.Text = (string)ViewState[ReadOnlyKeyPrefix + box.UniqueID];
            var table = FormData.Tables["Table1"];
            foreach (Control field in Fields(this))
            {
                if (!table.Columns.Contains(field.ID))
                    table.Columns.Add(field.ID);
                else if (!IsPostBack)
                    SetValue(field, Convert.ToString(table.Rows[0][field.ID], CultureInfo.InvariantCulture));
            }
            foreach (var grid in DataGrids.ToList())
            {
                if (!IsPostBack)
                    BindGrid(grid);
                else if (ViewState[GridKeyPrefix + grid.ID] is string kept)
                {
                    var keptTable = new DataTable();
                    keptTable.ReadXml(new StringReader(kept));
                    FormData.Tables.Remove(grid.ID);
                    FormData.Tables.Add(keptTable);
                }
                grid.RowEditing += (sender, args) => BindGrid(grid, args.NewEditIndex);
                grid.RowCancelingEdit += (sender, args) => BindGrid(grid);
                grid.RowDeleting += (sender, args) =>
                {
                    FormData.Tables[grid.ID].Rows.RemoveAt(args.RowIndex);
                    BindGrid(grid);
                };
                grid.RowUpdating += (sender, args) => UpdateGridRow(grid, args);
            }
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (IsSessionLess)
                foreach (var field in workflowFields.Where(f => f.Value != null))
                    ClientScript.RegisterHiddenField(field.Key, field.Value);
        }

        /// <summary>
        /// After the form's own conditions, applies the action's FORM_FIELDS_READONLY,
        /// FORM_FIELDS_REQUIRED and FORM_FIELDS_HIDDEN: comma lists of control ids, where a section
        /// stands for the fields in it.
        /// </summary>
        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            FieldsHelper.ReadOnlyBorderColor = ReadOnlyFieldsBorderColor;
            FieldsHelper.ReadOnlyFieldsPattern = FieldsPattern("FORM_FIELDS_READONLY");
            FieldsHelper.ReadOnlyFieldsExecute();
            FieldsHelper.RequiredMessage = RequiredFieldsErrorMessage;
            FieldsHelper.RequiredBorderColor = RequiredFieldsBorderColor;
            FieldsHelper.RequiredFieldsPattern = FieldsPattern("FORM_FIELDS_REQUIRED");
            FieldsHelper.RequiredFieldsExecute(true);
            foreach (string id in FieldIds("FORM_FIELDS_HIDDEN"))
                if (FindControl(id) != null)
                    FindControl(id).Visible = false;
            foreach (var box in Fields(this).OfType<TextBox>().Where(b => b.ReadOnly))
                ViewState[ReadOnlyKeyPrefix + box.UniqueID] = box.Text;
            foreach (var grid in DataGrids)
            {
                var kept = new StringWriter();
                FormData.Tables[grid.ID].WriteXml(kept, XmlWriteMode.WriteSchema);
                ViewState[GridKeyPrefix + grid.ID] = kept.ToString();
            }
        }

        /// <summary>
        /// Writes no indentation: Mono's multi-line text box would take it into its value.
        /// </summary>
        protected override HtmlTextWriter CreateHtmlTextWriter(TextWriter writer)
        {
            return new HtmlTextWriter(writer, string.Empty);
        }

        /// <summary>
        /// Once the form is submitted, writes its values and its archive into the work folder and
        /// sends the browser to the reply address instead of showing the form.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!submitted)
            {
                base.Render(writer);
                return;
            }
            var values = Fields(this).Where(f => !(f is Label) || f is WorkflowDataBoundLabel).ToDictionary(f => f.ID, DataValue);
            values["FORM_DRAFT"] = FORM_DRAFT.Text;
            ChangeFormArchiveLayout();
            var archive = new StringWriter();
            base.Render(CreateHtmlTextWriter(archive));
            File.WriteAllText(Path.Combine(StoragePath, FormArchiveFileName), archive.ToString(), Encoding.UTF8);
            values["FORM_ARCHIVE"] = FormArchiveFileName;

            string path = PhysicalPath("WFGEN_INSTANCE_PATH");
            var document = new XmlDocument();
            using (var stream = File.OpenRead(path))
                document.Load(stream);
            string paramsXPath = WorkflowField("WFGEN_PARAMS_XPATH").Length > 0 ? WorkflowField("WFGEN_PARAMS_XPATH") : DefaultParamsXPath;
            XmlNode parameters = document.SelectSingleNode(paramsXPath) ?? document.DocumentElement;
            foreach (var value in values)
                (parameters[value.Key] ?? parameters.AppendChild(document.CreateElement(value.Key))).InnerText = value.Value;
            foreach (var grid in DataGrids)
            {
                foreach (XmlNode oldRow in document.DocumentElement.SelectNodes(grid.ID).Cast<XmlNode>().ToList())
                    document.DocumentElement.RemoveChild(oldRow);
                foreach (DataRow row in FormData.Tables[grid.ID].Rows)
                {
                    XmlNode element = document.DocumentElement.AppendChild(document.CreateElement(grid.ID));
                    foreach (DataColumn column in row.Table.Columns.Cast<DataColumn>().Where(c => !row.IsNull(c)))
                        element.AppendChild(document.CreateElement(column.ColumnName)).InnerText = Convert.ToString(row[column], CultureInfo.InvariantCulture);
                }
            }
            using (var stream = File.Create(path))
                document.Save(stream);
            Response.Redirect(Decoded("WFGEN_REPLY_TO"), false);
        }

        #endregion

        /// <summary>
        /// Submits the form to the workflow once rendered; unless saved as a draft, only when the
        /// form is valid: its validators (group WFGENPage), its required fields and grid columns
        /// and the values of its typed fields. Otherwise the form stays open with the messages.
        /// </summary>
        protected void SubmitToWorkflow(bool isDraft)
        {
            if (!isDraft)
            {
                Validate(ValidationGroupName);
                var messages = new List<string>();
                foreach (Control field in Fields(this).Where(f => f.Visible && ((WebControl)f).Enabled && !(f is Label)))
                {
                    string value = ControlValue(field);
                    if (value.Length == 0 ? FieldsHelper.IsRequired(field) : !IsValidValue(field, value))
                        messages.Add(value.Length == 0 ? FieldsHelper.RequiredMessage ?? RequiredFieldsErrorMessage : InvalidValueMessage(DataType(field)));
                }
                if (All(this).OfType<GridView>().Any(g => g.Visible && g.Attributes["Required"] != null && g.Rows.Count == 0))
                    messages.Add(RequiredGridViewsErrorMessage);
                var requiredIds = FieldIds("FORM_FIELDS_REQUIRED").ToList();
                if (DataGrids.Any(g => g.Visible && g.Rows.Cast<GridViewRow>().Any(r => requiredIds.Any(id => r.FindControl(id)?.NamingContainer == r && GridValue(g, r.RowIndex, id).Length == 0))))
                    messages.Add(RequiredColumnsInGridViewsErrorMessage);
                foreach (string message in messages.Distinct())
                    Form.Controls.Add(new CustomValidator { ErrorMessage = message, IsValid = false, Display = ValidatorDisplay.None, ValidationGroup = ValidationGroupName });
                if (!IsValid || messages.Count > 0)
                {
                    // The form's summary shows no message after a server-side check: the page does.
                    Alert(string.Join("\n", Validators.Cast<IValidator>().Where(v => !v.IsValid).Select(v => v.ErrorMessage).Distinct()));
                    return;
                }
            }
            submitted = true;
        }

        private void Alert(string message)
        {
            ClientScript.RegisterStartupScript(GetType(), "WFGENValidation", "alert('" + HttpUtility.JavaScriptStringEncode(message) + "');", true);
        }

        #region Grid views

        /// <summary>
        /// The grid views bound to the table of the form data that has their id.
        /// </summary>
        private IEnumerable<GridView> DataGrids => All(this).OfType<GridView>().Where(g => g.ID != null && FormData.Tables.Contains(g.ID));

        /// <summary>
        /// Binds the grid to its table, with the row in edit mode (none by default).
        /// </summary>
        private void BindGrid(GridView grid, int editIndex = -1)
        {
            grid.EditIndex = editIndex;
            grid.DataSource = FormData.Tables[grid.ID];
            grid.DataBind();
        }

        private string GridValue(GridView grid, int rowIndex, string column)
        {
            var table = FormData.Tables[grid.ID];
            return table.Columns.Contains(column) ? Convert.ToString(table.Rows[rowIndex][column], CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>
        /// Writes the fields of the row in edit mode into its row of the table (each field into the
        /// column of its id, as bound) and leaves edit mode; a typed field whose value is not valid
        /// keeps the row in edit mode with the grid's message for the type.
        /// </summary>
        private void UpdateGridRow(GridView grid, GridViewUpdateEventArgs e)
        {
            var fields = Fields(grid.Rows[e.RowIndex]).Where(f => !(f is Label)).ToList();
            string invalidType = fields.Where(f => ControlValue(f).Length > 0 && !IsValidValue(f, ControlValue(f))).Select(DataType).FirstOrDefault();
            if (invalidType != null)
            {
                e.Cancel = true;
                Alert(invalidType == "currency" ? InvalidCurrencyGridViewsErrorMessage : IsNumber(invalidType) ? InvalidNumberGridViewErrorMessage : InvalidDateGridViewErrorMessage);
                return;
            }
            var row = FormData.Tables[grid.ID].Rows[e.RowIndex];
            foreach (var field in fields)
            {
                if (!row.Table.Columns.Contains(field.ID))
                    row.Table.Columns.Add(field.ID);
                if (row.Table.Columns[field.ID].Expression.Length == 0)
                    row[field.ID] = DataValue(field);
            }
            BindGrid(grid);
        }

        #endregion

        /// <summary>
        /// Makes the form an archive copy: text boxes read-only, other fields disabled, no validators.
        /// </summary>
        protected virtual void ChangeFormArchiveLayout()
        {
            foreach (var control in All(this))
            {
                if (control is TextBox box)
                    box.ReadOnly = true;
                else if (control is BaseValidator || control is ValidationSummary)
                    control.Visible = false;
                else if (IsField(control) && !(control is Label))
                    ((WebControl)control).Enabled = false;
            }
        }

        /// <summary>
        /// The value as shown in a field of the type (Numeric, Integer, Currency, Date, DateTime,
        /// Time) with its format ("{0:...}"; by default currency, short date, short date and time,
        /// short time), in the user's language.
        /// </summary>
        public string FormatAccordingToFieldDataType(string dataType, string format, object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            if (string.IsNullOrEmpty(format))
            {
                switch ((dataType ?? string.Empty).ToLowerInvariant())
                {
                    case "currency": format = "{0:C}"; break;
                    case "date": format = "{0:d}"; break;
                    case "datetime": format = "{0:g}"; break;
                    case "time": format = "{0:t}"; break;
                    default: format = "{0}"; break;
                }
            }
            return string.Format(CultureInfo.CurrentCulture, format.Contains("{") ? format : "{0:" + format + "}", value);
        }

        #region Fields

        internal static bool IsField(Control control)
        {
            return control is WebControl && (control is ITextControl || control is ICheckBoxControl || control is FileUpload || control is WorkflowFileUpload);
        }

        /// <summary>
        /// Every control under the parent.
        /// </summary>
        internal static IEnumerable<Control> All(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in All(control))
                    yield return child;
            }
        }

        /// <summary>
        /// The fields of the form with an id, outside grids and user controls.
        /// </summary>
        private static IEnumerable<Control> Fields(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (IsField(control) && !string.IsNullOrEmpty(control.ID))
                    yield return control;
                else if (!(control is INamingContainer))
                    foreach (Control child in Fields(control))
                        yield return child;
            }
        }

        private static string DataType(Control field)
        {
            return ((field as WebControl)?.Attributes["fielddatatype"] ?? string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// Shows a value of the form data in a field: numbers (written in invariant culture) and dates
        /// (UTC, shown in the user's time zone unless date-only) with the field's type and format; a
        /// check box is checked by "Y"; a list selects the items of the value (comma list when it
        /// allows several), data-bound lists select theirs when bound.
        /// </summary>
        private void SetValue(Control field, string value)
        {
            switch (field)
            {
                case WorkflowFileUpload upload:
                    upload.FileName = value;
                    break;
                case ListControl list:
                    if (string.IsNullOrEmpty(list.DataSourceID))
                        foreach (ListItem item in list.Items)
                            item.Selected = IsMultiple(list) ? value.Split(',').Contains(item.Value) : item.Value == value;
                    break;
                case ICheckBoxControl check:
                    check.Checked = value == "Y";
                    break;
                case ITextControl text:
                    string dataType = DataType(field), format = ((WebControl)field).Attributes["fieldformat"];
                    if (IsNumber(dataType) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                        value = FormatAccordingToFieldDataType(dataType, format, number);
                    else if (IsDate(dataType) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime date))
                        value = FormatAccordingToFieldDataType(dataType, format, dataType == "date" ? date : date + UserOffset);
                    text.Text = value;
                    break;
            }
        }

        /// <summary>
        /// The value of a field as entered.
        /// </summary>
        private static string ControlValue(Control field)
        {
            switch (field)
            {
                case WorkflowFileUpload upload:
                    return upload.FileName;
                case FileUpload file:
                    return file.HasFile ? Path.GetFileName(file.FileName) : string.Empty;
                case ListControl list:
                    return string.Join(",", list.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).Take(IsMultiple(list) ? int.MaxValue : 1));
                case ICheckBoxControl check:
                    return check.Checked ? "Y" : string.Empty;
                default:
                    return ((ITextControl)field).Text;
            }
        }

        /// <summary>
        /// The value of a field for the form data: numbers in invariant culture, dates in UTC as
        /// yyyy-MM-ddTHH:mm:ssZ, "N" for an unchecked check box; a file chosen in a file input is
        /// saved into the work folder and gives its name (the former one without a new file).
        /// </summary>
        private string DataValue(Control field)
        {
            string value = ControlValue(field), dataType = DataType(field);
            if (field is FileUpload file)
            {
                if (!file.HasFile)
                    return Convert.ToString(FormData.Tables["Table1"].Rows[0][field.ID]);
                file.SaveAs(Path.Combine(StoragePath, value));
            }
            else if (field is ICheckBoxControl)
                return value.Length == 0 ? "N" : value;
            else if (value.Length > 0 && IsNumber(dataType) && TryParseNumber(dataType, value, out double number))
                return number.ToString(CultureInfo.InvariantCulture);
            else if (value.Length > 0 && IsDate(dataType) && DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
                return (dataType == "date" ? date : date - UserOffset).ToString("s", CultureInfo.InvariantCulture) + "Z";
            return value;
        }

        private static bool IsValidValue(Control field, string value)
        {
            string dataType = DataType(field);
            return !(field is TextBox) || (IsNumber(dataType) ? TryParseNumber(dataType, value, out _) : !IsDate(dataType) || DateTime.TryParse(value, out _));
        }

        private string InvalidValueMessage(string dataType)
        {
            return dataType == "currency" ? InvalidCurrencyErrorMessage : IsNumber(dataType) ? InvalidNumberErrorMessage : dataType == "time" ? InvalidTimeErrorMessage : InvalidDateErrorMessage;
        }

        private static bool IsNumber(string dataType) => dataType == "numeric" || dataType == "integer" || dataType == "currency";

        private static bool IsDate(string dataType) => dataType == "date" || dataType == "datetime" || dataType == "time";

        private static bool IsMultiple(ListControl list) => list is CheckBoxList || (list as ListBox)?.SelectionMode == ListSelectionMode.Multiple;

        private static bool TryParseNumber(string dataType, string value, out double number)
        {
            var styles = dataType == "currency" ? NumberStyles.Currency : dataType == "integer" ? NumberStyles.Integer | NumberStyles.AllowThousands : NumberStyles.Number;
            return double.TryParse(value, styles, CultureInfo.CurrentCulture, out number);
        }

        /// <summary>
        /// The ids of a FORM_FIELDS_* list of the form data, none when it is a macro ("&lt;...&gt;").
        /// </summary>
        private IEnumerable<string> FieldIds(string listName)
        {
            var table = FormData.Tables["Table1"];
            string list = table.Columns.Contains(listName) ? Convert.ToString(table.Rows[0][listName]).Trim() : string.Empty;
            return list.StartsWith("<") && list.EndsWith(">") ? new string[0] : list.Split(',').Select(id => id.Trim()).Where(id => id.Length > 0);
        }

        /// <summary>
        /// A pattern of the ids of a FORM_FIELDS_* list, a section (panel) giving the fields and
        /// grids in it.
        /// </summary>
        private string FieldsPattern(string listName)
        {
            var ids = FieldIds(listName).SelectMany(id => FindControl(id) is Panel section ? Fields(section).Concat(All(section).OfType<GridView>()).Select(c => c.ClientID) : new[] { id });
            return string.Join("|", ids.Select(Regex.Escape));
        }

        #endregion

        #region WFGEN_* fields

        /// <summary>
        /// A WFGEN_* field as the portal posted it.
        /// </summary>
        private string WorkflowField(string name)
        {
            return workflowFields.TryGetValue(name, out string value) && value != null ? value : string.Empty;
        }

        private static bool IsSecureMode => ConfigurationManager.AppSettings["ApplicationSecurityEnableWebAppsSecureMode"] == "Y";

        /// <summary>
        /// A WFGEN_* field, decoded in secure mode, where the portal encodes the paths, the reply
        /// address and the time zone information with the application's key.
        /// </summary>
        private string Decoded(string name)
        {
            string value = WorkflowField(name);
            if (!IsSecureMode || value.Length == 0 || name == "WFGEN_LANG" || name == "WFGEN_USER_TZ" || name == "WFGEN_PARAMS_XPATH")
                return value;
            return CryptographyHelper.Decode(value, ConfigurationManager.AppSettings["ApplicationSecurityEncryptionKey"]) ?? string.Empty;
        }

        /// <summary>
        /// A path field: in secure mode it is relative to the application's data folder.
        /// </summary>
        private string PhysicalPath(string name)
        {
            string path = Decoded(name);
            if (!IsSecureMode || path.Length == 0)
                return path;
            string dataPath = ConfigurationManager.AppSettings["ApplicationDataPath"];
            return (string.IsNullOrEmpty(dataPath) ? Server.MapPath("~/App_Data") : dataPath.StartsWith("/") ? Server.MapPath(dataPath) : dataPath) + path.Replace("/", "\\");
        }

        /// <summary>
        /// The user's time zone as posted ("+hh:mm").
        /// </summary>
        private TimeSpan UserOffset => TimeSpan.TryParse(WorkflowField("WFGEN_USER_TZ").TrimStart('+'), CultureInfo.InvariantCulture, out TimeSpan offset) ? offset : TimeSpan.Zero;

        #endregion
    }
}
