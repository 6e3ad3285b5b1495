// Stand-in for the UnityScript runtime (Boo.Lang and UnityScript.Lang), which no registry serves:
// only the members control.cs calls, each doing what control.cs relies on.
using System;
using System.Globalization;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type type)
		{
			return value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public static int UnboxInt32(object value)
		{
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		// Two numbers are equal by value (a comboId of 3.0 equals 3), two nulls are equal, else Equals.
		public static bool EqualityOperator(object a, object b)
		{
			if (a == null || b == null)
				return a == b;
			if (IsNumber(a) && IsNumber(b))
				return Convert.ToDouble(a) == Convert.ToDouble(b);
			return a.Equals(b);
		}

		public static string op_Addition(string a, string b)
		{
			return a + b;
		}

		static bool IsNumber(object o)
		{
			return o is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal;
		}
	}
}

namespace UnityScript.Lang
{
	public static class Extensions
	{
		public static int get_length(Array array)
		{
			return array.Length;
		}
	}
}
