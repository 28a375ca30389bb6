/*
 * Once its room is instantiated, this spawner waits a frame, evaluates a named loot table and
 * places the resulting items at target positions, then deactivates itself. Each restricted target
 * first takes an item it allows, and leftover items fill unrestricted targets in order. Calling
 * MarkForDestroy before that frame passes cancels the spawn.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;
public class FSpawnByLootTable : MonoBehaviour
{
    public string LootTableName;
    public GameObject[] Targets;
    public bool ShuffleTargets;

    protected bool mMarkedForDestroy;

    public void Awake()
    {
        // With no targets configured, this object itself becomes the only spawn point.
        if( Targets == null || Targets.Length <= 0 )
        {
            Targets = new GameObject[1];
            Targets[0] = gameObject;
        }
    }

    public void MarkForDestroy()
    {
        mMarkedForDestroy = true;
    }

    public void OnRoomInstantiated()
    {
        // The floor number is captured now because it may change before the coroutine resumes.
        StartCoroutine( DoSpawnNextFrame( FApp.World.FloorBeingGenerated ) );
    }

    public IEnumerator DoSpawnNextFrame( int floorBeingGenerated )
    {
        yield return null;

        if( mMarkedForDestroy )
        {
            yield break;
        }

        if( ShuffleTargets )
        {
            FUtil.Shuffle( Targets, 0, -1 );
        }

	    FLootTable lootTable = FApp.LootTableManager.GetLootTable( LootTableName );
        if( lootTable != null )
        {
            List<GameObject> itemObjects = new List<GameObject>();

            if( lootTable != null )
            {
                // The captured floor is set temporarily so the table is evaluated for the floor
                // this room was built on, and the current value is restored afterwards.
                int floorBeingGeneratedSaved = FApp.World.FloorBeingGenerated;
                FApp.World.FloorBeingGenerated = floorBeingGenerated;
                lootTable.Evaluate( itemObjects, FApp.LevelRandom );
                FApp.World.FloorBeingGenerated = floorBeingGeneratedSaved;
            }

            if( Targets.Length > 0 )
            {
                // There is one slot per target, and a null slot means nothing spawns there.
                List<GameObject> itemObjectsNew = new List<GameObject>();
                for( int i = 0; i < Targets.Length; ++i )
                {
                    itemObjectsNew.Add( null );
                }

                for( int i = 0; i < Targets.Length; ++i )
                {
                    GameObject target = Targets[i];
                    FLootTargetInfo targetInfo = target.GetComponent<FLootTargetInfo>();
                    if( targetInfo == null || !targetInfo.HasRestrictions )
                    {
                        continue;
                    }

                    // Each restricted target takes the first allowed item, and removing it stops a
                    // later target from reusing it. The break keeps the shifted indices from
                    // mattering.
                    for( int j = 0; j < itemObjects.Count; ++j )
                    {
                        GameObject loot = itemObjects[j];
                        if( loot == null )
                        {
                            continue;
                        }

                        if( targetInfo.IsAllowed( loot ) )
                        {
                            itemObjectsNew[i] = loot;
                            itemObjects.RemoveAt( j );
                            break;
                        }
                    }
                }

                // Here i walks the remaining items and j walks the targets, and restricted targets
                // are skipped even if they got nothing. For example, with three targets where
                // target 0 is restricted and two items are left, targets 1 and 2 receive them.
                // Items beyond the free targets are dropped.
                for( int i = 0, j = 0; j < Targets.Length && i < itemObjects.Count; ++j )
                {
                    GameObject target = Targets[j];
                    FLootTargetInfo targetInfo = target.GetComponent<FLootTargetInfo>();
                    if( targetInfo != null && targetInfo.HasRestrictions )
                    {
                        continue;
                    }

                    itemObjectsNew[j] = itemObjects[i];
                    i++;
                }

                itemObjects = itemObjectsNew;
            }

            // After remapping, itemObjects has one entry per target, so count equals
            // Targets.Length and the empty slots are skipped.
            int count = Mathf.Min( Targets.Length, itemObjects.Count );
            for( int index = 0; index < count; ++index )
            {
                GameObject itemPrefab = itemObjects[index];

                if( itemPrefab == null )
                {
                    continue;
                }

                // A pooled instance with the prefab's name is reused when one is available;
                // otherwise a new one is instantiated.
                GameObject itemInstance = FObjectManager.GetObject( itemPrefab.name );
                if( itemInstance == null )
                {
                    itemInstance = GameObject.Instantiate( itemPrefab ) as GameObject;
                    itemInstance.SetActive( true );
                    if( itemInstance == null )
                    {
                        continue;
                    }
                }

                Vector3 offset = Vector3.zero;
                FLootTargetInfo targetInfo = Targets[index].GetComponent<FLootTargetInfo>();
                if( targetInfo != null )
                {
                    offset = targetInfo.GetOffset();
                }

                itemInstance.transform.position = Targets[index].transform.position + offset;
                // Parenting the item to this object's parent keeps it in the room after this
                // spawner deactivates.
                itemInstance.transform.parent = transform.parent;
            }
        }

        // The spawner deactivates whether or not the loot table was found.
        gameObject.SetActive( false );
    }
}
