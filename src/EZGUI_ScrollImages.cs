using UnityEngine;

/// <summary>
/// スクロールする画像群
/// </summary>
[RequireComponent(typeof(EL_FlickScroll))]
[RequireComponent(typeof(UIButton))]
public class EZGUI_ScrollImages : MonoBehaviour {
	////////////////////////////////
	// メンバ
	////////////////////////////////
	// 表示領域
	public Vector2 RenderSize;
	// 画像管理数
	public int MaxImageCount;
	// 戻る量
	public float BackSpeed;
	
	// スクロールコントローラ
	private EL_FlickScroll mFlickScroll;
	// ボタン
	private UIButton mUIButton;
	// 画像
	private EZGUI_ScrollImage[] mImages;
	// 画像数
	private int mImageCount = 0;
	// 全体のサイズ
	private Vector2 mTotalSize;
	// 位置
	private Vector2 mPosition;
	// An image whose button had not started yet measured zero when Setup ran.
	private bool mIsWaitingImage;

	
	////////////////////////////////
	// メンバ関数
	////////////////////////////////
	
	/// <summary>
	/// 設定
	/// </summary>
	public void Setup()
	{
		// 初期化
		mImageCount = 0;
		mTotalSize = Vector2.zero;
		// 子オブジェクトからスクロール画像を操作
		foreach (Transform child in transform) {
			// スクロール画像を取得
			EZGUI_ScrollImage image = child.GetComponent<EZGUI_ScrollImage>();
			// スクロール画像がないオブジェクトは飛ばす
			if (image == null) {
				continue;
			}

			// Children must be named by their index ("0", "1", ...); an index at or above
			// MaxImageCount throws an error.
			int index;
			// 数値に解析出来ないオブジェクトは飛ばす
			if (int.TryParse(image.name, out index) == false) {
				continue;
			}

			// ウィンドウサイズを設定
			image.RenderSize = RenderSize;
			// 設定
			image.Setup();
			if (!image.GetComponent<UIButton>().Started) {
				mIsWaitingImage = true;
			}

			// サイズを取得
			Vector2 imageSize = image.GetImageSize();
			// 幅の大きさ+をXの大きさに
			if (imageSize.x > mTotalSize.x) {
				mTotalSize.x = imageSize.x;
			}
			// 高さの大きさをＹの大きさに。個数の分だけ縦に伸びるイメージ
			mTotalSize.y += imageSize.y;
			// スクロール画像を登録
			mImages[index] = image;
			// SetPosition reads mImages[0..count-1], so the indices must be continuous from 0 with
			// no gaps.
			mImageCount++;
		}
		// 位置設定
		SetPosition(Vector2.zero);
	}

	/// <summary>
	/// 全体のサイズを取得
	/// </summary>
	/// <returns>全体のサイズ</returns>
	public Vector2 GetTotalSize()
	{
		return mTotalSize;
	}

	/// <summary>
	/// 位置を設定
	/// </summary>
	/// <param name="iPosition">位置(左上の座標)</param>
	public void SetPosition(Vector2 iPosition)
	{
		// 座標位置を格納しておく
		mPosition = iPosition;

		// Xは制限をかける
		mPosition.x = Mathf.Clamp(mPosition.x, -RenderSize.x, mTotalSize.x);
		// Yも制限をかける
		mPosition.y = Mathf.Clamp(mPosition.y, -RenderSize.y, mTotalSize.y);
		
		Vector2 imagePosition = mPosition;
		// 画像の位置を再設定する
		for (int i = 0; i < mImageCount; i++) {
			mImages[i].SetPosition(imagePosition);
			// Images are stacked downward in index order, each one offset by the heights of the
			// images above it.
			imagePosition.y -= mImages[i].GetImageSize().y;
		}
	}
	
	/// <summary>
	/// ボタン押下時の処理
	/// </summary>
	private void OnPressed()
	{
		mFlickScroll.Enable = true;
	}
	
	/// <summary>
	/// スクロール
	/// </summary>
	/// <param name="iVelocity">速度</param>
	private void OnScroll(float iVelocity)
	{
		// Called by name from EL_FlickScroll; this only stores the position, which Update applies.
		mPosition.y += iVelocity;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// フリックスクロール
		mFlickScroll = GetComponent<EL_FlickScroll>();
		// ボタンの取得
		mUIButton = GetComponent<UIButton>();
		// 配列を初期化
		mImages = new EZGUI_ScrollImage[MaxImageCount];
		mImageCount = 0;
		mTotalSize = Vector2.zero;
		// ウィンドウサイズを設定
		mUIButton.SetSize(RenderSize.x, RenderSize.y);
		// ボタンを押していると処理を行う
		mUIButton.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
		// ボタン押下の処理
		mUIButton.scriptWithMethodToInvoke = this;
		// Fires on press and enables flick scrolling; Update turns it off again when the touch
		// ends.
		mUIButton.methodToInvoke = "OnPressed";
		
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		// 再度セットアップ
		Setup();
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// By the first update every image has started, so they are measured once more.
		if (mIsWaitingImage) {
			Setup();
			mIsWaitingImage = false;
		}
		// 入力情報
		EL_InputManager.Touch touch = default(EL_InputManager.Touch);
		// 押されていないなら
		if (EL_InputManager.GetTouch(out touch) == false) {
			// スクロールの停止
			mFlickScroll.Enable = false;
			if (mPosition.y < 0.0f) {
				// After release, overscroll moves back a BackSpeed fraction each frame; example:
				// -40 at 0.2 goes to -32.
				mPosition.y = mPosition.y + (0.0f - mPosition.y) * BackSpeed;
			}else if (mPosition.y > mTotalSize.y - RenderSize.y) {
				mPosition.y = mPosition.y + (mTotalSize.y - RenderSize.y - mPosition.y) * BackSpeed;
			}
		}
		// 位置を付ける
		SetPosition(mPosition);
	}
}
