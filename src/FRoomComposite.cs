/*
 * Looks up room objects by their GameObject name, building a dictionary from RoomObjects lazily on
 * the first lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class FRoomComposite : MonoBehaviour
{
    public List<GameObject> RoomObjects = new List<GameObject>();
    protected bool mDictionaryBuilt = false;
    protected Dictionary<string, GameObject> mRoomDictionary = new Dictionary<string, GameObject>();

    protected void BuildDictionary()
    {
        // Built once, so entries added to RoomObjects after the first FindRoom are never found.
        // Two objects with the same name make Dictionary.Add throw.
        if (mDictionaryBuilt) return;
        for (int i = 0; i < RoomObjects.Count; i++)
        {
            mRoomDictionary.Add(RoomObjects[i].name, RoomObjects[i]);
        }
        mDictionaryBuilt = true;
    }

    public GameObject FindRoom(string name)
    {
        BuildDictionary();
        GameObject roomObject = null;
        // An unknown name leaves roomObject null, and null is what the caller gets back.
        mRoomDictionary.TryGetValue(name, out roomObject);
        return roomObject;
    }
}
