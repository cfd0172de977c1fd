/*
 * Moves and turns a character on the ground plane and chooses its animation. Move and Rotate set
 * targets that Update approaches in units or degrees per second. If the wait flag is set while a
 * move is already in progress, the request is stored as one queued action and run when the target
 * position is reached. SetMotion plays a named clip; once it ends, ResetMotion replaces it with
 * run, walk or the default motion, chosen from the movement state. mAnimation is null until
 * SetupModel is called.
 */
using UnityEngine;

// キャラクターコントローラ.
public class Character : MonoBehaviour
{
	// 次の行動.
	private enum ActionType { NONE, MOVE, ROTATE, }
	/// <summary>
	/// A stored Move or Rotate request. An mType of NONE means nothing is queued, and only one
	/// request is kept, so a later one overwrites it.
	/// </summary>
	private struct Action
	{
		public ActionType mType;
		public Vector3 mVectorParam;
		public float mMoveSpeed;
		public float mRotateSpeed;
	}

	// パラメータ
	public float RunSpeed;					// 走る速度.
	public bool RotationWaitMove;			// 回転中は移動を待つ.
	public bool DefaultMotionOnly;			// デフォルトモーションのみ利用するかどうか.
	public string DefaultMotionName;		// 移動していない時のモーション名.
	public float DefaultMotionFade;			// デフォルトモーションのフェードレート.
	public float DefaultMoveSpeed;			// 移動の既定速度.
	public float DefaultRotateSpeed;		// 回転の既定速度.

	// 処理したいやつら.
	private Transform mTransform;
	private Transform mModel;
	private Animation mAnimation;
	private string mCurrentMotion;
	private bool mIsMove;					// 移動中かどうか.
	private bool mIsRotate;					// 回転中かどうか.
	private float mMoveSpeed;				// 移動速度.
	private float mRotateSpeed;				// 回転速度.
	private Vector3 mTargetPosition;		// 目標位置.
	private Vector3 mTargetDirection;		// 目標方向.
	private Action mNextAction;				// 次の行動.
	/// <summary>
	/// While this is true, ResetMotion does nothing, so the current motion stays until the flag is
	/// cleared.
	/// </summary>
	private bool mIsNotResetMotion;			// モーションの強制リセットの有り無しを決める.

	// モデルをセットアップする.
	public void SetupModel( Transform iModel )
	{
		mAnimation = iModel.GetComponent<Animation>();
	}

	// モーションを変更する.
	public void SetMotion( string iName )
	{
		SetMotion( iName, DefaultMotionFade );
	}
	
	// モーションを変更する.
	public void SetMotion( string iName, float iFadeLength )
	{
		mCurrentMotion = iName;
		// The name is recorded even when the clip is missing, so IsPlayMotion reports false and
		// Update then resets the motion.
		if( (mAnimation == null) || (mAnimation.GetClip( mCurrentMotion ) == null) ) { return; }
		mAnimation.CrossFade( mCurrentMotion, iFadeLength );
	}

	// モーションを強制リセットするかどうかのフラグを変更.
	public void NotResetMotion( bool iNotReset ) {
		mIsNotResetMotion = iNotReset;
	}

	// モーションの再生速度を設定する.
	public void SetMotionSpeed( string iName, float iSpeed )
	{
		foreach( AnimationState state in mAnimation ) {
			if( state.name == iName ) {
				state.speed = iSpeed;
				break;
			}
		}
	}

	// モーションの再生位置を設定する.
	public void SetMotionTime( string iName, float iTime )
	{
		foreach( AnimationState state in mAnimation ) {
			if( state.name == iName ) {
				state.time = iTime;
				break;
			}
		}
	}

	// モーションを初期化する.
	public void ResetMotion()
	{
		ResetMotion( DefaultMotionFade );
	}

	// モーションを初期化する.
	public void ResetMotion( float iFadeLength )
	{
		// 強制リセットしないのなら処理しない
		if( mIsNotResetMotion ) { return; }

		string motion = DefaultMotionName;
		if( !DefaultMotionOnly ) {
			if( mIsMove ) {
				// 移動中.
				if( mMoveSpeed >= RunSpeed ) {
					motion = "run";
				}
				else {
					motion = "walk";
				}
			}
			else if( mIsRotate ) {
				// 回転中.
				motion = "walk";
			}
		}
		SetMotion( motion, iFadeLength );
		// Clearing the name marks the result as the default motion rather than a one-off clip, so
		// Update does not reset it again.
		mCurrentMotion = null;
	}

	// モーションの再生中かどうかを取得する.
	public bool IsPlayMotion()
	{
		if( mCurrentMotion == null ) { return false; }
		return( mAnimation.IsPlaying( mCurrentMotion ) );
	}

	// モーションの再生位置を取得する.
	public float GetMotionTime()
	{
		if( !IsPlayMotion() ) { return 0.0f; }
		foreach( AnimationState state in mAnimation ) {
			if( state.name == mCurrentMotion ) {
				return state.time;
			}
		}
		return 0.0f;
	}

	// 移動させる.
	public void Move( Vector3 iPosition, float iMoveSpeed, float iRotateSpeed, bool iWaitMove )
	{
		if( !iWaitMove || !mIsMove ) {
			// ジャンプする可能性があるから、Y座標は直さない.
			mTargetPosition = iPosition;

			// スピードはデフォルトを利用する場合は、
			// コントローラに入ってるデフォルトの移動スピードの値をセットする.
			mMoveSpeed = ( iMoveSpeed <= 0.0f ) ? DefaultMoveSpeed : iMoveSpeed;
			mIsMove = true;
			
			// 回転速度の指定がない時は、現在の回転速度で回転する.
			if( iRotateSpeed == 0.0f ) {
				iRotateSpeed = mRotateSpeed;
			}
			// Rotate skips vectors whose squared length is below 0.3, so targets within about 0.55
			// units are reached without turning.
			Rotate( mTargetPosition - mTransform.position, iRotateSpeed, false );
		}
		else {
			mNextAction.mType = ActionType.MOVE;
			mNextAction.mVectorParam = iPosition;
			mNextAction.mMoveSpeed = iMoveSpeed;
			mNextAction.mRotateSpeed = iRotateSpeed;
		}
	}

	// 回転させる.
	public void Rotate( Vector3 iDirection, float iSpeed, bool iWaitMove )
	{
		// 方向転換の必要がなければ処理しない.
		if( iDirection.sqrMagnitude < 0.3f ) { return; }

		if( !iWaitMove || !mIsMove ) {
			mTargetDirection = iDirection;
			mTargetDirection.Normalize();

			// スピードはデフォルトを利用する場合は、
			// コントローラに入ってるデフォルトの回転スピードの値をセットする.
			mRotateSpeed = ( iSpeed == 0.0f ) ?  DefaultRotateSpeed : iSpeed;
	
			mIsRotate = true;

			if( mCurrentMotion == null ) {
				ResetMotion();
			}
		}
		else {
			mNextAction.mType = ActionType.ROTATE;
			mNextAction.mVectorParam = iDirection;
			mNextAction.mRotateSpeed = iSpeed;
		}
	}

	// 行動を中止してじっとする.
	public void Stop()
	{
		mIsMove = false;
		mIsRotate = false;
		// モーションリセット
		if( mCurrentMotion == null ) {
			ResetMotion();
		}
	}

	// 移動中かどうか.
	public bool IsMove()
	{
		return mIsMove;
	}

	// 回転中かどうか.
	public bool IsRotate()
	{
		return mIsRotate;
	}

	// 初期化.
	void Awake()
	{
		mTransform = transform;
		mAnimation = null;
		mCurrentMotion = null;
		mIsMove = false;
		mIsRotate = false;
		mMoveSpeed = 0.0f;
		mRotateSpeed = 0.0f;
		mTargetPosition = mTransform.position;
		mTargetDirection = Quaternion.Euler( 0.0f, mTransform.eulerAngles.y, 0.0f ) * Vector3.forward;
		mNextAction.mType = ActionType.NONE;
		mNextAction.mVectorParam = Vector3.zero;
		mNextAction.mMoveSpeed = 0.0f;
		mNextAction.mRotateSpeed = 0.0f;
		mIsNotResetMotion = false;
	}

	// 更新.
	void Update()
	{
		// 回転中の場合.
		if( mIsRotate ) {
			// 回転角度を求める.
			Vector3 direction = Quaternion.Euler( 0.0f, mTransform.eulerAngles.y, 0.0f ) * Vector3.forward;
			direction.Normalize();
			// The current facing uses only the Y rotation, and the cross product below picks the
			// turn side. E.g. 90 degrees left at 180 degrees per second with 0.02 s frames turns
			// 3.6 degrees this frame.
			float angle = Vector3.Angle( direction, mTargetDirection );
			float rotate = mRotateSpeed * Time.deltaTime;
			// When the remaining angle fits within this frame's step, the whole angle is applied
			// and turning ends.
			if( angle <= rotate ) {
				// 次のフレームで、ターゲットの角度に到達するので、回転をやめる.
				mIsRotate = false;
				if( mCurrentMotion == null && !mIsMove ) {
					ResetMotion();
				}
			}
			else {
				angle = rotate;
			}

			// 回転方向が逆だったら、マイナスする.
			if( Vector3.Cross( direction, mTargetDirection ).y < 0.0f ) {
				angle *= -1;
			}

			// 回転させる.
			mTransform.rotation = mTransform.rotation * Quaternion.Euler( 0.0f, angle, 0.0f );
		}

		// 移動中の場合.
		if( mIsMove ) {
			// With RotationWaitMove set, the character does not move until turning has finished.
			if( !RotationWaitMove || !mIsRotate ) {
				Vector3 direction = mTargetPosition - mTransform.position;
				float dist = mMoveSpeed * Time.deltaTime;
				// A minimum step of 0.01 units keeps very slow or zero speeds from stalling short
				// of the target.
				if( dist < 0.01f ) { dist = 0.01f; }
				if( direction.magnitude <= dist ) {
					// 次のフレームで、目的地に到達するので、位置を確定して停止する.
					mTransform.position = mTargetPosition;
					mIsMove = false;
					// Reaching the target runs the queued action. Move and Rotate are called with
					// false for waiting, so they start at once.
					switch( mNextAction.mType ) {
					case ActionType.NONE:
						// 指定されてた行動がなければ待機.
						if( mCurrentMotion == null ) {
							ResetMotion();
						}
						break;
					case ActionType.MOVE:
						Move( mNextAction.mVectorParam, mNextAction.mMoveSpeed, mNextAction.mRotateSpeed, false );
						break;
					case ActionType.ROTATE:
						Rotate( mNextAction.mVectorParam, mNextAction.mRotateSpeed, false );
						break;
					}
					// The queued action runs once.
					mNextAction.mType = ActionType.NONE;
				}
				else {
					direction.Normalize();
					mTransform.position += direction * dist;
				}
			}
		}

		// モーション再生が終わっていたらリセットをかける.
		if( (mCurrentMotion != null) && (!IsPlayMotion()) ) {
			// A finished one-off clip returns the character to the movement-based default motion.
			ResetMotion();
		}
	}
}
