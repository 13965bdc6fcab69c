/*
 * Met once the whole days since the first run reach treshold; TimeSpan.Days truncates, so 6 days
 * 23 hours counts as 6 toward a treshold of 7.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = nameof(Achievement), menuName = "BallStoreItems/" + nameof(AchieveStoreItem) + "/" + nameof(TimeAchievement))]
public class TimeAchievement : Achievement
{
    public override bool IsUnlocked => (DateTime.Now - PlayerStats.Instance.FirstRunDate).Days >= treshold;
    public override string Info => string.Format("PLAY THE GAME FOR {0} DAYS\n{1}/{0}", treshold, (DateTime.Now - PlayerStats.Instance.FirstRunDate).Days);
}
