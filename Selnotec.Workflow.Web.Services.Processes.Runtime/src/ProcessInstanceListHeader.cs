/*
 * A SOAP header of listing and paging options.
 */
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class ProcessInstanceListHeader : SoapHeader {
		public string ProcessName {get;set;}
		/// <summary>
		/// A plain int, so an omitted element reads 0, the same as a sent 0.
		/// </summary>
		public int ProcessInstanceId {get;set;}
        public string ProcessMode {get;set;}
        public string DelegateUsername {get; set;}
		public string Template {get;set;}
		/// <summary>
		/// ShowData, Size, Page and Utc likewise default to false or 0 when absent.
		/// </summary>
		public bool ShowData {get;set;}
		public string DataList {get;set;}
		public string SortOrder {get;set;}
		public int Size {get;set;}
		public int Page {get;set;}
        public bool Utc {get;set;}
        public string ImpersonateUsername { get; set; }
    }
}
