using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class FRoomInfo
{
    public GameObject RoomObject;
    public string RoomName;
    public List<string> DisableNames = new List<string>();
    public List<string> EnableNames = new List<string>();
    public int RoomID = -1;

    public bool LoadXml(XmlElement root)
    {
        RoomName = root.GetAttribute("Name");
        if(string.IsNullOrEmpty(RoomName))
        {
            Debug.LogError("no room name");
            return false;
        }

        foreach(XmlNode node in root.ChildNodes)
        {
            if(node.NodeType != XmlNodeType.Element) continue;
            XmlElement e = node as XmlElement;
            
            if(e.Name == "Disable" || e.Name == "Enable")
            {
                string v = e.GetAttribute("Name");
                if(string.IsNullOrEmpty(v))
                {
                    Debug.LogError("Missing name for " + e.Name.ToLower() + " node");
                    continue;
                }
                (e.Name == "Disable" ? DisableNames : EnableNames).Add(v);
            }

        }

        RoomID = FApp.FloorDescriptionManager.GetOrCreateRoomID(RoomName);

        return true;
    }

    public bool PostLoadRooms()
    {
        RoomObject = FApp.FloorDescriptionManager.GetRoomObject(RoomName);
        if(RoomObject == null)
        {
            Debug.LogError("Missing root object for '" + RoomName + "'");
            return false;
        }

        // This is our normalized room name becuase it happens after cloning.
        RoomName = RoomObject.name;

        return true;
    }

    public void ProcessInstantiatedRoom(GameObject room)
    {
        FUtil.EnableChildrenRecursive(room, DisableNames, false);
        FUtil.EnableChildrenRecursive(room, EnableNames, true);
    }
}
