/*
 * An empty lot that creates one inactive candidate building for each spec string in allowedBuild.
 * It parses each spec with ExtractBuildingName and configures the result with SetupBuilding. When
 * a unit finishes work, the selected candidate is activated at level 1 where the lot stands and
 * the lot deactivates. ResetBuilding puts a fresh candidate in place of a demolished one and
 * refunds restoreCost. allowedBuild and buildingsComponent are kept parallel, index for index, by
 * every method that edits them.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BuildingPlace : BuildingComponent {
	
	Transform IconCycle;
	public string[] allowedBuild;
	public BuildingComponent[] buildingsComponent;
	/// <summary>
	/// Six resource totals, raised by AddSaveResources, lowered by DelSaveResources, then refunded
	/// and cleared by ResetBuilding.
	/// </summary>
	public int[] restoreCost;
	/// <summary>
	/// Set on application quit so OnDestroy leaves the candidates alone during shutdown.
	/// </summary>
	bool quiting;
	
	public BuildingPlace () {
		allowedBuild = new string[0];
		buildingsComponent = new BuildingComponent[0];
	}
	
	public override void Start () {
		base.Start();
		// Rebuilt from allowedBuild so that index i of both arrays refers to the same entry.
		buildingsComponent = new BuildingComponent[0];
		foreach ( var s in allowedBuild ) {
			string[] n = ExtractBuildingName(s);
			BuildingComponent b = BuildingsController.instance.Add(n[0]);				
			// ExtractBuildingName returns only 2 or 4 parts. A null building is still appended
			// below, which keeps the indexes aligned.
			if ( n.Length==2 ) SetupBuilding(b, UnityBuiltins.parseInt(n[1]));
			else if ( n.Length==4 ) SetupBuilding(b,UnityBuiltins.parseInt(n[1]),n[2],n[3]);			
			buildingsComponent = (BuildingComponent[])((BuildingComponent[])RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)buildingsComponent, new BuildingComponent[] {b}));
		}
		restoreCost=new int[6];
		IconCycle = transform.FindChild("Icons");
	}
	
	/// <summary>
	/// Splits a spec into name, maximum level and item strings. "farm:3" gives {"farm","3"}, and a
	/// bare "farm" gives {"farm","-1","",""}. With '@' present the level stays "-1", and the name
	/// is everything before the first '@'.
	/// </summary>
	public virtual string[] ExtractBuildingName ( string s ) {
		string[] ns = new string[0];
		int i = s.IndexOf("@");
		int j = s.IndexOf(":");
		if ( j!=-1 && i==-1 ) ns = new string[]{s.Substring(0,j),s.Substring(j+1)};
		else ns = new string[]{s,"-1",string.Empty,string.Empty};
		if ( i!=-1 ) {
			ns[0]=s.Substring(0,i);
			int k;
			string _s = null;
			j = s.IndexOf("@items[");
			if ( j!=-1 ) {
				_s = s.Substring(j);
				k = _s.IndexOf("]");
				// 7 is the length of "@items[". The text up to the next ']' goes to slot 2, and
				// with no ']' the slot stays empty.
				if ( k!=-1 ) ns[2] = _s.Substring(7,k-7);
			}
			j = s.IndexOf("@itemneed[");
			if ( j!=-1 ) {
				_s = s.Substring(j);
				k = _s.IndexOf("]");
				// 10 is the length of "@itemneed[". The text up to the next ']' goes to slot 3.
				if ( k!=-1 ) ns[3] = _s.Substring(10,k-10);
			}
		}
		return ns;
	}

	public override void OnWayPointConnect () {
		foreach ( var o in buildingsComponent ) {
			o.ConnectedPoint = ConnectedPoint;
		}
	}
	
	public override void OnWayPointDisconnect () {
		foreach ( var o in buildingsComponent ) {
			o.ConnectedPoint = null;
		}
	}
	
	public virtual void AddBuilding ( BuildingComponent b ) {
		// Records the building's name, or "?" for null, so allowedBuild grows in step with
		// buildingsComponent.
		allowedBuild = (string[])((string[])RuntimeServices.AddArrays(typeof(string), (System.Array)allowedBuild, new string[] {(!b ? "?" : b.building.Name)}));	
		buildingsComponent = (BuildingComponent[])((BuildingComponent[])RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)buildingsComponent, new BuildingComponent[] {b}));
	}
	
	public virtual void DelBuilding ( int idx ) {
		string[] n = new string[0];
		BuildingComponent[] b = new BuildingComponent[0];
		// Deletes the building at idx and copies every other pair into new arrays. An idx outside
		// the range deletes nothing.
		for ( int i=0 ; i<buildingsComponent.Length ; i++ ) if ( i == idx )	{
			if ( buildingsComponent[i] ) BuildingsController.instance.Del(buildingsComponent[i],false);
		} else {
			n=(string[])((string[])RuntimeServices.AddArrays(typeof(string), (System.Array)n, new string[] {allowedBuild[i]}));
			b = (BuildingComponent[])((BuildingComponent[])RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)b, new BuildingComponent[] {buildingsComponent[i]}));
		}
		allowedBuild=n;
		buildingsComponent=b;
	}

	public virtual void SetupBuilding ( BuildingComponent b, int maxlevel ) {
		SetupBuilding(b, maxlevel, string.Empty, string.Empty);
	}
	
	/// <summary>
	/// The candidate copies the lot's waypoint and placement and stays inactive until UnitStopWork
	/// picks it.
	/// </summary>
	public virtual void SetupBuilding ( BuildingComponent b, int maxlevel, string giveItems, string itemNeed) {
		if (!b) return;
		b.ConnectedPoint = ConnectedPoint;
		b.Angle = Angle;
		b.Distance = Distance;
		b.Invert = Invert;
		b.active = false;
		
		b.ConnectedPoint = ConnectedPoint;
		b.buildingPlace=this;
		b.LevelMax=maxlevel;
		if ( giveItems != string.Empty ) {
			Dictionary<int, GiveItem[]> _items = XmlController.instance.GiveItemFromString(giveItems);
			if ( _items != null ) {
				foreach ( var i in _items.Keys ) {
					// Each parsed key is used directly as an index into LevelParams.
					b.building.LevelParams[i].GiveItems = _items[i];
				}
			}
		}
		if ( itemNeed != string.Empty ) {
			Dictionary<int, string> _items2 = XmlController.instance.ItemNeedFromString(itemNeed);
			if ( _items2 != null ) {
				foreach ( var i2 in _items2.Keys ) {
					b.building.LevelParams[i2].ItemNeed = _items2[i2];
				}
			}
		}
	}
	
	public virtual void ResetBuilding ( BuildingComponent b ) {
		bgMusic.inst.play("builddestroy");
		((ParticleSystem)transform.FindChild("building_demolition").GetComponent(typeof(ParticleSystem))).Play();
		// Takes the placement back from the demolished building, so the replacement set up below
		// gets the same spot.
		Angle = b.Angle;
		Distance = b.Distance;
		Invert = b.Invert;
		for ( int i=0 ; i < buildingsComponent.Length ; i++ ) if (buildingsComponent[i]==b) {
			BuildingsController.instance.Del(b, false);
			string[] n = ExtractBuildingName(allowedBuild[i]);
			BuildingComponent _b = BuildingsController.instance.Add(n[0]);
			if ( n.Length == 2 ) SetupBuilding(_b, UnityBuiltins.parseInt(n[1]));
			else if ( n.Length == 4 ) SetupBuilding(_b, UnityBuiltins.parseInt(n[1]), n[2], n[3]);
			// The new candidate keeps the old index and spec.
			buildingsComponent[i] = _b;
		}
		// Refunds the saved totals, then starts a fresh six-slot count.
		UIAnim.instance.ResourceFlySilent(restoreCost,this,true);
		restoreCost=new int[6];
		ResetIconCycle();
	}
	
	public override void BuildingIn ( GameObject ob ) {
		// While this lot's own panel is shown, hovering does not run the base highlight, and
		// leaving only turns the highlight off.
		if ( UIPanel_buildingPlace.instance.IsBPShown == this ) return;
		base.BuildingIn(ob);	
	}
	
	public override void BuildingOut ( GameObject ob ) {
		if ( UIPanel_buildingPlace.instance.IsBPShown == this ) HighLightOff();
		else base.BuildingOut(ob);	
	}

	public override bool BuildingClick ( GameObject ob ) {
		base.BuildingClick(ob);	
		return false;
	}

	public virtual IEnumerator AnimNoPath ( Transform nopath ) {
		bgMusic.inst.playforce("block_error");
		float sc = .5f;
		float tmr = 0;
		Vector3 scale = nopath.localScale;
		while ( tmr<1 ) {
			tmr+=Time.deltaTime*5;
			// tmr runs from 0 to 1 in about 0.2 s. The scale peaks at 1.1 times the start at tmr
			// 0.5 and is then set back exactly.
			nopath.localScale=scale+scale*Mathf.Sin(tmr*Mathf.PI)*.2f*sc;
			yield return null;
		}
		nopath.localScale=scale;
	}
	
	public override void UnitStopWork ( Unit unit ) {
		// Activates the chosen candidate at level 1 with the lot's placement and moves the icon
		// cycle onto it. The lot itself then goes inactive.
		for ( int i=0 ; i<buildingsComponent.Length ; i++ ) if ( buildingsComponent[i] == selectedBuilding ) {
			buildingsComponent[i].active=true;
			buildingsComponent[i].Angle = Angle;
			buildingsComponent[i].Distance = Distance;
			buildingsComponent[i].Invert = Invert;
			buildingsComponent[i].Level = 1;
			SetIconCycle(buildingsComponent[i]);
		}
		active=false;
		GameController.instance.UpdateGameState(GameState.buildingupgrade,selectedBuilding);
		base.UnitStopWork(unit);
	}
	
	public virtual void AddSaveResources ( int[] a ) {
		// The array passed in needs at least six entries.
		restoreCost[0]+=a[0];
		restoreCost[1]+=a[1];
		restoreCost[2]+=a[2];
		restoreCost[3]+=a[3];
		restoreCost[4]+=a[4];
		restoreCost[5]+=a[5];
	}

	public virtual void DelSaveResources ( int[] a ) {
		restoreCost[0]-=a[0];
		restoreCost[1]-=a[1];
		restoreCost[2]-=a[2];
		restoreCost[3]-=a[3];
		restoreCost[4]-=a[4];
		restoreCost[5]-=a[5];
	}
	
	public override string GetInfoDesc () {
		return string.Empty;
	}
	
	/// <summary>
	/// Only "allowed" is handled; any other key returns false.
	/// </summary>
	public override bool SetAttribute ( string k, string v ) {
		bool s = true;
		switch ( k ) {
			case "allowed":
				string[] d = new string[0];
				// Splits on '*', so "farm:3*mill" becomes two specs. GetAttributes joins them back
				// the same way.
				foreach ( var n in v.Split("*"[0]) ) {
					d = (string[])((string[])RuntimeServices.AddArrays(typeof(string), (System.Array)d, new string[] {n}));
				}
				allowedBuild = d;
				break;
			default:
				s=false;
				break;
		}
		return s;
	}

	public override Dictionary<string, string> GetAttributes () {
		Dictionary<string,string> _Dictionary = new Dictionary<string,string>();
		string _string = string.Empty;
		foreach ( var b in allowedBuild ) {
			// A '*' goes in front of every entry except while the string built so far is empty.
			_string = (string)RuntimeServices.op_Addition(_string,RuntimeServices.op_Addition(( _string != string.Empty ) ? "*" : string.Empty,b));
		}
		_Dictionary["allowed"] = _string;
		return _Dictionary;
	}
	
	public virtual void OnApplicationQuit () {
		quiting=true;
	}
	
	public override void OnDestroy () {
		if ( quiting ) return;
		foreach ( var b in buildingsComponent ) {
			if ( b ) BuildingsController.instance.Del(b,false);
		}
	}
	
	public virtual void ResetIconCycle () {
		// Returns the icon cycle to the lot and hides it.
		IconCycle.SetParent(transform);
		IconCycle.active = false;
	}
	
	public virtual void SetIconCycle (BuildingComponent b) {
		IconCycle.SetParent(b.transform);
		IconCycle.active = true;
	}
	
}
