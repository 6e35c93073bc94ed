/*
 * A SOAP header with a name, an id and a flag.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class GlobalListHeader : SoapHeader {
        public string ListName {get;set;}
        /// <summary>
        /// Initializers run when the object is created, so an omitted element leaves -1 here and
        /// false below, not null.
        /// </summary>
        public Nullable<int> ListId {get;set;} = -1;
        public Nullable<bool> ReplaceIfExists {get;set;} = false;
    }
}
