using System;
using UnityEngine;

//Contains an AudioSource used by the Sound Manager
[System.Serializable]
public class SourcePool
{
	//Variables:
	private AudioSource _audioSource;
	/// <summary>
	/// The sound last played on this source; null when free or stopped, even after the clip ends it
	/// stays set.
	/// </summary>
	private SoundClip _soundClip;
	public SourcePool(AudioSource audioSource)
	{
		_audioSource = audioSource;
        _soundClip = null;
	}

	//Accessors for setting and retrieving the Variables:
	public virtual SoundClip soundClip
	{
		get { return _soundClip; }
		set { _soundClip = value; }
	}

	public virtual AudioSource audioSource
	{
		get { return _audioSource; }
		set { _audioSource = value; }
	}
}
