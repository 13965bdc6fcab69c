using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints a ring: its own vertices in the cylinder colour and the vertices after them (the
/// openings' fillers) in the gap colour. The ring repaints on every upload of its mesh.
/// </summary>
public class PaintableCylinder : PaintableVertexColor
{
    [SerializeField] private Color32 gapColor;
    private List<Color32> colors = new List<Color32>();
    private int ownVertices;

    public override Color32 Color
    {
        get => color;
        set => SetColors(value, gapColor);
    }

    public void SetColors(Color cylinder, Color gap)
    {
        color = cylinder;
        gapColor = gap;
        Paint(ownVertices);
    }

    public void Paint(int ownVertices)
    {
        if (!isInitialized)
            Initialize();
        this.ownVertices = ownVertices;
        colors.Clear();
        for (int i = 0; i < Mesh.vertexCount; i++)
        {
            colors.Add(i < ownVertices ? color : gapColor);
        }
        Mesh.SetColors(colors);
    }
}
