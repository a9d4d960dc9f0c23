/*
 * Plays interface and building sounds through bgMusic.inst and runs a shuffled music playlist for
 * the level. Awake puts the component in the static instance field. SetupLevelMusic stops all
 * sounds, shuffles five track names into levelMusics, waits for SoundManager to finish preloading
 * them, then calls PlayLevelMusic. PlayMusCicle plays the current track and passes itself to
 * bgMusic.inst.play as the callback, so the tracks chain one after another. StopLevelMusic sets
 * dontCallCicle, which breaks that chain.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class CallSound : MonoBehaviour
{
    [NonSerialized]
    public static CallSound instance;
    public string levelMusic;
    public string levelAmbient;
    private string[] levelMusics;
    private int levelMusicsIndex;
    private bool dontCallCicle;

    public virtual void Awake()
    {
        CallSound.instance = this;
    }

    public virtual void btnClick()
    {
        bgMusic.inst.play("button");
    }

    public virtual void btnOver()
    {
        bgMusic.inst.play("buttonOver");
    }

    public static void buildingClick(BuildingComponent b)
    {
        string str = b.building.Name.ToUpper();
        // Only these eight building names make a click sound, and any other name returns silently.
        // The name is compared in upper case but passed to play in its stored case.
        if (!(str == "MAIN") && !(str == "GRIFFINPLACE") && (!(str == "FARM") && !(str == "MINE")) && (!(str == "SAWMILL") && !(str == "WELL") && (!(str == "TILLIANHOUSE") && !(str == "SMITHY"))))
            return;
        bgMusic.inst.play(b.building.Name);
    }

    public static void buildingUpgrade(BuildingComponent b)
    {
        string str = b.building.Name.ToUpper();
        if (str == "RESGEN")
            return;
        if (str == "WATERTOWER")
        {
            // A water tower upgrade is silent up to level 3. From level 4 it has its own sound
            // instead of the generic one.
            if (b.Level <= 3)
                return;
            bgMusic.inst.play("watertower");
        }
        else
            bgMusic.inst.play("building_complete");
    }

    public virtual IEnumerator SetupLevelMusic()
    {
        bgMusic.inst.stopAllImmediate();
        string levelName = GameController.instance.LevelName;
        UnityScript.Lang.Array musics = (UnityScript.Lang.Array) (System.Array) new string[5]{ "track1", "track3", "track4", "track5", "track6" };
        this.levelMusicsIndex = 0;
        this.levelMusics = new string[0];
        // This is a shuffle without repeats. With 5 names left and Random.value 0.5, p is 2.5, so
        // index 2 is appended and then removed. The pool shrinks until it is empty.
        while (musics.length > 0)
        {
            float p = UnityEngine.Random.value * (float) musics.length;
            this.levelMusics = (string[]) RuntimeServices.AddArrays(typeof (string), (System.Array) this.levelMusics, (System.Array) new string[1]{ musics[(int) p] as string });
            musics.Remove(musics[(int) p]);
        }
        this.StartCoroutine_Auto(SoundManager.instance.PreloadAudio(this.levelMusics));
        // The coroutine checks the flag once per frame and does not start music until preloading
        // is done.
        while (SoundManager.instance.Preloading)
            yield return null;
        this.PlayLevelMusic();
    }

    public virtual void PlayLevelMusic()
    {
        // Returns before starting anything while AnimHappy is set.
        if (UnitsController.instance.AnimHappy)
            return;
        // Clears the flag that StopLevelMusic set, so the track chain can run again.
        this.dontCallCicle = false;
        this.PlayMusCicle();
        this.levelAmbient = "forest";
        bgMusic.inst.play(this.levelAmbient, true);
    }

    public virtual void StopLevelMusic()
    {
        this.dontCallCicle = true;
        // Names that are empty are skipped, for example when nothing has played yet.
        if (this.levelMusic != string.Empty)
            bgMusic.inst.stop(this.levelMusic);
        if (this.levelAmbient != string.Empty)
            bgMusic.inst.stop(this.levelAmbient);
    }

    public virtual void PlayMusCicle()
    {
        if (this.dontCallCicle)
            return;
        // Wraps to the start. After all five tracks the index is 5, which equals Length, so it
        // resets to 0.
        if (this.levelMusicsIndex == this.levelMusics.Length)
            this.levelMusicsIndex = 0;
        this.levelMusic = this.levelMusics[this.levelMusicsIndex];
        this.StartCoroutine_Auto(bgMusic.inst.play(this.levelMusic, this.PlayMusCicle));
        // The index moves on after the track starts, so the next callback picks the following
        // track.
        this.levelMusicsIndex++;
    }
}
