/*
 * Places destroyer items on gaps while the helix is built, spacing them at least power cylinders
 * apart and away from the top. It favours animated gaps more as the level rises. On collection it
 * raises EventOnDestroyerJustCollected with power, then plays the shared collect sound.
 */
using UnityEngine;

public class DestroyerManager : ItemManager<Destroyer, DestroyerManager>
{
    [Header("Settings")]
    [Range(0f, 1f)] [SerializeField] private float chance = 0.25f;
    [SerializeField] private int power = 4;
    [Range(0f, 1f)] [SerializeField] private float animatedGapRandom = 0.3f;
    [SerializeField] private int animatedGapLevel = 15;

    public event System.Action<int> EventOnDestroyerJustCollected;

    private int lastDestroyer;

    protected override void OnStartHelixBuilding()
    {
        base.OnStartHelixBuilding();
        // With power 4, lastDestroyer becomes -4, so the first eligible index is 1 and the bottom
        // cylinder 0 is skipped.
        lastDestroyer = -power;
    }

    protected override void OnBuiltNextCylinder(GapInfo[] gapInfo, int index)
    {
        // With power 4, last 3 and Height 12, index must be between 8 and 7, so no item fits; with
        // Height 20, 8 to 15 pass.
        if(index > lastDestroyer + power && index + power < Helix.Instance.Height && Random.value < chance && gapInfo != null)
        {
            // At level 15 or above the clamp gives 1, so the threshold is 0.7 + 0.3*random, and an
            // animated gap is usually requested.
            bool hasGap = Mathf.Lerp(Mathf.Clamp01((float)Game.Instance.Level / animatedGapLevel), Random.value, animatedGapRandom) >= Random.value;

            int animatedGapIndex = hasGap ? gapInfo.GetRandomByParameter(g => g.IsAnimated) : Random.Range(0, gapInfo.Length);

            // GetRandomByParameter returns -1 when no gap is animated, which skips placement
            // without moving lastDestroyer.
            if (animatedGapIndex != -1)
            {
                gapInfo[animatedGapIndex].Gap.SetItem(pool.Get(), spawnPosition);
                lastDestroyer = index;
            }
        }
    }

    protected override void OnItemCollected()
    {
        EventOnDestroyerJustCollected?.Invoke(power);
        base.OnItemCollected();
    }
}
