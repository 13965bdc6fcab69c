/*
 * Base for objects with a settable colour: Start runs the subclass's one-time setup if it has not
 * yet run and, when paintOnStart is set, applies the serialized colour.
 */
using UnityEngine;

public abstract class Paintable : MonoBehaviour
{
    [SerializeField] protected Color32 color;
    [SerializeField] protected bool paintOnStart = false;
    protected bool isInitialized;

    public abstract Color32 Color { get; set; }

    protected void Start()
    {
        if (!isInitialized)
        {
            Initialize();
            isInitialized = true;
        }
        if (paintOnStart)
        {
            Color = color;
        }
    }
    protected abstract void Initialize();

}
