/*
 * Scores the run and shows points and rubies. Passing cylinders adds to a per-jump tally, and
 * landing moves that tally into the total and raises the stored record. Rubies live in
 * PlayerPrefs, and each collected ruby adds one. A game over from the second-chance view queues a
 * reset of the total to zero, which is applied only when the player goes to the menu or continues.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIController : Singleton<GameUIController>
{
    int jumpPointsCount;
    BallMovement ball;
    /// <summary>
    /// A value of -1 means nothing is pending; any other value replaces PointsCount on the next
    /// menu or continue event.
    /// </summary>
    int delayedPointsCount = -1;

    [Header("References")]
    [SerializeField] Text tPoints;
    [SerializeField] Text tPointsPopUp;
    [SerializeField] Text tRubies;
    [SerializeField] Animation pointsPopUp;
    [SerializeField] Animation textAnimation;

    [Header("Settings")]
    [SerializeField] bool playPopUpAnimation = true;

    public int PointsCount { get; private set; }

    public const string Rubies = "Rubies";
    public const string record = "Record";
    public int Record
    {
        get => PlayerPrefs.GetInt(record, 0);
        private set => PlayerPrefs.SetInt(record, value);
    }
    public string StrPoints => tPoints.text;

    public int RubyCount
    {
        get => PlayerPrefs.GetInt(Rubies, 0);
        set
        {
            PlayerPrefs.SetInt(Rubies, value);
            UpdateText(tRubies, value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        SecondChanceView.Instance.EventOnGameOver += () => delayedPointsCount = 0;
        InputHandler.Instance.EventOnGoToMenu += CheckDelayedPoints;
        InputHandler.Instance.EventOnContinueGame += CheckDelayedPoints;
        InputHandler.Instance.EventOnStartGame += OnStartGame;
        // Continue fires both the pending-score check and the handler that shows the points text
        // again.
        InputHandler.Instance.EventOnContinueGame += OnResetGame;
        RubyManager.Instance.EventOnRubyJustCollected += () => { RubyCount++; };
        ball = Ball.Instance.BallMovement;
        ball.EventOnStartJump += OnBallStartJump;
        ball.EventOnSuperJump += OnBallStartJump;
        ball.EventOnBallGrounded += OnBallGrounded;
        ball.EventOnCurrentCylinderPassed += OnBallPassedCylinder;
        ball.EventOnDestroyerCollected += PlayTextAnimation;
        ball.EventOnSuperJumpCollision += PlayTextAnimation;
    }

    void Start()
    {
        UpdateText(tPoints, PointsCount);
        UpdateText(tRubies, RubyCount);
    }

    void CheckDelayedPoints()
    {
        if (delayedPointsCount != -1)
        {
            PointsCount = delayedPointsCount;
            UpdateText(tPoints, delayedPointsCount);
            delayedPointsCount = -1;
        }
    }

    void UpdateText(Text text, int points)
    {
        text.text = points.CachedString();
    }

    void OnStartGame()
    {
        tPoints.gameObject.SetActive(true);
    }

    void OnResetGame()
    {
        tPoints.gameObject.SetActive(true);
    }

    void OnBallStartJump()
    {
        jumpPointsCount = 0;
    }

    void OnBallPassedCylinder()
    {
        // Each cylinder passed is worth SuperJumpStrike + 1, e.g. a strike of 2 gives 3 points per
        // cylinder.
        jumpPointsCount += (ball.SuperJumpStrike + 1);
    }

    void OnBallGrounded()
    {
        // The next jump or super jump resets the tally, so each landing adds only what was earned
        // since that jump.
        PointsCount += jumpPointsCount;
        UpdateText(tPoints, PointsCount);
        if (playPopUpAnimation)
        {
            tPointsPopUp.text = jumpPointsCount.CachedPointStr();
            pointsPopUp.Play();
        }
        // Record is written on every landing that ends above it, so it is saved during play and
        // not only when the game ends.
        if (PointsCount > Record)
            Record = PointsCount;
    }

    void PlayTextAnimation()
    {
        if (playPopUpAnimation && !textAnimation.isPlaying)
        {
            textAnimation.Play();
        }
    }
}
