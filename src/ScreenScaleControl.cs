/*
 * UI toggle handlers for graphics: resolution scaled from the size recorded at Start, hard shadows
 * on or off, and 2x MSAA on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenScaleControl : MonoBehaviour {
    [SerializeField] private float screenScale = 0.6666667f;

    int nativeScreenWidth = 0;
    int nativeScreenHeight = 0;

    void Start () {
        nativeScreenWidth = Screen.width;
        nativeScreenHeight = Screen.height;
	}

    public void OnScreenResToggle(bool value){
        if(value){
            // 1080x1920 at scale 0.6666667 gives 720x1280. The casts truncate, and both branches
            // keep fullscreen.
            Screen.SetResolution((int)(nativeScreenWidth * screenScale), (int)(nativeScreenHeight * screenScale), true);
        }else{
            Screen.SetResolution(nativeScreenWidth, nativeScreenHeight, true );
        }
    }

    public void OnShadowsToggle(bool value){
        QualitySettings.shadows = value ? ShadowQuality.HardOnly : ShadowQuality.Disable;
    }

    public void OnMSAAToggle(bool value){
        QualitySettings.antiAliasing = value ? 2 : 0;
    }
}
