/*
 * Manages battle overlay notices. Each frame it counts tagged rare and super-rare enemies and
 * checks fever state, creating a banner when one starts and destroying it when it ends. It also
 * runs the try-transform prompt after RareHit. It keeps up to three LoveAdvances objects, one per
 * party slot, plus one for an enemy, and always destroys the parent of each LoveAdvances rather
 * than the LoveAdvances object itself.
 */
using UnityEngine;

public class UI_Information : MonoBehaviour {
	public GameObject UIRare;
	public Vector3 UIRarePosition;
	
	public GameObject UISuperRare;
	public Vector3 UISuperRarePosition;
	
	public GameObject UIFever;
	public Vector3 UIFeverPosition;
	
	public SpriteText TextTryTransform;
	public Vector3 TextTryTransformPosition;
	public UIButton UITryTransform;
	public Animation UITryTransformAnimation;
	private int mRareCount;
	private int mSuperRareCount;
	private GameObject mUIRare;
	private GameObject mUISuperRare;
	private GameObject mUIFever;
	private bool mIsFeverTime = false;
	private SpriteText mRareHitInformation;
	private bool mIsRareHit;
	private AnimationState mAnimationStateTryTransform;

	public Transform UILoveAdvances;
	public Transform UILoveAdvancesEnemy;
	public Vector3[] PartyScreenPositions;
	public Vector3 LoveAdvancesEnemyPosition;
	private LoveAdvances[] mLoveAdvancesList;
	private LoveAdvances mLoveAdvancesEnemy;

	// Use this for initialization
	void Awake() {
		mRareHitInformation = null;
		mLoveAdvancesList = new LoveAdvances[3];
		mLoveAdvancesEnemy = null;
	}
	
	// Update is called once per frame
	void Update() {
		// Counts are compared with last frame's values, so a banner is created or destroyed only
		// when the count changes.
		GameObject[] tRare = GameObject.FindGameObjectsWithTag("Enemy_Rare");
		int tCount = Enemies.GetEnemyControllerCount(tRare, false);
		if (mRareCount != tCount) {
			if (mUIRare == null && tCount > 0) {
				mUIRare = (GameObject)Instantiate(UIRare, UIRarePosition, Quaternion.identity);
			}
			// The field is not cleared after Destroy, but Unity's overloaded null check treats a
			// destroyed object as null, so the banner is created again the next time the count
			// rises above zero.
			if (mUIRare != null && tCount <= 0) {
				Destroy(mUIRare);
			}
			mRareCount = tCount;
		}
		
		GameObject[] tSuperRare = GameObject.FindGameObjectsWithTag("Enemy_SuperRare");
		tCount = Enemies.GetEnemyControllerCount(tSuperRare, false);
		if (mSuperRareCount != tCount) {
			if (mUISuperRare == null && tCount > 0) {
				mUISuperRare = (GameObject)Instantiate(UISuperRare, UISuperRarePosition, Quaternion.identity);
			}
			if (mUISuperRare != null && tCount <= 0) {
				Destroy(mUISuperRare);
			}
			mSuperRareCount = tCount;
		}
		
		if (mIsFeverTime != WormHoles.IsFeverTime()) {
			mIsFeverTime = WormHoles.IsFeverTime();
			if (mIsFeverTime && mUIFever == null) {
				mUIFever = (GameObject)Instantiate(UIFever, UIFeverPosition, Quaternion.identity);
			}
			if (!mIsFeverTime && mUIFever != null) {
				Destroy(mUIFever);
			}
		}
		
		// The prompt stays visible until the 2 s text from RareHit is gone and the animation has
		// played to its length. After that it stays visible only if the special-items panel is
		// expanded.
		if (mIsRareHit) {
			if (UITryTransform.IsHidden()) {
				UITryTransform.Hide(false);
			}
			if (!IsRareHitInformation()) {
				if (mAnimationStateTryTransform.time >= mAnimationStateTryTransform.length) {
					UITryTransform.Hide(EL_Singleton<GUIManager>.GetInstance().Main.IsExpandedSpecialItems() ? false : true);
					mIsRareHit = false;
				}
			}
		}
	}

	public void RareHit() {
		// While the previous text still exists, which is for 2 s, further rare hits are ignored
		// and do not restart the prompt.
		if (IsRareHitInformation()) {
			return;
		}
		mRareHitInformation = (SpriteText)Instantiate(TextTryTransform, TextTryTransformPosition, Quaternion.identity);
		mRareHitInformation.Text = GameStrings.GetString("Message_DestroyMonsterCannot");
		Destroy(mRareHitInformation.gameObject, 2.0f);
		mAnimationStateTryTransform = UITryTransformAnimation["GUI_TryTransformItem"];
		mAnimationStateTryTransform.time = 0.0f;
		UITryTransformAnimation.Play();
		UITryTransform.Hide(false);
		mIsRareHit = true;
	}

	/// <summary>
	/// Entries whose player no longer exists, or is no longer in the party, are destroyed. Entries
	/// whose player has moved are repositioned. Because destroyed entries read as null afterwards,
	/// later passes skip them.
	/// </summary>
	public void TrackingLoveAdvances() {
		foreach (LoveAdvances lovead in mLoveAdvancesList) {
			if (lovead == null) {
				continue;
			}
			int playerId = lovead.GetPlayerID();
			Player player = Players.GetPlayer(playerId);
			if (player == null) {
				Destroy(lovead.transform.parent.gameObject);
				continue;
			}
			
			PlayerParty.PositionID pos = PlayerParty.GetPartyPosition(player);
			if (pos != lovead.GetPartyPosition()) {
				if (pos == PlayerParty.PositionID.NONE) {
					Destroy(lovead.transform.parent.gameObject);
					continue;
				} else {
					lovead.ChangePosition(pos);
					// Slot values start at 1, so slot 1 uses PartyScreenPositions[0], and NONE has
					// to be handled before indexing.
					lovead.transform.parent.localPosition = PartyScreenPositions[(int)pos - 1];
				}
			}
		}
	}
	
	public void SetLoveAdvances(PlayerParty.PositionID iPositionID, int iPlayerID) {
		
		// Any gauge already in this slot is destroyed first and its entry freed at once, as the
		// destroy itself waits for the end of the frame.
		for (int i = 0; i < mLoveAdvancesList.Length; i++) {
			LoveAdvances tLovead = mLoveAdvancesList[i];
			if (tLovead != null && tLovead.GetPartyPosition() == iPositionID) {
				Destroy(tLovead.transform.parent.gameObject);
				mLoveAdvancesList[i] = null;
				break;
			}
		}
		
		// For example, a slot value of 3 gives index 2, the third screen position.
		int posIndex = (int)iPositionID - 1;
		Transform trans = (Transform)Instantiate(UILoveAdvances, PartyScreenPositions[posIndex], Quaternion.identity);
		trans.parent = this.transform;
		LoveAdvances loveAd = trans.GetComponentInChildren<LoveAdvances>();
		loveAd.SetLoveAdvances(iPositionID, iPlayerID);
		// The new object takes the first free entry. If all three entries are occupied, the object
		// just created is destroyed instead.
		for (int i = 0; i < mLoveAdvancesList.Length; i++) {
			if (mLoveAdvancesList[i] == null) {
				mLoveAdvancesList[i] = loveAd;
				break;
			} else {
				if (i == mLoveAdvancesList.Length - 1) {
					Destroy(loveAd.transform.parent.gameObject);
				}
			}
		}
	}
	
	public void SetLoveAdvancesEnemy(int iEnemyID) {
		// Only one enemy LoveAdvances is kept; the previous one's parent is destroyed before the
		// replacement is made.
		if (mLoveAdvancesEnemy != null) {
			Destroy(mLoveAdvancesEnemy.transform.parent.gameObject);
		}
		Transform tTrans = (Transform)GameObject.Instantiate(UILoveAdvancesEnemy, LoveAdvancesEnemyPosition, Quaternion.identity);
		tTrans.parent = transform;
		LoveAdvances loveAd = tTrans.GetComponentInChildren<LoveAdvances>();
		loveAd.SetLoveAdvancesEnemy(iEnemyID);
		mLoveAdvancesEnemy = loveAd;
	}
	
	public bool IsRareHitInformation() {
		return mRareHitInformation != null;
	}
}
