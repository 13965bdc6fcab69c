/*
 * Plays each job of the game through a scene from GameTest.Build and checks what a player would
 * see. Input goes through scene.Do with "click n", "key X", "pause" and "resume" strings, and
 * through scene.Press on named handlers. Jumps are timed by the Player extensions Jump, HitRing
 * and WaitFor, which wait for a click that passes the ring above and then for the outcome. Values
 * written to PlayerPrefs before Build shape the new scene. Build's seed fixes the random layout,
 * so a test that looks for a ruby or destroyer opening in a given ring relies on the seed it
 * passes. Checks read visibility, UI texts, PlayerPrefs and the engine lines gathered in Log.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using MyColors;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the game, played through the scene as the host builds it.
/// </summary>
public class JobTests : GameTest
{
    /// <summary>
    /// First throws when no scene object has the name, so a renamed object fails the test at the
    /// lookup rather than at the assertion.
    /// </summary>
    static GameObject Obj(string name) => Engine.SceneObjects.First(o => o.name == name);
    static bool Visible(string name) => Obj(name).activeInHierarchy;
    /// <summary>
    /// Looks for the first object that both has the name and carries a Text, so a non-text object
    /// with the same name is skipped.
    /// </summary>
    static string Text(string name) => Engine.SceneObjects.First(o => o.name == name && o.GetComponent<Text>() != null).GetComponent<Text>().text;
    /// <summary>
    /// Looked up anew on each use, so it still finds the ball after Build makes a new scene.
    /// </summary>
    static BallMovement Ball => UnityEngine.Object.FindObjectOfType<BallMovement>();
    static Helix Helix => Helix.Instance;

    [Fact]
    public void StartBuildsTheSavedLevelsHelixInItsThemeWithTheSavedPreset()
    {
        // Saved before Build so that the scene starts on level 4 with preset 0.
        PlayerPrefs.SetInt(Game.idLevel, 4);
        PlayerPrefs.SetInt("activePreset", 0);
        var scene = Build();
        Assert.Equal(4, scene.Get<Game>().Level);
        Assert.InRange(Helix.Height, 6, 9);
        // The bottom ring has no opening entry.
        Assert.Null(scene.Rings[0]);
        // The 32 sample points are the centres of 32 equal slots, (i + .5) / 32. Every one of them
        // is solid on ring 0.
        Assert.All(Enumerable.Range(0, 32), i => Assert.True(Helix.GetCylinder(0).IsOnCylinder((i + .5f) / 32)));
        for (int i = 1; i < Helix.Height; i++)
        {
            // Every ring above the bottom one has at least one open slot, and each of its animated
            // openings carries an item.
            Assert.Contains(Enumerable.Range(0, 32), s => !Helix.GetCylinder(i).IsOnCylinder((s + .5f) / 32));
            Assert.All(scene.Rings[i].Where(g => g.IsAnimated), g => Assert.NotNull(g.Gap.Item));
        }
        // The top ring holds a circle of 10 rubies. Collecting them ends the level in the
        // level-completion test.
        Assert.Equal(10, Helix.GetCylinder(Helix.Height - 1).GetComponentsInChildren<Ruby>().Length);
        var theme = ThemeManager.Instance.CurrentTheme;
        Assert.Equal(theme.ball.top, Ball.GetComponent<Ball>().GetColors().top);
        Assert.Contains((Color32)theme.cylinder, Helix.GetCylinder(1).GetComponent<MeshFilter>().sharedMesh.colors32);
        // Preset 0 gives a width of 540 and no bloom. By default the quality test sees 810, and
        // High gives 1080 with bloom.
        Assert.Equal(540, Screen.width);
        Assert.False(Camera.main.GetComponent<GameScene.Bloom>().enabled);
        var camera = Camera.main.transform;
        // Records the camera's offset from the ball so it can check after 10 frames that the
        // camera moved but kept its distance, to 3 decimal places.
        Vector3 offset = camera.position - Ball.transform.position, start = camera.position;
        float pos = Ball.CurrentPos;
        scene.Wait(10);
        Assert.NotEqual(pos, Ball.CurrentPos);
        Assert.True(Ball.PosIndicator.gameObject.activeInHierarchy);
        Assert.NotEqual(start, camera.position);
        Assert.Equal(offset.magnitude, (camera.position - Ball.transform.position).magnitude, 3);
    }

    [Fact]
    public void FirstClickOrTapStartsTheGameAndShowsTheScoreLaterOnesJump()
    {
        var scene = Build();
        Assert.False(Visible("Points"));
        // The first click only starts the game and shows a score of 0. No jump sound plays until
        // the second click.
        scene.Do("click 0");
        Assert.True(Visible("Points"));
        Assert.Equal("0", Text("Points"));
        Assert.DoesNotContain("sound Jump", Log);
        scene.Do("click 0");
        Assert.Contains("sound Jump", Log);

        Log.Clear();
        scene = Build(mobile: true);
        // On mobile the tap goes through the MobileInput handler. The second tap needs one more
        // frame before the jump sound is logged.
        scene.Press("MobileInput.OnClick", null);
        Assert.True(Visible("Points"));
        Assert.DoesNotContain("sound Jump", Log);
        scene.Press("MobileInput.OnClick", null);
        scene.Wait(1);
        Assert.Contains("sound Jump", Log);
    }

    [Fact]
    public void JumpThroughARingScoresWithThePopUpAndSavesTheRecord()
    {
        var scene = Build();
        scene.Do("click 0");
        // Worked scoring: the first landing scores streak 0 + 1 = 1, and the second scores streak
        // 1 + 1 = 2, which makes 3. The record is saved after each landing.
        Assert.True(scene.Jump());
        Assert.Equal(1, Helix.CurrentIndex);
        Assert.Equal("1", Text("Points"));
        Assert.Equal("+1", Text("PointsPopUp"));
        Assert.Equal(1, PlayerPrefs.GetInt(GameUIController.record));
        Assert.True(scene.Jump());
        Assert.Equal("3", Text("Points"));
        Assert.Equal("+2", Text("PointsPopUp"));
        Assert.Equal(3, PlayerPrefs.GetInt(GameUIController.record));
        // After two landings, cylinder 2 reports the same position as cylinder 0 and is inactive.
        Assert.Equal(Helix.GetCylinder(2).Position, Helix.GetCylinder(0).Position);
        Assert.False(Helix.GetCylinder(2).gameObject.activeSelf);
        // Landings leave sprite marks, which going to the menu later removes.
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>());
        foreach (var line in new[] { "trigger Main Camera.FadeOut", "trigger Main Camera.FadeIn", "sound Jump", "sound GroundCollision",
            "sound Strike1", "particles GroundCollision", "animation PointsPopUp" })
            Assert.Contains(line, Log);
    }

    [Fact]
    public void HittingARingOrLandingOverAnOpeningEndsTheGame()
    {
        var scene = Build();
        scene.Do("click 0");
        // A hit on the ring ends the run: the ball stops taking input, its mesh is hidden, and the
        // camera shakes.
        scene.HitRing();
        Assert.False(Ball.IsInteractable);
        Assert.False(Ball.GetComponent<MeshRenderer>().enabled);
        Assert.Contains("trigger Main Camera.Shake", Log);
        Assert.Contains("particles BallDestroy", Log);

        // Key C continues with a new run.
        scene.Do("key C");
        Assert.True(Ball.IsInteractable);
        // Landing over an opening keeps the ball drawn but stops input, and the ball falls below
        // the current ring within 20 frames.
        Assert.False(scene.Jump(onSolid: false));
        Assert.False(Ball.IsInteractable);
        Assert.True(Ball.GetComponent<MeshRenderer>().enabled);
        scene.Wait(20);
        Assert.True(Ball.transform.position.y < Helix.Current.Position.y);
        // Two games are counted, one for the hit and one for the fall.
        Assert.Equal(2, PlayerPrefs.GetInt(PlayerStats.gamesPlayedMemID));
    }

    /// <summary>Starts the game and lands SuperJumpCount jumps in a row.</summary>
    GameScene BankASuperJump()
    {
        // Seed 5 fixes the layout that this helper and its callers expect.
        var scene = Build(seed: 5);
        scene.Do("click 0");
        // SuperJumpCount landings in a row arm the super jump.
        for (int i = 0; i < Ball.SuperJumpCount; i++)
            Assert.True(scene.Jump());
        Assert.True(Ball.IsSuperJumpAvaliable);
        return scene;
    }

    [Fact]
    public void FourLandingsBankASuperJumpThatBreaksThroughTheRingAbove()
    {
        var scene = BankASuperJump();
        Assert.Contains("sound GotSuperJump", Log);
        Assert.Contains("particles SuperJumpFire", Log);
        Assert.False(Ball.GetComponentInChildren<TrailRenderer>().enabled);
        var ring = Helix.Next;
        // Counts the solid slots of the ring above before the hit. After a hit with button 1,
        // fewer slots are solid and the ball keeps playing.
        int solid = Enumerable.Range(0, 32).Count(s => ring.IsOnCylinder((s + .5f) / 32));
        scene.HitRing(button: 1);
        Assert.True(Ball.IsInteractable);
        Assert.True(Enumerable.Range(0, 32).Count(s => ring.IsOnCylinder((s + .5f) / 32)) < solid);
        Assert.Contains("trigger Main Camera.Explosion", Log);
        Assert.Contains("particles SegmentDestroy(Clone)", Log);
        Assert.True(Ball.GetComponentInChildren<TrailRenderer>().enabled);
    }

    [Fact]
    public void PassingARubyOpeningCollectsAndSavesARuby()
    {
        var scene = Build(seed: 5);
        // With seed 5, ring 1 has an opening holding a ruby, and the jump goes through that
        // opening.
        var gap = scene.Rings[1].First(g => g.Gap.Item is Ruby).Gap;
        var ruby = gap.Item;
        scene.Do("click 0");
        Assert.True(scene.Jump(gap));
        Assert.False(ruby.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(GameUIController.Rubies));
        Assert.Equal("1", Text("Rubies"));
        Assert.Contains("sound RubyCollect", Log);
    }

    [Fact]
    public void ADestroyerFliesTheBallThroughPowerRingsKeepingTheStreak()
    {
        var scene = Build(seed: 29);
        scene.Do("click 0");
        Assert.True(scene.Jump());
        // With seed 29, ring 2 has an opening holding a destroyer. onSolid null lets the jump land
        // anywhere, because the destroyer carries the ball on.
        var gap = scene.Rings[2].First(g => g.Gap.Item is Destroyer).Gap;
        scene.Jump(gap, onSolid: null);
        // From ring 1, the destroyer passes 4 power rings and lands on the next ring, so the index
        // becomes 1 + 4 + 1 = 6 within 120 frames.
        Assert.True(scene.WaitFor(() => Helix.CurrentIndex == 1 + 4 + 1, 120));
        Assert.True(Ball.IsInteractable);
        // Through power (4) rings, each destroyed, onto the fifth; each ring passed scores streak + 1.
        Assert.Equal(1 + 4 + 1, Helix.CurrentIndex);
        Assert.All(Enumerable.Range(2, 4), i => Assert.False(Helix.GetCylinder(i).gameObject.activeSelf));
        // Worked total: the first landing gives 1. The 5 rings passed from index 1 to 6 each score
        // streak 1 + 1 = 2, which is +10, and that makes 11. The streak stays at 2.
        Assert.Equal("11", Text("Points"));
        Assert.Equal("+10", Text("PointsPopUp"));
        Assert.Equal(2, Ball.SuperJumpStrike);
        Assert.Contains("sound DestroyerCollect", Log);
        Assert.Contains("particles SegmentDestroy(Clone)", Log);
    }

    [Fact]
    public void CollectingTheRubyCircleOnTheTopRingCompletesTheLevel()
    {
        // Level 4 is saved, and Next becomes null once the current ring is the top one.
        PlayerPrefs.SetInt(Game.idLevel, 4);
        var scene = Build(seed: 1);
        var ballColor = Ball.GetComponent<Ball>().GetColors().top;
        scene.Do("click 0");
        while (Helix.Next != null)
            Assert.True(scene.Jump());
        // After 90 frames the level has gone from 4 to 5 and is saved. The ball's colour has
        // changed, and the final menu shows the completed text. The won game counts as 1 played.
        scene.Wait(90);
        Assert.Equal(5, scene.Get<Game>().Level);
        Assert.Equal(5, PlayerPrefs.GetInt(Game.idLevel));
        Assert.NotEqual(ballColor, Ball.GetComponent<Ball>().GetColors().top);
        Assert.True(Visible("FinalMenu"));
        Assert.Equal(FinalMenu.LevelCompleted, Text("Result"));
        Assert.Contains("sound LevelCompleted", Log);
        Assert.Contains("particles Confetti(Clone)", Log);
        Assert.True(Visible("UnlockedIndicator"));
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerStats.gamesPlayedMemID));
        Assert.True(scene.Get<PlayerStats>().WonLastGame);
    }

    [Fact]
    public void SecondChanceYesPaysAndResumesNoGoesToGameOver()
    {
        // 10 rubies are saved, and Yes costs 5, which leaves 5.
        PlayerPrefs.SetInt(GameUIController.Rubies, 10);
        var scene = Build();
        scene.Do("click 0");
        scene.HitRing();
        Assert.True(Visible("SecondChance"));
        // Yes keeps the ball at the angle where it died, to 3 decimal places, and no final menu
        // comes after 40 frames.
        float angle = Ball.CurrentPos;
        scene.Press("SecondChanceView.OnBtnYes", null);
        Assert.False(Visible("SecondChance"));
        Assert.Equal(5, PlayerPrefs.GetInt(GameUIController.Rubies));
        Assert.True(Ball.IsInteractable);
        Assert.Equal(angle, Ball.CurrentPos, 3);
        scene.Wait(40);
        Assert.False(Visible("FinalMenu"));

        scene.Do("click 0"); // the click on the Yes button
        scene.HitRing();
        Assert.True(Visible("SecondChance"));
        // No takes nothing from the rubies. After 40 frames the panel is gone and the final menu
        // shows.
        scene.Press("SecondChanceView.OnBtnNo", null);
        scene.Wait(40);
        Assert.False(Visible("SecondChance"));
        Assert.True(Visible("FinalMenu"));
        Assert.Equal(5, PlayerPrefs.GetInt(GameUIController.Rubies));
    }

    [Fact]
    public void GameOverScreenShowsTryAgainScoreAndRecord()
    {
        var scene = Build();
        scene.Do("click 0");
        Assert.True(scene.Jump());
        scene.HitRing();
        // The final menu appears only after a delay, and 40 frames is enough for it.
        Assert.False(Visible("FinalMenu"));
        scene.Wait(40);
        Assert.True(Visible("FinalMenu"));
        Assert.Equal(FinalMenu.TryAgain, Text("Result"));
        // A first game scoring 1 shows the new-record text. The next game is lost at 0 and shows
        // "Record: 1".
        Assert.Equal("1", Text("Score"));
        Assert.Equal(FinalMenu.NewRecord, Text("Record"));
        Assert.Contains("sound GameOver", Log);
        Assert.Equal("1", Text("Points"));
        // Continuing resets the shown points to 0.
        scene.Do("key C");
        Assert.Equal("0", Text("Points"));
        scene.HitRing();
        scene.Wait(40);
        Assert.Equal("0", Text("Score"));
        Assert.Equal("Record: 1", Text("Record"));
    }

    [Fact]
    public void ContinueAndMenuBuildANewHelixHidePanelsAndClearSplashes()
    {
        var scene = Build();
        scene.Do("click 0");
        scene.HitRing();
        scene.Wait(40);
        Assert.True(Visible("FinalMenu"));
        // Keeps ring 1's opening list so the check can see that key C builds a new one.
        var rings = scene.Rings[1];
        scene.Do("key C");
        Assert.NotSame(rings, scene.Rings[1]);
        Assert.False(Visible("FinalMenu"));
        Assert.True(Ball.IsInteractable);

        Assert.True(scene.Jump());
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>());
        rings = scene.Rings[1];
        // Key R goes back to the menu: a new helix at index 0, with every sprite mark gone.
        scene.Do("key R");
        Assert.NotSame(rings, scene.Rings[1]);
        Assert.Equal(0, Helix.CurrentIndex);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>());
        Log.Clear();
        // The first click after the menu starts a game again, without the jump sound.
        scene.Do("click 0");
        Assert.DoesNotContain("sound Jump", Log);
    }

    [Fact]
    public void BallStoreChoosesBuysAndShowsAchievementProgress()
    {
        // 12 rubies minus the price of 10 leaves 2.
        PlayerPrefs.SetInt(GameUIController.Rubies, 12);
        var scene = Build(mobile: true);
        var filter = Ball.GetComponent<MeshFilter>();
        scene.Press("BallStoreManager.Open", null);
        Assert.True(Visible("BallStore"));
        // Escape while the store is open does not show the exit hint. After the store is closed
        // and one frame has passed, it does.
        scene.Do("key Escape");
        Assert.False(Visible("ExitHint"));

        scene.Press("BallStoreManager.OnSlotClick", "1");
        Assert.True(Visible("PriceInfo"));
        Assert.True(Visible("Buy"));
        Assert.Equal("10", Text("Price"));
        // Buying slot 1 saves it as the active item and puts the Gold mesh and material on the
        // ball. The material's colour is still the theme's ball colour.
        scene.Press("BallStoreManager.BuyBtn", null);
        Assert.Equal(2, PlayerPrefs.GetInt(GameUIController.Rubies));
        Assert.Equal(1, PlayerPrefs.GetInt(BallStoreManager.ACTIVE_ITEM));
        Assert.Equal("Gold", filter.sharedMesh.name);
        Assert.Equal("Gold", Ball.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal(ThemeManager.Instance.CurrentTheme.ball.top, Ball.GetComponent<MeshRenderer>().sharedMaterial.GetColor(global::Ball.WhiteColor));

        scene.Press("BallStoreManager.OnSlotClick", "2");
        Assert.True(Visible("AchievementInfo"));
        // Slot 2 is locked behind an achievement and shows its progress with fresh saved data.
        Assert.Equal("COMPLETE 5 LEVELS\n1/5", Text("AchievementText"));
        // Choosing slot 0 puts back the Classic mesh and saves 0.
        scene.Press("BallStoreManager.OnSlotClick", "0");
        Assert.Equal("Classic", filter.sharedMesh.name);
        Assert.Equal(0, PlayerPrefs.GetInt(BallStoreManager.ACTIVE_ITEM));

        scene.Press("BallStoreManager.Close", null);
        Assert.False(Visible("BallStore"));
        scene.Wait(1);
        scene.Do("key Escape");
        Assert.True(Visible("ExitHint"));
    }

    [Fact]
    public void QualityMenuAppliesAndSavesTheChosenPreset()
    {
        var scene = Build();
        Assert.Equal(810, Screen.width);
        scene.Press("QualitySettingsMenuController.Open", null);
        Assert.True(Visible("QualityMenu"));
        // The first child of each button marks the chosen preset, and Medium is chosen by default.
        Assert.True(Obj("Medium").transform.GetChild(0).gameObject.activeSelf);
        // Handler argument "2" picks High, which is saved, sets quality level 2 and width 1080,
        // and turns on bloom and HDR.
        scene.Press("QualitySettingsMenuController.HandleButton", "2");
        Assert.True(Obj("High").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Obj("Medium").transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("activePreset"));
        Assert.Equal(1080, Screen.width);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.True(Camera.main.GetComponent<GameScene.Bloom>().enabled);
        Assert.True(Camera.main.allowHDR);
    }

    [Fact]
    public void ScreenSettingsTogglesSetResolutionShadowsAndMsaa()
    {
        var scene = Build();
        // Handler arguments are passed as strings. Toggling on gives 720 x 1280, and toggling off
        // gives 1080 x 1920.
        scene.Press("ScreenScaleControl.OnScreenResToggle", "true");
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
        scene.Press("ScreenScaleControl.OnScreenResToggle", "false");
        Assert.Equal((1080, 1920), (Screen.width, Screen.height));
        scene.Press("ScreenScaleControl.OnShadowsToggle", "false");
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        // Shadows on means hard shadows only. MSAA on means 2 samples, and off means 0.
        scene.Press("ScreenScaleControl.OnShadowsToggle", "true");
        Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
        scene.Press("ScreenScaleControl.OnMSAAToggle", "true");
        Assert.Equal(2, QualitySettings.antiAliasing);
        scene.Press("ScreenScaleControl.OnMSAAToggle", "false");
        Assert.Equal(0, QualitySettings.antiAliasing);
    }

    [Fact]
    public void SoundsPlayOnlyWhileTheSavedAudioSettingIsOn()
    {
        // With audio saved as off, the full super-jump run plays no one-shot sound on either
        // source.
        PlayerPrefs.SetInt(AudioManger.isAudioOn, 0);
        var scene = BankASuperJump();
        Assert.DoesNotContain("sound Jump", Log);
        Assert.DoesNotContain("sound Strike1", Log);
        Assert.DoesNotContain("sound GotSuperJump", Log);
        Assert.Equal(0, scene.Get<AudioManger>().ASource.oneShotCount);
        Assert.Equal(0, Ball.GetComponent<AudioSource>().oneShotCount);
        // Turning audio on takes effect on the next jump without a rebuild.
        PlayerPrefs.SetInt(AudioManger.isAudioOn, 1);
        Assert.True(scene.Jump());
        Assert.Contains("sound Jump", Log);
        Assert.Contains("sound GroundCollision", Log);
    }

    [Fact]
    public void RatePromptComesAfterNGamesYesOpensTheLinkForGoodNoPostpones()
    {
        // Worked case: 6 saved games plus 1 lost gives 7, and the prompt shows. No postpones it to
        // game 7 + 15 = 22, so game 8 shows nothing. Setting 21 makes the next loss game 22, and
        // the prompt shows again.
        PlayerPrefs.SetInt(PlayerStats.gamesPlayedMemID, 6);
        var scene = Build();
        void LoseAndGoToMenu() { scene.Do("click 0"); scene.HitRing(); scene.Do("key R"); }
        LoseAndGoToMenu();
        Assert.True(Visible("RateGame"));
        scene.Press("RateGameView.NoBtn", null);
        Assert.False(Visible("RateGame"));
        Assert.Equal(7 + 15, PlayerPrefs.GetInt(RateGameView.showAfterGameMemID));
        LoseAndGoToMenu();
        Assert.False(Visible("RateGame"));

        PlayerPrefs.SetInt(PlayerStats.gamesPlayedMemID, 21);
        LoseAndGoToMenu();
        Assert.True(Visible("RateGame"));
        // Yes opens the store link, and no later loss shows the prompt again.
        scene.Press("RateGameView.YesBtn", null);
        Assert.Contains("open market://details?id=game", Log);
        LoseAndGoToMenu();
        Assert.False(Visible("RateGame"));
    }

    [Fact]
    public void EscapeShowsTheExitHintAndASecondEscapeQuits()
    {
        var scene = Build();
        // After 150 frames the hint has hidden itself. A single Escape does not quit even 30
        // frames later, but a second Escape while the hint shows does.
        scene.Wait(150);
        scene.Do("key Escape");
        Assert.True(Visible("ExitHint"));
        scene.Wait(150);
        Assert.False(Visible("ExitHint"));
        scene.Do("key Escape");
        scene.Wait(30);
        Assert.False(Engine.QuitRequested);
        scene.Do("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void PlayerStatsSaveGamesPlayedLastGameAndFirstRunDate()
    {
        var scene = Build();
        // The first-run date is written to a file under the test's data path when the scene is
        // built, and it lies within a minute of now.
        var file = DataPath + PlayerStats.FIRST_RUN_DATE;
        Assert.True(File.Exists(file));
        var first = scene.Get<PlayerStats>().FirstRunDate;
        Assert.InRange(DateTime.Now - first, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        scene.Do("click 0");
        scene.HitRing();
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerStats.gamesPlayedMemID));
        Assert.False(scene.Get<PlayerStats>().WonLastGame);
        // A rebuild keeps the first-run file untouched and reads back the same date and 1 game
        // played.
        var written = File.GetLastWriteTimeUtc(file);
        scene = Build();
        Assert.Equal(first, scene.Get<PlayerStats>().FirstRunDate);
        Assert.Equal(written, File.GetLastWriteTimeUtc(file));
        Assert.Equal(1, scene.Get<PlayerStats>().GamesPlayed);
    }

    [Fact]
    public void CameraFollowsStopsAtGameOverAndEffectsRestart()
    {
        var scene = Build();
        var camera = Camera.main.transform;
        var trail = Ball.GetComponentInChildren<TrailRenderer>();
        var dust = Obj("Dust").GetComponent<ParticleSystem>();
        Assert.Equal(ThemeManager.Instance.CurrentTheme.background.top, scene.Get<CameraVFX>().GetBackgroundColors().top);
        scene.Do("click 0");
        float height = camera.position.y;
        Assert.True(scene.Jump());
        // Each landing raises the camera by 0.5, checked to 2 decimal places.
        Assert.Equal(height + 0.5f, camera.position.y, 2);
        Assert.Contains("particles GroundCollision", Log);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>());

        // After a fall through an opening the camera stays still while the ball drops more than 1
        // below it.
        Assert.False(scene.Jump(onSolid: false));
        var stopped = camera.position;
        scene.Wait(20);
        Assert.Equal(stopped, camera.position);
        Assert.True(Ball.transform.position.y < stopped.y - 1);

        // Continuing plays the dust once, clears the trail once and brings the camera back to its
        // starting height.
        int plays = dust.playCount, clears = trail.clearCount;
        scene.Do("key C");
        scene.Wait(2);
        Assert.Equal(plays + 1, dust.playCount);
        Assert.Equal(clears + 1, trail.clearCount);
        Assert.Equal(height, camera.position.y, 2);
    }

    [Fact]
    public void AnalyticsActivateOnInitAndOnResume()
    {
        var scene = Build();
        Assert.True(FB.IsInitialized);
        Assert.Equal(1, FB.Activations);
        // Pausing does not activate analytics again, but resuming does.
        scene.Do("pause");
        Assert.Equal(1, FB.Activations);
        scene.Do("resume");
        Assert.Equal(2, FB.Activations);
    }

    [Fact]
    public void DebugToolsKeepTheCameraOnScreenAndApplyTheTrianglesOnU()
    {
        var scene = Build();
        Assert.NotNull(scene.Get<ColliderTriggerTest>());
        Assert.True(Camera.main.allowMSAA);
        Assert.False(Camera.main.forceIntoRenderTexture);
        var mesh = scene.Get<TrianglesTest>().GetComponent<MeshFilter>().sharedMesh;
        Assert.Empty(mesh.triangles);
        // Key U writes one triangle, with indices 0, 1, 2 over three vertices, into the test
        // object's empty mesh.
        scene.Do("key U");
        Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
        Assert.Equal(new[] { Vector3.zero, Vector3.up, Vector3.right }, mesh.vertices);
    }

    [Fact]
    public void ValueAssetsReturnTheirValues()
    {
        // Builds an asset from name-value pairs. For each name it walks the type and its base
        // types, because DeclaredOnly finds only fields declared on each level. Levels without the
        // field are skipped.
        T Asset<T>(params object[] fields) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            for (int i = 0; i < fields.Length; i += 2)
                for (var t = typeof(T); t != null; t = t.BaseType)
                    t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(asset, fields[i + 1]);
            return asset;
        }
        // 200 reads are enough to see the spread of the random assets.
        var reads = Enumerable.Range(0, 200);
        Assert.Equal(2.5f, Asset<FloatVariable>("value", 2.5f).Value);
        var random = Asset<RandomFloatVariable>("value", 1f, "secondValue", 3f);
        var floats = reads.Select(_ => random.Value).ToList();
        Assert.All(floats, f => Assert.InRange(f, 1f, 3f));
        // More than 100 distinct values out of 200 shows a continuous range rather than a few
        // fixed values.
        Assert.True(floats.Distinct().Count() > 100);
        var oneOf = Asset<OneOfFloatVariable>("value", 1f, "secondValue", 3f);
        // OneOfFloatVariable only ever returns one of its two values, and both of them appear.
        Assert.Equal(new[] { 1f, 3f }, reads.Select(_ => oneOf.Value).Distinct().OrderBy(f => f));
        Assert.Equal(7, Asset<IntVariable>("value", 7).Value);
        var randomInt = Asset<RandomInt>("value", 1, "maxValue", 3);
        // RandomInt includes maxValue: 1 to 3 yields 1, 2 and 3.
        Assert.Equal(new[] { 1, 2, 3 }, reads.Select(_ => randomInt.Value).Distinct().OrderBy(i => i));
        var vector = Asset<FloatVector3>("x", Asset<FloatVariable>("value", 1f), "y", random, "z", Asset<FloatVariable>("value", 5f)).Value;
        Assert.Equal(1f, vector.x);
        Assert.InRange(vector.y, 1f, 3f);
        Assert.Equal(5f, vector.z);
        // SimetricVector uses one random read for both x and z, and y is 1.
        var simetric = Asset<SimetricVector>("value", random).Value;
        Assert.Equal(simetric.x, simetric.z);
        Assert.InRange(simetric.x, 1f, 3f);
        Assert.Equal(1f, simetric.y);
    }

    [Fact]
    public void PoolsReuseRingsAndOpeningsAcrossHelices()
    {
        var scene = Build();
        // Saves the ring objects and openings so the check can see they are reused after key C.
        // Math.Min covers a new helix that is shorter.
        var rings = Enumerable.Range(0, Helix.Height).Select(Helix.GetCylinder).ToList();
        var gaps = scene.Rings.Values.Where(g => g != null).SelectMany(g => g).Select(g => g.Gap).ToList();
        scene.Do("key C");
        Assert.All(Enumerable.Range(0, Math.Min(rings.Count, Helix.Height)), i => Assert.Same(rings[i], Helix.GetCylinder(i)));
        Assert.Contains(scene.Rings.Values.Where(g => g != null).SelectMany(g => g), g => gaps.Contains(g.Gap));
        // After 30 frames, every triangle index of each reused ring mesh is still within its
        // vertex count.
        scene.Wait(30);
        for (int i = 0; i < Helix.Height; i++)
        {
            var mesh = Helix.GetCylinder(i).GetComponent<MeshFilter>().sharedMesh;
            Assert.All(mesh.triangles, t => Assert.InRange(t, 0, mesh.vertexCount - 1));
        }
    }
}
