#region Using Directives

using System.Resources;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Engine.Directories;
using Selnotec.Workflow.Reports;
using Selnotec.Workflow.Reports.Runtime;
using Selnotec.Workflow.Security;

using Selnotec.My.Data;

using UT = Selnotec.Utility;

#endregion

namespace Selnotec.Workflow
{
	// Web service API for the Selnotec workflow engine.
	// This class defines miscellaneous utility methods that do not use the database.
	public partial class ServiceFacade
	{
	}
}
