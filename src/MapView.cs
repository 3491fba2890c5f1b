/*
 * Sets one map entry's toggle and text from the user data. The toggle is on when currentMap equals
 * this view's index in MapListView.instance, so that instance must already be set by its Awake. An
 * entry with an empty id is locked and shown as coming soon.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapView : MonoBehaviour {
    public MapData data;

    public Toggle mapToggle;

    public Image mainImage;
    public Text description;

    public Animator amin;

    /// <summary>
    /// Falls back to an Animator on the same GameObject when none is assigned.
    /// </summary>
    private void Awake() {
        if (amin == null) {
            amin = GetComponent<Animator>();
        }
    }

    public void FillData() {
        mapToggle.isOn = GameUIManager.UserData.currentMap == MapListView.instance.mapViewList.IndexOf(this);

        if (mapToggle.isOn) {
            GameUIManager.curMapView = this;
        }

        if (!string.IsNullOrEmpty(data.id)) {
            // Sums rank over all stages; ranks 3, 2 and 1 give 6, so with valueToUnlock 10 the map
            // stays locked and shows "6/10*".
            var totalStars = GameUIManager.UserData.stages.Sum(x => x.rank);
            if (totalStars < data.valueToUnlock) {
                data.isUnlocked = false;
                mapToggle.interactable = data.isUnlocked;
                description.text = LocalizationHelper.Key("Collect").ToLower() + "\n<color=#FFCC00>" + totalStars + "/" + data.valueToUnlock + "*</color>\n" + LocalizationHelper.Key("toUnlockIt").ToLower();
            } else {
                data.isUnlocked = true;
                mapToggle.interactable = data.isUnlocked;
                description.text = string.Empty;
            }
        } else {
            data.isUnlocked = false;
            mapToggle.interactable = data.isUnlocked;
            description.text = LocalizationHelper.Key("base_ComingSoon").ToLower();
        }
    }
}
