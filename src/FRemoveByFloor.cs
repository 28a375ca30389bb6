using UnityEngine;

/// <summary>
/// Objects with this component will be removed when the floor index they're generated within matches
/// the comparison.  Objects will be released to the FObjectManager through FObjectManager.ReleaseObject
/// so poolable objects are compatible.  This component is useful for objects that only exist below a certain
/// point in the world so you can remove them when entering sky levels.
/// </summary>
public class FRemoveByFloor : MonoBehaviour
{
    public enum Modes
    {
        RemoveIfLess,
        RemoveIfLessOrEqual,
        RemoveIfEqual,
        RemoveIfGreaterOrEqual,
        RemoveIfGreater
    }

    public int CompareFloorIndex;
    public Modes Mode;

    public void OnRoomInstantiated()
    {
        int currentFloorIndex = FApp.World.FloorBeingGenerated;
        if(ShouldRemove(currentFloorIndex))
        {
            // If we find a SpawnByLootTable component, we should mark it for destroy so that
            // The object isn't respawned incorrectly by the loot table
            FSpawnByLootTable lootSpawner = base.gameObject.GetComponent<FSpawnByLootTable>();
            if(lootSpawner != null)
            {
                lootSpawner.MarkForDestroy();
            }

            // Release this object back to the pool, or destroy it if its not poolable
            if(!FObjectManager.ReleaseObject(this.gameObject))
            {
                Destroy(this.gameObject);
            }
        }
    }

    bool ShouldRemove(int floorIndex)
    {
        switch(Mode)
        {
        case Modes.RemoveIfLess: return floorIndex < CompareFloorIndex;
        case Modes.RemoveIfLessOrEqual: return floorIndex <= CompareFloorIndex;
        case Modes.RemoveIfEqual: return floorIndex == CompareFloorIndex;
        case Modes.RemoveIfGreaterOrEqual: return floorIndex >= CompareFloorIndex;
        case Modes.RemoveIfGreater: return floorIndex > CompareFloorIndex;
        default: 
            Debug.LogError("Unknown RemoveByFloor mode: " + Mode);
            return false;
        }
    }
}
