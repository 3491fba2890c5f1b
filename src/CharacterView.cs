/*
 * Drives one selectable character entry in the character list. FillData sets the entry's unlock
 * state, tint, description and notice icon from its data and the global star total, then syncs its
 * toggle with the saved current character. OnSelect runs through the toggle listener added in
 * Awake. It stores the choice in user data, reports it to analytics, refreshes the shared
 * CharacterListView and plays a sound. GameUIManager.curCharView holds whichever entry was last
 * turned on.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterView : MonoBehaviour
{
    public CharacterData data;
    public Toggle characterToggle;
    public Image mainImage;
    public Text description;
    public Text notice;
    public GameObject player;
    public PlayerTrail playerTrail;
    public Animator anim;

    void Awake()
    {
        // Clearing listeners first leaves OnSelect as the only runtime listener on this toggle;
        // the bool argument is dropped because OnSelect reads isOn itself.
        characterToggle.onValueChanged.RemoveAllListeners();
        characterToggle.onValueChanged.AddListener(a => OnSelect());
        if(anim == null) anim = GetComponent<Animator>();
    }

    public void OnSelect()
    {
        // Turning a toggle off also fires the listener, so only the on transition does any work.
        if (characterToggle.isOn)
        {
            GameUIManager.curCharView = this;
            
            string unlockType = "Lock";
            if (data.isUnlocked)
            {
                // Reselecting the already saved character skips the save and the analytics call,
                // but the list refresh and the sound below still run.
                if(GameUIManager.UserData.currentChar != data.index)
                {
                    GameUIManager.UserData.currentChar = data.index;
                    UILog.Log("Character Seclect: index: " + GameUIManager.UserData.currentChar + " id: " + data.id, false);

                    // Example: unlockCost 3 with costUnlock 3 reports "Ads", while unlockCost 2
                    // reports "Star".
                    if (data.unlockCost >= data.costUnlock) unlockType = "Ads";
                    else unlockType = "Star";
                    AnalyticsHelper.CharacterSelect(data.id, unlockType);
                } 
            }
            else  AnalyticsHelper.CharacterSelect(data.id, unlockType);

            CharacterListView.instance.UpdateInfo();
            UIManager.SoundEfx("sfx_eyepop");

        }
    }

    public void FillData()
    {
        // The placeholder ids "random" and "comingsoon" skip the unlock checks and get fixed
        // states below.
        if (data.id != "random" && data.id != "comingsoon")
        {
            // Unlocking is one-way here because an already unlocked entry is never re-checked.
            // Example: unlockFree 10 unlocks once totalStars reaches 10, and otherwise unlockCost
            // reaching costUnlock unlocks it.
            if (!data.isUnlocked)
            {
                if(GameUIManager.totalStars >= data.unlockFree)
                {
                    data.isUnlocked = true;
                }
                else
                {
                    if (data.unlockCost >= data.costUnlock)
                    {
                        data.isUnlocked = true;
                    }
                    else
                    {
                        data.isUnlocked = false;
                    }
                }
            }

            if (!data.isUnlocked)
            {
                // Locked entries are drawn dark and slightly transparent, with the notice shown.
                mainImage.color = new Color32(50, 50, 50, 230);
                description.text = string.Empty;

                if (notice)
                {
                    notice.gameObject.SetActive(true);
                    notice.text = "\uE1F6";
                }
            }
            else
            {
                mainImage.color = new Color32(255, 255, 255, 255);
                description.text = string.Empty;

                if (notice)
                {
                    notice.gameObject.SetActive(false);
                    notice.text = "\uE785";
                }
            }
        }
        else if(data.id == "random")
        {
            data.isUnlocked = true;
            description.text = LocalizationHelper.Key("base_Random").ToLower();
        }
        else if(data.id == "comingsoon")
        {
            data.isUnlocked = false;
            description.text = LocalizationHelper.Key("base_ComingSoon").ToLower();
        }
        else
        {
            data.isUnlocked = false;
            characterToggle.interactable = data.isUnlocked;
            description.text = "!?";
        }

        // FillData selects the saved character, which updates the list info and plays the sound on
        // every fill: turning its toggle on calls OnSelect, and a toggle already on gets the call here.
        if (GameUIManager.UserData.currentChar == data.index)
        {
            bool wasOn = characterToggle.isOn;
            characterToggle.isOn = true;
            if (wasOn) OnSelect();
        }
        else
        {
            characterToggle.isOn = false;
        }
    }
}
