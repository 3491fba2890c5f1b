/*
 * Starts the game and the music offset from each other by a latency read from a Slider, inside a
 * coroutine. A negative value starts the game first and the music once Update's elapsedTime
 * reaches the offset. Zero or more starts the music first and the game once the playback time
 * reaches the latency.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LatencyHelper : MonoBehaviour
{
    private bool isStart;
    private AudioSource musicAudioSource;
    private float elapsedTime;
    private Slider latencySlider;

    void Awake()
    {
        isStart = false;

        if (musicAudioSource == null)
            musicAudioSource = GetComponent<AudioSource>();
        if (latencySlider == null)
            latencySlider = GetComponent<Slider>();
    }

    IEnumerator StartGameAfterMusic()
    {
        elapsedTime = 0f;
        isStart = false;

        float latency = latencySlider.value;

        if (latency < 0)
        {
            isStart = true;
            StartGame();

            // With latency -0.2, this waits until elapsedTime reaches 0.2 seconds. elapsedTime was
            // reset above and advances in Update.
            while (elapsedTime + latency < 0)
            {
                yield return null;
            }

            musicAudioSource.pitch = 1;
            musicAudioSource.Play();
        }
        else
        {
            musicAudioSource.pitch = 1;
            musicAudioSource.Play();
            // With latency 0.15, the game starts once the playback position reaches 0.15 seconds.
            // If the music stops before then, the routine ends without starting the game.
            while (musicAudioSource.time < latency)
            {
                if (!musicAudioSource.isPlaying)
                {
                    isStart = false;
                    yield break;
                }

                yield return null;
            }

            if (musicAudioSource.isPlaying)
            {
                isStart = true;
                StartGame();
            }
        }
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;
    }

    void StartGame()
    {
        MapRegenaration.instance.player.StartGame();
    }
}
