using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Times jumps the way a player would: watches the ring above and clicks when the ball's path goes
/// through an opening and comes down on its solid part (or, for a death, into its solid part).
/// Measured in the scene: after the click frame the ball overlaps the ring above in frames 6 to 11
/// and lands on it in frame 35; ring positions (1 - CurrentPos) fall by jumpSpeed a second
/// meanwhile.
/// </summary>
public static class Player
{
    const int PassFrom = 5, PassTo = 12, Land = 35;
    const float Margin = 0.012f;

    /// <summary>
    /// Waits until a click now passes the ring above (through the opening `through` if given) and
    /// comes down on its solid part (over an opening if `onSolid` is false, anywhere if null);
    /// clicks `button` and waits for the outcome. True when the ball landed on the ring above and it
    /// became the current one.
    /// </summary>
    public static bool Jump(this GameScene scene, Gap through = null, bool? onSolid = true, int button = 0)
    {
        var helix = Helix.Instance;
        int index = helix.CurrentIndex;
        // Over an opening the ball lands clear of its edges, so it falls through without touching the ring.
        Found(scene.WaitFor(() => Path(scene, BallHalf(), k => Open(scene, k, through),
            onSolid == null ? null : k => Open(scene, k, null) != onSolid, onSolid == true ? 2 * Margin : BallHalf() + 2 * Margin), 150));
        scene.Do("click " + button);
        var ball = scene.Get<BallMovement>();
        scene.WaitFor(() => helix.CurrentIndex != index || !ball.IsInteractable, 90);
        scene.Wait(2);
        return helix.CurrentIndex == index + 1 && ball.IsInteractable;
    }

    /// <summary>Clicks `button` when the ball would meet the ring above's solid part, and lets it hit.</summary>
    public static void HitRing(this GameScene scene, int button = 0)
    {
        Found(scene.WaitFor(() => Path(scene, Margin, k => !Open(scene, k, null), null, 0), 150));
        scene.Do("click " + button);
        scene.Wait(PassTo + 1);
    }

    /// <summary>Runs frames until the condition holds (at most `frames`); whether it does.</summary>
    public static bool WaitFor(this GameScene scene, Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++) scene.Wait(1);
        return done();
    }

    static void Found(bool found)
    {
        if (!found) throw new InvalidOperationException("no such jump within 150 frames");
    }

    /// <summary>
    /// Whether, for a click in the next frame, pass(ring position, time) holds within ±passWidth of
    /// the ball's centre while it crosses the ring above, and land(...) within ±landWidth of where
    /// it lands.
    /// </summary>
    static bool Path(GameScene scene, float passWidth, Func<(float p, float t), bool> pass, Func<(float p, float t), bool> land, float landWidth)
    {
        var ball = scene.Get<BallMovement>();
        if (Helix.Instance.Next == null) return false;
        float dt = GameScene.FrameTime, jump = Field<float>(ball, "jumpSpeed") * dt;
        float p = 1 - ball.CurrentPos - Field<float>(ball, "groundSpeed") * dt, t = Time.time + dt;
        for (int k = PassFrom; k <= PassTo; k++)
            for (int s = -1; s <= 1; s++)
                if (!pass((Mathf.Repeat(p - k * jump + s * passWidth, 1), t + k * dt))) return false;
        if (land != null)
            for (int s = -1; s <= 1; s++)
                if (!land((Mathf.Repeat(p - Land * jump + s * landWidth, 1), t + Land * dt))) return false;
        return true;
    }

    /// <summary>
    /// Whether the ring above is open at (position, time) — within `only` if given. Animated
    /// openings are predicted from their speed and phase.
    /// </summary>
    static bool Open(GameScene scene, (float p, float t) at, Gap only)
    {
        var helix = Helix.Instance;
        scene.Rings.TryGetValue(helix.CurrentIndex + 1, out var gaps);
        foreach (var info in gaps ?? new GapInfo[0])
        {
            var gap = info.Gap;
            if (!gap.IsOnGap(at.p, 0)) continue;
            if (only != null && gap != only) return false;
            float free = gap.HalfFreeLength;
            if (gap is AnimatedGap && Field<bool>(gap, "isActive"))
            {
                float x = Mathf.PingPong(at.t * Field<float>(gap, "speed") + Field<float>(gap, "offset"), 1) % 1f;
                free = Field<float>(gap, "length") / 2 * (1 - Helper.Smoothstep01(x));
            }
            return Mathf.Abs(at.p - gap.Center) < free;
        }
        return only == null && !helix.Next.IsOnCylinder(at.p);
    }

    /// <summary>The ball's half width in ring positions, and a margin.</summary>
    static float BallHalf()
    {
        var ball = UnityEngine.Object.FindObjectOfType<BallMovement>();
        return ball.transform.localScale.x / 2 / Helper.Circumference(ball.Radius * Helix.Instance.Current.Scale.z / 2) + Margin;
    }

    static T Field<T>(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }
}
