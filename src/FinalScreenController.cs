/*
 * On game over or level completion, hides the final screen, waits showFinalScreenDelay seconds,
 * then plays the matching clip and shows the screen. Both events share one timer and one clip
 * slot, so a second event restarts the wait and its clip is the one played.
 */
using UnityEngine;

public class FinalScreenController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] GameObject finalScreenHolder;
    [Header("Sounds")]
    [SerializeField] AudioClip acGameOver;
    [SerializeField] AudioClip acLevelCompleted;
    [Header("Settings")]
    [SerializeField] float showFinalScreenDelay = 0.5f;
    float timer;
    bool waitingForActivateMenu;
    AudioClip acAfterDelay;

    void Awake()
    {
        Ball.Instance.BallMovement.EventOnGameOver += OnGameOver;
        RubyManager.Instance.EventOnAllItemsJustCollected += OnLevelPassed;
    }

    void OnGameOver()
    {
        acAfterDelay = acGameOver;
        FinalScreenDelay();
    }

    void OnLevelPassed()
    {
        acAfterDelay = acLevelCompleted;
        FinalScreenDelay();
    }

    void FinalScreenDelay()
    {
        // Polled in Update; an event at 12.0 with a delay of 0.5 shows the screen on the first
        // frame after 12.5.
        timer = Time.time + showFinalScreenDelay;
        waitingForActivateMenu = true;
        finalScreenHolder.SetActive(false);
    }

    void Update()
    {
        if (waitingForActivateMenu && Time.time > timer)
        {
            if (acAfterDelay != null)
                AudioManger.Instance.Play(acAfterDelay);
            finalScreenHolder.SetActive(true);
            waitingForActivateMenu = false;
        }
    }
}
