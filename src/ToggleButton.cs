using UnityEngine;

/// <summary>
/// A toggle of a menu; its marker shows whether it is on.
/// </summary>
public class ToggleButton : MonoBehaviour
{
    [SerializeField] GameObject on;

    public bool IsOn
    {
        get => on.activeSelf;
        set => on.SetActive(value);
    }
}
