/*
 * Small helpers for GameObjects and sprite renderers.
 */
using UnityEngine;

public static class ExtensionMethods
{
    public static void Recycle(this GameObject obj)
    {
        obj.SetActive(false);
    }

    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        // color is returned as a struct copy, so the changed copy must be written back.
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }
}
