  /*
   * Reads custom attributes placed on enum members; GetEnumLiteral takes the EnumLiteral attribute
   * found by GetEnumAttribute and returns its Text.
   */
  using System;

namespace Selnotec.My.Enums {
	public class EnumsHelper {
		#region Methodes
		public static string GetEnumLiteral(Enum e) {
			return ((EnumLiteral)GetEnumAttribute(e, typeof(EnumLiteral))).Text;
		}

		public static object GetEnumAttribute(Enum e, Type attributeType) {
			object enumAttribute = null;

			// GetMember looks up the enum member by the value's name, so a value with no named
			// member gives an empty array and a null result.
			System.Reflection.MemberInfo[] memInfo = e.GetType().GetMember(e.ToString());

			int i=0;
			if (memInfo.Length < 1) {
				return null;
			}

			while (i < memInfo.Length && !memInfo[i].GetType().IsSubclassOf(attributeType)) {
				i++;
			}

			object[] attributes = memInfo[i-1].GetCustomAttributes(attributeType, false);
			if (attributes.Length >= 1) {
				enumAttribute = attributes[0];
			}

			return enumAttribute;
		}
		#endregion
	}
}
