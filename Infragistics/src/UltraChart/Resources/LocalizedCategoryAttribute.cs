using System;
using System.ComponentModel;
using Infragistics.UltraChart.Resources;

namespace Infragistics.UltraChart.Resources
{
	/// <summary>
	/// LocalizedCategoryAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple=false, Inherited=true)]
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		/// <summary>
		/// ctor.
		/// </summary>
		/// <remarks>
		/// Initializes a new instance of the <see cref="LocalizedCategoryAttribute"/> class using the specified resource name.
		/// </remarks>
		/// <param name="category"></param>
		public LocalizedCategoryAttribute (string category) : base (category)
		{
		}

		/// <summary>
		/// Gets the localized string based.
		/// </summary>
		/// <remarks>
		/// Looks the passed-in string up as the name of a string resource.
		/// </remarks>
		/// <param name="value">The string to process.</param>
		/// <returns>The localized version of the passed-in string.</returns>
		protected override string  GetLocalizedString (string value)
		{
			// The category name given to the constructor is used as a resource key, so it must
			// exist in the string table or the category shows as null.
			return SR.GetString(value);
		}
	}
}
