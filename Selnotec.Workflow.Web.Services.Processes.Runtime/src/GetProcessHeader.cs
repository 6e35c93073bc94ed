/*
 * A SOAP header of optional filters; the nullable ints and the nullable bool stay null unless
 * their elements are sent.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
	public class GetProcessHeader : SoapHeader {
		public Nullable<int> ProcessId {get;set;}
		public Nullable<int> ProcessVersion {get;set;}
		public string ProcessStatus {get;set;}
        public Nullable<bool> IncludeAssociatedFiles {get;set;}
    }
}
