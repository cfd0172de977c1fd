/*
 * Keeps the upper and lower background models in step with the GameManager's day or night flag.
 * Start builds both once, and Update rebuilds them only when the flag differs from the cached
 * mIsNight. Change loads each prefab from Resources using a path from GeneratePath, clears the
 * matching locator and attaches the new instance. It then unloads unused assets and forces a
 * garbage collection.
 */
using UnityEngine;

public class BackGroundChanger : MonoBehaviour {
	//継続使用定数
	private const string BG_DAY		= "Day";				//Resourcesから読み込む昼背景の接尾辞
	private const string BG_NIGHT	= "Night";			//Resourcesから読み込む夜背景の接尾辞
	
	private const string PATH_BG_UPPER_PREFIX		= "Objects/BG/BackGround_Upper_";				//このゲームのobj読み込みパス
	private const string PATH_BG_LOWER_PREFIX		= "Objects/BG/BackGround_Lower_";
	
	//生成したボードの親
	public Transform BG_Locator_Upper;
	public Transform BG_Locator_Lower;
	
	private bool mIsNight;												//夜のフラグ
	
	//----------------------------------
	//初期化
	
	// Use this for initialization
	void Start () {
		mIsNight = EL_Singleton<GameManager>.GetInstance().IsNight();
		
		//生成
		Change();
	}
	
	// Update is called once per frame
	void Update () {
		//----------------------
		//昼夜の切り替え
		if(mIsNight != EL_Singleton<GameManager>.GetInstance().IsNight() ){			
			mIsNight = EL_Singleton<GameManager>.GetInstance().IsNight();

			//切り替え
			Change();			
		}
	}
	
	private void Change(){
		//-----------------------------
		//古い背景を破棄して、新しく生成する
					string path;					//パス変数
					Transform original;	//参照変数
					Transform go;					//インスタンス変数
		Vector3 scale;	//座標移動用			
		
	
		path = GeneratePath(PATH_BG_UPPER_PREFIX);		//パス生成
		original = (Transform)Resources.Load( path, typeof(Transform) );
		go = Instantiate(original) as Transform;
		
		// The instance's local scale is saved before parenting and restored afterwards, because
		// attaching it to the locator can change its local scale.
		scale = go.localScale;										//大きさを保存
		// The locator is cleared before the new instance is attached, so the new instance is not
		// among the children handed to DestroyChild.
		GameManager.DestroyChild( BG_Locator_Upper );			//古いのを破棄
		go.parent = BG_Locator_Upper;								//親の付与
		go.localPosition = Vector3.zero;						//オリジンの位置をゲームのオリジンへ合わせる
		go.localRotation = Quaternion.identity;					//向きのリセット
		go.localScale = scale;												//大きさの復帰
	
		//下初期化
		original = null;
		scale  = Vector3.zero;
		path = "";

		
		path = GeneratePath(PATH_BG_LOWER_PREFIX);		//パス生成
		original = (Transform)Resources.Load( path, typeof(Transform) );
		go = Instantiate(original) as Transform;
		
		scale = go.localScale;										//大きさを保存
		GameManager.DestroyChild( BG_Locator_Lower );			//古いのを破棄
		go.parent = BG_Locator_Lower;								//親の付与
		go.localPosition = Vector3.zero;						//オリジンの位置をゲームのオリジンへ合わせる
		go.localRotation = Quaternion.identity;					//向きのリセット
		go.localScale = scale;												//大きさの復帰

		//メモリ解放
		original = null;
		scale  = Vector3.zero;
		path = "";
		
		//メモリ開放
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}
	
	//パス生成
	private string GeneratePath(string iPrefix){
		//夜フラグセット
		return iPrefix + ( (mIsNight)?BG_NIGHT : BG_DAY);
	}
	
	
}
