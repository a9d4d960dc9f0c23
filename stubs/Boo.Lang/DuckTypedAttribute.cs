// Stand-in for the Boo language runtime (Boo.Lang.DuckTypedAttribute) that decompiled UnityScript code carries:
// it marks a member whose value is used late-bound; it has no behaviour of its own.
using System;

namespace Boo.Lang
{
	[AttributeUsage(AttributeTargets.All)]
	public class DuckTypedAttribute : Attribute
	{
	}
}
