/*
 * Builds the splash screen on its own root, then the shared overlays on the canvas: a toast, a
 * message box, score and perfect toasts, an item-unlocked panel, the IAP screen and a settings
 * panel. Many component references are filled through Set by field name.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildSplashScreen()
    {
        // SplashCanvas is a separate root, not placed under the shared canvas.
        var canvas = new GameObject("SplashCanvas", typeof(RectTransform)).transform;
        var splash = Add<UISplash>("UISplash", canvas);
        var bar = Add<Slider>("LoadingBar", splash.transform);
        // The loading bar runs from 0 to 100.
        bar.maxValue = 100;
        Set(splash, "loadingBar", bar);
        Set(splash, "imageMask", Add<Image>("Mask", splash.transform));
        Set(splash, "loadingStatus", Add<Text>("LoadingStatus", splash.transform));
    }

    static partial void BuildUI(Transform canvas)
    {
        var manager = new GameObject("UIManager").AddComponent<UIManager>();
        // DontDestroy is added to the UIManager's own object.
        manager.gameObject.AddComponent<DontDestroy>();

        var toast = Add<UIAnimation>("UIToast", canvas).gameObject.AddComponent<UIToast>();
        var panel = Add<RectTransform>("Panel", toast.transform);
        Set(toast, "icon", Add<Text>("Icon", panel));
        Set(toast, "message", Add<Text>("Message", panel));
        Set(toast, "deActiveObject", Add<Image>("LoadingIcon", panel).gameObject);

        var mesBox = Add<UIAnimation>("UIMesBox", canvas).gameObject.AddComponent<UIMesBox>();
        Set(mesBox, "titleSize", 60);
        Set(mesBox, "title", Add<Text>("Title", mesBox.transform));
        Set(mesBox, "messages", Add<Text>("Messages", mesBox.transform));
        Set(mesBox, "note", Add<Text>("Note", mesBox.transform));
        // Creates RightButton and LeftButton and fills rightButton, rightButtonContent, leftButton
        // and leftButtonContent. These are the object names the console command call RightButton
        // Button.onClick refers to.
        foreach (string side in new[] { "right", "left" })
        {
            var button = Add<Button>(side == "right" ? "RightButton" : "LeftButton", mesBox.transform);
            Set(mesBox, side + "Button", button);
            Set(mesBox, side + "ButtonContent", Add<Text>("Content", button.transform));
        }
        Set(mesBox, "closeButton", Add<Button>("CloseButton", mesBox.transform));
        Set(mesBox, "watchAdsToUnlockButton", Add<Button>("WatchAdsToUnlockButton", mesBox.transform));

        var perfect = Add<Text>("PerfectToast", canvas).gameObject.AddComponent<PerfectToast>();
        perfect.maxTranY = 50;

        var score = Add<UIAnimation>("ToastScore", canvas).gameObject.AddComponent<ToastScore>();
        score.anim = score.GetComponent<UIAnimation>();
        score.message = Add<Text>("Score", score.transform);

        var unlocked = Add<ItemUnlockedHelper>("ItemUnlocked", canvas);
        Set(unlocked, "icon", Add<Image>("Icon", unlocked.transform));
        Set(unlocked, "title", Add<Text>("Title", unlocked.transform));
        Set(unlocked, "description", Add<Text>("Description", unlocked.transform));
        Set(unlocked, "button", Add<Button>("Button", unlocked.transform));
        // The unlocked panel starts hidden.
        unlocked.gameObject.SetActive(false);

        Add<UIAnimation>("UIIAP", canvas).gameObject.AddComponent<UIIAP>();

        var settings = new GameObject("Settings", typeof(RectTransform)).transform;
        settings.SetParent(canvas, false);
        var volume = Add<UISlider>("VolumeSlider", settings);
        volume.sliderLabel = Add<Text>("Label", volume.transform);
        volume.sliderValue = Add<Text>("Value", volume.transform);
        volume.nameValue = "%";
        volume.formatValue = "0";
        Set(volume, "scaleValue", 100f);
        volume.autoSave = true;

        // Adds Text_Loading and Text_RateMeOnMain, each localized by its key.
        foreach (string key in new[] { "Loading", "RateMeOnMain" })
            Add<Text>("Text_" + key, settings).gameObject.AddComponent<UITextLocalized>().key = key;
    }
}
