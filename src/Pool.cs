/*
 * Object pools of several kinds. Pool<T> queues free instances and creates new ones when empty.
 * MonoBehaviourBatchPool hands out prefab instances in list order per batch and must be used as
 * StartBatch, Get calls, then EndBatch. MonoBehaviourPool is a free queue that can toggle
 * activation on get and put. ParticlesPool reuses particle instances in turn and adds more when
 * the next one is still playing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Pool<T> where T : new()
{
    private Queue<T> free = new Queue<T>();

    public virtual T Get()
    {
        if(free.Count > 0)
        {
            return free.Dequeue();
        }

        return new T();
    }

    public void Put(T instance)
    {
        // No check for duplicates: putting the same instance twice lets two later Get calls return
        // it.
        free.Enqueue(instance);
    }
}

public class MonoBehaviourBatchPool<T> where T : MonoBehaviour, IPoolable
{
    List<T> instances = new List<T>();

    T prefab;
    /// <summary>
    /// Number of instances handed out in the current batch, also used as the next index Get
    /// returns.
    /// </summary>
    int lastActive;

    System.Action<T> onInstantiate;

    public int ActiveCount => lastActive;

    public MonoBehaviourBatchPool(T prefab, int startCount, System.Action<T> onInstantiate = null)
    {
        this.onInstantiate = onInstantiate;
        this.prefab = prefab;
        for (int i = 0; i < startCount; i++)
        {
            instances.Add(Instantiate());
        }
    }

    private T Instantiate()
    {
        var instance = GameObject.Instantiate(prefab);
        onInstantiate?.Invoke(instance);
        return instance;
    }

    public void StartBatch()
    {
        // Calls OnPool only on the instances used in the previous batch.
        for (int i = 0; i < lastActive && i < instances.Count; i++)
        {
            instances[i].OnPool();
        }

        lastActive = 0;
    }

    public void EndBatch()
    {
        // Hides every instance not handed out in this batch, e.g. 10 instances with 7 used hides 7
        // to 9.
        for(int i = lastActive; i < instances.Count; i++)
        {
            instances[i].gameObject.SetActive(false);
        }
    }

    public T Get()
    {
        T result = null;
        if (lastActive < instances.Count)
        {
            result = instances[lastActive];

            // A reused instance is switched on if a previous EndBatch or outside code hid it.
            if (result.gameObject.activeSelf != true)
            {
                result.gameObject.SetActive(true);
            }
        }
        else
        {
            instances.Add(Instantiate());
            result = instances[lastActive];
            result.gameObject.SetActive(true);
        }
        lastActive++;
        return result;
    }

    /// <summary>
    /// Indexes all instances regardless of batch, so indices past the current batch return hidden
    /// leftovers.
    /// </summary>
    public T Get(int i)
    {
        return instances[i];
    }
}

public class MonoBehaviourPool<T> where T : MonoBehaviour
{
    private Queue<T> free = new Queue<T>();
    private T prefab;
    private bool doControllLifeCycle;

    public MonoBehaviourPool(T prefab, int startCount, bool doControllLifeCycle)
    {
        this.prefab = prefab;
        this.doControllLifeCycle = doControllLifeCycle;

        for(int i = 0; i < startCount; i++)
        {
            // Start instances are not deactivated here, even with doControllLifeCycle set.
            free.Enqueue(UnityEngine.Object.Instantiate(prefab));
        }
    }

    public T Get()
    {
        if (free.Count > 0)
        {
            var instance = free.Dequeue();

            if (doControllLifeCycle) instance.gameObject.SetActive(true);
            return instance;
        }

        var instanceNew = UnityEngine.Object.Instantiate(prefab);

        if (doControllLifeCycle)
        {
            if (!instanceNew.gameObject.activeSelf) instanceNew.gameObject.SetActive(true);
        }

        return instanceNew;
    }

    public void Put(T instance)
    {
        if (doControllLifeCycle) instance.gameObject.SetActive(false);
        free.Enqueue(instance);
    }
}

public class ParticlesPool
{
    private List<TransformParticles> list;
    private TransformParticles prefab;

    private int next = 0;

    public ParticlesPool(TransformParticles prefab, int startCount)
    {
        list = new List<TransformParticles>(startCount);
        this.prefab = prefab;
        for (int i = 0; i < startCount; i++)
        {
            list.Add(UnityEngine.Object.Instantiate(prefab));
        }
    }

    public TransformParticles Get()
    {
        TransformParticles result;

        // The list must hold at least one instance, since index 0 is read and next wraps modulo
        // the count.
        if (!list[next].Particles.isPlaying)
        {
            result = list[next];
            next = (next + 1) % list.Count;
        }
        else
        {
            // When the next one is still playing, a new instance is appended and next stays put,
            // so the busy one is checked again next call.
            result = UnityEngine.Object.Instantiate(prefab);
            list.Add(result);
        }

        return result;
    }
}
