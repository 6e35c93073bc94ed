/*
 * Empty abstract base class; only subclasses can create instances.
 */
namespace Selnotec.Workflow.Directories
{
    public abstract class AbstractDirectoryDeletionRules
    {
        protected AbstractDirectoryDeletionRules()
        {
        }
    }
}
