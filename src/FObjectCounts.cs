using System;
using System.Collections.Generic;
using UnityEngine;

// simple object counting display: lists how many loaded objects exist of each type
public class FObjectCounts : MonoBehaviour {
    /// <summary>
    /// OnGUI can run several times per frame, and every call rescans all loaded objects, assets
    /// included.
    /// </summary>
    void OnGUI() {

        // get the objects
        UnityEngine.Object[] theObjects = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

        var theDict = new Dictionary<string, int>();

        // store them in the dictionary, with a count of how many objects have the same type
        foreach(UnityEngine.Object theObject in theObjects){
            // The key is the namespace-qualified type name, so same-named types from different
            // namespaces are counted separately.
            string theKey = theObject.GetType().ToString();
            if(theDict.ContainsKey(theKey)){
                theDict[theKey] +=1;
            }
            else{
                theDict[theKey] = 1;
            }
        }

        // Translate to EntryCounts sorted by count with the largest first
        var entryCounts = new List<KeyValuePair<string, int>>(theDict);
        entryCounts.Sort(
            delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair) {
                // Comparing the second value against the first sorts descending. For example,
                // counts 3, 7, 5 show as 7, 5, 3. Equal counts have no fixed order.
                return nextPair.Value.CompareTo(firstPair.Value);
            }
        );

        // show the results of the dictionary
        foreach(var theEntry in entryCounts) {
            GUILayout.Label(theEntry.Key + ": " + theEntry.Value);
        }
    }
}
public class FObjectList {
    public GameObject Prefab;
    public bool KeepActive;
    public bool IsKinematic;

    public bool Reparent = true;

    public List<GameObject> Objects = new List<GameObject>();

    public FObjectList( GameObject templateObject, bool keepActive, bool kinematic, bool reparent ) {
        Prefab = templateObject;
        KeepActive = keepActive;
        IsKinematic = kinematic;
        Reparent = reparent;
    }
}
