/*
 * Registers itself on Awake as the shared static instance and holds a fixed window rectangle; its
 * editor window method is empty.
 */
using UnityEngine;

[System.Serializable]
public class AchievementEditor : MonoBehaviour
{

	[System.NonSerialized]
	public static AchievementEditor instance;

	private Rect windowRect = new Rect(((float) 684), ((float) 0), ((float) 340), ((float) 480));

	public virtual  void Awake()
	{
		instance = this;
	}

	public virtual  void windowEditor()
	{
	}
}
