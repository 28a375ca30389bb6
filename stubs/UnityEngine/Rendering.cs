// Stand-in for Unity's rendering side: cameras, renderers, materials, meshes, textures and particle
// systems store what they are given; nothing is drawn. Camera maps viewport to world with a plain
// orthographic projection (960x640 screen aspect). A renderer's material/materials getters make
// the renderer's own copies, as in Unity. Gizmos and GUILayout draw nothing (there is no editor or
// IMGUI); quality levels only are stored; ScreenCapture writes a 1x1 placeholder PNG.
using System;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float mOrthographicSize = 5f;
        [SerializeField] CameraClearFlags mClearFlags;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.sSceneObjects)
                    if (!go.mDestroyed && go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (Component c in go.mComponents)
                            if (c is Camera && ((Camera)c).enabled)
                                return (Camera)c;
                return null;
            }
        }

        public float orthographicSize { get { return mOrthographicSize; } set { mOrthographicSize = value; } }
        public CameraClearFlags clearFlags { get { return mClearFlags; } set { mClearFlags = value; } }

        float HalfWidth { get { return mOrthographicSize * Screen.width / Screen.height; } }

        /// <summary>Viewport (0..1, 0..1, distance) to world, for an orthographic view centred on the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * HalfWidth, (position.y - 0.5f) * 2f * mOrthographicSize, position.z);
            return transform.position + Quaternion.Rotate(transform.rotation, local);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Rotate(Quaternion.Inverse(transform.rotation), position - transform.position);
            return new Vector3(local.x / (2f * HalfWidth) + 0.5f, local.y / (2f * mOrthographicSize) + 0.5f, local.z);
        }
    }

    public enum CameraClearFlags
    {
        Depth = 3
    }

    public class Renderer : Component
    {
        [SerializeField] bool mEnabled = true;
        [SerializeField] Material[] mMaterials = new Material[0];
        bool mOwnMaterials;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

        /// <summary>World-space box around the mesh of the object's MeshFilter (a point at the object without one).</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds();
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.extents * 2f, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set
            {
                if (mMaterials.Length == 0)
                    mMaterials = new Material[1];
                mMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mMaterials.Clone(); }
            set { mMaterials = (Material[])value.Clone(); }
        }

        /// <summary>The first material, copied for this renderer on first use.</summary>
        public Material material
        {
            get { return materials.Length > 0 ? mMaterials[0] : null; }
            set { sharedMaterial = value; }
        }

        /// <summary>This renderer's own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!mOwnMaterials)
                {
                    mOwnMaterials = true;
                    for (int i = 0; i < mMaterials.Length; i++)
                        if (mMaterials[i] != null)
                            mMaterials[i] = new Material(mMaterials[i]);
                }
                return (Material[])mMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] bool mUseWorldSpace = true;
        Vector3[] mPositions = new Vector3[0];
        float mStartWidth = 1f, mEndWidth = 1f;
        Color mStartColor = Color.white, mEndColor = Color.white;

        public bool useWorldSpace { get { return mUseWorldSpace; } set { mUseWorldSpace = value; } }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref mPositions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            mPositions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            mStartWidth = start;
            mEndWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            mStartColor = start;
            mEndColor = end;
        }
    }

    public class Material : Object
    {
        Texture mMainTexture;
        Color mColor = Color.white;

        /// <summary>A blank material (white, no texture).</summary>
        public Material() { }

        internal Material(Material source)
        {
            name = source.name;
            mMainTexture = source.mMainTexture;
            mColor = source.mColor;
        }

        public Texture mainTexture { get { return mMainTexture; } set { mMainTexture = value; } }
        public Color color { get { return mColor; } set { mColor = value; } }

        /// <summary>The texture of a shader property; a material here has only "_MainTex".</summary>
        public Texture GetTexture(string propertyName)
        {
            return propertyName == "_MainTex" ? mMainTexture : null;
        }
    }

    public class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];

        public Mesh() { }

        /// <summary>Setting the vertices recomputes the bounds, as in Unity.</summary>
        public Vector3[] vertices
        {
            get { return mVertices; }
            set
            {
                mVertices = value;
                if (value.Length == 0)
                {
                    bounds = new Bounds();
                    return;
                }
                Vector3 min = value[0], max = value[0];
                foreach (Vector3 v in value)
                {
                    min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                    max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
                }
                bounds = new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh mSharedMesh;

        public Mesh sharedMesh { get { return mSharedMesh; } set { mSharedMesh = value; } }

        /// <summary>The filter's mesh (a new empty one if it has none).</summary>
        public Mesh mesh
        {
            get { return mSharedMesh != null ? mSharedMesh : (mSharedMesh = new Mesh()); }
            set { mSharedMesh = value; }
        }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        internal Texture() { }
    }

    public class Texture2D : Texture
    {
        Color[] mPixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>A copy of the pixels (row by row from the bottom); blank (clear) until set.</summary>
        public Color[] GetPixels()
        {
            if (mPixels == null || mPixels.Length != width * height)
                mPixels = new Color[width * height];
            return (Color[])mPixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            mPixels = (Color[])colors.Clone();
        }

        /// <summary>Uploads the pixels to the GPU: there is none.</summary>
        public void Apply()
        {
        }

        /// <summary>An id standing for the GPU texture: the object's own id.</summary>
        public int GetNativeTextureID()
        {
            return mInstanceId;
        }

        /// <summary>Takes the size from PNG or JPEG data (the pixels are not decoded: blank); false (size unchanged) for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return false;
            for (int i = 2; i + 9 < data.Length;)
            {
                if (data[i] != 0xFF)
                    return false;
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + BigEndian(data, i + 2, 2);
            }
            return false;
        }

        static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | data[offset + i];
            return value;
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    /// <summary>Plays for its duration (scaled time, at playbackSpeed) unless stopped; no particles are simulated.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float mDuration = 5f;
        [SerializeField] float mPlaybackSpeed = 1f;
        bool mPlaying;
        float mStartTime;

        public float duration { get { return mDuration; } }
        public float playbackSpeed { get { return mPlaybackSpeed; } set { mPlaybackSpeed = value; } }
        public bool isPlaying { get { return mPlaying && (Time.time - mStartTime) * mPlaybackSpeed < mDuration; } }

        public void Play()
        {
            if (!isPlaying)
                mStartTime = Time.time;
            mPlaying = true;
        }

        public void Stop()
        {
            mPlaying = false;
        }

        /// <summary>Removes the emitted particles: there are none to remove.</summary>
        public void Clear()
        {
        }

        public bool IsAlive()
        {
            return isPlaying;
        }
    }

    public static class QualitySettings
    {
        static int sLevel;

        public static void SetQualityLevel(int index)
        {
            sLevel = index;
        }
    }

    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class ScreenCapture
    {
        // a 1x1 transparent PNG
        static readonly byte[] Placeholder = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        /// <summary>Writes a placeholder image; a relative name goes under persistentDataPath, as on a device.</summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), Placeholder);
        }
    }
}
