/*
 * Runs the main menu scene against a local server that serves a content list of named tracks and a
 * short sine WAV. It covers UserData created on first start and read back on the next start, stage
 * cards and their click flow, star-gated maps and characters, and the IAP popup with its
 * rewarded-video, purchase and restore paths. Card and TextOf find UI objects by name or hierarchy
 * path. Until waits in simulated frames while sleeping briefly, so server requests can finish.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MainSceneTests : EngineTest
{
    readonly TestServer server = new TestServer();

    public MainSceneTests()
    {
        // The network is reported as reachable, so code that checks reachability goes on to fetch
        // content.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Content("Alpha Song", "Bravo Song");
        // 8000 samples at 8 kHz is one second of sine at amplitude 0.5. It is served as t1.wav,
        // the audio of the second track.
        var wav = new MemoryStream();
        using (var writer = new WaveFileWriter(wav, new WaveFormat(8000, 16, 1)))
            for (int i = 0; i < 8000; i++) writer.WriteSample((float)Math.Sin(i * 0.3) * 0.5f);
        server.Add("t1.wav", wav.ToArray());
    }

    /// <summary>
    /// Calling this again replaces content.json, so later requests see the new track list. Track i
    /// gets id "t"+i, index i+1 and audio "t"+i+".wav".
    /// </summary>
    void Content(params string[] names) => server.Add("content.json", Encoding.UTF8.GetBytes(JsonUtility.ToJson(new GameContentData
    {
        tracks = names.Select((n, i) => new Track { id = "t" + i, index = i + 1, name = n, artist = "Band", urlAudio = server.url + "t" + i + ".wav" }).ToList()
    })));

    static bool Until(Func<bool> condition) => RunUntil(() => { Thread.Sleep(5); return condition(); }, 10f);

    /// <summary>
    /// Returns null while the card has not been created, so it can be polled inside Until.
    /// </summary>
    static StageViewSnap Card(int i) => Scenes.Find("Stage" + i)?.GetComponent<StageViewSnap>();

    /// <summary>
    /// Matches the first Text whose full hierarchy path, such as "Root/Stage0/StageInfo/TitleLeft",
    /// ends with the given path.
    /// </summary>
    static Text TextOf(string path) => UnityEngine.Object.FindObjectsOfType<Text>().First(t => Path(t.transform).EndsWith(path));

    static string Path(Transform t) => t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;

    void StartScene()
    {
        Scenes.contentUrl = server.url + "content.json";
        Scenes.Register();
        SceneManager.LoadScene(1);
        Assert.True(Until(() => Card(0) != null && !StageListView.instance.uiListView.isChanging));
    }

    public override void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }

    [Fact]
    public void FirstStartMakesUserDataAndSecondStartReadsItBack()
    {
        StartScene();
        Assert.Equal(1, GameUIManager.UserData.totalOpen);
        Assert.Equal(GameUIManager.GameConfig.lifeMax, GameUIManager.UserData.currentLife);
        Assert.Equal(new[] { "t0", "t1" }, GameUIManager.UserData.stages.Select(x => x.id));
        GameUIManager.UserData.currentLife = 3;
        // Pausing the application comes before the reset, so the game can store the changed life
        // count in PlayerPrefs first.
        Engine.Pause(true);

        // With the server gone, the second start can only take the track names from stored data.
        server.Dispose();
        Engine.Reset();
        PlayerPrefs.Reload();
        StartScene();
        Assert.Equal(2, GameUIManager.UserData.totalOpen);
        Assert.Equal(3, GameUIManager.UserData.currentLife);
        // A restart within the same hour counts 0 hours since the last open.
        Assert.Equal(0, GameUIManager.lastHoursAgo);
        Assert.Equal("Bravo Song", Card(1).track.name);
    }

    [Fact]
    public void ContentBecomesStageCardsThatActOnClicks()
    {
        StartScene();
        // The title puts the artist under the song name in smaller, faded text.
        Assert.Equal("Alpha Song\n<size=20><color=#FFFFFFAA>Band</color></size>", TextOf("Stage0/StageInfo/TitleLeft").text);
        Assert.Equal("0% perfect", TextOf("Stage0/StageInfo/StatusLeft").text);
        // The second stage is locked until 2 stars are collected. Cards 2 and 3 follow the tracks
        // as the "Get more" and "Rate us" entries.
        Assert.Equal("Collect 2 * to unlock it", TextOf("Stage1/StageInfo/StatusRight").text);
        Assert.Equal("Get more", TextOf("Stage2/StageInfo/TitleLeft").text);
        Assert.Equal("Rate us", TextOf("Stage3/StageInfo/TitleRight").text);

        Assert.False(MusicController.IsRealPlaying);
        // The first click on a card scrolls to it and selects its track, which starts the music. A
        // second click on the locked card shows a message naming the first song in capitals.
        Card(1).Click();
        Assert.True(Until(() => StageListView.instance.uiListView.currentIndex == 1 && GameUIManager.curTrack.id == "t1"));
        Assert.True(Until(() => MusicController.IsRealPlaying));
        Card(1).Click();
        Assert.Contains("ALPHA SONG", TextOf("UIMesBox/Messages").text);

        // Clicking the "Get more" card twice reloads content, so a third track now fills card 2
        // and the extra cards move to 3 and 4.
        Content("Alpha Song", "Bravo Song", "Charlie Song");
        Card(2).Click();
        Assert.True(Until(() => StageListView.instance.uiListView.currentIndex == 2));
        Card(2).Click();
        Assert.True(Until(() => Card(4) != null && Card(2).track.name == "Charlie Song"));

        Card(0).Click();
        Assert.True(Until(() => StageListView.instance.uiListView.currentIndex == 0));
        // With no lives left, starting a stage opens the IAP popup. With one life, the stages
        // canvas hides and the loading canvas appears.
        GameUIManager.UserData.currentLife = 0;
        Card(0).Click();
        Assert.True(GameUIManager.instance.popupIAP.gameObject.activeSelf);

        GameUIManager.UserData.currentLife = 1;
        Card(0).Click();
        Assert.True(Until(() => GameUIManager.instance.stagesCanvas.state == UIAnimation.State.IsHide));
        Assert.True(GameUIManager.instance.loadStageCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void MapsUnlockByStarsAndSelectOnlyUnlocked()
    {
        StartScene();
        var maps = MapListView.instance;
        // Map 2 shows its star requirement of 5, map 3 shows "coming soon", and the notice shows
        // until FillData runs.
        Assert.True(maps.notice.activeSelf);
        Assert.Equal("collect\n<color=#FFCC00>0/5*</color>\nto unlock it", maps.mapViewList[2].description.text);
        Assert.Equal("coming soon", maps.mapViewList[3].description.text);
        maps.FillData();
        Assert.False(maps.notice.activeSelf);

        // Turning on the locked map's toggle leaves the current map at 0; the unlocked map 1 is
        // selected and becomes curMapView.
        maps.mapViewList[2].mapToggle.isOn = true;
        Assert.Equal(0, GameUIManager.UserData.currentMap);
        maps.mapViewList[1].mapToggle.isOn = true;
        Assert.Equal(1, GameUIManager.UserData.currentMap);
        Assert.Same(maps.mapViewList[1], GameUIManager.curMapView);

        // Ranks 3 and 2 make 5 stars, enough for map 2. So the notice comes back and the map's
        // lock text is cleared.
        GameUIManager.UserData.stages[0].rank = 3;
        GameUIManager.UserData.stages[1].rank = 2;
        maps.FillData();
        Assert.True(maps.notice.activeSelf);
        Assert.Equal("", maps.mapViewList[2].description.text);
    }

    [Fact]
    public void CharactersUnlockByStarsAndSelectWhenUnlocked()
    {
        StartScene();
        var screen = Scenes.Find("CharacterScreen").GetComponent<UIAnimation>();
        var cube = CharacterListView.instance.characterViews[1];
        screen.Show();
        Assert.Equal("BALL", CharacterListView.instance.info.text);
        Assert.Equal("\uE1F6", cube.notice.text);
        // Turning on the locked cube keeps character 0 and shows how many of the 3 stars are still
        // needed.
        cube.characterToggle.isOn = true;
        Assert.Equal(0, GameUIManager.UserData.currentChar);
        Assert.Equal("Collect 0/3 * to unlock it", CharacterListView.instance.info.text);

        // Rank 3 on the first stage gives 3 stars. After FillData the cube counts as unlocked and
        // can be selected.
        GameUIManager.UserData.stages[0].rank = 3;
        cube.FillData();
        cube.characterToggle.isOn = true;
        Assert.True(cube.data.isUnlocked);
        Assert.Equal(1, GameUIManager.UserData.currentChar);
        Assert.Equal("CUBE", CharacterListView.instance.info.text);
    }

    [Fact]
    public void PopupIAPShowsDiscountOrVipAndGivesLivesForAVideo()
    {
        StartScene();
        var popup = GameUIManager.instance.popupIAP;
        // A discount ending today shows the discounted VIP button and its countdown text; a video
        // offers 12 lives.
        GameUIManager.GameConfig.discountEndDayOfWeek = (int)DateTime.Today.DayOfWeek;
        popup.Show();
        Assert.True(popup.buttonVipDisCount.activeSelf);
        Assert.Contains("end in -", popup.discountTimeText.text);
        Assert.Equal("Get 12 lives", popup.watchAdLifeTitle.text);

        // Setting discountInHours to 0 turns the discount off, so the regular VIP button shows
        // instead.
        GameUIManager.GameConfig.discountInHours = 0;
        popup.Show();
        Assert.False(popup.buttonVipDisCount.activeSelf);
        Assert.True(popup.buttonVip.activeSelf);

        // Once the user is VIP, the popup shows the VIP badge and hides the buy button.
        GameUIManager.UserData.vip = true;
        popup.Show();
        Assert.True(popup.isVip.activeSelf);
        Assert.False(popup.buttonVip.activeSelf);

        GameUIManager.UserData.currentLife = 0;
        // Ads are only shown once a rewarded video is available. Watching one sets lives to 12 and
        // closes the popup.
        Assert.True(Until(() => IronSource.Agent.isRewardedVideoAvailable()));
        popup.ShowAdsToGetLives();
        Assert.True(Until(() => GameUIManager.UserData.currentLife == 12));
        Assert.True(Until(() => !popup.gameObject.activeSelf));
    }

    [Fact]
    public void BuyButtonOnTheUnpaidStoreGrantsAndSavesNothing()
    {
        StartScene();
        GameUIManager.instance.popupIAP.Show();
        string saved = PlayerPrefs.GetString("UserData");
        Scenes.Find("ButtonVip").GetComponent<Button>().onClick.Invoke();
        Assert.False(GameUIManager.UserData.vip);
        // The purchase does not complete in this run, so VIP stays off and the saved JSON is
        // unchanged.
        Assert.Equal(saved, PlayerPrefs.GetString("UserData"));
    }

    [Fact]
    public void RestoredVipReceiptGrantsVipAndHidesTheBuyButtons()
    {
        StartScene();
        var popup = GameUIManager.instance.popupIAP;
        try
        {
            // The finally block clears the receipt again, so later tests see no restored purchase.
            CodelessIAPStoreListener.SetReceiptForTest("com.evvezo.db.vip", "receipt");
            Scenes.Find("ButtonRestore").GetComponent<Button>().onClick.Invoke();
        }
        finally
        {
            CodelessIAPStoreListener.SetReceiptForTest("com.evvezo.db.vip", null);
        }
        // Restoring writes vip true into the saved UserData. The popup then shows the VIP badge
        // and hides every buy button.
        Assert.Contains("\"vip\":true", PlayerPrefs.GetString("UserData"));
        popup.Show();
        Assert.True(popup.isVip.activeSelf);
        Assert.False(popup.buttonVip.activeSelf || popup.buttonVipDisCount.activeSelf || popup.buttonRemoveAds.activeSelf);
    }

    [Fact]
    public void LockedStageUnlockedByAVideoBecomesPlayable()
    {
        StartScene();
        Assert.True(Until(() => IronSource.Agent.isRewardedVideoAvailable()));
        // The first click focuses the locked card; the second opens the unlock prompt with the
        // watch-ads button.
        Card(1).Click();
        Assert.True(Until(() => StageListView.instance.uiListView.currentIndex == 1));
        Card(1).Click();
        Scenes.Find("WatchAdsToUnlockButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(Until(() => Card(1).stage.unlockTemp > DateTime.Now.Ticks));
        // A watched video unlocks the stage for one hour, measured from the moment of the reward.
        Assert.InRange(new DateTime(Card(1).stage.unlockTemp) - DateTime.Now, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(60));
        Card(1).Click();
        Assert.True(Until(() => GameUIManager.instance.loadStageCanvas.gameObject.activeSelf));
    }
}
