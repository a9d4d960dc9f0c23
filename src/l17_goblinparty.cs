/*
 * Shows a speech cloud above this building on a repeating timer.
 */
using UnityEngine;

[System.Serializable]
public class l17_goblinparty : BuildingComponent {
	private float cloudTimer;
	public override void UpdateCloud() {
		// Counts down each call; at zero it reloads the level's cloud period and shows the cloud
		// in shared mode.
		if (cloudTimer > 0) cloudTimer -= Time.deltaTime;
		else {
			cloudTimer = this.building.LevelParams[this.Level].cloud.Period;
			ShowCloud (this, false);
		}
	}

	/// <summary>
	/// Creates the "cloud" child from the prefab on first use, then either plays "cloud_out" once
	/// the text index reaches the end of the texts or sets the current text.
	/// </summary>
	public virtual void ShowCloud (BuildingComponent b, bool exclusive) {
		Transform t = b.transform.FindChild ("cloud");
		bool justSpawned;
		justSpawned = false;
		if (!t) {
			t = ((GameObject)(GameObject.Instantiate (Res.instance.prefabCloud))).transform;
			t.SetParent (b.transform);
			t.name = "cloud";
			t.position = (Vector3)b.CloudPos;
			t.gameObject.SetActive (true);
			((Animator)(t.GetComponent (typeof(Animator)))).Play ("cloud_in");	
			justSpawned = true;
			int size = 90;
			Vector2 v = ((RectTransform)(t.FindChild("back").GetComponent (typeof(RectTransform)))).sizeDelta;
			((RectTransform)(t.FindChild("back").GetComponent (typeof(RectTransform)))).sizeDelta = v = new Vector2(v.x, size);
		}
		if (exclusive) {
			// In exclusive mode the cloud closes when TextIndex equals the number of texts.
			if (b.building.LevelParams[b.Level].cloud.TextIndex == b.building.LevelParams[b.Level].cloud.Texts.Length) {
				((Animator)(t.GetComponent (typeof(Animator)))).Play ("cloud_out"); 
			} else ((UnityEngine.UI.Text)(t.FindChild("back/text").GetComponent (typeof(UnityEngine.UI.Text)))).text = LanguageManager_js.GetText (b.building.LevelParams [b.Level].cloud.Text);
			
		} else {
			// Text is set only for a new cloud or one that is currently closing.
			if (((Animator)(t.GetComponent (typeof(Animator)))).GetCurrentAnimatorStateInfo(0).IsName("cloud_out") || justSpawned) ((UnityEngine.UI.Text)(t.FindChild("back/text").GetComponent (typeof(UnityEngine.UI.Text)))).text = LanguageManager_js.GetText (b.building.LevelParams [b.Level].cloud.Text);
			if (!justSpawned) {
				((Animator)(t.GetComponent (typeof(Animator)))).SetTrigger ("switch");
				// An existing cloud switches and jumps to one of the first four ModelHolder
				// children, chosen from 0 to 3, 30 units higher.
				t.position = transform.FindChild ("ModelHolder").GetChild (Random.Range (0, 4)).position;
				float y = t.position.y+30;
				Vector3 v = t.position;
				t.position = v = new Vector3(v.x,y,v.z);
			}
		}
	}
}
