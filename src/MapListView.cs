/*
 * Refreshes every map entry in the list and shows a notice when more maps are unlocked than the
 * count last saved in PlayerPrefs under "mapsUnlock". CheckNewUnlock reads each view's isUnlocked
 * flag, so it needs each view's FillData to run first, which FillData does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapListView : MonoBehaviour {
    public GameObject notice;
    public List<MapView> mapViewList;
    public static MapListView instance;

    /// <summary>
    /// Awake overwrites this start value with the saved count, which defaults to 0.
    /// </summary>
    private int mapsUnlock = 1;

    private void Awake() {
        instance = this;
        mapsUnlock = PlayerPrefs.GetInt("mapsUnlock", 0);
    }

    public void FillData() {
        foreach (var item in mapViewList) {
            item.FillData();
        }

        CheckNewUnlock();
    }

    public void CheckNewUnlock() {
        // Subtracts one, so 3 unlocked maps give 2, and the notice shows only when this beats the
        // saved value.
        var count = mapViewList.Count(x => x.data.isUnlocked) - 1;
        ShowNotice(mapsUnlock < count);
        mapsUnlock = count;
        PlayerPrefs.SetInt("mapsUnlock", mapsUnlock);
        PlayerPrefs.Save();
    }

    public void Seclect() {
        var map = mapViewList.FirstOrDefault(x => x.mapToggle.isOn);
        // The null check covers the case where no toggle is on.
        if (map && map.mapToggle.isOn && map.mapToggle.interactable) {
            GameUIManager.UserData.currentMap = instance.mapViewList.IndexOf(map);
            GameUIManager.curMapView = map;
            if (map.isActiveAndEnabled) {
                UIManager.SoundEfx("sfx_eyepop");
                AnalyticsHelper.MapClick(map.data.id);
            }
        }
    }
    
    public void ShowNotice(bool show) {
        notice.gameObject.SetActive(show);
    }
}
