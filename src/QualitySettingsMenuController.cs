/*
 * Keeps one quality toggle on at a time, starting from GraphicsManager's active preset, and
 * reports each button choice through EventOnQualityChanged.
 */
using System;
using UnityEngine;

public class QualitySettingsMenuController : View<QualitySettingsMenuController>
{
    [Header("Toggles")]
    [SerializeField] ToggleButton[] toggles;
    int activeToggle = -1;
    public event Action<int> EventOnQualityChanged;

    int ActiveToggle
    {
        set
        {
            // Repeated picks are skipped; -1 means no toggle was on yet, so nothing is switched
            // off the first time.
            if (activeToggle != value)
            {
                if (activeToggle != -1)
                    toggles[activeToggle].IsOn = false;
                toggles[value].IsOn = true;
                activeToggle = value;
            }
        }
    }

    protected override void Initialize()
    {
        ActiveToggle = GraphicsManager.Instance.ActivePreset;
    }

    public void HandleButton(int level)
    {
        ActiveToggle = level;
        EventOnQualityChanged?.Invoke(level);
    }
}
