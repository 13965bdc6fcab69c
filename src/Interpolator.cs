/*
 * Steps a value from one endpoint to another with a caller-supplied blend function, where
 * subclasses reshape the progress curve. A fresh instance starts with percent 2, so it reads as
 * finished until Reuse or Reset sets progress. Interpolate adds a step and evaluates through the
 * eased Percent. GetValue uses the raw percent given.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Interpolator<T> where T : new()
{
    protected T from;
    protected T to;

    public T From => from;
    public T To => to;

    public virtual float Percent
    {
        get
        {
            return percent;
        }
    }


    public T GetValue (float percent)
    {
        return interpolate(from, to, percent);
    }

    public bool IsInterpolated
    {
        get { return Percent >= 1f; }
        // Any assignment marks it finished by setting percent to 2, regardless of the value
        // assigned.
        set { percent = 2f; }
    }

    protected Func<T, T, float, T> interpolate;
    protected float percent = 2f;

    public Interpolator(T from, T to, Func<T, T, float, T> interpolate)
    {
        this.from = from;
        this.to = to;
        this.interpolate = interpolate;
    }

    public Interpolator(Func<T, T, float, T> interpolate)
    {
        this.interpolate = interpolate;
    }

    public void Reuse(T from, T to, float percent = 0f)
    {
        this.from = from;
        this.to = to;
        this.percent = percent;
    }

    public virtual T Interpolate(float step)
    {
        // The base class does not clamp, so the blend function receives values past 1 unless a
        // subclass clamps.
        percent += step;
        return interpolate(from, to, Percent);
    }

    public void Reset()
    {
        percent = 0f;
    }
}

public class SmoothInterpolator<T> : Interpolator<T> where T : new()
{
    public SmoothInterpolator(Func<T, T, float, T> interpolate) : base(interpolate) { }
    public SmoothInterpolator(T from, T to, Func<T, T, float, T> interpolate) : base(from, to, interpolate) { }

    public override float Percent
    {
        get
        {
            // Mathf.SmoothStep clamps, so the eased value stays in [0, 1] even though percent
            // starts at 2.
            return Mathf.SmoothStep(0f, 1f, percent);
        }
    }
}

public class SmoothStartInterpolator<T> : SmoothInterpolator<T> where T : new()
{
    public SmoothStartInterpolator(Func<T, T, float, T> interpolate) : base(interpolate) { }
    public SmoothStartInterpolator(T from, T to, Func<T, T, float, T> interpolate) : base(from, to, interpolate) { }

    //Smooth only on start
    public override float Percent
    {
        get
        {
            // Uses the first half of a smoothstep, stretched: percent 0.5 gives 0.25, then
            // 0.15625, then 0.3125; percent 1 gives 1.
            float val = percent * 0.5f;
            val = Mathf.SmoothStep(0, 1, val);
            val *= 2;
            return val;
        }
    }
}

public class SmoothFinishInterpolator<T> : SmoothInterpolator<T> where T : new()
{
    public SmoothFinishInterpolator(Func<T, T, float, T> interpolate) : base(interpolate) { }
    public SmoothFinishInterpolator(T from, T to, Func<T, T, float, T> interpolate) : base(from, to, interpolate) { }

    //Smooth only on finish
    public override float Percent
    {
        get
        {
            // Uses the second half of the smoothstep: percent 0.5 gives 0.75, then 0.84375, then
            // 0.6875; 0 and 1 map to 0 and 1.
            return (Helper.Smoothstep01(Mathf.Clamp01(percent * 0.5f + 0.5f)) - 0.5f) * 2f;
        }
    }
}
