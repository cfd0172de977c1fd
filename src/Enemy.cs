/*
 * Holds one enemy's serialized parameters plus two runtime values: a defeat count and a "new"
 * flag. The count changes only through SetCount, so it always stays within 0–999.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

//===========================================================================
/** 敵のパラメータ. */
//===========================================================================
[System.Serializable]public class Enemy 
{
	/** @brief 討伐数上限. */
	public const int COUNT_MAX = 999;

	//---------------------------------------------------------------
	// ID.
	[SerializeField] public int ID;
	// キャラクターのID.
	[SerializeField] public int CharacterID;
	// 名称.
	[SerializeField] public string Name;
	// 説明.
	[SerializeField] public string Description;
	// 種族.
	[SerializeField] public ENEMY_TYPE Type;
	// ポイントに反映させないモンスターか.
	[SerializeField] public bool IsScratch;
	// 経験値 (ゲットできる).
	[SerializeField] public int Exp;
	// 変身ポイント (ゲットできる).
	[SerializeField] public int TransformPoint;
	// 徐々に上がる会話のアンロック数.
	[SerializeField] public int[] ScenarioUnlockCounts;
	// 中心座標.
	[SerializeField] public Vector3 CenterOffset;

	//---------------------------------------------------------------
	// 討伐数.
	private int mCount;
	// 新規に見つかった敵か.
	private bool mIsNew;

	//-----------------------------------------------------------
	public void SetCount( int iCount ){
		// For example, -5 becomes 0 and 1200 becomes 999.
		mCount = Mathf.Clamp( iCount, 0, COUNT_MAX );
	}

	//-----------------------------------------------------------
	public int GetCount() {
		return mCount;
	}

	//-----------------------------------------------------------
	public int AddCount( int iCount ) {
		int beforeCount = GetCount();
		SetCount( beforeCount + iCount );

		// Returns the amount actually added: at 998, AddCount(5) returns 1, and at 999 it returns
		// 0.
		return GetCount() - beforeCount;
	}

	//-----------------------------------------------------------
	public void SetNew( bool iIsNew ) {
		mIsNew = iIsNew;
	}

	//-----------------------------------------------------------
	public bool IsNew() { return mIsNew; }
}
