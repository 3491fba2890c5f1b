/*
 * Track data kinds with explicit values: Source 0, Note 1.
 */
using UnityEngine;

public enum TrackDataType
{
    Source = 0,
    Note = 1,
}
