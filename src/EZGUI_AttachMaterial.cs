using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マテリアル添付制御
/// </summary>
public class EZGUI_AttachMaterial : MonoBehaviour
{
	////////////////////////////////
    // メンバ
    ////////////////////////////////
	// パス
	public string Path;
	// マテリアル管理
	private static Dictionary<string, MaterialInfo> sMaterialInfoMap = null;


	////////////////////////////////
    // メンバ関数
    ////////////////////////////////

	/// <summary>
	/// 添付(読み込み)
	/// </summary>
	public void Attach()
	{
		// 情報
		MaterialInfo info = GetInfo(Path);
		// 空ならロード
		if (info.mMaterial == null) {
			// Loads only when the cache is empty, so every renderer on the same path shares one
			// Material instance.
			info.mMaterial = Resources.Load(Path) as Material;
		}
		GetComponent<Renderer>().sharedMaterial = info.mMaterial;
		// 参照数を加算
		++info.mReferenceCount;
	}

	/// <summary>
	/// 削除(開放)
	/// </summary>
	public void Detach()
	{
		// 情報
		MaterialInfo info = GetInfo(Path);
		// Every Detach lowers the count, even one with no matching Attach; the count is clamped at
		// zero.
		GetComponent<Renderer>().sharedMaterial = null;
		// 参照数を減算
		--info.mReferenceCount;
		// 参照数がなくなったか
		if (info.mReferenceCount <= 0) {
			// 読み込みマテリアルを開放
			info.mReferenceCount = 0;
			// This only drops the cached reference; the next Attach loads the material again.
			info.mMaterial = null;
		}
	}

	/// <summary>
	/// マテリアル情報取得
	/// </summary>
	/// <param name="iPath">パス</param>
	private static MaterialInfo GetInfo(string iPath)
	{
		// 空
		if (sMaterialInfoMap == null) {
			sMaterialInfoMap = new Dictionary<string, MaterialInfo>();
		}
		// 存在しないのなら
		if (!sMaterialInfoMap.ContainsKey(iPath)) {
			// 生成
			MaterialInfo info = new MaterialInfo();
			info.mReferenceCount = 0;
			info.mMaterial = null;
			// Entries are created on first use and never removed, so paths stay in the map with a
			// count of zero.
			sMaterialInfoMap.Add(iPath, info);
		}
		return sMaterialInfoMap[iPath];
	}


	////////////////////////////////
    // メンバクラス
    ////////////////////////////////
	/// <summary>
	/// マテリアル情報
	/// </summary>
	private class MaterialInfo
	{
		// 参照数(何回読み込まれたか)
		public int mReferenceCount;
		// マテリアル
		public Material mMaterial;
	}
}
