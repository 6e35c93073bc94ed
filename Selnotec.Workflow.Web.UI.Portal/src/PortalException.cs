/*
 * Defines an exception that carries only a message and stays serializable.
 */
using System;
using System.Runtime.Serialization;

namespace Selnotec.Workflow.Web.UI.Portal
{
	[Serializable]
	public class PortalException : Exception
	{
		public PortalException(string errorMessage) : base(errorMessage)
		{
		}

		/// <summary>
		/// Used when deserializing; the base Exception constructor restores the message from info.
		/// </summary>
		protected PortalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
