/*
 * Stores one serializable sample of player state (direction type, jump, position, time and flags)
 * and turns its direction into an angle and a unit velocity. The instance methods forward to
 * static overloads. GetVelocity takes the angle from GetRotate and converts it to a vector, so
 * both always agree.
 */
using UnityEngine;

// built in trails data & record data
[System.Serializable]
public class PlayerState
{
    public MapType mapType;
    public bool isJump;
    public Vector3 point;
    public float atTime;
    public bool isStar;
    public bool isSmall;
    public bool isCamera;
    public int index;
    public PlayerState()
    {
        mapType = MapType.NORMAL;
        isJump = false;
        isStar = false;
        isSmall = false;
        atTime = 0.0f;
        index = 0;
        isCamera = false;
    }
  
    public Vector3 GetVelocity()
    {
        return GetVelocity((int)mapType);
    }

    public float GetRotate()
    {
        return GetRotate((int)mapType);
    }

    /// <summary>
    /// Returns degrees; -1 is the marker for any direction not listed here, NORMAL included.
    /// </summary>
    public static float GetRotate(int map)
    {
        float rotate = 0.0f;
        switch ((MapType)map)
        {
            case MapType.UP:
                rotate = 90.0f;
                break;
            case MapType.RIGHT:
                rotate = 180.0f;
                break;
            case MapType.LEFT:
                rotate = 0.0f;
                break;
            case MapType.DOWN:
                rotate = -90.0f;
                break;
            case MapType.LEFTUP:
                rotate = 45.0f;
                break;
            case MapType.RIGHTUP:
                rotate = 135.0f;
                break;
            default:
                rotate = -1.0f;
                break;
        }

        return rotate;
    }

    public static Vector3 GetVelocity(int map)
    {
        // A -1 result skips the trigonometry, leaving a zero vector.
        float rotate = GetRotate(map);
        float x = 0.0f;
        float y = 0.0f;

        if (rotate != -1.0f)
        {
            // Cosine is negated, so 0° points left and 180° right: UP 90° gives about (0, 1) and
            // LEFTUP 45° about (-0.71, 0.71).
            x = -Mathf.Cos(rotate * Mathf.Deg2Rad);
            y = Mathf.Sin(rotate * Mathf.Deg2Rad);
        }

        return new Vector3(x, y);
    }
}
