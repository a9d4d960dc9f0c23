// Stand-in for the UnityScript language runtime (UnityScript.Lang.UnityBuiltins) that decompiled UnityScript code calls:
// parseInt and parseFloat, which read the number at the start of a text and ignore what follows it.
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		static readonly Regex IntPrefix = new Regex(@"^\s*[+-]?\d+");
		static readonly Regex FloatPrefix = new Regex(@"^\s*[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?");

		// "12abc" gives 12, "2.5" gives 2, text with no leading digits gives 0; past int's range it stops at the limit.
		public static int parseInt(string value)
		{
			Match m = value == null ? null : IntPrefix.Match(value);
			if (m == null || !m.Success) return 0;
			long r;
			if (long.TryParse(m.Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out r))
				return r > int.MaxValue ? int.MaxValue : r < int.MinValue ? int.MinValue : (int)r;
			return m.Value.Contains("-") ? int.MinValue : int.MaxValue;
		}

		public static int parseInt(int value) { return value; }

		// "1.5s" gives 1.5, "2e3" gives 2000, text with no leading number gives NaN.
		public static float parseFloat(string value)
		{
			Match m = value == null ? null : FloatPrefix.Match(value);
			if (m == null || !m.Success) return float.NaN;
			return float.Parse(m.Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static float parseFloat(int value) { return value; }
	}
}
