/*
 * Turns note times into roads made of straight and turn pieces, and checks which notes get narrow
 * (small) roads and jumps. The constructor sets the static stage, track and config that the road
 * builders read. The theory rebuilds the same picks with GameLevelHelper and GameLevelHelperv2 to
 * check the road flags against them. Other tests call the helpers directly on short hand-made
 * lists, so their results can be traced note by note.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RoadTests
{
    const float Speed = 0.135f;
    const float MinSpeed = 0.12f;

    public RoadTests()
    {
        // The road builders read these statics: track index 40, level 2, and easy mode off.
        GameUIManager.GameConfig = new GameConfig();
        GameUIManager.curStage = new Stage { numb = 1 };
        GameUIManager.curTrack = new Track { index = 40, level = 2, name = "song" };
        GameUIManager.easyMode = false;
    }

    /// <summary>Ten groups of a three-note chain (0.2 s apart), then notes 0.6 s and 0.4 s later; groups start 2 s apart.</summary>
    static List<float> Times()
    {
        // Group g starts at 1 + 2g, so group 0 gives 1, 1.2, 1.4, 2, 2.4 and the last note is
        // 20.4. There are 50 times in all.
        return Enumerable.Range(0, 10).SelectMany(g => new[] { 0f, 0.2f, 0.4f, 1f, 1.4f }.Select(o => 1f + 2f * g + o)).ToList();
    }

    static List<NoteData> Notes()
    {
        return Times().Select(t => new NoteData { atTime = t }).ToList();
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void EachVersionBuildsStraightsAndTurnsWithJumpsAndNarrowRoadsWhereChosen(int version)
    {
        List<PlayerState> road = version == 0 ? MidiToGame.MidiToStepsCode(Notes(), Speed, MinSpeed)
            : version == 1 ? MidiToGame.MidiToStepsCodev1(Notes(), 40, Speed, MinSpeed)
            : MidiToGame.MidiToStepsCodev2(Notes(), 40, Speed, MinSpeed);

        // Each note adds one pair of pieces and the start adds one more: 2 * (50 + 1) = 102.
        Assert.Equal(2 * (Times().Count + 1), road.Count);
        MapType last = MapType.UP;
        for (int i = 0; i < road.Count; i++)
        {
            // Even entries are plain pieces and odd ones are turns. A turn that repeats the
            // previous direction, starting from UP, must be a jump, and turns are never narrow.
            Assert.Equal(i % 2 == 0, road[i].mapType == MapType.NORMAL);
            if (i % 2 == 1)
            {
                Assert.Equal(road[i].mapType == last, road[i].isJump);
                Assert.False(road[i].isSmall);
                last = road[i].mapType;
            }
        }
        if (version == 0)
        {
            return;
        }

        // The helpers take padded times: a lead-in one second before the first note (0) and a tail
        // two seconds after the last (22.4).
        List<double> t = Times().Select(x => (double)x).ToList();
        t.Insert(0, t[0] - 1d);
        t.Add(t[t.Count - 1] + 2);
        // 60 * 0.145 = 8.7, so msDefault ≈ 0.115 and minSmall = 3 / 8.7 ≈ 0.345.
        float msDefault = 1f / (60f * 0.145f);
        float minSmall = 3f / (0.145f * 60f);
        float minJump = (MidiToGame.jumpDistance + 1) / (Speed * 60f);
        List<int> pages;
        List<int> values;
        List<double> chain = version == 1 ? GameLevelHelper.GetSmallAtChainValid(t, 40, minSmall, msDefault, 1f / (60f * Speed)) : GameLevelHelperv2.GetSmallAtChainValid(t, 40, minSmall, msDefault, 0, 24f);
        // Narrow roads are the chain picks plus the general picks, and jumps are chosen from notes
        // not already narrow. The road's flags must match both lists exactly.
        List<double> small = chain.Concat(version == 1 ? GameLevelHelper.GetSmallValid(t, chain, 40, minSmall, out pages, out values) : GameLevelHelperv2.GetSmallValid(t, chain, 40, minSmall, 0, 36f)).ToList();
        List<double> jumps = version == 1 ? GameLevelHelper.GetJumpValid(t, small, 40, minJump, out pages, out values) : GameLevelHelperv2.GetJumpValid(t, small, 40, minJump, 9f, 48f);
        Assert.NotEmpty(chain);
        Assert.Equal(small.Select(x => (float)x).OrderBy(x => x), road.Where(x => x.isSmall).Select(x => x.atTime).OrderBy(x => x));
        Assert.Equal(jumps.Select(x => (float)x).OrderBy(x => x), road.Where(x => x.isJump).Select(x => x.atTime).OrderBy(x => x));
    }

    [Fact]
    public void AnalysisForGameLevelRunsThePicksAndReturnsAnEmptyLog()
    {
        Assert.Equal(string.Empty, MidiToGame.MidiAnalysisForGameLevel(Notes(), new Track { index = 40 }, Speed, MinSpeed));
    }

    [Fact]
    public void RawDataRowCountsTheNotes()
    {
        // The row has 31 tab-separated fields: the index, the id, the last note time 20.4, and a 0
        // in field 4. Twenty count fields follow that hold all 50 notes, then six summary values.
        string[] row = MidiToGame.MidiAnalysisRawData(Notes(), new Track { index = 3, id = "song" }).Split('\t');

        Assert.Equal(31, row.Length);
        Assert.Equal(new[] { "3", "song" }, row.Take(2));
        Assert.Equal(20.4f, float.Parse(row[2]));
        Assert.Equal("0", row[4]);
        Assert.Equal(50, row.Skip(5).Take(20).Sum(int.Parse));
        Assert.Equal(new[] { "10", "0", "0", "0", "19", "10" }, row.Skip(25));
    }

    /// <summary>
    /// The first value, -1, plays the role of the lead-in before the first note.
    /// </summary>
    static readonly List<double> Few = new List<double> { -1, 0, 0.1, 0.2, 0.7, 0.8, 1.2, 3.2 };

    [Fact]
    public void ChainsSplitAtTwoNotePeriodsAndANarrowRoadFollowsALongChain()
    {
        // With a 0.1 s period, a gap over 0.2 starts a new chain: [-1], [0, 0.1, 0.2], [0.7, 0.8],
        // [1.2], [3.2].
        Assert.Equal(new[] { 1, 3, 2, 1, 1 }, GameLevelHelper.GetNoteChains(Few, 0.1f).Select(x => x.Count));
        // 0.7 follows the three-note chain after a 0.5 s gap, which is above the 0.3 minimum.
        Assert.Equal(new[] { 0.7 }, GameLevelHelper.GetSmallAtChainValid(Few, 0, 0.3f, 0.1f, 0.1f));
    }

    [Fact]
    public void PicksLeaveOutChosenNotesAndGrowWithTheTrack()
    {
        List<int> pages;
        List<int> values;
        // With 0.7 taken by the chain, 1.2 is the only other narrow pick at level 0.
        Assert.Equal(new[] { 1.2 }, GameLevelHelper.GetSmallValid(Few, new List<double> { 0.7 }, 0, 0.3f, out pages, out values));
        Assert.Equal(new[] { 0.2 }, GameLevelHelper.GetJumpValid(Few, new List<double> { 0.7, 1.2 }, 0, 0.3f, out pages, out values));
        // Jumps skip the narrow notes; raising the level from 0 to 5 adds 0.8 to the picks. The
        // out lists hold the values from this last call.
        Assert.Equal(new[] { 0.2, 0.8 }, GameLevelHelper.GetJumpValid(Few, new List<double> { 0.7, 1.2 }, 5, 0.3f, out pages, out values));
        Assert.Equal(new[] { 2 }, pages);
        Assert.Equal(new[] { 2 }, values);

        // Active is static, so it is set back to true to keep other tests unaffected.
        GameLevelHelper.Active = false;
        Assert.Empty(GameLevelHelper.GetCameraValid(Few, 5));
        GameLevelHelper.Active = true;
    }

    [Fact]
    public void V2SharesRunFromTheLowBoundAtTheFirstStageToTheHighAtTheLast()
    {
        GameLevelHelperv2.setup(null);
        List<double> notes = Enumerable.Range(0, 50).Select(i => i * 0.5).ToList();

        // Over 50 notes, the picks fit shares running from 10% at the first stage to 20% at the
        // last: 5, then 7 at the midpoint (15% is 7.5), then 10.
        Assert.Equal(5, GameLevelHelperv2.GetCameraValid(notes, 0, 10f, 20f).Count);
        Assert.Equal(7, GameLevelHelperv2.GetCameraValid(notes, 50, 10f, 20f).Count);
        Assert.Equal(10, GameLevelHelperv2.GetCameraValid(notes, 100, 10f, 20f).Count);
    }

    [Fact]
    public void TimeLevelFollowsThePointStarBands()
    {
        // Points up to 29 give 50, 30 gives 85, and 60 or more gives 100.
        Assert.Equal(new[] { 50f, 50f, 85f, 100f, 100f }, new[] { 0f, 29f, 30f, 60f, 100f }.Select(GameUIManager.GetTimeLevelPerStarPoint));
    }
}
