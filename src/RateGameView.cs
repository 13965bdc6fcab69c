/*
 * Asks for a rating on returning to the menu once enough games have been played. A yes stops the
 * asking for good and opens appLink; a no moves the next ask askIntervalAfterNo games past the
 * current count. With askOnlyAfterWin set, a prompt that falls due after a loss waits for a later
 * won game.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateGameView : MonoBehaviour
{
    enum State { NONE, YES, NO }

    [SerializeField] string appLink;
    [SerializeField] int askInterval = 7;
    [SerializeField] int askIntervalAfterNo = 15;
    [SerializeField] bool askOnlyAfterWin = false;
    bool showAfterNextVictory;

    public const string stateMemID = "rateAppStatus";
    public const string showAfterGameMemID = "sAGMID";

    State CurrentState
    {
        get => (State)PlayerPrefs.GetInt(stateMemID, (int)State.NONE);
        set => PlayerPrefs.SetInt(stateMemID, (int)value);
    }

    int ShowAfterGame
    {
        // Until a no is given, the first ask comes after askInterval games, e.g. 7.
        get => PlayerPrefs.GetInt(showAfterGameMemID, askInterval);
        set => PlayerPrefs.SetInt(showAfterGameMemID, value);
    }
    void Awake()
    {
        // When a yes was stored in an earlier session, DecideShow is never subscribed.
        if (CurrentState != State.YES)
        {
            InputHandler.Instance.EventOnGoToMenu += DecideShow;
        }
        gameObject.SetActive(false);
    }

    void DecideShow()
    {
        if (PlayerStats.Instance.GamesPlayed >= ShowAfterGame)
        {
            if (!PlayerStats.Instance.WonLastGame && askOnlyAfterWin)
            {
                // This flag is not saved, so a deferred prompt lasts only within the current
                // session.
                showAfterNextVictory = true;
                return;
            }
            gameObject.SetActive(true);
            showAfterNextVictory = false;
        }
        else if (PlayerStats.Instance.WonLastGame && showAfterNextVictory)
        {
            gameObject.SetActive(true);
            showAfterNextVictory = false;
        }
    }
    public void YesBtn()
    {
        InputHandler.Instance.EventOnGoToMenu -= DecideShow;
        CurrentState = State.YES;
        gameObject.SetActive(false);
        Application.OpenURL(appLink);
    }

    public void NoBtn()
    {
        ShowAfterGame = PlayerStats.Instance.GamesPlayed + askIntervalAfterNo;
        gameObject.SetActive(false);
    }
}
