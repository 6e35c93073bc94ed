/*
 * A SOAP header of a template name, a data flag and paging values; omitted value-type elements
 * read false or 0.
 */
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class RuntimeServiceHeader : SoapHeader {
        public string Template {get;set;}
        public bool ShowData {get;set;}
        public int Size {get;set;}
        public int Page {get;set;}
    }
}
