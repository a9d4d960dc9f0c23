/*
 * Destroys the parent GameObject, and this object with it, when del is called.
 */
using UnityEngine;

public class path : MonoBehaviour 
{
	public void Start () 
	{
	
	}

    public void del() { Destroy(transform.parent.gameObject); }
}
