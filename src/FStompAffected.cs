/*
 * Reacts to a nearby stomp by playing an animation, spawning gibs, dropping loot that magnets
 * toward the hero, and playing a sound at the object. The loot table is looked up once in Start,
 * and only when rooms are loaded; otherwise mLootTable stays null and StompNearby passes that null
 * on.
 */
using UnityEngine;

public class FStompAffected : MonoBehaviour {

    public string StompAnimName;
    public FGibInfo GibInfo;
    public string LootTableName;
    public string StompSoundSetName;
    protected FLootTable mLootTable;

    void Start()
    {
        if(!FApp.RoomsLoaded) {
            return;
        }

        mLootTable = FApp.LootTableManager.GetLootTable(LootTableName);
    }

    public void StompNearby()
    {
        gameObject.PlayAnim(StompAnimName);
        if(GibInfo != null) {
            GibInfo.SpawnGibs(gameObject.transform.position, true);
        }

        Vector3 lootPosition = gameObject.transform.position;
        if(GibInfo != null) {
            // Loot drops at the gib center when gib info exists, otherwise at the object's
            // position.
            lootPosition = lootPosition + GibInfo.GibCenterOffset;
        }

        FUtil.SpawnAutoMagnetLoot(lootPosition, FApp.Hero.gameObject, mLootTable);
        FApp.SoundManager.PlaySoundSetAtPoint(StompSoundSetName, transform.position);
    }

    void OnDrawGizmos()
    {
        if(GibInfo != null) {
            GibInfo.DrawSpawnGizmo(transform.position);
        }
    }


}
