/*
 * Declares a partial class and gives it an empty public parameterless constructor.
 */
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Reports
{
    public partial class ActivityPages
    {
        /// <summary>
        /// Construction sets no fields and does no work.
        /// </summary>
        public ActivityPages()
        {
        }
    }
}
