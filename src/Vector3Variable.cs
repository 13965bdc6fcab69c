/*
 * Base asset exposing a Vector3 that subclasses compose or compute.
 */
using UnityEngine;

public abstract class Vector3Variable : ScriptableObject
{
    public abstract Vector3 Value { get; }
}
