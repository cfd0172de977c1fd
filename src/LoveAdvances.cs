/*
 * A UI button that starts hidden and appears DelaySeconds after SetLoveAdvances (player) or
 * SetLoveAdvancesEnemy (enemy) is called. When pressed, it opens the player detail menu or the
 * monster menu for its target. mEnemyIndex at -1 selects player mode. Both Update and the press
 * handler destroy the parent object: the press handler after opening the menu, and Update when the
 * target's menu is already open.
 */
using UnityEngine;

/// <summary> 遅れて表示され、詳細メニューを開く愛情ボタン </summary>
public class LoveAdvances : MonoBehaviour
{
    #region インスペクタに表示
    /// <summary> 出現までの時間 </summary>
    public float            DelaySeconds;
    #endregion

    private float            mSeconds;
    private bool             mIsDelay;

    /// <summary>
    /// -1 until SetLoveAdvances assigns a player; while mEnemyIndex is also -1, Update does
    /// nothing.
    /// </summary>
    private int              mPlayerID;
    
    /// <summary>
    /// An index into Enemies.EnemyParams, not an enemy ID; -1 selects player mode.
    /// </summary>
    private int              mEnemyIndex;

    private UIButton          mButton;

    private PlayerParty.PositionID mPartyPosition;

    private Menu_PC_Detail         mMenu_PC_Detail;

    private Menu_Monster_SRare     mMenu_Monster_SRare;

    /// <summary>プレイヤーIDを返します。エラー時は-1を返します </summary>
    public int GetPlayerID()
    {
        return mPlayerID;
    }

    /// <summary>ポジション情報を取得します。エラー時はNONEを返します </summary>
    public PlayerParty.PositionID GetPartyPosition()
    {   
        return mPartyPosition;
    }

    #region MonoBehaviour継承

    /// <summary>初期化します </summary>
    private void Awake()
    {
        mPlayerID = -1;
        mPartyPosition = PlayerParty.PositionID.NONE;
        mIsDelay = false;
        mEnemyIndex = -1;
    }

    /// <summary>初期化します </summary>
    private void Start () 
    {
        mButton = GetComponent<UIButton>();

        // The button calls LoveAdvancesOnPressed by method name, so renaming that method breaks
        // the wiring.
        mButton.scriptWithMethodToInvoke = this;
        mButton.methodToInvoke = "LoveAdvancesOnPressed";
        
        // The button stays hidden until the delay started by one of the Set methods has elapsed in
        // Update.
        mButton.Hide(true);
    }

    /// <summary> 更新する </summary>
    private void Update()
    {
        if( GetPlayerID() == -1 && mEnemyIndex == -1 )
        {
            return;
        }

        // ディレイしていたら時間を足す
        if( mIsDelay )
        {
            mSeconds += Time.deltaTime;
        }

        // 時間たったら表示
        if( mIsDelay && mSeconds >= DelaySeconds )
        {
            // Shown once mSeconds reaches DelaySeconds, for example after about 90 frames for a
            // 1.5 second delay at 60 fps; clearing mIsDelay makes this run only once.
            mButton.Hide(false);
            mIsDelay = false;
        }

        // 隠れていたら
        if( mButton.IsHidden() )
        {
            return;
        }

        // In player mode, the detail menu reference comes from SetLoveAdvances and must have been
        // set before this point.
        if( mEnemyIndex == -1 )
        {
            // 対象プレイヤーのPCメニュー表示中なら消える
            if( mMenu_PC_Detail.IsBoot() && mMenu_PC_Detail.TargetPlayer.ID == mPlayerID )
            {
                // The whole parent object is destroyed once the target's own menu is already open.
                Destroy( transform.parent.gameObject );
            }
        }
        else
        {
            // 対象モンスターのメニュー表示中なら消える
            if( mMenu_Monster_SRare.IsBoot() && mMenu_Monster_SRare.EnemyIndex == mEnemyIndex )
            {
                Destroy( transform.parent.gameObject );
            }
            
        }
    }

    /// <summary>押されたときの処理を行います</summary>
    public void LoveAdvancesOnPressed()
    {
        // Presses during the tutorial are ignored, and the button stays.
        if( EL_Singleton<Tutorial>.GetInstance().IsBoot )
        {
            return;
        }
        if( mEnemyIndex == -1 )
        {
            mMenu_PC_Detail.TargetPlayer = Players.GetPlayer( mPlayerID );
            EL_Singleton<GUIManager>.GetInstance().Main.BootMenu( "Menu_PC_Detail" );
        }
        else
        {
            mMenu_Monster_SRare.EnemyIndex = mEnemyIndex;
            EL_Singleton<GUIManager>.GetInstance().Main.BootMenu( "Menu_Monster_SRare" );
        }

        // 愛情ボタンを消す
        Destroy( transform.parent.gameObject );
    }
    #endregion

    /// <summary> パーティ情報を更新します</summary>
    public void ChangePosition( PlayerParty.PositionID iPartyPosition )
    {
       mPartyPosition = iPartyPosition;
    }

    /// <summary> 愛情ボタン表示情報を更新する（ エネミー ）</summary>
    public void SetLoveAdvancesEnemy( int iEnemyID )
    {
        Enemy[] lEnemyArray = Enemies.EnemyParams;
        // A linear search for the enemy ID that stops at the first match; running off the end
        // leaves mEnemyIndex equal to the array length.
        mEnemyIndex = 0;
        while( mEnemyIndex < lEnemyArray.Length )
        {
            if( lEnemyArray[ mEnemyIndex ].ID == iEnemyID )
            {
                break;
            }
            mEnemyIndex ++;
        }

        // 見つからなかったら -1 入れる
        if( mEnemyIndex == lEnemyArray.Length )
        {
            mEnemyIndex = -1;
            return;
        }

        // Each call restarts the delay from zero.
        mIsDelay = true;
        mSeconds = 0f;

        Menu_Main lMain = EL_Singleton<GUIManager>.GetInstance().Main;
        mMenu_Monster_SRare = lMain.GetMenu( "Menu_Monster_SRare" ).GetComponent<Menu_Monster_SRare>();
    }

    /// <summary> 愛情ボタン表示情報を更新する（ プレイヤー ）</summary>
    public void SetLoveAdvances( PlayerParty.PositionID iPartyPosition, int iPlayerID )
    {
        mPlayerID =  iPlayerID;
        mPartyPosition =  iPartyPosition;

        mIsDelay = true;
        mSeconds = 0f;

        Menu_Main lMain = EL_Singleton<GUIManager>.GetInstance().Main;
        mMenu_PC_Detail = lMain.GetMenu( "Menu_PC_Detail" ).GetComponent<Menu_PC_Detail>();
    }
}
