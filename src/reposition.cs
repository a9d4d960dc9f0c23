/*
 * Every frame, in edit mode as well, sets target t's world position and Euler angles to the stored
 * values. With no target assigned, it does nothing.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable()]
[UnityEngine.ExecuteInEditMode()]
public class reposition : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform t;

    public UnityEngine.Vector3 position;

    public UnityEngine.Vector3 angle;

    public virtual void Update()
    {
        if (!t) return;
        t.position = position;
        t.eulerAngles = angle;
    }

    public virtual void Main()
    {
    }

}
