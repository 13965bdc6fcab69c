/*
 * Asset holding a float that subclasses may compute instead of returning the stored value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Float", menuName = "Float/Float")]
public class FloatVariable : ScriptableObject
{
    [SerializeField] protected float value;

    public virtual float Value => value;
}
