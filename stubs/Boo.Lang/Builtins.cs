// Stand-in for the Boo language runtime (Boo.Lang.Builtins) that decompiled UnityScript code calls.
using System;

namespace Boo.Lang
{
	public static class Builtins
	{
		// Boo's print: the value's text and a line end on standard output.
		public static void print(object o)
		{
			Console.WriteLine(o);
		}
	}
}
