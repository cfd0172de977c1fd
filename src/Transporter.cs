/*
 * Carries a target. SetTarget parents it one unit above this object, and Transport plays the
 * Enemy_Transporting clip with a sound. Update counts down the clip length, then puts the target
 * under the GameManager and destroys this object.
 */
using UnityEngine;

public class Transporter : MonoBehaviour
{
	private Transform mTarget;
	private Transform mDestination;
	private Animation mAnimation;
	private bool mIsTransporting;
	private float mTransportTime;
	private bool mIsRare;

	public void SetTarget(Transform iTarget, bool iIsRare)
	{
		transform.position += Vector3.up;
		// The scale is saved before reparenting and restored after, so the target keeps its local
		// scale under the new parent.
		Vector3 aScale = iTarget.localScale;
		iTarget.parent = transform;
		iTarget.localPosition = Vector3.zero;
		iTarget.localRotation = Quaternion.identity;
		iTarget.localScale = aScale;
		mTarget = iTarget;
		mIsRare = iIsRare;
	}
	
	public Transform GetTarget()
	{
		return mTarget;
	}

	public void Transport()
	{
		// The clip length becomes the countdown, so Update finishes when the animation does;
		// CrossFade with 0 switches to the clip at once.
		mTransportTime = mAnimation.GetClip("Enemy_Transporting").length;
		mAnimation.CrossFade("Enemy_Transporting", 0);
		EL_Singleton<SE>.GetInstance().PlayTransportSound(mIsRare);
		mIsTransporting = true;
	}

	private void Awake()
	{
		mIsTransporting = false;
		mTarget = null;
		mAnimation = GetComponent<Animation>();
		mTransportTime = 0;
	}
	
	private void Update()
	{
		// ターゲットがいない
		if (mTarget == null) {
			return;
		}
		// アニメーションが無い
		if (mAnimation == null) {
			return;
		}
		// アニメーション再生中
		if (!mIsTransporting) {
			return;
		}
		mTransportTime -= Time.deltaTime;
		if (mTransportTime > 0) {
			return;
		}
		// 帰還終了
		mIsTransporting = false;
		Vector3 aScale = mTarget.localScale;
		// The target is reparented before Destroy, because destroying this object would also
		// destroy its children.
		mTarget.parent = EL_Singleton<GameManager>.GetInstance().transform;
		mTarget.localPosition = mTarget.position;
		mTarget.localRotation = transform.localRotation;
		mTarget.localScale = aScale;
		Destroy(gameObject);
	}
}
