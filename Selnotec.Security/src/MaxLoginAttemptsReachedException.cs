/*
 * Serializable exception type whose only constructor hands its message to Exception.
 */
using System;

namespace Selnotec.Security
{
	[Serializable]
	public class MaxLoginAttemptsReachedException : Exception
	{
		public MaxLoginAttemptsReachedException(string message) : base(message)
		{
		}
	}
}
