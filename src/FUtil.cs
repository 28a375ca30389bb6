using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers used all over the game: strings, enums, lists, easing, prefab lookup, loot,
/// object hierarchies, physics casts and textures.
/// </summary>
public static class FUtil
{
    /// <summary>
    /// Tolerance for float comparisons.
    /// </summary>
    public const float Epsilon = 0.0001f;

    /// <summary>
    /// Distance between two pieces of auto-magnet loot along the spawn direction.
    /// </summary>
    const float cAutoMagnetLootSpacing = 0.5f;

    /// <summary>
    /// True when the string holds at least one character.
    /// </summary>
    public static bool StringValid(string s)
    {
        return !string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// Parses an enum value by its exact name. On an unknown name the value is left alone and false is returned.
    /// </summary>
    public static bool EnumTryParse<T>(string s, ref T value) where T : struct
    {
        if (!StringValid(s) || !Enum.IsDefined(typeof(T), s))
        {
            return false;
        }

        value = (T)Enum.Parse(typeof(T), s);
        return true;
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T temp = a;
        a = b;
        b = temp;
    }

    /// <summary>
    /// Shuffles the elements from startIndex to endIndex (both included; -1 means the last element)
    /// with the game's random number generator. Elements outside the range stay where they are.
    /// </summary>
    public static void Shuffle<T>(IList<T> list, int startIndex, int endIndex = -1)
    {
        if (endIndex < 0)
        {
            endIndex = list.Count - 1;
        }

        for (int i = endIndex; i > startIndex; i--)
        {
            int j = FApp.Random.RangeInt(startIndex, i);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// Smooth ease in/out of t in [0, 1].
    /// </summary>
    public static float smoothstep(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * (3.0f - 2.0f * t);
    }

    /// <summary>
    /// 0 below edge0, 1 above edge1, smooth in between.
    /// </summary>
    public static float smoothstep(float edge0, float edge1, float x)
    {
        return smoothstep((x - edge0) / (edge1 - edge0));
    }

    /// <summary>
    /// The object pool's prefab of that name, else the prefab of that name in Resources.
    /// </summary>
    public static GameObject SearchForPrefab(string prefabName)
    {
        GameObject prefab = FObjectManager.GetPrefab(prefabName);
        if (prefab == null)
        {
            prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        }
        return prefab;
    }

    public static void SpawnAutoMagnetLoot(Vector3 position, GameObject target, FLootTable table)
    {
        SpawnAutoMagnetLoot(position, target, table, Vector3.zero);
    }

    /// <summary>
    /// Evaluates the loot table and spawns what it yields at the position, spread along spawnDirection;
    /// every collectable among it flies straight to the target and is given to it.
    /// </summary>
    public static void SpawnAutoMagnetLoot(Vector3 position, GameObject target, FLootTable table, Vector3 spawnDirection)
    {
        // Mobs and stompables without a loot table drop nothing.
        if (table == null)
        {
            return;
        }

        List<GameObject> lootPrefabs = new List<GameObject>();
        table.Evaluate(lootPrefabs, FApp.Random);

        for (int i = 0; i < lootPrefabs.Count; i++)
        {
            GameObject lootPrefab = lootPrefabs[i];
            if (lootPrefab == null)
            {
                continue;
            }

            GameObject loot = FObjectManager.GetObject(lootPrefab.name);
            if (loot == null)
            {
                loot = GameObject.Instantiate(lootPrefab) as GameObject;
                loot.SetActive(true);
            }

            loot.transform.position = position + spawnDirection * (i * cAutoMagnetLootSpacing);

            FCollectable collectable = loot.GetComponent<FCollectable>();
            if (collectable != null)
            {
                collectable.Collect(target);
            }
        }
    }

    /// <summary>
    /// Adds to results every object below root that is named so or carries the FType of that name.
    /// </summary>
    public static void FindChildrenRecursive(GameObject root, string name, List<GameObject> results)
    {
        FType type = FTypeManager.GetTypeByName(name);
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject child = root.transform.GetChild(i).gameObject;
            if (child.name == name || (type != FType.Unknown && FTypeManager.IsType(child, type)))
            {
                results.Add(child);
            }
            FindChildrenRecursive(child, name, results);
        }
    }

    /// <summary>
    /// Activates or deactivates every object below root whose name is in the list.
    /// </summary>
    public static void EnableChildrenRecursive(GameObject root, List<string> names, bool enable)
    {
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject child = root.transform.GetChild(i).gameObject;
            if (names.Contains(child.name))
            {
                child.SetActive(enable);
            }
            EnableChildrenRecursive(child, names, enable);
        }
    }

    /// <summary>
    /// Sets the alpha of the material colour of every renderer in the object and below it.
    /// </summary>
    public static void SetAlphaRecursive(GameObject root, float alpha)
    {
        Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            Color color = renderers[i].material.color;
            color.a = alpha;
            renderers[i].material.color = color;
        }
    }

    public static FGameplayEventHandler GetOrCreateGameplayEventHandler(GameObject gameObj)
    {
        FGameplayEventHandler handler = gameObj.GetComponent<FGameplayEventHandler>();
        if (handler == null)
        {
            handler = gameObj.AddComponent<FGameplayEventHandler>();
        }
        return handler;
    }

    /// <summary>
    /// Raycast that ignores trigger colliders: the nearest solid hit.
    /// </summary>
    public static bool RaycastWithoutTriggers(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
    {
        return NearestSolidHit(Physics.RaycastAll(origin, direction, distance, layerMask), out hitInfo);
    }

    /// <summary>
    /// Sphere cast that ignores trigger colliders: the nearest solid hit.
    /// </summary>
    public static bool SphereCastWithoutTriggers(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float distance, int layerMask)
    {
        return NearestSolidHit(Physics.SphereCastAll(origin, radius, direction, distance, layerMask), out hitInfo);
    }

    static bool NearestSolidHit(RaycastHit[] hits, out RaycastHit hitInfo)
    {
        hitInfo = new RaycastHit();
        bool found = false;
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.isTrigger)
            {
                continue;
            }
            if (!found || hits[i].distance < hitInfo.distance)
            {
                hitInfo = hits[i];
                found = true;
            }
        }
        return found;
    }

    /// <summary>
    /// Bounds enclosing every renderer in the object and below it; false when there is none.
    /// </summary>
    public static bool GetBoundsRecursive(GameObject root, out Bounds bounds)
    {
        bounds = new Bounds();
        Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return false;
        }

        bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return true;
    }

    /// <summary>
    /// Loads a texture kept as two files in Resources, the colour and the alpha (in the alpha texture's red channel),
    /// and combines them into one.
    /// </summary>
    public static Texture2D LoadSplitTexture(string colorPath, string alphaPath, bool mipmap)
    {
        Texture2D colorTexture = Resources.Load(colorPath, typeof(Texture2D)) as Texture2D;
        Texture2D alphaTexture = Resources.Load(alphaPath, typeof(Texture2D)) as Texture2D;

        Color[] colors = colorTexture.GetPixels();
        Color[] alphas = alphaTexture.GetPixels();
        for (int i = 0; i < colors.Length && i < alphas.Length; i++)
        {
            colors[i].a = alphas[i].r;
        }

        Texture2D texture = new Texture2D(colorTexture.width, colorTexture.height, TextureFormat.ARGB32, mipmap);
        texture.SetPixels(colors);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// The world point under a screen point (pixels) on the plane at depth z.
    /// </summary>
    public static Vector3 ConvertTouchToWorldPoint(Vector2 screenPoint, float z)
    {
        Camera camera = Camera.main;
        Vector3 viewportPoint = new Vector3(screenPoint.x / Screen.width, screenPoint.y / Screen.height, z - camera.transform.position.z);
        return camera.ViewportToWorldPoint(viewportPoint);
    }

    /// <summary>
    /// Breaks the text at spaces into the given number of lines of near-equal length, joined with "\n".
    /// </summary>
    public static string BalancedWordWrap(string text, int lines)
    {
        StringBuilder result = new StringBuilder();
        int lineStart = 0;
        for (int line = 1; line < lines; line++)
        {
            // The space nearest to where this line would end if all lines were equally long.
            int idealBreak = text.Length * line / lines;
            int bestBreak = -1;
            for (int i = lineStart; i < text.Length; i++)
            {
                if (text[i] == ' ' && (bestBreak < 0 || Math.Abs(i - idealBreak) < Math.Abs(bestBreak - idealBreak)))
                {
                    bestBreak = i;
                }
            }
            if (bestBreak < 0)
            {
                break;
            }

            result.Append(text, lineStart, bestBreak - lineStart);
            result.Append('\n');
            lineStart = bestBreak + 1;
        }
        result.Append(text, lineStart, text.Length - lineStart);
        return result.ToString();
    }

    /// <summary>
    /// Formats a time span for the stats screen: "m:ss", or "h:mm:ss" from one hour on.
    /// </summary>
    public static string TimeIntervalToString(float seconds)
    {
        int totalSeconds = Mathf.FloorToInt(seconds);
        int hours = totalSeconds / 3600;
        int minutes = (totalSeconds / 60) % 60;
        int secs = totalSeconds % 60;
        if (hours > 0)
        {
            return string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs);
        }
        return string.Format("{0}:{1:00}", minutes, secs);
    }
}
