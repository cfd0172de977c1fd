using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// コンテナ設定
/// </summary>
public class Magics : EL_XMLImportSingleton<Magics> {
	/// <summary>
	/// Formats the ID as three digits, so ID 7 loads "Objects/Magics/Magic_007".
	/// </summary>
	private const string MAGIC_RESOURCE_PATH_FORMAT = "Objects/Magics/Magic_{0:000}";
	
	/// <summary>
	/// 魔法リスト
	/// </summary>
	public Magic[] MagicList;

	/// <summary>
	/// 現在選択されている魔法
	/// </summary>
	public static int CurrentID {get; private set;}
	
	/// <summary>
	/// 魔法一覧
	/// </summary>
	public static Magic[] MagicParams { get; private set; }
	
	/// <summary>
	/// 魔法Mapping
	/// </summary>
	private static Dictionary<int, Magic> sMagicMap = null;
	
	/// <summary>
	/// 現在選択されている魔法のリソース
	/// </summary>
	private static int sCurrentMagicResourceID;
	private static Transform sCurrentMagicResource;

	/// <summary>
	/// 現在選択されている魔法を無理やり初期化!
	/// </summary>
	public static void SetDefaultID() {
		// Requires at least one entry in MagicParams; an empty list throws here.
		SetCurrentID(MagicParams[0].ID);
	}

	/// <summary>
	/// 現在選択されている魔法をセット!
	/// </summary>
	/// <param name='iID'>
	/// IDentification number.
	/// </param>
	public static void SetCurrentID(int iID) {
		// Zero is the "none" value Initialize sets, so it is ignored and the current selection
		// stays.
		if (iID == 0) {
			return;
		}
		
		CurrentID = iID;
		// Throws if the ID is not in the map, since GetMagic returns null for unknown IDs.
		GetMagic (CurrentID).SetNew (false);
	}
	
	/// <summary>
	/// 現在選択されている魔法をセット!
	/// </summary>
	/// <param name='iElement'>
	/// 魔法種別
	/// </param>
	/// <param name='iRank'>
	/// 魔法ランク
	/// </param>
	public static void SetCurrentID(ELEMENT_TYPE iElement, ELEMENT_RANK iRank) {

		// The loop does not break, so when several entries match, the last one wins; it also does
		// not clear the "new" flag, unlike SetCurrentID(int).
		for (int i=0; i<MagicParams.Length; ++i) {
			if (MagicParams[i].Element == iElement && MagicParams[i].ElementRank == iRank) {
				CurrentID = MagicParams[i].ID;
			}
		}
	}
	
	/// <summary>
	/// 現在選択されている魔法の内容を取得!!
	/// </summary>
	/// <returns></returns>
	public static Magic GetCurrentMagic() {
		return GetMagic(CurrentID);
	}
	
	/// <summary>
	/// 魔法一覧から指定のIDの魔法を取得!!
	/// </summary>
	/// <param name="iID">魔法ID.</param>
	/// <returns></returns>
	public static Magic GetMagic(int iID) {
		// Returns null for an unknown ID rather than throwing.
		return sMagicMap.ContainsKey(iID) ? sMagicMap[iID] : null;
	}
	
	/// <summary>
	/// 現在選択されている魔法のリソースを取得!!
	/// </summary>
	/// <returns>リソース.</returns>
	public static Transform GetMagicResource() {
		// IDが変わってたら、インスタンスを作り直す!
		if (CurrentID != sCurrentMagicResourceID) {
			// The cache is keyed by ID, so loading happens only when the selection changes.
			sCurrentMagicResource = null;
			sCurrentMagicResource = (Transform)Resources.Load(string.Format(MAGIC_RESOURCE_PATH_FORMAT, CurrentID), typeof(Transform));
			sCurrentMagicResourceID = CurrentID;
		}
		return sCurrentMagicResource;
	}
	
	/// <summary>
	/// 新しく解放した魔法アリ?
	/// </summary>
	/// <returns></returns>
	public static bool IsNewMagic() {
		// Only unlocked magics count; a locked one flagged new is ignored.
		for (int i=0; i<MagicParams.Length; ++i) {
			// 未開放は判定しない!
			if (!MagicParams[i].IsUnlocked()) {
				continue;
			}
			if (MagicParams[i].IsNew()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize() {
		// データ配列にロードしたXMLのデータを格納!
		MagicParams = MagicList;
		// Rebuilt on every Initialize, so a reload drops stale IDs.
		sMagicMap = new Dictionary<int, Magic>();
		CurrentID = 0;
		for (int i=0; i<MagicParams.Length; ++i) {
			int id = MagicParams[i].ID;
			// Invalid IDs are only logged; the entry is still added.
			if (id <= 0) {
				Debug.LogError(string.Format("Magics : ID[{0}] is invalid.", id));
			}
			// Dictionary.Add throws on a duplicate, so loading stops at the second copy after this
			// log.
			if (sMagicMap.ContainsKey(id)) {
				Debug.LogError(string.Format("Magics : Duplicate to ID[{0}].", id));
			}
			sMagicMap.Add(id, MagicParams[i]);
		}

		// Runs after the map is built, because SetCurrentID looks the ID up in the map.
		SetDefaultID();
	}
}
