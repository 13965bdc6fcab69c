/*
 * Base unlock condition; each subclass tests progress against treshold and reports that progress
 * as text.
 */
using UnityEngine;

public abstract class Achievement : ScriptableObject
{
    [SerializeField] protected int treshold;

    public abstract bool IsUnlocked { get; }
    public abstract string Info { get; }
}
