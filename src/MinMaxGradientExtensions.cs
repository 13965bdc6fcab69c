/*
 * Picks one of the two gradient end colours, never a blend, since the random value is rounded to 0
 * or 1.
 */
using UnityEngine;

public static class MinMaxGradientExtensions
{
    public static Color RandomBetweenTwoColors(this ParticleSystem.MinMaxGradient g)
    {
        return Color.Lerp(g.colorMin, g.colorMax, Mathf.Round(UnityEngine.Random.value));
    }
}
