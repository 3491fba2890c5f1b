/*
 * Checks the game's UI pieces inside the engine test harness. Each test loads the UI parts and
 * drives them through Show calls, Click and simulated time via Engine.RunFor or RunUntil. It then
 * asserts on the named objects' text, alpha, position and active state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UITests : EngineTest
{
    /// <summary>
    /// Both helpers look the object up by name; Click fires the Button's onClick directly, with no
    /// pointer event.
    /// </summary>
    static Text TextOf(string name) => Scenes.Find(name).GetComponent<Text>();
    static void Click(string name) => Scenes.Find(name).GetComponent<Button>().onClick.Invoke();

    void LoadUI()
    {
        Scenes.LoadParts("UI");
        // One 0.02 s frame runs after loading, before any test touches the parts.
        Engine.Frame(0.02f);
    }

    [Fact]
    public void SplashLoadsAndActivatesTheMainScene()
    {
        Scenes.Register();
        // Scene 1 is added by hand with a named root object, so its activation can be seen.
        SceneManager.AddScene(1, "Main", () => new GameObject("MainRoot"));
        SceneManager.LoadScene(0);
        Engine.Frame(0.02f);
        // After one frame the splash is expected to show ".." with its bar at 30.
        Assert.Equal("..", TextOf("LoadingStatus").text);
        Assert.Equal(30f, Scenes.Find("LoadingBar").GetComponent<Slider>().value);

        // RunUntil advances frames until scene 1 is active; by then the splash object must be
        // gone.
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1));
        Assert.NotNull(GameObject.Find("MainRoot"));
        Assert.Null(Scenes.Find("UISplash"));
    }

    [Fact]
    public void MesBoxShowsUnlocksAndHidesThroughItsButtons()
    {
        LoadUI();
        bool right = false, left = false;
        // The right button is "Ok" and the left is "Cancel". Each callback sets its own flag, so
        // the test can tell which one ran.
        UIMesBox.Show("Oops", "No lives", "note", "Ok", () => right = true, "Cancel", () => left = true);
        Engine.RunFor(0.5f);
        Assert.True(Scenes.Find("UIMesBox").activeSelf);
        // The title is expected upper-cased and wrapped in a size tag, while the message is kept
        // as given.
        Assert.Equal("<size=60>OOPS</size>", TextOf("Title").text);
        Assert.Equal("No lives", TextOf("Messages").text);
        Assert.False(Scenes.Find("WatchAdsToUnlockButton").activeSelf);

        Click("RightButton");
        Engine.RunFor(0.5f);
        Assert.True(right);
        Assert.False(left);
        Assert.False(Scenes.Find("UIMesBox").activeSelf);

        // The name is expected trimmed, upper-cased and quoted. With true, the watch-ads button
        // shows and RightButton is hidden.
        UIMesBox.Unlock(" Song ", true, 3);
        Engine.RunFor(0.5f);
        Assert.Contains("You must get 3 stars", TextOf("Messages").text);
        Assert.Contains("\"SONG\"", TextOf("Messages").text);
        Assert.True(Scenes.Find("WatchAdsToUnlockButton").activeSelf);
        Assert.False(Scenes.Find("RightButton").activeSelf);
        UIMesBox.Unlock("Song", false, 3);
        // This is checked without advancing time, so the text must change at once; false asks to
        // unlock instead.
        Assert.StartsWith("Do you want to unlock", TextOf("Messages").text);
        Click("CloseButton");
        Engine.RunFor(0.5f);
        Assert.False(Scenes.Find("UIMesBox").activeSelf);
    }

    [Fact]
    public void ToastShowsEachKindAndHidesItself()
    {
        LoadUI();
        GameObject toast = Scenes.Find("UIToast");
        // Notice text is expected trimmed, and the one-second duration hides the toast by 1.5 s.
        UIToast.ShowNotice("  Hello  ", 1);
        Engine.RunFor(0.5f);
        Assert.True(toast.activeSelf);
        Assert.Equal("Hello", TextOf("Message").text);
        Assert.Equal("\uE781", TextOf("Icon").text);
        Engine.RunFor(1f);
        Assert.False(toast.activeSelf);

        UIToast.ShowNotice("One", 1);
        Engine.RunFor(0.5f);
        // Showing "Two" at 0.5 s restarts the timer. At 1.35 s the toast is still active, though
        // "One" alone would have ended at 1 s.
        UIToast.ShowNotice("Two", 1);
        Engine.RunFor(0.85f);
        Assert.True(toast.activeSelf);
        Engine.RunFor(1f);

        // An empty notice leaves the toast hidden.
        UIToast.ShowNotice("");
        Engine.RunFor(0.5f);
        Assert.False(toast.activeSelf);

        // 200 characters are cut to 128 plus "...". The back button closes an error toast.
        UIToast.ShowError(new string('x', 200));
        Engine.RunFor(0.5f);
        Assert.Equal(new string('x', 128) + "...", TextOf("Message").text);
        Assert.Equal("\uE783", TextOf("Icon").text);
        UIToast.instance.BackButtonEvent();
        Engine.RunFor(0.5f);
        Assert.False(toast.activeSelf);

        UIToast.ShowLoading("Loading", 10);
        Engine.RunFor(0.5f);
        Assert.True(Scenes.Find("LoadingIcon").activeSelf);
        // The back button leaves a loading toast open; only Hide closes it, and Hide also hides
        // the loading icon.
        UIToast.instance.BackButtonEvent();
        Engine.RunFor(0.5f);
        Assert.True(toast.activeSelf);
        UIToast.Hide();
        Engine.RunFor(0.5f);
        Assert.False(toast.activeSelf);
        Assert.False(Scenes.Find("LoadingIcon").activeSelf);
    }

    [Fact]
    public void PerfectToastAndScoreToastShowTheirText()
    {
        LoadUI();
        PerfectToast.Show("PERFECT", 1f);
        Engine.RunFor(0.2f);
        Text perfect = TextOf("PerfectToast");
        Assert.Equal("PERFECT", perfect.text);
        Assert.True(perfect.color.a > 0);
        Engine.RunFor(1.5f);
        // After 1.7 s the text has faded to zero alpha and sits at y 50, to one decimal place.
        Assert.Equal(0f, perfect.color.a);
        Assert.Equal(50f, perfect.GetComponent<RectTransform>().anchoredPosition.y, 1);

        ToastScore.instance.Show("120");
        Engine.RunFor(0.5f);
        Assert.True(Scenes.Find("ToastScore").activeSelf);
        Assert.Equal("120", TextOf("Score").text);
    }

    [Fact]
    public void ItemUnlockedShowsItsItemAndRunsTheButton()
    {
        LoadUI();
        var helper = Scenes.Find("ItemUnlocked").GetComponent<ItemUnlockedHelper>();
        bool clicked = false;
        // With a null description the Description object stays hidden. Show and Click take effect
        // without any frame.
        helper.Show("New map", null, null, () => clicked = true);
        Assert.True(helper.gameObject.activeSelf);
        Assert.False(Scenes.Find("Description").activeSelf);
        Click("Button");
        Assert.True(clicked);
        helper.Show("New map", "Forest");
        Assert.Equal("Forest", TextOf("Description").text);
        helper.Hide();
        Assert.False(helper.gameObject.activeSelf);
    }

    [Fact]
    public void LocalizedTextsTakeTheirValueByKey()
    {
        LoadUI();
        Assert.Equal("Loading", TextOf("Text_Loading").text);
        Assert.Equal("Rate us", TextOf("Text_RateMeOnMain").text);
        // A key missing from the localization comes back unchanged.
        Assert.Equal("no_such_key", LocalizationHelper.Key("no_such_key"));
    }

    [Fact]
    public void SliderShowsScaledValueAndKeepsItAcrossRestarts()
    {
        LoadUI();
        var volume = Scenes.Find("VolumeSlider").GetComponent<UISlider>();
        // 0.42 shows as "42%" with a ScaleValue of 42 to three decimals, and 3 is clamped to 1.
        volume.SetValue(0.42f);
        Assert.Equal("42%", TextOf("Value").text);
        Assert.Equal(42f, volume.ScaleValue, 3);
        volume.SetValue(3f);
        Assert.Equal(1f, volume.GetValue());

        volume.SetValue(0.25f);
        // Reset and Reload mimic a restart, so the 0.25 must come back as "25%" from saved prefs.
        Engine.Reset();
        PlayerPrefs.Reload();
        LoadUI();
        Assert.Equal("25%", TextOf("Value").text);
    }
}
