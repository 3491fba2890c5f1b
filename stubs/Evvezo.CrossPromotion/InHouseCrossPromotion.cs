// Stand-in for Evvezo's Evvezo.CrossPromotion.InHouseCrossPromotion: shows the next of adsLinks for ShowSeconds (unscaled time), raising show, click (a tap, which opens the link) and close on later frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evvezo.CrossPromotion
{
    public class InHouseCrossPromotion : MonoBehaviour
    {
        public const float ShowSeconds = 1f;

        public static event Action<string> onShowAds;
        public static event Action<string> onClickAds;
        public static event Action<string> onCloseAds;

        public List<string> adsLinks = new List<string>();

        private int nextLink;
        private bool showing;

        public bool ShowCrossAds()
        {
            if (showing || adsLinks.Count == 0)
                return false;

            showing = true;
            StartCoroutine(Play(adsLinks[nextLink]));
            nextLink = (nextLink + 1) % adsLinks.Count;
            return true;
        }

        IEnumerator Play(string link)
        {
            yield return null;
            if (onShowAds != null)
                onShowAds(link);

            for (float shown = 0; shown < ShowSeconds; shown += Time.unscaledDeltaTime)
            {
                yield return null;
                if (Input.GetMouseButtonDown(0))
                {
                    if (onClickAds != null)
                        onClickAds(link);
                    Application.OpenURL(link);
                }
            }

            showing = false;
            if (onCloseAds != null)
                onCloseAds(link);
        }
    }
}
