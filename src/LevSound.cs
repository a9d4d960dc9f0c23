/*
 * Wraps one named AudioClip and creates its own GameObject with an AudioSource when it is first
 * played or its volume is first set. The Play and PlayM overloads differ in how they set volume.
 * One takes a fixed volume, some use setVol, which reads the config level for SoundType, and plain
 * Play leaves the volume as it was. None of them restart a source that is already playing, but
 * they still change the loop and volume settings. del removes the object only when the source is
 * not playing.
 */
using System;
using UnityEngine;

[Serializable]
public class LevSound
{
    public bool act;
    public string SoundName;
    public AudioClip SoundClip;
    public LevSound.SoundTypes SoundType;
    public GameObject go;
    public AudioSource src;

    /// <summary>
    /// New instances are active, have no name and count as sound effects for setVol.
    /// </summary>
    public LevSound()
    {
        this.act = true;
        this.SoundName = string.Empty;
        this.SoundType = LevSound.SoundTypes.snd;
    }

    public virtual void makeGO()
    {
        Debug.LogWarning((object) "************************");
        Debug.LogWarning((object) "*   play at LevSound   *");
        Debug.LogWarning((object) "************************");
        // The object is named after SoundName, and it sits at the origin because the clip is not
        // tied to a place in the scene.
        this.go = new GameObject("__$_snd_" + this.SoundName);
        this.go.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
        this.src = (AudioSource) this.go.AddComponent(typeof (AudioSource));
        this.src.clip = this.SoundClip;
    }

    public virtual void Play()
    {
        if (!(bool) ((UnityEngine.Object) this.go))
            this.makeGO();
        this.src.loop = false;
        // A source that is already playing keeps going. The new loop and volume settings still
        // apply to it.
        if (this.src.isPlaying)
            return;
        this.src.Play(0UL);
    }

    public virtual void Play(float volume)
    {
        if (!(bool) ((UnityEngine.Object) this.go))
            this.makeGO();
        this.src.volume = volume;
        this.src.loop = false;
        if (this.src.isPlaying)
            return;
        this.src.Play(0UL);
    }

    public virtual void Play(bool loop)
    {
        if (!(bool) ((UnityEngine.Object) this.go))
            this.makeGO();
        this.setVol();
        this.src.loop = loop;
        if (this.src.isPlaying)
            return;
        this.src.Play(0UL);
    }

    public virtual void PlayM()
    {
        if (!(bool) ((UnityEngine.Object) this.go))
            this.makeGO();
        this.setVol();
        this.src.loop = false;
        if (this.src.isPlaying)
            return;
        this.src.Play(0UL);
    }

    public virtual void PlayM(bool loop)
    {
        if (!(bool) ((UnityEngine.Object) this.go))
            this.makeGO();
        this.setVol();
        this.src.loop = loop;
        if (this.src.isPlaying)
            return;
        this.src.Play(0UL);
    }

    public virtual void stop()
    {
        if (!(bool) ((UnityEngine.Object) this.src))
            return;
        this.src.Stop();
    }

    /// <summary>
    /// Config volumes are percentages, so a volSnd of 50 gives a source volume of 0.5.
    /// </summary>
    public virtual void setVol()
    {
        if (!(bool) ((UnityEngine.Object) this.go))
            this.makeGO();
        if (this.SoundType == LevSound.SoundTypes.mus)
            this.src.volume = config.volMuz / 100f;
        if (this.SoundType == LevSound.SoundTypes.snd)
            this.src.volume = config.volSnd / 100f;
        if (this.SoundType != LevSound.SoundTypes.voi)
            return;
        this.src.volume = config.volVoi / 100f;
    }

    /// <summary>
    /// Skips the destroy while the clip plays. After the destroy, the next Play sees go as missing
    /// and builds a new object.
    /// </summary>
    public virtual void del()
    {
        if (!(bool) ((UnityEngine.Object) this.go) || !(bool) ((UnityEngine.Object) this.src) || this.src.isPlaying)
            return;
        UnityEngine.Object.Destroy((UnityEngine.Object) this.go);
    }

    [Serializable]
    public enum SoundTypes
    {
        mus,
        voi,
        snd,
    }
}
