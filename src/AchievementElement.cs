/*
 * Builds an achievement from its localized description and tracks progress toward it. A
 * description with no "(" makes a one-shot achievement (t1). A description with "(" makes a
 * three-tier counter (t2), whose limits are the space-separated numbers after the parenthesis. Inc
 * adds progress and passes each newly reached step to Achievements.instance.Win.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AchievementElement{
	public AchievementType type;
	public string		name;
	public int[]	limits;//t1 [1],t2 [100,250,1000]
	public int 		value;
	public bool 	reached;
	public int		reachedlimit;// t2
	public AchievementElement(){}
	public AchievementElement(string n){
		name=n;
		string desc=LanguageManager_js.GetText("Achievements."+name.Substring(4)+"_desc");
		int index=desc.IndexOf("(");
		if (index==-1){
			type=AchievementType.t1;
		}else{
			type=AchievementType.t2;
			// The substring starts after "(" and drops the final character, so a description
			// ending "(10 50 100)" gives "10 50 100", which is split on the space character into
			// three parts.
			string[] str=desc.Substring(index+1,desc.Length-index-2).Split(" "[0]);
			if (str.Length!=3){
				Debug.Log("Achievements: wrong limits parameter.");
			}else{
				try{
					limits=new int[]{UnityScript.Lang.UnityBuiltins.parseInt(str[0]),UnityScript.Lang.UnityBuiltins.parseInt(str[1]),UnityScript.Lang.UnityBuiltins.parseInt(str[2])};
				}catch(Exception){
					Debug.Log("Achievements: error parse limits parameter: "+n+" - "+desc.Substring(index+1,desc.Length-index-2));
				}
			}
		}
	}
	public virtual bool Inc(int v){
		// Once an achievement is reached, further calls change nothing and return false.
		if (reached){
			return false;
		}else{
		switch (type){
			case AchievementType.t1:{
				if (value==0){
					value=1;
					reached=true;//type 1
					Achievements.instance.Win(this);
				}
				break;
			}
			case AchievementType.t2:{
				value+=v;
				// The three tier checks are independent, so one large increment can pass several
				// tiers. With limits [100,250,1000], value 0 and Inc(300), Win is called twice,
				// reachedlimit becomes 2 and reached stays false.
				if (value>=limits[0] && reachedlimit<1){
					reachedlimit=1;// type 2
					Achievements.instance.Win(this);
				}
				if (value>=limits[1] && reachedlimit<2){
					reachedlimit=2;// type 2
					Achievements.instance.Win(this);
				}
				if (value>=limits[2] && reachedlimit<3){
					reachedlimit=3;// type 2
					reached=true;// type 2
					Achievements.instance.Win(this);
				}
				return reached;
			}
		}
		return reached;	
		}
	}
}
