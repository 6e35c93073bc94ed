/*
 * A SOAP header of eight string values, each null when its element is missing from the request.
 */
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class PortletHeader: SoapHeader {
    public string Category {get;set;}
        public string Language {get;set;}
        public string Process {get;set;}
        public string ProcessCategory {get;set;}
        public string UserName {get;set;}
        public string Xsl {get;set;}
        /// <summary>
        /// ShowNewRequest is typed as a string, so any text passes through unparsed.
        /// </summary>
        public string ShowNewRequest {get;set;}
        public string ImpersonateUsername { get; set; }
    }

}
