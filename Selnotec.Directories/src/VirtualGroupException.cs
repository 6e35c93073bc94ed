/*
 * Defines a serializable exception whose only data is the message passed to its base Exception.
 */
using System;

namespace Selnotec.Directories
{
    [Serializable]
    public class VirtualGroupException : Exception
    {
        #region constructors
        public VirtualGroupException(string Message) : base(Message) { }
        #endregion
    }
}
