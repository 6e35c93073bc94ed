/*
 * Serves as the base for configuration pages that admit only users found in
 * ApplicationConfigAllowedUsersLogin and show everyone else an HTML error page. The constructor
 * loads the unique-language setting and switches culture. Page_Load runs the base load first, then
 * checks the current user and ends the response when access is refused.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;

namespace Selnotec.Web.UI
{
    public abstract class ConfigPageController : AbstractPageController
    {
        public string AdministrationUniqueLanguage { get; private set; }

        /// <summary>
        /// Passes true as the base constructor's third argument. LoadSettings must run before the
        /// language test because it fills AdministrationUniqueLanguage.
        /// </summary>
        protected ConfigPageController(Type resourceSourceType, Assembly assembly) : base(resourceSourceType, assembly, true)
        {
            LoadSettings();
            if (!string.IsNullOrEmpty(AdministrationUniqueLanguage))
                this.UseGlobalResources = this.SwitchUiCulture(AdministrationUniqueLanguage);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The request's identity name goes through GetPaddedUsername with the domain-prefix
            // setting and is lower-cased before the lookup. The allowed list is therefore searched
            // for the lower-case form.
            if (!this.ApplicationConfigAllowedUsersLogin.Contains(Selnotec.Security.UserIdentity.GetPaddedUsername(this.Context.User.Identity.Name, this.ApplicationSecurityRemoveDomainPrefix).ToLower()))
            {
                WriteErrorMessage(GetLabel("ErrorSecurityAccessDeniedTitle"), GetLabel("ErrorSecurityAccessDeniedDescription"));
                // Ending the response here keeps later page code from running for a refused user.
                // In classic ASP.NET, Response.End does this by raising ThreadAbortException.
                Response.End();
            }
        }

        protected void LoadSettings()
        {
            AdministrationUniqueLanguage = System.Configuration.ConfigurationManager.AppSettings["AdministrationUniqueLanguage"];
        }

        public void WriteErrorMessage(string errorTitle, string errorDescription)
        {
            WriteErrorMessage(errorTitle, errorDescription, null);
        }

        /// <summary>
        /// Title and description are HTML-encoded; the detail and stack trace spans are written
        /// only when an exception is passed.
        /// </summary>
        public void WriteErrorMessage(string errorTitle, string errorDescription, System.Exception exception)
        {
            WriteDocTypeDirective();
            Response.Write("<html>");
            Response.Write("<head>");
            Response.Write("<link href=\"" + CssFolderPath + "Default.css?v=" + Version + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
            Response.Write("</head>");
            Response.Write("<html>");
            Response.Write("<body class=\"Error\">");
            Response.Write("<span class=\"Title\">");
            Response.Write(HttpUtility.HtmlEncode(errorTitle));
            Response.Write("</span>");
            Response.Write("<br />");
            Response.Write("<span class=\"SubTitle\">");
            Response.Write(HttpUtility.HtmlEncode(errorDescription));
            Response.Write("</span>");
            if (exception != null)
            {
                Response.Write("<br />");
                Response.Write("<span class=\"Detail\">");
                Response.Write(HttpUtility.HtmlEncode(exception.Source + ": " + exception.Message));
                Response.Write("</span>");
                Response.Write("<br />");
                Response.Write("<span class=\"StackTrace\">");
                // Encoding runs before the newline replacement, so the inserted <br> tags act as
                // markup while the trace text itself stays escaped.
                Response.Write(HttpUtility.HtmlEncode(exception.ToString()).Replace("\n", "<br>"));
                Response.Write("</span>");
            }
            Response.Write("</body>");
            Response.Write("</html>");
        }
    }
}
