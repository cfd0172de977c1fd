/*
 * Shows a RenderSize window onto a sprite by resizing and offsetting the button quad and cropping
 * its UVs to the part visible at a given top-left scroll position. Setup measures the image once
 * the button has started, and SetPosition does nothing until Setup has finished.
 */
using UnityEngine;

/// <summary>
/// スクロールする画像
/// </summary>
[RequireComponent(typeof(UIButton))]
public class EZGUI_ScrollImage : MonoBehaviour {
	////////////////////////////////
	// メンバ
	////////////////////////////////
	// 表示領域
	public Vector2 RenderSize;

	// 設定完了済か
	private bool mIsSetup = false;
	// UIボタン
	private UIButton mButton;
	// 画像サイズ
	private Vector2 mImageSize;
	// 画像範囲
	private Rect mImageUVs;


	////////////////////////////////
	// メンバ関数
	////////////////////////////////

	/// <summary>
	/// 設定
	/// </summary>
	public void Setup()
	{
		// 設定済みの場合は飛ばす
		if (mIsSetup)
		{
			return;
		}
		mButton = GetComponent<UIButton>();
		mButton.controlIsEnabled = false;
		
		// 頂点座標を取得
		if( !mButton.Started ) {
			// Before the button starts, Setup returns without marking itself done, so a later call
			// retries.
			return;
		}
		Vector3[] vertices = mButton.GetVertices();
		mImageSize.x = vertices[2].x - vertices[0].x;
		mImageSize.y = vertices[0].y - vertices[1].y;

		// UV座標を取得
		mImageUVs = mButton.GetUVs();
		
		// 位置を初期値に設定
		SetPosition(Vector2.zero);
		
		mIsSetup = true;
	}

	/// <summary>
	/// 画像のサイズを取得
	/// </summary>
	/// <returns>画像のサイズ</returns>
	public Vector2 GetImageSize()
	{
		return mImageSize;
	}

	/// <summary>
	/// 位置を設定
	/// </summary>
	/// <param name="iPosition">位置(左上の座標)</param>
	public void SetPosition(Vector2 iPosition)
	{
		if (mIsSetup == false) {
			return;
		}
		// 座標位置を計算
		Vector2 fromPosition = iPosition;
		// The position may move the image fully out of view in either direction.
		fromPosition.x = Mathf.Clamp(fromPosition.x, -RenderSize.x, mImageSize.x);
		fromPosition.y = Mathf.Clamp(fromPosition.y, -RenderSize.y, mImageSize.y);
				
		// 描画サイズを計算
		Vector2 renderSize = mImageSize - fromPosition;
		if (fromPosition.x < 0) {
			// A negative offset leaves a gap, e.g. window 100 and x −30 with a wide image give
			// visible width 70.
			renderSize.x = RenderSize.x + fromPosition.x;
		}
		if (fromPosition.y < 0) {
			renderSize.y = RenderSize.y + fromPosition.y;
		}
		renderSize.x = Mathf.Clamp(renderSize.x, 0, RenderSize.x);
		renderSize.y = Mathf.Clamp(renderSize.y, 0, RenderSize.y);
				
		// 基準の座標位置を計算
		Vector2 centerPosition = (RenderSize - renderSize) * 0.5f;
		if (fromPosition.x > 0) {
			// In that example the quad offset is +15, leaving the 30-unit gap on the left; y is
			// flipped on the opposite condition, when its offset is negative.
			centerPosition.x *= -1.0f;
		}
		if (fromPosition.y < 0) {
			centerPosition.y *= -1.0f;
		}
				
		// 描画サイズを調整
		if (renderSize.x > mImageSize.x) {
			// An image smaller than the window shrinks the quad to the image and shifts it by half
			// the excess.
			centerPosition.x += (renderSize.x - mImageSize.x) * 0.5f;
			renderSize.x = mImageSize.x;
		}
		if (renderSize.y > mImageSize.y) {
			centerPosition.y += (renderSize.y - mImageSize.y) * 0.5f;
			renderSize.y = mImageSize.y;
		}
				
		// 設定する
		mButton.SetOffset(centerPosition);
		mButton.SetSize(renderSize.x, renderSize.y);
		
				
		// UV座標を計算
		fromPosition.x = Mathf.Max(fromPosition.x, 0.0f);
				
		// 元のUV座標をコピー
		Rect uvs = mImageUVs;
		// ずらすぶん減らす
		uvs.width  = mImageUVs.width * (renderSize.x / mImageSize.x);
		uvs.height = mImageUVs.height * (renderSize.y / mImageSize.y);
		// 座標設定
		uvs.x = fromPosition.x / mImageSize.x;
		// UV y counts from the bottom: image height 200, window 100 and y 50 give (200−150)/200 =
		// 0.25, then mapped into the original UV rect.
		uvs.y = (mImageSize.y - (fromPosition.y + RenderSize.y)) / mImageSize.y;
		uvs.x = Mathf.Min(mImageUVs.x + mImageUVs.width  * uvs.x, mImageUVs.x + mImageUVs.width);
		uvs.y = Mathf.Max(mImageUVs.y + mImageUVs.height * uvs.y, mImageUVs.y);

		// 設定
		mButton.SetUVs(uvs);
		mButton.UpdateUVs();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
    {
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		Setup();
		// The collider is turned off so the image takes no touches.
		GetComponent<BoxCollider>().enabled = false;
	}
}
