/*
 * Builds the response object for one view row, with its ids, portal links and flags, and creates
 * the trace scopes for the facade. The response reads the columns ID_USER, NUM_VIEW, DESCRIPTION,
 * QUERY, SHARED and PORTAL.
 */
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace Selnotec.Workflow
{
  public partial class ServiceFacade
  {
    /// <summary>
    /// One static source is shared by every instance and handed to each TraceMethod.
    /// </summary>
    private static readonly System.Diagnostics.TraceSource MyTraceSource = new System.Diagnostics.TraceSource("Selnotec.Workflow.ServiceFacade");

    /// <summary>
    /// Differs from GetViewTableColumns only in qualifying ID_USER with the UV. prefix.
    /// </summary>
    private static string[] GetViewsTableColumns()
    {
      return new string[]{"UV.ID_USER","NUM_VIEW","DESCRIPTION","QUERY","SHARED","PORTAL"};
    }

    private static string[] GetViewTableColumns()
    {
      return new string[]{"ID_USER","NUM_VIEW","DESCRIPTION","QUERY","SHARED","PORTAL"};
    }

    /// <summary>
    /// The three URLs repeat ID_USER, NUM_VIEW and QRY: EmbeddedUrl appends EMBED=TRUE, and
    /// ContextUrl sends QUERY=CONTEXT with the view request in REQUEST_QUERY. A null column
    /// concatenates as empty, so ID_USER 5, NUM_VIEW 2 and a null QUERY end in
    /// "&amp;ID_USER=5&amp;NUM_VIEW=2&amp;QRY=".
    /// </summary>
    private object GetViewResponse(System.Data.DataRowView row)
    {
      return new
      {
        Id = RelativeIdToGlobalId(ServiceFacade.WorkflowSchemaTypes.View, row["ID_USER"], row["NUM_VIEW"]),
        Description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]),
        Url = this.settings.PortalUrl + "?QUERY=_GOTO_VIEW&ID_USER=" + row["ID_USER"]?.ToString() + "&NUM_VIEW=" + row["NUM_VIEW"]?.ToString() + "&QRY=" + row["QUERY"]?.ToString(),
        EmbeddedUrl = this.settings.PortalUrl + "?QUERY=_GOTO_VIEW&ID_USER=" + row["ID_USER"]?.ToString() + "&NUM_VIEW=" + row["NUM_VIEW"]?.ToString() + "&QRY=" + row["QUERY"]?.ToString() + "&EMBED=TRUE",
        ContextUrl = this.settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=_GOTO_VIEW&ID_USER=" + row["ID_USER"]?.ToString() + "&NUM_VIEW=" + row["NUM_VIEW"]?.ToString() + "&QRY=" + row["QUERY"]?.ToString(),
        UserId = ToGlobalId(ServiceFacade.WorkflowSchemaTypes.User, row["ID_USER"]),
        Shared = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["SHARED"])),
        Portal = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["PORTAL"]))
      };
    }

    /// <summary>
    /// Passes the instance id and creation time along with the method name and parameters.
    /// </summary>
    private TraceMethod GetTrace(string methodName, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>> parameters = null)
    {
      return new TraceMethod(ServiceFacade.MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
    }
  }
}
