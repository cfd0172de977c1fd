using UnityEngine;
using System;

/// <summary>
/// プレイヤー.
/// </summary>
[Serializable]
public class Player
{
	/// <summary>
	/// トランスフォームポイントリセットまでチャージ回数の最大値
	/// </summary>
	public const int MAX_COUNT = 999;
	/// <summary>
	/// 経験値の最大値
	/// </summary>
	public const int MAX_EXP = 9999999;
	
	public int ID;
	public string Name;
	public string Description;
	public UNLOCK_TYPE UnlockType;
	public int GachaRate; // 出現率
	public int TransformPoint; // 遷移ポイント
	public float TranformationSeconds; // 変身時間
	public ELEMENT_TYPE Element; // 属性
	public ElementRankSet[] RankUpTable; // 元素ランクテーブル
	public AppearanceSet[] AppearanceNomal; // 通常出現率
	public AppearanceSet[] AppearanceRare; // レア出現率
	public int SuperRareID;
	public int SuperRareRate = 1;
	
	/// <summary>
	/// 現在の経験値
	/// </summary>
	/// <value>The current exp.</value>
	public int CurrentExp { get; private set; }
	/// <summary>
	/// 現在の元素ランク
	/// </summary>
	public ELEMENT_RANK CurrentElementRank { get; private set; }
	/// <summary>
	/// トランスフォームポイントリセットまでチャージ回数
	/// </summary>
	/// <value>The transformation count.</value>
	public int TransformationCount { get; private set; }
	/// <summary>
	/// 現在の遷移ポイント. 
	/// </summary>
	private int mCurrentTransformPoint;
	/// <summary>
	/// プレイヤーがアンロックされたか
	/// </summary>
	/// <value><c>true</c> if this instance is un locked; otherwise, <c>false</c>.</value>
	public bool IsUnLocked { get; set; }
	/// <summary>
	/// 現在変身中か
	/// </summary>
	private bool mIsTransform;
	/// <summary>
	/// トランスフォーム時刻
	/// </summary>
	private DateTime mTransformationTime = DateTime.Now;
	
	/// <summary>
	/// パラメータ設定
	/// </summary>
	/// <param name="iCurrentExp">現在の経験値</param>
	/// <param name="iTransformationCount">トランスフォームリセットまでチャージ回数</param>
	/// <param name="iCurrentRank">現在の元素ランク</param>
	/// <param name="iIsUnlocked">アンロックされているか</param>
	public void SetParam(int iCurrentExp, int iTransformationCount, ELEMENT_RANK iCurrentRank, bool iIsUnlocked)
	{
		CurrentExp = iCurrentExp;
		CurrentElementRank = iCurrentRank;
		IsUnLocked = iIsUnlocked;
		SetTransformationCount(iTransformationCount);
	}
	
	/// <summary>
	/// 新メモリーを取得しているかどうか.
	/// </summary>
	public bool IsNewScenario()
	{
		Scenario[] lScenarios = Scenarios.GetScenarios(ID);
		if(lScenarios != null && 0 < lScenarios.Length)
		{
			int lScenarioIndex = 0;
			// 全ランクループ
			for(int i = 0; i < RankUpTable.Length; i++)
			{
				// 無から大地は同一の判定とする
				if(RankUpTable[i].Rank == ELEMENT_RANK.RANK1)
				{
					// RANK1 is skipped so it shares the next rank's scenario entry;
					// lScenarioIndex therefore trails i. A RANK1 last entry ends the check.
					if(++i >= RankUpTable.Length)
					{
						break;
					}
				}
				
				int lRank = (int)RankUpTable[i].Rank;
				// アンロック状況
				bool lIsUnlockedItem = (lRank >= 1 && lRank <= (int)CurrentElementRank);
				// lScenarios needs an entry for each table row that is not skipped, or the index
				// runs past its end.
				if(lIsUnlockedItem && lScenarios[lScenarioIndex].IsNew())
				{
					return true;
				}
				lScenarioIndex++;
			}
		}
		return false;
	}
	
	/// <summary>
	/// トランスフォームポイントリセットまでチャージ回数を設定する.
	/// </summary>
	/// <param name='iCount'>トランスフォームリセットまでチャージ回数</param>
	public void SetTransformationCount(int iCount)
	{
		TransformationCount = Mathf.Clamp(iCount, 0, MAX_COUNT);
	}
	
	/// <summary>
	/// トランスフォームポイントリセットまでチャージ回数を加算する.
	/// </summary>
	/// <param name='iCount'>加算値</param>
	public void AddTransformationCount(int iCount)
	{
		SetTransformationCount(TransformationCount + iCount);
	}
	
	/// <summary>
	/// 現在の経験値を設定する。範囲外の値はしきい値に丸められる.
	/// </summary>
	/// <param name='iExp'>現在の経験値</param>
	public void SetExp(int iExp)
	{
		CurrentExp = Mathf.Clamp(iExp, 0, MAX_EXP);
	}
	
	/// <summary>
	/// 現在の経験値を加算する.
	/// </summary>
	/// <returns>
	/// ランク更新の有無
	/// </returns>
	/// <param name='iExp'>加算値</param>
	public bool AddExp(int iExp)
	{
		SetExp(CurrentExp + iExp);
		int lCurrentRankIndex = (int)CurrentElementRank;
		// The rank enum value is used as an index into RankUpTable, so row n holds the threshold
		// for leaving rank n.
		if(lCurrentRankIndex < RankUpTable.Length && CurrentExp >= RankUpTable[lCurrentRankIndex].UnlockPoints)
		{
			// Only one rank is gained per call; any experience above the threshold is lost when
			// CurrentExp is reset to 0.
			CurrentElementRank = RankUpTable[(int)CurrentElementRank].Rank;
			// 魔法再設定
			PlayerParty.UpdateCurrentMagick();
			CurrentExp = 0;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 経験値テーブルの現在の割合を取得する.
	/// </summary>
	/// <returns>割合</returns>
	public float GetExpRate()
	{
		int lCurrentRankIndex = (int)CurrentElementRank;
		if(lCurrentRankIndex < RankUpTable.Length)
		{
			// For example, 50 experience against a threshold of 200 gives 0.25; a threshold of 0
			// divides by zero.
			return (float)CurrentExp/(float)RankUpTable[lCurrentRankIndex].UnlockPoints;
		}
		return 1; // 最大
	}
	
	/// <summary>
	/// 現在の遷移ポイントを設定する。範囲外の値はしきい値に丸められる.
	/// </summary>
	/// <param name='iPoint'>ポイント</param>
	public void SetCurrentTransformPoint(int iPoint)
	{
		// The maximum is this player's TransformPoint, so the rate below tops out at 1.
		mCurrentTransformPoint = Mathf.Clamp(iPoint, 0, TransformPoint);
	}
	
	/// <summary>
	/// 現在の遷移ポイントを取得する.
	/// </summary>
	/// <returns>現在の遷移ポイント</returns>
	public int GetCurrentTransformPoint()
	{
		return mCurrentTransformPoint;
	}
	
	/// <summary>
	/// 現在の遷移ポイントを加算する.
	/// </summary>
	/// <param name='iPoint'>加算値</param>
	/// <returns>加減算結果</returns>
	public int AddTransformPoint(int iPoint)
	{
		int lBefore = GetCurrentTransformPoint();
		SetCurrentTransformPoint(lBefore + iPoint);
		// Returns the amount actually added after clamping; for example, 8 of 10 points plus 5
		// returns 2.
		return GetCurrentTransformPoint() - lBefore;
	}
	
	/// <summary>
	/// 変身ポイントの現在の割合を取得する.
	/// </summary>
	/// <returns>割合</returns>
	public float GetTransformPointRate()
	{
		return (float)mCurrentTransformPoint/TransformPoint;
	}
	
	/// <summary>
	/// 現在の変身状態を取得
	/// </summary>
	/// <returns>現在の変身状態</returns>
	public string GetTransformState()
	{
		return GetCurrentTransformationSeconds() > 0 ? Players.TRANSFORM_STATE_AFTER : Players.TRANSFORM_STATE_BEFORE;
	}
	
	/// <summary>
	/// 元素ランク情報
	/// </summary>
	[Serializable]
	public class ElementRankSet
	{
		public ELEMENT_RANK Rank; // ランク
		public int UnlockPoints; // 解放条件(しきい値)
	}
	
	/// <summary>
	/// 出現率情報
	/// </summary>
	[Serializable]
	public class AppearanceSet
	{
		public int EnemyID = 999;
		public int AppearanceRate = 1;
	}
	
	/// <summary>
	/// 次のランクのElementRankSetを返却する.
	/// </summary>
	/// <returns>ElementRankSet.</returns>
	public ElementRankSet GetNextElementRankSet()
	{
		int lCurrentRankIndex = (int)CurrentElementRank;
		// At the last row or beyond, the final row is returned instead.
		if(lCurrentRankIndex < (RankUpTable.Length - 1))
		{
			return RankUpTable[lCurrentRankIndex];
		}
		// 最大の場合最大値のテーブルデータを取る
		return RankUpTable[RankUpTable.Length - 1];
	}
	
	/// <summary>
	/// 現在のランクのElementRankSetを返却する.
	/// </summary>
	/// <returns>ElementRankSet.</returns>
	public ElementRankSet GetCurrentElementRankSet()
	{
		for(int i = 0; i < RankUpTable.Length; i++)
		{
			if(RankUpTable[i].Rank == CurrentElementRank)
			{
				return RankUpTable[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// ランクから元素ランクテーブルを取得する.
	/// </summary>
	/// <param name="iRank">ランク</param>
	public ElementRankSet GetElementRankSet(ELEMENT_RANK iRank)
	{
		for(int i = 0; i < RankUpTable.Length; i++)
		{
			if(RankUpTable[i].Rank == iRank)
			{
				return RankUpTable[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// 変身時間を設定する.
	/// </summary>
	/// <param name='iTime'>時刻</param>
	public void SetTransformationTime(DateTime iTime)
	{
		mTransformationTime = iTime;
	}
	
	/// <summary>
	/// 変身時間を取得する.
	/// </summary>
	/// <returns>時刻</returns>
	public DateTime GetTransformationTime()
	{
		return mTransformationTime;
	}
	
	/// <summary>
	/// 現在の変身時間を秒数で取得する.
	/// </summary>
	/// <returns>秒数</returns>
	public float GetCurrentTransformationSeconds()
	{
		// mTransformationTime is an end time; the result is negative once it has passed.
		return (float)(mTransformationTime - DateTime.Now).TotalSeconds;
	}
	
	/// <summary>
	/// 変身時間の現在の割合を取得する.
	/// </summary>
	/// <returns>割合</returns>
	public float GetTransformationTimeRate()
	{
		// The result is below zero after the end time and, like the count above, is not clamped.
		return GetCurrentTransformationSeconds()/TranformationSeconds;
	}
}
