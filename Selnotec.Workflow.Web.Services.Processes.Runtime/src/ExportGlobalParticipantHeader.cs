/*
 * SOAP header that carries an optional participant id, exposed through a public property over an
 * internal nullable field; null means the header supplied no id.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
    public class ExportGlobalParticipantHeader : SoapHeader {

        internal int? participantId;

        public ExportGlobalParticipantHeader() {
        }

        public int? ParticipantId { get => this.participantId; set => this.participantId = value; }
    }
}
