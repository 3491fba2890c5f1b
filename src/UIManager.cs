/*
 * Holds shared UI settings and plays one-shot sound effects through a single AudioSource added in
 * Awake.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public static int graphicQualityInt = 1;
    public static string screenMainName;
    public static string screenPopupName;
    AudioSource audioSource;

    private void Awake()
    {
        instance = this;
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Loads the clip from Resources on every call. A new effect replaces one that is still
    /// playing.
    /// </summary>
    public static void SoundEfx(string name)
    {
        instance.audioSource.clip = Resources.Load<AudioClip>(name);
        instance.audioSource.Play();
    }
}
