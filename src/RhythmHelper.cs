/*
 * Beat detector driven each frame from Update or LateUpdate. It samples the AudioSource spectrum,
 * takes the peak of a subsampled band scaled by sensibility, and compares it to a slowly decaying
 * running maximum. When the peak passes 75% of that maximum and playback is beyond one second, it
 * fires the inspector event and the static OnRhythmHandle with the value. It then waits
 * maxInterval seconds before sampling again. Between hits, maxValue decays toward minValue, so
 * quieter passages can still trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RhythmHelper : MonoBehaviour
{
    [System.Serializable]
    public class RhythmEvent : UnityEvent { }

    enum AnalysisIn { Update, LateUpdate }

    [SerializeField]
    AudioSource audioSource;
    [SerializeField]
    AnalysisIn analysis = AnalysisIn.LateUpdate;
    [Space(10)]
    [Tooltip("FFTWindow to use, it is a type of filter. Rectangular = Very Low filter, BlackmanHarris = Very High filter. Recommended = Blackman")]
    [SerializeField]
    FFTWindow method = FFTWindow.Blackman;
    [Tooltip("Rhythm Particles Interval Time (Recommended: 0.05 Seconds).")][Range(0.01f, 1)]
    [SerializeField]
    float maxInterval = 0.05f;
    [Tooltip("Rhythm Sensibility, highter values is equal to more particles. Recommended: 5")][Range(0f, 20f)]
    [SerializeField]
    float sensibility = 5;
    [SerializeField]
    int channelValue = 2048;
    [SerializeField]
    int spectrumQuantity = 128;
    [Range(1f, 20f)]
    [SerializeField]
    int musicDataScale = 5;
    [Tooltip("Rhythm Minimum Sensibility. This don't need to change, use Rhythm Sensibility instead. Recommended: 1.5")][Range(0.1f, 2f)]
    [SerializeField]
    float minValue = 1.5f;
    [SerializeField]
    [Space(10)]
    float lastValue;
    [SerializeField]
    float maxValue;
    float remainingTime;
    bool rhythmSurpassed;

    int halfValue;
    List<float> spectrumList = new List<float>();

    int spectrumLeft;
    float[] spectrumLeftData;

    int spectrumRight;
    float[] spectrumRightData;

    [SerializeField]
    RhythmEvent m_RhythmEvent = new RhythmEvent();
    RhythmEvent OnRhythm
    {
        get { return m_RhythmEvent; }
        set { m_RhythmEvent = value; }
    }

    public static event Action<float> OnRhythmHandle;

    static RhythmHelper instance;

    void Awake()
    {
        instance = this;
        // Example: the default 128 gives 64 sampled bins per frame.
        halfValue = this.spectrumQuantity / 2;
        // Unity's GetSpectrumData needs a power-of-two array length from 64 to 8192; the default
        // 2048 fits.
        spectrumLeftData = new float[channelValue];
        spectrumRightData = new float[channelValue];
    }

    void Update()
    {
        if (analysis == AnalysisIn.Update)
            UpdateAnalysis();
    }

    void LateUpdate()
    {
        if (analysis == AnalysisIn.LateUpdate)
            UpdateAnalysis();
    }

    void UpdateAnalysis()
    {
        if (remainingTime <= 0)
        {
            if (audioSource != null && audioSource.clip != null && audioSource.volume > 0)
            {
                audioSource.GetSpectrumData(spectrumLeftData, 0, method);

                spectrumList.Clear();
                for (int i = 0; i < halfValue; i++)
                {
                    // Example: with 64 bins and musicDataScale 5, the indices read are 0, 5, up to
                    // 315. halfValue times musicDataScale must stay within channelValue.
                    spectrumLeft = i * musicDataScale;
                    spectrumList.Add(spectrumLeftData[spectrumLeft]);
                }

                lastValue = Mathf.Max(spectrumList.ToArray()) * sensibility;
            }
            else
            {
                // With no clip, no source or zero volume, the floor value is used, so no louder
                // peak is registered.
                lastValue = minValue;
            }

            if (maxValue < lastValue)
                maxValue = lastValue;

            // Example: if maxValue is 4, a lastValue of 3.2 exceeds 3 and counts as a beat.
            if (lastValue > maxValue * 0.75f)
                rhythmSurpassed = true;

            if (rhythmSurpassed == true && audioSource != null && audioSource.time > 1)
            {
                if (OnRhythm != null)
                    OnRhythm.Invoke();

                if (OnRhythmHandle != null)
                    OnRhythmHandle.Invoke(lastValue);
            }
        }

        // A beat resets the cooldown, so sampling pauses for maxInterval seconds.
        if (rhythmSurpassed == true)
        {
            rhythmSurpassed = false;
            remainingTime = maxInterval;
        }
        else
        {
            // The decay is applied per frame, not per second; with maxInterval 0.05 it drops
            // 0.0025 each frame, clamped at minValue.
            maxValue -= maxInterval * 0.05f;
            if (maxValue < minValue)
                maxValue = minValue;
            // Counts the cooldown down; remainingTime starts at zero, so the first frame samples
            // immediately.
            remainingTime -= Time.deltaTime;
        }
    }
}
