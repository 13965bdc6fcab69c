using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One ring of the helix: a unit disc (radius .5, y from -.5 to .5) with its openings, scaled by its
/// transform. It answers the ball's collisions and breaks pieces out on a super jump.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class Cylinder : MonoBehaviour, IPoolable
{
    private const float radius = .5f, height = 1f;
    private const int trianglesPerWedge = 9, trianglesPerGap = 12;

    [SerializeField] public PaintableCylinder paint;

    private Mesh mesh;
    private List<Vector3> vertices = new List<Vector3>();
    private List<int> triangles = new List<int>();
    private GapInfo[] gapInfo = new GapInfo[0];
    private Gap[] gaps = new Gap[0];
    /// <summary>
    /// Wedges without triangles of the ring's own: inside an opening or broken out.
    /// </summary>
    private bool[] open;
    private int segments, ownVertices;

    public Vector3 Scale { get { return transform.localScale; } set { transform.localScale = value; } }
    public Vector3 Position { get { return transform.position; } set { transform.position = value; } }

    /// <summary>
    /// Vertices: centre bottom and top (0, 1), three per wedge edge (bottom, top, top face), two per
    /// cut face, then the openings' spans in order. Triangles: the cut faces, the solid wedges,
    /// then the openings' spans.
    /// </summary>
    public void Create(GapInfo[] gapInfo, int segments)
    {
        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.MarkDynamic();
            GetComponent<MeshFilter>().sharedMesh = mesh;
        }
        this.gapInfo = gapInfo ?? new GapInfo[0];
        this.segments = segments;
        gaps = Array.ConvertAll(this.gapInfo, info => info.Gap);
        open = new bool[segments];
        vertices.Add(Vector3.down * height / 2);
        vertices.Add(Vector3.up * height / 2);
        for (int i = 0; i < segments; i++)
        {
            Vector3 rim = Quaternion.Euler(0, -360f * i / segments, 0) * (Vector3.forward * radius);
            vertices.Add(rim + vertices[0]);
            vertices.Add(rim + vertices[1]);
            vertices.Add(rim + vertices[1]);
        }
        // Each opening adds two cut faces of two rim vertices each.
        ownVertices = vertices.Count + 4 * gaps.Length;
        foreach (GapInfo info in this.gapInfo)
        {
            int start = info.gapSpawnInfo.GetStart(segments);
            int end = info.Gap.SetUp(this, segments, radius, height, vertices, triangles, ownVertices, 0, info.gapSpawnInfo);
            for (int i = start; i < end; i++)
            {
                open[i] = true;
            }
            info.Gap.FirstGap = AddCutFace(start, true);
            info.Gap.SecondGap = AddCutFace(end, false);
            info.Gap.EventOnVerticesRangeHasChanged += OnGapVerticesChanged;
            info.Gap.EventOnTrianglesRangeHasChanged += OnGapTrianglesChanged;
        }
        for (int i = 0; i < segments; i++)
        {
            if (!open[i])
            {
                int a = 2 + 3 * i, b = 2 + 3 * ((i + 1) % segments);
                triangles.AddRange(new[] { a, b + 1, b, a, a + 1, b + 1, 1, b + 2, a + 2 });
            }
        }
        // The openings' triangle spans start after the ring's own triangles.
        foreach (Gap gap in gaps)
        {
            gap.OnBaseTrianglesRangeChanged(0, triangles.Count);
        }
        UploadMesh();
    }

    /// <summary>
    /// The radial face at an opening's edge, facing into the opening; the opening moves its rim
    /// vertices (lb, lt) with its filler's edge.
    /// </summary>
    private Quad AddCutFace(int edge, bool isFirst)
    {
        int rim = 2 + 3 * (edge % segments), lb = vertices.Count, lt = lb + 1;
        vertices.Add(vertices[rim]);
        vertices.Add(vertices[rim + 1]);
        triangles.AddRange(isFirst ? new[] { 0, lt, 1, 0, lb, lt } : new[] { 0, 1, lt, 0, lt, lb });
        return new Quad(rim, rim + 1, rim + 2, lb, lt, 0, 1);
    }

    private void Update()
    {
        bool changed = false;
        foreach (Gap gap in gaps)
        {
            changed |= gap.Update();
        }
        if (changed)
            UploadMesh();
    }

    private void UploadMesh()
    {
        mesh.Clear();
        mesh.SetVertices(vertices);
        mesh.SetTriangles(triangles, 0);
        mesh.RecalculateNormals();
        paint.Paint(ownVertices);
    }

    /// <summary>
    /// An opening's span grew or shrank at from: the later openings' spans follow it in the shared
    /// lists, so they move by count.
    /// </summary>
    private void OnGapVerticesChanged(int from, int count, Gap gap)
    {
        for (int i = Array.IndexOf(gaps, gap) + 1; i < gaps.Length; i++)
        {
            gaps[i].VerticesRange.Update(from, count);
        }
    }

    private void OnGapTrianglesChanged(int from, int count, Gap gap)
    {
        for (int i = Array.IndexOf(gaps, gap) + 1; i < gaps.Length; i++)
        {
            gaps[i].OnBaseTrianglesRangeChanged(from, count);
        }
    }

    /// <summary>
    /// True when the ball touches the ring's solid part; inside an opening's free part it reports
    /// that opening and gives false.
    /// </summary>
    public bool SphereCollision(Transform ball, Action<Gap> onPassedGap)
    {
        float ballRadius = ball.localScale.x / 2;
        Vector3 offset = ball.position - Position;
        if (Mathf.Abs(offset.y) >= Scale.y / 2 + ballRadius)
            return false;
        float position = Helper.VectorCircleNormalizedPos(offset.XZ(), Vector2.up);
        float halfLength = ballRadius / Helper.Circumference(offset.XZ().magnitude);
        foreach (Gap gap in gaps)
        {
            if (gap.IsInGap(position, halfLength))
            {
                onPassedGap(gap);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Over an opening its filler decides; elsewhere a broken-out wedge is open.
    /// </summary>
    public bool IsOnCylinder(float position)
    {
        foreach (Gap gap in gaps)
        {
            if (gap.IsOnGap(position, 0))
                return !gap.IsInGap(position, 0);
        }
        return !open[Helper.Mod(Mathf.FloorToInt(position * segments), segments)];
    }

    /// <summary>
    /// Destroys the opening that holds position ± length, or else cuts the ring's wedges under it
    /// out of the mesh.
    /// </summary>
    public void RemoveSegments(float position, float length)
    {
        foreach (Gap gap in gaps)
        {
            if (gap.IsOnGap(position, length))
            {
                gap.OnDestroy();
                gap.Percent = 0;
                UploadMesh();
                return;
            }
        }
        Vector3 offset = new Vector3(0, Scale.y / 2, Scale.z / 2);
        for (int i = Mathf.FloorToInt((position - length) * segments); i < Mathf.CeilToInt((position + length) * segments); i++)
        {
            int wedge = Helper.Mod(i, segments);
            if (open[wedge])
                continue;
            int index = trianglesPerGap * gaps.Length + trianglesPerWedge * open.Take(wedge).Count(o => !o);
            triangles.RemoveRange(index, trianglesPerWedge);
            foreach (Gap gap in gaps)
            {
                gap.OnBaseTrianglesRangeChanged(index, -trianglesPerWedge);
            }
            open[wedge] = true;
            Quaternion rot = Quaternion.Euler(0, -360f * (wedge + .5f) / segments, 0) * transform.rotation;
            SegmentDestroyParticlesController.Instance.PlayCylinderDesetroy(rot * offset + Position, rot);
        }
        UploadMesh();
    }

    public void OnPool()
    {
        foreach (Gap gap in gaps)
        {
            gap.EventOnVerticesRangeHasChanged -= OnGapVerticesChanged;
            gap.EventOnTrianglesRangeHasChanged -= OnGapTrianglesChanged;
        }
        GapGenerator.Instance.ReturnGaps(gapInfo);
        gapInfo = new GapInfo[0];
        gaps = new Gap[0];
        vertices.Clear();
        triangles.Clear();
    }
}
