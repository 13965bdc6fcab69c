using UnityEngine;

/// <summary>
/// Each read of Value draws a new float between value and secondValue.
/// </summary>
[CreateAssetMenu(fileName = "RandomFloat", menuName = "Float/RandomFloat")]
public class RandomFloatVariable : FloatVariable
{
    [SerializeField] protected float secondValue;

    public override float Value => Random.Range(value, secondValue);
}
