/*
 * Builds a flat ring-arc mesh that shrinks and fades as the ball moves around a turn. SetUp
 * records the start angle and lays resolution segments stepping backward from p. After that, each
 * P assignment removes the segments passed, moves the new end pair to the new angle and sets the
 * material alpha. When no triangles remain, the object deactivates and EventOnIndicatorCleared
 * fires.
 */
using System;
using System.Collections.Generic;
using MyColors;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class PositioinIndicator : MonoBehaviour
{
    /// <summary>
    /// Each segment is a quad of two triangles with three indices each. Neighbouring segments share
    /// a vertex pair, so there is one pair more than there are segments.
    /// </summary>
    public const int trisPerSegment = 3 * 2;
    public const int vertsPerSegment = 2;

    [SerializeField]
    private float width = default;
    [Header("Settings")]
    [SerializeField]
    private int resolution = 32;
    [SerializeField]
    private float groundOffset = 0.01f;

    private float start;
    private float step;
    private float radius;
    private float normalizedP;
    public float P
    {
        get => normalizedP;
        set
        {
            // Before any vertices exist, only p is stored and the alpha becomes 0.
            if (vertices.Count > 2)
            {
                // Wraps across zero: for example, p 0.95 and value 0.02 give 0.07.
                float difference = value - p;
                if (difference < 0)
                {
                    difference++;
                }

                // Counts the step boundaries crossed, including p's position inside its current
                // step. For example, with step 0.03125, p 0.05 is 0.01875 into its step; adding a
                // difference of 0.05 gives 0.06875 / 0.03125, so 2 segments.
                int moveIndex = (int)((p % step + difference) / step);
                // Clamping keeps the removal inside the lists when the jump exceeds what is left.
                // Segments are dropped from the end.
                int vertCount = Mathf.Clamp(moveIndex * vertsPerSegment, 0, vertices.Count);
                RemoveVertexRange(vertices.Count - vertCount, vertCount);
                int triCount = Mathf.Clamp(moveIndex * trisPerSegment, 0, triangles.Count);
                triangles.RemoveRange(triangles.Count - triCount, triCount);

                if (vertices.Count > 0)
                {
                    PutVertices(value, vertices.Count / vertsPerSegment - 1);
                }

                if (triangles.Count == 0)
                {
                    if (gameObject.activeSelf)
                    {
                        gameObject.SetActive(false);
                    }
                    EventOnIndicatorCleared?.Invoke();
                }

                UpdateMesh();
                p = value;
                
                // A p below start has wrapped past 1, so adding 1 keeps p - start in [0,1).
                // normalizedP then falls from 1 toward 0 as p advances.
                if(p < start)
                {
                    p++;
                }
                normalizedP = 1f - (p - start);
            }
            else
            {
                normalizedP = 0f;
                p = value;             
            }

            Color c = material.color;
            c.a = normalizedP;
            material.color = c;
        }
    }
    public Color Color
    {
        get => material.color;
    }
    private float p;

    private List<Vector3> normals = new List<Vector3>();
    private List<Vector3> vertices = new List<Vector3>();
    private List<int> triangles = new List<int>();

    private bool isInitialzied;

    private Mesh mesh;

    private Material material;

    public event Action EventOnIndicatorCleared;

    private BallMovement ball;

    private void Awake()
    {
        ThemeManager.Instance.EventOnThemeChanged += OnThemeChanged;
    }

    public void SetUp(float p, float radius, Vector3 pos)
    {
        if (!isInitialzied)
            Initialize();

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        pos.y += groundOffset;
        transform.position = pos;

        start = p;
        this.radius = radius;
        this.p = p;
        P = p;
        step = 1f / resolution;
        
        PutVertices(p, 0);
        for (int i = 0; i < resolution; i++)
        {
            p -= step;
            PutVertices(p, i + 1);

            int offset = i * trisPerSegment;
            int vertOffset = i * vertsPerSegment;
            if (triangles.Count > offset)
            {
                for (int j = 0; j < trisPerSegment; j++)
                {
                    triangles[j + offset] = vertOffset + GetTriangleIndex(j);
                }
            }
            else
            {
                for (int j = 0; j < trisPerSegment; j++)
                {
                    triangles.Add(vertOffset + GetTriangleIndex(j));
                }
            }
        }
        UpdateMesh();
    }

    /// <summary>
    /// Maps j 0..5 to quad corners 2,1,0,2,3,1, giving triangles (2,1,0) and (2,3,1) relative to
    /// the segment's first vertex.
    /// </summary>
    private int GetTriangleIndex(int i)
    {
        switch (i)
        {
            case 3 * 0:
            case 3 * 1:
                return 2;
            case 3 * 0 + 1:
            case 3 * 2 - 1:
                return 1;
            case 3 * 0 + 2:
                return 0;
            case 3 * 1 + 1:
                return 3;
        }
        return 0;
    }

    private void PutVertices(float p, int i)
    {
        i *= vertsPerSegment;
        // Rotates about Y by p turns, placing the inner and outer vertices at radius minus and
        // plus half the width.
        Quaternion rot = Quaternion.Euler(0, p * 360, 0);
        var vertInwards = rot * new Vector3(0, 0, radius - width / 2);
        var vertOutwards = rot * new Vector3(0, 0, radius + width / 2);
        if (vertices.Count > i)
        {
            vertices[i] = vertInwards;
            vertices[i + 1] = vertOutwards;
        }
        else
        {
            AddVertex(vertInwards);
            AddVertex(vertOutwards);
        }
    }

    private void Initialize()
    {
        isInitialzied = true;
        mesh = new Mesh();
        GetComponent<MeshFilter>().sharedMesh = mesh;
        // Uses sharedMaterial, so the alpha and color changes reach every renderer that shares
        // that material.
        material = GetComponent<MeshRenderer>().sharedMaterial;
    }

    private void UpdateMesh()
    {
        mesh.Clear();
        mesh.SetVertices(vertices);
        mesh.SetTriangles(triangles, 0);
        mesh.SetNormals(normals);
    }

    private void AddVertex(Vector3 vertex)
    {
        vertices.Add(vertex);
        normals.Add(Vector3.up);
    }

    /// <summary>
    /// Removes vertices and normals together, because Mesh needs as many normals as vertices.
    /// </summary>
    private void RemoveVertexRange(int from, int range)
    {
        vertices.RemoveRange(from, range);
        normals.RemoveRange(from, range);
    }

    private void OnThemeChanged(ColorTheme theme)
    {
        if (!isInitialzied)
        {
            Initialize();
        }
        Color c = theme.indicator;
        // Keeps the current fade alpha so a theme change does not override the fade.
        c.a = material.color.a;
        material.color = c;
    }
}
