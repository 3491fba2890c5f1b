/*
 * Map tile kinds; START and END use the negative values -1 and -2.
 */
using UnityEngine;

public enum MapType
{
    END=-2,
    START=-1,
    JUMP=0,
    NORMAL=1,
    UP=2,
    RIGHT=3,
    DOWN=4,
    LEFT=5,
    LEFTUP=6,
    RIGHTUP=7,
    SMALL=8
}
