/*
 * Character screen. The last instance to wake is kept in a static field, and every view refreshes
 * its data whenever the screen is enabled. UpdateInfo writes the current character's id, or its
 * unlock progress if it is still locked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterListView : MonoBehaviour
{
    public static CharacterListView instance;

    public List<CharacterView> characterViews;
    public Text info;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        foreach (var item in characterViews)
        {
            item.FillData();
        }
    }

    public void UpdateInfo()
    {
        var data = GameUIManager.curCharView.data;
        if (data.isUnlocked)
        {
            info.text = data.id.ToUpper();
        }
        else
        {
            // A locked character shows stars collected against unlockFree, for example 2/3.
            info.text = LocalizationHelper.Key("Collect") + " " + GameUIManager.totalStars + "/" + data.unlockFree + " * " + LocalizationHelper.Key("toUnlockIt").ToLower();
        }
    }
}
