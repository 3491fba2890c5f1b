/*
 * Holds star transforms in three arrays by star count, plus a player reference. On enable it moves
 * vertically to match the gameplay canvas's first child, if that canvas exists.
 */
using UnityEngine;

public class StarGroup : MonoBehaviour {

    public Transform[] oneStarGroup = null;
    public Transform[] twoStarGroup = null;
    public Transform[] threeStarGroup = null;

    public Transform player;


    void OnEnable()
    {
        if(GameUIManager.instance != null && GameUIManager.instance.gamePlayCanvas != null)
        {
            // Takes the child's world Y and passes it to SetLocalY.
            transform.SetLocalY(GameUIManager.instance.gamePlayCanvas.transform.GetChild(0).position.y);
        }
    }

    /// <summary>
    /// 获取指定类型的星星
    /// </summary>
    /// <param name="count">数量类型，1 or 2 or 3</param>
    /// <returns>类型对象集合</returns>
    public Transform[] GetStarGroup(int count)
    {
        // A count other than 2 or 3, such as 0 or 4, returns the one-star group, as 1 does.
        switch(count)
        {
            case 1:
                {
                    return oneStarGroup;
                }
            case 2:
                {
                    return twoStarGroup;
                }
            case 3:
                {
                    return threeStarGroup;
                }
        }
        return oneStarGroup;
    }
}
