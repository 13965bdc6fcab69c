/*
 * Plays pooled particle bursts at a given position and rotation, tinted with the current theme's
 * gap or cylinder color.
 */
using MyColors;
using UnityEngine;

public class SegmentDestroyParticlesController : Singleton<SegmentDestroyParticlesController>
{
    [SerializeField]
    private TransformParticles prefab;

    private ParticlesPool pool;

    private const int startPoolSize = 5;

    private void Start()
    {
        // The pool is created in Start with startPoolSize, so Play methods need Start to have run
        // first.
        pool = new ParticlesPool(prefab, startPoolSize);
    }

    public void PlayGapDestroy(Vector3 pos, Quaternion rot) { Play(pos, rot, ThemeManager.Instance.CurrentTheme.gap); }
    public void PlayCylinderDesetroy(Vector3 pos, Quaternion rot) { Play(pos, rot, ThemeManager.Instance.CurrentTheme.cylinder); }

    private void Play(Vector3 pos, Quaternion rot, Color color)
    {
        var p = pool.Get();
        var t = p.transform;
        t.position = pos;
        t.rotation = rot;
        // The color is written to the Custom1 per-particle custom data as a single-color gradient
        // before the burst plays.
        p.Particles.customData.SetColor(ParticleSystemCustomData.Custom1,
            new ParticleSystem.MinMaxGradient(color));
        p.Particles.Play();
    }
}
