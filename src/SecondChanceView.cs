/*
 * Intercepts the ball's game over: if the rubies cover the price, it shows this offer; otherwise
 * it passes the game over on at once. Yes spends the price and raises EventOnSecondChanceYes,
 * while No raises EventOnGameOver.
 */
using System;
using UnityEngine;

public class SecondChanceView : Singleton<SecondChanceView>
{
    [SerializeField] private int secondChancePrice;
    public event Action EventOnSecondChanceYes, EventOnGameOver;

    /// <summary>
    /// With a price of 5, exactly 5 rubies is enough.
    /// </summary>
    public bool CanBeShown => secondChancePrice <= Singleton<GameUIController>.Instance.RubyCount;

    protected override void Awake()
    {
        base.Awake();
        Singleton<Ball>.Instance.BallMovement.EventOnGameOver += OnGameOver;
        Disable();
    }

    private void OnGameOver()
    {
        if (CanBeShown)
        {
            gameObject.SetActive(true);
            return;
        }

        EventOnGameOver?.Invoke();
    }

    public void OnBtnYes()
    {
        // The price is deducted before the event fires, so listeners see the reduced count.
        Singleton<GameUIController>.Instance.RubyCount -= secondChancePrice;
        Disable();

        EventOnSecondChanceYes?.Invoke();
    }

    public void OnBtnNo()
    {
        EventOnGameOver?.Invoke();
        Disable();
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }
}
