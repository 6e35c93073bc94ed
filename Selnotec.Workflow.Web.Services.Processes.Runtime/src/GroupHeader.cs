/*
 * A SOAP header of optional values; every property is Nullable or a string, so each one stays null
 * when its element is not sent instead of reading false or zero.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
	public class GroupHeader : SoapHeader {
        public Nullable<int> GroupId {get;set;}
        public Nullable<int> DirectoryId {get;set;}
        public string DirectoryName {get;set;}
        public Nullable<bool> ReplaceIfExists {get;set;}
        public Nullable<bool> IgnoreMissingAssociations {get;set;}
    }
}
