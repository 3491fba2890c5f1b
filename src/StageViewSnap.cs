/*
 * Shows one entry of the scrolling stage list and handles the player choosing it. FillData stores
 * any stage, track and index it is given, then picks a layout. Entries with no track id are
 * placeholders (rate-me, get-more or to-be-continued); the rest are shown as locked or unlocked
 * stages. The text goes on the left or right side depending on whether index is even or odd.
 * SetFocus, Click and CheckStageToPlay write this entry into GameUIManager's current view, stage
 * and track statics, then start the stage, show the lives popup, show an unlock message, reload
 * data or ask for a rating.
 */
using DG.Tweening;
using Modules.General.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StageViewSnap : MonoBehaviour
{
    /// <summary>
    /// Position in the list. Its parity chooses the left or right text column, and Click compares
    /// it with the list's currentIndex.
    /// </summary>
    public int index;

    [Header("Normal UI")]
    public Text titleTextLeft;
    public Text statusTextLeft;
    public GameObject noteObjLeft;
    public Text noteTextLeft;

    public Text titleTextRight;
    public Text statusTextRight;
    public GameObject noteObjRight;
    public Text noteTextRight;

    public Text numbText;
    public Text isLockedIcon;
    public Image imageRank;
    public Image imageBackground;
    public Image imageInSide;

    public LineRectScript line;
    public Button button;

    [Header("Data")]
    public Stage stage;
    public Track track;

    /// <summary>
    /// Arguments left at null or -1 keep the values already stored, so calling it with no arguments
    /// redraws from the current fields. It returns false only when an exception is caught. It
    /// returns true even when the object is inactive or the stage or track is missing, and in those
    /// cases nothing is drawn.
    /// </summary>
    public bool FillData(Stage _stage = null, Track _track = null, int _index = -1)
    {
        try
        {
            if (gameObject != null && gameObject.activeInHierarchy)
            {
                if (_stage != null) { stage = _stage; }
                if (_track != null) { track = _track; }
                if (_index != -1) { index = _index; }

                int totalRanks = GameUIManager.UserData.stages.Sum(x => x.rank);

                if (stage != null && track != null)
                {
                    // Stages numbered up to unlockDefault are set to unlocked on the stage object
                    // itself, so the checks below and later calls see unlock as 1.
                    if (stage.numb <= GameUIManager.GameConfig.unlockDefault)
                    {
                        stage.unlock = 1;
                    }
                    // Unlocked when unlock is 1. Otherwise it counts as unlocked only while the
                    // temporary unlock time, in DateTime ticks, is not yet past. For example,
                    // unlockTemp 0 with unlock 0 gives false.
                    bool isUnlock = stage.unlock == 1 ? true : stage.unlockTemp < DateTime.Now.Ticks ? false : true;
                    string unlockedNote = LocalizationHelper.Key("Loading");

                    // All four labels are turned on first, and the switch below then hides the
                    // side that is not used.
                    titleTextLeft.gameObject.SetActive(true);
                    statusTextLeft.gameObject.SetActive(true);
                    titleTextRight.gameObject.SetActive(true);
                    statusTextRight.gameObject.SetActive(true);

                    // An even index uses the left column and an odd one the right; for example,
                    // index 3 goes right. Both note texts get the status, but only the note object
                    // on the active side is turned on.
                    switch (index % 2)
                    {
                        case 0:
                            titleTextLeft.gameObject.SetActive(true);
                            statusTextLeft.gameObject.SetActive(true);

                            if (!string.IsNullOrEmpty(track.status))
                            {
                                // The status is used as a localization key when localizedData has
                                // it; otherwise the raw status string is shown. Either way it is
                                // uppercased.
                                if (LocalizationHelper.localizedData != null && LocalizationHelper.localizedData.ContainsKey(track.status))
                                {
                                    this.noteTextLeft.text = LocalizationHelper.localizedData[track.status].ToUpper();
                                    this.noteTextRight.text = LocalizationHelper.localizedData[track.status].ToUpper();
                                }
                                else
                                {
                                    this.noteTextLeft.text = track.status.ToUpper();
                                    this.noteTextRight.text = track.status.ToUpper();
                                }
                                noteObjLeft.SetActive(true);
                            }
                            else
                            {
                                noteTextLeft.text = string.Empty;
                                noteTextRight.text = string.Empty;
                                noteObjLeft.SetActive(false);
                            }
                            titleTextRight.gameObject.SetActive(false);
                            statusTextRight.gameObject.SetActive(false);
                            noteObjRight.SetActive(false);
                            break;
                        default:
                            titleTextRight.gameObject.SetActive(true);
                            statusTextRight.gameObject.SetActive(true);
                            if (!string.IsNullOrEmpty(track.status))
                            {
                                if (LocalizationHelper.localizedData != null && LocalizationHelper.localizedData.ContainsKey(track.status))
                                {
                                    this.noteTextLeft.text = LocalizationHelper.localizedData[track.status].ToUpper();
                                    this.noteTextRight.text = LocalizationHelper.localizedData[track.status].ToUpper();
                                }
                                else
                                {
                                    this.noteTextLeft.text = track.status.ToUpper();
                                    this.noteTextRight.text = track.status.ToUpper();
                                }
                                noteObjRight.SetActive(true);
                            }
                            else
                            {
                                noteTextLeft.text = string.Empty;
                                noteTextRight.text = string.Empty;
                                noteObjRight.SetActive(false);
                            }
                            titleTextLeft.gameObject.SetActive(false);
                            statusTextLeft.gameObject.SetActive(false);
                            noteObjLeft.SetActive(false);
                            break;
                    }

                    // An empty track id marks a placeholder entry instead of a playable track.
                    // track.index picks the kind: -1 is rate-me, 9999 on stage 12 or lower is
                    // get-more, and any other value is to-be-continued.
                    if (string.IsNullOrEmpty(track.id))
                    {
                        imageBackground.sprite = StageListView.instance.statusStage[0];
                        imageInSide.color = new Color32(0, 0, 0, 150);
                        // rankStage is indexed by stage.rank, so the rank must be a valid index
                        // into that sprite array.
                        imageRank.sprite = StageListView.instance.rankStage[stage.rank];
                        imageRank.color = new Color32(255, 200, 0, 255);
                        imageRank.gameObject.SetActive(false);
                        isLockedIcon.text = "\uE006";
                        isLockedIcon.color = new Color32(255, 200, 0, 255);
                        isLockedIcon.gameObject.SetActive(true);
                        numbText.text = stage.numb.ToString();
                        numbText.gameObject.SetActive(false);

                        if (track.index == -1)
                        {
                            // Rate-me entry: a gold interior with a white icon, and the rate and
                            // thank-you texts on both sides.
                            imageInSide.color = new Color32(255, 200, 0, 255);
                            isLockedIcon.text = "\uE00A"; // ic_icon_rateme
                            isLockedIcon.color = new Color32(255, 255, 255, 255);
                            titleTextLeft.text = LocalizationHelper.Key("RateMeOnMain");
                            statusTextLeft.text = LocalizationHelper.Key("ThankYou");
                            titleTextRight.text = LocalizationHelper.Key("RateMeOnMain");
                            statusTextRight.text = LocalizationHelper.Key("ThankYou");
                        }
                        else if (track.index == 9999 && stage.numb <= 12)
                        {
                            // Get-more entry: only the title is set, and the status lines are
                            // cleared.
                            isLockedIcon.text = "\uE109"; // ic_icon_upcoming
                            isLockedIcon.color = new Color32(255, 200, 0, 255);

                            titleTextLeft.text = LocalizationHelper.Key("getMore");
                            statusTextLeft.text = string.Empty;
                            titleTextRight.text = LocalizationHelper.Key("getMore");
                            statusTextRight.text = string.Empty;
                        }
                        else
                        {
                            isLockedIcon.text = "\uE006";
                            isLockedIcon.color = new Color32(255, 200, 0, 255);

                            titleTextLeft.text = LocalizationHelper.Key("toBeContinue");
                            statusTextLeft.text = string.Empty;
                            titleTextRight.text = LocalizationHelper.Key("toBeContinue");
                            statusTextRight.text = string.Empty;
                        }
                    }
                    else
                    {
                        // Locked stage: dimmed interior, rank and number hidden, and a lock icon
                        // shown. A video icon replaces it when unlockType is 1.
                        if (!isUnlock)
                        {
                            imageBackground.sprite = StageListView.instance.statusStage[0];
                            imageInSide.color = new Color32(0, 0, 0, 150);
                            imageRank.sprite = StageListView.instance.rankStage[stage.rank];
                            imageRank.gameObject.SetActive(false);

                            if (stage.unlockType == 1)
                            {
                                isLockedIcon.text = "\uE8B2"; // ic_icon_watchVideo
                            }
                            else
                            {
                                isLockedIcon.text = "\uE1F6"; // ic_icon_locked
                            }

                            isLockedIcon.gameObject.SetActive(true);
                            numbText.text = stage.numb.ToString();
                            numbText.gameObject.SetActive(false);

                            // With a cost, unlockType 0 builds a star-collecting note (cost 30
                            // gives "Collect 30 * ...") and any other type asks for a video. A
                            // cost of 0 or less clears the note.
                            if (stage.unlockCost > 0)
                            {
                                if (stage.unlockType == 0)
                                {
                                    unlockedNote = LocalizationHelper.Key("Collect") + " " + stage.unlockCost + " * " + LocalizationHelper.Key("toUnlockIt").ToLower();
                                }
                                else
                                {
                                    unlockedNote = LocalizationHelper.Key("WatchAVideo");
                                }
                            }
                            else
                            {
                                unlockedNote = string.Empty;
                            }

                            statusTextLeft.text = unlockedNote;
                            statusTextRight.text = unlockedNote;
                        }
                        else
                        {
                            // Unlocked stage: the second background sprite, a white interior, the
                            // rank and stage number shown, and the status reads the perfect
                            // percentage, for example "85% perfect".
                            imageBackground.sprite = StageListView.instance.statusStage[1];
                            imageInSide.color = new Color32(255, 255, 255, 255);
                            imageRank.sprite = StageListView.instance.rankStage[stage.rank];
                            imageRank.gameObject.SetActive(true);
                            isLockedIcon.text = "\uE1F7";
                            isLockedIcon.gameObject.SetActive(false);
                            numbText.text = stage.numb.ToString();
                            numbText.gameObject.SetActive(true);

                            unlockedNote = stage.perfect + "% " + LocalizationHelper.Key("perfect");
                            statusTextLeft.text = unlockedNote;
                            statusTextRight.text = unlockedNote;
                        }


                        // The track name goes in the active column. Names under 7 characters get
                        // three spaces on the outer side: in front on the left, after the name on
                        // the right. A non-empty artist is added as a smaller, semi-transparent
                        // second line in rich text.
                        switch (index % 2)
                        {
                            case 0:
                                if (track.name.Length < 7)
                                {
                                    titleTextLeft.text = "   " + track.name;
                                }
                                else
                                {
                                    titleTextLeft.text = track.name;
                                }
                                if (!string.IsNullOrEmpty(track.artist))
                                {
                                    titleTextLeft.text += "\n<size=20><color=#FFFFFFAA>" + track.artist.Trim() + "</color></size>";
                                }
                                break;
                            default:
                                if (track.name.Length < 7)
                                {
                                    titleTextRight.text = track.name + "   ";
                                }
                                else
                                {
                                    titleTextRight.text = track.name;
                                }
                                if (!string.IsNullOrEmpty(track.artist))
                                {
                                    titleTextRight.text += "\n<size=20><color=#FFFFFFAA>" + track.artist.Trim() + "</color></size>";
                                }
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception exception)
        {
            UILog.LogError("[StageView] FillData: " + exception.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Skipped when no button is set or for the rate-me entry (track.index -1). Otherwise it
    /// records this entry as current, and preloads audio only while the list is not changing, the
    /// stages canvas is shown and the game is not loading.
    /// </summary>
    public void SetFocus()
    {
        if (button && track.index >= 0)
        {
            button.Select();
            GameUIManager.curStageView = this;
            GameUIManager.curStage = stage;
            GameUIManager.curTrack = track;
            if (!StageListView.instance.uiListView.isChanging && GameUIManager.instance.stagesCanvas.state == UIAnimation.State.IsShow && GameUIManager.GameStatus != GameStatus.LOADING)
            {
                GameUIManager.LoadAudioClip();
            }
        }
    }

    /// <summary>
    /// Tapping an entry that is not the current one scrolls the list to it. A tap on the current
    /// entry goes on to the play check.
    /// </summary>
    public void Click()
    {
        if (index != StageListView.instance.uiListView.currentIndex)
        {
            StageListView.instance.uiListView.ScrollTo(index);
        }
        else
        {
            CheckStageToPlay();
        }
    }

    /// <summary>
    /// Acts on four cases: a real track (non-empty id), get-more, rate-me (index -1), and any other
    /// placeholder.
    /// </summary>
    public void CheckStageToPlay()
    {
        if (!string.IsNullOrEmpty(track.id))
        {
            GameUIManager.curStageView = this;
            GameUIManager.curTrack = track;
            GameUIManager.curStage = stage;
            // Clears the temporary unlock time when it has passed or the stage is permanently
            // unlocked, so only an unlock that is still running keeps a future tick value.
            if (GameUIManager.curStage.unlockTemp <= DateTime.Now.Ticks ||
                GameUIManager.curStage.unlock == 1)
            {
                GameUIManager.curStage.unlockTemp = 0;
            }

            // With no lives left, the purchase popup opens and the empty-lives event is sent. The
            // return skips the debug log at the end.
            if (GameUIManager.UserData.currentLife <= 0)
            {
                GameUIManager.instance.popupIAP.Show();
                AnalyticsHelper.LivesEmpty("onMainScreen");
                return;
            }
            else if (GameUIManager.curStage.unlock == 1 || GameUIManager.curStage.unlockTemp > DateTime.Now.Ticks)
            {
                GameUIManager.curStage = stage;
                GameUIManager.curTrack = track;
                GameUIManager.curStageView = this;
                // The current list view must have at least two children; the second one gives the
                // start position for the loading canvas.
                var curView = StageListView.instance.uiListView.GetCurrentView<Transform>();
                var stageInfo = curView.GetChild(1);
                var timeToScale = 0.3f;

                // Puts the loading canvas at the entry, scale 1. After the stages canvas has
                // hidden, it moves to the origin and scales to 1.35 over 0.3 seconds. When that
                // tween completes, LoadStage is queued on the main-thread dispatcher.
                UILoadGame.ResetView();
                GameUIManager.instance.loadStageCanvas.position = stageInfo.position;
                GameUIManager.instance.loadStageCanvas.SetScale(1f);
                GameUIManager.instance.loadStageCanvas.gameObject.SetActive(true);

                GameUIManager.instance.stagesCanvas.Hide(() =>
                {
                    GameUIManager.instance.loadStageCanvas.DOMove(Vector3.zero, timeToScale);
                    GameUIManager.instance.loadStageCanvas.DOScale(1.35f, timeToScale).OnComplete(() =>
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            GameUIManager.instance.LoadStage();
                        });
                    });
                });
            }
            else
            {
                // Locked stage: finds the stage just before it that has a track id, then that
                // stage's track. If that earlier stage is video-unlocked with a running temporary
                // unlock, the track two indices back is named instead.
                var prevStage = GameUIManager.UserData.stages.FirstOrDefault(x => x.index == stage.index - 1 && !string.IsNullOrEmpty(x.id));
                if (prevStage != null)
                {
                    var prevTrack = GameUIManager.UserData.tracks.FirstOrDefault(x => x.id == prevStage.id);
                    if (prevStage.unlockType == 1 && prevStage.unlockTemp >= DateTime.Now.Ticks)
                    {
                        prevTrack = GameUIManager.UserData.tracks.FirstOrDefault(x => x.index == track.index - 2 && !string.IsNullOrEmpty(x.id));
                    }

                    if (prevTrack != null)
                    {
                        int trackNameSize = 48;
                        string mes = string.Empty;
                        // missingStars is the number of stars still missing. For example, cost 30 with 25
                        // stars gives 5 and the plural key. Anything of 1 or less uses the
                        // singular key.
                        int missingStars = stage.unlockCost - GameUIManager.totalStars;
                        string starKey = missingStars > 1 ? LocalizationHelper.Key("stars") : LocalizationHelper.Key("star");

                        // Players in test group "B" see their star count against the cost, for
                        // example "25/30 *", and a collect message. Other players are told how
                        // many stars they need on the named previous track.
                        if (GameUIManager.UserData.ABtesting == "B")
                        {
                            mes = "<size=60>" + LocalizationHelper.Key("Oops").ToUpper() + "</size>\n\n<size=36>" + GameUIManager.totalStars + "</size>/<size=48>" + stage.unlockCost + " *</size>\n" +
                        LocalizationHelper.Key("Collect") + " " + stage.unlockCost + " " + starKey + " " + LocalizationHelper.Key("toUnlockIt") + "!\n";
                        }
                        else
                        {
                            mes = "<size=60>" + LocalizationHelper.Key("Oops").ToUpper() + "</size>\n\n" +
                      LocalizationHelper.Key("YouMustGet") + " " + GameUIManager.GameConfig.starToUnlockNewStage + " " + LocalizationHelper.Key("starsOf") + "\n<size=" + trackNameSize + ">“" + prevTrack.name.Trim().ToUpper() + "”</size>\n" + LocalizationHelper.Key("toUnlockIt") + "!\n";
                        }
                        // The flag tells the unlock box whether this stage is unlocked by watching
                        // a video, and the star count it receives is the configured
                        // starToUnlockNewStage.
                        UIMesBox.Unlock(mes, stage.unlockType == 1, GameUIManager.GameConfig.starToUnlockNewStage);
                    }
                }
            }
            // Runs for every entry with a track id except when lives ran out, and logs the current
            // track's settings and the stage's progress and unlock state.
            UILog.Log("[StageView] " + GameUIManager.curTrack.name.Trim() + "\nspeed: " + GameUIManager.curTrack.speed + " camera: " + GameUIManager.curTrack.smoothCam +
            "\nperfect: " + GameUIManager.curStage.perfect + " process: " + GameUIManager.curStage.process + "\nrank: " + GameUIManager.curStage.rank + " unlock: " + GameUIManager.curStage.unlock + " unlockTemp: " + GameUIManager.curStage.unlockTemp);
        }
        else if (string.IsNullOrEmpty(track.id) && track.index == 9999 && stage.numb <= 12)
        {
            // Get-more reloads game data only when connected and Firebase dependencies are
            // available. When connected but Firebase is unavailable, nothing happens.
            if (ConnectionHelper.IsConnected)
            {
                if (FirebaseHelper.DependencyStatus == Firebase.DependencyStatus.Available)
                {
                    UIToast.ShowLoading(LocalizationHelper.Key("LoadingPleaseWait"), 5);
                    GameUIManager.instance.ResetGameData(false);
                }
            }
            else
            {
                UIToast.ShowError(LocalizationHelper.Key("Oops") + "\n" + LocalizationHelper.Key("NoInternetNotice"));
            }
        }
        else if (track.index == -1)
        {
            // Opens rating only after at least three stages have rank 2 or higher. Before that, a
            // short thank-you toast is shown.
            if (GameUIManager.UserData.stages.Count(x => x.rank >= 2) >= 3)
            {
                GameHelper.instance.Rate();
            }
            else
            {
                UIToast.ShowNotice(LocalizationHelper.Key("ThankYou"), 3f, "sfx_show_all");
            }
        }
        else
        {
            // Every other placeholder shows a rating message box. Its right button opens rating
            // and marks the user as rated.
            UIMesBox.Show(LocalizationHelper.Key("LoveIt"), LocalizationHelper.Key("PleaseFeelFreeToRateAndWriteYourReview"), LocalizationHelper.Key("ThankYou"), showCloseButton: false, buttonRightAction: () =>
            {
                GameHelper.instance.Rate();
                GameUIManager.UserData.isRated = true;
            });
        }
    }
}
