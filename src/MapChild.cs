/*
 * Road piece whose SpriteRenderer height can be set while its width stays unchanged. The static
 * sprites are shared by all pieces and replaced by MapRegenaration.Build for each map.
 */
using UnityEngine;

public class MapChild : MonoBehaviour
{
    public static Sprite jumpEndSprites;
    public static Sprite smallStartSprites;
    public static Sprite smallEndSprites;

    public SpriteRenderer road;

    public void SetSize(float size)
    {
        road.size = new Vector2(road.size.x, size);
    }
}
