/*
 * Places a four-vertex quad in a 480x800 design space every frame. CalculatePosition sets the
 * object's local position from Position, the Anchor and the current screen width, and uses
 * Priority as z. UpdateMesh then rebuilds the quad's corners from Size so that the point chosen by
 * Origin sits at that position. The mesh is created once in Awake, and its vertex and UV arrays
 * are rewritten on every Update. Because of ExecuteInEditMode, this also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(BoxCollider))]
public class EL_UITexture : MonoBehaviour
{
	public const float SCREEN_WIDTH  = 480.0f;
	public const float SCREEN_HEIGHT = 800.0f;
	public const float ASPECT_RATIO  = SCREEN_WIDTH / SCREEN_HEIGHT;
	public const float SCREEN_LEFT   = -SCREEN_WIDTH  * 0.5f;
	public const float SCREEN_RIGHT  =  SCREEN_WIDTH  * 0.5f;
	public const float SCREEN_UPPER  =  SCREEN_HEIGHT * 0.5f;
	public const float SCREEN_LOWER  = -SCREEN_HEIGHT * 0.5f;

	public EL_UIAnchor Anchor;
	public EL_UIAnchor Origin;
	public int         Priority;
	public Vector2     Position;
	public Vector2     Size;
	public Vector3     Rotation;
	public int         TextureID;
	public Rect        TextureRect;

	private Transform    mTransform;
	private MeshFilter   mMeshFilter;
	private MeshRenderer mMeshRenderer;
	private BoxCollider  mBoxCollider;
    private Mesh         mMesh;
    private Vector3[]    mVertices;
    private Vector2[]    mUVs;
    private int[]        mTriangles;
	private Vector3      mVector3Work;
    
	void Awake()
	{
		mTransform      = GetComponent<Transform>();
		mMeshFilter     = GetComponent<MeshFilter>();
		mMeshRenderer   = GetComponent<MeshRenderer>();
		mBoxCollider    = GetComponent<BoxCollider>();
		mMesh           = null;
		mVertices       = null;
		mUVs            = null;
		mTriangles      = null;
		
		CreateMesh();
	}
	
	void Update()
	{
	    CalculatePosition();
	    UpdateMesh();
	}
	
	private void CalculatePosition()
	{
		mVector3Work = Position;
		// Priority is stored as the local z, so it sets depth rather than a 2D offset.
		mVector3Work.z = Priority;
		// This is half the extra width the screen shows in design units, where the height is always
		// 800. A 720x1280 screen shows 450, so it is -15, which moves left anchors to -225.
		float lHalfOffsetWidth = (SCREEN_HEIGHT * Screen.width / Screen.height - SCREEN_WIDTH) * 0.5f;

		// Left anchors move out by the half offset toward the left edge and right anchors toward
		// the right edge. Centre anchors stay put, and no anchor changes the vertical position.
		switch (Anchor)
		{
		case EL_UIAnchor.UPPER_LEFT:                           mVector3Work.x -= lHalfOffsetWidth; break;
		case EL_UIAnchor.UPPER_CENTER:                                                             break;
		case EL_UIAnchor.UPPER_RIGHT:  mVector3Work.y += 0.0f; mVector3Work.x += lHalfOffsetWidth; break;
		case EL_UIAnchor.MIDDLE_LEFT:                          mVector3Work.x -= lHalfOffsetWidth; break;
		case EL_UIAnchor.MIDDLE_CENTER:                                                            break;
		case EL_UIAnchor.MIDDLE_RIGHT:                         mVector3Work.x += lHalfOffsetWidth; break;
		case EL_UIAnchor.LOWER_LEFT:                           mVector3Work.x -= lHalfOffsetWidth; break;
		case EL_UIAnchor.LOWER_CENTER:  mVector3Work.y += 0.0f;                                    break;
		case EL_UIAnchor.LOWER_RIGHT:   mVector3Work.y += 0.0f;mVector3Work.x += lHalfOffsetWidth; break;
		}
		mTransform.localPosition = mVector3Work;
	}
	
	private void UpdateMesh()
	{
        // The arrays are read, edited and then assigned back, because edits reach the mesh only
        // through that assignment.
        Vector3[] lVertices   = mMesh.vertices;
        Vector2[] lUVs        = mMesh.uv;

		mVector3Work = Vector3.zero;
		// Origin picks which point of the quad sits at the local origin, with y growing upward.
		// For example, MIDDLE_CENTER with Size 100x40 puts vertex 0 at (-50, 20) and vertex 3 at
		// (50, -20).
		switch (Origin)
		{
		case EL_UIAnchor.UPPER_LEFT:                                                         break;
		case EL_UIAnchor.UPPER_CENTER:  mVector3Work.x -= Size.x * 0.5f;                     break;
		case EL_UIAnchor.UPPER_RIGHT:   mVector3Work.x -= Size.x;                            break;
		case EL_UIAnchor.MIDDLE_LEFT:                                   mVector3Work.y += Size.y * 0.5f; break;
		case EL_UIAnchor.MIDDLE_CENTER: mVector3Work.x -= Size.x * 0.5f; mVector3Work.y += Size.y * 0.5f; break;
		case EL_UIAnchor.MIDDLE_RIGHT:  mVector3Work.x -= Size.x;        mVector3Work.y += Size.y * 0.5f; break;
		case EL_UIAnchor.LOWER_LEFT:                                    mVector3Work.y += Size.y;        break;
		case EL_UIAnchor.LOWER_CENTER:  mVector3Work.x -= Size.x * 0.5f; mVector3Work.y += Size.y;        break;
		case EL_UIAnchor.LOWER_RIGHT:   mVector3Work.x -= Size.x;        mVector3Work.y += Size.y;        break;
		}
		// The corners run top-left, bottom-left, top-right, bottom-right. This matches the strip
		// order 0, 2, 1, 3 and the UVs below, so the whole texture covers the quad.
		lVertices[0].x = mVector3Work.x;
		lVertices[0].y = mVector3Work.y;
		lVertices[1].x = lVertices[0].x;
		lVertices[1].y = lVertices[0].y - Size.y;
		lVertices[2].x = lVertices[0].x + Size.x;
		lVertices[2].y = lVertices[0].y;
		lVertices[3].x = lVertices[2].x;
		lVertices[3].y = lVertices[1].y;
		for (int i = 0; i < 4; i++)
		{
		    lVertices[i].z = 0.0f;
		}

		lUVs[0].x = 0.0f; lUVs[0].y = 1.0f;
		lUVs[1].x = 0.0f; lUVs[1].y = 0.0f;
		lUVs[2].x = 1.0f; lUVs[2].y = 1.0f;
		lUVs[3].x = 1.0f; lUVs[3].y = 0.0f;
		
		print("----------");
		print(lVertices[0]);
		print(lVertices[1]);
		print(lVertices[2]);
		print(lVertices[3]);

        mMesh.vertices = lVertices;
        mMesh.uv       = lUVs;
	}
	
    /// <summary>
    /// Builds the mesh once, with zeroed arrays and a triangle strip over indices 0, 2, 1, 3.
    /// UpdateMesh relies on the mesh having exactly four vertices.
    /// </summary>
    private void CreateMesh()
    {
        if (mMesh != null)
            return;
        
        mMesh           = new Mesh();
        mVertices       = new Vector3[4];
        mUVs            = new Vector2[4];
        mTriangles      = new int[] {0, 2, 1, 3};

        mMesh.vertices  = mVertices;
        mMesh.uv        = mUVs;
        mMesh.SetTriangleStrip(mTriangles, 0);

        mMeshFilter.mesh = mMesh;
    }
}
