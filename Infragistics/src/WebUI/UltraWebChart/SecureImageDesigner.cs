/*
 * Supplies the designer action lists for a SecureImagePipe: the first read builds a collection
 * with the pipe's own list first and the base designer's lists after it, then caches that
 * collection.
 */
using System.Web.UI.Design;
using System.ComponentModel.Design;

namespace Infragistics.WebUI.UltraWebChart
{
    public class SecureImageDesigner : ControlDesigner
    {
        private DesignerActionListCollection _ActionLists;

        public SecureImageDesigner()
        {
        }
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (_ActionLists == null)
                {
                    // Component is cast with as, so a component of another type passes null to the
                    // action list.
                    _ActionLists = new DesignerActionListCollection(new DesignerActionList[] { 
                        new SecureImagePipeDesignerActionList(Component as SecureImagePipe) });
                    foreach (DesignerActionList l in base.ActionLists)
                    {
                        _ActionLists.Add(l);
                    }
                }

                return _ActionLists;
            }
        }
    }
}
