/*
 * Keeps the current level number: it is read lazily from an inspector override or PlayerPrefs,
 * saved on each change, announced through EventOnLevelChanged, and raised by one whenever
 * RubyManager reports that all items were just collected.
 */
using UnityEngine;

using System;

public class Game : Singleton<Game>
{
    [SerializeField] private int desiredLevel;

    public const string idLevel = "Level";

    private int level = -1;

    public int Level
    {
        get
        {
            if (level == -1)
            {
                // The first read goes through the setter, so the resolved value is written to
                // PlayerPrefs and the event fires once. Any desiredLevel other than -1 wins over
                // the saved value, and the saved value defaults to 1.
                Level = (desiredLevel != -1) ? desiredLevel : PlayerPrefs.GetInt(idLevel, 1);
            }
            return level;
        }
        set
        {
            if (level != value)
            {
                PlayerPrefs.SetInt(idLevel, value);
                level = value;
                if (EventOnLevelChanged != null)
                    EventOnLevelChanged(value);
            }
        }
    }

    public event Action<int> EventOnLevelChanged;

    protected override void Awake()
    {
        base.Awake();
        RubyManager.Instance.EventOnAllItemsJustCollected += () => { Level++; };
    }
}
