/*
 * Exposes a slider and its handle so callers can set the slider's value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProcessSliderHelper : MonoBehaviour {
    [SerializeField]
    public Slider slider;
    [SerializeField]
    public Transform sliderHandle;

    public void SetValue(float val)
    {
        slider.value = val;
    }
}
