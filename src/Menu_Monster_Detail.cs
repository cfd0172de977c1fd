/*
 * Shows one monster's detail page. Boot fills the text fields from
 * Enemies.EnemyParams[EnemyIndex], clears the NEW flag and spawns a viewer copy of the monster
 * under MonsterLocator; for SUPERRARE monsters it also places a portrait button under IconLocator.
 * Touch rotation is turned on only after booting finishes and is stopped in Terminate. The spawned
 * monster stays until OnTerminateFinish destroys it and tells the resume menu to refresh its list.
 * EnemyIndex must be set before Boot is called.
 */
using UnityEngine;

/// <summary>
///  モンスター図鑑の詳細画面
/// </summary>
public class Menu_Monster_Detail : EZGUI_Menu {
    private const string PREFIX_BUTTON_MONSTER_ICON = "SRareUI_"; // モンスターアイコンの名前になっているプレフィックス
    private const string PATH_MONSTER_UI_PREFIX = "Objects/MonsterUIs/SRareUI_{0:000}";

    public Transform IconLocator; // 強化モンスターの場合の立ち絵のルート
    public Transform MonsterLocator; // エネミールート
    public SpriteText No; // 画面左上に表示するバグの番号
    public SpriteText Name; // モンスター名
    public SpriteText Exp; // 経験値
    public SpriteText LabelExp; // 経験値ラベル。:が入ってる都合で分けている
    public SpriteText Point; // 交換ポイント
    public SpriteText LabelPoint; // 交換ポイントラベル。:が入ってる都合で分けている
    public SpriteText Count; // 倒した匹数
    public SpriteText LabelCount; // 倒した匹数ラベル。:が入ってる都合で分けている
    public SpriteText Explanatory; // 説明
    public UIButton[] RankIcons; // レアランクアイコン
    public SpriteText LabelRank; // レアランクの文字
    public EL_FlickRotation FlickRotation; // さわるとくるくる回る君

    /// <summary>
    /// Created in Boot and destroyed in OnTerminateFinish, so each boot spawns a new instance.
    /// </summary>
    private GameObject mMonster; // 手動で生成したモンスター

    /// <summary>
    /// モンスターの番号
    /// </summary>
    public int EnemyIndex { get; set; }

    /// <summary>
    /// 立ち上げ
    /// </summary>
    /// <param name="iResumeObject">復帰時に通知するオブジェクト</param>
    public override void Boot(GameObject iResumeObject)
    {
        // Clears any rotation left by an earlier flick so the model starts unrotated.
        FlickRotation.transform.localRotation = Quaternion.identity;

        Enemy enemyData = Enemies.EnemyParams[EnemyIndex];
        // EnemyIndex counts from zero and is shown plus one, so index 0 appears as "No.001".
        No.Text = string.Format("No.{0:000}", EnemyIndex + 1);
        Name.Text = enemyData.Name;
        Point.Text = string.Format(":{0}", enemyData.Exp);
        Exp.Text = string.Format(":{0}", enemyData.Exp);
        Count.Text = string.Format(":{0}", enemyData.GetCount());
        Explanatory.Text = enemyData.Description;
        LabelPoint.Text = GameStrings.GetString("Text_TransformPoint");
        LabelExp.Text = GameStrings.GetString("Text_Exp");
        LabelCount.Text = GameStrings.GetString("Text_MonsterCount");
        LabelRank.Text = GameStrings.GetString("Text_Rare");

        // 見たのでNEW解除
        enemyData.SetNew(false);

        // ランクアイコン表示
        for (int i = 0; i < RankIcons.Length; ++i)
        {
            int rank = (int)enemyData.Type;
            UIButton.CONTROL_STATE state = (i <= rank) ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.DISABLED;
            RankIcons[i].SetControlState(state);
        }

        mMonster = Enemies.Generate(enemyData.ID, false);
        mMonster.GetComponent<EnemyController>().ChangeFSMState(EnemyState.VIEWER);

        // 親子関係を結んで描画可能にする
        Vector3 scale = mMonster.transform.localScale;
        // Assigning parent keeps the world scale and changes localScale, so the scale captured
        // before reparenting is written back afterwards.
        mMonster.transform.parent = MonsterLocator;
        mMonster.transform.localPosition = Vector3.zero;
        // チャージ量が表示されてしまうので数値指定回転じゃなくて生成直後のをそのまま使う
        mMonster.transform.localRotation = Quaternion.identity;
        mMonster.transform.localScale = scale;

        // ダメージ計算しない様にタグHACK
        Transform[] children = mMonster.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren includes the root transform, so the whole hierarchy, root
        // included, is retagged.
        for (int i = 0; i < children.Length; ++i)
        {
            children[i].tag = "Enemy_View";
        }

        if (enemyData.Type == ENEMY_TYPE.SUPERRARE)
        {

            // The ID is padded to three digits, so ID 7 loads "Objects/MonsterUIs/SRareUI_007"; if
            // nothing loads, IconLocator keeps whatever it already held.
            string path = string.Format(PATH_MONSTER_UI_PREFIX, enemyData.ID);
            Transform resource = (Transform)Resources.Load(path, typeof(Transform));

            if (resource != null)
            {
                // Removes portraits left from a previous boot before the new one is added.
                if (IconLocator.GetChildCount() != 0)
                {
                    GameManager.DestroyChild(IconLocator);
                }

                Transform icon = (Transform)Instantiate(resource);
                EZGUI_Button button = icon.GetComponent<EZGUI_Button>();

                Vector3 scaleIcon = icon.localScale;
                // Named with the same padded ID as the resource path.
                icon.name = PREFIX_BUTTON_MONSTER_ICON + string.Format("{0:000}", enemyData.ID);
                icon.parent = IconLocator;
                icon.localPosition = Vector3.zero;
                icon.localRotation = Quaternion.identity;
                icon.localScale = scaleIcon;
                resource = null;
                button.SetUp();
            }
        }
        else
        {
            // Monsters that are not SUPERRARE show no portrait, so any portrait left from an
            // earlier boot is removed.
            if (IconLocator.GetChildCount() != 0)
            {
                GameManager.DestroyChild(IconLocator);
            }
        }

        // 中心位置をズラす
        MonsterLocator.localPosition = -enemyData.CenterOffset;

        // base.Boot is called last, after the texts, model and portrait are all in place.
        base.Boot(iResumeObject);
    }

    // boot後はくるくるできる
    protected override void OnBootFinish()
    {
        FlickRotation.enabled = true;
        base.OnBootFinish();
    }

    /// <summary>
    /// ボタン押されたとき
    /// </summary>
    public override void OnButtonPressed(EZGUI_Button iButton)
    {
        // ダイアログ
        if (GUIManager.IsOpenDialog())
        {
            return;
        }

        // シナリオ再生中
        if (EL_Singleton<GameManager>.GetInstance().IsScenario())
        {
            return;
        }

        // 一発目こっちに来る
        base.OnButtonPressed(iButton);
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public override void Terminate()
    {
        // くるくるを止めてついでに返す
        FlickRotation.Stop();
        // Disabled after stopping so the component no longer updates while the menu closes;
        // OnBootFinish enables it again on the next boot.
        FlickRotation.enabled = false;
        base.Terminate();
    }

    // 終了後
    protected override void OnTerminateFinish()
    {
        // エネミー破棄
        Destroy(mMonster);
        mMonster = null;
        // Undoes the CenterOffset shift applied in Boot, so the next boot starts from zero.
        MonsterLocator.localPosition = Vector3.zero;
        // 復帰させるメニューに通知
        var ro = GetResumeObject();
        if (ro != null)
        {
            // Calls UpdateListItems on the resume object, if there is one, so the list can redraw
            // with the NEW mark cleared; DontRequireReceiver avoids an error when the object has
            // no such method.
            ro.SendMessage("UpdateListItems", SendMessageOptions.DontRequireReceiver);
        }

        base.OnTerminateFinish();
    }
}
