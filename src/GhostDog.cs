/*
 * A click runs the base click handling, then plays the Glows clip, and always returns false to the
 * caller.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class GhostDog : BuildingComponent
{
    public GhostDog()
    {
    }

    public override Boolean BuildingClick(GameObject ob)
    {
        base.BuildingClick(ob);

        var animator = (Animator)GetComponentInChildren(typeof(Animator));
        animator.Play("Glows");

        return false;
    }
}
