/*
 * Tunable game values with built-in defaults: RemoteConfig groups lives, ad timing, rebirth, A/B
 * and content settings, and its constructor fills every one of its fields, so a fresh instance is
 * usable before any remote values are applied. PointBonus describes one bonus rule with its own
 * field defaults.
 */
using System;

[Serializable]
public class RemoteConfig {

    #region Life

    public int lifeMax;
    public int lifeBySeconds;
    public int lifeEachWatchAds;
    public int lifeEachPurchase;
    public int lifeInfinityInHour;

    #endregion

    #region Task

    public int countDieToShowAds;
    public int timePlayToCountDie;
    public int timePlayToCountDieReduce;
    public int countRebornToShowAds;
    public int starShowAds;
    public int unlockStageTemp;
    public float timeRebornCountDown;
    public float levelScale;

    #endregion
    
    #region A/B Testing

    public string contentVerion;

    #endregion
    
    #region Addon

    public float starToUnlockDiscount;
    
    #endregion
    
    #region Content
    
    /// <summary>
    /// GameConfig declares its own contentUpdateTime, which hides this one, so code typed as
    /// GameConfig and code typed as RemoteConfig read different fields.
    /// </summary>
    public string contentUpdateTime;
    
    #endregion
    
    #region Testing
    public string testingAB;
    #endregion



    public RemoteConfig()
    {
        this.lifeMax = 12;
        this.lifeBySeconds = 180;
        this.lifeEachWatchAds = 12;
        this.lifeEachPurchase = 50;
        this.lifeInfinityInHour = 24;
        this.countDieToShowAds = 1;
        this.timePlayToCountDie = 15;
        this.timePlayToCountDieReduce = 30;
        this.countRebornToShowAds = 1;
        this.starShowAds = 3;
        this.unlockStageTemp = 60;
        this.timeRebornCountDown = 3;
        this.levelScale = 1;
        this.contentVerion = string.Empty;
        this.starToUnlockDiscount = .5f;
        // new DateTime() is DateTime.MinValue, so this stores the culture-formatted text for
        // midnight, 1 January of year 1.
        this.contentUpdateTime = new DateTime().ToString();
        this.testingAB = string.Empty;
    }

}

[Serializable]
public class PointBonus
{
    public int type = 3; // = upAndDown or = skip
    public int score = 1;
    public float range = 0.35f;
}
