// Stand-in for the Boo language runtime (Boo.Lang.Runtime.RuntimeServices) that decompiled UnityScript code calls:
// string joining, array joining and comparison, equality, truth, conversions and late-bound binary operators.
using System;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// string + anything: the two texts joined, null counting as empty.
		public static string op_Addition(string lhs, string rhs) { return string.Concat(lhs, rhs); }
		public static string op_Addition(string lhs, object rhs) { return string.Concat(lhs, rhs); }
		public static string op_Addition(object lhs, string rhs) { return string.Concat(lhs, rhs); }

		// Two arrays are equal when both are null, or have the same length and equal elements in order.
		public static bool op_Equality(Array lhs, Array rhs)
		{
			if (ReferenceEquals(lhs, rhs)) return true;
			if (lhs == null || rhs == null || lhs.Length != rhs.Length) return false;
			for (int i = 0; i < lhs.Length; i++)
				if (!EqualityOperator(lhs.GetValue(i), rhs.GetValue(i))) return false;
			return true;
		}

		// A new array of elementType holding lhs's elements then rhs's (a null array adds nothing).
		public static Array AddArrays(Type elementType, Array lhs, Array rhs)
		{
			int n = lhs == null ? 0 : lhs.Length, m = rhs == null ? 0 : rhs.Length;
			Array result = Array.CreateInstance(elementType, n + m);
			for (int i = 0; i < n; i++) result.SetValue(Coerce(lhs.GetValue(i), elementType), i);
			for (int i = 0; i < m; i++) result.SetValue(Coerce(rhs.GetValue(i), elementType), n + i);
			return result;
		}

		// The value as toType: itself when it already is one, else through a conversion operator of either type,
		// a delegate of another type with the same method, or a numeric conversion (fractions cut off, as a cast does).
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			Type from = value.GetType();
			MethodInfo conversion = FindConversion(toType, from, toType) ?? FindConversion(from, from, toType);
			if (conversion != null) return conversion.Invoke(null, new[] { value });
			if (value is Delegate d && typeof(Delegate).IsAssignableFrom(toType)) return Delegate.CreateDelegate(toType, d.Target, d.Method);
			if ((toType.IsPrimitive || toType.IsEnum || toType == typeof(decimal)) && value is IConvertible && !(value is string))
			{
				Type t = toType.IsEnum ? Enum.GetUnderlyingType(toType) : toType;
				object v = value;
				if ((v is float || v is double || v is decimal) && t != typeof(float) && t != typeof(double) && t != typeof(decimal) && t != typeof(bool))
					v = Math.Truncate(Convert.ToDouble(v, CultureInfo.InvariantCulture));
				object r = Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
				return toType.IsEnum ? Enum.ToObject(toType, r) : r;
			}
			throw new InvalidCastException("Cannot convert " + from + " to " + toType + ".");
		}

		// Boo's ==: Unity's null rules for engine objects, numbers by value across int/float/double, arrays element by
		// element, a type's own == operator, otherwise Equals (strings by text, other objects by reference).
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs)) return true;
			if ((IsUnity(lhs) || IsUnity(rhs)) && (lhs == null || IsUnity(lhs)) && (rhs == null || IsUnity(rhs)))
				return unityEquality != null ? (bool)unityEquality.Invoke(null, new[] { lhs, rhs }) : (lhs == null || rhs == null) && !ToBool(lhs ?? rhs);
			if (lhs == null || rhs == null) return false;
			int r1 = Rank(lhs), r2 = Rank(rhs);
			if (r1 > 0 && r2 > 0)
				return Math.Max(r1, r2) >= 3 && Math.Max(r1, r2) < 5
					? Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture)
					: Convert.ToDecimal(lhs, CultureInfo.InvariantCulture) == Convert.ToDecimal(rhs, CultureInfo.InvariantCulture);
			if (lhs is Array a && rhs is Array b) return op_Equality(a, b);
			MethodInfo op = FindOperator("op_Equality", lhs, rhs);
			if (op != null) return (bool)Invoke(op, lhs, rhs);
			return lhs.Equals(rhs);
		}

		// Boo's truth: null, false, zero, an empty string and a destroyed (or blank) engine object are false.
		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool b) return b;
			if (value is string s) return s.Length > 0;
			if (IsUnity(value)) return unityBool == null || (bool)unityBool.Invoke(null, new[] { value });
			int r = Rank(value);
			if (r >= 3 && r < 5) return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
			if (r > 0) return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
			return true;
		}

		public static bool UnboxBoolean(object value) { return (bool)Coerce(value, typeof(bool)); }
		public static float UnboxSingle(object value) { return (float)Coerce(value, typeof(float)); }
		public static int UnboxInt32(object value) { return (int)Coerce(value, typeof(int)); }

		// A binary operator chosen at run time: arithmetic and comparison on numbers (the wider operand's type gives
		// the result's), joining with a string for op_Addition, otherwise the operand types' own op_ method.
		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			int r1 = Rank(lhs), r2 = Rank(rhs);
			if (r1 > 0 && r2 > 0) return Arithmetic(operatorName, lhs, rhs, Math.Max(r1, r2));
			if (operatorName == "op_Addition" && (lhs is string || rhs is string)) return string.Concat(lhs, rhs);
			MethodInfo op = FindOperator(operatorName, lhs, rhs);
			if (op != null) return Invoke(op, lhs, rhs);
			if (operatorName == "op_Equality") return EqualityOperator(lhs, rhs);
			if (operatorName == "op_Inequality") return !EqualityOperator(lhs, rhs);
			throw new InvalidOperationException("Operator " + operatorName + " is not defined for " + (lhs == null ? "null" : lhs.GetType().ToString()) + " and " + (rhs == null ? "null" : rhs.GetType().ToString()) + ".");
		}

		static object Arithmetic(string op, object a, object b, int rank)
		{
			if (rank >= 3)
			{
				double x = Convert.ToDouble(a, CultureInfo.InvariantCulture), y = Convert.ToDouble(b, CultureInfo.InvariantCulture), r;
				switch (op)
				{
					case "op_Addition": r = x + y; break;
					case "op_Subtraction": r = x - y; break;
					case "op_Multiply": r = x * y; break;
					case "op_Division": r = x / y; break;
					case "op_Modulus": r = x % y; break;
					default: return Compare(op, x < y, x == y, x > y);
				}
				return rank == 3 ? (object)(float)r : rank == 4 ? (object)r : (object)(decimal)r;
			}
			else
			{
				long x = Convert.ToInt64(a, CultureInfo.InvariantCulture), y = Convert.ToInt64(b, CultureInfo.InvariantCulture), r;
				switch (op)
				{
					case "op_Addition": r = x + y; break;
					case "op_Subtraction": r = x - y; break;
					case "op_Multiply": r = x * y; break;
					case "op_Division": r = x / y; break;
					case "op_Modulus": r = x % y; break;
					default: return Compare(op, x < y, x == y, x > y);
				}
				return rank == 1 ? (object)unchecked((int)r) : (object)r;
			}
		}

		static object Compare(string op, bool less, bool equal, bool greater)
		{
			switch (op)
			{
				case "op_LessThan": return less;
				case "op_LessThanOrEqual": return less || equal;
				case "op_GreaterThan": return greater;
				case "op_GreaterThanOrEqual": return greater || equal;
				case "op_Equality": return equal;
				case "op_Inequality": return !equal;
			}
			throw new InvalidOperationException("Operator " + op + " is not defined for numbers.");
		}

		// 0: not a number; 1: int or narrower (enums by their underlying type); 2: long; 3: float; 4: double; 5: decimal.
		static int Rank(object o)
		{
			if (o == null) return 0;
			switch (Type.GetTypeCode(o.GetType()))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: return 1;
				case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: return 2;
				case TypeCode.Single: return 3;
				case TypeCode.Double: return 4;
				case TypeCode.Decimal: return 5;
			}
			return 0;
		}

		static MethodInfo FindConversion(Type holder, Type from, Type to)
		{
			foreach (MethodInfo m in holder.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
			{
				if ((m.Name != "op_Implicit" && m.Name != "op_Explicit") || !to.IsAssignableFrom(m.ReturnType)) continue;
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 1 && p[0].ParameterType.IsAssignableFrom(from)) return m;
			}
			return null;
		}

		static MethodInfo FindOperator(string name, object lhs, object rhs)
		{
			foreach (object side in new[] { lhs, rhs })
			{
				if (side == null) continue;
				foreach (MethodInfo m in side.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
				{
					if (m.Name != name) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 2 && Fits(p[0].ParameterType, lhs) && Fits(p[1].ParameterType, rhs)) return m;
				}
			}
			return null;
		}

		// A number fits any numeric parameter (it is converted on the call).
		static bool Fits(Type t, object v)
		{
			if (v == null) return !t.IsValueType;
			return t.IsInstanceOfType(v) || (Rank(v) > 0 && t.IsPrimitive && t != typeof(bool) && t != typeof(char));
		}

		static object Invoke(MethodInfo m, object lhs, object rhs)
		{
			ParameterInfo[] p = m.GetParameters();
			return m.Invoke(null, new[] { Coerce(lhs, p[0].ParameterType), Coerce(rhs, p[1].ParameterType) });
		}

		// UnityEngine.Object is found by name, so this runtime needs no reference to the engine stand-in; its bool
		// conversion and == operator carry Unity's rules for destroyed objects.
		static Type unityObject;
		static MethodInfo unityBool, unityEquality;

		static bool IsUnity(object o)
		{
			if (o == null) return false;
			if (unityObject == null)
				for (Type t = o.GetType(); t != null; t = t.BaseType)
					if (t.FullName == "UnityEngine.Object")
					{
						unityBool = FindConversion(t, t, typeof(bool));
						unityEquality = t.GetMethod("op_Equality", BindingFlags.Public | BindingFlags.Static, null, new[] { t, t }, null);
						unityObject = t;
						break;
					}
			return unityObject != null && unityObject.IsInstanceOfType(o);
		}
	}
}
