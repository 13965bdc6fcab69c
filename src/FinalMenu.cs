/*
 * Shows the end-of-round panel for a game over or a completed level, filling in the result, score,
 * record text and next-action icon from GameUIController. It subscribes to its events in Awake and
 * then hides itself. It stays hidden until SecondChanceView reports a game over or RubyManager
 * reports all items collected, and go-to-menu or continue input hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalMenu : MonoBehaviour
{
    public const string LevelCompleted = "LEVEL\nCOMPLETED!";
    public const string TryAgain = "TRY AGAIN!";
    public const string NewRecord = "NEW RECORD!";

    [Header("References")]

    [SerializeField] private Text txtResult;
    [SerializeField] private Text txtScore;
    [SerializeField] private Text txtRecord;

    [Header("Buttons")]

    [SerializeField] private Image imgNextAction;
    [SerializeField] private Sprite continueIcon;
    [SerializeField] private Sprite replayIcon;

    private void Awake()
    {
        Singleton<SecondChanceView>.Instance.EventOnGameOver += OnGameOver;
        Singleton<InputHandler>.Instance.EventOnGoToMenu += Disable;
        Singleton<InputHandler>.Instance.EventOnContinueGame += Disable;
        Singleton<RubyManager>.Instance.EventOnAllItemsJustCollected += OnLevelCompleted;

        // Subscribing before hiding keeps the handlers attached while the panel starts out
        // inactive.
        Disable();
    }

    private void OnGameOver()
    {
        Enable(true);
    }

    private void OnLevelCompleted()
    {
        Enable(false);
    }

    private void Enable(bool isGameOver)
    {
        gameObject.SetActive(true);

        var ui = Singleton<GameUIController>.Instance;
        txtResult.text = isGameOver ? TryAgain : LevelCompleted;
        txtScore.text = ui.StrPoints;
        // When the record equals the current points this shows NEW RECORD!; otherwise it shows,
        // for example, Record: 120.
        txtRecord.text = ui.Record == ui.PointsCount ? NewRecord : string.Format("Record: {0}", ui.Record);
        imgNextAction.sprite = isGameOver ? replayIcon : continueIcon;
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }
}
