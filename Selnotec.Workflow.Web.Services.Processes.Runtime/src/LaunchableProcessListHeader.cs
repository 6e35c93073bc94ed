/*
 * A SOAP header of listing options.
 */
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class LaunchableProcessListHeader : SoapHeader {
        public string ProcessCategory {get;set;}
        public string DelegateUsername {get;set;}
        public string Template {get;set;}
        /// <summary>
        /// Utc, Size and Page are plain value types, so an omitted element yields false or 0 rather
        /// than null; the strings become null.
        /// </summary>
        public bool Utc {get;set;}
        public int Size {get;set;}
        public int Page {get;set;}
        public string ImpersonateUsername { get; set; }
    }
}
