/*
 * Gives each derived type a single static Instance, found lazily in the scene on first access. An
 * Awake on any other object of that type destroys that object's whole GameObject.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T instance = null;

    public static T Instance
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        // Instance may already have been found through FindObjectOfType, so this only assigns when
        // no object of the type exists.
        if(Instance == null)
        {
            instance = (T)this;
        }
        else if(instance != this)
        {
            Destroy(this.gameObject);
        }
    }
}
