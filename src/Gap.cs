/*
 * Moves the two edges of a gap cut into a cylinder mesh toward the gap's center and back, building
 * wall segments inside vertex and triangle lists that the Cylinder shares with it. SetUp snaps a
 * GapSpawnInfo to whole mesh segments and records empty ranges at the given indices. The Percent
 * setter then inserts or removes segments of six vertices and eighteen triangle indices, adding
 * eight copied edge vertices with the first segment and removing them with the last. Each change
 * raises a range event before the gap's own range moves, and changes made earlier in the lists
 * arrive through the OnBase methods. A gap can also carry one Item placed at its center.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Gap
{
    /// <summary>
    /// Both events carry the first affected index, the signed count of inserted or removed entries,
    /// and this gap, and they fire before this gap's own range fields change.
    /// </summary>
    public event Action<int, int, Gap> EventOnVerticesRangeHasChanged;
    public event Action<int, int, Gap> EventOnTrianglesRangeHasChanged;

    /// <summary>
    /// Indices of two vertex rings per side. For firstVerts, entries 0–2 are the previous ring and
    /// 3–5 the newest; secondsVerts is the reverse. Within a ring, slot 0 is the bottom vertex and
    /// slots 1–2 are two copies of the top one.
    /// </summary>
    private int[] firstVerts = new int[6], secondsVerts = new int[6];
    /// <summary>
    /// start and length are fractions of a full turn, and step is one mesh segment, 1/segments.
    /// </summary>
    protected float start, length, step;
    /// <summary>
    /// dir is the radius vector at angle zero. height is half the cylinder height, added for top
    /// vertices and subtracted for bottom ones.
    /// </summary>
    private Vector3 dir, height;
    private List<Vector3> vertices;
    private List<int> triangles;
    /// <summary>
    /// Half-open ranges [a, b) of the shared lists that this gap owns. Both are empty until the
    /// first segment is added.
    /// </summary>
    private Range trianglesRange = new Range(0, 0), verticesRange = new Range(0, 0);

    protected Cylinder cylinder;

    /// <summary>
    /// Current position of the first edge, running from start up to Center; the second edge mirrors
    /// it through InversePercent.
    /// </summary>
    protected float percent;

    public const int verticesPerSegment = 6;
    /// <summary>
    /// Four copies per edge quad (its ct, lbb, ltt and lttt vertices).
    /// </summary>
    public const int duplicateVertsPerGap = 8;

    public Quad FirstGap { get; set; }
    public Quad SecondGap { get; set; }
    public Range TrianglesRange { get { return trianglesRange; } }
    public Range VerticesRange { get { return verticesRange; } }

    public Gap()
    {
        verticesRange.EventOnRangeHasChanged += OnVerticesRangeHasChanged;
    }

    #region Events from base
    /// <summary>
    /// Called when entries before this gap were inserted or removed. When FirstGap's lb is at or
    /// after from - moveBase, both quads shift by moveBase; MoveQuad leaves entries of 0 or 1
    /// unchanged.
    /// </summary>
    public void OnBaseVerticesRangeChanged(int from, int moveRange, int moveBase)
    {
        verticesRange.MoveMin(moveRange);
        if (FirstGap.InRange(from - moveBase))
        {
            FirstGap = Quad.MoveQuad(FirstGap, moveBase);
            SecondGap = Quad.MoveQuad(SecondGap, moveBase);
        }
    }

    public void OnBaseTrianglesRangeChanged(int index, int range)
    {
        trianglesRange.MoveMin(range);
    }

    /// <summary>
    /// Adds range to every triangle index in this gap's range that equals one of an edge quad's
    /// entries.
    /// </summary>
    public void UpdateBaseQuads(int range)
    {
        UpdateQuad(range, FirstGap);
        UpdateQuad(range, SecondGap);
    }
    #endregion

    private void UpdateQuad(int range, Quad quad)
    {
        for (int i = trianglesRange.a; i < trianglesRange.b; i++)
        {
            for (int j = 0; j <= Quad.length; j++)
            {
                if (triangles[i] == quad[j])
                {
                    triangles[i] += range;
                    break;
                }
            }
        }
    }

    private void DuplicateVerts(int[] vertInd, int i)
    {
        for (int j = 0; j < 3; j++)
        {
            vertices.Insert(i + j, vertices[j]);
        }
    }

    /// <summary>
    /// The value is halved before scaling by length, so Percent 0 puts the edges at start and 1
    /// puts them at Center. Growth walks percent forward one step boundary at a time and starts a
    /// segment at each boundary it leaves. Example: step 0.25, percent 0.25, target 0.625 adds a
    /// segment at 0.25 and another at 0.5, and percent stops at 0.625.
    /// </summary>
    public float Percent
    {
        set
        {
            value *= .5f;
            float diff = start + value * length - percent;
            if (diff > 0)
            {
                while (diff > 0)
                {
                    // Distance to the next step boundary above percent. It equals a whole step
                    // exactly when percent sits on a boundary, which is when a new segment starts.
                    float distToNextOverlap = ((int)(percent / step) + 1) * step - percent;
                    float cur = Mathf.Min(distToNextOverlap, diff);
                    Vector3 firstDir, secondsDir;
                    if (distToNextOverlap % step == 0)
                    {
                        int addVertsCount = 0;
                        // An empty range means this is the first segment, so the quads' upper
                        // vertices are copied first: four for FirstGap at a, and four for
                        // SecondGap at a+4.
                        if (verticesRange.a == verticesRange.b)
                        {
                            DuplicateQuadVerts(verticesRange.a, duplicateVertsPerGap / 2, 3, FirstGap);
                            DuplicateQuadVerts(verticesRange.a + duplicateVertsPerGap / 2, duplicateVertsPerGap / 2, 3, SecondGap);
                            addVertsCount = duplicateVertsPerGap;
                        }
                        for (int i = 0; i < verticesPerSegment; i++)
                        {
                            // Six placeholder vertices go after any copies; their positions are
                            // set below once percent has moved.
                            vertices.Insert(verticesRange.b + addVertsCount, Vector3.zero);
                        }
                        addVertsCount += verticesPerSegment;
                        if (EventOnVerticesRangeHasChanged != null)
                            EventOnVerticesRangeHasChanged(verticesRange.b, addVertsCount, this);
                        verticesRange.b += addVertsCount;
                        AssignVertices();
                        FillTriangles(secondsVerts, false);
                        FillTriangles(firstVerts, true);
                    }
                    else
                    {

                        AssignVertices();
                    }
                    diff -= cur;
                    percent += cur;
                    CalculateDirsByPercent(out firstDir, out secondsDir, percent);
                    SetSegmentVertices(true, firstVerts, firstDir);
                    SetSegmentVertices(false, secondsVerts, secondsDir);
                    // The gap's own edge vertices are moved only after the last step, when percent
                    // has reached the target.
                    if (diff == 0)
                    {
                        SetGapVertices(FirstGap, firstDir);
                        SetGapVertices(SecondGap, secondsDir);
                    }
                }
                return;
            }
            if (diff < 0)
            {
                // result is how far percent lies above its last step boundary, or a full step when
                // it sits exactly on one. If the target reaches that boundary, each segment
                // starting at or beyond the target is removed. Example: step 0.25, percent 0.625,
                // target 0.25 with 20 vertices gives result 0.125 and count 12; only 8 would
                // remain, so 20 vertices and 36 triangle indices go.
                float result = percent - (int)(percent / step) * step;
                if (result == 0)
                {
                    result = step;
                }
                if (diff + result <= 0)
                {
                    int count = ((int)(-(diff + result) / step) + 1) * verticesPerSegment;
                    int addVert = 0;
                    // Fewer than 9 vertices left means no segment remains, so the eight copies go
                    // too. They are subtracted again before counting triangles at three indices
                    // per segment vertex, or 18 per segment.
                    if (verticesRange.b - (verticesRange.a + count) < duplicateVertsPerGap + 1)
                    {
                        addVert = duplicateVertsPerGap;
                        count += addVert;
                    }
                    vertices.RemoveRange(verticesRange.b - count, count);
                    if (EventOnVerticesRangeHasChanged != null)
                        EventOnVerticesRangeHasChanged(verticesRange.b - count, -count, this);
                    verticesRange.b -= count;
                    count -= addVert;
                    count = count * 3;
                    triangles.RemoveRange(trianglesRange.b - count, count);
                    if (EventOnTrianglesRangeHasChanged != null)
                        EventOnTrianglesRangeHasChanged(trianglesRange.b - count, -count, this);
                    trianglesRange.b -= count;
                }
                percent += diff;
                Vector3 firstDir, secondsDir;
                CalculateDirsByPercent(out firstDir, out secondsDir, percent);
                // With no segment left, only the gap's edge vertices are repositioned.
                if (verticesRange.b > verticesRange.a)
                {
                    AssignVertices();
                    SetSegmentVertices(true, firstVerts, firstDir);
                    SetSegmentVertices(false, secondsVerts, secondsDir);
                }
                SetGapVertices(FirstGap, firstDir);
                SetGapVertices(SecondGap, secondsDir);
            }
        }
    }

    public float Center { get { return length / 2 + start; } }
    /// <summary>
    /// Half width still open between the two edges; it reaches zero when percent reaches Center.
    /// </summary>
    public float HalfFreeLength { get { return Center - percent; } }

    /// <summary>
    /// IsInGap tests against the still-open part and IsOnGap against the whole gap span; both pass
    /// centers and half widths to Helper.IsInRange.
    /// </summary>
    public bool IsInGap(float center, float halfLength)
    {
        return Helper.IsInRange(Center, HalfFreeLength, center, halfLength);
    }

    public bool IsOnGap(float center, float halfLength)
    {
        return Helper.IsInRange(Center, length / 2, center, halfLength);
    }

    /// <summary>
    /// Mirrors a position through Center and clamps it into the gap. With start 0.25 and length
    /// 0.5, percent 0.375 gives 0.625.
    /// </summary>
    protected float InversePercent(float percent)
    {
        float c = Center;
        return Mathf.Clamp(c - percent + c, start, start + length);
    }

    /// <summary>
    /// Adds three triangles that join a side's previous and newest rings and its first edge copy
    /// (a, or a+4 for the second side). Each insert goes to the same index, so the nine entries end
    /// up reversed: v0, v4, v3, v0, v1, v4, copy, v5, v2.
    /// </summary>
    private void FillTriangles(int[] vertices, bool isFirst)
    {
        triangles.Insert(trianglesRange.b, vertices[2]);
        triangles.Insert(trianglesRange.b, vertices[5]);
        triangles.Insert(trianglesRange.b, isFirst ? verticesRange.a : verticesRange.a + duplicateVertsPerGap / 2);

        triangles.Insert(trianglesRange.b, vertices[4]);
        triangles.Insert(trianglesRange.b, vertices[1]);
        triangles.Insert(trianglesRange.b, vertices[0]);

        triangles.Insert(trianglesRange.b, vertices[3]);
        triangles.Insert(trianglesRange.b, vertices[4]);
        triangles.Insert(trianglesRange.b, vertices[0]);
        if (EventOnTrianglesRangeHasChanged != null)
            EventOnTrianglesRangeHasChanged(trianglesRange.b, 9, this);
        trianglesRange.b += 9;
    }

    private void AssignVertices()
    {
        AssignVertices(true, firstVerts, FirstGap);
        AssignVertices(false, secondsVerts, SecondGap);
    }

    /// <summary>
    /// Derives ring indices from the range end. The newest first-side ring is b-6..b-4, the newest
    /// second-side ring is b-3..b-1, and each previous ring is 6 lower. With a single segment (14
    /// vertices), the previous rings are instead the copies a+1..a+3 and a+5..a+7.
    /// </summary>
    private void AssignVertices(bool isFirst, int[] vertices, Quad quad)
    {
        int ringVertices = vertices.Length / 2;
        int offset = isFirst ? ringVertices : 0;
        for (int i = 0; i < ringVertices; i++)
        {
            vertices[(isFirst ? ringVertices : 0) + i] = verticesRange.b - offset - ringVertices + i;
        }
        if (verticesRange.b - verticesRange.a == duplicateVertsPerGap + verticesPerSegment)
        {
            offset = isFirst ? duplicateVertsPerGap / 2 : 0;
        }
        for (int i = 0; i < ringVertices; i++)
        {
            vertices[i + (isFirst ? 0 : ringVertices)] = verticesRange.b - vertices.Length - offset - ringVertices + i;
        }
    }

    /// <summary>
    /// Places the side's newest ring at dir: the bottom vertex below it and both top copies above
    /// it.
    /// </summary>
    private void SetSegmentVertices(bool isFirst, int[] vertices, Vector3 dir)
    {
        int offset = isFirst ? vertices.Length / 2 : 0;
        this.vertices[vertices[offset]] = dir - height;
        this.vertices[vertices[offset + 1]] = this.vertices[vertices[offset + 2]] = dir + height;
    }

    /// <summary>
    /// Moves the edge quad's lb and lt vertices to the same angle as the newest ring.
    /// </summary>
    private void SetGapVertices(Quad quad, Vector3 dir)
    {
        vertices[quad.lb] = dir - height;
        vertices[quad.lt] = dir + height;
    }

    private float GetScaledPercent(float nonScaledPercent)
    {
        return (nonScaledPercent - start) / length;
    }

    /// <summary>
    /// Rotates dir about the up axis by -360 times each edge position, so a position of 0.25 is a
    /// quarter turn.
    /// </summary>
    private void CalculateDirsByPercent(out Vector3 rightDir, out Vector3 leftDir, float percent)
    {
        rightDir = Quaternion.Euler(0, -360 * percent, 0) * dir;
        leftDir = Quaternion.Euler(0, -360 * InversePercent(percent), 0) * dir;
    }

    /// <summary>
    /// Receives verticesRange.EventOnRangeHasChanged, which the constructor subscribes.
    /// </summary>
    private void OnVerticesRangeHasChanged(int range)
    {
        Helper.UpdateTris(triangles, trianglesRange.a, trianglesRange.b, verticesRange.a, verticesRange.b, range);
    }

    /// <summary>
    /// Snaps the gap to whole segments. For example, 32 segments with position 0.25 and
    /// circumference 0.5 give segment 8 and 16 segments, so start is 0.25, length is 0.5, and the
    /// call returns 24. percent starts at start, so the gap begins with no vertices of its own.
    /// </summary>
    public int SetUp(Cylinder cylinder, int segments, float radius, float height, List<Vector3> vertices, List<int> triangles,
        int vertIndex, int trianglesIndex, GapSpawnInfo gapInfo)
    {
        float step = 1f / segments;
        int nonScaledStart = gapInfo.GetStart(segments);
        int nonScaledCircumference = (int)(segments * gapInfo.circumference);
        this.start = this.percent = step * nonScaledStart;
        this.length = step * nonScaledCircumference;
        this.vertices = vertices;
        this.triangles = triangles;
        this.step = step;
        this.cylinder = cylinder;
        dir = Vector3.forward * radius;
        this.height = Vector3.up * (height / 2);
        this.verticesRange.Set(vertIndex, vertIndex);
        this.trianglesRange.Set(trianglesIndex, trianglesIndex);
        return nonScaledStart + nonScaledCircumference;
    }

    #region Item
    protected bool isActive;
    protected Item item;

    public Item Item { get { return item; } }

    public virtual bool Update()
    {
        if (item != null)
            item.Upd();
        return false;
    }

    public virtual void OnDestroy()
    {
        DestroyRuby();
    }

    /// <summary>
    /// Parents the item to the cylinder and places it at the gap's center angle, pos units out
    /// along the rotated forward axis.
    /// </summary>
    public void SetItem(Item item, float pos)
    {
        this.item = item;
        item.transform.SetParent(cylinder.transform);
        item.transform.localPosition = Quaternion.Euler(0, Center * -360, 0) * (Vector3.forward * pos);
    }

    /// <summary>
    /// Detaches the item without collecting it, unlike DestroyRuby, which calls OnCollect first.
    /// </summary>
    public void OnPool()
    {
        if (item != null)
        {
            item.transform.parent = null;
            item = null;
        }
    }

    public void DestroyRuby()
    {
        if (item != null)
        {
            item.OnCollect();
            item = null;
        }
    }

    /// <summary>
    /// Inserts copies of q[offset] through q[offset+count-1] at list positions i onward. Percent
    /// passes offset 3, which copies ct, lbb, ltt and lttt.
    /// </summary>
    private void DuplicateQuadVerts(int i, int count, int offset, Quad q)
    {
        for (int j = i; j < i + count; j++)
        {
            vertices.Insert(j, vertices[q[offset + j - i]]);
        }
    }
    #endregion
}
