using System;

namespace Selnotec.My.Enums {
	/// <summary>
	/// Attaches a literal text to an enumeration member, read back by <see cref="EnumsHelper.GetEnumLiteral"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class EnumLiteral : Attribute {
		#region Constructors
		public EnumLiteral(string text) {
			this.Text = text;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The literal text of the member.
		/// </summary>
		public string Text { get; private set; }
		#endregion
	}
}
