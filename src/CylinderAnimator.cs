using System;
using UnityEngine;

/// <summary>
/// Swaps the rings under the ball: a fade ring grows in where the ball lands and another shrinks
/// away where it jumped off.
/// </summary>
public class CylinderAnimator : Singleton<CylinderAnimator>
{
    [Header("References")]
    [SerializeField] private Transform fadeInRing;
    [SerializeField] private Transform fadeOutRing;

    [Header("Settings")]
    [SerializeField] private float duration = 0.2f;
    [SerializeField] private int segments = 32;

    public event Action EventOnPutNextCylinder;

    private Vector3 fullScale;
    private SmoothInterpolator<Vector3> fadeIn = new SmoothInterpolator<Vector3>(Vector3.Lerp);
    private SmoothInterpolator<Vector3> fadeOut = new SmoothInterpolator<Vector3>(Vector3.Lerp);

    protected override void Awake()
    {
        base.Awake();
        fullScale = fadeInRing.localScale;
        // Heard before Helix hears the jump: a jump off the ring that is still fading in puts the
        // next ring in place first.
        var ball = Ball.Instance.BallMovement;
        ball.EventOnStartJump += FinishFadeIn;
        ball.EventOnSuperJump += FinishFadeIn;
    }

    public void FadeIn(Vector3 position)
    {
        Fade(fadeInRing, fadeIn, position, Vector3.zero, fullScale);
        CameraVFX.Instance.FadeInBloom();
    }

    public void FadeOut(Vector3 position)
    {
        Fade(fadeOutRing, fadeOut, position, fullScale, Vector3.zero);
        CameraVFX.Instance.FadeOutBloom();
    }

    /// <summary>
    /// One burst per segment round the ring, on its top rim.
    /// </summary>
    public void FadeOutParticles(Vector3 position)
    {
        Quaternion step = Quaternion.Euler(0, -360f / segments, 0);
        Quaternion rot = Quaternion.identity;
        Vector3 offset = new Vector3(0, fullScale.y / 2, fullScale.z / 2);
        for (int i = 0; i < segments; i++)
        {
            SegmentDestroyParticlesController.Instance.PlayCylinderDesetroy(position + rot * offset, rot);
            rot *= step;
        }
    }

    private void Fade(Transform ring, Interpolator<Vector3> scale, Vector3 position, Vector3 from, Vector3 to)
    {
        ring.position = position;
        ring.localScale = from;
        ring.gameObject.SetActive(true);
        scale.Reuse(from, to);
    }

    private void FinishFadeIn()
    {
        if (!fadeIn.IsInterpolated)
            PutNextCylinder();
    }

    private void PutNextCylinder()
    {
        fadeIn.IsInterpolated = true;
        fadeInRing.gameObject.SetActive(false);
        EventOnPutNextCylinder?.Invoke();
    }

    private void Update()
    {
        if (!fadeIn.IsInterpolated)
        {
            fadeInRing.localScale = fadeIn.Interpolate(Time.deltaTime / duration);
            if (fadeIn.IsInterpolated)
                PutNextCylinder();
        }
        if (!fadeOut.IsInterpolated)
        {
            fadeOutRing.localScale = fadeOut.Interpolate(Time.deltaTime / duration);
            if (fadeOut.IsInterpolated)
                fadeOutRing.gameObject.SetActive(false);
        }
    }
}
