/*
 * Song catalogue entries: TrackBase holds what play needs, namely ids, audio and MIDI locations,
 * speed, level and camera smoothing and zoom, and Track adds descriptive metadata. Track.Clone and
 * the TrackBase(Track) constructor each copy a chosen subset and leave the rest at defaults, and
 * ComingSoon builds a placeholder entry.
 */
using System;

[Serializable]
public class Track : TrackBase
{
    public string artist;
    public string status;
    public string source;
    public string note;
    public string sourceUrl;

    #region Init

    public Track()
    {
    }

    /// <summary>
    /// Unlisted fields, such as speed, midiType, smoothCam, zoomCam, isPublished, status and
    /// source, take constructor defaults rather than this track's values.
    /// </summary>
    public Track Clone()
    {
        return new Track
        {
            id = this.id,
            index = this.index,
            name = this.name,
            artist = this.artist,
            level = this.level,
            urlAudio = this.urlAudio,
            urlMidi = this.urlMidi,
            updateTime = this.updateTime,
        };
    }

    #endregion
}

[Serializable]
public class TrackBase
{
    public int index;
    public string id;
    public string name;
    public string urlAudio;
    public string urlMidi;
    public int midiType = -1;
    public bool isPublished;
    public float speed = 0.135f;
    public int level = 2;
    public int smoothCam = 5;
    public float[] zoomCam = new float[] {8, 5, 6, 9, 10};

    public string updateTime;

    #region Init
    
    /// <summary>
    /// Each instance gets its own zoomCam array, so editing one track's zoom values leaves other
    /// tracks unchanged.
    /// </summary>
    public TrackBase()
    {
        index = 9999;
        id = string.Empty;
        name = "coming soon...";
        midiType = -1;
        speed = 0.135f;
        smoothCam = 5;
        zoomCam = new float[] {8f, 5f, 6f, 9f, 10f};
        updateTime = new DateTime().ToString();
    }

    /// <summary>
    /// Defaults are set first and only some fields are then copied, so level, speed and camera
    /// values stay at defaults; a null track throws at track.index.
    /// </summary>
    public TrackBase(Track track)
    {
        index = 9999;
        id = string.Empty;
        name = "coming soon...";
        midiType = -1;
        speed = 0.135f;
        smoothCam = 5;
        zoomCam = new float[] {8f, 5f, 6f, 9f, 10f};
        updateTime = new DateTime().ToString();
        this.index = track.index;
        this.id = track.id;
        this.name = track.name;
        this.urlAudio = track.urlAudio;
        this.urlMidi = track.urlMidi;
        this.isPublished = track.isPublished;
        this.updateTime = track.updateTime;
    }

    #endregion

    public static Track ComingSoon
    {
        get
        {
            // A new object on each read, so changes to one placeholder do not carry over to the
            // next.
            return new Track()
            {
                id = "comingSoon",
                index = 9999,
                name = "Get more...",
                artist = "realy love it!?"
            };
        }
    }
}
