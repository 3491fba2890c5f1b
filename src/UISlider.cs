/*
 * Wraps a Unity Slider with a value label, a display scale factor and optional persistence in
 * PlayerPrefs, keyed by the slider's GameObject name. Awake resolves the slider and the key,
 * OnEnable loads and refreshes the label, and OnDisable or an app pause saves. The scaled
 * accessors multiply the raw slider value by scaleValue for display, while setters such as
 * MaxValue write unscaled numbers straight to the slider.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

[RequireComponent(typeof(Slider))]
[DisallowMultipleComponent]
public class UISlider : MonoBehaviour
{
    [HideInInspector] public Slider slider;
    public Text sliderLabel;            //Displays the variable name. I.E. "Shield Strength"
    public Text sliderValue;            //Displays actual integer value. Useful for players to see the integer value of their stat

    [SerializeField] float defaultValue;
    string slideName;

    [SerializeField] public string nameValue = string.Empty;

    [SerializeField] public string formatValue = "0.0";
    [SerializeField] private float scaleValue = 1f;
    [SerializeField] public bool autoUpdateValue = true;

    /// <summary>
    /// Uses "slideName" to save and load data
    /// </summary>
    [SerializeField] public bool autoSave = false;

    public float ScaleValue { get { return slider.value * scaleValue; } set { scaleValue = value; } }

    [Serializable]
    public class myFloatEvent : UnityEvent { }
    [SerializeField] public myFloatEvent eventOnMaxValue;

    float maxValue;
    float minValue;
    public void Awake()
    {
        if (slider == null) slider = GetComponent<Slider>();
        // The key comes from the GameObject name, so two autosaving sliders with the same name
        // share one stored value.
        if (slider != null) slideName = slider.name;

        // At startup, replacing 0 with 1 keeps SetValueScaled from dividing by zero and keeps
        // scaled reads from collapsing to 0.
        if (scaleValue == 0)
            scaleValue = 1;
    }

    void OnEnable()
    {
        if (autoSave)
            Load();

        if (autoUpdateValue)
            UpdateSliderValue();
    }

    void OnDisable()
    {
        if (autoSave)
            Save();
    }

    void OnApplicationPause(bool pause)
    {
        if (autoSave)
            if (pause)
                Save();
            else
                Load();
    }

    public void UpdateSliderValue()
    {
        if (slider != null && sliderValue != null)
            SetValueLabel((slider.value * scaleValue).ToString(formatValue) + nameValue.Trim());
    }

    public void SetValue(float value)
    {
        slider.value = value;
        if (autoUpdateValue)
            UpdateSliderValue();

        if (autoSave)
        {
            PlayerPrefs.SetFloat(slideName, slider.value);
            PlayerPrefs.Save();
        }
    }

    public void SetTitleLabel(string value)
    {
        sliderLabel.text = value;
    }

    public void SetValueLabel(string value)
    {
        sliderValue.text = value;
    }

    public float GetValue()
    {
        return slider.value;
    }

    public void SetValueScaled(float value)
    {
        // Inverse of the scaled reads: with scaleValue 2, passing 10 sets the slider to 5.
        slider.value = value / scaleValue;
    }

    public float MaxValue
    {
        get
        {
            return slider.maxValue * scaleValue;
        }
        set
        {
            // The setter stores the value unscaled but the getter multiplies, so with scaleValue
            // 2, setting 10 reads back as 20.
            slider.maxValue = maxValue = value;
        }
    }

    public float MinValue
    {
        get
        {
            return slider.minValue * scaleValue;
        }
        set
        {
            slider.minValue = minValue = value;
        }
    }

    public void SetMaxValue(float value)
    {
        slider.maxValue = value;
    }

    public void Save()
    {
        if (!string.IsNullOrEmpty(slideName))
        {
            PlayerPrefs.SetFloat(slideName, slider.value);
            PlayerPrefs.Save();
        }
    }

    public void Load()
    {
        if (!string.IsNullOrEmpty(slideName))
        {
            // The current value is the fallback, so a missing key leaves the slider unchanged.
            slider.value = PlayerPrefs.GetFloat(slideName, slider.value);
            UpdateSliderValue();
        }
    }

    public void SetValueAnimation(float nextValue, float timeAnimation = 0.025f)
    {
        if (UIManager.graphicQualityInt > 0)
        {
            // Duration grows with graphicQualityInt (0.025 times 2 gives 0.05 s). The label here
            // ignores formatValue and scaleValue and shows the value times 100, truncated, so
            // 0.456 reads "45".
            DOVirtual.Float(slider.value, nextValue, timeAnimation * UIManager.graphicQualityInt, (e) =>
             {
                 slider.value = e;
                 sliderValue.text = (int)(e * 100) + nameValue;
             });
        }
        else
        {
            // Quality 0 or below skips the tween and jumps straight to the value.
            slider.value = nextValue;
            sliderValue.text = (int)(nextValue * 100) + nameValue;
        }
    }
}
