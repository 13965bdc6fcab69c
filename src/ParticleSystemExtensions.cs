/*
 * Sets the start colour through the main module struct, which in Unity writes through to the
 * particle system.
 */
using UnityEngine;

public static class ParticleSystemExtensions
{
    public static void SetStartColor(this ParticleSystem particles, ParticleSystem.MinMaxGradient gradient)
    {
        var main = particles.main;
        main.startColor = gradient;
    }
}
