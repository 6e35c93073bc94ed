/*
 * Serializable exception type built only from a message passed to Exception.
 */
using System;

namespace Selnotec.Security
{
	[Serializable]
	public class UnknownUserException : Exception
	{
		public UnknownUserException(string message) : base(message)
		{
		}
	}
}
