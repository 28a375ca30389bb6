// Stands in for NGUI 2.x's NGUITools helpers, working on the engine stand-in's objects: SetActive (as NGUI 2.x under
// Unity 4's nested active state: on reaches the children only when none of them is on; off is the object alone), AddChild,
// AddWidgetCollider and FindCameraForLayer. The stand-in cameras have no culling mask, so FindCameraForLayer
// matches a camera by the layer of its GameObject. There are none of NGUITools' other helpers (sounds, widgets,
// depth, prefabs by name).
using UnityEngine;

public static class NGUITools
{
    /// <summary>Switching on: the object, and its children (each the same way) only when none of them is on.
    /// Switching off: the object alone; its children keep their own states.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
        Transform t = go.transform;
        if (!state)
        {
            return;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                return;
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            SetActive(t.GetChild(i).gameObject, true);
        }
    }

    /// <summary>A copy of prefab placed under parent at its origin, unrotated, unscaled, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = new Vector3(1f, 1f, 1f);
        go.layer = parent.layer;
        return go;
    }

    /// <summary>Gives the object a box collider (so that it can be touched) unless it has a collider.</summary>
    public static void AddWidgetCollider(GameObject go)
    {
        if (go.GetComponent<Collider>() == null)
        {
            go.AddComponent<BoxCollider>();
        }
    }

    /// <summary>A camera in the scene whose GameObject is active and on the layer, or null.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera cam in Object.FindObjectsOfType<Camera>())
        {
            if (cam.gameObject.layer == layer)
            {
                return cam;
            }
        }
        return null;
    }
}
