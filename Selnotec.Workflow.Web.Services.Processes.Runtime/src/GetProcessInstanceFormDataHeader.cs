/*
 * A SOAP header of three optional strings, each null when its element is missing from the request
 * envelope.
 */
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    public class GetProcessInstanceFormDataHeader : SoapHeader
    {
        public string DelegateUsername { get; set; }
        public string ImpersonateUsername { get; set; }
        public string FormDataName { get; set; }
    }
}
