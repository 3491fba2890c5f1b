/*
 * Single-instance toast that sets the score text and plays its show animation only when it is not
 * already shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ToastScore : MonoBehaviour
{
    public Text message;
    public UIAnimation anim;
    public static ToastScore instance;
    private void Awake()
    {
        instance = this;
    }

    public void Show(string value)
    {
        message.text = value;
        if (anim.state != UIAnimation.State.IsShow)
        {
            anim.Show();
        }
    }
}
