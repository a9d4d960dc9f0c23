/*
 * Converts int-keyed game parameter dictionaries to and from delimited text, with one pair of
 * methods for each value type. Each ToString method walks the dictionary's keys and writes a
 * separator only once the result is non-empty, so the first entry has none and an empty dictionary
 * gives an empty string. Each FromString method splits the text with the same separators and
 * parses keys and numbers with int.Parse. All of them except ManipulatorFromString catch any
 * exception and return null. Arrays grow through RuntimeServices.AddArrays, which builds a new
 * array for each append.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class XmlController : MonoBehaviour {
	
	/// <summary>
	/// Writes "key!index:command,index:command" entries joined by ";". For example, key 3 with
	/// points (1,"a") and (2,"b") plus key 5 with (0,"c") gives "3!1:a,2:b;5!0:c". Entry order
	/// follows the dictionary's enumeration order.
	/// </summary>
	public virtual System.String ManipulatorToString (System.Collections.Generic.Dictionary<int,ManipulatedPoint[]> dict)
	{
		string result = string.Empty;
		foreach (int key in dict.Keys) {
			ManipulatedPoint[] points = dict[key];
			string s = string.Empty;
			foreach (ManipulatedPoint p in points)
			{
				s += (s != string.Empty ? "," + p.PointIndex + ":" + p.PointCommand : p.PointIndex + ":" + p.PointCommand);
			}
			result += (result != string.Empty ? ";" + key + "!" + s : key + "!" + s);
		}
		return result;
	}
	
	/// <summary>
	/// Reverses ManipulatorToString. Empty ";" segments are dropped, so an empty string yields an
	/// empty dictionary. There is no try/catch, so a parse or index exception reaches the caller.
	/// </summary>
	public virtual System.Collections.Generic.Dictionary<int,ManipulatedPoint[]> ManipulatorFromString (String s)
	{
		Dictionary<int, ManipulatedPoint[]> result = new Dictionary<int, ManipulatedPoint[]>();
		foreach (string p in s.Split(new char[]{";"[0]}, StringSplitOptions.RemoveEmptyEntries)) {
			string[] param = p.Split(new char[]{"!"[0]});
			string pointsText = param[1];
			var points = new ManipulatedPoint[0];
			foreach (string pointText in pointsText.Split(new char[]{","[0]})) {
				string[] cut = pointText.Split(new char[]{":"[0]});
				points = (ManipulatedPoint[])RuntimeServices.AddArrays (typeof(ManipulatedPoint), points, new ManipulatedPoint[]{new ManipulatedPoint(int.Parse(cut[0]), cut[1])});
			}
			// When a key appears in more than one segment, its points are appended to the earlier
			// ones rather than replacing them.
			if (!result.ContainsKey(int.Parse(param[0]))) result[int.Parse(param[0])] = new ManipulatedPoint[0];
			result[int.Parse(param[0])] = (ManipulatedPoint[])RuntimeServices.AddArrays (typeof(ManipulatedPoint), result[int.Parse(param[0])], points);
		}
		return result;
	}
	
	/// <summary>
	/// Parses "key:period:text|text" entries separated by ",". Only the first entry for a key is
	/// kept. An empty string fails int.Parse on its single empty field and returns null.
	/// </summary>
	public virtual System.Collections.Generic.Dictionary<int,Cloud> CloudFromString (String s)
	{
		Dictionary<int, Cloud> result = new Dictionary<int, Cloud>();
		try {
			string[] param = s.Split(new char[]{","[0]});
			foreach (string p in param) {
				var k = p.Split(new char[]{":"[0]});
				if (!result.ContainsKey(int.Parse(k[0]))) {
					var texts = new string[0];
					
					// Empty pieces between pipes are skipped, so "2:10:" yields a Cloud with no
					// texts.
					foreach (string text in k[2].Split(new char[]{"|"[0]}))
					{
						if (text != string.Empty) texts = (string[])RuntimeServices.AddArrays (typeof(string), texts, new string[]{text});
					}
					result[int.Parse(k[0])] = new Cloud(texts, int.Parse(k[1]));
				}
			}
		}catch(Exception e)
		{
			return null;
		}
		
		return result;
	}
	
	/// <summary>
	/// For example, key 2 with period 10 and texts "a" and "b" gives "2:10:a|b". Empty texts are
	/// lost on the way back because CloudFromString skips them.
	/// </summary>
	public virtual string CloudToString (System.Collections.Generic.Dictionary<int,Cloud> dict)
	{
		string result = string.Empty;
		foreach (int key in dict.Keys) {
			Cloud cloud = dict[key];
			string texts = string.Empty;
			foreach (string s in cloud.Texts)
			{
				texts += (texts != string.Empty ? "|" + s : s);
			}
			result += (result != string.Empty ? "," + key + ":" + cloud.Period + ":" + texts : key + ":" + cloud.Period + ":" + texts);
		}
		return result;
	}
	
	/// <summary>
	/// Each exchange becomes its own entry, so a key with three exchanges is written three times
	/// and a key with an empty array writes nothing. ExchangeResourcesFromString reads each entry
	/// back as 13 colon-separated fields: the key, six Take values and six Give values.
	/// </summary>
	public virtual string ExchangeResourcesToString (System.Collections.Generic.Dictionary<int,ExchangeResource[]> dict)
	{
		string result = string.Empty;
		foreach (int key in dict.Keys) {
			ExchangeResource[] exchanges = dict[key];
			foreach (ExchangeResource r in exchanges)
			{
				result += (result != string.Empty ? "," + key + ":" + ToString(r.Take, ':') + ":" + ToString(r.Give, ':') : key + ":" + ToString(r.Take, ':') + ":" + ToString(r.Give, ':'));
			}
		}
		return result;
	}
	
	public virtual System.Collections.Generic.Dictionary<int,ExchangeResource[]> ExchangeResourcesFromString (String s)
	{
		Dictionary<int, ExchangeResource[]> result = new Dictionary<int, ExchangeResource[]>();
		try {
			var param = s.Split(new char[]{","[0]});
			foreach (string p in param) 
			{
				var cut = p.Split(new char[]{":"[0]});
				// A single entry with the wrong field count rejects the whole string. An empty
				// string also fails here, because it splits into one field.
				if (cut.Length != 13) {
					Debug.Log ("Неверное количество параметров предметов здания: " + cut.Length);
					return null; 
				}
				// Repeated keys collect into one array, which rebuilds the per-key arrays that
				// ExchangeResourcesToString flattened.
				if (!result.ContainsKey(int.Parse(cut[0]))) result[int.Parse(cut[0])] = new ExchangeResource[0];
				result[int.Parse(cut[0])] = (ExchangeResource[])RuntimeServices.AddArrays (typeof(ExchangeResource), result[int.Parse(cut[0])], new ExchangeResource[]{new ExchangeResource(new int[]{int.Parse(cut[1]), int.Parse(cut[2]), int.Parse(cut[3]), int.Parse(cut[4]), int.Parse(cut[5]), int.Parse(cut[6])}, new int[]{int.Parse(cut[7]), int.Parse(cut[8]), int.Parse(cut[9]), int.Parse(cut[10]), int.Parse(cut[11]), int.Parse(cut[12])})});
			}
		}catch(Exception e)
		{
			return null;
		}
		return result;
	}
	
	/// <summary>
	/// Writes one "key:name" entry per item, so a key with two items appears twice.
	/// </summary>
	public virtual string GiveSecretItemToString (System.Collections.Generic.Dictionary<int,GiveSecretItem[]> dict)
	{
		string result = string.Empty;
		foreach (int key in dict.Keys) {
			var exchanges = dict[key];
			foreach (var r in exchanges)
			{
				result += (result != string.Empty ? "," + key + ":" + r.Name : key + ":" + r.Name);
			}
		}
		return result;
	}
	
	public virtual System.Collections.Generic.Dictionary<int,GiveSecretItem[]> GiveSecretItemFromString (String s)
	{
		Dictionary<int, GiveSecretItem[]> result = new Dictionary<int, GiveSecretItem[]>();
		try {
			var param = s.Split(new char[]{","[0]});
			foreach (string p in param) 
			{
				var cut = p.Split(new char[]{":"[0]});
				// Every entry must have exactly two fields, and an empty string returns null here.
				if (cut.Length != 2) {
					Debug.Log ("Неверное количество параметров предметов здания: " + cut.Length);
					return null; 
				}
				if (!result.ContainsKey(int.Parse(cut[0]))) result[int.Parse(cut[0])] = new GiveSecretItem[0];
				result[int.Parse(cut[0])] = (GiveSecretItem[])RuntimeServices.AddArrays (typeof(GiveSecretItem), result[int.Parse(cut[0])], new GiveSecretItem[]{new GiveSecretItem(cut[1])});
			}
		}catch(Exception e)
		{
			return null;
		}
		return result;
	}
	
	/// <summary>
	/// Parses "key:value" pairs separated by ",". The first value for a key wins, and fields after
	/// the second colon are ignored.
	/// </summary>
	public virtual System.Collections.Generic.Dictionary<int,string> ItemNeedFromString (String s)
	{
		Dictionary<int, string> result = new Dictionary<int, string>();
		try {
			string[] param = s.Split(new char[]{","[0]});
			foreach (string p in param) {
				var cut = p.Split(new char[]{":"[0]});
				if (!result.ContainsKey(int.Parse(cut[0]))) result[int.Parse(cut[0])] = cut[1];
			}
		}catch(Exception e)
		{
			return null;
		}
		return result;
	}
	
	public virtual System.String ItemNeedToString (System.Collections.Generic.Dictionary<int,string> dict)
	{
		string result = string.Empty;
		foreach (int key in dict.Keys) {
			result += (result != string.Empty ? "," + key + ":" + dict[key] : key + ":" + dict[key]);
		}
		return result;
	}
	
	/// <summary>
	/// Entries are separated by "*" and hold "key:" followed by exactly six comma-separated ints.
	/// For example, "1:0,0,5,0,0,2" maps key 1 to those six values.
	/// </summary>
	public virtual System.Collections.Generic.Dictionary<int,int[]> ResourcesFromString (String s)
	{
		Dictionary<int, int[]> result = new Dictionary<int, int[]>();
		try {
			string[] param = s.Split(new char[]{"*"[0]});
			foreach (string p in param) {
				var cut = p.Split(new char[]{":"[0]});
				if (cut.Length != 2) {
					Debug.Log ("Неверное количество параметров предметов здания: " + cut.Length);
					return null; 
				}
				var res = cut[1].Split(new char[]{","[0]});
				if (res.Length != 6) {
					Debug.Log ("Неверное количество параметров предметов здания: " + res.Length);
					return null; 
				}
				if (!result.ContainsKey(int.Parse(cut[0]))) result[int.Parse(cut[0])] = new int[0];
				// A repeated key replaces its earlier values.
				result[int.Parse(cut[0])] = new int[]{int.Parse(res[0]), int.Parse(res[1]), int.Parse(res[2]), int.Parse(res[3]), int.Parse(res[4]), int.Parse(res[5])};
			}
		}catch(Exception e)
		{
			return null;
		}
		return result;
	}
	
	/// <summary>
	/// The output is meant for ResourcesFromString, which expects "*" between entries.
	/// </summary>
	public virtual System.String ResourcesToString (System.Collections.Generic.Dictionary<int,int[]> dict)
	{
		string result = string.Empty;
		foreach (int key in dict.Keys) {
			result += (result != string.Empty ? "*" + key + ":" + ToString (dict [key]) : key + ":" + ToString (dict [key]));
		}
		return result;
	}
	
	public virtual System.String HideOutToString (System.Collections.Generic.Dictionary<int,int[]> dict)
	{
		string result = string.Empty;
		foreach (int key in dict.Keys) {
			int[] elems = dict[key];
			// A one-element array is written as a bare number, for example key 4 holding [7] gives
			// "4:7". HideOutFromString reads that back as [7] because it accepts any count of
			// comma-separated ints.
			if (elems.Length == 1) {
				result += (result != string.Empty ? "*" + key + ":" + elems[0] : key + ":" + elems[0].ToString());
			}else {
				result += (result != string.Empty ? "*" + key + ":" + ToString (elems) : key + ":" + ToString (elems));
			}
		}
		return result;
	}
	
	/// <summary>
	/// Parses "*"-separated "key:a,b,c" entries into int arrays of any length. When a key repeats,
	/// the last entry wins.
	/// </summary>
	public virtual System.Collections.Generic.Dictionary<int,int[]> HideOutFromString (String s)
	{
		Dictionary<int, int[]> result = new Dictionary<int, int[]>();
		try {
			string[] param = s.Split(new char[]{"*"[0]});
			foreach (string p in param) {
				var cut = p.Split(new char[]{":"[0]});
				
				var list = cut[1].Split(new char[]{","[0]});
				var answer = new int[0];
				foreach (string ss in list) {
					answer = (int[])RuntimeServices.AddArrays (typeof(int), answer, new int[]{int.Parse(ss)});
				}
				if (!result.ContainsKey(int.Parse(cut[0]))) result[int.Parse(cut[0])] = answer;
				result[int.Parse(cut[0])] = answer;
			}
		}catch(Exception e)
		{
			return null;
		}
		return result;
	}
	
	/// <summary>
	/// The Serializable attribute lets Unity serialize this pair of a cinemaTypes array and a
	/// parameter string as a field.
	/// </summary>
	[Serializable]
	public struct XMLParamAdv {
		public cinemaTypes[] type;
		public string param;
	}

}
