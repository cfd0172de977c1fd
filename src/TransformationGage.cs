/*
 * Drives a party member's transformation gauge. While transformation seconds remain it shows 1
 * minus the time rate, and otherwise 1 minus the point rate, so 0 means full. The ready sound and
 * animation fire on the frame the value reaches 0, and the end sound plays when it climbs back to
 * 1, unless the player is in the after state. A change of player at the position resets the gauge.
 */
using UnityEngine;

public class TransformationGage : MonoBehaviour
{
	public PlayerParty.PositionID	PosisionID;
	public Animation				TransformReadyAnimation;
	private int						mCurrentPlayerID;
	private int						mCurrentTransformPoint;
	private Player					mTargetPlayer;
	private UIProgressBar			mTransformationPointGage;
	private bool					mIsFull;

	private void Awake()
	{
		mTransformationPointGage = GetComponent<UIProgressBar>();
		ResetGage();
	}

	public void ResetGage()
	{
		mCurrentPlayerID = -1;
		mTargetPlayer = null;
		mTransformationPointGage.Value = 1;
		mIsFull = false;
	}

	public bool IsFull()
	{
		return mIsFull;
	}

	private void TransformReady(bool iReady)
	{
		if (iReady) {
			TransformReadyAnimation.Play("UI_TransformReady");
		}
		else {
			TransformReadyAnimation.Stop();
		}
	}

	private float GetTargetRate()
	{
		// 変身時間を優先
		if (mTargetPlayer.GetCurrentTransformationSeconds() > 0) {
			return 1.0f - mTargetPlayer.GetTransformationTimeRate();
		}
		// 変身ポイント
		return 1.0f - mTargetPlayer.GetTransformPointRate();
	}

    private void Update()
	{
		if (mCurrentPlayerID != PlayerParty.GetPlayerID(PosisionID)) {
			ResetGage();
			mCurrentPlayerID = PlayerParty.GetPlayerID(PosisionID);
			mTargetPlayer = PlayerParty.PartyPlayers[PosisionID];
			// Full is taken from the first rate without a sound, so switching to an already full
			// player shows ready silently.
			mIsFull = mTargetPlayer != null && GetTargetRate() <= 0;
			TransformReady(mIsFull);
		}
		if (mTargetPlayer == null) {
			return;
		}
		float aRate = GetTargetRate();
		// An unchanged value skips all checks, so the sounds fire only on the frame the value
		// changes.
		if (mTransformationPointGage.Value == aRate) {
			return;
		}
		mTransformationPointGage.Value = aRate;
		// ゲージが通常の場合
		if (aRate < 1 && aRate > 0) {
			TransformReady(false);
			return;
		}
		// 変身後はこれ以降無し
		if (mTargetPlayer.GetTransformState() == Players.TRANSFORM_STATE_AFTER) {
			return;
		}
		// ゲージが満タンになった瞬間
		if (mIsFull == false && aRate <= 0) {
			EL_Singleton<SE>.GetInstance().PlayTransformationReadySound();
			TransformReady(true);
			mIsFull = true;
			return;
		}
		// ゲージが減って通常になった瞬間
		if (mIsFull && aRate >= 1) {
			EL_Singleton<SE>.GetInstance().PlayTransformationEndSound();
			TransformReady(false);
			mIsFull = false;
			return;
		}
	}
}
