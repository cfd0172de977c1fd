/*
 * Turns this object's camera into an orthographic, depth-only UI camera that renders only the
 * ELLayer UI layer. It also removes that layer from the main camera's mask. Placed at z -257 with
 * near 1 and far 513, the camera sees z from -256 to 256.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class EL_UIManager : EL_Singleton<EL_UIManager>
{
	public const string LAYER_NAME = "ELLayer UI";

	protected override void Initialize()
	{
		gameObject.layer = LayerMask.NameToLayer(LAYER_NAME);

		transform.position = new Vector3(0.0f, 0.0f, -257.0f);
		
		camera.clearFlags = CameraClearFlags.Depth;
		camera.orthographic = true;
		camera.near = 1.0f;
		camera.far  = 1.0f + 512.0f;
		camera.cullingMask = 1 << gameObject.layer;
        Camera.mainCamera.cullingMask &= ~(1 << (gameObject.layer));
	}
}
