/*
 * Models one bonus icon on the bonus bar: a root image showing an inactive sprite, and a child
 * fill image showing the coloured sprite. BonusController calls CheckState whenever bar time
 * changes. CheckState compares the bar's fill height with the icon's height and moves the icon
 * between inaccessible, paint and accessible. The State setter reacts to each change with tutorial
 * calls, sounds and animations. The active state is set from outside; it hands the icon to
 * BonusController.AnimTimer, which puts it back through CheckState when the timer ends.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Bonus
{

	private int _pos;

	private BonusType _type;

	private bool _active;

	private Transform _t;

	private Transform _t_color;

	private UnityEngine.UI.Image _t_color_image;

	private BonusState _state;

	public Bonus(BonusType type, Transform t) : base()
	{
		_t = t;
		// Child 0 is taken as the coloured fill layer. CheckState shows and hides it and drives
		// its fillAmount, and BonusController.Del destroys its parent, the icon root.
		_t_color = _t.GetChild(0);
		_t_color_image = ((UnityEngine.UI.Image) _t_color.GetComponent(typeof(UnityEngine.UI.Image)));
		_state = BonusState.undefined;
		Type = type;
		// Default height 50 places the icon 78 units up, since Pos is a percentage of 156.
		Pos = 50;
	}

	public virtual  UnityEngine.UI.Image FillImage
	{
		get
		{
			return _t_color_image;
		}
	}

	public virtual  BonusState State
	{
		get
		{
			return _state;
		}
		set
		{
			// Equal assignments return early, so CheckState, which runs on every bar time change,
			// does not replay sounds or restart animations each frame.
			if (_state == value)
			{
				return;
			}
			_state = value;
			BonusState  state = _state;
			if (BonusState.inaccessible == state)
			{
				if (GameController.instance.LevelName == "el8level6")
				{
					Tutorial.instance.L06_3_off();
				}
			}
			else
			{
				// Paint, the partly filled phase, has no side effects here; CheckState sets its
				// fill amount.
				if (BonusState.paint == state)
				{
					return;
				}
				if (BonusState.accessible == state)
				{
					if (GameController.instance.LevelName == "el8level2")
					{
						Tutorial.instance.L02_3();
					}
					else
					{
						if (GameController.instance.LevelName == "el8level6")
						{
							Tutorial.instance.L06_3();
						}
					}
					bgMusic.inst.play("bonusaccessable");
					BonusController.instance.AnimBulk(_t);
				}
				else
				{
					if (BonusState.active == state)
					{
						bgMusic.inst.play("bonuson");
						// Each listed type starts the same 20-second timer; a type not listed gets
						// only the sound.
						BonusType  bonusType = _type;
						if (BonusType.buildings_x2 == bonusType)
						{
							BonusController.instance.AnimTimer(20, this);
						}
						else
						{
							if (BonusType.freeze_time == bonusType)
							{
								BonusController.instance.AnimTimer(20, this);
							}
							else
							{
								if (BonusType.haste == bonusType)
								{
									BonusController.instance.AnimTimer(20, this);
								}
								else
								{
									if (BonusType.more_from_workers == bonusType)
									{
										BonusController.instance.AnimTimer(20, this);
									}
									else
									{
										if (BonusType.more_workers == bonusType)
										{
											BonusController.instance.AnimTimer(20, this);
										}
										else
										{
											if (BonusType.speedup_x4 == bonusType)
											{
												BonusController.instance.AnimTimer(20, this);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	public virtual  int Pos
	{
		get
		{
			return _pos;
		}
		set
		{
			_pos = value;
			// Pos is a percentage of 156 units; for example, Pos 50 gives local y 78. CheckState
			// uses the same 156 scale.
			_t.localPosition = new Vector3(((float) 0), _pos * 0.01f * 156, ((float) -1));
		}
	}

	public virtual  BonusType Type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
			// The root image gets the sprite named after the type with an _inactive suffix, and
			// the fill image gets the plain-named sprite; both come from the bonus icons resource
			// folder.
			Sprite  sprite = (Sprite) Resources.Load(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("Art/GUI/Icons/bonuses/", _type.ToString()), "_inactive"), typeof(Sprite));
			Sprite  sprite2 = (Sprite) Resources.Load(Boo.Lang.Runtime.RuntimeServices.op_Addition("Art/GUI/Icons/bonuses/", _type.ToString()), typeof(Sprite));
			((UnityEngine.UI.Image) _t.GetComponent(typeof(UnityEngine.UI.Image))).sprite = sprite;
			_t_color_image.sprite = sprite2;
		}
	}

	public virtual  bool CheckState(float time, float limit)
	{
		// Bar fill height is time / limit * 216, the same sizing as the fill bar in
		// BonusController. flag means the fill has reached the icon's bottom, and flag2 means it
		// has passed the icon's top 60 units higher. Example with limit 10 and Pos 50: the icon
		// starts at 78, so flag turns on from about time 3.61 and flag2 from about 6.39.
		bool  flag = !(time / limit * 216 < Pos / 100f * 156f);
		bool  flag2 = !(time / limit * 216 < Pos / 100f * 156f + 60);
		bool  result;
		// An active bonus is left alone and reports false; its timer coroutine sets it to
		// undefined before checking it again.
		if (State == BonusState.active)
		{
			result = false;
		}
		else
		{
			// The fill layer shows only once the bar reaches the icon.
			_t_color.active = flag;
			if (State != BonusState.inaccessible && !flag && !flag2)
			{
				State = BonusState.inaccessible;
			}
			else
			{
				if (State != BonusState.paint && flag != false && !flag2)
				{
					State = BonusState.paint;
				}
				else
				{
					if (State != BonusState.accessible)
					{
						if (flag)
						{
							if (flag2)
							{
								State = BonusState.accessible;
								_t_color_image.fillAmount = ((float) 1);
							}
						}
					}
				}
			}
			if (State == BonusState.paint)
			{
				// Fill rises with the bar across the 60-unit icon. With limit 10, Pos 50 and time
				// 5, (108 - 78) / 60 gives 0.5.
				_t_color_image.fillAmount = (time / limit * 216 - (Pos / 100f * 156f)) / 60f;
			}
			// True means the bar fully covers the icon; BonusController.UpdateBonuses counts
			// these.
			result = flag2;
		}
		return result;
	}
}
