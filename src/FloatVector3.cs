/*
 * Vector asset composed from three float assets, each re-read on every Value access.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Vector3", menuName = "Vector3/Vector3")]
public class FloatVector3 : Vector3Variable
{
    [SerializeField] FloatVariable x;
    [SerializeField] FloatVariable y;
    [SerializeField] FloatVariable z;

    public override Vector3 Value => new Vector3(x.Value, y.Value, z.Value);
}
