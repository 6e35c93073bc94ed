#region Using Directives

using System.Web;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Engine.Directories.ModelElements;
using Selnotec.Workflow.Engine.Staffing;
using Selnotec.Workflow.Security;

using Selnotec.My.Data;

using DirectoryServices = Selnotec.Workflow.Engine.Directories.Services;
using RuntimeServices = Selnotec.Workflow.Services;

#endregion

namespace Selnotec.Workflow
{
	// a top-level facade for the Selnotec workflow engine web services
	public partial class ServiceFacade
	{
		// the settings object that holds the connection string to the platform's database and other extra elements
		private Settings settings = null;               // the object that holds the settings required to access the workflow database (will be accessed as a singleton)
	}
}
