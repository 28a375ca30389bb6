/*
 * Describes one room: its name, its ID from the floor description manager, and the child names to
 * disable or enable when the room is spawned. LoadXml must run first to read the name and lists,
 * and PostLoadRooms must run once the room objects exist. ProcessInstantiatedRoom applies the
 * lists to each spawned copy.
 */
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
            XmlElement element = node as XmlElement;
            
            // Other element names are skipped. A Disable or Enable element with no Name is logged
            // and skipped, and loading continues.
            if(element.Name == "Disable" || element.Name == "Enable")
            {
                string childName = element.GetAttribute("Name");
                if(string.IsNullOrEmpty(childName))
                {
                    Debug.LogError("Missing name for " + element.Name.ToLower() + " node");
                    continue;
                }
                (element.Name == "Disable" ? DisableNames : EnableNames).Add(childName);
            }

        }

        // The ID is looked up or created from the name as written in the XML, before PostLoadRooms
        // replaces it with the object's name.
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
        // The disable pass runs before the enable pass, so for a name in both lists the enable
        // call comes last.
        FUtil.EnableChildrenRecursive(room, DisableNames, false);
        FUtil.EnableChildrenRecursive(room, EnableNames, true);
    }
}
