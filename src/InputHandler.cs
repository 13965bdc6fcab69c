/*
 * Turns keyboard, mouse or UI-button input into game events and tracks a GameState that decides
 * which events fire. The base class moves to OTHER while the quality or ball store views are open.
 * It returns to START_MENU when they close and records that frame, so mobile Escape is ignored in
 * the frame a view closed. KeyboardInput polls keys and mouse each frame. MobileInput is driven by
 * UI calls plus an Escape poll.
 */
using UnityEngine;

public enum GameState
{
    START_MENU,
    PLAY,
    OTHER
}

public abstract class InputHandler : Singleton<InputHandler>
{
    public abstract event System.Action EventOnStartGame;
    public abstract event System.Action EventOnGoToMenu;
    public abstract event System.Action EventOnContinueGame;
    public abstract event System.Action EventOnJump;
    public abstract event System.Action EventOnSuperJump;
    public abstract event System.Action EventOnEscapeButton;

    /// <summary>
    /// Frame number when escape handling was re-enabled, compared against Time.frameCount in
    /// MobileInput.
    /// </summary>
    protected int skipEscapeInFrame;

    protected GameState state;
    public GameState State => state;

    protected override void Awake()
    {
        base.Awake();

        QualitySettingsMenuController.Instance.EventOnViewOpened += DisableEscapeHandling;
        QualitySettingsMenuController.Instance.EventOnViewClosed += EnableEscapeHandling;
        BallStoreManager.Instance.EventOnViewOpened += DisableEscapeHandling;
        BallStoreManager.Instance.EventOnViewClosed += EnableEscapeHandling;
    }

    protected void DisableEscapeHandling()
    {
        state = GameState.OTHER;
    }

    protected void EnableEscapeHandling()
    {
        skipEscapeInFrame = Time.frameCount;
        state = GameState.START_MENU;
    }
}

public class KeyboardInput : InputHandler
{
    public override event System.Action EventOnStartGame;
    public override event System.Action EventOnGoToMenu;
    public override event System.Action EventOnJump;
    public override event System.Action EventOnSuperJump;
    public override event System.Action EventOnContinueGame;
    public override event System.Action EventOnEscapeButton;

    protected override void Awake()
    {
        base.Awake();

        Ball.Instance.BallMovement.EventOnGameOver += OnGameOver;
    }

    private void OnGameOver()
    {
        state = GameState.OTHER;
    }

    private void Update()
    {
        // Checks run in order, and the first handled input ends the frame, so R wins over C and
        // Escape, and keys win over mouse.
        if (CheckButton(KeyCode.R, EventOnGoToMenu, GameState.START_MENU)) return;
        if (CheckButton(KeyCode.C, EventOnContinueGame, GameState.PLAY)) return;
        // Passing the current state leaves the state unchanged after Escape.
        if (CheckButton(KeyCode.Escape, EventOnEscapeButton, state)) return; //This stops code here

        if (CheckMouse(0, EventOnJump, GameState.PLAY)) return;
        CheckMouse(1, EventOnSuperJump, GameState.PLAY);
    }

    private bool CheckButton(KeyCode key, System.Action e, GameState newState)
    {
        if (Input.GetKeyUp(key) && e != null) //Change state only if the button has a handler
        {
            e();
            state = newState;
            return true;
        }
        return false;
    }

    private bool CheckMouse(int key, System.Action e, GameState newState)
    {
        // The state is set to newState even in OTHER, so a click made while a view is open or
        // after game over only switches to PLAY and fires nothing.
        if (Input.GetMouseButtonUp(key) && e != null)
        {
            if (state != GameState.OTHER) //Don't handle these events while QualityMenu is opned
            {
                // From the start menu the first click starts the game instead of jumping, when a
                // start handler exists.
                if (state == GameState.START_MENU && newState == GameState.PLAY && EventOnStartGame != null)
                {
                    EventOnStartGame();
                }
                else
                {
                    e();
                }
            }
            state = newState;

            return true;
        }
        return false;
    }
}

public class MobileInput : InputHandler
{
    public override event System.Action EventOnStartGame;
    public override event System.Action EventOnGoToMenu;
    public override event System.Action EventOnContinueGame;
    public override event System.Action EventOnJump;
    public override event System.Action EventOnSuperJump;
    public override event System.Action EventOnEscapeButton;

    private void Update()
    {
        // Escape is read only in START_MENU and not in the frame escape handling was restored.
        if (skipEscapeInFrame != Time.frameCount && state == GameState.START_MENU) //This prevents menu to handle escape button events
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                EventOnEscapeButton?.Invoke();
            }
        }
    }

    public void OnClick()
    {
        // In OTHER clicks are ignored; from START_MENU a click starts the game and moves to PLAY.
        switch (state)
        {
            default:
                break;
            case GameState.PLAY:
                EventOnJump?.Invoke();
                break;
            case GameState.START_MENU:
                EventOnStartGame?.Invoke();
                state = GameState.PLAY;
                break;
        }
    }

    public void BtnContinueGame()
    {
        EventOnContinueGame?.Invoke();
    }

    public void BtnSuperJump()
    {
        EventOnSuperJump?.Invoke();
    }

    public void BtnHome()
    {
        // The state is set before the event, so handlers already see START_MENU.
        state = GameState.START_MENU;
        EventOnGoToMenu?.Invoke();
    }
}
