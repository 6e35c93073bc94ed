/*
 * A subclass of Exception whose three constructors pass the message and inner exception straight
 * to the base class.
 */
using System;

namespace Infragistics.UltraChart.Shared.Exceptions
{
	public class ImageStoreException:Exception
	{
		public ImageStoreException():base()
		{	}

		public ImageStoreException( string message ):base( message )
		{}

		public ImageStoreException( string message, Exception innerEx):base(message,innerEx)
		{	}

	}
}
