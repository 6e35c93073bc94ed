/*
 * A SOAP header carrying optional values for a request.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Directories;
using Selnotec.My;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
	public class CreateProcessHeader : SoapHeader {
        /// <summary>
        /// Every Nullable property stays null when its element is missing from the header, so "not
        /// sent" differs from false or zero.
        /// </summary>
        public Nullable<bool> AddNewParticipantsAsGlobal { get; set; }
        public Nullable<bool> AddGlobalParticipantAssociations { get; set; }
        public Nullable<bool> UseVersionNumber { get; set; }
        public Nullable<bool> NewVersionIfExists { get; set; }
        public Nullable<bool> AddSelfToParticipant { get; set; }
        public Nullable<int> FolderId { get; set; }
        public Nullable<int> ProcessId { get; set; }
        public Nullable<int> ProcessVersion { get; set; }
        /// <summary>
        /// A string, so it is null when omitted.
        /// </summary>
        public string ProcessName { get; set; }
    }
}
