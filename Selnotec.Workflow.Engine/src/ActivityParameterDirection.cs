/*
 * Three values telling whether an activity parameter flows in, out, or both.
 */
namespace Selnotec.Workflow.Engine
{
    public enum ActivityParameterDirection
    {
        IN,
        OUT,
        INOUT
    }
}
