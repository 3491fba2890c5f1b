/*
 * Loads the scene at sceneIndex asynchronously and shows progress each frame on an optional bar,
 * fill mask and dot text. The first loop follows real load progress up to loadingScale, and the
 * second eases toward full until the load finishes. The bar and mask are then topped up frame by
 * frame before the loaded scene is made active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UISplash : MonoBehaviour
{
    [SerializeField] LoadSceneMode loadMode;
    [SerializeField] Slider loadingBar;
    [SerializeField] Image imageMask;
    [SerializeField] Text loadingStatus;
    [SerializeField] int sceneIndex = 1;
    [Range(0, 1)]
    [SerializeField] float loadingScale = .75f;

    private void Awake()
    {
        TimeUtils.LogTime(true, "AwakeSplashScreen");

        if (loadingStatus)
            loadingStatus.text = string.Empty;

        StartCoroutine(LoadGameSceneAsync());
    }

    IEnumerator LoadGameSceneAsync()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneIndex, loadMode);

        async.allowSceneActivation = true;  // automatically activate the scene if it is finished loading

        // loadingScale cancels out, so this is progress times 100; at progress 0.42 the bar shows
        // 42.
        float scaledPerc = 100 * (loadingScale * async.progress / loadingScale);
        while (async.progress < loadingScale)
        {
            scaledPerc = Mathf.FloorToInt(100 * (loadingScale * async.progress / loadingScale));
            if (loadingBar)
                loadingBar.value = scaledPerc;

            if (loadingStatus)
            {
                // Dots grow by one per frame and restart at one after passing ten characters.
                loadingStatus.text += ".";
                if (loadingStatus.text.Length > 10)
                    loadingStatus.text = ".";
            }

            if (imageMask)
                imageMask.fillAmount = scaledPerc / 100f;

            yield return null;
        }

        float perc = loadingScale;
        while (!async.isDone)
        {
            // At loadingScale 0.75 this closes a quarter of the remaining gap each frame: 0.75,
            // 0.8125, 0.859 and so on, never reaching 1 on its own.
            perc = Mathf.Lerp(perc, 1, 1f - loadingScale);
            if (loadingBar)
                loadingBar.value = 100 * perc;

            if (loadingStatus)
            {
                loadingStatus.text += ".";
                if (loadingStatus.text.Length > 10)
                    loadingStatus.text = ".";
            }

            if (imageMask)
                imageMask.fillAmount = perc;

            yield return null;
        }

        // Bar values here run up to 100 and the mask up to 1; each steps to full once per frame so
        // the finish is visible.
        if (loadingBar)
        {
            while (loadingBar.value < 100)
            {
                loadingBar.value++;
                yield return null;
            }
        }

        if (imageMask)
        {
            while (imageMask.fillAmount < 1)
            {
                imageMask.fillAmount += 0.01f;
                yield return null;
            }
        }

        if (loadingStatus)
            loadingStatus.text = string.Empty;

        TimeUtils.LogTime(false, "LoadMainScreenDone");
        // With an additive loadMode the splash scene would otherwise stay the active scene.
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(sceneIndex));
    }
}
