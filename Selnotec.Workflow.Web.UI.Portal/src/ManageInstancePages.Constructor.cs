/*
 * Adds an empty parameterless constructor to the partial ManageInstancePages class, so creating it
 * sets no state here.
 */
using Selnotec.Workflow.Processes.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using DalviVio.My;


namespace Selnotec.Workflow.Web.UI.Portal
{
    internal partial class ManageInstancePages
    {
        

        #region Constructor

        public ManageInstancePages()
        {
        }

        #endregion        

    }
}
