/*
 * Shows the briefing before a level. Show locks clicks, sizes the task frame to the task count,
 * turns on one row per task with localized text, and sets the level number and name parsed from
 * the level name. Hide plays the level start music, turns the rows off again and unlocks input,
 * and Ok hides the window and then starts the game. BonusIn and BonusOut show and hide a tooltip
 * over a hovered bonus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
 
[System.Serializable]
public class windowBriffing : ui_window
{
	[NonSerialized]
	public static windowBriffing instance;
 
	private Transform info;
 
    public override void Awake()
    {
        base.Awake();
        instance = this;
        info = transform.FindChild("window/content/up/info");
    }
 
    public override void Show()
    {
        clickManager.instance.Lock(transform);
 
        int pos=0;
        pos = TasksController.instance.GetTasksCount();
        Transform list=transform.FindChild("window/content/up/frame");
        int j;
        Transform item;
        Text txt;
 
        // The frame is 50 high for one task plus 25 for each extra task, so 3 tasks give 100.
        int height=50+((pos-1)*25);
        Vector2 y=((RectTransform)list.GetComponent(typeof(RectTransform))).sizeDelta;
        y.y=height;
        ((RectTransform)list.GetComponent(typeof(RectTransform))).sizeDelta=y;
 
        for(j=0;j<pos;j++)
        {
            item=list.GetChild(j);
            item.gameObject.SetActive(true);
            txt=(Text)item.GetChild(0).GetComponent(typeof(Text));
            txt.text=LanguageManager_js.GetText(TasksController.instance.GetTask(j).text);
        }
 
        int num=0;
        // The level number is everything after the first eight characters of LevelName; if parsing
        // fails, the exception is printed, num stays 0, and both labels show "-".
        try{ num = int.Parse(GameController.instance.LevelName.Substring(8));}
        catch(Exception ex)
        {
            print(ex);
        }
 
        ((Text)transform.FindChild("window/content/up/Text").GetComponent(typeof(Text))).text = ((num <= 0) ? "-" : LanguageManager_js.GetText("UI.level").Replace("#",num.ToString()));
        ((Text)transform.FindChild("window/content/up/Name").GetComponent(typeof(Text))).text = ((num <= 0) ?  "-": LanguageManager_js.GetText("LevelName."+GameController.instance.LevelName));
 
        if(num>0)
        {
        }
        else
            Debug.LogWarning("не форматный левел");
 
        base.Show();
    }
 
    public override void Hide()
    {
		// The music plays on every Hide, including the one called from Ok.
		bgMusic.inst.play("level_start");
        Transform list=transform.FindChild("window/content/up/frame");
        int j;
        Transform item;
        // Rows 0 to 5 are turned off whatever the task count, so the frame needs at least six
        // children.
        for(j=0;j<=5;j++)
        {
            item=list.GetChild(j);
            item.gameObject.SetActive(false);       
        }
        clickManager.instance.Unlock();
        base.Hide();
    }
 
    public virtual void Ok()
    {
        Hide();
        GameController.instance.StartGame();
    }
 
    public virtual void BonusIn(GameObject ob)
    {
        tk2dTextMesh txt=(tk2dTextMesh)info.FindChild("text").GetComponent(typeof(tk2dTextMesh));
        // The bonus index comes from the object name after its first three characters and is
        // one-based, so a name ending in 2 reads Bonuses[1].
        string s = "bonus_info."+BonusController.instance.Bonuses[int.Parse(ob.name.Substring(3))-1].Type.ToString();
        txt.text=LanguageManager_js.GetText(s);
        txt.Commit();
 
        // The tooltip takes only the x position of the hovered bonus and keeps its own y and z.
        Vector3 pos=info.position;
        pos.x = ob.transform.position.x;
        info.position = pos;
        info.active=true;
    }
 
    public virtual void BonusOut(GameObject ob)
    {
        info.active = false;
    }
}
