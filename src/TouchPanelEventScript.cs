/*
 * Passes each primary mouse-button press to the player's touch handler, unless play is paused or
 * the press is within 100 pixels of the top of the screen.
 */
using UnityEngine;

public class TouchPanelEventScript : MonoBehaviour
{
    public static bool isPause = false;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Input.mousePosition.y > Screen.height - 100 || isPause == true)
            {
                return;
            }
            MapRegenaration.instance.player.TouchHandle();
        }
    }
}
