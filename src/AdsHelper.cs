/*
 * Base component for the ad helpers. It holds per-instance availability, an init flag, a placement
 * name and an inspector-editable OnFinished event, plus a static isShowing flag that every
 * subclass shares.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A concrete, serializable UnityEvent type is declared so the field can be shown and edited in the
/// Inspector.
/// </summary>
[Serializable]
public class RewardedFinishedEvent : UnityEvent
{
}
public class AdsHelper : MonoBehaviour
{
    [HideInInspector]
    public bool available = false;
    public bool isInit = false;
    [Tooltip("Placement Name")]
    public string placementName = "DefaultRewardedVideo";
    [SerializeField][Tooltip("Event Player finished watching the video ad and is being rewarded with OnFinished")]
    RewardedFinishedEvent m_OnFinish = new RewardedFinishedEvent();
    public RewardedFinishedEvent OnFinished
    {
        get { return m_OnFinish; }
        set { m_OnFinish = value; }
    }

    public static bool isShowing;
}
