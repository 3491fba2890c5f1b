// Stand-in for Unity Ads' UnityEngine.Advertisements.ShowOptions and ShowResult: the callback that gets how a shown ad ended.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
