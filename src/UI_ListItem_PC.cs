/*
 * Holds the inspector-linked widgets for one hero list row, plus two index properties that any
 * caller can set and read. It has no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// 主人公リストItemクラス
/// </summary>
public class UI_ListItem_PC : MonoBehaviour {
	public Transform Icon;
	public UI_ElementIcon ElementIcon;
	public SpriteText Name;
	public SpriteText No;
	public SpriteText Rank;
	public UIButton NewIcon;
	public SpriteText UnlockPoints;
	public UIButton UnlockButton;
	public SpriteText ExpText;
	public UIButton ExpWindow;
	public UIProgressBar ExpGage;
	public UIButton[] NomalFrames;
	public UIButton ScratchFrame;
	public UIButton ScratchButton;
	
	/// <summary>
	/// 主人公INDEXプロパティ
	/// </summary>
	public int PlayerIndex {
		get;
		set;
	}
	
	/// <summary>
	/// アイテムINDEXプロパティ
	/// </summary>
	public int ItemIndex {
		get;
		set;
	}
}
