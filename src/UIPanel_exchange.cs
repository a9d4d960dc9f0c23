/*
 * Shows a popup of buttons for an exchange building, one button per exchange entry of the
 * building's current level. SetupUI sizes the button set, wires each button's pointer enter, exit
 * and click to OnMouseIn, OnMouseOut and OnMouseClick, and picks an icon from what the entry
 * gives. Hovering sets building.selectedResource through GetRes and refreshes the info display.
 * Clicking passes the building to GameController.BuildingClick, then runs OnMouseOut, which keeps
 * the selection only when the click succeeded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Boo.Lang;

// всплывающее меню для здания обмена (оно же хранилище)

[System.Serializable]
public class UIPanel_exchange : UIPanel {

	[NonSerialized] public static UIPanel_exchange instance;

	/// <summary>
	/// Set by a successful click so the OnMouseOut call at the end of OnMouseClick leaves
	/// selectedResource in place; OnMouseOut then resets it to false.
	/// </summary>
	private bool mouseClick = false;

	public virtual void Awake() {
		instance = this;
	}

	public override void OnMouseIn (GameObject ob) {

		// ВСПЫХИВАЮЩАЯ Подсветка
		ob.transform.FindChild ("hl").GetComponent<Image> ().color = new Color (ob.transform.FindChild ("hl").GetComponent<Image> ().color.r, 
		                                                                         ob.transform.FindChild ("hl").GetComponent<Image> ().color.g, 
		                                                                         ob.transform.FindChild ("hl").GetComponent<Image> ().color.b,
		                                                                         0.5f);
		// Grows the button from scale 1 to 1.1; OnMouseOut starts the reverse animation.
		StartCoroutine(this.ButtomZoomIn(ob));

		iUI.instance.MouseAtUIPanelButton = true;

		// The hovered entry becomes the building's selected resource before UpdateInfo runs, so
		// the refresh sees this exchange.
		var exchRes = GetRes(ob);
		building.selectedResource = exchRes;
		iUI.instance.UpdateInfo (building);
	}

	public override void OnMouseOut (GameObject ob) {

		float a = 0;
		// ВСПЫХИВАЮЩАЯ Подсветка
		ob.transform.FindChild ("hl").GetComponent<Image> ().color = new Color (ob.transform.FindChild ("hl").GetComponent<Image> ().color.r, 
		                                                                         ob.transform.FindChild ("hl").GetComponent<Image> ().color.g, 
		                                                                         ob.transform.FindChild ("hl").GetComponent<Image> ().color.b,
		                                                                         a);
		StartCoroutine(this.ButtomZoomOut(ob));

		iUI.instance.MouseAtUIPanelButton = false;


		// обнуляем начальные ссылки
		if(!mouseClick)
			building.selectedResource = null;

		GameController.instance.BuildingOut (building, true);
		mouseClick = false;
	}

	public override void OnMouseClick (GameObject ob) {

		// When BuildingClick fails because resources are lacking, the method returns before
		// OnMouseOut, so the highlight, scale and selection stay as they were on hover.
		if (GameController.instance.BuildingClick (building))
			mouseClick = true;
		else if(GameController.instance.reachableType == ReachableType.noresouces)
			return;
			
		GameController.instance.activeBuilding = null;
		OnMouseOut (ob);
	}

	/*  сопоставление нажатого компонента в ob из массива кнопок
	 * 	 возвращается компонент обмена ресурсами
	*/
	public virtual ExchangeResource GetRes (GameObject ob) {


		// Button order must match the order of ExchangeResources, because the loop below maps the
		// button's position to the entry with the same index; a GameObject not among Buttons gives
		// null.
		var exchangeResources = building.building.LevelParams[building.Level].ExchangeResources;

		// сопоставление кнопки с сидящем в ней данными
		int i = 0;

		foreach (Transform bts in Buttons) {
			// если таже кнопка, та возвращаем компонент обмена
			if (ob == bts.gameObject) {
				return exchangeResources[i];
			}

			i += 1;
		}
		return null;
	}


	public override void SetupUI () {

		base.SetupUI ();

		var exchangeResources = building.building.LevelParams[building.Level].ExchangeResources;
		
		// вывод компонентов зданий на экран
		if(exchangeResources.Length == 0){
			Debug.Log("У этого здания нет обменника");
			return;
		}
		SetButtonCount (exchangeResources.Length, 65);
		
		// установка компонентов зданий на экран
		var i = 0;
		foreach(Transform g in Buttons) {
			
			EventTrigger.Entry enterEntry = new EventTrigger.Entry();
			// Mouse enter event
			enterEntry.eventID =  EventTriggerType.PointerEnter;
			enterEntry.callback.AddListener( (eventData) => { OnMouseIn(g.gameObject); } );

			EventTrigger.Entry exitEntry = new EventTrigger.Entry();
			// Mouse exit event
			exitEntry.eventID = EventTriggerType.PointerExit;
			exitEntry.callback.AddListener(  (eventData) => {OnMouseOut(g.gameObject); } );
			
			
			EventTrigger.Entry clickEntry = new EventTrigger.Entry();
			// Mouse click event
			clickEntry.eventID = EventTriggerType.PointerClick;
			clickEntry.callback.AddListener(  (eventData) => {OnMouseClick(g.gameObject); } );
			
			EventTrigger et = (EventTrigger)g.GetComponent(typeof(EventTrigger));
			// Clearing first keeps handlers from stacking when SetupUI runs again for the same
			// buttons.
			et.delegates.Clear();
			et.delegates.Add(enterEntry);
			et.delegates.Add(exitEntry);
			et.delegates.Add(clickEntry);

			int resID;
			var give = exchangeResources[i].Give;
			// 0 - r1; 1 - r2...
			var icoName = new string[]{"r1", "r2", "r4", "r3", "r5", "r6", "multy" } ;
			
			resID = 0;
			
			//	определение типа обмена - простой или многоресурсный
			int countCost = 0;
			// Counts positive amounts in give to choose a single-resource icon or the mixed one.
			// Example: give {0,5,0,0,0,0} gives countCost 1 and resID 1, so icon "r2";
			// {3,0,2,0,0,0} gives countCost 2 and resID 6, "multy". A give with no positive amount
			// also falls to resID 6.
			foreach(int cost in give) {
				if(cost > 0)
					countCost+=1;
			}
			if(countCost == 1){
				if (give[0] > 0)
					resID = 0;
				else if(give[1] > 0)
					resID = 1;
				else if(give[2] > 0)
					resID = 2;
				else if(give[3] > 0)
					resID = 3;
				else if(give[4] > 0)
					resID = 4;
				else if(give[5] > 0)
					resID = 5;
			} else {
				resID = 6;
			}

			Image images = (Image)g.GetComponent(typeof(Image));
			images.sprite = (Sprite)Resources.Load("Art/Buildings/mini/res/" + icoName[resID], typeof(Sprite));
			images.SetNativeSize();
			g.gameObject.SetActive (true);
			g.localScale = Vector3.one;
			
			// делаем размер подложки под размер изображения
			((BoxCollider)g.GetComponent (typeof(BoxCollider))).size = new Vector3(!images.sprite ? 50 : images.sprite.rect.width, 
			                     !images.sprite ? 50 : images.sprite.rect.height, 1);
			
			// Подсветка ВСПЫХИВАЮЩАЯ, прячем под кнопкой доп. изображение с белым контуром, потом плавно показываем
			Image imgHL = (Image)g.FindChild("hl").GetComponent(typeof(Image));
			// The highlight child copies the icon at alpha 0; OnMouseIn raises it to 0.5 and
			// OnMouseOut drops it back to 0.
			imgHL.sprite = images.sprite;
			imgHL.color = new Color(imgHL.color.r, imgHL.color.g, imgHL.color.b, 0);
			imgHL.SetNativeSize();

			g.FindChild("inactive").gameObject.SetActive (false);
			
			i+=1;
		}
	}

	public virtual IEnumerator ButtomZoomIn (GameObject go) {
		float tmr = 0;
		while(tmr < 1){
			// The step of deltaTime times 10 ends the zoom in about 0.1 seconds; at 60 fps tmr
			// grows by about 0.167 per frame, so six frames, and Lerp clamps the final overshoot
			// to 1.1.
			tmr += Time.deltaTime*10;
			go.transform.localScale = new Vector3(Mathf.Lerp(1,1.1f,tmr),
			                                      Mathf.Lerp(1,1.1f,tmr),
			                                      1);
			yield return null;
		}
	}
	
	public virtual IEnumerator ButtomZoomOut (GameObject go) {
		float tmr = 0;
		while(tmr < 1){
			tmr += Time.deltaTime*10;
			go.transform.localScale = new Vector3(Mathf.Lerp(1.1f,1,tmr),
			                                      Mathf.Lerp(1.1f,1,tmr),
			                                      1);
			yield return null;
		}
	}
}
