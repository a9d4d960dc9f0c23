/*
 * Keeps a queue of tasks shown as a row of text labels, lays them out left to right, and marks
 * them done when game events match their building:condition strings. The overloads that take a
 * BuildingComponent and GameState build event strings such as "Name:DELETE:ALL" or "Name:LEVEL:3"
 * and pass them to the string overloads. Those compare the string against each task and start
 * AnimCheckOut on a match, which flags the task, notifies GameController, plays the strike-through
 * and starts PreCheckWin. Hidden tasks carry a second building:condition pair; while it is set,
 * Rearange gives them no space, and CheckHiddenEvent reveals them through ShowHiddenTask. The
 * _tasks array and the currentline cursor are shared by every method, and Awake must run before
 * anything uses instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]public class TasksController:MonoBehaviour
{

	/// <summary>
	/// Set in Awake, so the most recently awakened controller is the one other scripts reach.
	/// </summary>
	[System.NonSerialized()]public static TasksController instance;
	/// <summary>
	/// Add, Del and SortHiddenTasks replace this with a new array; Swap and counter changes mutate
	/// it in place.
	/// </summary>
	private 	Task[] _tasks;

	private float pause=0;

	private ParticleSystem particle;

	/// <summary>
	/// Layout cursor: x is the total padded width placed so far, and y stays 0 because only
	/// (length, 0) is ever added.
	/// </summary>
	private Vector2 currentline;
	private int panelWidth = 400;

	#region BUILT IN METHODS
	public void Awake()
	{
		instance=this;
		// On the first Awake _tasks is null, so Reset only creates an empty array.
		Reset ();
	}
	#endregion

	#region INTERFACE METHODS

	/// <summary>
	/// Later calls destroy every task object through ClearTasks before the cursor is zeroed.
	/// </summary>
	public void Reset()
	{

		if (_tasks == null)
		{
			_tasks = new Task[0];
		}
		else
		{
			ClearTasks ();
		}
		currentline = Vector2.zero;
	}

	// Вычисляет, сколько точек будет занимать сообщение
	public int CalculateLengthOfMessage(Text chatText)
	{
		// Preferred width of the current text, measured with the label's own settings at its rect
		// size, plus 22 of padding; e.g. a preferred width of 100.6 gives (int)122.6 = 122.
		string msg = chatText.text;
		RectTransform rectTransform = (RectTransform)chatText.GetComponent(typeof(RectTransform));
		TextGenerator generator = new TextGenerator();
		TextGenerationSettings settings = chatText.GetGenerationSettings(rectTransform.rect.size);
		float width = generator.GetPreferredWidth(msg, settings);
		return (int)(width+22);
	}

	// Каждый раз выызвается при проверке
	public Vector2 CurrentLine(Text txt)
	{
		// The returned value is the cursor before this label is added, i.e. where the new label
		// should be placed.
		Vector2 t = currentline;
		int length = CalculateLengthOfMessage (txt);

	
		// The 22 of padding is removed again so the label and its first child are as wide as the
		// bare text.
		int l2 = length-22;

		Vector2 rAll2 = ((RectTransform)((RectTransform)txt.transform.GetComponent(typeof(RectTransform)))).sizeDelta;


		rAll2.x=l2;

		((RectTransform)((RectTransform)txt.transform.GetComponent(typeof(RectTransform)))).sizeDelta=rAll2;
		
		
		int l3 = length-22;
		
		Vector2 rAll3 = ((RectTransform)((RectTransform)txt.transform.GetChild(0).GetComponent(typeof(RectTransform)))).sizeDelta;
		rAll3.x=l3;
		((RectTransform)((RectTransform)txt.transform.GetChild(0).GetComponent(typeof(RectTransform)))).sizeDelta=rAll3;

		if (currentline.x+length >= panelWidth)
		{

			t = currentline;
		}

		Vector2 v = new Vector2 (length,0);
		// Advance the cursor so the next label starts after this one.
		currentline += v;

		// Shifts the tasks container left by half the row width to centre the row; a total of 300
		// gives x = -150.
		float xx = -currentline.x / 2;
		// This path must exist under the iUI object, otherwise FindChild returns null and the
		// access throws.
		Vector3 v3 = iUI.instance.transform.FindChild ("root/upperPanel/panel/tasksBar/tasks").localPosition;
		v3.x = xx;
		iUI.instance.transform.FindChild ("root/upperPanel/panel/tasksBar/tasks").localPosition=v3;
		return t;
	}

	// Анимируем выполнение задания
	public IEnumerator AnimCheckOut(Task s)
	{
		// StartCoroutine runs PreCheckWin up to its first yield before Check marks s, which is why
		// PreCheckWin excludes s by reference instead of relying on its flag.
		StartCoroutine (PreCheckWin (s));
		this.Check (s, true);
		GameController.instance.UpdateGameState (GameState.taskcomplete,s.text);
		
		bgMusic.inst.play ("taskfinished");
		
		// The first child is the strike line; its x scale grows from 0 to 1 over about one second
		// while the effect slides from the label's world x to that x plus the child's width.
		Transform stroke = s.go.transform.GetChild (0);
		Transform fx = ((GameObject)Instantiate (global::Res.instance.SFX_TaskStrokeOut)).transform;
		fx.SetParent (s.go.transform.parent);
		fx.position=s.go.transform.position;

		Vector3 P = fx.localPosition;
		// z = -100 puts the effect in front of the task bar.
		P.z=-100;
		
		fx.localPosition = P;;
		
	 
		float startPos = (float)s.go.transform.position.x;
		float endPos = (float)s.go.transform.position.x+s.go.transform.GetChild(0).GetComponent(typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta.x;

		((ParticleSystem)fx.GetComponent (typeof(ParticleSystem))).Play();

		float tmr = 0;
		while (tmr<1)
		{
			tmr+=Time.deltaTime;
			float scaleX = (float)tmr;
			stroke.localScale = new Vector3 (scaleX,stroke.localScale.y,stroke.localScale.z);

			
			float posX = Mathf.Lerp(startPos,endPos, tmr);

			fx.position = new Vector3 (posX,fx.position.y,fx.position.z);
			yield return null;
		}
		
		((ParticleSystem)fx.GetComponent (typeof(ParticleSystem))).Stop();
		 // Removed three seconds after Stop so emitted particles can fade out first.
		 Destroy (fx.gameObject, 3); 
	}

	// Быстро удалить все таски
	public void ClearTasks()
	{
		// Each Del builds a new _tasks, but foreach keeps walking the array it started with; every
		// Del also runs Rearange.
		foreach (var t in _tasks)
		{
			Del (t);
		}
		currentline = Vector2.zero;
	}

	// Получить количество заданий
	public int GetTasksCount()
	{
		return _tasks.Length;
	}

	public float GetTasksWidth(Task t)
	{
	
		// Right edge of the label's renderer bounds in world space.
		return ((Text)t.go.GetComponent (typeof(Text))).renderer.bounds.max.x;

	}

	// Получить конкретное задание
	public Task GetTask(int n)
	{
		// Indices past the end give null; a negative index throws.
		return n < _tasks.Length ? _tasks[n] : null;
	}

	// Поменять местами два конкретных задания
	public void Swap(int n1, int n2)
	{
		// Both indices must be in range; the swap is in place and then positions are rebuilt.
		Task t = _tasks[n1];
		_tasks[n1] = _tasks[n2];
		_tasks[n2] = t;
		Rearange ();
	}

	// Посчитать сколько таких зданий есть задании
	public int GetBuildingCount(string b)
	{
		// Counts exact building matches among all tasks, checked and hidden included.
		int n = 0;
		foreach(Task t in _tasks)
		{
			if (b == t.building)
				n++;
		}
		return n;
	}

	// Добавить задание
	public void Add(string building, string condition, string text, int counter,string hiddentaskbuilding, string hiddentaskcondition)
	{
		// Appends through a UnityScript Array and converts back; no relayout happens here.
		UnityScript.Lang.Array _arr = new UnityScript.Lang.Array ();
		_arr = _tasks;
		_arr.Add (new Task (building,condition,text,counter,hiddentaskbuilding,hiddentaskcondition));	
		_tasks = (Task[])_arr.ToBuiltin (typeof(Task));
	}

	// Сортируем задания так, чтобы скрытые задания были в конце списка-очереди
	public void SortHiddenTasks()
	{
		// Stable partition: visible tasks keep their order, then tasks with a hidden building
		// follow; [A, H1, B, H2] becomes [A, B, H1, H2].
		UnityScript.Lang.Array arr1 = new UnityScript.Lang.Array ();
		UnityScript.Lang.Array arr2 = new UnityScript.Lang.Array ();
		UnityScript.Lang.Array arr3 = new UnityScript.Lang.Array ();


		arr1 = _tasks;

		for (int i=0;i<arr1.length;i++)
		{

			object __item__=arr1[i];
			// Elements come back from the UnityScript Array as object and are coerced to Task.
			if (!(__item__  is global::Task)) __item__= Boo.Lang.Runtime.RuntimeServices.Coerce(__item__, typeof(global::Task));
			Task s = (Task)__item__;


			if (s.hiddenTaskBuilding!=string.Empty)
			{
				arr3.Push (arr1[i]);
			}
			else
			{
				arr2.Push (arr1[i]);
			}
		}


			UnityScript.Lang.Array concatArray = arr2.Concat (arr3);

			_tasks = (Task[])concatArray.ToBuiltin (typeof(Task));
		Rearange ();
	}

	// Удаляем задание
	public void Del(Task t)
	{
		// Destroys the GameObject of the first entry equal to t and drops it; if none matches, the
		// array is rebuilt unchanged and Rearange still runs.
		UnityScript.Lang.Array _arr = new UnityScript.Lang.Array ();
		_arr = _tasks;
		foreach (Task r in _tasks)
		{
			if (r == t)
			{

				Destroy(r.go);
				_arr.Remove(r);
				break;
			}
		}
		_tasks = (Task[])_arr.ToBuiltin (typeof(Task));
		Rearange ();
	}

	// Перестраиваем порядок заданий и их координаты (если что-то изменилось)
	public void Rearange()
	{
		// Rebuilds positions from zero: each visible task is placed at the cursor, which then
		// advances by its padded width.
		currentline = Vector2.zero;

		foreach (Task r in _tasks)
		{

	

			// Hidden tasks take no space in the row.
			if (r.hiddenTaskBuilding!=string.Empty)
			{
				continue;
			}

			// Every task object must carry a Text component and have at least one child.
			int length = CalculateLengthOfMessage((Text)r.go.GetComponent (typeof(Text)));


			int l3 = length-22;
			
			Vector2 rAll3 = ((RectTransform)((RectTransform)r.go.transform.GetChild(0).GetComponent(typeof(RectTransform)))).sizeDelta;
			rAll3.x=l3;
			((RectTransform)((RectTransform)r.go.transform.GetChild(0).GetComponent(typeof(RectTransform)))).sizeDelta=rAll3;

			if (currentline.x+length >= panelWidth)
			{
				r.go.transform.localPosition = currentline;
			}
			else
			{
				r.go.transform.localPosition = currentline;
			}
			Vector2 v = new Vector2 (length,0);
			currentline += v;

		}

		// Same centring as CurrentLine, using the full row width.
		float xx = -currentline.x / 2;
		Vector3 v3 = iUI.instance.transform.FindChild ("root/upperPanel/panel/tasksBar/tasks").localPosition;
		v3.x = xx;
		iUI.instance.transform.FindChild ("root/upperPanel/panel/tasksBar/tasks").localPosition=v3;
	}

	// Проверяем событие и если всё соответствует - проверяем задание
	public bool CheckEvent(BuildingComponent b, GameState gs)
	{
		// For a delete, the ":ALL" form is tried only when no building of that kind remains, and
		// the plain event is the fallback; upgrades do the same when every such building is at or
		// above this level.
		bool isChecked = false;


		switch (gs)
		{
			case GameState.buildingdelete:
				if (BuildingsController.instance.CountOf (b)==0)
					isChecked = CheckEvent (b.building.Name+":DELETE:ALL");
				if (!isChecked) isChecked = CheckEvent (b.building.Name+":DELETE");
			break;
				case GameState.buildingupgrade:
				if (BuildingsController.instance.AllBuildingSameOrAboveLevel (b))
					isChecked = CheckEvent (b.building.Name+":LEVEL:"+b.Level.ToString()+":ALL");
					if (!isChecked) isChecked = CheckEvent (b.building.Name+":LEVEL:"+b.Level.ToString());
				break;
			case GameState.unitreached:
		case GameState.unitfinished:
				break;
			default:
				GameModes.LogDev ("unknown situation while checking task : "+gs);
				break;
		}

		// On a match an effect plays at the building for one second, and the building's
		// goal_particles is moved to z = -1, which ends any _AnimTaskIcon loop running on it.
		if (isChecked)
		{
			Transform fx = ((GameObject)Instantiate (global::Res.instance.SFX_TaskCompleete)).transform;
			fx.position = b.InfoPos;

			Destroy (fx.gameObject, 1);

			Transform fx2 = b.transform.FindChild("icons/TaskIcon/goal_particles");
			if (fx2)
			{
				Vector3 P = fx2.localPosition;
				P.z=-1;
				
				fx2.localPosition = P;;
			}
		}

		// Returns false whether or not a task matched.
		return false;
	}

	// На вход получаем список событий, который уже был сформирован при проверке
	public bool CheckEvent(string e)
	{
						// Walks tasks in order, skipping checked ones, and returns true at the
						// first task the event affects.
						Task[] _arr = _tasks;


		

						for (int i=0;i<_arr.Length;i++)
				{

					if (_arr[i].check)
						{
							continue;
						}


						if (e == _arr [i].building + ":" + _arr [i].condition)
						{

							// A description containing "(" with counter 1 has its counter zeroed
							// and the row relaid before the strike-through.
							if (_arr [i].description.IndexOf ("(") != -1 && _arr [i].counter == 1)
							{
									_arr [i].counter = 0;
									Rearange ();
							}
						 
						   StartCoroutine (AnimCheckOut (_arr [i]));



						    return true;
						}
						else
						if ((_arr[i].building+":"+_arr[i].condition).IndexOf (e+":")==0)
						{


							// An ":ALL" task only has its counter lowered, not below 0; the event
							// still counts as handled.
							if (_arr [i].condition.EndsWith (":ALL"))
							{

								if (_arr [i].counter > 0)
									_arr [i].counter--;

								return true;

									}


							// Otherwise the condition splits at its first colon, e.g. "WOOD:5"
							// gives obj WOOD and param 5 (param defaults to 1); the task completes
							// when either inventory count equals param exactly, and param must
							// parse as an int.
							string param = "1";
							string obj=null;



							if (_arr [i].condition.IndexOf (":") == -1)
							{
									obj = _arr [i].condition;
							}
							else
							{
									obj =_arr[i].condition.Substring(0, _arr[i].condition.IndexOf(":"));
									param = _arr [i].condition.Substring (_arr [i].condition.IndexOf(":") + 1);


							}

							

							if (Inventory.instance.GetCollectedCount (obj) == int.Parse (param))
							{

									StartCoroutine (AnimCheckOut (_arr [i]));
									return true;
							}

							if (Inventory.instance.Get (obj)!=null && Inventory.instance.Get (obj).count == int.Parse (param))
							{
								
								StartCoroutine (AnimCheckOut (_arr [i]));
								return true;
							}

						}
						else if (e.EndsWith (":ALL"))
						{
							
						}
						else if (e+":ALL" == _arr[i].building+":"+_arr[i].condition)
						{
							if (_arr [i].counter > 0)
								_arr [i].counter--;
							return true;
						}
						else if (_arr[i].condition.Contains("COLLECT:") && e.Contains(":COLLECT:"))
						{
								string a = e;
								string b = _arr[i].building + ":" + _arr[i].condition;


								if (a.Substring(0,a.LastIndexOf(":")) == b.Substring(0,b.LastIndexOf(":")))
								{
		
								int r1 = int.Parse(a.Substring (a.LastIndexOf (":") + 1));

								int r2 = int.Parse(b.Substring (b.LastIndexOf (":") + 1));

								if ( r1 >= r2 )
								{
						    	StartCoroutine (AnimCheckOut (_arr [i]));
						  	    return true;
								}
						  }

					   }
				}
		return false;
	}

	// Проверяем скрытые задания - проверяем когда сменилось состояние скрытого задания
	public bool CheckHiddenEvent(BuildingComponent b, GameState gs)
	{
		// Builds the same event strings as CheckEvent but tests them against the hidden pairs;
		// returns false regardless.
		bool isChecked = false;
		
		
		switch (gs)
		{
		case GameState.buildingdelete:
			if (BuildingsController.instance.CountOf (b)==0)
				isChecked = CheckHiddenEvent (b.building.Name+":DELETE:ALL");
			if (!isChecked) isChecked = CheckHiddenEvent (b.building.Name+":DELETE");
			break;
		case GameState.buildingupgrade:
			if (BuildingsController.instance.AllBuildingSameOrAboveLevel (b))
				isChecked = CheckHiddenEvent (b.building.Name+":LEVEL:"+b.Level.ToString()+":ALL");
			if (!isChecked) isChecked = CheckHiddenEvent (b.building.Name+":LEVEL:"+b.Level.ToString());
			break;
		case GameState.unitreached:
		case GameState.unitfinished:
			break;
		default:
			GameModes.LogDev ("unknown situation while checking task : "+gs);
			break;
		}
		
		if (isChecked)
		{
			print ("HIDDEN TASK COMPLETE");
		}
		
		return false;
	}
	
	public bool CheckHiddenEvent(string e)
	{
		// Unlike CheckEvent this keeps scanning, so every matching task is revealed, and it
		// returns whether any matched.
		bool isFind = false;
		// ShowHiddenTask replaces _tasks through SortHiddenTasks; the loop keeps using this
		// original array.
		Task[] _arr = _tasks;
		for (int i=0;i<_arr.Length;i++)
		{

			if (_arr[i].check)
			{
				continue;
			}

			if (e == _arr [i].hiddenTaskBuilding + ":" + _arr [i].hiddenTaskCondition)
			{
				ShowHiddenTask (_arr[i]);

				isFind = true;
			}

			else if ((_arr[i].hiddenTaskBuilding+":"+_arr[i].hiddenTaskCondition).IndexOf (e)==0)
					{

						// A hidden ":ALL" condition reports a match without revealing the task.
						if(_arr [i].hiddenTaskCondition.EndsWith (":ALL"))
						{
							
							
							isFind = true;
							
						}
						else
						{
							print (_arr[i].building+":"+_arr[i].condition);
							
							string param = "1";
							string obj=null;
							
							
							// Same obj:param split and exact-count rule as in CheckEvent.
							if (_arr [i].hiddenTaskCondition.IndexOf (":") == -1)
							{
								obj = _arr [i].hiddenTaskCondition;
							}
							else
							{
								obj =_arr[i].hiddenTaskCondition.Substring(0, _arr[i].hiddenTaskCondition.IndexOf(":"));
								param = _arr [i].hiddenTaskCondition.Substring (_arr [i].hiddenTaskCondition.IndexOf(":") + 1);
								
								
							}
							
							
							
							if (Inventory.instance.GetCollectedCount (obj) == int.Parse (param))
							{
								ShowHiddenTask (_arr[i]);
								isFind = true;
							}
							
							if (Inventory.instance.Get (obj)!=null && Inventory.instance.Get (obj).count == int.Parse (param))
							{
								ShowHiddenTask (_arr[i]);
								isFind = true;
							}

						}
					}
					else if (!e.EndsWith (":ALL"))
					{
						if (e+":ALL" == _arr[i].hiddenTaskBuilding+":"+_arr[i].hiddenTaskBuilding)
							isFind = true;

						else
							if (_arr[i].hiddenTaskCondition.Contains("COLLECT:") && e.Contains(":COLLECT:"))
								{
								// Same COLLECT comparison as in CheckEvent, applied to the hidden
								// pair.
								string a = e;
								string b = _arr[i].hiddenTaskBuilding + ":" + _arr[i].hiddenTaskCondition;


								if (a.Substring(0,a.LastIndexOf(":")) == b.Substring(0,b.LastIndexOf(":")))
										{
	
										int r1 = int.Parse(a.Substring (a.LastIndexOf (":") + 1));

										int r2 = int.Parse(b.Substring (b.LastIndexOf (":") + 1));

								if ( r1 >= r2 )
								{

									ShowHiddenTask (_arr[i]);
									isFind=true;
								}

							}
						}
					}

		}

		return isFind;
	}

	// Показать или активировать скрытое задание
	public void ShowHiddenTask(Task t)
	{

		 ((ParticleSystem)t.go.transform.FindChild ("hiddenOff").GetComponent(typeof(ParticleSystem))).renderer.sortingLayerName = "ui" ;

		// The hiddenOff effect is stretched to the label's width and drawn on the "ui" layer.
		float xxz = t.go.GetComponent<RectTransform >().sizeDelta.x;
		Vector3 q = t.go.transform.FindChild ("hiddenOff").localScale;
		q.x = xxz;
		t.go.transform.FindChild ("hiddenOff").localScale = q;

					t.go.active=true;
					t.go.transform.FindChild("hiddenOff").active = true;
					// Clearing the pair makes the task visible to Rearange and to CheckEvent's
					// matching; the sort then moves it ahead of the remaining hidden tasks and
					// relays the row.
					t.hiddenTaskBuilding=string.Empty;
					t.hiddenTaskCondition=string.Empty;
					SortHiddenTasks ();
	}

	// Пометить выполнение задания
	public void Check(Task t, bool check)
	{
		// Checked tasks are skipped by every event check and count toward the win in PreCheckWin.
		t.check = check;
	}

	// Проверяем - когда сможем закончить задачи и улететь
	public IEnumerator PreCheckWin(Task s)
	{
		// An empty list never wins; otherwise a win needs every task other than s to be checked.
		if (_tasks.Length == 0) yield break;

		bool win = true;

		foreach (Task t in _tasks)
		{
			if (t.check == false && t != s)
				win = false;
		}
		
		if (win)
		{
			// The happy animation starts only if it is not already running, and only after
			// delayedWin clears; dropped resources are removed on a win either way.
			if (!UnitsController.instance.AnimHappy)
			{
				while (GameController.instance.delayedWin==true)
					yield return null;
				StartCoroutine(UnitsController.instance.HappyAnim());
			}


			ResDropped [] resdropped = (ResDropped [])FindObjectsOfType (typeof(ResDropped));

			foreach (ResDropped r in resdropped)
				r.Destroy ();

		}
		



	}

	// Анимация выполнения задания (заставляет пульсировать мишень на иконке)
	public void AnimTaskIcon(Transform t)
	{
		StartCoroutine (_AnimTaskIcon (t));
	}
	public IEnumerator _AnimTaskIcon(Transform t)
	{
		// Replays the particle about every 4 seconds while t exists and its local z stays 0; a z
		// other than 0 ends the loop and destroys t's grandparent.
		ParticleSystem ps = (ParticleSystem)t.GetComponent (typeof(ParticleSystem));

		float tmr = 0;
		while (t && t.localPosition.z==0)
		{
			if (tmr>=4)
			{
				tmr=0;
				ps.Play();
			}
			else
			{
				tmr+=Time.deltaTime;
			}
			// t can be destroyed elsewhere between frames, so it is checked again before yielding.
			if (!t) yield break;
			yield return null;
		}

		if (t)
		Destroy (t.parent.parent.gameObject);
	}

		#endregion
}
