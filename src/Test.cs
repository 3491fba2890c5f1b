/*
 * Shows a per-frame counter in a UI Text and, while enabled, logs the link passed with each
 * cross-promotion show, click and close event. ShowAds asks the singleton promotion component to
 * display an ad.
 */
using UnityEngine;
using UnityEngine.UI;
using Evvezo.CrossPromotion;
using Evvezo.Utils;

public class Test : MonoBehaviour
{
    public int i;
    public Text textA;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The text is set before the increment, so the first frame shows the starting value of i;
        // textA must be assigned or this throws every frame.
        textA.text = i.ToString();
        i++;
    }

    private void OnEnable()
    {
        // These static events are unsubscribed in OnDisable, so a disabled or destroyed instance
        // stops receiving callbacks.
        InHouseCrossPromotion.onShowAds += OnShowAdsCallback;
        InHouseCrossPromotion.onClickAds += OnClickAdsCallback;
        InHouseCrossPromotion.onCloseAds += OnCloseAdsCallback;


    }

    private void OnDisable()
    {
        InHouseCrossPromotion.onShowAds -= OnShowAdsCallback;
        InHouseCrossPromotion.onClickAds -= OnClickAdsCallback;
        InHouseCrossPromotion.onCloseAds -= OnCloseAdsCallback;
    }

    public void OnShowAdsCallback(string link)
    {
        Debug.LogWarning("Sample->OnShowAdsCallback:" + link);
    }

    public void OnClickAdsCallback(string link)
    {
        Debug.LogWarning("Sample->OnClickAdsCallback:" + link);
    }

    public void OnCloseAdsCallback(string link)
    {
        Debug.LogWarning("Sample->OnCloseAdsCallback:" + link);
    }

    public void ShowAds()
    {
        if (SingletonMono<InHouseCrossPromotion>.Instance.ShowCrossAds())
        {

        }
    }
}
