/*
 * Runs the bonus bar: a fill rectangle whose height tracks BonusTime against BonusTimeLimit, with
 * bonus icons parented under it. UpdateBonnus advances the time, and every change goes through the
 * BonusTime setter, which re-runs CheckState on each Bonus and resizes the fill. Clicking an
 * accessible icon resets the bar to zero and marks that bonus active. Through Bonus.State this
 * starts _AnimTimer, which lists the type in _activatedBonuses for IsActiveBonus until the timer
 * runs out. Start calls Reset, which creates the bonus list; the list is null before that.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
using UnityEngine.UI;

[System.Serializable]
public class BonusController : MonoBehaviour
{

	[System.NonSerialized]
	public static BonusController instance;

	private Bonus[] _bonuses;

	/// <summary>
	/// Types whose timers are running; _AnimTimer adds a type when the timer starts and removes it
	/// when the timer ends.
	/// </summary>
	private BonusType[] _activatedBonuses;

	private int _bonusTimeLimit;

	private float _bonusTime;

	private RectTransform fill;

	private bool _gamePaused;

	public BonusController() : base()
	{
		_activatedBonuses = new BonusType[0];
		// Starting at -1 makes Reset's BonusTime = 0 differ from the stored value, so the setter
		// runs and sizes the fill bar.
		_bonusTime = -1;
	}

	public virtual  void Awake()
	{
		instance = this;
		// iUI.instance must already exist here, because the fill is looked up under its root.
		fill = ((RectTransform) ((iUI.instance.root.FindChild("bonuses/fill")).GetComponent(typeof(RectTransform))));
	}

	public virtual  void Start()
	{
		Reset();
	}

	public virtual  void Reset()
	{
		int  _i = 0;
		Bonus[]  _list = _bonuses;
		if (_list != null)
		{
			// Del replaces _bonuses on each call, but this loop walks the old array held in _list,
			// so every former bonus is still visited and destroyed.
			for (int  count = _list.Length; _i < count; _i++)
			{
				Del(_list[_i]);
			}
		}
		_bonuses = new Bonus[0];
		_activatedBonuses = new BonusType[0];
		BonusTimeLimit = 10;
		BonusTime = ((float) 0);
	}

	/// <summary>
	/// Only _AnimTimer reads this flag, to stop its countdown while paused.
	/// </summary>
	public virtual  bool gamePaused
	{
		get
		{
			return _gamePaused;
		}
		set
		{
			_gamePaused = value;
		}
	}

	public virtual  Bonus[] Bonuses
	{
		get
		{
			return _bonuses;
		}
	}

	public virtual  void UpdateBonnus()
	{
		// Time grows by the frame delta until it reaches the limit, and an overshoot is clamped
		// back to the limit with the fill sound. After clamping both tests fail, so the sound
		// plays once per full bar.
		if (!(BonusTime >= BonusTimeLimit))
		{
			BonusTime = BonusTime + Time.deltaTime;
		}
		if (!(BonusTime <= BonusTimeLimit))
		{
			bgMusic.inst.play("fillbar");
			BonusTime = ((float) BonusTimeLimit);
		}
	}

	public virtual  int BonusTimeLimit
	{
		get
		{
			return _bonusTimeLimit;
		}
		set
		{
			_bonusTimeLimit = value;
		}
	}

	public virtual  float BonusTime
	{
		get
		{
			return _bonusTime;
		}
		set
		{
			if (_bonusTime == value)
			{
				return;
			}
			_bonusTime = value;
			// Bonus states are recomputed before the fill is resized, so each time change updates
			// the icons and the bar together.
			UpdateBonuses();
			// Fill height is the fraction of the limit times 216; with limit 10 and time 5 the
			// fill is 108 tall.
			float  _y = _bonusTime / _bonusTimeLimit * 216f;
			Vector2  sizeDelta = fill.sizeDelta;
			sizeDelta.y = _y;
			fill.sizeDelta = sizeDelta;
		}
	}

	/// <summary>
	/// Returns how many bonuses the bar fully covers; the BonusTime setter ignores this count.
	/// </summary>
	public virtual  int UpdateBonuses()
	{
		int  num = 0;
		int  _i = 0;
		Bonus[]  _list = _bonuses;
		for (int  count = _list.Length; _i < count; _i++)
		{
			if (_list[_i].CheckState(_bonusTime, ((float) _bonusTimeLimit)))
			{
				num++;
			}
		}
		return num;
	}

	public virtual  Bonus Add(BonusType type)
	{
		ShowBonusPanel();
		Transform  transform = ((GameObject) Instantiate(Res.instance.prefabBonus)).transform;
		transform.name = "bonus";
		// Parenting under the fill puts the icon in the bar, where Bonus.Pos sets its height.
		transform.SetParent(fill.transform);
		clickable  clickable = (clickable) transform.GetComponent(typeof(clickable));
		// The command, BONUS. followed by the type name, is later passed to ShowMessage as the
		// text key shown on hover.
		clickable.command = Boo.Lang.Runtime.RuntimeServices.op_Addition("BONUS.", type.ToString());
		clickable.OnIn = this.BonusIn;
		clickable.OnOut = this.BonusOut;
		BonusType  bonusType = type;
		// The click handler is chosen by type; a type not listed gets no click handler.
		if (BonusType.buildings_x2 == bonusType)
		{
			clickable.OnClick = this.Activate_buildings_x2;
		}
		else
		{
			if (BonusType.freeze_time == bonusType)
			{
				clickable.OnClick = this.Activate_freeze_time;
			}
			else
			{
				if (BonusType.haste == bonusType)
				{
					clickable.OnClick = this.Activate_haste;
				}
				else
				{
					if (BonusType.more_from_workers == bonusType)
					{
						clickable.OnClick = this.Activate_more_from_workers;
					}
					else
					{
						if (BonusType.more_workers == bonusType)
						{
							clickable.OnClick = this.Activate_more_workers;
						}
						else
						{
							if (BonusType.speedup_x4 == bonusType)
							{
								clickable.OnClick = this.Activate_speedup_x4;
							}
						}
					}
				}
			}
		}
		Bonus  bonus = new Bonus(type, transform);
		_bonuses = (Bonus[]) Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Bonus), _bonuses, new Bonus[]{bonus});
		// Checked at once so the new icon matches the current bar time. It sits at Pos 50 until
		// the caller moves it.
		bonus.CheckState(_bonusTime, ((float) _bonusTimeLimit));
		return bonus;
	}

	public virtual  void Del(Bonus bonus)
	{
		// Builds a new array without the given bonus, and destroys the icon root (the parent of
		// its fill image) for each matching entry.
		Bonus[]  _arr = new Bonus[0];
		int  _i = 0;
		Bonus[]  _list = _bonuses;
		for (int  count = _list.Length; _i < count; _i++)
		{
			if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(_list[_i], bonus))
			{
				_arr = (Bonus[]) Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Bonus), _arr, new Bonus[]{_list[_i]});
			}
			else
			{
				Destroy((bonus.FillImage.transform.parent).gameObject);
			}
		}
		_bonuses = _arr;
	}

	/// <summary>
	/// Returns the first bonus of the given type, or null when there is none.
	/// </summary>
	public virtual  Bonus GetBonus(BonusType type)
	{
		int  _i = 0;
		Bonus[]  _list = _bonuses;
		for (int  count = _list.Length; _i < count; _i++)
		{
			if (_list[_i].Type == type)
			{
				return _list[_i];
			}
		}
		return null;
	}

	public virtual  void ShowMessage(string s, int y)
	{
		Transform  transform = (fill.transform.parent).FindChild("InfoBonus");
		UnityEngine.UI.Text text = (UnityEngine.UI.Text) (transform.GetChild(0)).GetComponent(typeof(UnityEngine.UI.Text));
		// An empty string hides the info panel; any other string is a text key, shown at the given
		// y.
		transform.active = s != string.Empty;
		if (transform.active)
		{
			Vector3  position = transform.position;
			position.y = y;
			transform.position = position;
			text.text = LanguageManager_js.GetText(s);
		}
	}

	public virtual  void AnimBulk(Transform t)
	{
		StartCoroutine_Auto(_AnimBulk(t));
	}

	public virtual  IEnumerator _AnimBulk(Transform t)
	{
		float  tmr = 0;
		// tmr climbs by 5 per second, so the bulge lasts about 0.2 seconds. The x and y scale grow
		// by sin(pi * tmr) * 0.1, peaking at 0.1 halfway through.
		while (tmr < 1)
		{
			tmr += Time.deltaTime * 5;
			float  scale = Mathf.Sin(tmr * 3.1415927f) * 0.1f;
			(t.GetChild(0)).localScale = Vector3.one + new Vector3(scale, scale, ((float) 1));
			yield return null;
		}
		(t.GetChild(0)).localScale = Vector3.one;
	}

	public virtual  void AnimTimer(int length, Bonus b)
	{
		StartCoroutine_Auto(_AnimTimer(length, b));
	}

	public virtual  IEnumerator _AnimTimer(int length, Bonus b)
	{
		// The type is listed first, so IsActiveBonus reports it for the whole timer.
		_activatedBonuses = (BonusType[]) Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(BonusType), _activatedBonuses, new BonusType[]{b.Type});
		UnityEngine.UI.Image spr = b.FillImage;
		float  tmr = 0;
		// Re-enabled because the bar reset at activation made CheckState hide the fill layer.
		spr.active = true;
		// The fill becomes a radial clock that empties as tmr runs toward length.
		spr.fillMethod = UnityEngine.UI.Image.FillMethod.Radial360;
		spr.fillOrigin = 2;
		spr.fillClockwise = false;
		((ParticleSystem) (b.FillImage.transform.parent.FindChild("bonus_active_particles")).GetComponent(typeof(ParticleSystem))).Play();
		((ParticleSystem) (b.FillImage.transform.parent.FindChild("bonus_on_particles")).GetComponent(typeof(ParticleSystem))).Play();
		while (tmr < length)
		{
			if (!gamePaused)
			{
				tmr += Time.deltaTime;
			}
			// Ends the coroutine if the image was destroyed, for example by Del or Reset.
			if (!(((UnityEngine.Object) spr) != null))
			{
				yield break;
			}
			// With length 20, a fill of 0.75 remains 5 seconds in.
			spr.fillAmount = 1 - tmr / length;
			yield return null;
		}
		spr.fillMethod = UnityEngine.UI.Image.FillMethod.Vertical;
		// Set to undefined first, because CheckState does nothing while a bonus is active; the
		// bonus then takes the state that matches the current bar time.
		b.State = BonusState.undefined;
		b.CheckState(_bonusTime, ((float) _bonusTimeLimit));
		UnityScript.Lang.Array _a = (UnityScript.Lang.Array) _activatedBonuses;
		_a.Remove(b.Type);
		_activatedBonuses = (BonusType[]) _a.ToBuiltin(typeof(BonusType));
		// Removes the worker added by Activate_more_workers from the first Main whose bonus worker
		// is waiting; if no such worker waits, nothing is removed.
		if (b.Type == BonusType.more_workers)
		{
			int  i = 0;
			BuildingComponent[]  buildings = BuildingsController.instance.Buildings;
			for (int  count = buildings.Length; i < count; i++)
			{
				Main main = buildings[i] as Main;
				if ((((UnityEngine.Object) main) != null) && main.bonusWorker.CurrentState == Worker.State.Wait)
				{
					main.DelBonusWorker();
					UnitsController.instance.CalculateWorkers();
					break;
				}
			}
		}
		((ParticleSystem) (b.FillImage.transform.parent.FindChild("bonus_active_particles")).GetComponent(typeof(ParticleSystem))).Stop(true);
		((ParticleSystem) (b.FillImage.transform.parent.FindChild("bonus_off_particles")).GetComponent(typeof(ParticleSystem))).Play();
		bgMusic.inst.play("bonusoff");
		UnitsController.instance.turnOFFBonusParticles();
	}

	public virtual  void BonusIn(GameObject ob)
	{
		// The hint is placed 30 units above the hovered icon.
		ShowMessage(((clickable) ob.GetComponent(typeof(clickable))).command, (int) (ob.transform.position.y + 30));
	}

	public virtual  void BonusOut(GameObject ob)
	{
		ShowMessage(string.Empty, 0);
	}

	public virtual  void Activate_buildings_x2(GameObject ob)
	{
		Bonus  bonus = GetBonus(BonusType.buildings_x2);
		if (bonus.State == BonusState.accessible)
		{
			// Resetting the bar first runs CheckState on every bonus at time zero, so this bonus
			// passes through inaccessible before being marked active.
			BonusTime = ((float) 0);
			bonus.State = BonusState.active;
			// Each activation, of any type, adds one to the same achievement counter.
			Achievements.instance.AchievementsInc("ach_Savvy", 1);
		}
	}

	public virtual  void Activate_freeze_time(GameObject ob)
	{
		Bonus  bonus = GetBonus(BonusType.freeze_time);
		if (bonus.State == BonusState.accessible)
		{
			BonusTime = ((float) 0);
			bonus.State = BonusState.active;
			Achievements.instance.AchievementsInc("ach_Savvy", 1);
		}
	}

	public virtual  void Activate_haste(GameObject ob)
	{
		Bonus  bonus = GetBonus(BonusType.haste);
		if (bonus.State == BonusState.accessible)
		{
			BonusTime = ((float) 0);
			bonus.State = BonusState.active;
			Achievements.instance.AchievementsInc("ach_Savvy", 1);
		}
	}

	public virtual  void Activate_more_from_workers(GameObject ob)
	{
		Bonus  bonus = GetBonus(BonusType.more_from_workers);
		if (bonus.State == BonusState.accessible)
		{
			BonusTime = ((float) 0);
			bonus.State = BonusState.active;
			Achievements.instance.AchievementsInc("ach_Savvy", 1);
		}
	}

	public virtual  void Activate_more_workers(GameObject ob)
	{
		Bonus  bonus = GetBonus(BonusType.more_workers);
		if (bonus.State == BonusState.accessible)
		{
			BonusTime = ((float) 0);
			// Adds one bonus worker to the first Main found among the buildings; _AnimTimer
			// removes it again when the timer ends.
			int  _i = 0;
			BuildingComponent[]  _list = BuildingsController.instance.Buildings;
			for (int  count = _list.Length; _i < count; _i++)
			{
				if (((_list[_i] as Main)) != null)
				{
					(_list[_i] as Main).AddBonusWorker();
					break;
				}
			}
			bonus.State = BonusState.active;
			Achievements.instance.AchievementsInc("ach_Savvy", 1);
		}
	}

	public virtual  void Activate_speedup_x4(GameObject ob)
	{
		Bonus  bonus = GetBonus(BonusType.speedup_x4);
		if (bonus.State == BonusState.accessible)
		{
			BonusTime = ((float) 0);
			bonus.State = BonusState.active;
			Achievements.instance.AchievementsInc("ach_Savvy", 1);
		}
	}

	/// <summary>
	/// True only while a timer for this type is running in _AnimTimer.
	/// </summary>
	public virtual  bool IsActiveBonus(BonusType bonus)
	{
		int  _i = 0;
		BonusType[]  _in = _activatedBonuses;
		for (int  count = _in.Length; _i < count; _i++)
		{
			if (_in[_i] == bonus)
			{
				return true;
			}
		}
		return false;
	}

	public virtual  void HideBonusPanel()
	{
		// Hides the whole bar panel, the parent of the fill; Add shows it again.
		fill.parent.gameObject.SetActive(false);
	}

	public virtual  void ShowBonusPanel()
	{
		fill.parent.gameObject.SetActive(true);
	}
}
