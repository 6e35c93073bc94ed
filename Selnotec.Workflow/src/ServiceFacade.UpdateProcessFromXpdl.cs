/*
 * Updates a process definition from XPDL. It reads the process number and four option fields from
 * the request input, then adds the XPDL content and URL when the request supplies them. It passes
 * these to ProcessDefinitionsManager and returns the client mutation id along with the process as
 * a global id.
 */
using System.Collections;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
public partial class ServiceFacade
{
private object UpdateProcessFromXpdl(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
{ int __pn = GetProcessNumber(payload.args.input);
var defKeys = new List<string>(){"addNewParticipantsAsGlobal", "addSelfToParticipant", "addGlobalParticipantAssociations", "useVersionNumber"};
string __cmi = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
Hashtable updatedProps = GetFieldsFromInput(defKeys, payload.args.input);
if (HasProperty(payload.args, "input.xpdl.content")){updatedProps.Add("xpdlFileContent", (string)payload.args.input.xpdl.content);};
if (HasProperty(payload.args, "input.xpdl.url")){updatedProps.Add("xpdlFileUrl", (string)payload.args.input.xpdl.url);};
// The manager returns a process number, which replaces the requested one and is the number
// reported back.
__pn = new Selnotec.Workflow.Processes.Design.ProcessDefinitionsManager(mainDataBaseProviderName, mainDataBaseConnectionString).UpdateProcessFromXpdl( updatedProps, viewer , __pn, settings);
return new { clientMutationId = __cmi , process = ToGlobalId(WorkflowSchemaTypes.Process, __pn ) };
}
}
}
