using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Boo.Lang;

[System.Serializable]
public class UIPanel_buildingPlace : UIPanel {

	/// <summary>
	/// Set in Awake, so the most recently woken panel is the one reachable here.
	/// </summary>
	[NonSerialized] public static UIPanel_buildingPlace instance;

	private bool mouseClick = false;
	private bool Delete = false;

	// здание, для кторого покащан интерфейс
	private BuildingPlace _bpshow;

	public virtual void Awake() {
		instance = this;
	}

	public override void OnMouseIn (GameObject ob) {
		BuildingComponent cbc;

		// ВСПЫХИВАЮЩАЯ Подсветка
		ob.transform.FindChild ("hl").GetComponent<Image> ().color = new Color (ob.transform.FindChild ("hl").GetComponent<Image> ().color.r, 
		                                                                     ob.transform.FindChild ("hl").GetComponent<Image> ().color.g, 
		                                                                     ob.transform.FindChild ("hl").GetComponent<Image> ().color.b,
		                                                                     0.5f);

		// блокируем мышь для всего интерфейса
		iUI.instance.MouseAtUIPanelButton = true;


		// место под здание
		if (building.buildingPlace) {

			// проверяем upgrade ли это
			cbc = IsUpgrade (ob);
			// если проверка null, то удалить здание
			Delete = (cbc == null);

			// Delete is recomputed on every hover. OnMouseClick acts on the last hovered button,
			// not the clicked one.
			if(cbc)
				// покзываем инфу об изменении характеристик от улучшения
				InfoPanel.inst.Show (building, ob.transform);
			else
				StartCoroutine(InfoPanel.inst.Show(building, ob.transform, new string[]{LanguageManager_js.GetText("BuildingPlace.destroy"), "" }));
		} else {
			building.selectedBuilding = GetBuilding(ob);
			InfoPanel.inst.Show(building.selectedBuilding);
		}

		cursor.instance.ActiveCursor = CursorState.arrow;
	}

	public override void OnMouseOut (GameObject ob) {

		// After a click the info panel stays open. It also stays open while the panel is waiting
		// on its own coroutine.
		if(!mouseClick){
			if(!InfoPanel.inst.waiting)
				InfoPanel.inst.Hide ();
		}

		float a = 0;
		// ВСПЫХИВАЮЩАЯ Подсветка
		ob.transform.FindChild ("hl").GetComponent<Image> ().color = new Color (ob.transform.FindChild ("hl").GetComponent<Image> ().color.r, 
		                                                                     ob.transform.FindChild ("hl").GetComponent<Image> ().color.g, 
		                                                                           ob.transform.FindChild ("hl").GetComponent<Image> ().color.b,
		                                                                           a);

		// разблокируем мышь для всего остального интерфейса
		iUI.instance.MouseAtUIPanelButton = false;

		// обнуляем начальные ссылки, если не было кликов
		if(!mouseClick)
			building.selectedBuilding = null;

		if(!building)
			return;
		
		// The click flag lasts for one exit only, so the next hover starts clean.
		mouseClick = false;
	}

	/*	при нажатии на кнопку
	 * 	ob - что нажали
	*/
	public override void OnMouseClick (GameObject ob) {

		// The tutorial can veto any click, and then nothing changes state.
		if(!Tutorial.instance.UIPanel_BP_Click (ob))
			return;

		BuildingPlace bp = building.buildingPlace;
		// если была активна кнопка Delete
		if (bp && Delete) {

			// чтобы не было двойного клика на другие кнопки, скрываем ui
			iUI.instance.HideUIPanel();

			// The site object is made active again before the building is hidden and its state is
			// handed back by ResetBuilding.
			bp.gameObject.SetActive (true);
			building.BuildingOut (null);// прячем здание и его вид
			bp.ResetBuilding (building);
		} else {
			// mouseClick must be set before the OnMouseOut call at the end of this method. That
			// keeps the info panel and selectedBuilding alive after a successful click.
			if(GameController.instance.BuildingClick(building))
                    mouseClick = true;

			GameController.instance.activeBuilding = null;
		}
		// восстановить остальные настройки состояния вида при event'e (реакция на действие) с кнопкой
		OnMouseOut (ob);
	}

	public virtual BuildingComponent IsUpgrade (GameObject ob) {

		int i = 0;
		foreach (Transform bts in Buttons) {
			// если таже кнопка, та возвращаем компонент събирателя
			if (ob == bts.gameObject) {
				// With two buttons the first is upgrade and returns the spot component; the second
				// button, or the only one, is demolish and returns null. SetupUI gives the same
				// rule the V and X icons.
				if(i == 0 && Buttons.Length == 2)
					return building.buildingPlace;
				return null;
			}

			i += 1;
		}
		return null;
	}

	public virtual GameObject GetButton (string s) {

		foreach (Transform bts in Buttons) {
			if(GetBuilding(bts.gameObject).building.Name == s)
				return bts.gameObject;
		}
		return null;
	}

	public virtual GameObject EnableOnlyButton (string s) {

		GameObject cs = null;
		foreach (Transform bts in Buttons) {
			CanvasGroup cg = (CanvasGroup)bts.GetComponent (typeof(CanvasGroup));
			cg.blocksRaycasts = false;
			if(GetBuilding(bts.gameObject).building.Name == s){
				cg.blocksRaycasts = true;
				cs = bts.gameObject;
			}
		}
		return cs;
	}

	public virtual void EnableAllButton(bool on){
		foreach (Transform bts in ButtonsAll) {
			CanvasGroup cg = (CanvasGroup)bts.GetComponent (typeof(CanvasGroup));
			cg.blocksRaycasts = on;
		}
	}

	public virtual BuildingComponent GetBuilding (GameObject ob) {

		int i = 0;

		// The component list is read only when there is no buildingPlace. Button i maps to
		// buildings[i] because SetupUI made exactly buildings.Length buttons.
		var buildings = building.buildingPlace ? null : (building as BuildingPlace).buildingsComponent;
		foreach (Transform bts in Buttons) {
			// если таже кнопка, та возвращаем компонент строительства, если нет, то меню апргейда
			if (ob == bts.gameObject) {
				// On a placed building this mirrors IsUpgrade: only the first button maps to the
				// spot component, and any other gives null.
				if(building.buildingPlace)
					return i == 0 ? building.buildingPlace : null;
				else
					return buildings[i];
			}
			
			i += 1;
		}
		return null;
	}

	public override void SetupUI () {

		BuildingComponent[] buildings = null;
		Sprite sprInactive;
		var myDelta = 92.3f;

		base.SetupUI ();

		int i = 0;
		// если это спот, то 1-я кнопка снести здание, 2-я улучшить

		if(building.buildingPlace){
			// SetButtonCount определяем что нам надо рисовать, размер difStep2 = 65
			if((building.LevelMax == -1 || building.Level < building.LevelMax) && building.building.LevelParams[building.Level].Accessible)
				SetButtonCount (2, 65);
			else
				SetButtonCount (1, 65);
		} else {

			buildings = (building as BuildingPlace).buildingsComponent;
			// вывод компонентов зданий на экран
			if(buildings.Length == 0){
				Debug.Log("У этой стройплощадки нет зданий для выбора");
				return;
			}
			// When the list is empty this returns before any button is wired, so the buttons from
			// the previous setup keep their state.
			SetButtonCount (buildings.Length, (int)myDelta);
		}
		
		// установка компонентов зданий на экран
		foreach (Transform bts in Buttons) {
			EventTrigger.Entry enterEntry = new EventTrigger.Entry();
			// Mouse enter event
			enterEntry.eventID = EventTriggerType.PointerEnter;
			enterEntry.callback.AddListener( (eventData) => { OnMouseIn(bts.gameObject); } );
			enterEntry.callback.AddListener( (eventData) => { _ButtomZoomIn(bts.gameObject); } );

			EventTrigger.Entry exitEntry = new EventTrigger.Entry();
			// Mouse exit event
			exitEntry.eventID = EventTriggerType.PointerExit;
			exitEntry.callback.AddListener(  (eventData) => {OnMouseOut(bts.gameObject); } );
			exitEntry.callback.AddListener(  (eventData) => {_ButtomZoomOut(bts.gameObject); } );


			EventTrigger.Entry clickEntry = new EventTrigger.Entry();
			// Mouse click event
			clickEntry.eventID = EventTriggerType.PointerClick;
			clickEntry.callback.AddListener(  (eventData) => {OnMouseClick(bts.gameObject); } );
			
			EventTrigger et = (EventTrigger)bts.GetComponent(typeof(EventTrigger));
			// Buttons are reused between calls, so old entries are cleared first. Otherwise each
			// SetupUI would stack one more set of handlers.
			et.delegates.Clear();
			et.delegates.Add(enterEntry);
			et.delegates.Add(exitEntry);
			et.delegates.Add(clickEntry);

			bts.gameObject.SetActive (true);

			Image img = (Image)bts.GetComponent(typeof(Image));
			
			sprInactive = null;
			// если это спот
			if(building.buildingPlace){
				// иконка + или х
				img.sprite = (Sprite)Resources.Load("Art/GUI/Icons/" + (i == 0 && Buttons.Length == 2 ? "V" : "X"), typeof(Sprite  ));
				// домножаем размер иконки на 0.71
				bts.localScale = Vector3.one*0.71f;
			}
			else{
				// иконка здания
				img.sprite = (Sprite)Resources.Load("Art/Buildings/mini/" + buildings[i].name, typeof(Sprite  ));
				sprInactive = (Sprite)Resources.Load("Art/Buildings/mini/inactive/" + buildings[i].name, typeof(Sprite));
				
				// проверяем, есть ли иконки
				if(!img.sprite)
					img.sprite = (Sprite)Resources.Load("Art/Buildings/mini/none", typeof(Sprite  ));
				if(!sprInactive)
					sprInactive = (Sprite)Resources.Load("Art/Buildings/mini/inactive/none", typeof(Sprite  ));
				// домножаем размер иконки на 0.71
				bts.localScale = Vector3.one*0.71f;
			}
			
			// делаем размер подложки под размер изображения в кнопке, или если нет изображения, то придется руками 50,50
			((BoxCollider)bts.GetComponent (typeof(BoxCollider))).size = new Vector3(!img.sprite ? 50 : img.sprite.rect.width, 
			                     !img.sprite ? 50 : img.sprite.rect.height, 1);
			
			// ставим фиксированый размер кнопки под размер изображения
			img.SetNativeSize();
			
			// Подсветка ВСПЫХИВАЮЩАЯ, прячем под кнопкой изображение с белым контуром, потом плавно показываем
			Image imgHL = (Image)bts.FindChild("hl").GetComponent(typeof(Image));
			//панель для выключенных зданий
			Image imgIA = (Image)bts.FindChild("inactive").GetComponent(typeof(Image));
			// иконка состояния делаем прозрасной, нечего светиться
			imgHL.sprite = img.sprite;
			imgHL.color = new Color(imgHL.color.r, imgHL.color.g, imgHL.color.b, 0);
			// компонент подсветки размер делаем равным размеру иконки компонента
			imgHL.SetNativeSize();

			// иконка выключенного компонента делаем выключенного вида
			imgIA.sprite = sprInactive;
			// компонент выключенности размер делаем равным размеру иконки
			imgIA.SetNativeSize();
			// All overlays start hidden. CheckInactive below turns on the ones that need it.
			bts.FindChild("inactive").gameObject.SetActive (false);
			
			// Показ кнопок , плавное
			StartCoroutine(AnimShow(img));
			
			i+=1;
		}

		// обновляем состояние выключенности кнопок
		CheckInactive();
	}

	public virtual void CheckInactive () {
		// не для BPшек, для них не выполняется
		if(building.buildingPlace)
			return;

		// The index matches buttons only because SetupUI made one button per component.
		var buildings = (building as BuildingPlace).buildingsComponent;
		int i = 0;
		foreach (Transform bts in Buttons) {
			ReachableType actType = GameController.instance.TryReach(buildings[i]);
			// Only a lack of resources shows the overlay; every other reach result leaves the
			// button looking active.
			bts.FindChild("inactive").gameObject.SetActive (actType == ReachableType.noresouces);
			i+=1;
		}
	}

	public override void ShowUI (BuildingComponent b) {
		// Holds the place only while shown, and null for other building kinds. HideUI clears it,
		// so IsBPShown reports the open site.
		_bpshow = b as BuildingPlace;
		
		base.ShowUI (b);
	}

	public override void HideUI () {
		// разблокируем мышь для всего остального интерфейса
		iUI.instance.MouseAtUIPanelButton = false;

		_bpshow = null;
		
		base.HideUI ();
	}

	public virtual BuildingPlace IsBPShown {
		get {
			return _bpshow;
		}
	}

	public virtual void _ButtomZoomIn (GameObject go) {
		this.StartCoroutine(this.ButtomZoomIn(go));
	}

	public virtual IEnumerator ButtomZoomIn (GameObject go) {

		float tmr = 0;
		while(tmr < 1){
			// With this rate the zoom takes about a tenth of a second, e.g. at 60 fps tmr grows by
			// about 0.167 per frame and ends in 6 frames. Lerp clamps the last step at 0.75.
			tmr += Time.deltaTime*10;
			go.transform.localScale = new Vector3(Mathf.Lerp(0.71f,0.75f,tmr),
			                                      Mathf.Lerp(0.71f,0.75f,tmr),
			                                      1);
			yield return null;
		}
	}

	public virtual void _ButtomZoomOut (GameObject go) {
		this.StartCoroutine(this.ButtomZoomOut(go));
	}

	/// <summary>
	/// Zoom in and zoom out run as separate coroutines, and nothing stops the other one. A quick
	/// exit during a zoom in lets both write the scale until each ends.
	/// </summary>
	public virtual IEnumerator ButtomZoomOut (GameObject go) {
		float tmr = 0;
		while(tmr < 1){
			tmr += Time.deltaTime*10;
			go.transform.localScale = new Vector3(Mathf.Lerp(0.75f,0.71f,tmr),
			                                      Mathf.Lerp(0.75f,0.71f,tmr),
			                                      1);
			yield return null;
		}
	}
}
