// Stand-in for the UnityScript language runtime (UnityScript.Lang.Array) that decompiled UnityScript code uses:
// a growable list of objects, made from and turned back into typed .NET arrays.
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		internal readonly List<object> items;

		public Array() { items = new List<object>(); }

		public Array(params object[] items) { this.items = new List<object>(items ?? new object[0]); }

		// A copy of a .NET array's elements (null stays null).
		public static implicit operator Array(System.Array array)
		{
			if (array == null) return null;
			Array result = new Array();
			foreach (object o in array) result.items.Add(o);
			return result;
		}

		public int length { get { return items.Count; } }
		public int Count { get { return items.Count; } }

		public object this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public void Add(object value) { items.Add(value); }
		public void Push(object value) { items.Add(value); }

		// Removes every element equal to value.
		public void Remove(object value) { items.RemoveAll(o => Equals(o, value)); }

		public void RemoveAt(int index) { items.RemoveAt(index); }
		public void Clear() { items.Clear(); }
		public void Reverse() { items.Reverse(); }

		// A new Array: this one's elements followed by other's.
		public Array Concat(Array other)
		{
			Array result = new Array();
			result.items.AddRange(items);
			if (other != null) result.items.AddRange(other.items);
			return result;
		}

		// The elements as a .NET array of the given element type.
		public System.Array ToBuiltin(Type elementType)
		{
			System.Array result = System.Array.CreateInstance(elementType, items.Count);
			for (int i = 0; i < items.Count; i++) result.SetValue(RuntimeServices.Coerce(items[i], elementType), i);
			return result;
		}

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
}
