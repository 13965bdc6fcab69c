/*
 * Vector asset that uses one float asset for both x and z, with y fixed at 1, e.g. 2 gives (2, 1,
 * 2).
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SimetricVector3", menuName = "Vector3/SimetricVector3")]
public class SimetricVector : Vector3Variable
{
    [SerializeField] FloatVariable value;

    public override Vector3 Value
    {
        get
        {
            float v = value.Value;
            return new Vector3(v, 1, v);
        }
    }
}
