/*
 * On a press while enabled, saves LevelName as the player's last level and then loads that level.
 */
using UnityEngine;

public class FButtonLoadLevel : MonoBehaviour
{
    public string LevelName = string.Empty;

    public FButtonLoadLevel()
    {
    }

    private void OnPress(bool isPressed)
    {
        if (this.enabled && isPressed)
        {
            FApp.CurrentPlayerData.LastLevelName = this.LevelName;
            FApp.LoadLevel(this.LevelName);
        }
    }
}
