/*
 * Holds one map's prefab references and colour palettes, plus a loader that loads every sprite
 * under the Map_02 resources folder and schedules their release ten seconds later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class MapPrefab
{
    public string name;
    public string path;
    public MapChild childPrefab;
    public MapCorner cornerPrefab;
    public MapJumpBorder jumpPrefab;

    public TrashChild[] trashObjPrefabs;

    public Color[] bgColors;
    public Color[] lightColors;

    public CircleEfx normalEfxPrefab;
    public CircleEfx perfectEfxPrefab;

    [HideInInspector]
    public bool isLoaded = false;

    public void Load()
    {
        Sprite backgroundSprite = Resources.Load<Sprite>("Map_02/map_02_action_normal");
        Sprite[] sprites = Resources.LoadAll<Sprite>("Map_02");
        Debug.Log(sprites.Length);
        // The final true makes the delay ignore Time.timeScale, so the release still runs while
        // the game is paused or slowed.
        DOVirtual.DelayedCall(10f, delegate ()
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                Resources.UnloadAsset(sprites[i]);
            }
            Resources.UnloadUnusedAssets();
            return;
        }, true);
    }
}
