/*
 * Turns the Targets on while this object's renderer is seen by a camera and off while it is not,
 * using Unity's OnBecameVisible and OnBecameInvisible callbacks. Awake first forces the targets
 * off. It then sets up the mesh whose bounds drive those callbacks: it either enlarges an existing
 * mesh's bounds by ExpandMeshBounds, or, when CreateMesh is set and no mesh exists, builds a flat
 * rectangle drawn with a material loaded from Resources.
 */
using UnityEngine;

public class FEnableObjectsByVisibility : MonoBehaviour
{
	public GameObject[] Targets;

	public Vector3 ExpandMeshBounds;

	public bool CreateMesh = false; // without a mesh, Unity will cull this object regardless

    void Awake()
    {
		// Targets start inactive, so they appear only once the renderer is first reported visible.
		OnBecameInvisible();

		MeshFilter meshFilter = GetComponent<MeshFilter>();
		Mesh mesh = null;
		if ( meshFilter )
		{
			mesh = meshFilter.mesh;
		}
		if ( mesh == null )
		{
			if ( ! CreateMesh )
			{
				// bail if we don't have a mesh, and don't want to create one
				return;
			}

			// fake the mesh
			meshFilter = gameObject.AddComponent< MeshFilter >();
			mesh = new Mesh();
			Vector3[] vertices = new Vector3[ 4 ];
			// The corners are centered on the origin in the local XY plane, so ExpandMeshBounds
			// (4, 2, z) gives a 4 by 2 quad with z unused.
			vertices[ 0 ] = new Vector3( -0.5f * ExpandMeshBounds.x, -0.5f * ExpandMeshBounds.y, 0f );
			vertices[ 1 ] = new Vector3( -0.5f * ExpandMeshBounds.x,  0.5f * ExpandMeshBounds.y, 0f );
			vertices[ 2 ] = new Vector3(  0.5f * ExpandMeshBounds.x,  0.5f * ExpandMeshBounds.y, 0f );
			vertices[ 3 ] = new Vector3(  0.5f * ExpandMeshBounds.x, -0.5f * ExpandMeshBounds.y, 0f );
			mesh.vertices = vertices;
			Vector2[] uv = new Vector2[ 4 ];
			uv[ 0 ] = new Vector2( 0, 0 );
			uv[ 1 ] = new Vector2( 0, 0 );
			uv[ 2 ] = new Vector2( 0, 0 );
			uv[ 3 ] = new Vector2( 0, 0 );
			mesh.uv = uv;
			int[] triangles = new int[ 6 ];
			triangles[ 0 ] = 0;
			triangles[ 1 ] = 1;
			triangles[ 2 ] = 2;
			triangles[ 3 ] = 0;
			triangles[ 4 ] = 2;
			triangles[ 5 ] = 3;
			mesh.triangles = triangles;
			meshFilter.mesh = mesh;

			// fake the renderer
			MeshRenderer renderer = gameObject.AddComponent< MeshRenderer >();
			Material material = Resources.Load( @"Clear", typeof( Material ) ) as Material;
			renderer.sharedMaterial = material;

		}
		else
		{
			if ( ExpandMeshBounds.sqrMagnitude > 0.001f )
			{
				Bounds meshBounds = mesh.bounds;
				// Bounds.Expand adds the vector to the size, so a 1x1x1 box expanded by (2, 0, 0)
				// becomes 3x1x1 around the same center; the 0.001 threshold skips near-zero
				// vectors.
				meshBounds.Expand( ExpandMeshBounds );
				mesh.bounds = meshBounds;
			}
		}

    }

	void OnBecameInvisible()
	{
		foreach ( GameObject target in Targets )
		{
			if ( target != null )
			{
				target.SetActive( false );
			}
		}
	}

	void OnBecameVisible()
	{
		foreach ( GameObject target in Targets )
		{
			if ( target != null )
			{
				target.SetActive( true );
			}
		}
	}

	void OnDrawGizmos()
	{
		if (CreateMesh && !Application.isPlaying)
		{
			Gizmos.DrawWireCube( transform.position, ExpandMeshBounds );
		}
	}
}
