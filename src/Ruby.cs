/*
 * A collectible whose collection also plays the ruby manager's collect particles at its position.
 */
using UnityEngine;

public class Ruby : Item
{
    public override void OnCollect()
    {
        base.OnCollect();
        Singleton<RubyManager>.Instance.PlayItemDestroyParticles(transform.position);
    }
}
