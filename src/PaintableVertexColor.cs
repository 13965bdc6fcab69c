/*
 * Paints the whole mesh one colour by writing it into every vertex colour of the MeshFilter's
 * shared mesh, which changes each object sharing that mesh asset.
 */
using UnityEngine;

public class PaintableVertexColor : Paintable
{
    MeshFilter meshFilter;
    Color32[] colors;

    public virtual Mesh Mesh
    {
        get => meshFilter.sharedMesh;
        set => meshFilter.sharedMesh = value;
    }

    public override Color32 Color
    {
        get => colors[0];
        set
        {

            // The colour can be set before Start because setup runs here first when needed.
            if (!isInitialized)
                Initialize();

            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = value;
            }
            Mesh.colors32 = colors;
        }
    }

    protected override void Initialize()
    {
        meshFilter = GetComponent<MeshFilter>();
        // The buffer holds one colour per vertex of the mesh present at setup.
        colors = new Color32[Mesh.vertexCount];
        isInitialized = true;
    }
}
