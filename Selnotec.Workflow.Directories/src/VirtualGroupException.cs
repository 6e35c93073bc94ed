/*
 * An exception that carries only a message and is marked serializable.
 */
using System;
namespace Selnotec.Workflow.Directories
{
    [Serializable]
    public class VirtualGroupException : Exception
    {
        public VirtualGroupException(string message) : base(message)
        {

        }

    }
}
