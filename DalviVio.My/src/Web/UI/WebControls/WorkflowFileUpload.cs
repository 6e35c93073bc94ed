using System;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DalviVio.My.Web.UI.WebForms;

namespace DalviVio.My.Web.UI.WebControls
{
    /// <summary>
    /// File field of a workflow page: a file chosen in it is saved under its name into the action's
    /// work folder (WFGEN_STORAGE_PATH) when the form is posted, and that name is the field's value.
    /// It shows the current file's name, an add button that uploads at once and a delete button
    /// that clears the value.
    /// </summary>
    [ValidationProperty("FileName")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class WorkflowFileUpload : WebControl, INamingContainer
    {
        private readonly FileUpload file = new FileUpload { ID = "File" };
        private readonly Button add = new Button { ID = "Add", CausesValidation = false };
        private readonly Button delete = new Button { ID = "Delete", CausesValidation = false };

        public WorkflowFileUpload()
        {
            delete.Click += (sender, e) => FileName = string.Empty;
        }

        /// <summary>
        /// Name of the file in the work folder; empty when there is none.
        /// </summary>
        public string FileName
        {
            get { return (string)ViewState["FileName"] ?? string.Empty; }
            set { ViewState["FileName"] = value; }
        }

        /// <summary>
        /// The file input, which carries the required border.
        /// </summary>
        public WebControl RequiredStyleWebControl => file;

        public string ControlsStyle { get; set; }

        public string AddText { get; set; } = "Add";
        public string DeleteText { get; set; } = "Delete";
        public string UpdateText { get; set; }
        public string OverwriteText { get; set; }
        public string CancelText { get; set; }
        public string SizeRestrictionErrorMessage { get; set; }
        public string ExtensionRestrictionErrorMessage { get; set; }
        public string EmptyFileErrorMessage { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style SeparatorStyle { get; } = new Style();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style AddStyle { get; } = new Style();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style DeleteStyle { get; } = new Style();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style ModifyStyle { get; } = new Style();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style UploadStyle { get; } = new Style();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style DownloadStyle { get; } = new Style();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style FileSizeStyle { get; } = new Style();

        protected override void CreateChildControls()
        {
            Controls.Add(file);
            Controls.Add(add);
            Controls.Add(delete);
        }

        protected override void OnInit(EventArgs e)
        {
            EnsureChildControls();
            base.OnInit(e);
        }

        /// <summary>
        /// Saves the posted file into the work folder.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            string folder = (Page as WorkflowPage)?.StoragePath;
            if (file.HasFile && !string.IsNullOrEmpty(folder))
            {
                // Some browsers send the whole client path.
                string name = file.FileName.Substring(file.FileName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                file.SaveAs(Path.Combine(folder, name));
                FileName = name;
            }
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
            base.OnPreRender(e);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            add.Text = AddText;
            add.CssClass = AddStyle.CssClass;
            delete.Text = DeleteText;
            delete.CssClass = DeleteStyle.CssClass;
            if (FileName.Length > 0)
            {
                DownloadStyle.AddAttributesToRender(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.Write(HttpUtility.HtmlEncode(FileName));
                writer.RenderEndTag();
                writer.Write(" ");
            }
            if (!IsEnabled)
                return;
            file.RenderControl(writer);
            add.RenderControl(writer);
            if (FileName.Length > 0)
                delete.RenderControl(writer);
        }
    }
}
