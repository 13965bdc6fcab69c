/*
 * Keeps the ball's mesh and material in step with the active store item and the current theme. It
 * writes the theme's top and bottom ball colors into the material's two color properties, and
 * GetColors reads those same properties back as a gradient.
 */
using MyColors;
using UnityEngine;


public class Ball : Singleton<Ball> {
    [SerializeField] BallMovement ballMovement = null;
    [SerializeField] MeshFilter filter = null;
    [SerializeField] MeshRenderer renderer = null;
    public BallMovement BallMovement => ballMovement;
    public const string WhiteColor = "_White";
    public const string BlackColor = "_Black";

    protected override void Awake(){
        base.Awake();
        Singleton<BallStoreManager>.Instance.EventOnActiveItemChanged += ChangeSkin;
        Singleton<ThemeManager>.Instance.EventOnThemeChanged += ApplyColors;
        // Applies the active item right away instead of waiting for the first change event.
        ChangeSkin(Singleton<BallStoreManager>.Instance.ActiveBall);
    }

    void ChangeSkin(BallStoreItem item){
        filter.sharedMesh = item.Mesh;
        renderer.sharedMaterial = item.Material;
        ApplyColors(Singleton<ThemeManager>.Instance.CurrentTheme);
    }

    void ApplyColors(ColorTheme theme){
        // The shared material is changed in place, so every renderer that uses the same material
        // asset also takes these colors.
        var material = renderer.sharedMaterial;
        material.SetColor(WhiteColor, theme.ball.top);
        material.SetColor(BlackColor, theme.ball.bottom);
    }

    public MyColors.Gradient GetColors(){
        var material = renderer.sharedMaterial;
        return new MyColors.Gradient(material.GetColor(WhiteColor), material.GetColor(BlackColor));
    }
}
