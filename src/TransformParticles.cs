/*
 * Exposes a particle system assigned in the inspector so ParticlesPool can check whether it is
 * playing.
 */
using UnityEngine;

public class TransformParticles : MonoBehaviour
{
    [SerializeField] private ParticleSystem particles = null;
    public ParticleSystem Particles => particles;
}
