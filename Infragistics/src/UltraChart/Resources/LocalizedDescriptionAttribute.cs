using System;
using System.ComponentModel;

namespace Infragistics.UltraChart.Resources
{
	/// <summary>
	/// Class to allow you to localize the description.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple=false, Inherited=true)]
	internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute 
	{
		/// <summary>
		/// Set on the first read so the resource lookup runs once; later reads return the already
		/// replaced text.
		/// </summary>
		private bool loaded;

		/// <summary>
		/// ctor.
		/// </summary>
		/// <remarks>
		/// Initializes a new instance of the <see cref="LocalizedDescriptionAttribute"/> class using the specified resource name.
		/// </remarks>
		/// <param name="description"></param>
		public LocalizedDescriptionAttribute(string description) : base(description)
		{
		}

		/// <summary>
		/// Replaces the Description property with localized text.
		/// </summary>
		public override string Description 
		{
			get 
			{
				if (!loaded)
				{
					loaded = true;
					// Swaps the resource key held in DescriptionValue for the localized text.
					// Reading base.Description here still returns the key, because the flag is not
					// consulted there.
					DescriptionValue = SR.GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
}
