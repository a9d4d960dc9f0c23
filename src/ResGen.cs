/*
 * Runs an altar that holds one of six resources and renews it on a timer. Level works as a
 * two-state flag: 1 means the resource is present, 0 means it was taken. UnitStopWork drops Level
 * to 0, and updateLevel then starts the timer and the fade-out of the resource sprite. When
 * updateState exceeds maxTime it raises Level back to 1 and reports an upgrade to GameController.
 * At Level 1, updateLevel fades the sprite back in and detaches the timer again. The resource
 * index and maxTime also round-trip through the attribute methods.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class ResGen : BuildingComponent{ 
	public float maxTime = 5;
	float time;
	Transform res;
	int _resource = 0;
	Animator animator,animator_fx;
	bool animating;

	public override void Awake(){
		base.Awake();
		// Assigning through the setter shows only sprite r0 and caches it in res before any fade
		// runs.
		resource = 0;
		animator = (Animator)transform.FindChild("img/elven_altar_light").GetComponent(typeof(Animator));
		animator_fx = (Animator)transform.FindChild("altar_time_effect_parent").GetComponent(typeof(Animator));
	}

	public override void LateInit(){
		UpdateLevel = updateLevel;
		Level = 1; 
	}

	public virtual int resource{
		set{
			_resource = value;
			// Exactly one of r0 to r5 stays visible. res then points to that child so ResIn and
			// ResOut animate the right sprite.
			transform.FindChild("img/r0").active = _resource==0;
			transform.FindChild("img/r1").active = _resource==1;
			transform.FindChild("img/r2").active = _resource==2;
			transform.FindChild("img/r3").active = _resource==3;
			transform.FindChild("img/r4").active = _resource==4;
			transform.FindChild("img/r5").active = _resource==5;
			res = transform.FindChild("img/r"+_resource);
		}
		get{ 
			return _resource;
		}
	}

	public override int[] Give {
		get { 
			return Resource;
		}
	}

	public override void UnitStopWork(Unit unit){ 
		base.UnitStopWork(unit);
		// A unit finishing work empties the altar, which restarts the renewal timer.
		Level = 0;
	}

	public virtual void updateLevel(){
		// The hooks are set first and cleared again below when Level is not 0, so only an empty
		// altar keeps its timer running.
		UpdateState = updateState;
		InfoProgressHook = updateProgress;
		if(Level==0)StartCoroutine(ResOut(res));
		else StartCoroutine(ResIn(res));
		if(Level!=0){
			UpdateState = null;
			InfoProgressHook = null;
		}
		// The two renew flags are opposite: the light animator gets true only at Level 1, and the
		// effect animator gets true at every other level.
		animator.SetBool("renew",Level==1);
		animator_fx.SetBool("renew",Level!=1);
		if(Level==0){
			bgMusic.inst.play("pickupres");
			((ParticleSystem)animator_fx.transform.FindChild("altar_particles_cycle").GetComponent(typeof(ParticleSystem))).Play();
		}
	}

	public virtual void updateState(){
		if(Blocked)return;
		time+=Time.deltaTime;
		if(time>maxTime){
			// Unlike the 10-second buildings, time resets to 0 and drops any overshoot, so each
			// renewal takes at least maxTime.
			time = 0;
			Level++;
			GameController.instance.UpdateGameState(GameState.buildingupgrade,new ResGen[]{this});
			// When the timer's current value is 0, the level still rises but the sound and
			// particle change are skipped.
			if(TimerController.instance.TimeCurrent==0)return;
			bgMusic.inst.play("renew");
			((ParticleSystem)animator_fx.transform.FindChild("altar_particles_cycle").GetComponent(typeof(ParticleSystem))).Stop();
			((ParticleSystem)animator_fx.transform.FindChild("altar_particles_stop").GetComponent(typeof(ParticleSystem))).Play();
			((ParticleSystem)animator_fx.transform.FindChild("altar_particles_stop2").GetComponent(typeof(ParticleSystem))).Play();
		}
	}

	public virtual int[] Resource{ 
		get{
			int[] r = new int[6];
			// A full altar gives 2 of its one resource. For example, resource 3 gives
			// {0,0,0,2,0,0}.
			r[resource] = 2;
			return r;
		}
	}

	public override string GetInfoDesc(){
		return building.Name+"_info";
	}

	public override string GetInfoDescValue(string val){
		return val=="%gen"?iUI.instance.ResourcesToString(Resource):base.GetInfoDescValue(val);
	}

	public virtual void updateProgress(Slider slider){
		StartCoroutine(updateProgressAnim(slider));
	}

	public override IEnumerator updateProgressAnim(Slider slider){
		while(true){
			slider.value = time/maxTime;
			yield return null;
			if(!slider.active || GameController.instance.activeBuilding!=this)break;
		}
	}

	public override bool SetAttribute(string k, string v){
		bool res = true;
		switch(k){
			// The value is parsed as an integer, so maxtime is stored as a whole number of
			// seconds.
			case "maxtime"	:	maxTime = UnityScript.Lang.UnityBuiltins.parseInt(v);		break;
			case "res"		:	resource = UnityScript.Lang.UnityBuiltins.parseInt(v);	break;
			default			:	res = false;				break;
		}
		return res;
	}

	/// <summary>
	/// Writes the same two keys that SetAttribute reads, so values can be saved and restored.
	/// </summary>
	public override System.Collections.Generic.Dictionary<string, string> GetAttributes (){
		System.Collections.Generic.Dictionary<string, string> res = new System.Collections.Generic.Dictionary<string, string>();
		res["maxtime"] = maxTime.ToString();
		res["res"] = resource.ToString();
		return res;
	}

	public virtual IEnumerator ResIn(Transform t){
		float tmr = 0;
		Vector3 s1 = Vector3.one*0.4f;
		Vector3 s2 = Vector3.one*0.75f;
		SpriteRenderer spr = (SpriteRenderer)t.GetComponent(typeof(SpriteRenderer));
		while(tmr<1){
			// Multiplying by 3 makes each fade last about a third of a second.
			tmr+=Time.deltaTime * 3;
			// The sine term adds a bounce. At tmr 0.5 the start scale is 0.4*3 = 1.2, lerped
			// halfway to 0.75, which gives 0.975. At tmr 1 it settles at 0.75.
			t.localScale = Vector3.Lerp(s1*(1+Mathf.Sin(tmr*Mathf.PI)*2),s2,tmr);
			Color c = spr.color;
			c.a=tmr;
			spr.color = c;
			yield return null;
		}
	}

	public virtual IEnumerator ResOut(Transform t){
		float tmr = 0;
		Vector3 s1 = Vector3.one*0.75f;
		Vector3 s2 = Vector3.one*0.4f;
		SpriteRenderer spr = (SpriteRenderer)t.GetComponent(typeof(SpriteRenderer));
		while(tmr<1){
			tmr+=Time.deltaTime * 3;
			// This mirrors ResIn: the bounce sits on the target scale while alpha falls from 1 to
			// 0.
			t.localScale = Vector3.Lerp(s1,s2*(1+Mathf.Sin(tmr*Mathf.PI)*2),tmr);
			Color c = spr.color;
			c.a=1-tmr;
			spr.color = c;
			yield return null;
		}
	}

	public override bool Blocked{
		set{ 
			// The block icon's transform doubles as the blocked flag, so a null _blocked means
			// unblocked and repeated sets return early.
			if((_blocked?true:false) == value)return;
			Component[] srs = GetComponentsInChildren(typeof(SpriteRenderer), true);
			if(value){
				_blocked = ((GameObject)Instantiate(global::Res.instance.prefabIconBlock)).transform;
				_blocked.SetParent(transform);
				// The icon is placed above the first collider's bounds center by its vertical
				// extent, then pushed to local z -50.
				_blocked.position = Colliders[0].bounds.center+(Vector3)new Vector2(0,Colliders[0].extents.y);
				Vector3 lp = _blocked.localPosition;
				lp.z = -50;
				_blocked.localPosition = lp;
				// Only pure white sprites, whatever their alpha, are greyed to 0.5. Unblocking
				// turns back only sprites at exactly 0.5 grey, so other tints are left alone.
				foreach(SpriteRenderer c in srs)if(c.color==new Color(1,1,1,c.color.a))c.color=new Color(0.5f,0.5f,0.5f,c.color.a);
			}else{
				Destroy(_blocked.gameObject);
				_blocked = null;
				StartCoroutine(iUI.instance.AnimBulk(transform,0.2f,5));
				foreach(SpriteRenderer c in srs)if(c.color==new Color(0.5f,0.5f,0.5f,c.color.a))c.color=new Color(1,1,1,c.color.a);
			}
			// Animators are toggled separately through the animating flag, with the same
			// change-only rule as the other buildings.
			if(value == animating)return;
			animating = value;
			Component[] anims = GetComponentsInChildren(typeof(Animator), true);
			foreach(Animator an in anims)an.enabled = !value;
		}
	}
}
