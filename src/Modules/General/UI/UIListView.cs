/*
 * Scrolls a vertical list so the item at an index is in view. It tweens the content position with
 * DOTween and reports the new focus when the tween ends.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Modules.General.UI
{
    public class UIListView : MonoBehaviour
    {
        public RectTransform content;
        public float spacing = 300f;
        public float duration = 0.25f;
        public Action<int> onFocus;

        [HideInInspector] public bool isChanging;
        [HideInInspector] public int currentIndex;

        public void ScrollTo(int index)
        {
            isChanging = true;
            // Killing the running tween drops its completion, so only the last requested index
            // becomes current.
            content.DOKill();
            content.DOAnchorPosY(index * spacing, duration).OnComplete(() =>
            {
                // currentIndex changes only on completion, so GetCurrentView returns the old item
                // while isChanging is true.
                currentIndex = index;
                isChanging = false;
                if (onFocus != null)
                {
                    onFocus(index);
                }
            });
        }

        public T GetCurrentView<T>()
        {
            return content.GetChild(currentIndex).GetComponent<T>();
        }
    }
}
