/*
 * Debug camera driven by the left mouse button. While the button is held, the mouse movement since
 * the last frame pans, orbits or zooms the camera, depending on the mode chosen in an OnGUI
 * selection grid. Orbiting keeps fixed the point mLookAtLength ahead of the camera. The Initialize
 * button puts the camera back at mInitialLength behind the world origin.
 */
using UnityEngine;

// 汎用カメラ制御クラス.
public class EasyViewerCamera : MonoBehaviour
{
	static readonly Rect INITIALIZE_BUTTON_AREA = new Rect( 0.0f, 0.0f, 128.0f, 64.0f );
	/// <summary>
	/// The grid starts 32 pixels right of the button, at x = 0 + 128 + 32 = 160.
	/// </summary>
	static readonly Rect CONTROL_GRID_AREA = new Rect( INITIALIZE_BUTTON_AREA.x + INITIALIZE_BUTTON_AREA.width + 32.0f, 0.0f, 256.0f, 64.0f );

	// コントロールタイプ.
	public enum ControlType
	{
		TRANSRATE,	// 平行移動.
		ROTATION,	// 視点回転.
		ZOOM,		// ズーム.
		MAX,
	}

	// UnityStandardAssetのRateのようなやつ.
	public float	TransrateRate = 0.5f;
	public float	RotationRate = 1.0f;
	public float	ZoomRate = 0.5f;

	// 処理したいやつら.
	Transform		mTransform;
	string[]		mControlTypeNames;
	int				mControlType;
	float			mInitialLength;
	float			mLookAtLength;
	Vector3			mPreviousPosition;

	// 起動時初期化.
	void Awake() {
		mTransform = transform;
		mControlTypeNames = new string[(int)ControlType.MAX];
		mControlType = 0;
		mInitialLength = 0.0f;
		mLookAtLength = 0.0f;
		mPreviousPosition = Vector3.zero;

		// コントロールタイプの取得.
		ControlType type = ControlType.TRANSRATE;
		for( int i=0; i<mControlTypeNames.Length; i++ ) {
			mControlTypeNames[i] = type.ToString();
			// Names are filled in enum order, so grid index i matches ControlType value i.
			type = (ControlType)((int)type + 1);
		}

		// カメラ位置の設定.
		mTransform.LookAt( Vector3.zero );
		mLookAtLength = mTransform.position.magnitude;
		mInitialLength = mLookAtLength;
	}

	// 毎フレーム更新.
	void Update()
	{
		// マウスの左ボタンが押されてなかったら何もしない.
		if( !Input.GetMouseButton(0) ) {
			return;
		}

		// On the frame the button goes down, only the position is stored, so the first delta is
		// not measured from a stale position.
		if( !Input.GetMouseButtonDown(0) ) {

			// カメラ位置の移動量を算出.
			Vector3 transrate = Input.mousePosition - mPreviousPosition;

			// 入力値に応じた処理.
			switch( mControlType ) {

			// 位置の更新.
			case (int)ControlType.TRANSRATE:
				transrate *= TransrateRate;
				break;

			// 回転の更新.
			case (int)ControlType.ROTATION:
				transrate *= RotationRate;

				// 注視点の取得.
				Vector3 lookAt = mTransform.position + mTransform.rotation * (Vector3.forward * mLookAtLength);

				// 回転してから、位置の更新(ちゃんと計算すればこんなことやらなくていい).
				mTransform.rotation *= Quaternion.Euler( -transrate.y, transrate.x, 0.0f );
				// Places the camera mLookAtLength behind the saved look-at point along its new
				// facing, orbiting that point.
				mTransform.position = lookAt + mTransform.rotation * (Vector3.back * mLookAtLength);
				transrate = Vector3.zero;
				break;

			case (int)ControlType.ZOOM:
				transrate *= ZoomRate;
				// Zooming in (dragging up) is capped at mLookAtLength so the distance cannot go
				// below zero. E.g. a 10-pixel rise at rate 0.5 moves the camera 5 units forward.
				transrate.z = transrate.y > 0 ? Mathf.Min(transrate.y, mLookAtLength) : transrate.y;
				transrate.x = 0.0f;
				transrate.y = 0.0f;
				mLookAtLength -= transrate.z;
				break;
			}

			// 次のフレームでのワールド座標系での移動量.
			mTransform.position += mTransform.rotation * transrate;

		}

		// 現在値を保存しておく.
		mPreviousPosition = Input.mousePosition;
	}

	// GUIの更新.
	void OnGUI()
	{
		// カメラ位置の初期化ボタン.
		if( GUI.Button( INITIALIZE_BUTTON_AREA, "Initialize" ) ) {
			mLookAtLength = mInitialLength;
			mTransform.position = Vector3.back * mLookAtLength;
			mTransform.LookAt( Vector3.zero );
		}

		// コントロールタイプの指定.
		mControlType = GUI.SelectionGrid( CONTROL_GRID_AREA, mControlType, mControlTypeNames, mControlTypeNames.Length );
	}
}
