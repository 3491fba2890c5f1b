/*
 * Exposes the last-awakened panel as a static instance so any code can show it, or hide it and
 * then run a callback, through its UIAnimation; before Awake, both calls do nothing.
 */
using UnityEngine;

public class UIIAP : MonoBehaviour
{
    [SerializeField]
    private UIAnimation anim;
    public static UIIAP instance;

    private void Awake()
    {
        instance = this;
        anim = GetComponent<UIAnimation>();
    }

    public static void Show()
    {
        if (instance)
        {
            instance.anim.Show();
        }
    }

    public static void Hide(System.Action action)
    {
        if (instance)
        {
            instance.anim.Hide(() =>
            {
                action();
            });
        }
    }
}
