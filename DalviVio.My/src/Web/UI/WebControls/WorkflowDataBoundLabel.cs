using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DalviVio.My.Web.UI.WebControls
{
    /// <summary>
    /// Label of a workflow page bound to a data source (DataSourceID): it shows the first value of
    /// the first row selected.
    /// </summary>
    public class WorkflowDataBoundLabel : DataBoundControl, ITextControl
    {
        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            object row = data?.Cast<object>().FirstOrDefault();
            PropertyDescriptorCollection columns = row == null ? null : TypeDescriptor.GetProperties(row);
            Text = columns == null || columns.Count == 0 ? string.Empty : System.Convert.ToString(columns[0].GetValue(row));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(HttpUtility.HtmlEncode(Text));
        }
    }
}
