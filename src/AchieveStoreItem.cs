/*
 * A store ball that counts as unlocked once its linked achievement is met or it was unlocked
 * directly; a click while locked shows the achievement's progress text.
 */
using UnityEngine;

[CreateAssetMenu(fileName = nameof(AchieveStoreItem), menuName = "BallStoreItems/" + nameof(AchieveStoreItem))]
public class AchieveStoreItem : BallStoreItem
{
    [SerializeField] Achievement achievement;

    public override bool IsUnlocked => achievement.IsUnlocked || base.IsUnlocked;

    public override void HandleLockedClick(BallStoreManager store) => store.SetUpAchieveableInfo(achievement.Info);

}
