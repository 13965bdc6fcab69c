/*
 * Fires camera effects through Animator triggers and tints the background material. The field p
 * blends both background colors toward explosionScreenColor. Update rewrites the material only
 * when p changes, and a theme change replaces the base colors it blends from.
 */
using System;
using MyColors;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CameraVFX : Singleton<CameraVFX>
{
    [Header("References")]
    [SerializeField]
    private Material backgroundMat = default;

    [Header("Animated variables")]
    [Range(0f, 1f)]
    [SerializeField]
    private float p;

    [Header("Explosion")]
    [SerializeField]
    private Color explosionScreenColor = default;

    private float lastP;
    private Color bgTopColor;
    private Color bgBottomColor;

    private Animator animator;

    private Camera cam;

    public const string Explosion = "Explosion";
    public const string Shake = "Shake";

    public const string FADE_BLOOM_OUT = "FadeOut";
    public const string FADE_BLOOM_IN = "FadeIn";

    public const string TopColor = "_TopColor";
    public const string BottomColor = "_BottomColor";

    protected override void Awake()
    {
        base.Awake();
        ThemeManager.Instance.EventOnThemeChanged += OnThemeChanged;
    }

    private void Start()
    {
        animator = GetComponent<Animator>();

        cam = Camera.main;

        lastP = p;
    }

    public void PlayExplosion()
    {
        animator.SetTrigger(Explosion);
    }

    private void Update()
    {
        // Comparing with lastP, seeded in Start, avoids setting material colors every frame;
        // nothing is written until p moves.
        if(lastP != p)
        {
            SetBackgroundColors(Color.Lerp(bgTopColor, explosionScreenColor, p), Color.Lerp(bgBottomColor, explosionScreenColor, p));
            lastP = p;
        }
    }

    public void ShakeCam()
    {
        animator.SetTrigger(Shake);
    }

    /// <summary>
    /// Stores the base colors first so a later explosion blend starts from the current theme.
    /// </summary>
    private void OnThemeChanged(ColorTheme theme)
    {
        bgTopColor = theme.background.top;
        bgBottomColor = theme.background.bottom;
        SetBackgroundColors(bgTopColor, bgBottomColor);
    }

    private void SetBackgroundColors(Color topColor, Color32 bottomColor)
    {
        backgroundMat.SetColor(TopColor, topColor);
        backgroundMat.SetColor(BottomColor, bottomColor);
    }

    /// <summary>
    /// Reads the material back, so during an explosion this returns the blended colors rather than
    /// the theme's own.
    /// </summary>
    public MyColors.Gradient GetBackgroundColors()
    {
        return new MyColors.Gradient(
            backgroundMat.GetColor(TopColor),
            backgroundMat.GetColor(BottomColor));
    }

    public void FadeOutBloom()
    {
        animator.SetTrigger(FADE_BLOOM_OUT);
    }

    public void FadeInBloom()
    {
        animator.SetTrigger(FADE_BLOOM_IN);
    }
}
