/*
 * Moves a pooled sprite along a curved path from a start point to an end point, then holds it,
 * fades it out, runs an optional callback and recycles it. Run picks the visible sprite, resets
 * position and scale, and restarts the MovePlayer coroutine. MovePlayer steps the position through
 * CalculateQuadraticBezierPoint each frame. RandomDir gives a random sideways bend to pass as dir.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectMoveEfx : MonoBehaviour
{

    public AnimationClip[] zoomClips;
    public SpriteRenderer star;
    public SpriteRenderer circle;
    TrailRenderer trail;

    private Animator anim;
    public float timeStandOnScene = 1;
    public float timeFadeOut = 1;
    Action onCompleted;

    ObjectMoveType currType;

    void Awake()
    {
        anim = GetComponent<Animator>();
        trail = GetComponent<TrailRenderer>();
    }

    public void Run(ObjectMoveType type, Vector3 from, Vector3 to, float rotate, int clipIndex, Vector3 dir, Action onComp = null)
    {
        // A NaN target recycles the object at once, and the callback is never invoked.
        if(float.IsNaN(to.x) || float.IsNaN(to.y))
        {
            gameObject.Recycle();
            return;
        }
        currType = type;
        star.gameObject.SetActive(currType == ObjectMoveType.STAR);
        circle.gameObject.SetActive(currType == ObjectMoveType.CIRCLE);
        from.z = 0;
        to.z = 0;

        transform.SetScale(1);
        transform.localPosition = from;
        onCompleted = onComp;
        // Stops a coroutine left over from an earlier run of this pooled object, which would
        // otherwise keep moving it and recycle it mid-flight.
        StopAllCoroutines();
        StartCoroutine(MovePlayer(from, to, rotate, clipIndex, dir));
    }

    IEnumerator MovePlayer(Vector3 from, Vector3 to, float rotate, int clipIndex, Vector3 dir)
    {
        // Out-of-range indices are clamped, so 7 with three clips picks index 2 and -1 picks index
        // 0.
        var animClip = zoomClips[Mathf.Clamp(clipIndex, 0, zoomClips.Length - 1)];

        // The Animator trigger must share the clip's name.
        anim.SetTrigger(animClip.name);
        float t = 0;
        float fraction = 0;

        while (t < animClip.length)
        {
            // An "Idle" clip hides both sprites and never moves the object for the clip's length.
            if (!animClip.name.Contains("Idle"))
            {
                star.SetAlpha(1);
                circle.SetAlpha(1);
                t += Time.deltaTime;
                fraction = t / animClip.length;

                // The control point of the quadratic Bezier is from + dir,
                // so dir bends the path sideways; with dir zero the path is a straight line from
                // start to end.
                transform.localPosition = CalculateQuadraticBezierPoint(fraction, from, from + dir, to);
                transform.SetRotation2D(Mathf.Lerp(0, rotate, fraction));
                // Keeps the trail width at a quarter of the current X scale.
                trail.startWidth = 0.25f * transform.GetScaleX();
            }
            else
            {
                star.SetAlpha(0);
                circle.SetAlpha(0);
                t += Time.deltaTime;
            }
            yield return null;
        }

        transform.localPosition = to;

        yield return new WaitForSeconds(timeStandOnScene);

        t = 0;
        // Only the sprite matching currType fades; the other is inactive.
        while (t < timeFadeOut)
        {
            t += Time.deltaTime;
            fraction = t / timeFadeOut;
            if (currType == ObjectMoveType.STAR)
            {
                star.SetAlpha(Mathf.Lerp(1, 0, fraction));
            }

            if (currType == ObjectMoveType.CIRCLE)
            {
                circle.SetAlpha(Mathf.Lerp(1, 0, fraction));
            }
            yield return null;
        }

        if (onCompleted != null)
        {
            onCompleted();
        }
        gameObject.Recycle();
    }

    Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;

        Vector3 p = uu * p0;
        p += 2 * u * t * p1;
        p += tt * p2;
        // Snaps to the end near t = 1. With p0 (0,0), p1 (0,4), p2 (10,0) and t 0.95, p is (9.025,
        // 0.38), which is over 0.05 away, so it becomes (10,0).
        if (Vector3.Magnitude(p - p2) > 0.05f && t >= 0.95f)
        {
            p = p2;
        }
        return p;
    }

    public static Vector3 RandomDir()
    {

        // The integer Range excludes 4, so default is unreachable, and left bends stay shorter, at
        // 2.5 to 4.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                return Vector3.up * UnityEngine.Random.Range(2.5f, 6f);
            case 1:
                return Vector3.down * UnityEngine.Random.Range(2.5f, 6f);
            case 2:
                return Vector3.right * UnityEngine.Random.Range(2.5f, 6f);
            case 3:
                return Vector3.left * UnityEngine.Random.Range(2.5f, 4);
            default:
                return Vector3.up;
        }

    }
}
