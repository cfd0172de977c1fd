using UnityEngine;

/// <summary>
/// モンスターリストItemクラス
/// </summary>
public class UI_ListItem_Monster : MonoBehaviour {
	private const string PREFIX_BUTTON_MONSTER_ICON = "MonsterUI_";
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
		// mNewIcon is not cleared here; the reference reads as null once Unity has destroyed the
		// object.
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
		if (mMonsterIcon != null) {
			Destroy(mMonsterIcon.gameObject);
		}
		// ID 5 loads "Objects/MonsterUIs/MonsterUI_005"; if no such resource exists, the old icon
		// is still removed and no new one is made.
		string path = string.Format(PATH_MONSTER_UI_PREFIX, iID);
		Transform trans1 = (Transform)Resources.Load(path, typeof(Transform));
		if (trans1 != null) {
			Transform trans2 = (Transform)Instantiate(trans1);
			// Keeps the prefab's scale after reparenting under IconLocator.
			Vector3 sc = trans2.localScale;
			trans2.name = PREFIX_BUTTON_MONSTER_ICON + string.Format("{0:000}", iID);
			trans2.parent = IconLocator;
			trans2.localPosition = Vector3.zero;
			trans2.localRotation = Quaternion.identity;
			trans2.localScale = sc;
			mMonsterIcon = trans2.GetComponent<UIButton>();
			mMonsterIcon.GetComponent<EZGUI_Button>().SetUp();
			trans1 = null;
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
