/*
 * Shows loading progress as a fill bar and a localized percentage, driven by both download and
 * MIDI analysis progress events.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadGame : MonoBehaviour
{
    public Text processText;
    public Image processImage;

    static UILoadGame instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a hidden screen receives no updates.
        WWWHelper.OnProcessChanged += OnDownloadProcess;
        MidiHelper.OnProcessChanged += OnAnalyzeProcess;
    }

    private void OnDisable()
    {
        WWWHelper.OnProcessChanged -= OnDownloadProcess;
        MidiHelper.OnProcessChanged -= OnAnalyzeProcess;
    }

    void OnDownloadProcess(WWWHelper.Status status, float process)
    {
        SetProcess(process);
    }

    void OnAnalyzeProcess(float process)
    {
        SetProcess(process);
    }

    void SetProcess(float process)
    {
        processImage.fillAmount = process;
        // process is a fraction from 0 to 1. Example: 0.456 shows 46%.
        processText.text = LocalizationHelper.Key("Loading") + " " + Mathf.RoundToInt(process * 100) + "%";
    }

    public static void ResetView()
    {
        // Does nothing until an instance has run Awake.
        if (instance)
        {
            instance.processImage.fillAmount = 0;
            instance.processText.text = string.Empty;
        }
    }
}
