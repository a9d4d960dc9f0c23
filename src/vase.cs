/*
 * A building that breaks on its first click. BuildingClick plays a break animation and starts
 * DropRes, which hides the gloss and, a quarter second later, removes the building through
 * BuildingsController. At start the gloss child is switched on after a random delay.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class vase : BuildingComponent
{

	public int click;

	public vase() : base()
	{
	}

	public override  void Start()
	{
		base.Start();
		// The random delay of 0 to 4 seconds lets each vase's gloss appear at a different time.
		StartCoroutine_Auto(DelayedGloss());
	}

	public virtual  void UpdateVis()
	{
		// Shown only while the editor exists and is active.
		active = Visible();
	}

	public virtual  bool Visible()
	{
		return ((UnityEngine.Object) EditorController.instance) != null && EditorController.instance.Active;
	}

	public virtual  IEnumerator DelayedGloss()
	{
		yield return new WaitForSeconds(UnityEngine.Random.value * 4);
		((UnityEngine.Transform) transform.FindChild("Gloss")).gameObject.SetActive(true);
	}

	public virtual  void animShake()
	{
		StartCoroutine_Auto(BuildingsController.instance.AnimBulk(this, false));
		// The sound and animation names end in the current click count.
		bgMusic.inst.play(Boo.Lang.Runtime.RuntimeServices.op_Addition("vase_sound", click.ToString()));
		((Animator) GetComponentInChildren(typeof(Animator))).Play(Boo.Lang.Runtime.RuntimeServices.op_Addition("Vase_state", click.ToString()));
	}

	public  int index
	{
		get
		{
			return GameController.instance.LevelNum;
		}
	}

	public virtual  IEnumerator DropRes()
	{
		((UnityEngine.Transform) transform.FindChild("Gloss")).gameObject.SetActive(false);
		yield return new WaitForSeconds(0.25f);
		BuildingsController.instance.Del(this, false);
	}

	public override  void BuildingIn(GameObject ob)
	{
	}

	public override  bool BuildingClick(GameObject ob)
	{
		// click starts at 0, so the first click makes it 1 and breaks the vase. The shake branch
		// runs only if click was negative before, and later clicks do nothing.
		if ((click += 1) < 1)
		{
			animShake();
		}
		else
		{
			if (click == 1)
			{
				((Animator) GetComponentInChildren(typeof(Animator))).Play("crystal_break");
				StartCoroutine_Auto(DropRes());
			}
		}
		return false;
	}
}
