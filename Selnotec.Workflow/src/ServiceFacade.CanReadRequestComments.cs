/*
 * Reads a request ID or number from the payload arguments, then asks the identity chosen for this
 * operation whether it may read that request's comments, and returns that answer.
 */
using System;

using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
  public partial class ServiceFacade
  {
    #region Payload Getters/Setters

    private object CanReadRequestComments(WorkflowUserIdentity viewer, dynamic payload)
    {
      bool isSameAsViewer;
      int requestNumber;

      // RequestId > RequestNumber
      if (HasProperty(payload.args, "id"))
      {
        // The string global ID is converted to a numeric request number for the Request schema
        // type.
        requestNumber = FromGlobalIdToNumericId(WorkflowSchemaTypes.Request, (string)payload.args.id);
      }
      else if (HasProperty(payload.args, "number"))
        requestNumber = (int)payload.args.number;
      else
        throw new ArgumentException("A request ID or number is required.");

      // The isSameAsViewer output is not used; only the returned identity makes the decision.
      WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

      // The check runs on the identity returned for this operation rather than directly on the
      // viewer.
      return operationUser.CanReadRequestComments(requestNumber);
    }

    #endregion
  }
}
