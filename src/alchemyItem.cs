/*
 * Holds one alchemy recipe: the item name, its ingredient names and a callback run when the name
 * changes.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class AlchemyItem{
	
	private string _item;
	
	private string[] _ingredients;
	
	private CompilerGenerated.xn OnChange;

	public AlchemyItem(string item, string[] ingredients, CompilerGenerated.xn onchange)
	{
		_item = item;
		_ingredients = ingredients;
		OnChange = onchange;
	}

	public virtual string Item
	{ get {
			return _item;
		}set {
			string previous = _item;
			_item = value;
			// OnChange runs only when the name actually changes and a callback was given.
			if(previous != value && OnChange != (CompilerGenerated.xn) null) OnChange();
		}
	}

	public virtual string[] Ingredients
	{ get {
			// Builds a new array on each call, so changing the returned array leaves the stored
			// ingredients untouched; the setter keeps the given array as it is.
			string[] result = new string[0];
			int i = 0;
			string[] ss = _ingredients;
			for (int l = ss.Length; i < l; i++)
                result = (string[]) RuntimeServices.AddArrays(typeof(string), (Array) result, (Array) new string[] { ss[i] });
			return result;
		}set {
			_ingredients = value;
		}
	}
}
