/*
 * Builds the music objects and their controls. RhythmTool, RhythmEventProvider, MusicController
 * and two AudioSources share one root object. A MusicControls panel on the canvas holds toggles
 * and sliders whose events call MusicController, and some of the controller's references are
 * filled through Set by field name. BuildPopupIAP later finds the RhythmHelper made here by name,
 * so it must already exist by then.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildAudio(Transform canvas)
    {
        // A null parent leaves these objects at the scene root.
        Add<WWWHelper>("WWWHelper", null);
        Add<MidiHelper>("MidiHelper", null);

        var music = Add<RhythmTool>("MusicController", null);
        music.audioSourceReal = music.gameObject.AddComponent<AudioSource>();
        music.audioSourceFake = music.gameObject.AddComponent<AudioSource>();
        music.gameObject.AddComponent<RhythmEventProvider>();
        var controller = music.gameObject.AddComponent<MusicController>();
        var rhythm = Add<RhythmHelper>("RhythmHelper", music.transform);
        // RhythmHelper gets the same real AudioSource that RhythmTool uses.
        Set(rhythm, "audioSource", music.audioSourceReal);

        var panel = new GameObject("MusicControls", typeof(RectTransform)).transform;
        panel.SetParent(canvas, false);
        var musicToggle = Add<Toggle>("MusicToggle", panel);
        // isOn is set before the listener is added, so the initial value does not call
        // ToggleMusic. The sliders below also set their values before listening, for the same
        // reason.
        musicToggle.isOn = true;
        musicToggle.onValueChanged.AddListener(on => controller.ToggleMusic());
        controller.musicToggle = musicToggle;

        var latency = Add<UISlider>("LatencySlider", panel);
        var latencyRange = latency.GetComponent<Slider>();
        // Only the maximum is set; Slider's minimum starts at 0, so the range is 0 to 0.5.
        latencyRange.maxValue = 0.5f;
        latency.sliderLabel = Add<Text>("Label", latency.transform);
        latency.sliderValue = Add<Text>("Value", latency.transform);
        latency.formatValue = "0.000";
        latency.nameValue = "s";
        // On each change the controller reads the new latency first, and then the label is
        // refreshed.
        latencyRange.onValueChanged.AddListener(v =>
        {
            controller.SliderLatency();
            latency.UpdateSliderValue();
        });
        Set(controller, "latencySlider", latency);

        var latencyHelper = Add<Slider>("LatencyHelper", panel);
        latencyHelper.minValue = -0.5f;
        latencyHelper.maxValue = 0.5f;
        latencyHelper.gameObject.AddComponent<AudioSource>();
        latencyHelper.gameObject.AddComponent<LatencyHelper>();

        var controlsToggle = Add<Toggle>("ControlsToggle", panel);
        controlsToggle.onValueChanged.AddListener(on => controller.CheckShowHideControls());
        Set(controller, "controlsToggle", controlsToggle);

        var controls = new GameObject("RhythmControls", typeof(RectTransform)).transform;
        controls.SetParent(panel, false);
        // The controller gets the whole RhythmControls group as its single controls entry.
        Set(controller, "controls", new[] { controls.gameObject });
        var rank = Add<Slider>("RankSlider", controls);
        rank.minValue = 1;
        rank.maxValue = 5;
        rank.value = 3;
        rank.onValueChanged.AddListener(v => controller.SliderRankChanged(rank));
        var minStrength = Add<Slider>("MinStrengthSlider", controls);
        minStrength.maxValue = 10;
        minStrength.value = 5;
        minStrength.onValueChanged.AddListener(v => controller.SliderMinStrengthChanged(minStrength));
        var maxStrength = Add<Slider>("MaxStrengthSlider", controls);
        // minValue is set first, which lifts the default value of 0 to 5 before the maximum and
        // the value are set.
        maxStrength.minValue = 5;
        maxStrength.maxValue = 20;
        maxStrength.value = 20;
        maxStrength.onValueChanged.AddListener(v => controller.SliderMaxStrengthChanged(maxStrength));
        var playOrStop = Add<Button>("PlayOrStop", controls);
        Set(controller, "playOrStop", playOrStop);
        Set(controller, "playOrStopIcon", Add<Text>("Icon", playOrStop.transform));
        Set(controller, "bpm", Add<Text>("Bpm", controls));
        // Fills particleOnSetLow, particleOnSetMid and particleOnSetHigh by field name.
        foreach (string band in new[] { "Low", "Mid", "High" })
            Set(controller, "particleOnSet" + band, Add<ParticleSystem>("OnSet" + band, controls));
        Set(controller, "particleOnBeat", Add<ParticleSystem>("OnBeat", controls));
    }
}
