using System;
using UnityEngine;

//Contains the sound info used by the Sound Manager
[System.Serializable]
public class SoundClip
{
	//Variables:
	private AudioClip _clip;
	/// <summary>
	/// Percent 0-100 applied before the player's category volume.
	/// </summary>
	private int _volume;
	private string _name;
	private string _filename;
	private SoundType _type;
	/// <summary>
	/// 0 not loaded, 1 loading, 2 loaded; set by the Sound Manager.
	/// </summary>
	private int _state;

    public SoundClip(string name, string filename, SoundType type, int volume)
    {
        _name = name;
        _filename = filename;
        _type = type;
        _volume = volume;
        _clip = null;
		_state = 0;
    }

	//Accessors for setting and retrieving the Variables:
	public virtual AudioClip clip
	{
		get { return _clip; }
		set { _clip = value; }
	}
    
	public virtual string filename
	{
		get { return _filename; }
	}

	public virtual string name
	{
		get { return _name; }
	}

	public virtual SoundType type
	{
		get { return _type; }
	}

	public virtual int volume
	{
		get { return _volume; }
		set { _volume = value; }
	}
	public virtual int state
	{
		get { return _state; }
		set { _state = value; }
	}
}

// The value of SoundClip.state that the Sound Manager sets once a clip is loaded.
public static class SoundState
{
	public const int Loaded = 2;
}
