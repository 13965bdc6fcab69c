/*
 * Keeps the camera at the offset and facing it had in the ball's local space at initialization.
 * Following stops on game over. It resumes on reset, which is also forwarded to EventOnReseted
 * listeners.
 */
using System;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private bool follow = true;

    private Vector3 localPos;
    private Vector3 localFrw;

    private Vector3 startScale;

    private Transform ball;

    /// <summary>
    /// Update needs Initialize to have captured the ball and its starting scale first, so this flag
    /// guards against a frame before the ball initializes.
    /// </summary>
    private bool isInitialized;

    public event Action EventOnReseted;

    private void Awake()
    {
        BallMovement movement = Ball.Instance.BallMovement;
        movement.EventOnReseted += OnBallReseted;
        movement.EventOnInitialized += Initialize;
        movement.EventOnGameOver += OnBallDestroyed;
    }

    private void Initialize()
    {
        ball = Ball.Instance.transform;
        startScale = ball.localScale;

        localPos = ball.InverseTransformPoint(transform.position);
        localFrw = ball.InverseTransformDirection(transform.forward);
        isInitialized = true;
        
    }

    private void OnBallReseted()
    {
        follow = true;
        EventOnReseted?.Invoke();
    }

    private void OnBallDestroyed()
    {
        follow = false;
    }

    private void Update()
    {
        if (follow && isInitialized)
        {
            //if ball's scale changed, that has changed position
            //so need to scale it
            var k = ball.localScale.Div(startScale);
            // For example, if the ball grows to twice its starting scale, k is 2 and the local
            // offset halves, so TransformPoint, which applies the scale, gives back the original
            // world distance.
            var scaledLocalPos = localPos.Div(k);

            Vector3 pos = ball.TransformPoint(scaledLocalPos);
            transform.position = pos;
            transform.forward = ball.TransformDirection(localFrw);
        }
    }
}
