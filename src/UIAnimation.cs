/*
 * Shows and hides a UI object by tweening its scale between 0 and 1, tracking the phase in state.
 * The object is active while showing or shown, and is deactivated only after a hide tween
 * completes.
 */
using DG.Tweening;
using UnityEngine;

public class UIAnimation : MonoBehaviour
{
    public enum State
    {
        IsHide,
        Showing,
        IsShow,
        Hiding,
    }

    public State state = State.IsHide;
    [SerializeField] float duration = 0.25f;

    private void Start()
    {
        // Objects that start in IsHide are turned off when Start runs.
        if (state == State.IsHide)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        state = State.Showing;
        gameObject.SetActive(true);
        // Killing the opposite tween first stops its completion from overwriting state or
        // deactivating the object.
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, duration).OnComplete(() =>
        {
            state = State.IsShow;
        });
    }

    public void Hide(TweenCallback onHide = null)
    {
        state = State.Hiding;
        transform.DOKill();
        transform.DOScale(0f, duration).OnComplete(() =>
        {
            state = State.IsHide;
            gameObject.SetActive(false);
            if (onHide != null)
            {
                onHide();
            }
        });
    }
}
