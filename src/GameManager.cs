using UnityEngine;
using System;
using System.Collections;

/// <summary> BootAppのGameObjectにアタッチする </summary>
public class GameManager : EL_Singleton<GameManager>
{
    /// <summary> ビューモードを取得する </summary>
    public bool IsViewMode { get; set; }

    /// <summary> メニューを開いているかどうかを取得する </summary>
    public bool IsOpenMenu { get; set; }

    /// <summary> メインカメラへの参照 </summary>
    private Camera mMainCamera;

    /// <summary> 新規時間 </summary>
    private DateTime mNow;


    /// <summary> クリスタルロケータ </summary>
    private Transform mCrystalLocator;

    /// <summary> センターロケータ </summary>
    private Transform mCenterLocator;

    /// <summary> シナリオコントローラー </summary>
    private ScenarioController mScenarioController;

    /// <summary> すべて解放する </summary>
    private bool mIsAllUnlock;

    /// <summary> 全てのロックを解除する </summary>
    public static void SetAllUnlock(bool iIsUnlock){
        // This throws if no instance exists, unlike IsAllUnlock, which checks for null.
        EL_Singleton<GameManager>.GetInstance().mIsAllUnlock = iIsUnlock;
    }

    public static bool IsAllUnlock()
    {
        // This returns false when no GameManager instance exists.
        return EL_Singleton<GameManager>.GetInstance() != null && EL_Singleton<GameManager>.GetInstance().mIsAllUnlock;
    }

    /// <summary> メインカメラへの参照を取得する </summary>
    public Camera GetMainCamera() { return this.mMainCamera; }

    /// <summary> クリスタルロケータを取得する </summary>
    public Transform GetCrystalLocator() { return this.mCrystalLocator; }

    /// <summary> センターロケータを取得する </summary>
    public Transform GetCenterLocator() { return this.mCenterLocator; }

    /// <summary> シナリオコントローラーを取得する </summary>
    public ScenarioController GetScenarioController() { return this.mScenarioController; }

    /// <summary> 日付を取得する </summary>
    public DateTime GetDateTimeNow() { return this.mNow; }

    /// <summary> 配下のGameObjectを消す </summary>
    public static void DestroyChild( Transform iLocator )
    {
        // 子の数
        for( int lChildIndex = 0; lChildIndex < iLocator.GetChildCount(); ++lChildIndex )
        {
            // Destroy is deferred until the end of the frame, so the child count stays stable
            // while looping by index.
            if( iLocator.GetChild( lChildIndex ) != null )
            {
                Destroy( iLocator.GetChild( lChildIndex ).gameObject );
            }
        }
    }

    /// <summary> GameObject以下のタグを変更する </summary>
    /// <param name="iGameObject"> 変更するGameObject</param>
    /// <param name="iTag"> タグ</param>
    public static void SetTagRecursively( GameObject iGameObject, string iTag ) 
    { 
        // ルートのタグを設定
        iGameObject.tag = iTag;

        // 子のすべてのオブジェクトへタグを設定
        Transform[] lChilds = iGameObject.GetComponentsInChildren<Transform>( true );
        // GetComponentsInChildren includes the root's own Transform and, with true, inactive
        // children, so the root is tagged twice.
        foreach (Transform lTrans in lChilds) 
        {
            lTrans.tag = iTag;
        }
    }
    
    /// <summary> 夜かどうか </summary>
    public bool IsNight()
    {
        // Night is the hours 0–5 and 18–23 local time, based on the time cached in the last
        // Update.
        return mNow.Hour < 6 || 18 <= mNow.Hour;
    }

    /// <summary> シナリオ中かどうかを取得する </summary>
    public bool IsScenario()
    {
        return mScenarioController.IsScenario();
    }

    #region EL_Singleton実装
    
    /// <summary> 更新する </summary>
    void Update()
    {
        // 新規時間
        mNow = System.DateTime.Now;

        // Escape is the Android back key in Unity, so this opens the quit dialog.
        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            EL_Singleton<GUIManager>.GetInstance().Main.OpenQuitDialog();
        }
    }

    /// <summary> 初期化 </summary>
    protected override void Initialize()
    {
        // 新規時間監視
        mNow = System.DateTime.Now;

        // メインカメラ情報を取得する
        GameObject lMainCameraObj = GameObject.FindGameObjectWithTag( "MainCamera" );
        // These lookups assume the tagged camera and the named objects exist; if they are absent,
        // initialisation throws.
        mMainCamera = lMainCameraObj.GetComponent<Camera>();

        // クリスタルロケータを取得する
        GameObject lLocatorObj = GameObject.Find( "CrystalLocator");
        mCrystalLocator = lLocatorObj.transform;

        // センターロケータを取得する
        lLocatorObj = GameObject.Find( "Center_Locator");
        mCenterLocator = lLocatorObj.transform;

        mIsAllUnlock = false;

        // フラグ
        IsViewMode = false;
        IsOpenMenu = false;

        // シナリオコントローラー
        GameObject lScenarioControllerObj = GameObject.Find("ScenarioController");
        mScenarioController = lScenarioControllerObj.GetComponent<ScenarioController>();
    }

    /// <summary> 開始 </summary>
    void Start()
    {
        // Start asks once for unused assets to be released after the scene loads.
        ReleaseResources_Instance();
    }
    
    /// <summary> リソースを解放する </summary>
    public static void ReleaseResources()
    {
        if( EL_Singleton<GameManager>.GetInstance() != null )
        {
            EL_Singleton<GameManager>.GetInstance().ReleaseResources_Instance();
        }
    }
    

    public void ReleaseResources_Instance()
    {
        StartCoroutine( ReleaseMemory() );
    }


    /// <summary> メモリを解放する </summary>
    IEnumerator ReleaseMemory()
    {
        // 不要なリソースを破棄
        yield return Resources.UnloadUnusedAssets();
        // ガベージコレクション
        System.GC.Collect();
    }
    #endregion
}
