/*
 * Shows a prompt object on Escape and quits if Escape comes again within interval seconds; the
 * object hides itself once that window has passed.
 */
using UnityEngine;

public class ExitManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] float interval = 2;
    float lastExitTime;

    void Awake()
    {
        InputHandler.Instance.EventOnEscapeButton += OnEscapeButton;
        // The subscription is made before deactivating, so Escape is still handled while the
        // object is hidden.
        gameObject.SetActive(false);
    }

    void OnEscapeButton()
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        // Compared against the previous press, so lastExitTime is updated only afterward; with
        // interval 2, presses at 10.0 and 11.5 quit.
        if (Time.time - lastExitTime < interval)
        {
            Application.Quit();
        }
        lastExitTime = Time.time;
    }

    void Update()
    {
        if (gameObject.activeInHierarchy && Time.time - lastExitTime > interval)
        {
            gameObject.SetActive(false);
        }
    }
}
