/*
 * Shows the detail page for a SUPERRARE monster: a standing picture or, on request, a 3D model
 * that can be rotated, plus the monster's stats and a row of scenario buttons. Each button unlocks
 * once the defeat count reaches its threshold in ScenarioUnlockCounts. Boot builds all of this
 * from Enemies.EnemyParams[EnemyIndex] and rebuilds the buttons under ScenarioButtonLocators each
 * time. OnButtonPressed switches between 2D and 3D, toggles the UI overlay, or asks whether to
 * play a scenario. It stores the chosen scenario and its index for OnFinishDialog, which plays it
 * on YES and removes its NEW icon. Ads are hidden in Boot and shown again in Terminate.
 */
using UnityEngine;

// スペシャルレアモンスターの場合の詳細情報
public class Menu_Monster_SRare : EZGUI_Menu
{
    // インスペクターからの設定項目
    [System.Serializable]
    public class Offset3D
    {
        public int ID; // モンスターのID
        public Vector3 Offset; // モンスターのオフセット
    }

    // 画面上部にるキャラ
    public CharacterImage StandingPicture;
    // モンスター情報
    public SpriteText TextNo; // モンスター番号
    public SpriteText TextName; // モンスター名
    public SpriteText TextExplanatory; // 説明
    public SpriteText TextExp; // 経験値
    public SpriteText LabelExp; // 経験値ラベル
    public SpriteText TextPoint; // ポイント
    public SpriteText LabelPoint; // ポイントラベル
    public SpriteText TextCount; // 匹数
    public SpriteText LabelCount; // 匹数ラベル
    public SpriteText TextSRareCount; // 強化モンスター情報解放までのカウント
    public UIButton FrameSRareCount; // 強化モンスター情報解放までのカウントのフレーム
    public UIButton[] RankIcons; // レアランクアイコン
    public SpriteText LabelRank; // レアランクラベル
    public UIButton Button2D; // 2Dボタン
    public UIButton Button3D; // 3Dボタン
    /// <summary>
    /// Each entry whose ID matches the shown monster adds its Offset to the model's local position,
    /// so several matching entries add up.
    /// </summary>
    public Offset3D[] Offset3Ds; // 表示する際のオフセット
    // シナリオボタン
    public Transform[] ScenarioButtons;
    // 解放ボタン
    public Transform UnlockButton;
    // シナリオボタンの窓
    public Transform[] Windows;
    // 上記２つのロケータ
    public Transform[] ScenarioButtonLocators;
    // New表示
    public Transform NewIcon;
    // モンスター配置用のルートオブジェクト
    public Transform MonsterLocator;
    // さわるとくるくる回るやろう
    public EL_FlickRotation FlickRotation;
    // テキスト説明
    public UIButton TextExplanatoryFrame;
    // UIオン・オフで操作するUI
    public SpriteRoot[] GUIOffs;
    // UIオン・オフで操作するText
    public SpriteText[] TextOffs;

    private const string BUTTON_UI_OFF = "Button_UIOff"; // UIオンオフボタン
    private const string BUTTON_2D = "Button_2D"; // 2Dボタン
    private const string BUTTON_3D = "Button_3D"; // 3Dボタン
    private const string BUTTON_SCENARIO_PREFIX = "Button_Scenario_"; // シナリオボタンプレフィックス
    /// <summary>
    /// Set when a scenario button is pressed and cleared in OnFinishDialog, whatever the answer.
    /// </summary>
    private SelectedInformation mSelectedInfo; // 選択中の情報
    private bool mIsUIOff = false; // UIをオフにするかどうか
    /// <summary>
    /// Held between the scenario press and the dialog answer, and cleared once the scenario has
    /// played.
    /// </summary>
    private Scenario mScenario; // 再生するシナリオ
    /// <summary>
    /// One slot per scenario locator; a slot stays null when that scenario shows no NEW mark.
    /// </summary>
    private GameObject[] mNewIcons; // New

    /// <summary>
    /// Defeats still needed for the next scenario; 0 when every threshold has been reached, which
    /// hides the counter.
    /// </summary>
    private int mNextScenarioCount = 0; // 次のシナリオ解放まで
    /// <summary>
    /// Created by ShowMonster3D on the first 3D press, not in Boot.
    /// </summary>
    private GameObject mMonster; // モンスター本体

    // この画面で表示しているモンスターの索引
    public int EnemyIndex { get; set; }

    /// <summary>
    /// 立ち上げ
    /// </summary>
    /// <param name="iResumeObject">復帰時に通知するオブジェクト</param>
    public override void Boot(GameObject iResumeObject)
    {
        // ここで広告非表示にしているので必ずErrorDisplay側で表示false設定する
        Native.SetAdmobVisibility(false);

        FlickRotation.transform.localRotation = Quaternion.identity;

        Enemy enemyData = Enemies.EnemyParams[EnemyIndex];

        // Allocated again on each boot to match the locator count.
        mNewIcons = new GameObject[ScenarioButtonLocators.Length];

        StandingPicture.Load(enemyData.CharacterID, false);
        TextNo.Text = string.Format("No.{0:000}", (EnemyIndex + 1));
        TextName.Text = enemyData.Name;
        TextExplanatory.Text = enemyData.Description;
        TextPoint.Text = string.Format(":{0:0}", enemyData.Exp);
        TextExp.Text = string.Format(":{0:0}", enemyData.Exp);
        TextCount.Text = string.Format(":{0:0}", enemyData.GetCount());
        // The page starts in 2D; this call only deactivates a model if one already exists.
        ShowMonster3D(false);
        mNextScenarioCount = 0;
        // 未到達の最低値から引く
        for (int i = 0; i < enemyData.ScenarioUnlockCounts.Length; ++i)
		{
            // Takes the first threshold in array order that the count has not reached: with count
            // 5 and thresholds {3, 10, 20} the result is 10 - 5 = 5.
            if(enemyData.GetCount() < enemyData.ScenarioUnlockCounts[i])
            {
                mNextScenarioCount = enemyData.ScenarioUnlockCounts[i] - enemyData.GetCount();
                break;
            }
		}

        if (mNextScenarioCount <= 0)
        {
            TextSRareCount.Hide(true);
            FrameSRareCount.Hide(true);
        }
        else
        {
            TextSRareCount.Hide(false);
            FrameSRareCount.Hide(false);
            // The localized string is used as a format string that receives the remaining count as
            // {0}.
            TextSRareCount.Text = string.Format(GameStrings.GetString("Text_NextScenarioCount"), mNextScenarioCount);
        }
        LabelPoint.Text = GameStrings.GetString("Text_TransformPoint");
        LabelExp.Text = GameStrings.GetString("Text_Exp");
        LabelCount.Text = GameStrings.GetString("Text_MonsterCount");
        LabelRank.Text = GameStrings.GetString("Text_Rare");

        for(int i = 0; i < ScenarioButtonLocators.Length; ++i){
            // A locator gets a real scenario button when a threshold exists for its index and has
            // been reached, or when everything is unlocked; every other locator gets a copy of
            // UnlockButton. With 4 locators, count 12 and thresholds {3, 10, 20}, locators 0 and 1
            // get scenario buttons and locators 2 and 3 get UnlockButton.
            bool is_scn_button = i < enemyData.ScenarioUnlockCounts.Length &&
                (enemyData.GetCount() >= enemyData.ScenarioUnlockCounts[i] || GameManager.IsAllUnlock());
            Transform resource_button_scn = is_scn_button ? ScenarioButtons[i] : UnlockButton;
            Transform button = (Transform)Instantiate(resource_button_scn, Vector3.zero, Quaternion.identity);
            Vector3 scale = button.localScale;
            // Old children are destroyed after the new button is created but before it is
            // parented, so only earlier buttons and NEW icons are removed.
            if (ScenarioButtonLocators[i].GetChildCount() != 0)
            {
                GameManager.DestroyChild(ScenarioButtonLocators[i]);
            }
            button.parent = ScenarioButtonLocators[i];
            button.localPosition = Vector3.zero;
            button.localRotation = Quaternion.identity;
            // Restores the prefab's local scale, which reparenting would otherwise change to keep
            // the world scale.
            button.localScale = scale;
            button.GetComponent<UIButton>().Hide(false);

            if (is_scn_button)
            {
                // Padded index, such as "Button_Scenario_001" for locator 1; OnButtonPressed
                // parses it back to find the scenario.
                button.name = BUTTON_SCENARIO_PREFIX + string.Format("{0:000}", i);
                // 子供からEZGUI_Buttonを外していたのを再度付与している
                // なので可変長メニューの設定を追加している（現状ここだけ異常通知されてた）
                button.GetComponent<EZGUI_Button>().SetUp();
                // NEW表示
                Scenario currentScn = Scenarios.GetScenarios(enemyData.CharacterID)[i];
                // The scenario array is indexed with the locator index, so scenario i belongs to
                // button i.
                if (currentScn.IsNew()) {
                    CreateNewIcon(i);
                }
            }
        }

        Button2D.Hide(true);
        Button3D.Hide(false);
        mIsUIOff = false; // UIはオフらない
        // Applying the overlay with mIsUIOff false shows everything again, in case the last visit
        // ended with the UI hidden.
        OnUIOffButtonPressed();
        base.Boot(iResumeObject);
    }

    /// <summary>
    /// NEW生成
    /// </summary>
    /// <param name="iLocatorIndex">ロケータの番号</param>
    private void CreateNewIcon(int iLocatorIndex)
    {
        // Parented to the locator rather than the button, so the UI toggle hides it along with the
        // locator and the next Boot's DestroyChild removes it.
        Transform newIcon = (Transform)Instantiate(NewIcon);
        // シナリオボタンに合わせるのでそれの子供にしている
        newIcon.parent = ScenarioButtonLocators[iLocatorIndex];
        Vector3 pos = Vector3.zero;
        pos.x = -30f;
        pos.y = 35f;
        pos.z = -5f;
        newIcon.localPosition = pos;
        newIcon.localRotation = Quaternion.Euler(0f, 0f, 45f);
        // Stored by locator index so OnFinishDialog can destroy the icon of the scenario that was
        // just played.
        mNewIcons[iLocatorIndex] = newIcon.gameObject;
    }

    /// <summary>
    /// 3Dモデルの表示と非表示を切り替える
    /// </summary>
    private void ShowMonster3D(bool iIsShow)
    {
        // The model is generated only when showing and none exists; Unity's overloaded == treats a
        // destroyed object as null, so a model destroyed by Terminate is generated again on the
        // next 3D press.
        if (iIsShow && (mMonster == null))
        {
            Enemy enemyData = Enemies.EnemyParams[EnemyIndex];
            mMonster = Enemies.Generate(enemyData.ID, false);
            mMonster.GetComponent<EnemyController>().ChangeFSMState(EnemyState.VIEWER);

            // 親子関係を結んで描画可能にする
            Vector3 scale = mMonster.transform.localScale;
            mMonster.transform.parent = MonsterLocator;
            mMonster.transform.localPosition = Vector3.zero;// モンスター単位のオフセット
            // Two entries with this monster's ID and offsets (0,1,0) and (0,0,2) would place the
            // model at (0,1,2).
            foreach (var offset in Offset3Ds)
            {
                if (offset.ID == enemyData.ID)
                {
                    mMonster.transform.localPosition += offset.Offset;
                }
            }
            // チャージ量が表示されてしまうので数値指定回転じゃなくて生成直後のをそのまま使う
            mMonster.transform.localRotation = Quaternion.identity;
            mMonster.transform.localScale = scale;

            // ダメージ計算しない様にタグHACK
            Transform[] children = mMonster.GetComponentsInChildren<Transform>();
            // The whole hierarchy, root included, is retagged.
            for (int i = 0; i < children.Length; ++i)
            {
                children[i].tag = "Enemy_View";
            }
        }

        if (mMonster != null)
        {
            // Hiding deactivates the model rather than destroying it, so switching back to 3D
            // reuses the same one.
            mMonster.SetActiveRecursively(iIsShow);
        }
    }

    #region ボタン押下時の処理
    /// <summary>
    /// ボタン押されたとき
    /// </summary>
    /// <param name="iButton">押されたボタン</param>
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

        // 入るところはここでUIのオンオフ、2D・3D切り替え、シナリオボタンの分岐
        if (iButton.name == BUTTON_UI_OFF)
        {
            // UIをオフにする
            mIsUIOff = !mIsUIOff;
            // Applies the toggled flag to every overlay element.
            OnUIOffButtonPressed();
        }

        // Each check compares the full name, so a press matches at most one of the three, and
        // every press still goes on to the scenario check and base.OnButtonPressed.
        if (iButton.name == BUTTON_2D)
        {
            ShowMonster3D(false);
            StandingPicture.gameObject.SetActiveRecursively(true);
            Button2D.Hide(true);
            Button3D.Hide(false);
        }

        if (iButton.name == BUTTON_3D)
        {
            StandingPicture.gameObject.SetActiveRecursively(false);
            ShowMonster3D(true);
            Button2D.Hide(false);
            Button3D.Hide(true);
        }

        // Names without the scenario prefix give null and skip this block.
        string value = GetValueFromPrefix(iButton.name, BUTTON_SCENARIO_PREFIX);
        if (value != null)
        {
            // シナリオボタン統一プレフィックスを剥がした後の数字をパースしてシナリオボタンを判断する
            int index = -1;
            if (int.TryParse(value, out index))
            {
                // ロックボタンなので反応しない
                if (index == -1)
                {
                    return;
                }

                // 条件が分からないので直に呼んでいる
                Enemy enemyData = Enemies.EnemyParams[EnemyIndex];
                Scenario[] scns = Scenarios.GetScenarios(enemyData.CharacterID);
                // Indices past the end of the scenario list are ignored.
                if (index >= scns.Length)
                {
                    return;
                }
                mScenario = scns[index];
                if (mScenario == null)
                {
                    return;
                }
                mSelectedInfo = new SelectedInformation();
                // The index is recorded so that, after the dialog, the matching NEW icon can be
                // found and removed.
                mSelectedInfo.ScenarioInfo(index);
                // Only the dialog is opened here; the scenario plays in OnFinishDialog after a
                // YES.
                GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_PlayScenario"));
            }
        }

        // 一発目こっちに来る
        base.OnButtonPressed(iButton);
    }

    /// <summary>
    /// 選択中の情報を取得する
    /// </summary>
    private class SelectedInformation
    {
        /// <summary>
        /// 有効な情報
        /// </summary>
        public enum CONTENT
        {
            /// <summary>
            /// A scenario is the only kind of selection this class records.
            /// </summary>
            Scenario, // シナリオ
        }
        /// <summary>
        /// 何を選択中か
        /// </summary>
        public CONTENT Content { get; private set; }

        /// <summary>
        /// 選択しているシナリオのIndex
        /// </summary>
        public int ScenarioIndex { get; private set; }

        /// <summary>
        /// シナリオを選択している設定
        /// </summary>
        public void ScenarioInfo(int iScenarioIndex)
        {
            Content = CONTENT.Scenario;
            ScenarioIndex = iScenarioIndex;
        }
    }

    /// <summary>
    ///  UIオフボタンを押された場合の見た目の挙動
    /// </summary>
    private void OnUIOffButtonPressed()
    {
        foreach(var sprite in GUIOffs)
        {
            // Null entries in the inspector arrays are skipped.
            if(sprite != null)
            {
                sprite.Hide(mIsUIOff);
            }
        }

        foreach(var txt in TextOffs)
        {
            if(txt != null)
            {
                txt.Hide(mIsUIOff);
            }
        }

        // ボタンはロケータごと隠す
        for (int i = 0; i < ScenarioButtonLocators.Length; ++i)
        {
            // Deactivating each locator hides the scenario buttons, placeholders and NEW icons
            // under it together.
            ScenarioButtonLocators[i].gameObject.SetActiveRecursively(!mIsUIOff);
        }

        // 挙動が決まっているので残ってたら消す
        if (mNextScenarioCount > 0)
        {
            // These are touched only while a count is pending, so a counter hidden in Boot stays
            // hidden when the UI is turned back on.
            TextSRareCount.Hide(mIsUIOff);
            FrameSRareCount.Hide(mIsUIOff);
        }
    }

    /// <summary>
    ///  はい・いいえダイアログの処理
    /// </summary>
    private void OnFinishDialog(EZGUI_Dialog iDialog)
    {
        // シナリオ再生
        if (mScenario != null && iDialog.GetResult() == EZGUI_Dialog.Result.YES)
        {
            // Plays the stored scenario, clears its NEW flag and destroys its NEW icon using the
            // index saved at selection.
            Scenarios.Play(mScenario, true);
            mScenario.SetNew(false);
            mScenario = null; // 危ないかもしれないので
            Destroy(mNewIcons[mSelectedInfo.ScenarioIndex]);
        }

        // Cleared after any answer, so the next scenario press starts a new selection.
        mSelectedInfo = null;
    }
    #endregion

    /// <summary>
    /// 終了処理
    /// </summary>
    public override void Terminate()
    {
        base.Terminate();
        // After the base call, unloads the standing picture, destroys the model and shows the ads
        // again that Boot hid.
        StandingPicture.Unload();

        if (mMonster != null)
        {
            Destroy(mMonster.gameObject);
        }

        // 抜ける時広告再開
        Native.SetAdmobVisibility(true);
    }

    // 終了後
    protected override void OnTerminateFinish()
    {
        // 復帰させるメニューに通知
        var ro = GetResumeObject();
        if (ro != null)
        {
            // Asks the resume menu to run UpdateListItems so its list drops NEW marks cleared on
            // this page; DontRequireReceiver avoids an error if it has no such method.
            ro.SendMessage("UpdateListItems", SendMessageOptions.DontRequireReceiver);
        }

        base.OnTerminateFinish();
    }

}
