/*
 * Gives the child MapChild.jumpEndSprites and moves it to local y equal to size.
 */
using UnityEngine;
using DG.Tweening;

public class MapJumpBorder : MonoBehaviour
{
    public Transform child;

    public void SetSize(float size)
    {
        child.GetComponent<SpriteRenderer>().sprite = MapChild.jumpEndSprites;
        child.SetLocalY(size);
    }
}
