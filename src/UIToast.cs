/*
 * Shows a single toast panel through static helpers that do nothing until an instance has
 * awakened. Each helper calls Show with a type, an auto-hide time and an optional sound. Show sets
 * the icon and message, plays the show animation if the panel is hidden, and restarts a countdown
 * coroutine on UIManager.instance. When the countdown reaches timeAutoHide the panel animates out,
 * and the static Hide ends it early by pushing elapsedTime past the limit. Loading toasts also
 * switch on deActiveObject and ignore the back button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static UIManager;

public class UIToast : MonoBehaviour
{
    public static UIToast instance;
    [SerializeField] float defaultTimeAutoHide = 3;
    [SerializeField] string defaultMessage = "Loading... please wait";
    [SerializeField] public static ToastType toastType;
    [SerializeField] int maximumLength = 128;
    [SerializeField] Text icon;
    [SerializeField] Text message;
    [SerializeField] GameObject deActiveObject;
    [SerializeField] public static UIAnimation anim;

    float timeAutoHide;
    float elapsedTime;
    Coroutine hideNotification;
    RectTransform rectTransform;
    private void Awake()
    {
        instance = this;
        anim = gameObject.GetComponent<UIAnimation>();
        // The panel rect is the parent of the message text; Show fetches it and anim again if they
        // are still null.
        rectTransform = message.GetComponent<RectTransform>().parent.GetComponent<RectTransform>();
    }

    #region Show in the UI

    /// <summary>
    /// Show Notice popup
    /// </summary>
    /// <param name="_mes">message</param>
    /// <param name="hideIn">Time for the toast displaying</param>
    public static void ShowNotice(string _mes, float hideIn = 3, string sound = "sfx_show_all")
    {
        if (instance)
        {
            instance.Show(_mes, ToastType.Notification, hideIn, string.Empty, sound);
        }
    }

    /// <summary>
    /// Show Warning popup
    /// </summary>
    /// <param name="_mes">message</param>
    public static void ShowWaring(string _mes)
    {
        if (instance)
        {
            // A time of 0 makes Show fall back to defaultTimeAutoHide.
            instance.Show(_mes, ToastType.Warning, 0, string.Empty);
        }
    }

    /// <summary>
    /// Show Error popup
    /// </summary>
    /// <param name="_mes">message</param>
    public static void ShowError(string _mes)
    {
        if (instance)
        {
            instance.Show(_mes, ToastType.Error, 5, string.Empty, "sfx_error");
        }
    }

    /// <summary>
    /// Show Unlock popup
    /// </summary>
    /// <param name="_mes">message</param>
    public static void ShowUnlock(string _mes)
    {
        if (instance)
        {
            instance.Show(_mes, ToastType.Unlock, 5, string.Empty, "sfx_unlock");
        }
    }


    /// <summary>
    /// Show Loading popup
    /// </summary>
    /// <param name="_mes">message</param>
    /// <param name="_timeAutoHide">Time for the toast displaying</param>
    public static void ShowLoading(string _mes, float _timeAutoHide = 5.0f)
    {
        if (instance)
        {
            instance.Show(_mes, ToastType.Loading, _timeAutoHide, string.Empty);
        }
    }

    void Show(string _mes, ToastType _type = ToastType.Loading, float _timeAutoHide = 0, string _icon = "", string playSound = "")
    {
        elapsedTime = 0;
        toastType = _type;

        // Zero means default, so with defaultTimeAutoHide 3 a warning stays about three seconds.
        if (_timeAutoHide == 0)
        {
            timeAutoHide = defaultTimeAutoHide;
        }
        else
        {
            timeAutoHide = _timeAutoHide;
        }

        if (rectTransform == null)
            rectTransform = message.GetComponent<RectTransform>().parent.GetComponent<RectTransform>();

        if (anim == null)
            anim = gameObject.GetComponent<UIAnimation>();

        _mes = _mes.Trim();
        if (string.IsNullOrEmpty(_icon))
        {
            // While the toast is already showing, the icon from the first message is kept and only
            // the text changes.
            if (!string.IsNullOrEmpty(_mes) && anim.state != UIAnimation.State.IsShow)
            {
                icon.text = ToastIcon(toastType);
            }
        }
        else
        {
            icon.text = _icon;
        }

        // Long messages are cut and marked: with maximumLength 128, a 200-character message
        // becomes its first 128 characters plus "...", 131 in all.
        if (_mes.Length > maximumLength)
        {
            _mes = _mes.Substring(0, maximumLength) + "...";
        }

        if (!string.IsNullOrEmpty(_mes))
        {
            if (!string.IsNullOrEmpty(playSound))
                UIManager.SoundEfx(playSound);

            message.text = _mes;
            if (anim.state == UIAnimation.State.IsHide)
            {
                anim.Show();
            }
        }
        else if (anim.state != UIAnimation.State.IsShow && toastType != ToastType.Loading)
        {
            message.text = _mes;
        }

        if (toastType == ToastType.Loading)
        {
            deActiveObject.SetActive(true);
        }

        // Each call replaces the wait on UIManager.instance, which starts again from 0.
        if (hideNotification != null)
            UIManager.instance.StopCoroutine(hideNotification);
        // Running the coroutine on UIManager keeps the countdown going even if this toast's
        // GameObject is deactivated.
        hideNotification = UIManager.instance.StartCoroutine(HideNotification());
    }

    /// <summary>
    /// Button back event
    /// </summary>
    public void BackButtonEvent()
    {
        // Loading toasts cannot be dismissed with the back button.
        if (toastType != ToastType.Loading)
        {
            Hide();
        }
    }

    #endregion

    #region Hide the UI

    public static void Hide(bool active = true)
    {
        if (instance)
        {
            if (active)
            {
                // Passing false ends the toast but leaves deActiveObject active.
                instance.deActiveObject.SetActive(false);
            }
            // Pushes the counter past any ordinary timeAutoHide so the running HideNotification
            // loop exits on its next check; with no countdown running it has no effect, and the
            // next Show resets it to 0.
            instance.elapsedTime = 9999;
        }
    }

    IEnumerator HideNotification()
    {
        while (elapsedTime < timeAutoHide)
        {
            if (UILog.isDebugMode)
                Debug.LogWarning("HideNotification : " + elapsedTime.ToString("0.0") + "/" + timeAutoHide.ToString("0.0"));
            // Counts scaled frame time, so a 3-second toast at 60 fps lasts about 180 frames and
            // stalls while Time.timeScale is 0.
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        if (anim.state != UIAnimation.State.IsHide)
        {
            anim.Hide();
        }
    }

    #endregion

    public enum ToastType
    {
        Loading,        //Show status like message is processing
        Notification,
        Warning,
        Error,
        Unlock,
    }

    string ToastIcon(ToastType toast)
    {
        string toastIcon = "\uE82F"; //Default icon
        // Types without a case keep the default glyph.
        switch (toast)
        {
            case ToastType.Loading:
                toastIcon = "\uE121"; break;
            case ToastType.Notification:
                toastIcon = "\uE781"; break;
            case ToastType.Warning:
                toastIcon = "\uE7BA"; break;
            case ToastType.Error:
                toastIcon = "\uE783"; break;
            case ToastType.Unlock:
                toastIcon = "\uE1F7"; break;
        }
        return toastIcon;
    }
}
