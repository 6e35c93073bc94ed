/*
 * Two optional string values sent as a SOAP header; either element may be omitted, which leaves
 * its property null.
 */
using Selnotec.Workflow.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class CancelProcessInstanceHeader : SoapHeader {
        public string ImpersonateUsername {get;set;}
        public string DelegateUsername {get;set;}
    }
}
