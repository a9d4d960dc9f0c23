/*
 * Runs a singleton sound player. Awake builds a fixed pool of AudioSource components and starts a
 * coroutine that reads Sounds.xml from streaming assets, appending one SoundClip per sound node.
 * Play looks a clip up by case-insensitive name and, if its AudioClip is not in memory yet, loads
 * it from Resources in a coroutine that calls PlaySound again when done. Each SourcePool pairs a
 * pooled AudioSource with the SoundClip it last played, and clips in isFadingOut are treated as
 * not playing, so their sources are not reused. Volume is the clip's volume times a per-type
 * config value, both divided by 100: volume 80 with config.volSnd 50 gives 0.8 * 50 / 100 = 0.4.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

/// <summary>
/// Takes the same arguments as PlaySound, so getSoundFromDisk can resume playback once a clip has
/// loaded.
/// </summary>
public delegate void PlayCallback(SoundClip sc, bool force, bool loop);

[Serializable]
public class SoundManager : MonoBehaviour
{
	[NonSerialized]
	public static SoundManager instance;
	
	private string PlatformPath;
	private List<SourcePool> audioSourcePool;

	public int audioPoolSize = 8;

	public float fadeTime = 2.0f;

	private List<SoundClip> isFadingOut = new List<SoundClip>();

	public SoundClip[] sounds;

	private bool _preloading;

	public void Awake()
	{
		// Each Awake overwrites the static reference, so the last SoundManager to wake is the one
		// reachable through instance.
		instance = this;

		//add audio sources to pool:
		audioSourcePool = new List<SourcePool>();
		// The pool is built once here, so changing audioPoolSize after Awake does not change how
		// many sources exist.
		for (int i = 0; i < audioPoolSize; i++)
		{
			audioSourcePool.Add(new SourcePool(gameObject.AddComponent<AudioSource>()));
		}
		
		// Both LoadXml and getSoundFromDisk put this folder suffix after "Sounds" in their paths.
		PlatformPath = "OGG";

		StartCoroutine(LoadXml());
	}

	//Reads an XML file:
	public IEnumerator LoadXml()
	{
		XmlDocument xml = new XmlDocument();
		string filePath = Application.streamingAssetsPath + "/Sounds" + PlatformPath + "/Sounds.xml";

		// Paths with a scheme, as on some platforms' streaming assets, cannot be read with File,
		// so they are downloaded with WWW and the coroutine waits for the download.
		if (filePath.Contains("://"))
		{
			WWW www = new WWW(filePath);
			yield return www;
			xml.LoadXml(www.text);
		}
		else if (File.Exists(filePath))
		{
			try
			{
				xml.Load(filePath);

				// Declared outside the loop, so a node whose type attribute is not Music, SFX or
				// Voice keeps the type of the node before it.
				SoundType soundType = new SoundType();
				XmlNode nodes = xml.SelectSingleNode("Sounds");
				foreach (XmlNode sound in nodes.SelectNodes("sound"))
				{
					string nodeType = sound.Attributes.GetNamedItem("type").Value;
					if (nodeType == "Music")
						soundType = SoundType.Music;
					else if (nodeType == "SFX")
						soundType = SoundType.SFX;
					else if (nodeType == "Voice")
						soundType = SoundType.Voice;

					// Only XmlException is caught below; a missing attribute or a non-numeric
					// volume throws a different exception, which is not caught here.
					SoundClip soundClip = new SoundClip(sound.Attributes.GetNamedItem("name").Value,
						sound.Attributes.GetNamedItem("filename").Value,
						 soundType, Int32.Parse(sound.Attributes.GetNamedItem("volume").Value));

					Add(soundClip);
				}
			}
			catch (XmlException e)
			{
				Debug.LogError(e);
			}
		}
		else
			Debug.Log("file not exist: " + filePath);
	}

	public void Start()
	{
	}

	public void Add(SoundClip soundClip)
	{
		// Reads sounds.Length before resizing, so sounds must already be an array; each call
		// copies it into an array one longer.
		Array.Resize(ref sounds, sounds.Length + 1);
		sounds[sounds.Length - 1] = soundClip;
	}

	//returns the preloading status
	public bool Preloading
	{
		get { return _preloading; }
	}

	//preload to ram sounds to be played:
	public IEnumerator PreloadAudio(string[] sfx)
	{
		bool loaded;
		_preloading = true;

		// Polls once per frame until no listed clip is pending, meaning its clip is null with
		// state 0 or 1; names that getSound cannot find are skipped.
		while (true)
		{
			loaded = true;
			foreach (string s in sfx)
			{
				SoundClip sc = getSound(s);
				if (sc == null)
					continue;

				// Lets start the coroutine to load it from disk
				if (sc.clip == null && sc.state == 0)
				{
					// A null callback means the clip is only loaded, not played.
					StartCoroutine(getSoundFromDisk(sc, false, false, null));
					loaded = false;
				}
				else if (sc.clip == null && sc.state == 1)
					loaded = false;
			}
			if (loaded)
				break;
			yield return null;
		}

		_preloading = false;
	}

	//retrieve data from disk if it's not on ram yet:
	public IEnumerator getSoundFromDisk(SoundClip sc, bool force, bool loop, PlayCallback func)
	{
		// already loading
		if (sc.state == 1)
			yield break;

		// already loaded
		if (sc.state == 2)
			yield break;

		// State 1 marks the clip as loading so a second request or PreloadAudio waits instead of
		// starting another load; 2 means loading has finished.
		sc.state = 1;
		string url = "Sounds" + PlatformPath + "/" + sc.filename;
		// Drops the last four characters, the extension, because Resources.Load takes paths
		// without one: "jump.ogg" becomes "SoundsOGG/jump".
		url = url.Substring(0, url.Length - 4);
		sc.clip = (AudioClip)Resources.Load(url, typeof(AudioClip));
		if (sc.clip == null)
		{
			Debug.LogWarning("Sound file not found: " + url);
			// Marked 2 even when loading fails, so PreloadAudio stops waiting and later calls
			// return at once instead of retrying.
			sc.state = 2;
			yield break;
		}
		while(!sc.clip.isReadyToPlay) yield return null;
		Log("load compleete: ", sc.name);
		sc.state = 2;

		// If there is a callback function available, lets invoke it (to play sound)
		if (func != null)
			func(sc, force, loop);
	}

	//Check if there is any sources available in our pool:
	public SourcePool getSourceFromPool()
	{
		// Returns the first source that is idle and is not the source of a clip still fading out.
		foreach (SourcePool a in audioSourcePool)
		{
			if (!a.audioSource.isPlaying)
			{
				bool IsFading = false;
				foreach (SoundClip c in isFadingOut)
				{
					if (getPlayingSourcePool(c) == a)
					{
						IsFading = true;
						break;
					}
				}

				if (IsFading)
					continue;

				return a;
			}
		}

		// When every source is busy, null is returned, and PlaySound then plays nothing.
		Debug.LogWarning("Audio Source Pool passed limit of " + audioPoolSize + ", stealing sound from first source");
		
		return null;
	}
	//Check if a sound is playing:
	public bool IsPlaying(SoundClip soundClip)
	{
		if (soundClip == null)
			return false;

		if (soundClip.clip == null)
			return false;

		foreach (SourcePool a in audioSourcePool)
		{
			// A clip that is fading out counts as stopped, so Stop and StopAll do not start a
			// second fade on it.
			if (a.soundClip == soundClip && a.audioSource.isPlaying && !isFadingOut.Contains(soundClip))
			{
				return true;
			}
		}
		return false;
	}
	//Check if is playing sound with sName (direct name of sound in resource)
	public int IsPlaying(string soundname)
	{
		// Returns how many pooled sources are playing that name, not a yes or no answer.
		Int32 playingCount = 0;
		
		foreach (SourcePool a in audioSourcePool)
		{
			if(a.soundClip != null)
				if (a.soundClip.name.ToUpper() == soundname.ToUpper() && a.audioSource.isPlaying && !isFadingOut.Contains(a.soundClip))
				{
					playingCount++;
				}
		}
		return playingCount;
	}

	//Find which audioSource is playing our sound:
	public SourcePool getPlayingSourcePool(SoundClip soundClip)
	{
		foreach (SourcePool a in audioSourcePool)
		{
			// Matches on soundClip alone, which is only cleared by the stop methods, so this can
			// return a source that finished playing on its own.
			if (a.soundClip == soundClip)
			{
				return a;
			}
		}
		return null;
	}
	//Find a sound with its name:
	public SoundClip getSound(string soundname)
	{
		foreach(SoundClip a in sounds)
		{
			// Linear, case-insensitive search over every entry; on no match a warning is logged
			// and null returned.
			if (a.name.ToUpper() == soundname.ToUpper())
			{
				return a;
			}
		}
        Debug.LogWarning("Sound with name : < " + soundname + "> not found");
		return null;
	}
	//Play method:
	public SoundClip Play(string soundname)
	{
		return Play(soundname, false);
	}

	public void Log(object mess, string soundname)
	{
	}

	public SoundClip Play(string soundname, bool loop)
	{
		SoundClip sc = getSound(soundname);
		if (sc == null) return null;
		return PlaySound(sc, false, loop);
		
	}

	// Play it straight away even if it's already playing
	public SoundClip PlayForce(string soundname)
	{
		SoundClip sc = getSound(soundname);
		if (sc == null) return null;
		return PlaySound(sc, true, false);
	}

	public SoundClip PlaySound(SoundClip sc, bool force, bool loop)
	{
		// Without force a clip already playing is not restarted; with force it plays again on
		// another free source while the first keeps playing.
		if (IsPlaying(sc) && !force)
			return null;

		if (sc.clip != null)
		{
			SourcePool source = getSourceFromPool();

			if (source == null)
				return null;

			source.audioSource.clip = sc.clip;
			source.audioSource.loop = loop;
			source.soundClip = sc;

			// SFX and Voice start at their final volume; any other type, Music included, rises
			// from silence through FadeIn.
			if (sc.type == SoundType.SFX)
				source.audioSource.volume = (sc.volume / 100.0f) * (float)config.volSnd / 100;
			else if (sc.type == SoundType.Voice)
				source.audioSource.volume = (sc.volume / 100.0f) * (float)config.volVoi / 100;
			else
				StartCoroutine(FadeIn(source));

			source.audioSource.Play();

			return sc;
		}
		else
		{
			// The clip is loaded first, and the callback calls PlaySound again when loading ends,
			// so this call returns null although the sound starts later.
			StartCoroutine(getSoundFromDisk(sc, force, loop, (s, f, l) => PlaySound(s, f, l)));
		}

		return null;
	}

	//Stop all sounds:
	public void StopAll()
	{
		// Only clips that IsPlaying reports are faded, so clips already fading out are left alone.
		foreach (SoundClip sc in sounds)
			if (sc != null && IsPlaying(sc))
				StartCoroutine(StopFade(sc));
	}
	//Stop all sounds immediate:
	public void StopAllImmediate()
	{
		foreach (SoundClip sc in sounds)
			if (sc != null)
				StopImmediate(sc);
	}
	//Stop a sound:
	public void Stop(string soundname)
	{
		Stop(soundname, true);
	}
	//Stop a sound:
	public void Stop(string soundname, bool fade)
	{
		SoundClip sc = getSound(soundname);
		if (sc != null)
		{
			if (IsPlaying(sc))
			{
				if (fade)
					StartCoroutine(StopFade(sc));
				else
					StopImmediate(sc);
			}
		}
	}
	//Stop a sound immediate:
	public void StopImmediate(SoundClip sc)
	{
		SourcePool soundSource = getPlayingSourcePool(sc);
		if (soundSource == null)
			return;

		soundSource.audioSource.Stop();
		// Clearing soundClip unlinks the source, so getPlayingSourcePool and IsPlaying no longer
		// find this clip there.
		soundSource.audioSource.clip = null;
		soundSource.soundClip = null;
	}

	//Stop the sound with a fade out:
	public IEnumerator StopFade(SoundClip sc)
	{
		// Added before the fade so that, while it runs, getSourceFromPool will not hand out this
		// source and IsPlaying reports the clip as stopped.
		isFadingOut.Add(sc);
		SourcePool sourcePool = getPlayingSourcePool(sc);
		float from = sourcePool.audioSource.volume;
		float tmr = 0;

		while(tmr < fadeTime)
		{
			tmr += Time2.deltaTime;
			// Falls linearly from the starting volume: with fadeTime 2 and a starting volume of
			// 0.6, one second in gives 0.3.
			sourcePool.audioSource.volume = Mathf.Lerp(from, 0, tmr / fadeTime);
			yield return null;
		}

		sourcePool.audioSource.Stop();
		sourcePool.audioSource.clip = null;
		sourcePool.soundClip = null;
		isFadingOut.Remove(sc);
	}
	//Sound fade in:
	public IEnumerator FadeIn(SourcePool sourcePool)
	{
		float to = 0;
		// Same target formula as PlaySound and ResetVolume, chosen by the clip's type.
		if (sourcePool.soundClip.type == SoundType.Music)
			to = (sourcePool.soundClip.volume / 100.0f) * (float)config.volMuz / 100;
		else if (sourcePool.soundClip.type == SoundType.SFX)
			to = (sourcePool.soundClip.volume / 100.0f) * (float)config.volSnd / 100;
		else if (sourcePool.soundClip.type == SoundType.Voice)
			to = (sourcePool.soundClip.volume / 100.0f) * (float)config.volVoi / 100;

		float tmr = 0;

		while (tmr < fadeTime)
		{
			tmr += Time2.deltaTime;
			// Mathf.Lerp clamps its last argument to 1, so the final frame, where tmr reaches
			// fadeTime, sets exactly the target volume.
			sourcePool.audioSource.volume = Mathf.Lerp(0, to, tmr / fadeTime);
			yield return null;
		}
	}
	//Reset the volume of all sounds (in case you changed the volume in the editor while the sounds are playing):
	public void ResetVolume()
	{
		foreach (SourcePool source in audioSourcePool)
		{
			if (source.soundClip != null)
			{
				if (source.audioSource.isPlaying)
				{
					// Sets Music straight to its target, cutting short any FadeIn still running.
					if (source.soundClip.type == SoundType.Music)
					{
						source.audioSource.volume = (source.soundClip.volume / 100.0f) * (float)config.volMuz / 100;
					}
					else if (source.soundClip.type == SoundType.SFX)
					{
						source.audioSource.volume = (source.soundClip.volume / 100.0f) * (float)config.volSnd / 100;
					}
					else if (source.soundClip.type == SoundType.Voice)
					{
						source.audioSource.volume = (source.soundClip.volume / 100.0f) * (float)config.volVoi / 100;
					}
				}
			}
		}
	}
	public void SetVolume(string soundname, int volume)
	{
		SoundClip sc = getSound(soundname);
		if (sc != null)
		{
			// The new volume is stored even when the clip is not playing and applies the next time
			// it plays.
			sc.volume = volume;
			if (IsPlaying(sc))
			{
				SourcePool sp = getPlayingSourcePool(sc);
				if(sc.type == SoundType.Music)
					sp.audioSource.volume = (sc.volume / 100.0f) * (float)config.volMuz / 100;
				else if(sc.type == SoundType.SFX)
					sp.audioSource.volume = (sc.volume / 100.0f) * (float)config.volSnd / 100;
				else if (sc.type == SoundType.Voice)
					sp.audioSource.volume = (sc.volume / 100.0f) * (float)config.volVoi / 100;
			}
		}
	}
	public int GetVolume(string soundname)
	{
		SoundClip sc = getSound(soundname);
		// -1 tells callers the name was not found, since stored volumes come from the XML or
		// SetVolume.
		if (sc == null)
			return -1;
		return sc.volume;
	}
}
