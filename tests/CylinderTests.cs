/*
 * Checks a Cylinder ring's mesh, sphere collision, IsOnCylinder answers, segment removal, pooling
 * and paint against a scene made by Build. Most tests rebuild cylinder 2 through Ring with
 * openings given in whole segments by Opening and Layout. They then step frames with scene.Wait
 * and read vertices, triangles and colors32 from the ring's MeshFilter mesh. Positions round the
 * ring are fractions of a turn, and Rim and Probe turn such a fraction into a point by rotating it
 * -360 * turn degrees about y from the +z axis. The scene field is set by Ring or Build and used
 * by the later waits of the same test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The ring: its openings and their animated fillers in one mesh, collisions, broken pieces,
/// pooling and paint. Scene rings are rebuilt with openings laid out here (in whole segments).
/// </summary>
public class CylinderTests : GameTest
{
    /// <summary>
    /// Set by Ring or by a test's own Build call and used by later Wait calls in the same test; it
    /// stays null until one of those runs.
    /// </summary>
    GameScene scene;

    static GapInfo Opening(int start, int length, float speed = 0, float offset = 0)
    {
        // Start and length are whole segments of a 32-segment turn: Opening(4, 6) passes 4/32 =
        // .125 and 6/32 = .1875 to GapSpawnInfo.
        var info = new GapInfo { gapSpawnInfo = new GapSpawnInfo(start / 32f, length / 32f) };
        // A speed of exactly zero gives a static opening with a fresh pool; any other speed gives
        // an AnimatedGap that ping-pongs at that speed from the given offset.
        if (speed == 0)
        {
            info.PutStaticGap(new Gap(), new Pool<Gap>());
            return info;
        }
        var gap = new AnimatedGap();
        gap.SetUp(speed, offset, AnimationMode.PingPong);
        info.PutAnimatedGap(gap, new Pool<AnimatedGap>());
        return info;
    }

    /// <summary>
    /// A static opening over segments 4-9 and animated ones over 12-19 and 22-29, made of the given
    /// gaps when they are reused from an earlier ring.
    /// </summary>
    static GapInfo[] Layout(Gap[] reuse = null)
    {
        // Spans 4-9, 12-19 and 22-29; the animated two run at speeds 1 and 1.5, the second
        // starting .3 into its cycle.
        var infos = new[] { Opening(4, 6), Opening(12, 8, 1f), Opening(22, 8, 1.5f, .3f) };
        if (reuse == null) return infos;
        // Reused gaps go into the same infos and are set up with the same speeds and offsets as
        // the fresh ones, so a ring built from them can be compared with one built from a plain
        // Layout(); reuse[1] and reuse[2] must be AnimatedGap or the casts throw.
        infos[0].PutStaticGap(reuse[0], new Pool<Gap>());
        for (int i = 1; i < 3; i++)
        {
            ((AnimatedGap)reuse[i]).SetUp(i == 1 ? 1f : 1.5f, i == 1 ? 0 : .3f, AnimationMode.PingPong);
            infos[i].PutAnimatedGap((AnimatedGap)reuse[i], new Pool<AnimatedGap>());
        }
        return infos;
    }

    /// <summary>
    /// Ring 3 of a built scene, pooled and created again with the given openings.
    /// </summary>
    Cylinder Ring(GapInfo[] gaps)
    {
        scene = Build();
        var ring = Helix.Instance.GetCylinder(2);
        // Pooling before Create makes every test start from a ring that went through OnPool as a
        // recycled one does; the 32 given to Create is the count the fractions in Opening are
        // divided by.
        ring.OnPool();
        ring.Create(gaps, 32);
        return ring;
    }

    static Mesh MeshOf(Cylinder ring) => ring.GetComponent<MeshFilter>().sharedMesh;

    static void AssertWhole(Mesh mesh)
    {
        Assert.Equal(0, mesh.triangles.Length % 3);
        Assert.All(mesh.triangles, t => Assert.InRange(t, 0, mesh.vertexCount - 1));
    }

    /// <summary>
    /// Rim point at radius .5 and height y: turn .25 rotates (0, y, .5) by -90 degrees about y,
    /// giving (-.5, y, 0).
    /// </summary>
    static Vector3 Rim(float turn, float y) => Quaternion.Euler(0, -360 * turn, 0) * new Vector3(0, y, .5f);

    Transform Probe(Cylinder ring, float turn, float dy = 0)
    {
        var probe = new GameObject("Probe").transform;
        probe.localScale = Vector3.one * .1f;
        // A probe of scale .1 at radius .25, inside the rim, at height dy from the ring's position
        // and at the same angle Rim uses.
        probe.position = ring.Position + Quaternion.Euler(0, -360 * turn, 0) * new Vector3(0, dy, .25f);
        return probe;
    }

    [Fact]
    public void AnimatedOpeningsKeepTheMeshWholeAndTheirEdgesWhereTheAnimationPutsThem()
    {
        var gaps = Layout();
        var ring = Ring(gaps);
        // Each entry repeats the gap, start segment, speed and offset that Layout gave it, so the
        // expected edges can be recomputed each frame.
        var animated = new[] { (gaps[1].Gap, 12, 1f, 0f), (gaps[2].Gap, 22, 1.5f, .3f) };
        // One frame first, so the counts recorded next belong to a mesh that has already been
        // animated.
        scene.Wait(1);
        int vertices = MeshOf(ring).vertexCount, triangles = MeshOf(ring).triangles.Length;
        // 240 frames are 4 s: two whole cycles of the first and three of the second.
        for (int frame = 0; frame < 240; frame++)
        {
            scene.Wait(1);
            var mesh = MeshOf(ring);
            AssertWhole(mesh);
            var v = mesh.vertices;
            foreach (var (gap, start, speed, offset) in animated)
            {
                // PingPong yields 0 to 1; the % 1f maps an exact 1 back to 0.
                float x = Mathf.PingPong(Time.time * speed + offset, 1) % 1f;
                // The first edge moves from the opening's start towards its centre, 4 segments in,
                // and the second mirrors it about the centre: with start 12 and Smoothstep01
                // giving 0, edge is 12/32 and 2 * center - edge is 20/32, the opening's two ends;
                // giving 1 puts both at 16/32.
                float edge = (start + Helper.Smoothstep01(x) * 4) / 32f, center = (start + 4) / 32f;
                // lb and lt are expected on the rim at heights -.5 and .5, within 1e-3.
                Assert.True((v[gap.FirstGap.lb] - Rim(edge, -.5f)).magnitude < 1e-3f, $"frame {frame}: first edge at {edge}");
                Assert.True((v[gap.FirstGap.lt] - Rim(edge, .5f)).magnitude < 1e-3f);
                Assert.True((v[gap.SecondGap.lb] - Rim(2 * center - edge, -.5f)).magnitude < 1e-3f, $"frame {frame}: second edge");
                // The filler's triangles use its own vertices, and those lie on its closed parts.
                for (int t = gap.TrianglesRange.a; t < gap.TrianglesRange.b; t++)
                    Assert.InRange(mesh.triangles[t], gap.VerticesRange.a, gap.VerticesRange.b - 1);
                // Vertices within .1 of the axis are skipped, as their angle means nothing there;
                // the rest must lie outside the open span between the two edges and within the
                // opening's 8 segments.
                for (int i = gap.VerticesRange.a; i < gap.VerticesRange.b; i++)
                    if (new Vector2(v[i].x, v[i].z).magnitude > .1f)
                    {
                        float turn = Helper.VectorCircleNormalizedPos(new Vector2(v[i].x, v[i].z), Vector2.up);
                        Assert.True(turn < edge + 1e-3f || turn > 2 * center - edge - 1e-3f, $"frame {frame}: filler vertex at {turn}");
                        Assert.InRange(turn, start / 32f - 1e-3f, (start + 8) / 32f + 1e-3f);
                    }
                // A side's midpoint must be on the ring, and the centre off it, only once that
                // side or the open span is wider than .002 of a turn.
                if (edge - start / 32f > .002f) Assert.True(ring.IsOnCylinder((start / 32f + edge) / 2));
                if (center - edge > .002f) Assert.False(ring.IsOnCylinder(center));
            }
        }
        // Animation moves vertices, but the counts must stay those recorded after the first frame.
        Assert.Equal(vertices, MeshOf(ring).vertexCount);
        Assert.Equal(triangles, MeshOf(ring).triangles.Length);
    }

    [Fact]
    public void SphereCollisionHitsSolidAndReportsTheOpeningItPasses()
    {
        // A static opening over segments 4-9 and an animated one over 12-19.
        var gaps = new[] { Opening(4, 6), Opening(12, 8, 1f) };
        var ring = Ring(gaps);
        var passed = new List<Gap>();
        // 20/32 is the first solid segment past the animated opening: the sphere hits and no
        // opening is reported.
        Assert.True(ring.SphereCollision(Probe(ring, 20 / 32f), passed.Add));
        Assert.Empty(passed);
        // 7/32 lies inside the static opening: no hit, and that gap is reported exactly once.
        Assert.False(ring.SphereCollision(Probe(ring, 7 / 32f), passed.Add));
        Assert.Same(gaps[0].Gap, Assert.Single(passed));
        // Half over the opening's edge, above the ring, and over a closed filler.
        Assert.True(ring.SphereCollision(Probe(ring, 4 / 32f), passed.Add));
        Assert.False(ring.SphereCollision(Probe(ring, 7 / 32f, .13f), passed.Add));
        // With Percent at 1 the probe at 16/32, the animated opening's centre, hits, and passed
        // still holds only the static gap.
        gaps[1].Gap.Percent = 1;
        Assert.True(ring.SphereCollision(Probe(ring, 16 / 32f), passed.Add));
        Assert.Single(passed);
    }

    [Fact]
    public void IsOnCylinderOverSolidOpeningsFillersAndBrokenPieces()
    {
        var gaps = new[] { Opening(4, 6), Opening(12, 8, 1f) };
        var ring = Ring(gaps);
        // 2.5 and 10.5 are solid segments either side of the static opening; 4.5 and 9.5 are its
        // first and last segments.
        Assert.True(ring.IsOnCylinder(2.5f / 32));
        Assert.False(ring.IsOnCylinder(4.5f / 32));
        Assert.False(ring.IsOnCylinder(9.5f / 32));
        Assert.True(ring.IsOnCylinder(10.5f / 32));
        gaps[1].Gap.Percent = 1;
        // With Percent 1, 12.5, the animated opening's first segment, is on the ring; at .5 it
        // still is, but 15.5, next to the centre, is not.
        Assert.True(ring.IsOnCylinder(12.5f / 32));
        gaps[1].Gap.Percent = .5f;
        Assert.True(ring.IsOnCylinder(12.5f / 32));
        Assert.False(ring.IsOnCylinder(15.5f / 32));
        // A half-width of .5/32 around 25.5/32 takes segment 25 alone, so 24 and 26 stay.
        ring.RemoveSegments(25.5f / 32, .5f / 32);
        Assert.False(ring.IsOnCylinder(25.5f / 32));
        Assert.True(ring.IsOnCylinder(24.5f / 32));
        Assert.True(ring.IsOnCylinder(26.5f / 32));
    }

    [Fact]
    public void RemoveSegmentsOnSolidCutsItsWedgesOnceWithParticles()
    {
        var gaps = new[] { Opening(4, 6), Opening(12, 8, 1f) };
        var ring = Ring(gaps);
        scene.Wait(1);
        // Index count after one frame, the base for the 9-index drops checked below.
        int triangles = MeshOf(ring).triangles.Length;
        Log.Clear();
        // Across ring position 0: segments 31, 0 and 1.
        ring.RemoveSegments(.5f / 32, 1f / 32);
        // Each broken segment removes 9 triangle indices and logs one SegmentDestroy particle
        // line: three segments give triangles - 27 and 3 lines.
        Assert.Equal(triangles - 3 * 9, MeshOf(ring).triangles.Length);
        Assert.Equal(3, Log.Count(l => l.StartsWith("particles SegmentDestroy")));
        Assert.All(new[] { 31, 0, 1 }, i => Assert.False(ring.IsOnCylinder((i + .5f) / 32)));
        // Segment 3 is solid, 4 and 5 are the opening: only 3 breaks.
        ring.RemoveSegments(4.5f / 32, 1f / 32);
        // The span 3.5-5.5 reaches segment 3 and the opening's first two segments; only segment 3
        // loses its 9 indices and adds a fourth line.
        Assert.Equal(triangles - 4 * 9, MeshOf(ring).triangles.Length);
        Assert.Equal(4, Log.Count(l => l.StartsWith("particles SegmentDestroy")));
        // Cutting the already broken 31, 0 and 1 again removes nothing more.
        ring.RemoveSegments(.5f / 32, 1f / 32);
        Assert.Equal(triangles - 4 * 9, MeshOf(ring).triangles.Length);
        // The filler goes on animating past the cut; a whole cycle later the mesh is the same.
        var cut = MeshOf(ring).triangles;
        // At the 1/60 s step implied by 240 frames being 4 s, 120 frames are 2 s, one PingPong
        // cycle at speed 1.
        for (int frame = 0; frame < 120; frame++)
        {
            scene.Wait(1);
            AssertWhole(MeshOf(ring));
        }
        Assert.Equal(cut, MeshOf(ring).triangles);
    }

    [Fact]
    public void RemoveSegmentsOnAnAnimatedOpeningDestroysItCollectsItsItemAndOpensItsFiller()
    {
        scene = Build();
        // A ring of the built helix whose only animated opening carries a ruby.
        var (index, gap) = scene.Rings.Where(r => r.Value != null && r.Value.Count(g => g.IsAnimated) == 1)
            .SelectMany(r => r.Value.Where(g => g.Gap.Item is Ruby).Select(g => (r.Key, g.Gap))).First();
        // index is a key of scene.Rings, used directly as the cylinder index, and its value is
        // that ring's GapInfo array.
        var ring = Helix.Instance.GetCylinder(index);
        var ruby = gap.Item;
        // own counts the ring's vertices without filler vertices: 2, plus 3 per segment, plus 4
        // per opening, so 2 + 96 + 12 = 110 for three openings; the cut must leave exactly this
        // many.
        int rubies = GameUIController.Instance.RubyCount, own = 2 + 3 * 32 + 4 * scene.Rings[index].Length;
        gap.Percent = 1;
        // Cleared so that only the cut's pieces are counted, expected as 2 *
        // Floor(Round(HalfFreeLength * 64) / 2 + .5): a HalfFreeLength of 4/32 is 8 half-segments,
        // Floor(4.5) = 4, so 8 lines.
        Log.Clear();
        // Half a segment either side of the opening's centre, cut with Percent at 1.
        ring.RemoveSegments(gap.Center, .5f / 32);
        Assert.False(ruby.gameObject.activeSelf);
        Assert.Null(gap.Item);
        Assert.Equal(rubies + 1, GameUIController.Instance.RubyCount);
        // The closed filler breaks from both edges: a pair of pieces a segment up to its centre.
        Assert.Equal(2 * Math.Floor(Math.Round(gap.HalfFreeLength * 64) / 2 + .5), Log.Count(l => l.StartsWith("particles SegmentDestroy")));
        // Only the ring's own vertices remain, still so 60 frames later, and both the centre and a
        // point .01 inside the free part's start are off the ring.
        Assert.Equal(own, MeshOf(ring).vertexCount);
        scene.Wait(60);
        Assert.Equal(own, MeshOf(ring).vertexCount);
        Assert.False(ring.IsOnCylinder(gap.Center));
        Assert.False(ring.IsOnCylinder(gap.Center - gap.HalfFreeLength + .01f));
        AssertWhole(MeshOf(ring));
    }

    [Fact]
    public void APooledRingIsCreatedAgainLikeAFreshOne()
    {
        var gaps = Layout();
        var ring = Ring(gaps);
        // A copy made before any frame passes or any cut is made, later created fresh from a new
        // Layout.
        var fresh = UnityEngine.Object.Instantiate(ring);
        // The animation runs 40 frames before two cuts: segments 31, 0 and 1, and the second
        // animated opening's centre.
        scene.Wait(40);
        ring.RemoveSegments(.5f / 32, 1f / 32);
        ring.RemoveSegments(gaps[2].Gap.Center, .5f / 32);
        // The damaged ring is pooled and created again from its own gaps, set up afresh by
        // Layout(reuse).
        ring.OnPool();
        ring.Create(Layout(gaps.Select(g => g.Gap).ToArray()), 32);
        fresh.Create(Layout(), 32);
        // Compared at once and again after 25 frames, since the increment clause waits, so the
        // animation state must match as well.
        for (int i = 0; i < 2; i++, scene.Wait(25))
        {
            Assert.Equal(MeshOf(fresh).vertices, MeshOf(ring).vertices);
            Assert.Equal(MeshOf(fresh).triangles, MeshOf(ring).triangles);
            Assert.Equal(MeshOf(fresh).colors32, MeshOf(ring).colors32);
        }
    }

    [Fact]
    public void SetColorsPaintsTheRingAndItsFillersOnEveryUpload()
    {
        var ring = Ring(Layout());
        // Ring 1 is not rebuilt by Ring; its first vertex carries the current theme's cylinder
        // colour.
        Assert.Equal((Color32)MyColors.ThemeManager.Instance.CurrentTheme.cylinder, MeshOf(Helix.Instance.GetCylinder(1)).colors32[0]);
        scene.Wait(20);
        // Painted after 20 frames of animation.
        ring.paint.SetColors(Color.red, Color.blue);
        // Checked at once and 7 frames later, so the colours must hold when the animated mesh is
        // uploaded again.
        for (int i = 0; i < 2; i++, scene.Wait(7))
        {
            var colors = MeshOf(ring).colors32;
            // 2 + 3 * 32 + 4 * 3 = 110 own vertices for Layout's three openings; every vertex
            // needs a colour, red on these and blue on all filler vertices after them.
            int own = 2 + 3 * 32 + 4 * 3;
            Assert.Equal(MeshOf(ring).vertexCount, colors.Length);
            Assert.True(colors.Length > own);
            Assert.All(colors.Take(own), c => Assert.Equal((Color32)Color.red, c));
            Assert.All(colors.Skip(own), c => Assert.Equal((Color32)Color.blue, c));
        }
    }
}
