/*
 * Moves the player along the road built by MapRegenaration and judges touches against the turn
 * times. SetRoad resets state, StartGame starts the clock, Update advances the position and ends
 * the run, and TouchHandle scores each turn and switches direction. Progress is the share of turns
 * passed, which also awards stars. EndGame uses it to update the stage record, lives and unlocks
 * before returning to the stage list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public ProcessSliderHelper processSlider;
    public StarGroup starGroup;
    public ObjectMoveEfx starEfxPrefab;

    /// <summary>
    /// Holds only non-NORMAL states. The last one is the finish and is never touched.
    /// </summary>
    List<PlayerState> turns;
    /// <summary>
    /// Index of the next turn to be touched.
    /// </summary>
    int next;
    float time;
    float speed;
    Vector3 from;
    /// <summary>
    /// from and fromTime are the point and time of the last accepted turn, and the position is
    /// extrapolated from them.
    /// </summary>
    float fromTime;
    Vector3 velocity;
    /// <summary>
    /// Direction before the last turn, used while the clock is still behind fromTime after an early
    /// touch.
    /// </summary>
    Vector3 lastVelocity;
    int score;
    int perfectCount;
    int stars;

    public void SetRoad(List<PlayerState> states)
    {
        turns = states.Where(x => x.mapType != MapType.NORMAL).ToList();
        next = 0;
        speed = GameUIManager.curTrack.speed * 60f;
        from = Vector3.zero;
        fromTime = 0;
        velocity = PlayerState.GetVelocity((int)MapType.UP);
        lastVelocity = velocity;
        score = 0;
        perfectCount = 0;
        stars = 0;
        transform.position = from;
        processSlider.SetValue(0);
    }

    public void StartGame()
    {
        time = 0;
        GameUIManager.GameStatus = GameStatus.PLAY;
    }

    void Update()
    {
        if (GameUIManager.GameStatus != GameStatus.PLAY)
        {
            return;
        }

        time += Time.deltaTime;
        float t = time - fromTime;
        // An early touch puts fromTime in the future, so t is negative. The player then keeps
        // moving on the old segment toward the turn point until time reaches it.
        transform.position = from + (t < 0 ? lastVelocity : velocity) * speed * t;

        // Reaching the time of the final turn passes the stage.
        if (next == turns.Count - 1)
        {
            if (time >= turns[next].atTime)
            {
                EndGame(true);
            }
        }
        else if (time > turns[next].atTime + GameUIManager.GameConfig.pointBonus.Max(x => x.range))
        {
            // Being more than the widest bonus range past a turn fails the run.
            EndGame(false);
        }
    }

    public void TouchHandle()
    {
        // Touches are ignored once only the finish remains.
        if (GameUIManager.GameStatus != GameStatus.PLAY || next >= turns.Count - 1)
        {
            return;
        }

        PlayerState turn = turns[next];
        float gap = Mathf.Abs(time - turn.atTime);
        BonusType bonus = BonusType.NORMAL;
        int point = 1;
        // Bonuses are tried narrowest first, so the tightest matching window wins. A touch outside
        // every range still turns the player, as NORMAL for 1 point.
        foreach (PointBonus item in GameUIManager.GameConfig.pointBonus.OrderBy(x => x.range))
        {
            if (gap <= item.range)
            {
                bonus = (BonusType)item.type;
                point = item.score;
                break;
            }
        }

        if (bonus == BonusType.PERFECT)
        {
            perfectCount++;
            PerfectToast.Show(LocalizationHelper.Key("perfect").ToUpper());
        }
        score += point;
        ToastScore.instance.Show(score.ToString());

        // The turn's own point and time become the new origin, not the touch time, so timing
        // errors do not shift the path.
        from = turn.point;
        fromTime = turn.atTime;
        lastVelocity = velocity;
        velocity = turn.GetVelocity();
        next++;
        UpdateProcess();
    }

    int Process()
    {
        // Percent of touchable turns passed. Example: with 11 turns, next = 4 gives 40. Needs at
        // least two turns.
        return 100 * next / (turns.Count - 1);
    }

    void UpdateProcess()
    {
        processSlider.SetValue(Process() / 100f);
        int[] pointStar = GameUIManager.GameConfig.pointStar;
        // Awards every star whose threshold the progress has reached, each with an effect that
        // flies to its slot.
        while (stars < pointStar.Length && Process() >= pointStar[stars])
        {
            ObjectMoveEfx efx = Instantiate(starEfxPrefab);
            efx.gameObject.SetActive(true);
            efx.Run(ObjectMoveType.STAR, transform.position, starGroup.GetStarGroup(pointStar.Length)[stars].position, 360f, 0, ObjectMoveEfx.RandomDir());
            stars++;
        }
    }

    void EndGame(bool isPass)
    {
        GameUIManager.GameStatus = GameStatus.GAMEOVER;
        UpdateProcess();
        MusicController.Stop(null);

        Stage stage = GameUIManager.curStage;
        // Stage records keep the better of the old and new values.
        stage.process = Mathf.Max(stage.process, Process());
        stage.perfect = Mathf.Max(stage.perfect, 100 * perfectCount / (turns.Count - 1));
        stage.rank = Mathf.Max(stage.rank, stars);
        stage.bestScore = Mathf.Max(stage.bestScore, score);
        if (isPass)
        {
            stage.totalPlayPass++;
        }
        else
        {
            // Only a failed run costs a life.
            stage.totalPlayEnd++;
            GameUIManager.UserData.currentLife--;
        }

        // The stage with the following index unlocks once this stage's best rank reaches
        // starToUnlockNewStage.
        if (stage.rank >= GameUIManager.GameConfig.starToUnlockNewStage)
        {
            Stage nextStage = GameUIManager.UserData.stages.FirstOrDefault(x => x.index == stage.index + 1);
            if (nextStage != null)
            {
                nextStage.unlock = 1;
            }
        }

        GameUIManager.SaveUserData();
        UIToast.ShowNotice(Process() + "%  " + stars + " *");
        GameUIManager.instance.gamePlayCanvas.SetActive(false);
        GameUIManager.instance.stagesCanvas.Show();
        StageListView.instance.FillData();
    }
}
