// Stand-in for Unity's Resources: text assets are read from files (<path>.xml, else <path>.txt) under
// Engine.ResourcesPath; prefabs and other assets are what the host registered. A typed load of an
// unregistered texture or material gives a blank placeholder (kept for that path); anything else
// unknown is null (the game loads audio clips untyped, so an unregistered one is null).
// UnloadAsset frees nothing (there is no native memory).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (Engine.sAssets.TryGetValue(path, out asset) && asset && systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string extension in new[] { ".xml", ".txt" })
                {
                    string file = Path.Combine(Engine.ResourcesPath, path + extension);
                    if (File.Exists(file))
                        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                asset = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            else if (systemTypeInstance == typeof(Material))
                asset = new Material();
            else
                return null;
            asset.name = Path.GetFileName(path);
            if (!Engine.sAssets.ContainsKey(path))
                Engine.sAssets[path] = asset;
            return asset;
        }

        /// <summary>Every live object of the type: scene objects (inactive too), prefabs and other assets.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = Engine.sAll.FindAll(o => !o.mDestroyed && type.IsInstanceOfType(o));
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public class TextAsset : Object
    {
        readonly string mText;

        internal TextAsset(string text)
        {
            mText = text;
        }

        public string text { get { return mText; } }
    }
}
