/*
 * Read-only asset for one graphics choice: bloom, which GraphicsManager also uses for HDR, a
 * resolution scale from 0 to 1 of native size, a Unity quality level index, and MSAA.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GraphicsPreset", menuName = "GraphicsPreset")]
public class GraphicsPreset : ScriptableObject
{
    [SerializeField]
    private bool bloom;
    [Range(0, 1)]
    [SerializeField]
    private float screenResolution;
    [SerializeField]
    private int qualityLevel;
    [SerializeField]
    private bool allowMSAA;

    public bool Bloom { get { return bloom; } }
    public float ScreenResolution { get { return screenResolution; } }
    public int QualityLevel { get { return qualityLevel; } }
    public bool AllowMSAA { get { return allowMSAA; } }
}
