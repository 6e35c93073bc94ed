/*
 * A SOAP header with an optional id and flag, each null rather than 0 or false when not sent.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime {
	public class UserHeader : SoapHeader {
        public Nullable<int> UserId { get; set; }
        public Nullable<bool> IgnoreMissingAssociations { get; set; }
    }
}
