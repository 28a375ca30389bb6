/*
 * Loads the listed room scenes additively, then one frame later finds each scene's root object by
 * the scene name, deactivates it and registers it with the object manager as a prefab with its
 * allocation count. This runs only when the world exists with TestGenerateLevel set; LoadComplete
 * becomes true either way.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class FLevelDefinition : MonoBehaviour {
  public string[] RoomScenes;
  public int[] RoomAllocations;
  protected bool mLoadComplete = false;
  public bool LoadComplete { get; set; }

  public List<GameObject> Rooms = new List<GameObject>();

  void Start() {
  }

  IEnumerator LoadScenes() {
    if (FApp.World != null &&
        FApp.World.TestGenerateLevel &&
        RoomScenes != null) {
      foreach (string roomSceneName in RoomScenes) {
        Application.LoadLevelAdditive(roomSceneName);
      }

      yield return null;

      for (int i = 0;i < RoomScenes.Length;i++) {
        string sceneName = RoomScenes[i];

        GameObject rootObject = GameObject.Find(sceneName);
        if (rootObject == null) {
          Debug.LogError("Missing root object for '" + sceneName + "'");
          continue;
        }

        // manually handle active state
        rootObject.SetActive(false);

        // Rooms without a matching allocation entry stay inactive and are not registered.
        if (i < RoomAllocations.Length) {
          AddRoom(sceneName, rootObject, RoomAllocations[i]);
        }
      }
    }

    LoadComplete = true;
  }

  public void AddRoom(string name, GameObject root, int count) {
    Rooms.Add(root);
    FObjectManager.AddPrefab(name, root, count);
  }
}
