/*
 * Asset holding an int; the RandomInt subclass draws a fresh value on every read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Int", menuName = "Int/Int")]
public class IntVariable : ScriptableObject
{
    [SerializeField] protected int value;

    public virtual int Value => value;
}

[CreateAssetMenu(fileName = nameof(RandomInt), menuName = "Int/" + nameof(RandomInt))]
public class RandomInt : IntVariable
{
    [SerializeField] int maxValue;
    /// <summary>
    /// Int Random.Range excludes its maximum, hence the +1: value 1 and maxValue 3 give 1, 2 or 3.
    /// </summary>
    public override int Value => Random.Range(value, maxValue + 1);
}
