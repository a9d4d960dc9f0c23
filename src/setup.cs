/*
 * A MonoBehaviour whose only method, Main, is empty, so it adds no behavior.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable()]
public class setup : UnityEngine.MonoBehaviour
{
    public virtual void Main()
    {
    }

}
