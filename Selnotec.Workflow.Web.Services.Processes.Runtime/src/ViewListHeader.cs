/*
 * A SOAP header of query, display and paging options.
 */
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class ViewListHeader : SoapHeader {
        public string Query {get;set;}
        /// <summary>
        /// The bools, Size and Page are not nullable, so any omitted element reads false or 0; the
        /// strings read null.
        /// </summary>
        public bool ShowPortal {get;set;}
        public bool ShowShared {get;set;}
        public string Template{get;set;}
        public bool Utc { get; set; }
        public int Size {get;set;}
        public int Page {get;set;}
        public string ImpersonateUsername { get; set; }
    }
}
