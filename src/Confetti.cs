/*
 * Places a ring of confetti emitters around the top cylinder and fires them one by one when the
 * last cylinder is reached. PutParticles creates count instances on first use and spaces them
 * evenly around the cylinder. OnLevelPassed arms the sequence, which Update plays one emitter per
 * delay, wrapping the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Confetti : Singleton<Confetti>
{
    [Header("References")]
    [SerializeField]
    private TransformParticles particlePrefab = default;

    [Header("Settings")]
    [SerializeField]
    private int count = 4;
    [SerializeField]
    private float delay = 0.5f;

    [Header("Audio")]
    [SerializeField]
    private AudioClip shotSound = default;

    private List<TransformParticles> instances;

    private int activeCount;
    private int nextIndex;

    private float timer;

    protected override void Awake()
    {
        base.Awake();

        Helix.Instance.EventOnBuiltTopCylinder += PutParticles;
        Helix.Instance.EventOnLastCylinder += OnLevelPassed;
    }

    private void Update()
    {
        if (activeCount > 0 && Time.time > timer)
        {
            instances[nextIndex].Particles.Play();
            timer = Time.time + delay;
            activeCount--;
            nextIndex = (nextIndex + 1) % count;
            AudioManger.Instance.Play(shotSound);
        }
    }

    private void OnLevelPassed()
    {
        activeCount = count;
        // Starts from the emitter at or past the ball's fractional position in the turn. For
        // example, CurrentPos 2.6 with count 4 gives ceil(2.4) = 3.
        nextIndex = Mathf.CeilToInt(Ball.Instance.BallMovement.CurrentPos % 1f * count) % count;
    }

    private void PutParticles(Cylinder cylinder)
    {
        if(instances == null)
        {
            Initialize();
        }

        // 360 / count is integer division, for example 90 degrees for count 4.
        Quaternion rot = Quaternion.Euler(0, 360 / count, 0);
        // The offset is half the cylinder's y and z scale with x zeroed, and it is rotated about Y
        // after each emitter is placed.
        Vector3 offset = cylinder.transform.localScale / 2;
        offset.x = 0;
        Vector3 pivot = cylinder.transform.position;
        for (int i = 0; i < count; i++)
        {
            instances[i].transform.position = pivot + offset;
            offset = rot * offset;
        }
    }

    private void Initialize()
    {
        instances = new List<TransformParticles>(count);
        for(int i = 0; i < count; i++)
        {
            instances.Add(Instantiate(particlePrefab));
        }
    }
}
