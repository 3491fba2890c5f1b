/*
 * Swaps in the small start and end sprites on the first child renderer of the bottom and top
 * pieces while keeping their drawn sizes, then places bottom at local y zero and top at local y
 * equal to size.
 */
using UnityEngine;

public class MapCorner : MonoBehaviour
{
    public Transform bottom;
    public Transform top;

    public void SetSize(float size)
    {
        SpriteRenderer bottomSR = bottom.transform.GetChild(0).GetComponent<SpriteRenderer>();
        SpriteRenderer topSR = top.transform.GetChild(0).GetComponent<SpriteRenderer>();

        // Sizes are read before the sprite swap and written back afterwards, so the existing
        // dimensions are kept with the new sprites.
        Vector2 bottomSize = bottomSR.size;
        Vector2 topSize = topSR.size;

        bottomSR.sprite = MapChild.smallStartSprites;
        bottomSR.size = bottomSize;

        topSR.sprite = MapChild.smallEndSprites;
        topSR.size = topSize;

        bottom.SetLocalY(0);
        top.SetLocalY(size);
    }
}
