/*
 * A collectible whose collection also plays the destroyer manager's collect particles at its
 * position.
 */
using UnityEngine;

public class Destroyer : Item
{
    public override void OnCollect()
    {
        base.OnCollect();
        Singleton<DestroyerManager>.Instance.PlayItemDestroyParticles(transform.position);
    }
}
