/*
 * Player save data: PlayerBase carries account identity, ad and VIP flags and a list of Stage
 * records, each holding one stage's progress, play counts and unlock state.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerBase
{
    public string id;
    public string email;
    public string name;
    public bool removedAds; 
    public bool vip; 
    /// <summary>
    /// Defaults to 1 January 1999 as DateTime.ToString text, so the stored format depends on the
    /// current culture.
    /// </summary>
    public string updateTime = new DateTime(1999, 1, 1).ToString();

    public List<Stage> stages = new List<Stage>();
}

[Serializable]
public class Stage
{
    public int numb;
    public string id;
    public int perfect;
    public int process;
    public int rank;
    public long totalPlay;
    public long totalPlayPass;
    public long totalPlayEnd;
    public float totalTime;

    public int unlock;

    public int unlockCost;

    public int unlockType;

    public long unlockTemp; // < 0 tuc la =  dang chon + so thoi gian = |unlockTemp|

    public int bestScore;
    
    
    
    public int index = 9999;

    public Stage()
    {
    }

    /// <summary>
    /// Copies only id, index, perfect, process, rank, totalPlay, unlock and unlockTemp; numb,
    /// bestScore, the other counters, totalTime and the unlock cost and type come back as zero.
    /// </summary>
    public Stage Clone()
    {
        return new Stage()
        {
            id = this.id,
            index = this.index,
            perfect = this.perfect,
            process = this.process,
            rank = this.rank,
            totalPlay = this.totalPlay,
            unlock = this.unlock,
            unlockTemp = this.unlockTemp
        };
    }
}
