/*
 * Returns value or secondValue with even odds instead of picking from a range.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OneOfFloat", menuName = "Float/OneOfFloat")]
public class OneOfFloatVariable : RandomFloatVariable
{
    public override float Value => Random.value < 0.5f ? value : secondValue;
}
