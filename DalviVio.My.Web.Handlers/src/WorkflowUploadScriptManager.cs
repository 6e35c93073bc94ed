/*
 * Extends an upload script manager so that five workflow values held in session state travel with
 * an upload. The client-script override appends JavaScript that adds a hidden input to the first
 * form for each of those session keys that is set. Each value is passed through
 * FormatUnicodeStringToHexa before it is written into the script. The query-string override
 * collects the same five keys, first from session and then from posted form fields, URL-encodes
 * them, and appends them as extra key=value pairs. Both overrides start from the base result and
 * only add to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Prexens.Web.Handlers;
using Selnotec.My.Text;


namespace DalviVio.My.Web.Handlers
{
    public class WorkflowUploadScriptManager : UploadScriptManager
    {

        protected override string RegisterOnUploadStatement()
        {
            // The base script comes first, and the workflow statements are appended after it.
            string returned = base.RegisterOnUploadStatement();

            // With no session, the base script is returned unchanged.
            if (!(this.Page.Session == null))
            {
                // A NullReferenceException stops further appending, but blocks appended before it
                // stay in the returned script.
                try
                {
                    if (!(this.Page.Session["WFGEN_INSTANCE_PATH"] == null))
                    {
                        // Each block stands alone with its own variable, so any subset of the five
                        // keys can appear. The value lands inside a single-quoted JavaScript
                        // string literal.
                        returned +=
                            @"var input1 = document.createElement('input');
                        input1.setAttribute('id', 'WFGEN_INSTANCE_PATH');
                        input1.setAttribute('name', 'WFGEN_INSTANCE_PATH');
	                    input1.setAttribute('type', 'hidden');
                        input1.setAttribute('value', '" + this.Page.Session["WFGEN_INSTANCE_PATH"].ToString().FormatUnicodeStringToHexa() +
                        "');document.forms[0].appendChild(input1);\r\n\r\n                        ";

                    }
                    if (!(this.Page.Session["WFGEN_REPLY_TO"] == null))
                    {
                        returned +=
                             @"var input2 = document.createElement('input');
                        input2.setAttribute('id', 'WFGEN_REPLY_TO');
                        input2.setAttribute('name', 'WFGEN_REPLY_TO');
	                    input2.setAttribute('type', 'hidden');
                        input2.setAttribute('value', '" + this.Page.Session["WFGEN_REPLY_TO"].ToString().FormatUnicodeStringToHexa() +
                        "');document.forms[0].appendChild(input2);\r\n\r\n                        ";
                    }
                    if (!(this.Page.Session["WFGEN_STORAGE_PATH"] == null))
                    {
                        returned +=
                            @"var input3 = document.createElement('input');
                        input3.setAttribute('id', 'WFGEN_STORAGE_PATH');
                        input3.setAttribute('name', 'WFGEN_STORAGE_PATH');
	                    input3.setAttribute('type', 'hidden');
                        input3.setAttribute('value', '" + this.Page.Session["WFGEN_STORAGE_PATH"].ToString().FormatUnicodeStringToHexa() +
                        "');document.forms[0].appendChild(input3);\r\n                        ";
                    }
                    if (!(this.Page.Session["WFGEN_LANG"] == null))
                    {
                        returned +=
                            @"var input4 = document.createElement('input');
                        input4.setAttribute('id', 'WFGEN_LANG');
                        input4.setAttribute('name', 'WFGEN_LANG');
	                    input4.setAttribute('type', 'hidden');
                        input4.setAttribute('value', '" + this.Page.Session["WFGEN_LANG"].ToString().FormatUnicodeStringToHexa() +
                        "');document.forms[0].appendChild(input4);\r\n                        ";
                    }
                    if (!(this.Page.Session["WFGEN_PARAMS_XPATH"] == null))
                    {
                        returned +=
                            @"var input5 = document.createElement('input');
                        input5.setAttribute('id', 'WFGEN_PARAMS_XPATH');
                        input5.setAttribute('name', 'WFGEN_PARAMS_XPATH');
	                    input5.setAttribute('type', 'hidden');
                        input5.setAttribute('value', '" + this.Page.Session["WFGEN_PARAMS_XPATH"].ToString().FormatUnicodeStringToHexa() +
                        "');document.forms[0].appendChild(input5);";
                    }
                }
                catch (NullReferenceException)
                {
                }
            }
            return returned;
        }

        protected override string formatQueryString()
        {
            // Only these five keys are forwarded; every other session entry or form field is
            // ignored.
            List<string> critKeys = new List<string>();
            critKeys.Add("WFGEN_INSTANCE_PATH");
            critKeys.Add("WFGEN_REPLY_TO");
            critKeys.Add("WFGEN_STORAGE_PATH");
            critKeys.Add("WFGEN_LANG");
            critKeys.Add("WFGEN_PARAMS_XPATH");
            Dictionary<string, string> mergingQS = new Dictionary<string, string>();
            string formattedQS = string.Empty;
            // Session is scanned first, so a session value takes precedence over a posted form
            // field with the same key.
            for (int i = 0; i < this.Page.Session.Count; i++)
            {
                if (!string.IsNullOrEmpty(this.Page.Session.Keys[i]) && critKeys.Contains(this.Page.Session.Keys[i]))
                {                    
                    mergingQS.Add(this.Page.Session.Keys[i], HttpUtility.UrlEncode(this.Page.Session[i].ToString()));
                }
            }

            for (int i = 0; i < this.Page.Request.Form.Count; i++)
            {
                // The ContainsKey check skips keys already taken from session. Without it,
                // Dictionary.Add would throw on the duplicate.
                if ((!string.IsNullOrEmpty(this.Page.Request.Form.GetKey(i)) && !mergingQS.ContainsKey(this.Page.Request.Form.GetKey(i))) && critKeys.Contains(this.Page.Request.Form.GetKey(i)))
                {
                    mergingQS.Add(this.Page.Request.Form.GetKey(i), HttpUtility.UrlEncode(this.Page.Request.Form[i]));
                }
            }

            // For example, session WFGEN_LANG "en us" and form WFGEN_REPLY_TO "a" yield the pairs
            // &WFGEN_LANG=en+us and &WFGEN_REPLY_TO=a.
            foreach (string key in mergingQS.Keys)
            {
                formattedQS += "&";
                formattedQS += key;
                formattedQS += "=";
                formattedQS += mergingQS[key];
            }

            // Each pair already starts with an ampersand, so it joins directly onto the base
            // string. When no key matched, nothing is added.
            return base.formatQueryString() + formattedQS;
        }
    }
}
