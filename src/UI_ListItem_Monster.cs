/*
 * Represents one row of the monster list. Start sets up every child EZGUI_Button, and the methods
 * below swap per-monster icon and NEW-marker objects under their locators.
 */
using UnityEngine;

/// <summary>
/// モンスターリストItemクラス
/// </summary>
public class UI_ListItem_Monster : MonoBehaviour {
	private const string PREFIX_BUTTON_MONSTER_ICON = "MonsterUI_";
	/// <summary>
	/// With this format, ID 7 gives "Objects/MonsterUIs/MonsterUI_007", which is loaded through
	/// Resources in CreateMonsterIcon.
	/// </summary>
	private const string PATH_MONSTER_UI_PREFIX = "Objects/MonsterUIs/MonsterUI_{0:000}";
	public Transform IconLocator;
	public SpriteText TextNumber;
	public SpriteText TextName;
	public UIButton[] RankIcons;
	public Transform NewIconLocator;
	public Transform NewIcon;
	public UIButton BGNomal;
	public UIButton BGScratch;
	
	private UIButton mMonsterIcon;
	private Transform mNewIcon;
	
	/// <summary>
	/// モンスターINDEXプロパティ
	/// </summary>
	public int EnemyIndex {
		get;
		set;
	}

	// Use this for initialization
	void Start() {
		EZGUI_Button[] ebtns = GetComponentsInChildren<EZGUI_Button>();
		foreach (EZGUI_Button ebtn in ebtns) {
			ebtn.SetUp();
		}
	}
	
	/// <summary>
	/// NEWアイコン作成
	/// </summary>
	public void CreateNewIcon() {
		RemoveNewIcon();
		Transform tTrans = (Transform)Instantiate(NewIcon);
		tTrans.parent = NewIconLocator;
		tTrans.localPosition = Vector3.zero;
		tTrans.localRotation = Quaternion.identity;
		mNewIcon = tTrans;
	}
	
	/// <summary>
	/// NEWアイコン削除
	/// </summary>
	public void RemoveNewIcon() {
		// The field is not cleared, but a destroyed object tests as null in Unity, so a second
		// call returns early here.
		if (mNewIcon == null) {
			return;
		}
		Destroy(mNewIcon.gameObject);
	}
	
	/// <summary>
	/// モンスターアイコン作成
	/// </summary>
	/// <param name="iID">モンスターID</param>
	public void CreateMonsterIcon(int iID) {
		// The old icon is destroyed before loading. If the prefab is missing, the row is left
		// without an icon.
		if (mMonsterIcon != null) {
			Destroy(mMonsterIcon.gameObject);
		}
		string path = string.Format(PATH_MONSTER_UI_PREFIX, iID);
		Transform prefab = (Transform)Resources.Load(path, typeof(Transform));
		if (prefab != null) {
			Transform icon = (Transform)Instantiate(prefab);
			// The prefab's scale is saved before reparenting and restored afterwards, so the icon
			// keeps its own size under the locator.
			Vector3 scale = icon.localScale;
			icon.name = PREFIX_BUTTON_MONSTER_ICON + string.Format("{0:000}", iID);
			icon.parent = IconLocator;
			icon.localPosition = Vector3.zero;
			icon.localRotation = Quaternion.identity;
			icon.localScale = scale;
			mMonsterIcon = icon.GetComponent<UIButton>();
			// An icon created after Start missed that setup pass, so it is set up here.
			mMonsterIcon.GetComponent<EZGUI_Button>().SetUp();
			prefab = null;
		}
	}
	
	/// <summary>
	/// モンスターアイコン色変更
	/// </summary>
	/// <param name="iColor">色</param>
	public void SetColorMonsterIcon(Color iColor) {
		if (mMonsterIcon != null) {
			mMonsterIcon.SetColor(iColor);
		}
	}
}
