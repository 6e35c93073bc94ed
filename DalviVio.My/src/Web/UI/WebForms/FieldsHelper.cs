using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using DalviVio.My.Web.UI.WebControls;

namespace DalviVio.My.Web.UI.WebForms
{
    /// <summary>
    /// Makes the fields of a workflow page required or read-only by a pattern over their client ids
    /// (a regular expression matched against the whole id: "AMOUNT", or "SECTION_.*" for every
    /// field of a section), and keeps their original border to put back. Required fields stay
    /// required across post-backs until their style is restored.
    /// </summary>
    public class FieldsHelper
    {
        private const string RequiredKey = "WFGEN_REQUIRED";
        private const string StyleKeyPrefix = "WFGEN_STYLE_";
        private readonly WorkflowPage page;

        internal FieldsHelper(WorkflowPage page)
        {
            this.page = page;
        }

        public string RequiredMessage { get; set; }

        public Color RequiredBorderColor { get; set; }

        public string RequiredFieldsPattern { get; set; }

        public Color ReadOnlyBorderColor { get; set; }

        public string ReadOnlyFieldsPattern { get; set; }

        /// <summary>
        /// Unique ids of the required fields, kept in the page's view state.
        /// </summary>
        private HashSet<string> RequiredIds
        {
            get { return new HashSet<string>(((string)page.State[RequiredKey] ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)); }
            set { page.State[RequiredKey] = string.Join("\n", value); }
        }

        internal bool IsRequired(Control control)
        {
            return RequiredIds.Contains(control.UniqueID);
        }

        /// <summary>
        /// Keeps the border of the control (of its bordered part for an upload control); an existing
        /// copy is kept unless overwrite is set.
        /// </summary>
        public void BackupControlStyleProperties(WebControl control, bool overwrite)
        {
            var styled = StyledPart(control);
            string key = StyleKeyPrefix + styled.UniqueID;
            if (overwrite || page.State[key] == null)
                page.State[key] = ColorTranslator.ToHtml(styled.BorderColor) + ";" + styled.BorderStyle + ";" + styled.BorderWidth;
        }

        /// <summary>
        /// Puts back the kept border of the control and makes its field no longer required.
        /// </summary>
        public void RestoreControlStyleProperties(WebControl control)
        {
            var field = control.Parent as WorkflowFileUpload ?? (Control)control;
            var required = RequiredIds;
            if (required.Remove(field.UniqueID))
                RequiredIds = required;
            string[] style = ((string)page.State[StyleKeyPrefix + control.UniqueID])?.Split(';');
            if (style == null)
                return;
            control.BorderColor = ColorTranslator.FromHtml(style[0]);
            control.BorderStyle = (BorderStyle)Enum.Parse(typeof(BorderStyle), style[1]);
            control.BorderWidth = style[2].Length == 0 ? Unit.Empty : Unit.Parse(style[2]);
        }

        /// <summary>
        /// Makes the fields matching RequiredFieldsPattern required, with the required border (or no
        /// longer required when required is false). A grid view is required through its Required
        /// attribute: it must then hold a row.
        /// </summary>
        public void RequiredFieldsExecute(bool required)
        {
            var ids = RequiredIds;
            foreach (var control in Matches(RequiredFieldsPattern))
            {
                if (control is GridView grid)
                {
                    if (required)
                        grid.Attributes["Required"] = "true";
                    else
                        grid.Attributes.Remove("Required");
                }
                else if (WorkflowPage.IsField(control) && !(control is Label))
                {
                    if (required && ids.Add(control.UniqueID))
                        StyledPart(control).BorderColor = RequiredBorderColor;
                    else if (!required)
                        ids.Remove(control.UniqueID);
                }
            }
            RequiredIds = ids;
        }

        /// <summary>
        /// Makes the fields matching ReadOnlyFieldsPattern read-only: text boxes are read-only and
        /// other controls (their date picker too) disabled; fields get the read-only border.
        /// </summary>
        public void ReadOnlyFieldsExecute()
        {
            foreach (var control in Matches(ReadOnlyFieldsPattern).OfType<WebControl>().Where(c => !(c is Panel) && !(c is BaseValidator)))
            {
                if (control is TextBox box)
                    box.ReadOnly = true;
                else
                    control.Enabled = false;
                if (page.FindControl(control.ID + "_CAL") is WebControl calendar)
                    calendar.Enabled = false;
                if (!(control is Label))
                    StyledPart(control).BorderColor = ReadOnlyBorderColor;
            }
        }

        private static WebControl StyledPart(Control control)
        {
            return (control as WorkflowFileUpload)?.RequiredStyleWebControl ?? (WebControl)control;
        }

        private IEnumerable<Control> Matches(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
                return Enumerable.Empty<Control>();
            var regex = new Regex("^(?:" + pattern + ")$");
            return WorkflowPage.All(page).Where(c => !string.IsNullOrEmpty(c.ID) && regex.IsMatch(c.ClientID)).ToList();
        }
    }
}
