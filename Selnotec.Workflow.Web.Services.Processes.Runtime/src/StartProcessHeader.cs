/*
 * A SOAP header with a user name and two plain ints, which read 0 when their elements are omitted.
 */
using Selnotec.Workflow.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class StartProcessHeader : SoapHeader {
        public string ImpersonateUsername {get;set;}
        public int  ProcessId {get;set;}
        public int  ProcessVersion {get;set;}
    }
}
