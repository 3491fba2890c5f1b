/*
 * Extension methods on Transform that read or change position, scale and rotation, often one
 * component at a time. The single-axis setters copy the current vector, change one field and
 * assign the whole vector back, because Transform returns these values as struct copies and
 * editing a copy alone would not move the object. The 2D rotation helpers work only on the z
 * angle.
 */
using UnityEngine;

public static class TransformExtensions
{
    #region Get/Set Positions

    public static Vector3 GetPosition(this Transform tf)
    {
        return tf.position;
    }

    public static float GetPosX(this Transform tf)
    {
        return tf.position.x;
    }

    public static float GetPosY(this Transform tf)
    {
        return tf.position.y;
    }

    public static float GetLocalPosY(this Transform tf)
    {
        return tf.localPosition.y;
    }

    /// <summary>
    /// Any space other than World writes localPosition, so Space.Self moves the transform relative
    /// to its parent.
    /// </summary>
    public static void SetPosition(this Transform tf, Vector3 pos, Space space = Space.World)
    {
        if (space == Space.World)
        {
            tf.position = pos;
        }
        else
        {
            tf.localPosition = pos;
        }
    }

    /// <summary>
    /// z defaults to 0, so a call with only x and y also moves the object to world z 0 instead of
    /// keeping its current depth.
    /// </summary>
    public static void SetPosition(this Transform tf, float x, float y, float z = 0)
    {
        Vector3 p = tf.position;
        p.x = x;
        p.y = y;
        p.z = z;
        tf.position = p;
    }

    public static void SetX(this Transform tf, float x)
    {
        Vector3 p = tf.position;
        p.x = x;
        tf.position = p;
    }

    public static void SetY(this Transform tf, float y)
    {
        Vector3 p = tf.position;
        p.y = y;
        tf.position = p;
    }

    public static void SetLocalPosition(this Transform tf, Vector3 pos)
    {
        tf.localPosition = pos;
    }

    public static void SetLocalY(this Transform tf, float y)
    {
        Vector3 p = tf.localPosition;
        p.y = y;
        tf.localPosition = p;
    }

    public static void SetLocalZ(this Transform tf, float z)
    {
        Vector3 p = tf.localPosition;
        p.z = z;
        tf.localPosition = p;
    }

    #endregion

    #region Get/Set Scales
    /// <summary>
    /// Returns localScale, so scaling inherited from parents is not included.
    /// </summary>
    public static Vector3 GetScale(this Transform tf)
    {
        return tf.localScale;
    }

    public static float GetScaleX(this Transform tf)
    {
        return tf.localScale.x;
    }

    public static float GetScaleY(this Transform tf)
    {
        return tf.localScale.y;
    }

    /// <summary>
    /// Applies the same factor to all three axes, z included.
    /// </summary>
    public static void SetScale(this Transform tf, float scale)
    {
        tf.localScale = Vector3.one * scale;
    }

    public static void SetScale(this Transform tf, Vector3 scale)
    {
        tf.localScale = scale;
    }

    public static void SetScaleX(this Transform tf, float x)
    {
        Vector3 p = tf.localScale;
        p.x = x;
        tf.localScale = p;
    }

    public static void SetScaleY(this Transform tf, float y)
    {
        Vector3 p = tf.localScale;
        p.y = y;
        tf.localScale = p;
    }

    /// <summary>
    /// z is reset to 1 whatever it was before.
    /// </summary>
    public static void SetScale(this Transform tf, float x, float y)
    {
        tf.localScale = new Vector3(x, y, 1);
    }

    #endregion

    #region Get/Set Rotation

    public static Vector3 GetRotation(this Transform tf)
    {
        return tf.rotation.eulerAngles;
    }

    /// <summary>
    /// Space.Self writes localRotation; any other value writes the world rotation.
    /// </summary>
    public static void SetRotation(this Transform tf, Vector3 rot, Space space = Space.World)
    {
        if (space == Space.Self)
        {
            tf.localRotation = Quaternion.Euler(rot);
        }
        else
        {
            tf.rotation = Quaternion.Euler(rot);
        }
    }

    /// <summary>
    /// Unity reports Euler angles in the range 0 to 360; values of 180 or more are shifted down by
    /// 360, giving -180 to under 180, so 270 becomes -90, 180 becomes -180 and 90 stays 90.
    /// </summary>
    public static float GetRotation2D(this Transform tf, Space space = Space.World)
    {
        float result = 0;
        if (space == Space.World)
        {
            result = tf.rotation.eulerAngles.z;
        }
        else
        {
            result = tf.localRotation.eulerAngles.z;
        }

        if (result >= 180)
        {
            result -= 360;
        }

        return result;
    }

    /// <summary>
    /// Builds a rotation purely around z, so any existing x or y tilt is replaced rather than kept.
    /// </summary>
    public static void SetRotation2D(this Transform tf, float rot, Space space = Space.World)
    {
        if (space == Space.Self)
        {
            tf.localRotation = Quaternion.Euler(Vector3.forward * rot);
        }
        else
        {
            tf.rotation = Quaternion.Euler(Vector3.forward * rot);
        }
    }

    #endregion
}
