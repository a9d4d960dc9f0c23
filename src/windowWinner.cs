/*
 * Drives the level-won window. Show plays the win music, rates the level with one to three stars
 * from the time used, and starts the confetti. When the opening animation ends, a coroutine totals
 * score, leftover resources and time bonus, records the result on the map, and reveals each row
 * letter by letter behind a sweeping particle line. OnWindowHideEnd puts every row, star and
 * emitter back to hidden, so the next Show starts from a blank window.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class windowWinner : ui_window
{
    [System.NonSerialized]
    public static windowWinner instance;
    private int lineCounter;
    public int stars;
    public float letterPause;
    /// <summary>
    /// Holds the label text of the row being typed out, copied before the label is cleared.
    /// </summary>
    public string word;
    public windowWinner()
    { this.letterPause = 0.05f; }
    public override void Awake()
    {
        base.Awake();
        // The static instance points at the most recently awakened window.
        windowWinner.instance = this;
        // Passing true includes inactive children, so confetti and line particles render on the
        // "ui" sorting layer even before they are shown.
        object[] objs = this.GetComponentsInChildren(typeof(ParticleSystem), true);
        for (int i = 0; i < objs.Length; i++)
        (((ParticleSystem)objs[i])).renderer.sortingLayerName = "ui";
    }

    public virtual void FitButtons()
    {
        Transform b1 = this.transform.FindChild("window/footer/button_ok");
        Transform b2 = this.transform.FindChild("window/footer/button_replay");
        ui_button bl1 = ((ui_button)b1.GetComponent(typeof(ui_button)));
        ui_button bl2 = ((ui_button)b2.GetComponent(typeof(ui_button)));
        tk2dTextMesh ts1 = ((tk2dTextMesh)b1.FindChild("text").GetComponent(typeof(tk2dTextMesh)));
        tk2dTextMesh ts2 = ((tk2dTextMesh)b2.FindChild("text").GetComponent(typeof(tk2dTextMesh)));
        // Each button is sized to its estimated text width plus 10; each one then takes a slot of
        // its width plus 84.
        bl1.width = ((int)((ts1.GetEstimatedMeshBoundsForString(ts1.text)).size.x + 10));
        bl2.width = ((int)((ts2.GetEstimatedMeshBoundsForString(ts2.text)).size.x + 10));
        bl1.SetSize();
        bl2.SetSize();
        int lightW = bl1.width + 84 + bl2.width + 84;
        int areaW = this.width;
        // Leftover width is split into three equal gaps: left, middle and right. Example: areaW
        // 600 and button widths 100 and 120 give slots 184 and 204, lightW 388 and mrgnSide 70.
        // Then a1 = -300 + 70 + 92 = -138 and b = 300 - 70 - 102 = 128, and the middle gap also
        // takes the division remainder (72).
        int mrgnSide = (areaW - lightW) / 3;
        int a1 = -areaW / 2 + mrgnSide + (bl1.width + 84) / 2;
        Vector3 v = b1.localPosition;
        v.x = a1;
        b1.localPosition = v;
        int b = areaW / 2 - mrgnSide - (bl2.width + 84) / 2;
        Vector3 local_1 = b2.localPosition;
        local_1.x = b;
        b2.localPosition = local_1;
    }

    public virtual void Restart()
    {
        this.Hide();
        SceneController.instance.SetScene(Scene.Loading);
    }

    public virtual void LoadLevel()
    {
    }

    public override void Show()
    {
        bgMusic.inst.play("win_music");
        // The ratio is TimeCurrent / TimeLimit. Below Star2/100 gives 3 stars; from Star2/100 up
        // to below Star1/100 gives 2; at or above Star1/100 gives 1. Example: limit 100, Star2 50,
        // Star1 80: 40 used gives 3, 60 gives 2, 90 gives 1.
        this.stars = ((TimerController.instance.TimeCurrent / TimerController.instance.TimeLimit >= TimerController.instance.Star2 / 100f ? TimerController.instance.TimeCurrent / TimerController.instance.TimeLimit >= TimerController.instance.Star1 / 100f ? 1 : 2 : 3));
        Transform t = iUI.instance.transform.FindChild("root/end_level_confetti");
        t.active = (true);
        ((ParticleSystem)t.GetComponent(typeof(ParticleSystem))).Play();
        int num = 0;
        try
        {
            // Reads LevelName after its first 8 characters; if Substring or the parse throws, num
            // stays 0.
            num = UnityScript.Lang.UnityBuiltins.parseInt(GameController.instance.LevelName.Substring(8));
        }
        catch (System.Exception)
        {
        }
        this.lineCounter = (0);
        base.Show();
    }

    public override void Hide()
    {
        bgMusic.inst.stop("win_music");
        base.Hide();
    }

    public virtual void Ok()
    {
        Hide();
        // Comparing uppercase ignores case differences in the level name. These two levels route
        // to the intro scene with an outro marked playable; every other level returns to the map.
        if (GameController.instance.LevelName.ToUpper() == "EL8LEVEL50")
        {
            IntroController.instance.isPlayable("Outro");
            SceneController.instance.SetScene(Scene.Intro);
        }
        else if (GameController.instance.LevelName.ToUpper() == "EL8LEVEL60")
        {
            IntroController.instance.isPlayable("OutroCE");
            SceneController.instance.SetScene(Scene.Intro);
        }
        else SceneController.instance.SetScene(Scene.Map);
    }

    public override void OnWindowShowBegin()
    {
    }

    public override void OnWindowShowEnd()
    {
        // The tally starts only after the window has finished opening.
        StartCoroutine_Auto(ShowWindowContent());
    }

    public virtual IEnumerator ShowWindowContent()
    {
        UnityEngine.UI.Text t = null;
        Transform childObj = null;
        int ts = 0;
        string text_t3 = null;

        int num1 = ScoreController.instance.Score;
        ts += num1;
        // Sums the first six resource counts and weights them by 10. Example: 3,0,2,5,0,0 gives 10
        // and then 100. Resources must hold at least six entries.
        int[] local_1 = iUI.instance.Resources;
        int num2 = local_1[0] + local_1[1] + local_1[2] + local_1[3] + local_1[4] + local_1[5];
        num2 *= 10;
        ts += num2;

        // When this is true (difficulty 0 or GameContinue), no time bonus is awarded and the time
        // row is skipped. Otherwise the bonus is the rounded time left. Example: limit 120 and
        // current 45.4 give round(74.6) = 75.
        bool isTimeRemaining = iUI.instance.Difficult == 0 || TimerController.instance.GameContinue;
        int num3 = !isTimeRemaining ? (int)System.Math.Round((double)(TimerController.instance.TimeLimit - TimerController.instance.TimeCurrent)) : 0;
        ts += num3;
        // Under the same condition the result is recorded with 0 stars and no stars appear.
        // Otherwise the earned stars switch on half a second apart.
        if (iUI.instance.Difficult == 0 || TimerController.instance.GameContinue)
        {
            MapController.instance.UpdateInfo(GameController.instance.LevelName, 0, ts);
        }
        else
        {
            MapController.instance.UpdateInfo(GameController.instance.LevelName, this.stars, ts);

            transform.FindChild("window/content/up/Stars/01").active = (this.stars >= 1);
            yield return new WaitForSeconds(0.5f);
            transform.FindChild("window/content/up/Stars/02").active = (this.stars >= 2);
            yield return new WaitForSeconds(0.5f);
            transform.FindChild("window/content/up/Stars/03").active = (this.stars >= 3);
        }
        // The grand total is added to the running score after it has been sent to the map.
        ScoreController.instance.AddScore(ts);

        // Total sits at -355 when the time row is skipped and lower at -385 when that row is
        // shown.
        int lineY = !isTimeRemaining ? -385 : -355;
        Vector3 v = this.transform.FindChild("window/content/up/Total").localPosition;
        v.y = lineY;
        this.transform.FindChild("window/content/up/Total").localPosition = v;
        int num4 = 1;
        Transform L1_emitter = (this.transform.FindChild("window/content/up/particles_line"));
        // Rows 1 to 4 are score, resources, time and total; the loop stops early once the window
        // starts closing.
        while (num4 <= 4 && this.windowState != WindowState.closing)
        {
            if (num4 == 3 && isTimeRemaining)
            {
                num4++;
                continue;
            }
            // Each branch picks its row, saves the label into word, clears it, shows the row and
            // moves the emitter onto it.
            int num6 = num4;
            if (num6 == 1)
            {
                childObj = this.transform.FindChild("window/content/up/TotalScores");
                t = ((UnityEngine.UI.Text)childObj.GetComponent(typeof(UnityEngine.UI.Text)));
                this.word = t.text;
                t.text = string.Empty;
                ((GameObject)childObj.gameObject).SetActive(true);
                L1_emitter.position = (childObj.position);
            }
            else if (num6 == 2)
            {
                childObj = this.transform.FindChild("window/content/up/TotalRes");
                t = ((UnityEngine.UI.Text)childObj.GetComponent(typeof(UnityEngine.UI.Text)));
                this.word = t.text;
                t.text = string.Empty;
                ((GameObject)childObj.gameObject).SetActive(true);
                L1_emitter.position = (childObj.position);
            }
            else if (num6 == 3)
            {
                childObj = this.transform.FindChild("window/content/up/TotalTime");
                t = ((UnityEngine.UI.Text)childObj.GetComponent(typeof(UnityEngine.UI.Text)));
                this.word = t.text;
                t.text = string.Empty;
                ((GameObject)childObj.gameObject).SetActive(true);
                L1_emitter.position = (childObj.position);
            }
            else if (num6 == 4)
            {
                childObj = this.transform.FindChild("window/content/up/Total");
                t = ((UnityEngine.UI.Text)childObj.GetComponent(typeof(UnityEngine.UI.Text)));
                this.word = t.text;
                t.text = string.Empty;
                ((GameObject)childObj.gameObject).SetActive(true);
                L1_emitter.position = (childObj.position);
            }
            float L2_t = 0;
            float L3_posX = L1_emitter.localPosition.x;
            // The emitter sweeps 360 local units right while L2_t climbs by twice the frame time,
            // so a sweep lasts about half a second.
            float L4_end = L3_posX + 360;
            L1_emitter.gameObject.SetActive(true);
            ((ParticleSystem)L1_emitter.GetComponent(typeof(ParticleSystem))).Play();
            int num7 = 0;
            char[] local_4 = this.word.ToCharArray();
            while (L2_t < 1 && this.windowState != WindowState.closing)
            {
                L2_t += UnityEngine.Time.deltaTime * 2;
                // Lerp clamps L2_t at 1, so the emitter stops exactly at the end point.
                float L5_posX = UnityEngine.Mathf.Lerp(L3_posX, L4_end, L2_t);
                Vector3 L1_new_pos = L1_emitter.localPosition;
                L1_new_pos.x = L5_posX;
                L1_emitter.localPosition = L1_new_pos;
                // One character is added per frame. At 60 fps the sweep lasts about 30 frames, so
                // characters past that count are not typed before the loop ends.
                if (num7 < local_4.Length)
                {
                    string at2 = local_4[num7].ToString();
                    t.text = Boo.Lang.Runtime.RuntimeServices.op_Addition(t.text, at2);
                }
                num7++;
                yield return null;
            }
            L2_t = 0;

            ((GameObject)childObj.GetChild(0).gameObject).SetActive(true);
            UnityEngine.UI.Text t2 = ((UnityEngine.UI.Text)childObj.GetChild(0).GetComponent(typeof(UnityEngine.UI.Text)));
            t2.text = "0";

            // For an active user with this exact name, the time row shows the rounded elapsed time
            // and the bonus, joined by "/", instead of the bonus alone.
            if (Players.instance.ActiveUser.name == "el5CHTN")
                text_t3 = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(System.Math.Round((double)TimerController.instance.TimeCurrent).ToString(), "/"), num3.ToString());

            if (num4 == 1) t2.text = num1.ToString();
            else if (num4 == 2) t2.text = num2.ToString();
            else if (num4 == 3) t2.text = !(Players.instance.ActiveUser.name == "el5CHTN") ? num3.ToString() : text_t3;
            if (num4 == 4) t2.text = ts.ToString();

            num4++;
            // Waits one frame before the next row starts.
            yield return null;
        }
        ((ParticleSystem)L1_emitter.GetComponent(typeof(ParticleSystem))).Stop();
        yield break;
    }

    public virtual void AnimLine()
    {
        print("1");
    }

    /// <summary>
    /// Waits tmr seconds and then activates t; when show is false it ends at once without
    /// activating anything.
    /// </summary>
    public virtual IEnumerator NewAnimStar(Transform t, float tmr, bool show)
    {
        if (!show)
        {
            yield break;
        }
        yield return new WaitForSeconds(tmr);
        t.active = (true);
        yield break;
    }

    public override void OnWindowHideBegin()
    {
    }

    public virtual void HideStars()
    {
    }

    public override void OnWindowHideEnd()
    {
        // Turns off the confetti and the particle line, and hides every row and its value child,
        // so the next tally starts from empty labels.
        Transform emitter_confeti = iUI.instance.transform.FindChild("root/end_level_confetti");
        ((ParticleSystem)emitter_confeti.GetComponent(typeof(ParticleSystem))).Stop();
        emitter_confeti.active = (false);
        GameObject local_1 = ((GameObject)this.transform.FindChild("window/content/up/particles_line").gameObject);
        local_1.SetActive(false);
        this.transform.FindChild("window/content/up/TotalScores").active = false;
        this.transform.FindChild("window/content/up/TotalRes").active = false;
        this.transform.FindChild("window/content/up/TotalTime").active = false;
        this.transform.FindChild("window/content/up/Total").active = false;
        this.transform.FindChild("window/content/up/TotalScores").GetChild(0).active = false;
        this.transform.FindChild("window/content/up/TotalRes").GetChild(0).active = false;
        this.transform.FindChild("window/content/up/TotalTime").GetChild(0).active = false;
        this.transform.FindChild("window/content/up/Total").GetChild(0).active = false;
        // Star animators are rewound to time 0 of their clip before the stars are hidden, so they
        // replay from the start on the next win.
        object[] objs = this.transform.FindChild("window/content/up/Stars").GetComponentsInChildren(typeof(Animator), true);
        for (int i = 0; i < objs.Length; i++)
            (((Animator)objs[i])).Play("end_window_star_animations", -1, (float)0);
        (((GameObject)this.transform.FindChild("window/content/up/Stars/01").gameObject)).SetActive(false);
        (((GameObject)this.transform.FindChild("window/content/up/Stars/02").gameObject)).SetActive(false);
        (((GameObject)this.transform.FindChild("window/content/up/Stars/03").gameObject)).SetActive(false);
    }
}
