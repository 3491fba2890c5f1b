/*
 * Registers its Text component in LocalizationHelper's shared list so localized strings can be
 * pushed into it through the Text setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextLocalized : MonoBehaviour
{
    Text uiText;
    [SerializeField] public string key;

    private void Awake()
    {
        uiText = GetComponent<Text>();
    }

    private void Start()
    {
        // Start registers without refreshing the text, covering the case where the list was null
        // when OnEnable ran; Contains keeps the entry unique.
        if (LocalizationHelper.textLocalizedList != null && !LocalizationHelper.textLocalizedList.Contains(this))
        {
            LocalizationHelper.textLocalizedList.Add(this);
        }
    }

    private void OnEnable()
    {
        if (LocalizationHelper.textLocalizedList != null && !LocalizationHelper.textLocalizedList.Contains(this))
        {
            LocalizationHelper.textLocalizedList.Add(this);
            LocalizationHelper.UpdateText(this);
        }
    }

    public string Text
    {
        set
        {
            // No-op without a Text component, and skips the assignment when the text is unchanged.
            if (uiText && value != uiText.text)
                uiText.text = value;
        }
    }
}
