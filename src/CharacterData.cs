/*
 * Serializable record of one character's index, id, unlock cost fields and unlocked state.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterData
{
    public int index;
    public string id;
    public int unlockFree;
    public int unlockCost;
    public int costUnlock;
    public bool isUnlocked;
}
