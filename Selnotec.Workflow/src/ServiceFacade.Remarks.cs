#region Using Directives

using System.Web;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

using Selnotec.My.Data;


#endregion

namespace Selnotec.Workflow
{
	// a top-level facade for the Selnotec workflow engine web services
	public partial class ServiceFacade
	{
		// the settings object that holds the connection string to the platform's database and other extra elements
	}
}
