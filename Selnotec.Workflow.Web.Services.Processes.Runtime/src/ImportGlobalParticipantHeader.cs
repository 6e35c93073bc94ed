/*
 * SOAP header that carries two optional import flags, each exposed as a public property over an
 * internal nullable field.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class ImportGlobalParticipantHeader : SoapHeader {

        /// <summary>
        /// Null, unlike false, means the caller left the flag unset; the field stays null unless
        /// its property is assigned.
        /// </summary>
        internal bool? replaceIfExists;
        internal bool? ignoreMissingAssociations;

        public ImportGlobalParticipantHeader() {
        }

        public bool? ReplaceIfExists { get => this.replaceIfExists; set => this.replaceIfExists = value; }
        public bool? IgnoreMissingAssociations { get => this.ignoreMissingAssociations; set => this.ignoreMissingAssociations = value; }
    }
}
