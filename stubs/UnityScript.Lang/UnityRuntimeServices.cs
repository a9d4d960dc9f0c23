// Stand-in for the UnityScript language runtime (UnityScript.Lang.UnityRuntimeServices) that decompiled UnityScript
// code calls for its for-in loops, empty coroutines and typeof.
using System;
using System.Collections;
using System.Reflection;

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		// An enumerator that has nothing: the body of a coroutine that does no work.
		public static readonly IEnumerator EmptyEnumerator = new object[0].GetEnumerator();

		// The enumerator of a for-in loop: over a list or array it lets Update write the loop variable back;
		// other collections (a Transform's children) are enumerated as they are, or through a GetEnumerator method.
		public static IEnumerator GetEnumerator(object collection)
		{
			if (collection == null) throw new NullReferenceException("for-in over null");
			if (collection is Array a) return new ListEnumerator(a.items);
			if (collection is IList l) return new ListEnumerator(l);
			if (collection is IEnumerable e) return e.GetEnumerator();
			if (collection is IEnumerator r) return r;
			MethodInfo m = collection.GetType().GetMethod("GetEnumerator", Type.EmptyTypes);
			if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return (IEnumerator)m.Invoke(collection, null);
			throw new InvalidCastException(collection.GetType() + " cannot be enumerated.");
		}

		// Stores a changed loop variable back into the list element it came from (no-op for other collections).
		public static void Update(IEnumerator enumerator, object newValue)
		{
			if (enumerator is ListEnumerator le) le.Set(newValue);
		}

		public static Type GetTypeOf(object o) { return o == null ? null : o.GetType(); }

		class ListEnumerator : IEnumerator
		{
			readonly IList list;
			int index = -1;
			public ListEnumerator(IList list) { this.list = list; }
			public object Current { get { return list[index]; } }
			public bool MoveNext() { return ++index < list.Count; }
			public void Reset() { index = -1; }
			public void Set(object value)
			{
				Type t = list.GetType().IsArray ? list.GetType().GetElementType() : null;
				list[index] = t == null ? value : Boo.Lang.Runtime.RuntimeServices.Coerce(value, t);
			}
		}
	}
}
