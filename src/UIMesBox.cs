/*
 * Drives one modal message box through static calls. Awake records the scene instance and its
 * UIAnimation. Show fills the title, message and note and rewires the buttons, while Unlock reuses
 * the same panel as a stage-unlock prompt whose only action is a rewarded ad. Every button
 * listener goes through Hide, so a click closes the box and passes the caller's callback to the
 * hide animation. Show, Hide and Unlock all read the static fields, so Awake must have run on an
 * instance before any of them is called.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIMesBox : MonoBehaviour
{
    [SerializeField] Text title;
    [SerializeField] int titleSize;
    [SerializeField] Text messages;
    [SerializeField] Text note;
    [Header("ButtonBase")]
    [SerializeField] Button rightButton;
    [SerializeField] Text rightButtonContent;
    [SerializeField] Button leftButton;
    [SerializeField] Text leftButtonContent;
    [SerializeField] Button closeButton;
    [SerializeField] Button watchAdsToUnlockButton;
    /// <summary>
    /// Static, so the most recently awakened UIMesBox replaces any earlier one.
    /// </summary>
    static UIAnimation anim;
    static UIMesBox instance;
    private void Awake()
    {
        anim = GetComponent<UIAnimation>();
        instance = this;
    }
    public static void Show(string _title, string _mes, string _note = "", string buttonRightContent = "Ok", TweenCallback buttonRightAction = null,
        string buttonLeftContent = "Cancel", TweenCallback buttonLeftAction = null, bool showCloseButton = false, TweenCallback closeAction = null)
    {
        // The title is uppercased inside a rich-text size tag; with titleSize 60 and "Quit" the
        // label becomes <size=60>QUIT</size>.
        instance.title.text = "<size=" + instance.titleSize + ">" + _title.ToUpper() + "</size>";
        instance.messages.text = _mes;
        instance.note.text = _note;
        instance.OnRightButtonClick(buttonRightContent, buttonRightAction);
        instance.OnLeftButtonClick(buttonLeftContent, buttonLeftAction);
        // The close button stays hidden unless showCloseButton is true, and the ad button is
        // always hidden here because only Unlock uses it.
        instance.OnClose(closeAction, showCloseButton);
        instance.watchAdsToUnlockButton.gameObject.SetActive(false);
        anim.Show();
    }
    public static void Hide(TweenCallback actionOnHide)
    {
        // The null check lets callers pass null; the callback is handed to anim.Hide rather than
        // run at once.
        anim.Hide(() =>
        {
            if (actionOnHide != null)
            {
                actionOnHide();
            }
        });
    }
    public static void Unlock(string trackTitle, bool lastStageUnlockTemp, int mustGetStarsToUnlock)
    {
        if (lastStageUnlockTemp)
        {
            instance.title.text = "<size=" + instance.titleSize + ">" + "Unlock!?".ToUpper() + "</size>";
            // The track name is set at half the title size, so titleSize 60 gives <size=30> around
            // the quoted name.
            instance.messages.text = $"You must get {mustGetStarsToUnlock} stars of\n\n<size={instance.titleSize * 0.5}>\"" +
                                     trackTitle.Trim().ToUpper() + "\"</size>\n\nto unlock it";
        }
        else
        {
            instance.title.text = "Unlock!?".ToUpper();
            instance.messages.text = "Do you want to unlock\n\n" + "<size=" + instance.titleSize * 0.5 +
                                     ">\"" + trackTitle.Trim().ToUpper() + "\"</size>";
        }

        instance.note.text = "Watch a video to unlock temporarily";
        // Both answer buttons are hidden and the close button is shown with no callback, so
        // watching the ad is the only choice that does anything beyond closing.
        instance.OnRightButtonClick(string.Empty, null, false);
        instance.OnLeftButtonClick(string.Empty, null, false);
        instance.OnClose(null);
        instance.watchAdsToUnlockButton.gameObject.SetActive(true);
        // Clearing first keeps repeated Unlock calls from stacking several WatchAdsToUnlock
        // listeners.
        instance.watchAdsToUnlockButton.onClick.RemoveAllListeners();
        instance.watchAdsToUnlockButton.onClick.AddListener(instance.WatchAdsToUnlock);
        anim.Show();
    }
    void WatchAdsToUnlock()
    {
        // Does nothing when AdsRewarded tests false. On reward, the stage gets a temporary unlock
        // that ends unlockStageTemp minutes from local now (30 gives now plus 30 minutes, stored
        // as ticks). The data is saved and the stage list is refilled so it shows the change.
        if (GameUIManager.AdsRewarded)
        {
            AnalyticsHelper.instance.ShowAd_ToUnlock("Click");
            GameUIManager.AdsRewarded.Show(delegate ()
            {
                GameUIManager.curStage.unlockTemp = DateTime.Now.AddMinutes(GameUIManager.GameConfig.unlockStageTemp).Ticks;
                GameUIManager.SaveUserData();
                Hide(null);
                StageListView.instance.FillData();
                AnalyticsHelper.instance.ShowAd_ToUnlock("Finish");
            }, "OnUnlockStage");
        }
    }
    void OnRightButtonClick(string content, TweenCallback action, bool active = true)
    {
        if (rightButton)
        {
            if (rightButtonContent)
            {
                rightButtonContent.text = content;
            }

            rightButton.gameObject.SetActive(active);
            // Listeners are cleared before adding, so each Show leaves exactly one Hide(action) on
            // the button; the Unity null checks let a prefab leave the button or its label
            // unassigned.
            rightButton.onClick.RemoveAllListeners();
            rightButton.onClick.AddListener(delegate { Hide(action); });
        }
    }
    void OnClose(TweenCallback action, bool active = true)
    {
        if (closeButton)
        {
            closeButton.gameObject.SetActive(active);
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(delegate { Hide(action); });
        }
    }
    void OnLeftButtonClick(string content, TweenCallback action, bool active = true)
    {
        if (leftButton)
        {
            if (leftButtonContent)
            {
                leftButtonContent.text = content;
            }

            leftButton.gameObject.SetActive(active);
            leftButton.onClick.RemoveAllListeners();
            leftButton.onClick.AddListener(delegate { Hide(action); });
        }
    }
}
