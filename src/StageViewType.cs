/*
 * Stage view side, Left 0 or Right 1.
 */
using UnityEngine;

public enum StageViewType
{
    Left,
    Right
}
