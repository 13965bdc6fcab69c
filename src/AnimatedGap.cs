/*
 * Drives a gap's Percent from the clock while it is active, and on destroy sprays particles around
 * the cylinder. SetUp stores speed, offset and mode and sets isActive; Update does nothing until
 * then, and OnDestroy plays the particles before clearing isActive.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimatedGap : Gap
{
    private float speed;
    private AnimationMode mode;
    private float offset;

    public AnimatedGap() { }

    public AnimatedGap (float speed, float offset, AnimationMode mode)
    {
        this.speed = speed;
        this.offset = offset;
        this.mode = mode;
    }

    public override bool Update()
    {
        base.Update();
        if (isActive)
        {
            float x = Time.time * speed + offset;
            // Wraps x into [0,1) with PingPong or a modulo before easing. For example, Time.time
            // 2.3, speed 1, offset 0 in non-PingPong mode gives 0.3. The last % 1f turns a
            // PingPong result of exactly 1 into 0.
            x = (mode == AnimationMode.PingPong ? Mathf.PingPong(x, 1) : x % 1f) % 1f;
            Percent = Helper.Smoothstep01(x);
            return true;
        }
        return false;
    }

    public void SetUp(float speed, float offset, AnimationMode mode)
    {
        isActive = true;

        this.speed = speed;
        this.offset = offset;
        this.mode = mode;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        PlayDestroyParticles();

        isActive = false;
    }

    private void PlayDestroyParticles()
    {
        // Rounds start up to a multiple of step and adds half a step, so particles sit at segment
        // centres. For example, start 0.23 and step 0.1 give ceil(2.3) = 3, then 0.3 + 0.05 =
        // 0.35.
        float currentStart = Mathf.CeilToInt(start / step) * step + step / 2;
        Quaternion currentStartRot = cylinder.transform.rotation;
        Quaternion rotZeroDeg = Quaternion.Euler(0, -360 * currentStart, 0) * currentStartRot;
        Quaternion rotOppositeDeg = Quaternion.Euler(0, -360 * InversePercent(currentStart), 0) * currentStartRot;

        Quaternion stepRot = Quaternion.Euler(0, -360 * step, 0); //counterclockwise
        Quaternion opositeStepRot = Quaternion.Euler(0, 360 * step, 0); // clockwise
        Vector3 dir = cylinder.Scale / 2;
        Vector3 pos = cylinder.Position;
        Vector3 offset = new Vector3(0, dir.y, dir.z);
        // Each pass emits one particle from each of two rotations turning in opposite directions,
        // until currentStart passes percent.
        while (currentStart <= percent)
        {
            rotZeroDeg = DestroySegment(rotZeroDeg, stepRot, offset, pos);
            rotOppositeDeg = DestroySegment(rotOppositeDeg, opositeStepRot, offset, pos);
            currentStart += step;
        }
    }

    private Quaternion DestroySegment(Quaternion rot, Quaternion step, Vector3 dir, Vector3 pos)
    {
        SegmentDestroyParticlesController.Instance.PlayGapDestroy(rot * dir + pos, rot);
        rot *= step;
        return rot;
    }
}
