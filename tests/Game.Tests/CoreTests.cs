/*
 * Checks small pieces of game logic that need no server or scene flow: the eased difficulty curve,
 * per-turn directions, 2D transform helpers, objects surviving a scene switch, and gift timing.
 * Each test builds its own inputs and reads results back through the same static or extension APIs
 * the game uses. The only shared state is the static difficulty keys set by GameDifficult.setup
 * and the UILog.isDebugMode flag. The base class resets both the engine and that flag before every
 * test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoreTests : EngineTest
{
    [Fact]
    public void DifficultyCurveEasesBetweenKeyLevels()
    {
        // Each row is stage, level, easing mode and easing type. The readings below bear this out:
        // stage 4 gives 15, which is halfway from 10 to 20, just as level 2 is halfway to the top
        // level 4.
        var keys = StageLevel.convertFromList(new List<float[]>
        {
            new float[] { 0, 0, (int)EasingMode.INOUT, (int)EasingType.Sine },
            new float[] { 4, 2, (int)EasingMode.NONE, (int)EasingType.Linear },
            new float[] { 6, 4, 0, 0 },
        });
        // Reading back the second key gives 3 and 1 for the mode and type it was built from, so
        // the enum values survive the round trip unchanged.
        Assert.Equal(new float[] { 4, 2, 3, 1 }, StageLevel.convertToList(keys)[1]);

        GameDifficult.setup(keys);
        // The value is min plus the level's share of the range. For stage 2, the sine in-out curve
        // at the midpoint of stages 0 to 4 gives level 1 of 4, so 10 + 10 * 1/4 = 12.5.
        Assert.Equal(10f, GameDifficult.getValueByStage(0, 10, 20));
        Assert.Equal(12.5f, GameDifficult.getValueByStage(2, 10, 20));
        // A quarter of the way along, a linear curve would give 11.25. The eased curve starts
        // slower, so the value must land below that.
        Assert.True(GameDifficult.getValueByStage(1, 10, 20) < 11.25f);
        Assert.Equal(15f, GameDifficult.getValueByStage(4, 10, 20));
        // The segment from stage 4 to 6 uses the linear key, so stage 5 is level 3 of 4, which
        // gives 17.5. Any stage past the last key gives the maximum of 20.
        Assert.Equal(17.5f, GameDifficult.getValueByStage(5, 10, 20));
        Assert.Equal(20f, GameDifficult.getValueByStage(99, 10, 20));

        // With two keys and a 0..30 range, the expected shares are 10 and 20, which sum to the
        // upper bound.
        float[] shares = GameDifficult.getValueByPercent(6, 0, 30, new[] { new StageLevel(0, 0) { easingMode = EasingMode.NONE }, new StageLevel(2, 1) });
        Assert.Equal(new[] { 10f, 20f }, shares);
    }

    [Fact]
    public void PlayerStateGivesDirectionsOfEachTurn()
    {
        // UP turns to 90 degrees and moves along +y. A state left at its default map type has no
        // direction: its rotation is -1 and its velocity is zero.
        var up = new PlayerState { mapType = MapType.UP };
        Assert.Equal(90f, up.GetRotate());
        Assert.Equal(new Vector3(0, 1), up.GetVelocity());
        Assert.Equal(new Vector3(1, 0), PlayerState.GetVelocity((int)MapType.RIGHT));
        Assert.Equal(-1f, new PlayerState().GetRotate());
        Assert.Equal(Vector3.zero, new PlayerState().GetVelocity());
    }

    [Fact]
    public void TransformExtensionsMoveInWorldOrLocalSpace()
    {
        // The parent sits at x = 10, so local and world positions of the child differ by exactly
        // that offset.
        var parent = new GameObject("parent").transform;
        parent.position = new Vector3(10, 0, 0);
        var child = new GameObject("child").transform;
        child.SetParent(parent, false);

        // Space.Self writes the local position, so world position becomes (10+1, 2, 3).
        child.SetPosition(new Vector3(1, 2, 3), Space.Self);
        Assert.Equal(new Vector3(11, 2, 3), child.GetPosition());
        // The two-number overload places the child in world space. World (5,5) minus the parent's
        // (10,0) gives local (-5,5), and z ends at 0.
        child.SetPosition(5, 5);
        Assert.Equal(new Vector3(-5, 5, 0), child.localPosition);
        // Only x and y are given, so the z scale comes back as 1.
        child.SetScale(2, 3);
        Assert.Equal(new Vector3(2, 3, 1), child.GetScale());
        // A world angle of 270 reads back as -90, so angles are compared within ±180, to three
        // decimals.
        child.SetRotation2D(270);
        Assert.Equal(-90f, child.GetRotation2D(), 3);
        // Turning the parent by 90 leaves the child's local angle at -90. Its world angle becomes
        // 90 + (-90) = 0.
        parent.SetRotation2D(90);
        Assert.Equal(-90f, child.GetRotation2D(Space.Self), 3);
        Assert.Equal(0f, child.GetRotation2D(), 3);
    }

    [Fact]
    public void DontDestroyKeepsItsObjectWhenTheMainSceneLoads()
    {
        // The splash scene makes one object carrying DontDestroy and one plain object, so the
        // switch to Main can tell the two apart.
        SceneManager.AddScene(0, "Splash", () =>
        {
            new GameObject("kept").AddComponent<DontDestroy>();
            new GameObject("dropped");
        });
        SceneManager.AddScene(1, "Main", () => new GameObject("main"));
        SceneManager.LoadScene(0);
        // One frame runs before the switch, so the splash objects have had a frame to run their
        // components.
        Engine.Frame(0.02f);

        SceneManager.LoadScene(1);
        Assert.NotNull(GameObject.Find("kept"));
        Assert.Null(GameObject.Find("dropped"));
        Assert.NotNull(GameObject.Find("main"));
    }

    [Fact]
    public void GiftDataTimesFollowEachBranch()
    {
        var next = new GiftData(GiftType.Coin);
        // Without debug mode, a new coin gift unlocks at the next 20:00: today if the hour is
        // before 20, otherwise tomorrow.
        DateTime expected = DateTime.Now.Hour < 20 ? DateTime.Today.AddHours(20) : DateTime.Today.AddDays(1).AddHours(20);
        Assert.Equal(expected.Ticks, next.timeClamp);
        Assert.Equal(15, next.value);

        // A timestamp of 1 tick lies long in the past, so this gift is already available.
        var unlocked = new GiftData(GiftType.Coin, 1L, 3);
        Assert.True(unlocked.timeClamp < DateTime.Now.Ticks);
        var given = new GiftData(GiftType.InfinityLive, 1234567L, 3, "x");
        Assert.Equal(1234567L, given.timeClamp);
        Assert.Equal(3, given.value);

        // Debug mode moves the unlock to about five minutes from now; the range allows one minute
        // either way.
        UILog.isDebugMode = true;
        Assert.InRange(new GiftData(GiftType.Coin).timeClamp, DateTime.Now.AddMinutes(4).Ticks, DateTime.Now.AddMinutes(6).Ticks);

        var at = new DateTime(2030, 1, 2, 3, 4, 5);
        // Passing a moment returns its own ticks. With no argument, the call picks the next slot:
        // 12:00 before noon, 20:00 before eight in the evening, otherwise 12:00 the next day.
        Assert.Equal(at.Ticks, GiftData.DateTimeToTicks(at));
        long slot = GiftData.DateTimeToTicks();
        DateTime now = DateTime.Now;
        DateTime want = now.Hour < 12 ? DateTime.Today.AddHours(12) : now.Hour < 20 ? DateTime.Today.AddHours(20) : DateTime.Today.AddDays(1).AddHours(12);
        Assert.Equal(want.Ticks, slot);
    }
}
