/*
 * Turns a list of timed notes into a sequence of PlayerState entries that lays out a track made of
 * straight NORMAL pieces, direction changes, same-direction jumps, and pieces flagged as small or
 * camera. The three generators share one path. They drop notes that come too soon after the
 * previous kept note, then pad the kept times with a lead-in one second before and an end two
 * seconds after. Next they walk the times, adding a NORMAL entry and a direction entry for each,
 * and finally trim straight entries at both ends. MidiToStepsCode decides jumps and small pieces
 * inline from counters and song progress, while MidiToStepsCodev1 and MidiToStepsCodev2 read time
 * lists computed up front by GameLevelHelper or GameLevelHelperv2. All of them read and write
 * shared static state in GameUIManager.GameConfig, GameLevelHelper.Active and the minSpeed field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MidiToGame
{
    /// <summary>
    /// Sets the minimum gap before a jump, (jumpDistance + 1) / (playerSpeed * 60) seconds; at
    /// playerSpeed 0.145 that is 3.85 / 8.7 ≈ 0.44 s.
    /// </summary>
    public static float jumpDistance = 2.85f;
    private static float maxSpeed = 0.17f;
    /// <summary>
    /// MidiToStepsCodev1 and MidiToStepsCodev2 overwrite this with their argument, so the new value
    /// stays for later calls.
    /// </summary>
    private static float minSpeed = 0.12f;
    /// <summary>
    /// Computed once when the type is initialised, from the starting maxSpeed and minSpeed, giving
    /// 0.145; later writes to minSpeed do not change it.
    /// </summary>
    private static float defaultSpeed = (maxSpeed + minSpeed) * 0.5f;

    /// <summary>
    /// Builds a track from counters. The song is split into three bands by the star1 and star2
    /// fractions of its length, and each band picks its jump interval and small-piece interval from
    /// GameConfig arrays. The minSpeed parameter hides the static field, so only the argument is
    /// read here.
    /// </summary>
    public static List<PlayerState> MidiToStepsCode(List<NoteData> noteData, float playerSpeed,float minSpeed)
    {

        // Marks the helper-driven path as inactive; MidiToStepsCodev1 and MidiToStepsCodev2 set it
        // back to true.
        GameLevelHelper.Active = false;
        
        // Band edges as fractions of song length; pointStar holds percentages, so 40 becomes 0.4.
        double star1 = 0.4;
        double star2 = 0.7;
        if (GameUIManager.GameConfig != null && GameUIManager.GameConfig.pointStar != null && GameUIManager.GameConfig.pointStar.Length >= 2)
        {
            star1 = GameUIManager.GameConfig.pointStar[0] * 0.01;
            star2 = GameUIManager.GameConfig.pointStar[1] * 0.01;
        }
        // Missing arrays and non-positive distances are replaced inside the shared config object,
        // so every later reader of GameConfig sees these defaults too.
        if(GameUIManager.GameConfig.smallRoadRatePerStar == null || GameUIManager.GameConfig.smallRoadRatePerStar.Length <= 0)
        {
            GameUIManager.GameConfig.smallRoadRatePerStar = new [] { 10, 6, 3 };
        }
        if(GameUIManager.GameConfig.minDistanceForSmallRoad <= 0)
        {
            GameUIManager.GameConfig.minDistanceForSmallRoad = 3f;
        }
        if(GameUIManager.GameConfig.jumpRatePerStar == null || GameUIManager.GameConfig.jumpRatePerStar.Length <= 0)
        {
            GameUIManager.GameConfig.jumpRatePerStar = new [] { 1, 1, 1 };
        }
        int safeZone = 76;

        List<PlayerState> stepCode = new List<PlayerState>();
        // The last note's time turns each note time into a percentage of the song for
        // GetTimeLevelPerStarPoint.
        float totalTime = noteData.LastOrDefault().atTime;
        System.Random rng = new System.Random();
        // Seconds per note at a speed: playerSpeed 0.145 gives 1 / (60 * 0.145) ≈ 0.115. Here the
        // default and current values are equal.
        float msDefaultPerNote = 1f / (60f * playerSpeed);
        float msCurrentPerNote = 1f / (60f * playerSpeed);
        // The lower speed gives the larger gap: minSpeed 0.12 gives 1 / 7.2 ≈ 0.139.
        float msMinPerNote = 1f / (60f * minSpeed);

        List<double> lsTemp = new List<double>();
        // Holds the last kept note time. After the filter loop it keeps the value read at the
        // start of the final pass, and the band tests below measure position in the song against
        // it.
        double tempPreAt = 0;
        // Smallest gap among kept notes, only logged; it stays 100 if no note is kept.
        double min = 100;

        // Each gap is measured from the last kept note, not the last input note, so dropped notes
        // never shorten the next gap; the first gap is measured from time 0.
        foreach (NoteData note in noteData)
        {
            if(lsTemp.Count > 0)
            {
                tempPreAt = lsTemp[lsTemp.Count - 1];
            }
            float atTimenote = note.atTime;
            double step = atTimenote - tempPreAt;
            float progress = 100 * atTimenote / totalTime;
            float timeLevel = GameUIManager.GetTimeLevelPerStarPoint(progress);
                        
            // Interpolates the required gap from msMinPerNote at time level 0 to msCurrentPerNote
            // at 100. For example, 0.139 and 0.115 at level 50 give 0.139 - 0.024 * 0.5 = 0.127 s.
            float msNote = msMinPerNote + (msCurrentPerNote - msMinPerNote) * timeLevel * 0.01f;

            // The test is strict, so a note exactly msNote after the previous kept note is dropped
            // and only logged.
            if (step > msNote)
            {
                if(step < min)
                {
                    min = step;
                }
                lsTemp.Add(atTimenote);
                
            }
            else
            {
                Debug.LogWarning(string.Concat("Note: ", lsTemp.Count, " - ", atTimenote.ToString("#0.000")," - ",step.ToString("#0.000"), "\nmax: ", msDefaultPerNote.ToString("0.000"),"   min: ", msMinPerNote.ToString("0.000"), "   msPerNote: ", msNote.ToString("0.000"), " progress: ", progress.ToString("0.0"), "   timePerNotePercent: ", timeLevel));
            }
        }

        // tempList is the same list object as lsTemp, so the padding below changes lsTemp too.
        var tempList = lsTemp;
        Debug.Log(string.Join("\t",tempList.Select(x=>x.ToString()).ToArray()));
        // Needs at least one kept note, since tempList[0] is read. After padding there are at
        // least three times: the lead-in, the kept notes and the end.
        tempList.Insert(0, tempList[0] - 1f);
        tempList.Add(tempList[tempList.Count - 1] + 2f);
        Debug.Log("[Stage " + GameUIManager.curStage.numb.ToString("00") + "] minStep: " + min.ToString("#0.000") + " - msPerNote: " + msCurrentPerNote.ToString("#0.000") + " - playerSpeed: " + playerSpeed.ToString("#0.000") + " - stepNotes: " + tempList.Count + " - " + GameUIManager.curTrack.name);

        // jumpCount counts turns since the last jump, and jumpMax is how many turns must pass
        // before a jump is forced. jumpSmallCount counts turns toward the next small piece.
        int jumpCount = 0;
        int jumpMax = GameUIManager.GameConfig.jumpRatePerStar[0];
        bool smallRoad = false;
        int jumpSmallCount = 0;
        float trackLevel = GameUIManager.curTrack.level;
        // countGameLevel counts forced jumps in the current band, and in easy mode jumps stop once
        // it reaches trackLevel. countNoteGameLevel counts small pieces, which easy mode caps at
        // maxNoteGameLevel.
        float countGameLevel = 0;
        float maxNoteGameLevel = GameUIManager.curTrack.level - 2;
        float countNoteGameLevel = 0;
        float GameLevel = 0f;
        // Factor in the easy-mode cap floor(level * 0.4 * (GameLevel + 1)); for example, level 5
        // in band 1 gives floor(5 * 0.4 * 2) = 4.
        float beforeStep = 0.4f;
        for (int i = 0; i < tempList.Count; i++)
        {
            // The final time gets 10000, so it is never too close to a following note for a jump.
            double nextStep = i + 1 < tempList.Count ? tempList[i + 1] : 10000f;

            // UP and the map types after it count as turn or jump pieces, and those before it do
            // not. When there is no earlier piece, UP is the starting direction.
            var lastTurn = stepCode.LastOrDefault(c => c.mapType >= MapType.UP);
            MapType lastJumpMapType = lastTurn != null ? lastTurn.mapType : MapType.UP;

            // lastUnitIsJump is computed in each pass, but no later line reads it.
            bool lastUnitIsJump = stepCode.Count == 0 ? false : stepCode[stepCode.Count - 1].mapType >= MapType.UP;
            // A small piece is considered only when none is pending, this is not the final time,
            // an earlier turn exists and was not a jump, and enough time has passed since that
            // turn: minDistanceForSmallRoad * msDefaultPerNote, e.g. 3 * 0.115 = 0.345 s.
            bool canSmall = !smallRoad && i < tempList.Count - 1 && lastTurn != null && !lastTurn.isJump && tempList[i] - lastTurn.atTime >= GameUIManager.GameConfig.minDistanceForSmallRoad * msDefaultPerNote;

            // Band 0 is any time below star1 * tempPreAt. With star1 0.4, star2 0.7 and tempPreAt
            // 100 s, times before 40 s are band 0, times from 40 s to 70 s are band 1, and the
            // rest are band 2.
            if (tempList[i] < star1 * tempPreAt)
            {
                if (canSmall)
                {
                    // Outside easy mode the cap is ignored. A small piece is queued once
                    // jumpSmallCount reaches the band's rate from smallRoadRatePerStar, and that
                    // count restarts from zero.
                    if (countNoteGameLevel < maxNoteGameLevel || !GameUIManager.easyMode)
                    {
                        if (jumpSmallCount >= GameUIManager.GameConfig.smallRoadRatePerStar[0])
                        {
                            jumpSmallCount = 0;
                            smallRoad = true;
                            countNoteGameLevel++;
                        }
                    }
                }

                // In easy mode, trackLevel is the band's jump budget: level, level + 1 or level +
                // 2.
                trackLevel = GameUIManager.curTrack.level;
                maxNoteGameLevel = Mathf.FloorToInt(GameUIManager.curTrack.level * beforeStep * (GameLevel + 1));
            }
            else if (tempList[i] < star2 * tempPreAt)
            {
                // GameLevel only moves from 0 to 1 here and from 1 to 2 in band 2, each time
                // resetting countGameLevel. If no time falls in band 1, GameLevel stays 0 through
                // band 2.
                if (GameLevel == 0)
                {
                    countGameLevel = 0;
                    GameLevel = 1;
                }

                if (canSmall)
                {
                    if (countNoteGameLevel < maxNoteGameLevel || !GameUIManager.easyMode)
                    {
                        // The index is clamped to the array length, so a one-element array
                        // supplies the rate for every band.
                        if (jumpSmallCount >= GameUIManager.GameConfig.smallRoadRatePerStar[Mathf.Min(1,GameUIManager.GameConfig.smallRoadRatePerStar.Length - 1)])
                        {
                            jumpSmallCount = 0;
                            smallRoad = true;
                            countNoteGameLevel++;
                        }
                    }
                }

                trackLevel = GameUIManager.curTrack.level + 1;
                maxNoteGameLevel = Mathf.FloorToInt(GameUIManager.curTrack.level * beforeStep * (GameLevel + 1));
            }
            else
            {
                if (GameLevel == 1)
                {
                    countGameLevel = 0;
                    GameLevel = 2;
                }

                if (canSmall)
                {
                    if (countNoteGameLevel < maxNoteGameLevel || !GameUIManager.easyMode)
                    {
                        if (jumpSmallCount >= GameUIManager.GameConfig.smallRoadRatePerStar[Mathf.Min(2,GameUIManager.GameConfig.smallRoadRatePerStar.Length - 1)])
                        {
                            jumpSmallCount = 0;
                            smallRoad = true;
                            countNoteGameLevel++;
                        }
                    }
                }

                trackLevel = GameUIManager.curTrack.level + 2;
                maxNoteGameLevel = Mathf.FloorToInt(GameUIManager.curTrack.level * beforeStep * (GameLevel + 1));
            }

            // Candidates are straight up, up-left and up-right. After LEFT or LEFTUP, RIGHTUP is
            // removed, and after RIGHT or RIGHTUP, LEFTUP is removed, so up-left never directly
            // follows up-right or the reverse. Removing DOWN, LEFT or RIGHT finds nothing in this
            // list.
            List<MapType> randomMapType = new List<MapType>() { MapType.UP, MapType.LEFTUP, MapType.RIGHTUP };
            if (lastJumpMapType == MapType.UP)
            {
                randomMapType.Remove(MapType.DOWN);
            }
            else if (lastJumpMapType == MapType.LEFT || lastJumpMapType == MapType.LEFTUP)
            {
                randomMapType.Remove(MapType.RIGHT);
                randomMapType.Remove(MapType.RIGHTUP);
            }
            else if (lastJumpMapType == MapType.RIGHT || lastJumpMapType == MapType.RIGHTUP)
            {
                randomMapType.Remove(MapType.LEFT);
                randomMapType.Remove(MapType.LEFTUP);
            }

            // Repeating the last direction makes a jump, so dropping it forces a turn in any of
            // these cases: easy mode has used the band's jump budget, no turn exists yet, the next
            // time is within the jump gap (≈0.44 s at playerSpeed 0.145), or fewer than jumpMax
            // turns have passed.
            if ((countGameLevel >= trackLevel && GameUIManager.easyMode) || (lastTurn == null) || (nextStep - tempList[i] <= (jumpDistance + 1f) / (playerSpeed * 60f)) || jumpCount < jumpMax)
            {
                randomMapType.Remove(lastJumpMapType);
            }

            MapType currentMapType = randomMapType[rng.Next(0, randomMapType.Count)];

            // The list still holds the last direction only when none of the removal cases applied,
            // so in that case the jump is forced rather than drawn, and it counts against the
            // easy-mode budget.
            if (jumpCount >= jumpMax && randomMapType.Contains(lastJumpMapType))
            {
                currentMapType = lastJumpMapType;

                countGameLevel++;
            }

            // Every time after the lead-in first gets a straight piece carrying the pending small
            // flag. Clearing the flag here means no direction entry from this method is small.
            if (i != 0)
            {
                stepCode.Add(new PlayerState()
                {
                    mapType = MapType.NORMAL,
                    atTime = (float)tempList[i],
                    isSmall = smallRoad
                });

                smallRoad = false;
            }

            // A jump restarts the turn count and takes the next jumpMax from the current band; any
            // other direction advances both turn counters, the lead-in's draw included.
            if (currentMapType == lastJumpMapType)
            {
                jumpCount = 0;

                if (tempList[i] < star1 * tempPreAt)
                {
                    jumpMax = GameUIManager.GameConfig.jumpRatePerStar[0];
                }
                else if (tempList[i] < star2 * tempPreAt)
                {
                    jumpMax = GameUIManager.GameConfig.jumpRatePerStar[1];
                }
                else
                {
                    jumpMax = GameUIManager.GameConfig.jumpRatePerStar[2];
                }
            }
            else
            {
                jumpCount++;
                jumpSmallCount++;
            }

            // The lead-in entry is stored as NORMAL whatever direction was drawn; isJump records
            // whether the draw repeated the last direction.
            stepCode.Add(new PlayerState()
            {
                mapType = i == 0 ? MapType.NORMAL : currentMapType,
                atTime = (float)tempList[i],
                isJump = currentMapType == lastJumpMapType,
                isSmall = smallRoad
            });
        }

        int removeCount = 0;
        // Scans up to the first entry counted as a turn, at most the first ten; removeCount ends
        // as the index of the last NORMAL before it. For example, NORMAL, NORMAL, LEFTUP gives 1,
        // so the list then starts with the straight piece before the first turn. Needs a turn
        // within the first ten entries or at least ten entries.
        for (int i = 0; i < 10; i++)
        {
            if (stepCode[i].mapType >= MapType.UP)
            {
                break;
            }
            else
            {
                if (stepCode[i].mapType == MapType.NORMAL)
                {
                    removeCount = i;
                }
            }
        }

        Debug.Log("remove: " + removeCount + "   " + stepCode[removeCount].atTime);

        for (int i = 0; i < removeCount; i++)
        {
            stepCode.RemoveAt(0);
        }

        // Removes NORMAL entries from the end until a non-NORMAL one is found, keeping at least
        // the first entry; i only bounds the count, and each pass removes the current last
        // element.
        for (int i = stepCode.Count - 1; i > 0; i--)
        {
            if(stepCode[i].mapType == MapType.NORMAL)
            {
                stepCode.RemoveAt(stepCode.Count - 1);
            }
            else
            {
                break;
            }
        }

        Debug.Log("[Game Level] OLD Version: " + GameUIManager.curTrack.level + "  SMALL count: " + stepCode.Count(x=>x.isSmall) + "  JUMP count: " + stepCode.Count(x => x.isJump));
        
        return stepCode;
    }

    /// <summary>
    /// Same path as MidiToStepsCode, but the jump, small and camera times come from GameLevelHelper
    /// lists computed before the main loop, so the only random part left is which turn direction is
    /// drawn.
    /// </summary>
    public static List<PlayerState> MidiToStepsCodev1(List<NoteData> noteData,int trackIndex, float playerSpeed,float minSpeed)
    {
        MidiToGame.minSpeed = minSpeed;

        GameLevelHelper.Active = true;

        List<PlayerState> stepCode = new List<PlayerState>();
        System.Random rng = new System.Random();
        float totalTime = noteData.LastOrDefault().atTime;
        // The default gap uses the fixed defaultSpeed (≈0.115 s), not playerSpeed.
        float msDefaultPerNote = 1f / (60f * defaultSpeed);
        float msCurrentPerNote = 1f / (60f * playerSpeed);
        float msMinPerNote= 1f / (60f * minSpeed);

        List<double> lsTemp = new List<double>();
        double tempPreAt = 0;
        double min = 100;

        foreach (NoteData note in noteData)
        {
            if(lsTemp.Count > 0)
            {
                tempPreAt = lsTemp[lsTemp.Count - 1];
            }
            float atTimenote = note.atTime;
            double step = atTimenote - tempPreAt;
            float progress = 100 * atTimenote / totalTime;
            float timeLevel = GameUIManager.GetTimeLevelPerStarPoint(progress);
                        
            float msNote = msMinPerNote + (msCurrentPerNote - msMinPerNote) * timeLevel * 0.01f;

            if (step > msNote)
            {
                if(step < min)
                {
                    min = step;
                }
                lsTemp.Add(atTimenote);
                
            }
            else
            {
                Debug.LogWarning(string.Concat("Note: ", lsTemp.Count, " - ", atTimenote.ToString("#0.000")," - ",step.ToString("#0.000"), "\ndefault: ", msDefaultPerNote.ToString("0.000"),"   current: ", msCurrentPerNote.ToString("0.000")));
            }
        }

        var tempList = lsTemp;
        tempList.Insert(0, tempList[0] - 1d);
        tempList.Add(tempList[tempList.Count - 1] + 2);
        Debug.Log("[Stage " + GameUIManager.curStage.numb.ToString("00") + "] minStep: " + min.ToString("#0.000") + " - msPerNote: " + msCurrentPerNote.ToString("#0.000") + " - playerSpeed: " + playerSpeed.ToString("#0.000") + " - stepNotes: " + tempList.Count + " - " + GameUIManager.curTrack.name);

        bool smallRoad = false;
 
        // Writes 3 into the shared config on every call, giving minTimeForSmallRoad = 3 / (0.145 *
        // 60) ≈ 0.345 s; minTimeForJump is 3.85 / (playerSpeed * 60).
        GameUIManager.GameConfig.minDistanceForSmallRoad = 3f;
        float minTimeForJump = (jumpDistance + 1) / (playerSpeed * 60f);
        float minTimeForSmallRoad = GameUIManager.GameConfig.minDistanceForSmallRoad / (defaultSpeed * 60f);

        #region

        // The loop tests each padded time against these lists with List.Contains, which compares
        // doubles exactly and scans the whole list on each test.
        List<double> listCamera = GameLevelHelper.GetCameraValid(tempList, trackIndex);

        List<int> countPages = new List<int>();
        List<int> countValues = new List<int>();

        // The chain-end list comes first because GetSmallValid takes it as input, and the jump
        // helper gets both small lists joined.
        List<double> smallAtChainEnd = GameLevelHelper.GetSmallAtChainValid(tempList, trackIndex, minTimeForSmallRoad, msDefaultPerNote, msCurrentPerNote);
        
        // countPages and countValues are out arguments, so the lists created above are replaced
        // here and replaced again by the jump call.
        List<double> smallList = GameLevelHelper.GetSmallValid(tempList, smallAtChainEnd, trackIndex, minTimeForSmallRoad, out countPages, out countValues);

        List<double> lsJump = GameLevelHelper.GetJumpValid(tempList,smallAtChainEnd.Concat(smallList).ToList(), trackIndex, minTimeForJump, out countPages, out countValues);

        #endregion


        for (int i = 0; i < tempList.Count; i++)
        {
            double nextStep = i + 1 < tempList.Count ? tempList[i + 1] : 10000f;

            var lastTurn = stepCode.LastOrDefault(c => c.mapType >= MapType.UP);
            MapType lastJumpMapType = lastTurn != null ? lastTurn.mapType : MapType.UP;

            bool lastUnitIsJump = stepCode.Count == 0 ? false : stepCode[stepCode.Count - 1].mapType >= MapType.UP;

            double atI = tempList[i];

            #region Working Level

            // Recomputed on every pass: the time is small if it is in either small list.
            smallRoad = smallList.Contains(atI) || smallAtChainEnd.Contains(atI);

            #endregion


            List<MapType> randomMapType = new List<MapType>() { MapType.UP, MapType.LEFTUP, MapType.RIGHTUP };
            if (lastJumpMapType == MapType.UP)
            {
                randomMapType.Remove(MapType.DOWN);
            }
            else if (lastJumpMapType == MapType.LEFT || lastJumpMapType == MapType.LEFTUP)
            {
                randomMapType.Remove(MapType.RIGHT);
                randomMapType.Remove(MapType.RIGHTUP);
            }
            else if (lastJumpMapType == MapType.RIGHT || lastJumpMapType == MapType.RIGHTUP)
            {
                randomMapType.Remove(MapType.LEFT);
                randomMapType.Remove(MapType.LEFTUP);
            }

            

            // A time in lsJump keeps the last direction and becomes a jump; any other time loses
            // it and becomes a turn. So isJump is true exactly for times in lsJump, the lead-in
            // included, even though its entry is NORMAL.
            if (!lsJump.Contains(atI))
            {
                randomMapType.Remove(lastJumpMapType);
            }

            MapType currentMapType = randomMapType[rng.Next(0, randomMapType.Count)];

            if (lsJump.Contains(atI))
            {
                currentMapType = lastJumpMapType;
            }

            // Clearing smallRoad only keeps the direction entry from being small. At the lead-in
            // there is no straight piece, so its single entry takes the flag itself.
            if (i != 0)
            {
                stepCode.Add(new PlayerState()
                {
                    mapType = MapType.NORMAL,
                    atTime = (float)atI,
                    isSmall = smallRoad
                });

                smallRoad = false;
            }

            // Only the direction entry carries the camera flag.
            stepCode.Add(new PlayerState()
            {
                mapType = i == 0 ? MapType.NORMAL : currentMapType,
                atTime = (float)atI,
                isJump = currentMapType == lastJumpMapType,
                isSmall = smallRoad,
                isCamera = listCamera.Contains(atI)
            });
        }

        // Trimming works as in MidiToStepsCode.
        int removeCount = 0;
        for (int i = 0; i < 10; i++)
        {
            if (stepCode[i].mapType >= MapType.UP)
            {
                break;
            }
            else
            {
                if (stepCode[i].mapType == MapType.NORMAL)
                {
                    removeCount = i;
                }
            }
        }

        Debug.Log("remove: " + removeCount + "   " + stepCode[removeCount].atTime);

        for (int i = 0; i < removeCount; i++)
        {
            stepCode.RemoveAt(0);
        }

        for (int i = stepCode.Count - 1; i > 0; i--)
        {
            if(stepCode[i].mapType == MapType.NORMAL)
            {
                stepCode.RemoveAt(stepCode.Count - 1);
            }
            else
            {
                break;
            }
        }

        Debug.Log("----[Game Level] NEWEST Level: " + GameUIManager.curTrack.level + "  SMALL count: " + stepCode.Count(x => x.isSmall) + "  JUMP count: " + stepCode.Count(x => x.isJump) + "  CAM count: " + stepCode.Count(x => x.isCamera));

        return stepCode;
    }

    /// <summary>
    /// Same as MidiToStepsCodev1, except that GameLevelHelperv2 is set up first and supplies the
    /// camera, small and jump lists, each call taking two more numeric arguments;
    /// GameLevelHelper.Active is still set to true.
    /// </summary>
    public static List<PlayerState> MidiToStepsCodev2(List<NoteData> noteData, int trackIndex, float playerSpeed, float minSpeed)
    {
        GameLevelHelperv2.setup(null);

        MidiToGame.minSpeed = minSpeed;

        GameLevelHelper.Active = true;

        List<PlayerState> stepCode = new List<PlayerState>();
        System.Random rng = new System.Random();
        float totalTime = noteData.LastOrDefault().atTime;
        float msDefaultPerNote = 1f / (60f * defaultSpeed);
        float msCurrentPerNote = 1f / (60f * playerSpeed);
        float msMinPerNote = 1f / (60f * minSpeed);

        List<double> lsTemp = new List<double>();
        double tempPreAt = 0;
        double min = 100;

        foreach (NoteData note in noteData)
        {
            if (lsTemp.Count > 0)
            {
                tempPreAt = lsTemp[lsTemp.Count - 1];
            }
            float atTimenote = note.atTime;
            double step = atTimenote - tempPreAt;
            float progress = 100 * atTimenote / totalTime;
            float timeLevel = GameUIManager.GetTimeLevelPerStarPoint(progress);

            float msNote = msMinPerNote + (msCurrentPerNote - msMinPerNote) * timeLevel * 0.01f;

            if (step > msNote)
            {
                if (step < min)
                {
                    min = step;
                }
                lsTemp.Add(atTimenote);

            }
            else
            {
                Debug.LogWarning(string.Concat("Note: ", lsTemp.Count, " - ", atTimenote.ToString("#0.000"), " - ", step.ToString("#0.000"), "\ndefault: ", msDefaultPerNote.ToString("0.000"), "   current: ", msCurrentPerNote.ToString("0.000")));
            }
        }

        var tempList = lsTemp;
        tempList.Insert(0, tempList[0] - 1d);
        tempList.Add(tempList[tempList.Count - 1] + 2);
        Debug.Log("[Stage " + GameUIManager.curStage.numb.ToString("00") + "] minStep: " + min.ToString("#0.000") + " - msPerNote: " + msCurrentPerNote.ToString("#0.000") + " - playerSpeed: " + playerSpeed.ToString("#0.000") + " - stepNotes: " + tempList.Count + " - " + GameUIManager.curTrack.name);

        bool smallRoad = false;

        GameUIManager.GameConfig.minDistanceForSmallRoad = 3f;
        float minTimeForJump = (jumpDistance + 1) / (playerSpeed * 60f);
        float minTimeForSmallRoad = GameUIManager.GameConfig.minDistanceForSmallRoad / (defaultSpeed * 60f);

        #region

        List<double> listCamera = GameLevelHelperv2.GetCameraValid(tempList, trackIndex, 12f, 24f);

        List<double> smallAtChainEnd = GameLevelHelperv2.GetSmallAtChainValid(tempList, trackIndex, minTimeForSmallRoad, msDefaultPerNote, 0, 24f);

        List<double> smallList = GameLevelHelperv2.GetSmallValid(tempList, smallAtChainEnd, trackIndex, minTimeForSmallRoad, 0, 36f);

        // As in MidiToStepsCodev1, the jump helper gets the chain-end and small lists joined.
        List<double> lsJump = GameLevelHelperv2.GetJumpValid(tempList, smallAtChainEnd.Concat(smallList).ToList(), trackIndex, minTimeForJump, 9f, 48f);

        #endregion



        for (int i = 0; i < tempList.Count; i++)
        {
            double nextStep = i + 1 < tempList.Count ? tempList[i + 1] : 10000f;

            var lastTurn = stepCode.LastOrDefault(c => c.mapType >= MapType.UP);
            MapType lastJumpMapType = lastTurn != null ? lastTurn.mapType : MapType.UP;

            bool lastUnitIsJump = stepCode.Count == 0 ? false : stepCode[stepCode.Count - 1].mapType >= MapType.UP;

            double atI = tempList[i];

            #region Working Level

            smallRoad = smallList.Contains(atI) || smallAtChainEnd.Contains(atI);

            #endregion


            List<MapType> randomMapType = new List<MapType>() { MapType.UP, MapType.LEFTUP, MapType.RIGHTUP };
            if (lastJumpMapType == MapType.UP)
            {
                randomMapType.Remove(MapType.DOWN);
            }
            else if (lastJumpMapType == MapType.LEFT || lastJumpMapType == MapType.LEFTUP)
            {
                randomMapType.Remove(MapType.RIGHT);
                randomMapType.Remove(MapType.RIGHTUP);
            }
            else if (lastJumpMapType == MapType.RIGHT || lastJumpMapType == MapType.RIGHTUP)
            {
                randomMapType.Remove(MapType.LEFT);
                randomMapType.Remove(MapType.LEFTUP);
            }



            // Membership in lsJump alone decides jump versus turn, so isJump matches lsJump
            // exactly.
            if (!lsJump.Contains(atI))
            {
                randomMapType.Remove(lastJumpMapType);
            }

            MapType currentMapType = randomMapType[rng.Next(0, randomMapType.Count)];

            if (lsJump.Contains(atI))
            {
                currentMapType = lastJumpMapType;
            }

            if (i != 0)
            {
                stepCode.Add(new PlayerState()
                {
                    mapType = MapType.NORMAL,
                    atTime = (float)atI,
                    isSmall = smallRoad
                });

                smallRoad = false;
            }

            stepCode.Add(new PlayerState()
            {
                mapType = i == 0 ? MapType.NORMAL : currentMapType,
                atTime = (float)atI,
                isJump = currentMapType == lastJumpMapType,
                isSmall = smallRoad,
                isCamera = listCamera.Contains(atI)
            });
        }

        int removeCount = 0;
        for (int i = 0; i < 10; i++)
        {
            if (stepCode[i].mapType >= MapType.UP)
            {
                break;
            }
            else
            {
                if (stepCode[i].mapType == MapType.NORMAL)
                {
                    removeCount = i;
                }
            }
        }

        Debug.Log("remove: " + removeCount + "   " + stepCode[removeCount].atTime);

        for (int i = 0; i < removeCount; i++)
        {
            stepCode.RemoveAt(0);
        }

        for (int i = stepCode.Count - 1; i > 0; i--)
        {
            if (stepCode[i].mapType == MapType.NORMAL)
            {
                stepCode.RemoveAt(stepCode.Count - 1);
            }
            else
            {
                break;
            }
        }

        Debug.Log("----[Game Level] NEWEST Level: " + GameUIManager.curTrack.level + "  SMALL count: " + stepCode.Count(x => x.isSmall) + "  JUMP count: " + stepCode.Count(x => x.isJump) + "  CAM count: " + stepCode.Count(x => x.isCamera));

        return stepCode;
    }

    /// <summary>
    /// Runs the MidiToStepsCodev1 path for one track at a fixed speed of 0.145 and without the
    /// time-level adjustment: a note is kept only if it comes more than ≈0.115 s after the previous
    /// kept note. It also counts how many padded times fall in each small list.
    /// </summary>
    public static string MidiAnalysisForGameLevel(List<NoteData> noteData, Track track, float playerSpeed,float minSpeed)
    {
        List<PlayerState> stepCode = new List<PlayerState>();
        System.Random rng = new System.Random();

        float setupSpeed = 0.145f;
        float totalTime = noteData.LastOrDefault().atTime;
        float msDefaultPerNote = 1f / (60f * setupSpeed);
        float msCurrentPerNote = 1f / (60f * playerSpeed);

        List<double> lsTemp = new List<double>();
        double tempPreAt = 0;
        double min = 100;

        foreach (NoteData note in noteData)
        {
            if(lsTemp.Count > 0)
            {
                tempPreAt = lsTemp[lsTemp.Count - 1];
            }
            float atTimenote = note.atTime;
            double step = atTimenote - tempPreAt;            

            if (step > msDefaultPerNote)
            {
                if(step < min)
                {
                    min = step;
                }
                lsTemp.Add(atTimenote);
                
            }
            else
            {
                Debug.LogWarning(string.Concat("Note: ", lsTemp.Count, " - ", atTimenote.ToString("#0.000")," - ",step.ToString("#0.000"), "\ndefault: ", msDefaultPerNote.ToString("0.000"),"   current: ", msCurrentPerNote.ToString("0.000")));
            }
        }

        var tempList = lsTemp;
        tempList.Insert(0, tempList[0] - 1d);
        tempList.Add(tempList[tempList.Count - 1] + 2);

        bool smallRoad = false;
 
        // Writes 3 into the shared config, as the generators do.
        GameUIManager.GameConfig.minDistanceForSmallRoad = 3f;
        float minTimeForJump = (jumpDistance + 1) / (playerSpeed * 60f);
        float minTimeForSmallRoad = GameUIManager.GameConfig.minDistanceForSmallRoad / (setupSpeed * 60f);

        #region

        List<int> countPages = new List<int>();
        List<int> countValues = new List<int>();
        // The jump helper writes into its own pair, so countPages and countValues keep the results
        // from GetSmallValid.
        List<int> jumpCountPages = new List<int>();
        List<int> jumpCountValues = new List<int>();

        List<double> listCamera = GameLevelHelper.GetCameraValid(tempList, track.index);

        List<double> smallAtChainEnd = GameLevelHelper.GetSmallAtChainValid(tempList, track.index, minTimeForSmallRoad, msDefaultPerNote, msCurrentPerNote);

        List<double> smallList = GameLevelHelper.GetSmallValid(tempList, smallAtChainEnd, track.index, minTimeForSmallRoad, out countPages, out countValues);

        List<double> lsJump = GameLevelHelper.GetJumpValid(tempList,smallAtChainEnd.Concat(smallList).ToList(), track.index, minTimeForJump, out jumpCountPages, out jumpCountValues);

        int smallAtChainEndCount = 0;
        int smallListCount = 0;

        #endregion



        for (int i = 0; i < tempList.Count; i++)
        {
            double nextStep = i + 1 < tempList.Count ? tempList[i + 1] : 10000f;

            var lastTurn = stepCode.LastOrDefault(c => c.mapType >= MapType.UP);
            MapType lastJumpMapType = lastTurn != null ? lastTurn.mapType : MapType.UP;

            bool lastUnitIsJump = stepCode.Count == 0 ? false : stepCode[stepCode.Count - 1].mapType >= MapType.UP;

            double atI = tempList[i];

            #region County Note Chain

            // The counters count times, not entries; a time found in both lists adds to each.
            smallRoad = smallList.Contains(atI) || smallAtChainEnd.Contains(atI);

            if (smallList.Contains(atI))
            {
                smallListCount++;
            }

            if (smallAtChainEnd.Contains(atI))
            {
                smallAtChainEndCount++;
            }
            #endregion


            List<MapType> randomMapType = new List<MapType>() { MapType.UP, MapType.LEFTUP, MapType.RIGHTUP };
            if (lastJumpMapType == MapType.UP)
            {
                randomMapType.Remove(MapType.DOWN);
            }
            else if (lastJumpMapType == MapType.LEFT || lastJumpMapType == MapType.LEFTUP)
            {
                randomMapType.Remove(MapType.RIGHT);
                randomMapType.Remove(MapType.RIGHTUP);
            }
            else if (lastJumpMapType == MapType.RIGHT || lastJumpMapType == MapType.RIGHTUP)
            {
                randomMapType.Remove(MapType.LEFT);
                randomMapType.Remove(MapType.LEFTUP);
            }

            

            if (!lsJump.Contains(atI))
            {
                randomMapType.Remove(lastJumpMapType);
            }

            MapType currentMapType = randomMapType[rng.Next(0, randomMapType.Count)];

            if (lsJump.Contains(atI))
            {
                currentMapType = lastJumpMapType;
            }
            

            if (i != 0)
            {
                stepCode.Add(new PlayerState()
                {
                    mapType = MapType.NORMAL,
                    atTime = (float)atI,
                    isSmall = smallRoad
                });

                smallRoad = false;
            }

            stepCode.Add(new PlayerState()
            {
                mapType = i == 0 ? MapType.NORMAL : currentMapType,
                atTime = (float)atI,
                isJump = currentMapType == lastJumpMapType,
                isSmall = smallRoad,
                isCamera = listCamera.Contains(atI)
            });
        }

        // Same trimming as the generators.
        int removeCount = 0;
        for (int i = 0; i < 10; i++)
        {
            if (stepCode[i].mapType >= MapType.UP)
            {
                break;
            }
            else
            {
                if (stepCode[i].mapType == MapType.NORMAL)
                {
                    removeCount = i;
                }
            }
        }

        for (int i = 0; i < removeCount; i++)
        {
            stepCode.RemoveAt(0);
        }

        for (int i = stepCode.Count - 1; i > 0; i--)
        {
            if(stepCode[i].mapType == MapType.NORMAL)
            {
                stepCode.RemoveAt(stepCode.Count - 1);
            }
            else
            {
                break;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds one tab-separated statistics row for a track without padding times or building steps.
    /// The columns are index, id, last kept time, smallest kept gap, gaps under 0.195 s, twenty
    /// slice counts, inner notes of chains, chains of at least 5, 9 and 15 notes, long-gap notes
    /// and long gaps after a chain.
    /// </summary>
    public static string MidiAnalysisRawData(List<NoteData> noteData, Track track)
    {
        float totalTime = noteData.LastOrDefault().atTime;

        List<double> lsTemp = new List<double>();
        double tempPreAt = 0;
        // Stays 100 when no note is kept.
        float min = 100;

        // A note is kept only if it comes more than 1 / (60 * 0.145) ≈ 0.115 s after the previous
        // kept note.
        float msDefaultPerNote = 1f / (60f * defaultSpeed);
        float msMinPerNote = 1f / (60f * maxSpeed);

        foreach (NoteData note in noteData)
        {
            if(lsTemp.Count > 0)
            {
                tempPreAt = lsTemp[lsTemp.Count - 1];
            }
            float atTimenote = note.atTime;
            double step = atTimenote - tempPreAt;
            

            if (step > msDefaultPerNote)
            {
                if(step < min)
                {
                    min = (float)step;
                }
                lsTemp.Add(atTimenote);
                
            }            
        }

        var tempList = lsTemp;
        // lastNoteTime is 0 when nothing was kept.
        float lastNoteTime = (float)tempList.LastOrDefault();

        int countNote = tempList.Count;

        //Note Split
        List<List<double>> noteSlices = new List<List<double>>();
        for (int i = 0; i < 20; i++)
        {
            // This splits the song into 20 time slices of 5% each. A note exactly on a boundary,
            // the last note included, is counted in the slice that ends there.
            List<double> slice = tempList.Where(x => x > (i * 0.05f * lastNoteTime) && x <= ((i + 1) * 0.05f * lastNoteTime)).ToList();
            noteSlices.Add(slice);
        }

        //Chain

        List<List<double>> chainList = GameLevelHelper.GetNoteChains(tempList, msDefaultPerNote);

        List<double> smallJump = new List<double>();
        float smallNote = 3;
        // 3 / (0.145 * 60) ≈ 0.345 s, the gap treated as long enough for a small piece.
        float beatNote = smallNote / (defaultSpeed * 60f);

        int countNoteSmallChain = 0;
        foreach (var item in chainList)
        {
            // A chain of three or more adds its count minus two; for example, a 5-note chain adds
            // 3. Its last time is stored in smallJump.
            if(item.Count >= 3)
            {
                countNoteSmallChain += item.Count - 2;

                smallJump.Add(item.LastOrDefault());
            }
        }

        List<double> smallAtChainEnd = new List<double>();
        List<double> smallNoteList = new List<double>();
        int lessNote = 0;

        // Walks consecutive pairs of kept times, starting at 1 so each time has a predecessor.
        for (int i = 1; i < tempList.Count; i++)
        {
            double atI = tempList[i];
            double atIb = tempList[i - 1];
            double step = atI - atIb;
            if (step < 0.195f)
            {
                lessNote++;
            }
            // A long gap right after a chain's last note goes to smallAtChainEnd. Any other long
            // gap goes to smallNoteList, because the next test rejects a time just added to
            // smallAtChainEnd.
            if (step >= beatNote && smallJump.Contains(atIb))
            {
                smallAtChainEnd.Add(atI);
            }

            if (step >= beatNote && !smallAtChainEnd.Contains(atI))
            {
                smallNoteList.Add(atI);
            }
        }

        string debug = string.Empty;

        // The chain thresholds are inclusive and counted separately, so a 15-note chain adds to
        // all three columns.
        debug += track.index + "\t" + track.id + "\t" + lastNoteTime + "\t" + min + "\t" + lessNote + "\t" + string.Join("\t", noteSlices.Select(x=> x.Count.ToString()).ToArray()) 
            + "\t" + countNoteSmallChain + "\t" + chainList.Count(x=>x.Count >= 5) + "\t" + chainList.Count(x => x.Count >= 9) + "\t" 
            + chainList.Count(x => x.Count >= 15) + "\t" + smallNoteList.Count + "\t" + smallAtChainEnd.Count;

        return debug;

    }
}
