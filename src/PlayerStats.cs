/*
 * Counts finished games in PlayerPrefs, remembers whether the last game was won, and records the
 * time of the first run. A game over or reaching the last cylinder each adds one played game. The
 * first run date is saved once, guarded by a saved flag, and is loaded on its first read.
 */
using System;
using UnityEngine;

public class PlayerStats : Singleton<PlayerStats>
{
    /// <summary>
    /// Caches the loaded date so Saver.Load runs at most once per instance; setting the date does
    /// not refresh this cache.
    /// </summary>
    bool wasFirstRunDateLoaded;
    DateTime firstRunDate;

    public const string gamesPlayedMemID = "gPMID";
    public const string gamesWonPlayerMemID = "gWPMID";
    public const string FIRST_RUN_DATE = "fRD";

    public int GamesPlayed
    {
        get => PlayerPrefs.GetInt(gamesPlayedMemID, 0);
        private set => PlayerPrefs.SetInt(gamesPlayedMemID, value);
    }

    public DateTime FirstRunDate
    {
        get
        {
            if (!wasFirstRunDateLoaded)
            {
                firstRunDate = Saver.Load<DateTime>(FIRST_RUN_DATE);
                wasFirstRunDateLoaded = true;
            }
            return firstRunDate;
        }

        set
        {
            Saver.Save(FIRST_RUN_DATE, value);
        }
    }

    bool WasFirstRunDateSaved
    {
        get => PlayerPrefs.GetInt(FIRST_RUN_DATE, 0) == 1;
        set => PlayerPrefs.SetInt(FIRST_RUN_DATE, value ? 1 : 0);
    }

    public bool WonLastGame { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Ball.Instance.BallMovement.EventOnGameOver += () =>
        {
            GamesPlayed++;
            WonLastGame = false;
        };
        Helix.Instance.EventOnLastCylinder += () =>
        {
            GamesPlayed++;
            WonLastGame = true;
        };
        if (!WasFirstRunDateSaved)
        {
            FirstRunDate = DateTime.Now;
            WasFirstRunDateSaved = true;
        }
    }

}
