/*
 * Slices a grid of equally sized frames out of a material's main texture and builds one quad mesh
 * per frame, each with UVs covering that frame. UpdateInfo runs on enable and works out the total
 * duration, the UV origin and frame size, and then fills the mesh cache. GetMesh serves those
 * cached meshes by index. GetWrappedTime and GetFrameForWrappedTime turn elapsed time into a frame
 * index. UpdateInfo has to run before GetMesh, because it is what allocates the cache.
 */
using UnityEngine;

public class FSimpleSpriteAnim : ScriptableObject
{
    public Material Atlas;
    public int StartPixelX = 0;
    public int StartPixelY = 0;
    public int FrameSizeX = 32;
    public int FrameSizeY = 32;
    public int NumFrames = 1;
    /// <summary>
    /// A value of zero or below is replaced in UpdateInfo by the number of whole frames that fit
    /// across the texture width, but only when a texture is found.
    /// </summary>
    public int FramesPerRow = -1;
    public float FramesPerSecond = 15.0f;
    public float Width = 1.0f;
    public float Height = 1.0f;

    protected Mesh[] mMeshes;       // cached, one per frame

    /// <summary>
    /// UV origin and per-frame UV size, derived from the pixel fields by UpdateInfo.
    /// </summary>
    protected float mStartU;
    protected float mStartV;
    protected float mFrameSizeU;
    protected float mFrameSizeV;

    protected float mRecipTotalTime;
    protected float mTotalTime;

    public float TotalTime { get { return mTotalTime; } }

    void OnEnable()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // With no frames there is nothing to build, so times, UVs and the mesh cache keep their
        // previous values.
        if( NumFrames == 0 )
        {
            return;
        }
        // A near-zero rate would make the total time infinite, so it is forced to 1. A single
        // frame looks the same at any rate, so that case is not logged.
        if( FramesPerSecond < FUtil.Epsilon )
        {
            if( NumFrames != 1 )
            {
                Debug.LogError( "Simple sprite anim " + name + " has zero frame rate" );
            }
            FramesPerSecond = 1.0f;
        }

        // For example, 8 frames at 15 fps give 0.533 s, with a reciprocal of 1.875.
        mTotalTime = NumFrames/FramesPerSecond;
        mRecipTotalTime = 1.0f/mTotalTime;

        if( Atlas != null )
        {
            Texture texture = Atlas.GetTexture( "_MainTex" );

            if( texture != null )
            {
                if( FramesPerRow <= 0 )
                {
                    // Integer division drops any partial column: a 250-pixel-wide texture with
                    // 32-pixel frames gives 7.
                    FramesPerRow = texture.width/FrameSizeX;
                }

                mFrameSizeU = (float)FrameSizeX/texture.width;
                mFrameSizeV = (float)FrameSizeY/texture.height;

                mStartU = (float)StartPixelX/texture.width;
                // Pixel Y counts down from the top edge while V counts up from the bottom, so
                // StartPixelY 0 maps to V 1.0.
                mStartV = 1.0f - (float)StartPixelY/texture.height;
            }
            else
            {
                mFrameSizeU = 0.0f;
                mFrameSizeV = 0.0f;
            }
        }

        if( mMeshes == null || mMeshes.Length != NumFrames )
        {
            mMeshes = new Mesh[NumFrames];
        }

        for( int i = 0; i < NumFrames; ++i )
        {
            mMeshes[i] = MakeMesh( i );
        }
    }

    protected Mesh MakeMesh( int frame )
    {
        Mesh m = new Mesh();

        Vector3[] verts = new Vector3[4];
        verts[0] = new Vector3( -0.5f*Width, -0.5f*Height, 0.0f );
        verts[1] = new Vector3( -0.5f*Width,  0.5f*Height, 0.0f );
        verts[2] = new Vector3(  0.5f*Width,  0.5f*Height, 0.0f );
        verts[3] = new Vector3(  0.5f*Width, -0.5f*Height, 0.0f );
        m.vertices = verts;

        int currentFrameX;
        int currentFrameY;
        // FramesPerRow can still be 0 here when no texture was found or a frame is wider than the
        // texture. This branch avoids dividing by it.
        if( FramesPerRow == 0 )
        {
            currentFrameX = 0;
            currentFrameY = 0;
        }
        else
        {
            // Frame 10 with 8 per row lands in column 2, row 1.
            currentFrameX = frame%FramesPerRow;
            currentFrameY = frame/FramesPerRow;
        }

        float x0 = mStartU + currentFrameX*mFrameSizeU;
        float x1 = x0 + mFrameSizeU;

        // Rows advance downward in the texture, so V shrinks per row. With start V 1.0 and frame V
        // size 0.125, row 1 gives y0 0.75 and y1 0.875.
        float y0 = mStartV - mFrameSizeV - currentFrameY*mFrameSizeV;
        float y1 = y0 + mFrameSizeV;

        Vector2[] uvs = new Vector2[4];
        uvs[0] = new Vector2( x0, y0 );
        uvs[1] = new Vector2( x0, y1 );
        uvs[2] = new Vector2( x1, y1 );
        uvs[3] = new Vector2( x1, y0 );
        m.uv = uvs;

        int[] tris = new int[6];
        tris[0] = 0;
        tris[1] = 1;
        tris[2] = 2;
        tris[3] = 0;
        tris[4] = 2;
        tris[5] = 3;
        m.triangles = tris;

        return m;
    }

    public Mesh GetMesh( int frame )
    {
        // Out-of-range frames give null, and an empty slot is rebuilt on demand.
        if( frame < 0 || frame >= mMeshes.Length )
        {
            return null;
        }
        if( mMeshes[frame] == null )
        {
            mMeshes[frame] = MakeMesh( frame );
        }
        return mMeshes[frame];
    }

    public int GetFrameForWrappedTime( float wrappedTime )
    {
        // With 8 frames and a total of 0.533 s, time 0.3 gives 0.3*1.875*8 = 4.5, which is frame
        // 4. The modulo maps a time equal to the total back to frame 0.
        return (int)( wrappedTime * mRecipTotalTime * NumFrames ) % NumFrames;
    }

    public float GetWrappedTime( float unwrappedTime )
    {
        // Float % keeps the sign of the dividend: 1.2 s becomes 0.133 s, and a negative time stays
        // negative.
        return unwrappedTime % mTotalTime;
    }
}
