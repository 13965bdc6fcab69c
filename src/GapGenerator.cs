/*
 * Describes a gap edge as seven vertex indices and a gap placement as fractions of a turn, and
 * GapGenerator builds the gaps for the current level. Generate derives gap width, count and
 * spacing from the level mixed with randomness. It spaces the gaps evenly, jitters each one's
 * width and position in whole steps inside the free room around it, and then pairs each with a
 * pooled static Gap or AnimatedGap. ReturnGaps hands every gap and GapInfo back to the pools that
 * Generate draws from.
 */
using System.Linq;
using System;
using UnityEngine;

using Random = UnityEngine.Random;

[Serializable]
public struct Quad
{
    public const int length = 7;

    public int lbb;
    public int ltt;
    public int lttt;

    public int lb;
    public int lt;

    public int cb;
    public int ct;

    /// <summary>
    /// Indices 0–6 map to lb, lt, cb, ct, lbb, ltt and lttt. Any other index reads -1 and writes
    /// nothing.
    /// </summary>
    public int this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return lb;
                case 1: return lt;
                case 2: return cb;
                case 3: return ct;
                case 4: return lbb;
                case 5: return ltt;
                case 6: return lttt;
            }
            return -1;
        }
        set
        {
            switch (index)
            {
                case 0: lb = value; break;
                case 1: lt = value; break;
                case 2: cb = value; break;
                case 3: ct = value; break;
                case 4: lbb = value; break;
                case 5: ltt = value; break;
                case 6: lttt = value; break;
            }
        }
    }

    public Quad(int lbb, int ltt, int lttt, int lb, int lt, int cb, int ct)
    {
        this.lbb = lbb;
        this.ltt = ltt;
        this.lttt = lttt;
        this.lb = lb;
        this.lt = lt;
        this.cb = cb;
        this.ct = ct;
    }

    /// <summary>
    /// Works on a copy, since Quad is a struct; entries of 0 or 1 are left unchanged and the others
    /// are shifted by range.
    /// </summary>
    public static Quad MoveQuad(Quad q, int range)
    {
        for (int i = 0; i < length; i++)
        {
            if (q[i] > 1)
            {
                q[i] += range;
            }
        }
        return q;
    }

    public bool InRange(int index)
    {
        return lb >= index;
    }
}

/// <summary>
/// Position and circumference are fractions of a full turn. GetStart truncates, so 32 segments at
/// 0.3 start at segment 9.
/// </summary>
[Serializable]
public struct GapSpawnInfo
{
    [Range(1, 0)]
    [SerializeField]
    public float position;
    [Range(1, 0)]
    [SerializeField]
    public float circumference;

    public GapSpawnInfo(float p, float c)
    {
        position = p;
        circumference = c;
    }

    public int GetStart(int segments)
    {
        return (int)(segments * position);
    }
}

public class GapGenerator : Singleton<GapGenerator>
{
    [SerializeField] private float minStaticGapLength = .25f, minAnimatedGapLength = .35f;
    [SerializeField] private float maxStaticGapLength = .4f, maxAnimatedGapLength = .5f;

    [Header("Difficulty control")]
    [Range(0, 1)]
    [SerializeField] private float minLengthRandom = .5f;
    [SerializeField] private int minLengthMaxLevel = 10;

    [Range(0, 1)]
    [SerializeField] private float animatedCountRandomness = .5f;
    [SerializeField] private int animatedMaxLevel = 10;

    [Header("Spacing")]
    [Range(0, 1)]
    [SerializeField] private float spacingRandomness = .5f;
    [SerializeField] private int maxSpacingLevel = 10;
    [SerializeField] private int maxSpacing = 6;

    [Header("Count")]
    [SerializeField] private int maxCountLevel = 10;
    [SerializeField]
    private int minCount = 2;
    [SerializeField]
    private int maxCount = 4;
    [Range(0, 1)]
    [SerializeField] private float countRandomness = .15f;
    [Header("Settings")]
    [SerializeField] private int difficultyStep;

    [Header("Animation")]
    [SerializeField]
    private float minAnimationSpeed = .5f;
    [SerializeField]
    private float maxAnimationSpeed = 2f;

    private Pool<GapInfo> gapInfoPool = new Pool<GapInfo>();
    private Pool<Gap> gapPool = new Pool<Gap>();
    private Pool<AnimatedGap> animatedGapPool = new Pool<AnimatedGap>();

    /// <summary>
    /// step is one mesh segment as a fraction of a turn. Each difficulty value lerps level progress
    /// (level over its max level, clamped to 0–1) toward a random value by its randomness weight,
    /// so higher levels push toward narrower gaps, more gaps and more animation.
    /// </summary>
    public GapInfo[] Generate(float step)
    {
        int level = Game.Instance.Level;
        // Whole steps held back from each gap's room to shift. Higher levels lower it, which
        // allows larger shifts.
        int randomSpacing = Mathf.RoundToInt(Mathf.Lerp(1 - Mathf.Clamp01(level / (float)maxSpacingLevel), Random.value,
            spacingRandomness) * maxSpacing);
        // Narrowest width a gap may shrink to: a lerp from max to min static length, passed
        // through Helper.ClosestFloat with step, plus one step.
        float staticGap = Helper.ClosestFloat(
            Mathf.Lerp(maxStaticGapLength, minStaticGapLength,
            Mathf.Lerp(Mathf.Clamp01((float)level / minLengthMaxLevel), Random.value, minLengthRandom)),
            step) + step;
        // Number of gaps of that width that fit in a turn, capped at maxCount. Width 0.3 gives 3,
        // and count then runs from 2 to 3, reaching 3 only at full progress because of truncation.
        int aviableForCount = Mathf.Min(maxCount, (int)(1 / staticGap));
        int count = (int)Mathf.Lerp(Mathf.Min(minCount, aviableForCount), aviableForCount, 
            Mathf.Lerp(Mathf.Clamp01(level / (float)maxCountLevel), Random.value, countRandomness));
        GapInfo[] result = new GapInfo[count];
        // Widest slot allowed per gap, clamped between the static width less a step and the
        // animated max plus a step.
        float maxPos = Mathf.Clamp(1f / count, staticGap - step, Helper.ClosestFloat(maxAnimatedGapLength, step) + step);
        for (int i = 0; i < count; i++)
        {
            result[i] = gapInfoPool.Get();
            GapSpawnInfo gapSpawnInfo = new GapSpawnInfo()
            {
                position = i * (maxPos + (1 - maxPos * count) / count),
                circumference = maxPos - step
            };
            result[i].gapSpawnInfo = gapSpawnInfo;
        }
        const int BUFFER_RADIUS = 1;
        int randomIndex = Random.Range(0, count);
        int animatedIndex = -1;
        int rStart = Random.Range(0, count);
        // Runs count + 1 times from a random start, so the first gap visited is adjusted twice.
        // Each pass counts the free whole steps before and after the gap, less BUFFER_RADIUS and
        // randomSpacing. It then resizes the gap between staticGap - step and the room after it,
        // and shifts it within that room. The last gap ends its room at 1.
        for (int i = 0; i <= count; i++)
        {
            int index = (i + rStart) % count;
            GapInfo gi = result[index];
            GapSpawnInfo info = gi.gapSpawnInfo;
            GapSpawnInfo prevInfo = result[Helper.Mod(index - 1, count)].gapSpawnInfo;
            float gapSpawnInfoPrevEnd = prevInfo.position + prevInfo.circumference;
            int prevRandomStep = Mathf.Max(0, (int)((info.position - gapSpawnInfoPrevEnd) / step) - BUFFER_RADIUS);
            prevRandomStep = Mathf.Max(0, prevRandomStep - randomSpacing);
            GapSpawnInfo nextInfo = result[(index + 1) % count].gapSpawnInfo;
            float gapSpawnInfoNextStart = index == count - 1 ? 1 : nextInfo.position;
            float infoEnd = info.position + info.circumference;
            int nextRandomStep = Mathf.Max(0, (int)((gapSpawnInfoNextStart - infoEnd) / step) - BUFFER_RADIUS);
            nextRandomStep = Mathf.Max(0, nextRandomStep - randomSpacing);
            int maxDecreaseStep = (int)((staticGap - step - info.circumference) / step);
            int maxIncreaseStep = Mathf.Min(nextRandomStep, (int)((maxPos - step - info.circumference) / step));
            int randomCircumferenceStep = Random.Range(maxDecreaseStep, maxIncreaseStep + 1);
            nextRandomStep -= randomCircumferenceStep;

            info.circumference += step * randomCircumferenceStep;
            info.position += Random.Range(-prevRandomStep, nextRandomStep) * step;
            gi.gapSpawnInfo = info;

            // A gap narrower than minAnimatedGapLength records its index and, half the time, also
            // claims animatedIndex; if none claims it, the last such index or the initial random
            // one is used.
            if (info.circumference < minAnimatedGapLength)
            {
                randomIndex = index;
                if (Random.value < .5f)
                {
                    animatedIndex = index;
                }
            }
        }
        if (animatedIndex == -1)
        {
            animatedIndex = randomIndex;
        }
        int animationType = Random.Range(0, 2);
        float animationSpeed = Random.Range(minAnimationSpeed, maxAnimationSpeed);
        for (int i = 0; i < count; i++)
        {
            GapInfo gi = result[i];
            float extraRand = Random.value;
            float maxAnimation = Mathf.Lerp(Mathf.Clamp01((float)level / animatedMaxLevel), Random.value,
                animatedCountRandomness);
            // The gap at animatedIndex is always static, so at least one static gap exists. Narrow
            // gaps are static too, and each of the rest is animated when extraRand is at most
            // maxAnimation, which rises with level.
            if (i == animatedIndex || gi.gapSpawnInfo.circumference < minAnimatedGapLength || extraRand > maxAnimation)
            {
                Gap gap = gapPool.Get();
                gi.PutStaticGap(gap, gapPool);
            }
            else
            {
                AnimatedGap animGap = animatedGapPool.Get();
                gi.PutAnimatedGap(animGap, animatedGapPool);

                AnimationMode mode = AnimationMode.PingPong;
                // animationType is drawn once per call. Type 0 gives every animated gap the same
                // speed and an integer 0 or 1 as its second argument; type 1 draws a speed and a
                // float in 0–1 for each gap.
                switch (animationType)
                {
                    case 0:
                        animGap.SetUp(animationSpeed, Random.Range(0, 2), mode);
                        break;
                    case 1:
                        animGap.SetUp(Random.Range(minAnimationSpeed, maxAnimationSpeed), Random.Range(0f, 1f), mode);
                        break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Each GapInfo first returns its gap to the pool it came from, then goes back to gapInfoPool.
    /// </summary>
    public void ReturnGaps(GapInfo[] gapInfo)
    {
        foreach (GapInfo gi in gapInfo)
        {
            gi.PoolGap();
            gapInfoPool.Put(gi);
        }
    }
}
