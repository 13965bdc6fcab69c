/*
 * Shows or hides the ball's trail from movement events. The trail is hidden when a super jump
 * becomes available and on destroy, and shown again on super-jump collision or expiry.
 */
using UnityEngine;

public class BallTrail : MonoBehaviour
{
    [SerializeField]
    private TrailRenderer trail = default;

    private void Awake()
    {
        BallMovement movement = GetComponentInParent<BallMovement>();
        movement.EventOnReseted += OnBallReseted;
        movement.EventOnSuperJumpAvaliable += Disable;
        movement.EventOnSuperJumpCollision += Enable;
        movement.EventOnSuperBallExpiried += Enable;
        movement.EventOnDestroy += Disable;
    }

    private void Enable()
    {
        trail.enabled = true;
    }

    private void Disable()
    {
        trail.enabled = false;
    }

    /// <summary>
    /// A reset clears an enabled trail's points and re-enables a disabled one.
    /// </summary>
    private void OnBallReseted()
    {
        if (trail.enabled)
        {
            trail.Clear();
        }
        else
            trail.enabled = true;
    }
}
