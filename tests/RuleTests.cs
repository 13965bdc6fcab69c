/*
 * Tests the game's rules with xUnit, mostly through scenes built by the GameTest base: Start
 * builds a seeded scene and clicks once, and Jump and Climb move the ball ring by ring. Jump polls
 * the ring openings frame by frame and clicks only when the rise and landing will work. The scene
 * field, which Start and Build overwrite, and singletons such as Helix.Instance, Game.Instance and
 * GameUIController.Instance are shared by every helper and test. Tests write PlayerPrefs before
 * building when a value must be there at startup, and use Set to force private fields into states
 * no input reaches. Range, Quad, Interpolator and Helper are tested directly, without a scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths the jobs rest on, one test a rule group, driven through the
/// built scene where a program path reaches them.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Holds the most recently built scene. Ball, Jump and most tests read through it, so Start or
    /// Build must assign it first.
    /// </summary>
    GameScene scene;
    BallMovement Ball => scene.Get<BallMovement>();
    /// <summary>
    /// Finds the field with GetField, which returns null for a public field or one declared on a
    /// base class. A wrong name therefore fails with a NullReferenceException instead of doing
    /// nothing.
    /// </summary>
    static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

    /// <summary>
    /// The seed fixes the layout, which keeps the frame counts the tests wait for reproducible.
    /// Every Jump in these tests follows this click at frame 0.
    /// </summary>
    GameScene Start(int seed = 1)
    {
        scene = Build(seed: seed);
        scene.Do("click 0");
        return scene;
    }

    /// <summary>
    /// Ring position under the ball dp turns into a jump that starts with the next frame.
    /// </summary>
    float At(float dp) => 1 - (Ball.CurrentPos + 1f / 60 + dp) % 1;

    /// <summary>
    /// Clicks when the rise goes through a static opening without an item in the ring above and
    /// the landing is on its solid part (or, with die, when the rise meets its solid part), then
    /// waits for the landing or the game over. With twice, clicks again in mid-air.
    /// </summary>
    void Jump(bool die = false, bool twice = false)
    {
        var helix = Helix.Instance;
        // The second loop below watches this index to tell when the ball has reached another ring.
        int from = helix.CurrentIndex;
        // These are the openings of the ring above, the one the rise has to pass through.
        var gaps = scene.Rings[from + 1];
        // At turns an offset into a ring position under the ball. Without die, only openings that
        // are static and hold no item count. With die, every opening counts, so the die loop waits
        // until none lies over the path.
        bool Through(float dp, float half) => gaps.Any(g => (die || !g.IsAnimated && g.Gap.Item == null) && g.Gap.IsInGap(At(dp), half));
        // Step k checks an opening at offset .005 × (k + 1) with half-width .033. For k up to 3 it
        // also needs the landing point .14 further on to be solid on the next ring. For example, k
        // = 0 needs At(.005) in an opening and At(.14) on solid ground.
        bool Safe(int k) => Through(.005f * (k + 1), .033f) && (k > 3 || helix.Next.IsOnCylinder(At(.14f + .005f * k)));
        // Waits at most 240 frames for the window: all 13 safe steps hold, or with die, none of
        // the five offsets from .01 to .03 falls inside an opening of half-width .04. If the
        // window never comes, the click is sent anyway and the assertion at the end decides the
        // result.
        for (int f = 0; f < 240 && !(die ? Enumerable.Range(0, 5).All(k => !Through(.01f + .005f * k, .04f)) : Enumerable.Range(0, 13).All(Safe)); f++)
            scene.Wait(1);
        Input.QueueMouseUp(0);
        // Allows up to 90 frames for the ball to land on another ring or to stop being
        // interactable, which is how the die case shows the game is over.
        for (int f = 0; f < 90 && helix.CurrentIndex == from && Ball.IsInteractable; f++)
        {
            scene.Wait(1);
            // In the twice case, a second release ten frames into the rise checks that no mid-air
            // jump starts.
            if (twice && f == 10) Input.QueueMouseUp(0);
        }
        // The extra frame lets the assertion see the state after the frame in which the loop
        // condition changed.
        scene.Wait(1);
        // A normal jump must leave the ball interactable, and a deadly one must not.
        Assert.Equal(!die, Ball.IsInteractable);
    }

    void Climb()
    {
        // Climb stops when there is no next ring, that is, on the top ring. Each Jump asserts a
        // safe landing, so a failed climb ends the test.
        while (Helix.Instance.Next != null)
            Jump();
    }

    [Fact]
    public void GapGeneratorLaysOpeningsInsideOneTurnApartInWholeSegmentsShorterAtHigherLevels()
    {
        Build();
        var sizes = new Dictionary<int, List<int>>();
        int animatedLow = 0, animatedHigh = 0;
        foreach (int level in new[] { 1, 12 })
        {
            // Setting the level after Build overrides the level the scene loaded with. Reseeding
            // Unity's random generator for each seed fixes the 40 layouts per level.
            Game.Instance.Level = level;
            sizes[level] = new List<int>();
            for (int seed = 0; seed < 40; seed++)
            {
                UnityEngine.Random.InitState(seed);
                // Generate is given a segment size of 1/32. Sorting the openings by position lets
                // overlap be checked against the previous opening only.
                var gaps = GapGenerator.Instance.Generate(1f / 32).OrderBy(g => g.gapSpawnInfo.position).ToArray();
                Assert.InRange(gaps.Length, 2, 4);
                Assert.Contains(gaps, g => !g.IsAnimated);
                float end = -1;
                foreach (var g in gaps)
                {
                    // Both values are scaled to segments, so a position of .25 becomes start 8 and
                    // a circumference of .375 becomes length 12.
                    float start = g.gapSpawnInfo.position * 32, length = g.gapSpawnInfo.circumference * 32;
                    Assert.Equal(Math.Round(start), start, 4);
                    Assert.Equal(Math.Round(length), length, 4);
                    // Every opening spans 8 to 16 segments. A moving one must be at least 11.2,
                    // which in whole segments means at least 12.
                    Assert.InRange(length, .25f * 32, .5f * 32);
                    if (g.IsAnimated) Assert.True(length >= .35f * 32);
                    // Each start must be at least one segment past the previous end, which keeps a
                    // solid segment between openings. Starting end at -1 lets the first opening
                    // begin at 0.
                    Assert.True(start >= end + 1, $"seed {seed}: opening at {start} overlaps one ending at {end}");
                    end = start + length;
                    sizes[level].Add((int)Math.Round(length));
                    if (g.IsAnimated) { if (level == 1) animatedLow++; else animatedHigh++; }
                }
                // With the last end at most 31, even a first opening at 0 keeps one solid segment
                // between them across the wrap.
                Assert.True(end <= 31, $"seed {seed}: last opening ends at {end}, at the first one's edge");
            }
        }
        // Low levels keep the longest openings (at least 11 of 32 segments); high ones go shorter.
        Assert.True(sizes[1].Min() >= 11);
        Assert.True(sizes[12].Min() < 11);
        Assert.True(sizes[12].Average() < sizes[1].Average());
        // Over the same 40 seeds, level 12 must produce more moving openings than level 1.
        Assert.True(animatedHigh > animatedLow);
    }

    [Fact]
    public void StreakBanksASuperJumpAtTheCountAndOnlyFallsWhileBanked()
    {
        Start();
        var strikes = new List<int>();
        int banked = 0;
        Ball.EventOnStrikeChanged += strikes.Add;
        Ball.EventOnSuperJumpAvaliable += () => banked++;
        // Each safe landing raises the streak by one, up to 4, where a super jump is banked. The
        // fifth landing leaves it at 4, so the change event repeats 4 and the available event
        // fires only once.
        for (int i = 1; i <= 5; i++)
        {
            Jump();
            Assert.Equal(Math.Min(i, 4), Ball.SuperJumpStrike);
            Assert.Equal(i >= 4, Ball.IsSuperJumpAvaliable);
        }
        Assert.Equal(new[] { 1, 2, 3, 4, 4 }, strikes);
        Assert.Equal(1, banked);
        // A full turn clears the position indicator; a banked streak stays.
        scene.Wait(70);
        Assert.Equal(4, Ball.SuperJumpStrike);
        // No program path sets the streak during a super jump or above the count: the setter itself.
        var strike = typeof(BallMovement).GetProperty(nameof(BallMovement.SuperJumpStrike));
        // Lowering the count to 2 leaves the banked super jump in place.
        strike.SetValue(Ball, 2);
        Assert.Equal(2, Ball.SuperJumpStrike);
        Assert.True(Ball.IsSuperJumpAvaliable);
        typeof(BallMovement).GetProperty(nameof(BallMovement.IsSuperJumpAvaliable)).SetValue(Ball, false);
        // While a super jump is in progress, setting 9 must clamp to 4 without banking. Once the
        // flag is cleared, setting 4 banks again and fires the available event a second time.
        Set(Ball, "isSuperJumpNow", true);
        strike.SetValue(Ball, 9);
        Assert.Equal(4, Ball.SuperJumpStrike);
        Assert.False(Ball.IsSuperJumpAvaliable);
        Set(Ball, "isSuperJumpNow", false);
        strike.SetValue(Ball, 4);
        Assert.True(Ball.IsSuperJumpAvaliable);
        Assert.Equal(2, banked);
    }

    [Fact]
    public void ClearedPositionIndicatorBreaksAnUnbankedStreak()
    {
        Start();
        Jump();
        Assert.Equal(1, Ball.SuperJumpStrike);
        // After one landing the streak is 1. It must still be 1 after 50 frames and 0 by frame 65,
        // when the indicator is hidden.
        scene.Wait(50);
        Assert.Equal(1, Ball.SuperJumpStrike);
        scene.Wait(15);
        Assert.Equal(0, Ball.SuperJumpStrike);
        Assert.False(Ball.PosIndicator.gameObject.activeSelf);
    }

    [Fact]
    public void NoJumpInMidAirOrFromTheTopRing()
    {
        Start();
        int jumps = 0;
        Ball.EventOnStartJump += () => jumps++;
        Jump(twice: true);
        // One start-jump event shows that the mid-air release was ignored.
        Assert.Equal(1, jumps);
        Climb();
        jumps = 0;
        // On the top ring a click must start nothing within 30 frames, and the ball must stay
        // interactable at index Height - 1.
        scene.Do("click 0");
        scene.Wait(30);
        Assert.Equal(0, jumps);
        Assert.True(Ball.IsInteractable);
        Assert.Equal(Helix.Instance.Height - 1, Helix.Instance.CurrentIndex);
    }

    [Fact]
    public void AJumpStraightAfterALandingGoesForTheRingAbove()
    {
        Start();
        // Queuing a release at every grounding requests the next jump at the moment of landing. At
        // the check the ball is on ring 1 with a second jump already in the air, as the two jump
        // sounds show.
        Ball.EventOnBallGrounded += () => Input.QueueMouseUp(0);
        Assert.True(scene.Jump());
        Assert.Equal(1, Helix.Instance.CurrentIndex);
        Assert.Equal(2, Log.Count(l => l == "sound Jump"));
        // In the air the swap is done: ring 0 and the indicator are off, the left ring fades out.
        Assert.False(Helix.Instance.GetCylinder(0).gameObject.activeSelf);
        Assert.False(Ball.PosIndicator.gameObject.activeSelf);
        // The fading ring must be active at ring 1's height, the ring the ball is leaving.
        var fadeOut = Engine.SceneObjects.First(o => o.name == "FadeOutRing");
        Assert.True(fadeOut.activeSelf);
        Assert.Equal(Helix.Instance.GetCylinder(1).Position.y, fadeOut.transform.position.y, 3);
    }

    [Fact]
    public void AShorterHelixAfterAClimbLeavesNoRingOfTheOldOneActive()
    {
        Start();
        Jump();
        Jump();
        // Forces the rebuilt helix down to exactly two rings. The ball had climbed to ring 2, yet
        // only the two new Cylinder objects may stay active after key C.
        Set(Helix.Instance, "minLevelHeight", 2);
        Set(Helix.Instance, "randomLevelHeight", 0);
        scene.Do("key C");
        Assert.Equal(2, Helix.Instance.Height);
        Assert.Equal(2, Engine.SceneObjects.Count(o => o.activeSelf && o.GetComponent<Cylinder>() != null));
    }

    [Fact]
    public void AHelixBuildsItsRingsWithItsSegmentCount()
    {
        Start();
        // With 16 segments the rebuilt top ring's mesh is expected to have 2 + 3 × 16 = 50
        // vertices.
        Set(Helix.Instance, "cylinderSegments", 16);
        scene.Do("key C");
        // The top ring has no openings: a centre pair and three rim vertices a segment.
        Assert.Equal(2 + 3 * 16, Helix.Instance.GetCylinder(0).GetComponent<MeshFilter>().sharedMesh.vertexCount);
    }

    [Fact]
    public void RangeUpdateShiftsResizesOrIgnoresAndMoveMinMovesItsFloor()
    {
        var changes = new List<int>();
        var range = new Range(5, 5);
        range.EventOnRangeHasChanged += changes.Add;
        // Traced: (5,5) ignores -2 and 0, shifts by +4 to (9,9), then by -1 to (8,8). After
        // Set(5,10), +3 at 7 widens the range to (5,13), while +2 at 13 and -4 at 20 change
        // nothing. Only the three applied deltas reach the event.
        range.Update(3, -2);
        range.Update(5, 0);
        Assert.Equal((5, 5), (range.a, range.b));
        range.Update(5, 4);
        Assert.Equal((9, 9), (range.a, range.b));
        range.Update(2, -1);
        Assert.Equal((8, 8), (range.a, range.b));
        range.Set(5, 10);
        range.Update(7, 3);
        Assert.Equal((5, 13), (range.a, range.b));
        range.Update(13, 2);
        range.Update(20, -4);
        Assert.Equal((5, 13), (range.a, range.b));
        Assert.Equal(new[] { 4, -1, 3 }, changes);
        range.Set(5, 5);
        // After MoveMin(3) the range is (8,8) and refuses -1, so the floor has moved to 8.
        range.MoveMin(3);
        Assert.Equal((8, 8), (range.a, range.b));
        range.Update(8, -1);
        Assert.Equal((8, 8), (range.a, range.b));
    }

    [Fact]
    public void QuadIndexesLowerEdgeFirstAndMovesOnlyIndicesAboveOne()
    {
        var quad = new Quad(10, 11, 12, 13, 14, 0, 1);
        // Reading by index starts at the fourth argument: indices 0 to 3 give 13, 14, 0, 1,
        // indices 4 to 6 give 10, 11, 12, and index 7 gives -1. Writing index 4 sets lbb.
        Assert.Equal(new[] { 13, 14, 0, 1, 10, 11, 12, -1 }, Enumerable.Range(0, 8).Select(i => quad[i]));
        quad[4] = 20;
        Assert.Equal(20, quad.lbb);
        // Moving by 5 adds 5 only to values above 1: 13→18, 14→19, 20→25, 11→16, 12→17. The 0 and
        // the 1 stay.
        var moved = Quad.MoveQuad(quad, 5);
        Assert.Equal(new[] { 18, 19, 0, 1, 25, 16, 17 }, Enumerable.Range(0, 7).Select(i => moved[i]));
        Assert.True(quad.InRange(13));
        Assert.False(quad.InRange(14));
    }

    [Fact]
    public void PositionIndicatorTrimsAStepAtATimeWrapsAndHidesWhenEmpty()
    {
        scene = Build();
        var indicator = Ball.PosIndicator;
        var mesh = indicator.GetComponent<MeshFilter>().sharedMesh;
        var material = indicator.GetComponent<MeshRenderer>().sharedMaterial;
        int cleared = 0;
        indicator.EventOnIndicatorCleared += () => cleared++;
        // At .98 with radius .25 the mesh has 66 vertices, that is 33 edge pairs, and 32 quads of
        // six indices each.
        indicator.SetUp(.98f, .25f, Vector3.zero);
        Assert.Equal(66, mesh.vertexCount);
        Assert.Equal(32 * 6, mesh.triangles.Length);
        Assert.All(mesh.triangles, t => Assert.InRange(t, 0, 65));
        // Across 0: .98 to .02 is .04, one and a bit steps from .98's place in its step.
        indicator.P = .02f;
        Assert.Equal(64, mesh.vertexCount);
        Assert.Equal(31 * 6, mesh.triangles.Length);
        Assert.True((mesh.vertices[63] - Quaternion.Euler(0, .02f * 360, 0) * new Vector3(0, 0, .25f + .025f)).magnitude < 1e-4f);
        // After this move P reads .96, not .02, and the material alpha follows it.
        Assert.Equal(.96f, indicator.P, 4);
        Assert.Equal(.96f, material.color.a, 4);
        indicator.P = .5f;
        Assert.Equal(.48f, indicator.P, 4);
        // At .5 the reading is .48 and 17 quads are gone, two vertices each, leaving 66 - 34 = 32.
        Assert.Equal(66 - 2 * 17, mesh.vertexCount);
        Assert.True(indicator.gameObject.activeSelf);
        Assert.Equal(0, cleared);
        indicator.P = .975f;
        Assert.Empty(mesh.triangles);
        Assert.False(indicator.gameObject.activeSelf);
        indicator.P = .99f;
        // By .99 the cleared event has fired once and alpha is 0.
        Assert.Equal(1, cleared);
        Assert.Equal(0f, material.color.a);
        // Set up again just behind a ring that still has segments: the new ring shows whole.
        indicator.SetUp(.5f, .25f, Vector3.zero);
        // Moving to .6 trims the .5 ring only partway. Setting up at .59 must then show a full
        // 66-vertex ring without firing the cleared event.
        indicator.P = .6f;
        indicator.SetUp(.59f, .25f, Vector3.zero);
        Assert.True(indicator.gameObject.activeSelf);
        Assert.Equal(66, mesh.vertexCount);
        Assert.Equal(1, cleared);
    }

    [Fact]
    public void PointsArePassedRingsTimesStreakPlusOneAndTheRecordOutlivesTheDelayedReset()
    {
        Start();
        var ui = GameUIController.Instance;
        Jump();
        Jump();
        // Points follow rings × (streak + 1): the first landing gives 1 × 1 and the second 1 × 2,
        // for 3. The record is saved at 3 straight away.
        Assert.Equal(3, ui.PointsCount);
        Assert.Equal(3, PlayerPrefs.GetInt(GameUIController.record));
        Jump(die: true);
        scene.Wait(40);
        Assert.Equal(3, ui.PointsCount);
        Assert.Equal("3", ui.StrPoints);
        // After the death, key C resets the count and its text to 0. One landing then scores 1,
        // while the record stays 3.
        scene.Do("key C");
        Assert.Equal(0, ui.PointsCount);
        Assert.Equal("0", ui.StrPoints);
        Jump();
        Assert.Equal(1, ui.PointsCount);
        Assert.Equal(3, ui.Record);
    }

    [Theory]
    [InlineData(5, true)]
    [InlineData(4, false)]
    public void SecondChanceIsOfferedFromExactlyItsPrice(int rubies, bool offered)
    {
        // Five rubies is the boundary: at 5 the offer replaces the final menu, at 4 the final menu
        // shows. Showing the offer spends nothing in either case.
        PlayerPrefs.SetInt(GameUIController.Rubies, rubies);
        Start();
        Jump(die: true);
        scene.Wait(40);
        Assert.Equal(offered, scene.Get<SecondChanceView>().gameObject.activeSelf);
        Assert.Equal(!offered, scene.Get<FinalMenu>().gameObject.activeInHierarchy);
        Assert.Equal(rubies, GameUIController.Instance.RubyCount);
    }

    [Fact]
    public void RatePromptComesAfterItsIntervalsAndNeverAfterYes()
    {
        scene = Build();
        var view = scene.Get<RateGameView>().gameObject;
        // Key R triggers the check. The prompt stays hidden at 6 games and shows at 7; after No it
        // stays hidden at 21 and shows at 22.
        foreach (var (games, shown) in new[] { (6, false), (7, true) })
        {
            PlayerPrefs.SetInt(PlayerStats.gamesPlayedMemID, games);
            scene.Do("key R");
            Assert.Equal(shown, view.activeSelf);
        }
        scene.Press("RateGameView.NoBtn", null);
        Assert.False(view.activeSelf);
        foreach (var (games, shown) in new[] { (21, false), (22, true) })
        {
            PlayerPrefs.SetInt(PlayerStats.gamesPlayedMemID, games);
            scene.Do("key R");
            Assert.Equal(shown, view.activeSelf);
        }
        scene.Press("RateGameView.YesBtn", null);
        Assert.Contains("open market://details?id=game", Log);
        // After Yes, 60 games shows nothing, and neither does a freshly built scene.
        PlayerPrefs.SetInt(PlayerStats.gamesPlayedMemID, 60);
        scene.Do("key R");
        Assert.False(view.activeSelf);
        scene = Build();
        scene.Do("key R");
        Assert.False(scene.Get<RateGameView>().gameObject.activeSelf);
    }

    [Fact]
    public void RatePromptSetToAskOnlyAfterAWinWaitsForTheNextWin()
    {
        PlayerPrefs.SetInt(PlayerStats.gamesPlayedMemID, 7);
        Start();
        var view = scene.Get<RateGameView>();
        // With askOnlyAfterWin forced on, a lost game at 7 games shows nothing. A full climb sets
        // WonLastGame, and the next check shows the prompt.
        Set(view, "askOnlyAfterWin", true);
        Jump(die: true);
        scene.Do("key R");
        Assert.False(view.gameObject.activeSelf);
        scene.Do("click 0");
        Climb();
        Assert.True(PlayerStats.Instance.WonLastGame);
        scene.Do("key R");
        Assert.True(view.gameObject.activeSelf);
    }

    [Fact]
    public void StoreShowsBuyOnlyWhenAffordableAndUnlocksByEitherFlag()
    {
        PlayerPrefs.SetInt(GameUIController.Rubies, 9);
        scene = Build();
        var store = scene.Get<BallStoreManager>();
        GameObject Panel(string name) => store.transform.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        var classic = store.ActiveBall;
        int changes = 0;
        store.EventOnActiveItemChanged += _ => changes++;
        store.Open();
        // With 9 rubies, Gold's slot shows its price but no Buy button. At 10 the Buy button
        // appears, and buying spends all 10.
        store.OnSlotClick(1);
        Assert.True(Panel("PriceInfo").activeSelf);
        Assert.False(Panel("Buy").activeSelf);
        GameUIController.Instance.RubyCount = 10;
        store.OnSlotClick(1);
        Assert.True(Panel("Buy").activeSelf);
        // Clicking the active skin changes nothing, not even the open price panel.
        store.OnSlotClick(0);
        Assert.True(Panel("PriceInfo").activeSelf);
        Assert.Equal(0, changes);
        store.BuyBtn();
        Assert.Equal(0, GameUIController.Instance.RubyCount);
        var gold = store.ActiveBall;
        Assert.Equal("Gold", gold.name);
        Assert.True(gold.IsUnlocked);
        // The saved flag can lock a bought skin again; the inspector flag keeps Classic unlocked.
        classic.IsUnlocked = false;
        // Classic becomes active even with its saved flag false. Gold, once its flag is cleared,
        // only reopens the price panel. The change count covers the two activations: Gold, then
        // Classic.
        store.OnSlotClick(0);
        Assert.Same(classic, store.ActiveBall);
        gold.IsUnlocked = false;
        store.OnSlotClick(1);
        Assert.Same(classic, store.ActiveBall);
        Assert.True(Panel("PriceInfo").activeSelf);
        Assert.Equal(2, changes);
    }

    [Fact]
    public void LevelCompletionShowsTheUnlockIndicatorForSkinsItUnlocks()
    {
        // The climb completes level 4, and the wait of up to 120 frames covers the move to level
        // 5.
        PlayerPrefs.SetInt(Game.idLevel, 4);
        Start();
        var store = scene.Get<BallStoreManager>();
        var parts = store.transform.GetComponentsInChildren<Transform>(true);
        bool Locked(string skin) => parts.First(t => t.name == "Locked" && t.parent.name == "Slot " + skin).gameObject.activeSelf;
        var indicator = scene.Get<GameUIController>().transform.GetComponentsInChildren<Transform>(true).First(t => t.name == "UnlockedIndicator").gameObject;
        Assert.True(Locked("Star"));
        Climb();
        for (int f = 0; f < 120 && Game.Instance.Level == 4; f++)
            scene.Wait(1);
        Assert.Equal(5, Game.Instance.Level);
        Assert.True(indicator.activeSelf);
        // Reaching level 5 unlocks Star and shows the indicator, while Veteran stays locked.
        // Opening the store hides the indicator.
        Assert.False(Locked("Star"));
        Assert.True(Locked("Veteran"));
        store.Open();
        Assert.False(indicator.activeSelf);
    }

    [Theory]
    [InlineData(4, 6.9, false)]
    [InlineData(5, 7.01, true)]
    public void AchievementsUnlockAtTheirThresholdsAndShowProgressTillThen(int level, double days, bool unlocked)
    {
        PlayerPrefs.SetInt(Game.idLevel, level);
        PlayerPrefs.SetInt(PlayerStats.FIRST_RUN_DATE, 1);
        // The saved first-run date puts the run a fraction of a day on either side of 7 days. The
        // int cast truncates 6.9 to 6 in the progress text.
        Saver.Save(PlayerStats.FIRST_RUN_DATE, DateTime.Now.AddDays(-days));
        scene = Build();
        var store = scene.Get<BallStoreManager>();
        var text = scene.Components.OfType<UnityEngine.UI.Text>().First(t => t.name == "AchievementText");
        store.Open();
        foreach (var (slot, info) in new[] { (2, $"COMPLETE 5 LEVELS\n{level}/5"), (3, $"PLAY THE GAME FOR 7 DAYS\n{(int)days}/7") })
        {
            // Clearing the text first means an empty result shows nothing was written. Clicking
            // slot 0 afterwards makes Classic active again before the next slot.
            text.text = "";
            store.OnSlotClick(slot);
            Assert.Equal(unlocked ? slot : 0, PlayerPrefs.GetInt(BallStoreManager.ACTIVE_ITEM));
            Assert.Equal(unlocked ? "" : info, text.text);
            store.OnSlotClick(0);
        }
    }

    [Fact]
    public void InterpolatorsRunFromStartToEndMonotonicallyWithTheirEasing()
    {
        var plain = new Interpolator<float>(0, 10, Mathf.Lerp);
        // A fresh interpolator counts as finished until Reset. Interpolate takes a step fraction,
        // so .25 of the way from 0 to 10 gives 2.5.
        Assert.True(plain.IsInterpolated);
        plain.Reset();
        Assert.False(plain.IsInterpolated);
        Assert.Equal(2.5f, plain.Interpolate(.25f), 4);
        var kinds = new Interpolator<float>[]
        {
            plain, new SmoothInterpolator<float>(0, 10, Mathf.Lerp), new SmoothStartInterpolator<float>(0, 10, Mathf.Lerp),
            new SmoothFinishInterpolator<float>(0, 10, Mathf.Lerp),
        };
        var quarter = new List<float>();
        foreach (var i in kinds)
        {
            // Each kind runs 16 steps of 1/16. Its value must never fall, it must report finished
            // at exactly step 16, and it must end at 10. The values at steps 4 and 8 are kept for
            // the easing check.
            i.Reuse(0, 10);
            Assert.Equal(0f, i.Interpolate(0), 4);
            float last = 0;
            for (int step = 1; step <= 16; step++)
            {
                float value = i.Interpolate(1 / 16f);
                Assert.True(value >= last, $"{i.GetType().Name} goes back at step {step}");
                Assert.Equal(step == 16, i.IsInterpolated);
                if (step == 4 || step == 8) quarter.Add(value);
                last = value;
            }
            Assert.Equal(10f, last, 3);
            i.IsInterpolated = true;
            Assert.True(i.IsInterpolated, i.GetType().Name + " is done");
        }
        // At a quarter and a half: plain is linear, Smooth symmetric and eased, SmoothStart slow
        // first, SmoothFinish slow last.
        Assert.Equal(new[] { 2.5f, 5f, 1.5625f, 5f }, quarter.Take(4).Select(v => (float)Math.Round(v, 4)));
        // Smooth's 1.5625 at a quarter matches 3t² - 2t³ = .15625 at t = .25, times 10.
        // SmoothStart must stay below both of Smooth's values, and SmoothFinish must stay above
        // both of plain's.
        Assert.True(quarter[4] < 1.5625f && quarter[5] < 5);
        Assert.True(quarter[6] > 2.5f && quarter[7] > 5);
        // The expected 3.5 equals 2 + 2 × (.5 + .25).
        plain.Reuse(2, 4, .5f);
        Assert.Equal(3.5f, plain.Interpolate(.25f), 4);
    }

    [Fact]
    public void HelperAnglesRangesModuloAndIndexShifts()
    {
        Assert.True(Helper.IsInRange(.5f, .1f, .5f, .05f));
        Assert.False(Helper.IsInRange(.5f, .1f, .58f, .05f));
        Assert.False(Helper.IsInRange(.5f, .25f, .625f, .125f));
        Assert.Equal(270f, Helper.SignedAngleTo360(-90));
        Assert.Equal(90f, Helper.SignedAngleTo360(90));
        // Positions are turns counted from the up reference, so left gives .25 and right gives
        // .75.
        Assert.Equal(0f, Helper.VectorCircleNormalizedPos(Vector2.up, Vector2.up), 4);
        Assert.Equal(.25f, Helper.VectorCircleNormalizedPos(new Vector2(-1, 0), Vector2.up), 4);
        Assert.Equal(.75f, Helper.VectorCircleNormalizedPos(new Vector2(1, 0), Vector2.up), 4);
        // Mod never returns a negative value: -1 gives 31, and -32 gives 0.
        Assert.Equal(new[] { 31, 0, 1, 0 }, new[] { -1, -32, 33, 0 }.Select(v => Helper.Mod(v, 32)));
        // .26 is 8.32 steps and gives 9/32, while exactly .25 gives 8/32, so ClosestFloat rounds
        // up.
        Assert.Equal(9 / 32f, Helper.ClosestFloat(.26f, 1 / 32f), 5);
        Assert.Equal(8 / 32f, Helper.ClosestFloat(.25f, 1 / 32f), 5);
        // The bit argument is a mask value, so 8, 4 and 2 read the bits of 0b1010 as 1, 0, 1.
        Assert.Equal(new[] { 1, 0, 1 }, new[] { 8, 4, 2 }.Select(bit => Helper.GetBit(0b1010, bit)));
        Assert.Equal(new[] { 8, 1 }, new[] { 9, 2 }.Select(Helper.SetBit));
        var triangles = new List<int> { 1, 5, 6, 8, 4, 5 };
        // Only the two entries starting at position 1 change, each rising by 2 (5→7, 6→8). The
        // later 5 is untouched.
        Helper.UpdateTris(triangles, 1, 5, 7, 10, 2);
        Assert.Equal(new[] { 1, 7, 8, 8, 4, 5 }, triangles);
    }
}
