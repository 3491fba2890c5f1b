/*
 * Maps text keys to localized strings loaded once from the Localization resource, and falls back
 * to the key itself when no entry exists.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LocalizationHelper
{
    public static Dictionary<string, string> localizedData;
    public static List<UITextLocalized> textLocalizedList;

    /// <summary>
    /// Runs on first use of the class. A later item with the same key overwrites an earlier one.
    /// </summary>
    static LocalizationHelper()
    {
        LocalizationData data = JsonUtility.FromJson<LocalizationData>(Resources.Load<TextAsset>("Localization").text);
        localizedData = new Dictionary<string, string>();
        foreach (LocalizationItem item in data.items)
        {
            localizedData[item.key] = item.value;
        }
        textLocalizedList = new List<UITextLocalized>();
    }

    public static string Key(string key)
    {
        string value;
        return localizedData.TryGetValue(key, out value) ? value : key;
    }

    /// <summary>
    /// Writes the lookup result into the component's Text, so an unknown key is shown as is.
    /// </summary>
    public static void UpdateText(UITextLocalized textLocalized)
    {
        textLocalized.Text = Key(textLocalized.key);
    }
}
