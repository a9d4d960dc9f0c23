/*
 * Keeps child particle systems in proportion to the x scale of the grandparent transform. Start
 * caches the systems once, and Update reacts only when that scale changes. It then multiplies
 * start values and every live particle by the ratio of new to old scale. Systems stay paused while
 * the scale differs from one.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable()]
public class MapLocationScale : UnityEngine.MonoBehaviour
{
    public float scale;

    private float _scale;

    private UnityEngine.Component[] pss;

    public virtual void Start()
    {
        // Passing true also caches inactive children, but Update skips any system that is inactive
        // at that moment.
        pss = GetComponentsInChildren(typeof(UnityEngine.ParticleSystem), true);
    }

    public virtual void Update()
    {
        // Each frame overwrites scale with the grandparent's x scale, so a value set elsewhere
        // lasts only until the next Update. Only x is read.
        if (scale != transform.parent.parent.localScale.x) scale = transform.parent.parent.localScale.x;
        if (_scale != scale)
        {
            // The change is relative to the last applied scale. Going from 1 to 0.5 gives 0.5, so
            // a startSize of 2 becomes 1 and a particle at x 4 moves to 2. Going back to 1 gives
            // 2, which restores them.
            float num = scale / _scale;
            _scale = scale;
            for (int i = 0; i < pss.Length; i++)
            {
                UnityEngine.ParticleSystem ps = (UnityEngine.ParticleSystem)pss[i];
                if (!ps.active)
                {
                    continue;
                }
                // The whole vector is compared with one here, so scaling on y or z alone also
                // pauses.
                if (transform.parent.parent.localScale != UnityEngine.Vector3.one)
                {
                    if (!ps.isPaused) ps.Pause(true);
                }
                else if (ps.isPaused) ps.Play();
                ps.startSize = ps.startSize * num;
                ps.gravityModifier = ps.gravityModifier * num;
                ps.startSpeed = ps.startSpeed * num;
                UnityEngine.ParticleSystem.Particle[] array2 = null;
                array2 = new UnityEngine.ParticleSystem.Particle[ps.maxParticles];
                int particles = ps.GetParticles(array2);
                for (int j = 0; j < particles; j++)
                {
                    array2[j].size = array2[j].size * num;
                    UnityEngine.Vector3 vector = array2[j].velocity;
                    array2[j].velocity = array2[j].velocity * num;
                    // Position is scaled by the new-to-old velocity ratio per axis; an axis with
                    // zero velocity is scaled by the scale ratio.
                    array2[j].position = new UnityEngine.Vector3(array2[j].position.x * (vector.x != 0 ? array2[j].velocity.x / vector.x : num), array2[j].position.y * (vector.y != 0 ? array2[j].velocity.y / vector.y : num), array2[j].position.z * (vector.z != 0 ? array2[j].velocity.z / vector.z : num));
                }
                ps.SetParticles(array2, particles);
            }
        }
    }

    /// <summary>
    /// Multiplies every key value in the curve by scale; only writing the array back through
    /// curve.keys changes the curve.
    /// </summary>
    public virtual void scaleCurve(UnityEngine.AnimationCurve curve, float scale)
    {
        UnityEngine.Keyframe[] keys = curve.keys;
        for (int i = 0; i < keys.Length; i++) keys[i].value = keys[i].value * scale;
        curve.keys = keys;
    }

    public virtual void Main()
    {
    }

    public MapLocationScale()
    {
        scale = 1f;
        _scale = 1f;
    }

}
