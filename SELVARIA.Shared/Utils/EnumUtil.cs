/*
 * Maps enum values to and from the text of their DescriptionAttribute, falling back to the member
 * name when the attribute is absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SELVARIA.Shared.Utils
{
	public static class EnumUtil
	{
		public static string GetDescription(Enum en)
		{
			Type type = en.GetType();

			// A combined flags value whose ToString lists several names matches no member, so its
			// ToString text is returned.
			MemberInfo[] memInfo = type.GetMember(en.ToString());

			if (memInfo != null && memInfo.Length > 0)
			{
				object[] attrs = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

				if (attrs != null && attrs.Length > 0)
					return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
			}
			return en.ToString();
		}

		public static string[] GetDescriptions(Type enumType)
		{
			var res = new List<string>();
			foreach (object obj in Enum.GetValues(enumType))
			{
				res.Add(GetDescription((Enum)obj));
			}
			return res.ToArray();
		}

		public static object ParseFromDescription(Type enumType, string value)
		{
			foreach (object obj in Enum.GetValues(enumType))
			{
				// Names of undecorated members also match, since their description is the name.
				// The first match wins, and null means no match.
				if (value == GetDescription((Enum)obj))
					return obj;
			}
			return null;
		}
	}
}
