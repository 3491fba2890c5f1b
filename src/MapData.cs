/*
 * Serializable record pairing a map id with its unlock value and unlocked flag.
 */
using UnityEngine;

[System.Serializable]
public class MapData {
	public string id;
	public int valueToUnlock;
	public bool isUnlocked;
}
