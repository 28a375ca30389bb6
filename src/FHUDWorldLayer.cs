/*
 * Routes NGUI press and click events on this object to the HUD's HandleInput.
 */
using UnityEngine;

public class FHUDWorldLayer : MonoBehaviour
{
    void OnPress(bool isDown)
    {
        FApp.HUD.HandleInput();
    }
    void OnClick()
    {
        FApp.HUD.HandleInput();
    }
}
