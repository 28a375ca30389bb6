/*
 * Builds a flat quad mesh for a blob shadow and assigns the shadow material. This happens once at
 * Start in play mode, and every frame in edit mode so changes to Width, Height or the material
 * show in the editor. The local position at Start is kept as Offset, and FBlobShadowController
 * uses it with SetScale, SetBrightness and SetUp to place, size, tint and tilt the shadow.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class FBlobShadow : MonoBehaviour
{
	public Material ShadowMaterial;
	public float Width = 1.0f;
	public float Height = 1.0f;
	
	protected MeshFilter mMeshFilter;
	protected Vector3 mOffset = Vector3.zero;

    public Vector3 Offset
    {
        get
        {
            return mOffset;
        }
    }

	void Start()
	{
		mMeshFilter = gameObject.GetComponent<MeshFilter>();
		mMeshFilter.sharedMesh = CreateMesh();
		
		GetComponent<Renderer>().sharedMaterial = ShadowMaterial;
		
		mOffset = gameObject.transform.localPosition;
	}
	
	void Update()
	{
		if(!Application.isPlaying) {
			mMeshFilter = gameObject.GetComponent<MeshFilter>();
			mMeshFilter.sharedMesh = CreateMesh();
			GetComponent<Renderer>().sharedMaterial = ShadowMaterial;
		}
	}
	
	Mesh CreateMesh()
	{
		Mesh mesh = new Mesh();
		Vector3[] vertices = new Vector3[4];
		// The quad is centered on the origin in the XY plane; e.g. Width 2 and Height 1 give
		// corners at x ±1, y ±0.5. Triangles 0-1-2 and 0-2-3 cover it.
		vertices[0] = new Vector3(-0.5f * Width, -0.5f * Height, 0.0f);
		vertices[1] = new Vector3(-0.5f * Width,  0.5f * Height, 0.0f);
		vertices[2] = new Vector3( 0.5f * Width,  0.5f * Height, 0.0f);
		vertices[3] = new Vector3( 0.5f * Width, -0.5f * Height, 0.0f);
		mesh.vertices = vertices;
		Vector2[] uvs = new Vector2[4];
		uvs[0] = new Vector2(0, 0);
		uvs[1] = new Vector2(0, 1);
		uvs[2] = new Vector2(1, 1);
		uvs[3] = new Vector2(1, 0);
		mesh.uv = uvs;
		int[] triangles = new int[6];
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		mesh.triangles = triangles;
		return mesh;
	}
	
	public void SetScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, scale);
	}

	public void SetBrightness(float brightness)
	{
		// Renderer.material gives this renderer its own material instance, so the tint does not
		// change ShadowMaterial for other shadows.
		GetComponent<Renderer>().material.color = new Color(brightness, brightness, brightness, 1.0f);
	}

	public void SetUp(Vector3 up) {
		transform.up = up;
	}
}
