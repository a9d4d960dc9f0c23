/*
 * Makes a building's 3D model wander around the building's own position. Update switches between
 * waiting and walking toward a random point, and every write to Pos moves the model and its shadow
 * and turns the model toward the direction of travel. Start must run first, because it fetches the
 * model, shadow and Animator that the other members use.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(BuildingComponent))]
public class UnitMobile : MonoBehaviour {
	public float Radius = 50;
	public float Speed = 50;
	/// <summary>
	/// x is the fixed part of each pause in seconds, and each walk adds a random extra of up to y
	/// seconds, so (1,2) gives 1 to 3 seconds.
	/// </summary>
	public Vector2 TimeStay = new Vector2(1,2);
	[System.Serializable]
	public enum State { Wait, Walk };
	public State state = State.Wait;
	
	float tmr;
	float tmrWait;
	
	Vector2 _pos;
	public virtual Vector2 Pos {
		get { return _pos; }
		set {
			Vector2 old = _pos;
			_pos = value;
			
			float a = model.localEulerAngles.y;
			float b = axiTools.Angle(old,_pos);
			// Brings both yaw angles within 180 degrees so the lerp turns the short way: a=350 and
			// b=10 become a=-10, a 20-degree turn.
			if (Mathf.Abs(a-b)>180) { if (a==Mathf.Max(a,b)) a-=360; else b-=360; }
			float ab = Mathf.Lerp(a,b, Time.deltaTime*10);
			model.localEulerAngles = new Vector3( model.localEulerAngles.x, ab, model.localEulerAngles.z );
			model.position = new Vector3( _pos.x, model.position.y, model.position.z );
			model.position = new Vector3( model.position.x, _pos.y, model.position.z );
			if (shadow) shadow.position = model.position;
		}
	}
	
	public virtual IEnumerator  Start () {
		b = (BuildingComponent)GetComponent(typeof(BuildingComponent));
		model = b.ob3D;
		shadow = model.parent.FindChild("shadow");
		anim = (Animator)GetComponentInChildren(typeof(Animator));
		yield return null;
		Pos = b.Pos;
		posTo = b.Pos;
	}
	
	Vector2 posFrom;
	Vector2 posTo;
	public virtual void  GetNextPos (){
		posFrom=posTo;
		Pos = posFrom;
		// With Radius 50, each axis of the target lands within 25 units of b.Pos.
		posTo = b.Pos + new Vector2(UnityEngine.Random.value, UnityEngine.Random.value)*Radius - new Vector2(Radius/2,Radius/2);
	}
	
	public virtual void  Update (){
		tmr += Time.deltaTime;
		switch (state) {
			case State.Wait:
				if (tmr>TimeStay.x+tmrWait) {
					tmr = 0;					
					state = State.Walk;
					GetNextPos();
					anim.Play("Walk");
				}
				break;
			case State.Walk:
				if (Vector2.Distance(Pos,posTo)>0) Pos = Vector2.MoveTowards(Pos, posTo,Time.deltaTime*Speed);
				else {
					tmrWait = UnityEngine.Random.value*TimeStay.y;
					Pos = posTo;
					tmr = 0;					
					state = State.Wait;
					anim.Play("Idle");
				}
				break;
		}
		
	}
	
	Transform model;
	Transform shadow;
	Animator anim;
	BuildingComponent b;
	public virtual void  Main (){}
}
