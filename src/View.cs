using System;

/// <summary>
/// A screen opened over the game by its buttons; it starts hidden.
/// </summary>
public abstract class View<T> : Singleton<T> where T : View<T>
{
    public event Action EventOnViewOpened;
    public event Action EventOnViewClosed;

    protected override void Awake()
    {
        base.Awake();
        Initialize();
        gameObject.SetActive(false);
    }

    protected abstract void Initialize();

    protected virtual void OnOpened() { }

    public void Open()
    {
        gameObject.SetActive(true);
        OnOpened();
        EventOnViewOpened?.Invoke();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        EventOnViewClosed?.Invoke();
    }
}
