/*
 * Applies one of the inspector's GraphicsPreset assets by scaling resolution, setting the Unity
 * quality level, toggling bloom and camera HDR/MSAA, and then announcing the preset. The chosen
 * index is stored in PlayerPrefs, and the quality menu's event writes it through ActivePreset.
 */
using System;
using MyColors;
using UnityEngine;

public class GraphicsManager : Singleton<GraphicsManager>
{
    [Header("Graphic presets")]
    [SerializeField]
    private GraphicsPreset[] presets;

    [Header("References")]
    [SerializeField]
    private Behaviour bloom;
    private Camera cam;

    public event Action<GraphicsPreset> EventOnGraphicsPresetCahnged;

    public int ActivePreset
    {
        // Falls back to defaultQuality when nothing is saved; the index must be within presets.
        get { return PlayerPrefs.GetInt(ACTIVE_PRESET, defaultQuality); }
        set { ApplyPreset(value); PlayerPrefs.SetInt(ACTIVE_PRESET, value); }
    }
    [SerializeField]
    private int defaultQuality = 1;

    private int nativeWidth;
    private int nativeHeight;

    private const string ACTIVE_PRESET = "activePreset";

    protected override void Awake()
    {
        base.Awake();
        Application.targetFrameRate = 60;
        Shader.WarmupAllShaders();

        // Read once in Awake, so each preset scales the original size rather than a size left by
        // an earlier preset; for example, 1920x1080 at 0.5 gives 960x540.
        nativeWidth = Screen.width;
        nativeHeight = Screen.height;

        QualitySettingsMenuController.Instance.EventOnQualityChanged += (int q) => { ActivePreset = q; };
    }

    private void Start()
    {
        // cam must be set before the first ApplyPreset, which reads it.
        cam = Camera.main;
        ApplyPreset(ActivePreset);
    }

    private void ApplyPreset(int i)
    {
        var p = presets[i];
        Screen.SetResolution((int)(nativeWidth * p.ScreenResolution), (int)(nativeHeight * p.ScreenResolution), true);
        QualitySettings.SetQualityLevel(p.QualityLevel);
        bloom.enabled = p.Bloom;
        cam.allowHDR = p.Bloom;
        // The camera renders into a texture whenever bloom or MSAA is on.
        cam.forceIntoRenderTexture = p.Bloom || p.AllowMSAA;
        cam.allowMSAA = p.AllowMSAA;
        if (EventOnGraphicsPresetCahnged != null)
            EventOnGraphicsPresetCahnged(p);
    }
}
