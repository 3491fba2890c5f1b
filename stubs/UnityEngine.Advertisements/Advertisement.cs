// Stand-in for Unity Ads' UnityEngine.Advertisements.Advertisement: the SDK starts on first use, an ad is ready LoadSeconds later and plays for ShowSeconds (unscaled time); a tap skips the skippable default placement "video".
using System.Collections;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public const float LoadSeconds = 0.5f;
        public const float ShowSeconds = 1f;

        private static AdvertisementPlayer player;

        /// <summary>
        /// Always true in this stub, while Unity Ads reports true only on platforms it supports.
        /// </summary>
        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized
        {
            get { return Player().initialized; }
        }

        public static bool isShowing
        {
            get { return Player().showing; }
        }

        /// <summary>
        /// placementId is ignored here, so one flag covers every placement; Unity Ads tracks
        /// readiness for each placement separately.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return Player().ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Player().Show(placementId, showOptions);
        }

        private static AdvertisementPlayer Player()
        {
            if (player == null)
            {
                player = new GameObject("UnityAds").AddComponent<AdvertisementPlayer>();
                Object.DontDestroyOnLoad(player.gameObject);
            }
            return player;
        }
    }

    internal class AdvertisementPlayer : MonoBehaviour
    {
        internal bool initialized;
        internal bool ready;
        internal bool showing;

        void Awake()
        {
            StartCoroutine(Load());
        }

        internal void Show(string placementId, ShowOptions showOptions)
        {
            StartCoroutine(Play(placementId, showOptions, ready));
            ready = false;
            showing = true;
        }

        IEnumerator Load()
        {
            yield return new WaitForSecondsRealtime(Advertisement.LoadSeconds);
            initialized = true;
            ready = true;
        }

        IEnumerator Play(string placementId, ShowOptions showOptions, bool wasReady)
        {
            yield return null;
            ShowResult result = ShowResult.Failed;
            if (wasReady)
            {
                result = ShowResult.Finished;
                bool skippable = string.IsNullOrEmpty(placementId) || placementId == "video";
                for (float played = 0; played < Advertisement.ShowSeconds; played += Time.unscaledDeltaTime)
                {
                    if (skippable && Input.GetMouseButtonDown(0))
                    {
                        result = ShowResult.Skipped;
                        break;
                    }
                    yield return null;
                }
                StartCoroutine(Load());
            }

            showing = false;
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(result);
        }
    }
}
