/*
 * Shows a popup announcing an unlocked item by filling its title, an optional description and
 * icon, and rebinding its button to an optional callback. It then plays an unlock sound and
 * activates the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ItemUnlockedHelper : MonoBehaviour {

    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Button button;

    private Sprite defaultSprite;

    private void Awake() {
        // Keeps the sprite set in the scene, so a later call without an icon gets it back.
        defaultSprite = icon.sprite;
    }

    public void Show (string _title, string _description = null, Sprite _icon = null, Action onClick = null, Action onGetRewarded = null) {
        // Turning the object off first means the final activation enables it again, even if it is
        // already showing.
        gameObject.SetActive (false);
        title.text = _title;
        if(!string.IsNullOrEmpty(_description)) {
            description.gameObject.SetActive (true);
            description.text = _description;
        } else {
            description.gameObject.SetActive (false);
        }

        if(_icon != null) {
            icon.sprite = _icon;
        } else {
            icon.sprite = defaultSprite;
        }

        // This drops callbacks bound by earlier calls, so each click fires only the current one.
        button.onClick.RemoveAllListeners ();
        if (onClick != null) {
            button.onClick.AddListener (delegate {
                onClick ();
            });
        }

        UIManager.SoundEfx("sfx_unlock");

        gameObject.SetActive (true);
    }

    public void Hide () {
        gameObject.SetActive (false);
    }

}
