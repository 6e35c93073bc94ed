/*
 * A SOAP header with two optional user names, each left null when its element is absent from the
 * request.
 */
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class GetProcessInstanceContextHeader : SoapHeader {
        public string DelegateUsername {get;set;}
        public string ImpersonateUsername { get; set; }
    }
}
