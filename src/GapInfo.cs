/*
 * Pairs one GapSpawnInfo with the Gap built for it and remembers whether that gap is static or
 * animated and which pool it came from, so PoolGap can return it there.
 */
using UnityEngine;
using System;

[Serializable]
public class GapInfo
{
    private Gap staticGap;
    private AnimatedGap animatedGap;

    private Pool<Gap> staticPool;
    private Pool<AnimatedGap> animatedGapPool;

    public Gap Gap { get; private set; }
    public bool IsAnimated { get { return animatedGap != null; } }

    public GapSpawnInfo gapSpawnInfo;

    /// <summary>
    /// Each Put clears the other kind's gap and pool, so only one pair is set and IsAnimated
    /// reflects the latest Put.
    /// </summary>
    public void PutAnimatedGap(AnimatedGap gap, Pool<AnimatedGap> pool)
    {
        Gap = animatedGap = gap;
        animatedGapPool = pool;
        staticGap = null;
        staticPool = null;
    }

    public void PutStaticGap(Gap gap, Pool<Gap> pool)
    {
        Gap = staticGap = gap;
        staticPool = pool;
        animatedGap = null;
        animatedGapPool = null;
    }

    /// <summary>
    /// Does nothing before any Put. Fields are not cleared, so the next Put overwrites them.
    /// </summary>
    public void PoolGap()
    {
        if (staticPool != null)
        {
            staticGap.OnPool();
            staticPool.Put(staticGap);
        }
        else if (animatedGapPool != null)
        {
            animatedGap.OnPool();
            animatedGapPool.Put(animatedGap);
        }
    }
}
