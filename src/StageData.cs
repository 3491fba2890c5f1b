/*
 * Full local player record: UserData extends PlayerOnCloud, itself a PlayerBase, adding the game
 * config, the track and character lists, and counters for plays, purchases and ad impressions and
 * clicks. PlayerOnCloud adds lives, the last played stage, the selected character and map, and
 * coin and play totals.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserData : PlayerOnCloud
{
    #region Game config

    public GameConfig gameConfig; 

    public List<Track> tracks;
    public List<CharacterData> chars;
    #endregion

    #region Report
    public int totalStart;
    public int totalPass;
    public int totalEnd;

    public int iapSuccess;

    public int adsBannerImpression;
    public int adsBannerClick;
    public int adsIntersititialImpression;
    public int adsIntersititialClick;
    public int adsRewardedImpression;
    public int adsRewardedClick;
    #endregion 

    #region CPI
    public int totalOpen;
    /// <summary>
    /// Taken when the object is constructed, as local-time ticks, which count 100-nanosecond units
    /// from 1 January of year 1.
    /// </summary>
    public long firstTimeOpen = DateTime.Now.Ticks;


    #endregion
    
    public UserData() : base()
    {
        // Each new record gets the GameConfig defaults; base() has already run PlayerBase's
        // initializer, and the next line swaps in another empty stage list.
        gameConfig = new GameConfig();
        stages = new List<Stage>();
        tracks = new List<Track>();
        if(chars == null) 
        {
            chars = new List<CharacterData>();
        }
        currentChar = 0;
        currentMap = 0;
    }

}

[Serializable]
public class PlayerOnCloud : PlayerBase
{
    public int currentLife;
    public int currentLifeCountDown;
    public long infinityLifeCountDown; // thoi gian su dung life infinity, sau do khoa player 1 khoang thoi gian.

    public int lastPlayStage;
    public string lastPlayStageId;
    
    public string ABtesting = string.Empty;
    
    public bool isRated;
    
    
    public int currentChar;
    public int currentMap;
    public int totalCoin;
    public long totalPerfect;
    public long totalTimePlay;
    
}
