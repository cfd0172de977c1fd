/*
 * Copies the main camera's world rotation onto this object each frame, optionally keeping the
 * object's own X or Z Euler angle.
 */
using UnityEngine;

// メインカメラと同じ向きに揃えるクラス.
public class Billboard : MonoBehaviour
{
	public bool IsNotX;		// X軸の回転はカメラに合わせない.
	public bool IsNotZ;		// Z軸の回転はカメラに合わせない.

	// 更新.
	void Update()
	{
		Transform self = transform;
		Vector3 selfAngles = self.rotation.eulerAngles;
		Vector3 cameraAngles = Camera.main.transform.rotation.eulerAngles;

		// 合わせない軸は自分の角度を維持する.
		if( IsNotX ) {
			cameraAngles.x = selfAngles.x;
		}
		if( IsNotZ ) {
			cameraAngles.z = selfAngles.z;
		}

		self.rotation = Quaternion.Euler( cameraAngles );
	}
}
