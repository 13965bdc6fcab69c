/*
 * Reuses a fixed pool of splash sprites in round-robin order. PutSplash takes the next renderer,
 * activates it and sets its color, a random sprite, a random spin and a scale. Once the index
 * wraps, all renderers stay visible and the oldest one is overwritten. OnReset runs on cylinder
 * destruction, going to the menu or continuing; it hides the used renderers and starts again from
 * 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashesManager : Singleton<SplashesManager>
{
    [Header("References")]
    [SerializeField]
    private Sprite[] spotSprites = default;
    [SerializeField]
    private SpriteRenderer rendererPrefab = default;

    [Header("Settings")]
    [SerializeField]
    private int spotMaxCount = default;
    [SerializeField]
    private float accelerationSpotScaleRatio = default;

    private List<SpriteRenderer> renderers = new List<SpriteRenderer>();

    private int nextRenderer;

    private bool isAllActive;

    protected override void Awake()
    {
        base.Awake();
        Helix.Instance.EventOnCurrentCylinderDestroyed += OnReset;
        InputHandler.Instance.EventOnGoToMenu += OnReset;
        InputHandler.Instance.EventOnContinueGame += OnReset;
    }

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        for (int i = 0; i < spotMaxCount; i++)
        {
            renderers.Add(Instantiate(rendererPrefab));
        }
    }

    private void OnReset()
    {
        // Before the first wrap, only indices below nextRenderer were ever shown. For example,
        // after 3 splashes only renderers 0..2 are hidden.
        int limit = isAllActive ? spotMaxCount : nextRenderer;
        for(int i = 0; i < limit; i++)
        {
            renderers[i].gameObject.SetActive(false);
        }
        nextRenderer = 0;
        isAllActive = false;
    }


    public void PutSplash(Vector3 pos, Color color, float acceleration)
    {
        SpriteRenderer r = renderers[nextRenderer];
        if (!r.gameObject.activeSelf)
        {
            r.gameObject.SetActive(true);
        }
        r.color = color;
        r.sprite = spotSprites.GetRandom();
        r.transform.position = pos;
        // The 90-degree X rotation lays the sprite flat, with a random spin about the vertical
        // axis.
        r.transform.rotation = Quaternion.Euler(90, Random.value * 360, 0);
        // Scale grows linearly with acceleration: for example, 2 with a ratio of 0.5 gives scale
        // 1.
        r.transform.localScale = Vector3.one * (acceleration * accelerationSpotScaleRatio);

        nextRenderer++;

        // Wraps the index back to 0 and sets isAllActive, so OnReset knows every renderer in the
        // pool has been shown.
        if (nextRenderer >= spotMaxCount)
        {
            isAllActive = true;
            nextRenderer %= spotMaxCount;
        }
    }
}
