/*
 * A SOAP header of optional values; every property is Nullable or a string, so each element left
 * out of the request stays null instead of taking false or zero.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
	public class ParticipantHeader : SoapHeader {
		public Nullable<int> ParticipantId {get;set;}
		public Nullable<int> ProcessId {get;set;}
		public Nullable<int> ProcessVersion {get;set;}
		public string ProcessName {get;set;}
        public Nullable<bool> IgnoreMissingAssociations {get;set;}
        public Nullable<bool> ReplaceIfExists { get; set; }
    }
}
