using UnityEngine;

/// <summary>
/// A coin placed in a room.  Its floor counts these (FFloor.CountCoins), and the coins it gives count toward the
/// hero's coins of the floor.
/// </summary>
public class FCollectableCoin : FCollectable
{
    protected override bool CountsAsFloorCoins
    {
        get { return true; }
    }
}
