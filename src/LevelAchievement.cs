/*
 * Met once Game.Instance.Level reaches treshold; the info shows the goal and progress, so treshold
 * 10 at level 4 reads 4/10.
 */
using UnityEngine;

[CreateAssetMenu(fileName = nameof(Achievement), menuName = "BallStoreItems/" + nameof(AchieveStoreItem) + "/" + nameof(LevelAchievement))]
public class LevelAchievement : Achievement
{
    public override bool IsUnlocked => Game.Instance.Level >= treshold;

    public override string Info => string.Format("COMPLETE {0} LEVELS\n{1}/{0}", treshold, Game.Instance.Level);
}
