/*
 * Wraps the scene's SoundManager behind a static instance so other code can play, stop and query
 * sounds by name. Awake publishes the instance and Start fetches SoundManager.instance. Before
 * Start, play, playforce and stop do nothing, and the other calls need Start to have run. The
 * coroutine overloads check once a second until the clip stops, then run the callback.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class bgMusic : MonoBehaviour
{
	[NonSerialized]
	public static bgMusic inst;

	public LevSound[] bgAudio;

	public SoundManager soundManager;

	public virtual void Awake()
	{
		inst = this;
	}

	public virtual void Start()
	{
		soundManager = (SoundManager)SoundManager.instance;
	}

	/// <summary>
	/// Linear search of bgAudio by exact SoundName; the first match wins, and an unmatched name
	/// logs an error and returns null.
	/// </summary>
	public virtual LevSound getSndByName(string sndName)
	{
		print("get mus");
		for (int i = 0; i < bgAudio.Length; i++)
		{
			if (bgAudio[i].SoundName == sndName)
			{
				return bgAudio[i];
			}
		}
		Debug.LogError("*** Звук не найден: " + sndName);
		return null;
	}

	public virtual void play(string sndName)
	{
		if (soundManager)
		{
			soundManager.Play(sndName);
		}
	}

	public virtual void playforce(string sndName)
	{
		if (soundManager)
		{
			soundManager.PlayForce(sndName);
		}
	}

	/// <summary>
	/// Starts another copy only while fewer than count copies are playing; with count 2 and two
	/// copies already playing, nothing starts.
	/// </summary>
	public virtual void playforce(string sndName, int count)
	{
		if (soundManager && soundManager.IsPlaying(sndName) < count)
		{
			soundManager.PlayForce(sndName);
		}
	}

	/// <summary>
	/// Run with StartCoroutine; the one-second check means f can fire up to a second after the clip
	/// ends.
	/// </summary>
	public virtual IEnumerator playforce(string sndName, Action f)
	{
		if (!soundManager)
		{
			yield break;
		}
		SoundClip snd = soundManager.PlayForce(sndName);
		print(soundManager.getPlayingSourcePool(snd).audioSource.GetInstanceID());
		while (true)
		{
			yield return new WaitForSeconds(1f);
			if (!soundManager.IsPlaying(snd))
			{
				break;
			}
		}
		if (f != null)
		{
			f();
		}
	}

	public virtual void play(string sndName, bool loop)
	{
		if (soundManager)
		{
			soundManager.Play(sndName, loop);
		}
	}

	public virtual IEnumerator play(string sndName, Action f)
	{
		if (!soundManager)
		{
			yield break;
		}
		SoundClip snd = soundManager.Play(sndName);
		while (true)
		{
			yield return new WaitForSeconds(1f);
			if (!soundManager.IsPlaying(snd))
			{
				break;
			}
		}
		if (f != null)
		{
			f();
		}
	}

	public virtual void stop(string sndName)
	{
		if (soundManager)
		{
			soundManager.Stop(sndName);
		}
	}

	public virtual void stopImmediate(string sndName)
	{
		soundManager.Stop(sndName, false);
	}

	public virtual void setvolume(string sndName, int volume)
	{
		soundManager.SetVolume(sndName, volume);
	}

	/// <summary>
	/// A non-string argument is converted through Boo runtime coercion first, and the volume is
	/// truncated to int.
	/// </summary>
	public virtual int getvolume(object sndName)
	{
		SoundManager soundManager = this.soundManager;
		object obj = sndName;
		if (!(sndName is string))
		{
			obj = RuntimeServices.Coerce(obj, typeof(string));
		}
		return (int)soundManager.GetVolume((string)obj);
	}

	public virtual void stopAllImmediate()
	{
		soundManager.StopAllImmediate();
	}

	public virtual void stopAll()
	{
		soundManager.StopAll();
	}

	public virtual void setVol(string sndName, float vol)
	{
	}

	public virtual void setVolMus()
	{
		soundManager.ResetVolume();
	}

	public virtual bool isLoaded(string sndName)
	{
		return soundManager.getSound(sndName).state == SoundState.Loaded;
	}
}
