/*
 * Serializable container for the track list; tracks stays null until something assigns it.
 */
using System;

[Serializable]
public class GameContentData
{
    #region Game config

    public System.Collections.Generic.List<Track> tracks;


    #endregion
}
