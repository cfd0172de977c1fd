/*
 * Runs the monster book list: it shows one page of monster icons from Enemies.EnemyParams, a
 * completion rate and a page counter, and opens a child detail menu when an icon is pressed.
 * mPageNumber is the shared state. UpdateListItems maps it to enemy indices and UpdatePageNo
 * prints it, so both run again after every page change. Pressing an icon clears that monster's NEW
 * flag, then boots Menu_Monster_SRare for SUPERRARE monsters or Menu_Monster_Detail for the rest.
 * Those children ask for UpdateListItems again through SendMessage when they finish.
 */
using UnityEngine;

/// <summary>
///  モンスター図鑑メインメニュー
/// </summary>
public class Menu_Monster : EZGUI_Menu {

    private const string BUTTON_PREV = "Button_Prev"; // 前ページボタン
    private const string BUTTON_NEXT = "Button_Next"; // 次ページボタン
    /// <summary>
    /// Icon buttons are named with this prefix followed by an enemy ID, which OnButtonPressed
    /// parses back with int.TryParse.
    /// </summary>
    private const string PREFIX_BUTTON_MONSTER_ICON = "MonsterUI_"; // モンスターアイコンの名前になっているプレフィックス
    public SpriteText CompleteRate; // コンプ率表示
    public SpriteText CompleteRateLabel; // コンプ率ラベル
    public UIButton CompleteRateFrame; // コンプ率フレーム
    public SpriteText PageNo; // ページNo.表示
    /// <summary>
    /// The array length is the number of slots per page, used both to map slots to enemy indices
    /// and to compute the page count.
    /// </summary>
    public GameObject[] UIEnemyList; // 一覧表示に使うモンスターのアイコン
    public Menu_Monster_Detail Monster_Detail; // モンスター詳細画面
    public Menu_Monster_SRare Monster_SRare; // スペシャルレアモンスターの詳細
    public AnimationComplete Complete;  // コンプリートした時のアニメ

    private int[] mUnlockStateMaps; // 解放状態
    private int[] mIsNewStateMaps;  // NEW状態
    /// <summary>
    /// Counts from 1; the previous and next buttons wrap it between 1 and the page count.
    /// </summary>
    private int mPageNumber; // 現在表示しているページナンバー

    /// <summary>
    /// 立ち上げ
    /// </summary>
    /// <param name="iResumeObject">復帰時に通知するオブジェクト</param>
    public override void Boot(GameObject iResumeObject)
    {
        base.Boot(iResumeObject); 
        float completerate = Enemies.GetCompleteRate();

        // コンプ率
        if (completerate >= 1f) {
            // At a rate of 1 or more the rate text, label and frame are hidden, which is the same
            // condition under which OnBootFinish plays the completion animation.
            CompleteRate.Hide(true);
            CompleteRateLabel.Hide(true);
            CompleteRateFrame.Hide(true);
        } else {
            CompleteRate.Hide(false);
            CompleteRateLabel.Hide(false);
            CompleteRateFrame.Hide(false);
            // The rate is scaled to a percentage and padded to three digits, so 0.5 prints as "050
            // %"; the format rounds fractions, so 0.456 gives "046 %".
            CompleteRate.Text = string.Format("{0:000} %", completerate * 100f);
            CompleteRateLabel.Text = GameStrings.GetString("Text_CompleteRate");
        }

        // 一覧アイテム更新
        UpdateListItems();
        // ページ番号更新
        UpdatePageNo();
    }

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        // 図鑑コンプ演出
        float completerate = Enemies.GetCompleteRate();
        // The animation starts only after booting has finished; Terminate stops it if it is still
        // playing.
        if(completerate >= 1f) {
            Complete.StartAnimation();
        }
    }

    /// <summary>
    /// 一覧アイテム更新
    /// </summary>
    private void UpdateListItems()
    {
        Enemy[] enemylist = Enemies.EnemyParams;

        for (int iUI = 0; iUI < UIEnemyList.Length; ++iUI) {
            // Slot iUI on page p shows enemy index Length*(p-1)+iUI; with 12 slots, page 3 covers
            // indices 24 to 35.
            int idx = (UIEnemyList.Length * (mPageNumber - 1)) + iUI;
            var item = UIEnemyList[iUI].GetComponent<UI_ListItem_Monster>();
            item.EnemyIndex = idx;

            // 敵が設定されていればUpdate
            if (idx < enemylist.Length) {
                // Slots past the end of EnemyParams are deactivated instead, so the last page can
                // show fewer icons.
                UIEnemyList[iUI].SetActiveRecursively(true);
                UpdateListItem(item);
            } else {
                UIEnemyList[iUI].SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// 一覧アイテム更新
    /// </summary>
    /// <param name="iListItem">一覧アイテム</param>
    private void UpdateListItem(UI_ListItem_Monster iListItem)
    {
        // A null entry in EnemyParams leaves the item's previous contents untouched.
        Enemy enemy = Enemies.EnemyParams[iListItem.EnemyIndex];
        if (enemy == null) {
            return;
        }

        // Exactly one of the two backgrounds is shown, chosen by IsScratch.
        iListItem.BGNomal.Hide(enemy.IsScratch);
        iListItem.BGScratch.Hide(!enemy.IsScratch);
        // 未遭遇モンスター開放フラグ
        bool is_locked = (enemy.GetCount() <= 0) && (!GameManager.IsAllUnlock());
        // モンスターの名前
        iListItem.TextName.Text = is_locked ? GameStrings.GetString("Text_PlayerUnlock") : enemy.Name;
        // New表示
        iListItem.RemoveNewIcon();
        // ランクアイコン表示
        for(int i = 0; i < iListItem.RankIcons.Length; ++i){
            // Icon i is active when i is at most the numeric value of enemy.Type, so a type that
            // casts to 2 lights icons 0, 1 and 2 and disables the rest.
            int rank = (int)enemy.Type;
            UIButton.CONTROL_STATE state = (i <= rank) ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.DISABLED;
            iListItem.RankIcons[i].SetControlState(state);
        }

        // A locked monster never gets a NEW mark; otherwise it is marked if the enemy itself is
        // new or, for SUPERRARE, if any scenario it has already unlocked is new.
        bool isNew = false;

        // 通常モンスター
        if (!is_locked && enemy.IsNew())
        {
            isNew = true;
        }

        // 強化モンスター
        if (!isNew && !is_locked && enemy.Type == ENEMY_TYPE.SUPERRARE)
        {
            Scenario[] scns = Scenarios.GetScenarios(enemy.CharacterID);
            if (scns != null)
            {
                int count = enemy.GetCount();
                int[] unlock = enemy.ScenarioUnlockCounts;

                // Scenario i counts as unlocked once the defeat count reaches
                // ScenarioUnlockCounts[i], and the loop stops at the shorter of the two arrays;
                // with count 5 and thresholds {3, 10}, only scenario 0 can set the mark.
                for (int i = 0; i < scns.Length; ++i)
                {
                    if(i >= unlock.Length)
                    {
                        break;
                    }

                    bool is_unlocked_scn = (count >= unlock[i]);
                    if(is_unlocked_scn && scns[i].IsNew())
                    {
                        isNew = true;
                    }
                }
            }
        }

        if (isNew)
        {
            iListItem.CreateNewIcon();
        }

        // No
        iListItem.TextNumber.Text = string.Format("No.{0:000}", iListItem.EnemyIndex + 1);
        // モンスターアイコン
        iListItem.CreateMonsterIcon(enemy.ID);
        // Locked monsters show the icon as a black silhouette; others are drawn untinted.
        iListItem.SetColorMonsterIcon(is_locked ? Color.black : Color.white);
    }


    /// <summary>
    /// ページ番号更新
    /// </summary>
	private void UpdatePageNo()
	{
        // The total is a ceiling division: 30 enemies over 12 slots gives 2.5, rounded up to 3, so
        // the first page reads "1 / 3".
        PageNo.Text = mPageNumber + " / " + Mathf.CeilToInt(Enemies.EnemyParams.Length / (float)UIEnemyList.Length);
	}

    // ボタン処理
    public override void OnButtonPressed(EZGUI_Button iButton)
    {
        // 詳細画面のメソッドを呼び出して返答を待っていたら押下無効
        if (Monster_Detail.IsBoot())
        {
            return;
        }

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

        // The page count is worked out from the enemy count below.
        int enemyCount = Enemies.EnemyParams.Length;

        // 前ページボタン
        if (iButton.name == BUTTON_PREV)
        {
            // Previous from page 1 wraps to the last page, using the same ceiling count that
            // UpdatePageNo shows.
            if (mPageNumber > 1) {
                --mPageNumber;
            } else {
                mPageNumber = Mathf.CeilToInt(enemyCount / (float)UIEnemyList.Length);
            }
            UpdateListItems();
            UpdatePageNo();
            return;
        }

        // 次ページボタン
        if (iButton.name == BUTTON_NEXT)
        {
            // Next from the last page wraps back to page 1; with 3 pages the order is 1, 2, 3, 1.
            if (mPageNumber < Mathf.CeilToInt(enemyCount / (float)UIEnemyList.Length))
            {
                ++mPageNumber;
            }
            else
            {
                mPageNumber = 1;
            }
            UpdateListItems();
            UpdatePageNo();
            return;
        }

        // モンスターアイコンが押されたら詳細を開く
        string value = GetValueFromPrefix(iButton.name, PREFIX_BUTTON_MONSTER_ICON);

        int id = -1;
        // Only names that carry the icon prefix and end in an integer reach this block; anything
        // else does nothing more here.
        if (value != null && int.TryParse(value, out id))
        {
            // The parsed number is looked up as an enemy ID, while the child menus below receive
            // the list item's EnemyIndex.
            var enemyData = Enemies.GetEnemyParam(id);

            // 未遭遇は詳細表示しない
            if (enemyData.GetCount() == 0 && !GameManager.IsAllUnlock())
            {
                return;
            }

            // The list item is found by walking up from the button, because the button sits below
            // the item in the hierarchy.
            UI_ListItem_Monster listItem = GetListItem(iButton);

            if (enemyData.IsNew())
            {
                if (listItem != null)
                {
                    listItem.RemoveNewIcon();
                }

                // Clearing the flag before the child boots lets the UpdateListItems call after
                // BootChild redraw the slot without its NEW mark.
                enemyData.SetNew(false);
            }


            if (enemyData.Type == ENEMY_TYPE.SUPERRARE)
            {
                // スペシャルレアモンスターの場合は３Ｄモデル閲覧画面へ
                Monster_SRare.EnemyIndex = listItem.EnemyIndex; // 選択したIdxを渡す
                BootChild(Monster_SRare);
                UpdateListItems(); // NEWを消したので表示を更新する
            }
            else
            {
                // それ以外の詳細を表示
                Monster_Detail.EnemyIndex = listItem.EnemyIndex; // 選択したモンスターのIdxを渡す
                BootChild(Monster_Detail);
                UpdateListItems(); // NEWを消したので表示を更新する
            }
        }
    }

    private UI_ListItem_Monster GetListItem(EZGUI_Button iButton)
    {
        // The search starts at the button's parent, not the button itself, and returns the nearest
        // ancestor that has UI_ListItem_Monster, or null once it passes the root.
        Transform parent = iButton.transform.parent;
        while (parent != null)
        {
            var li = parent.GetComponent<UI_ListItem_Monster>();
            if (li != null)
            {
                return li;
            }

            parent = parent.parent;
        }

        return null;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public override void Terminate()
    {
        // コンプってる場合は
        if (Complete.IsPlaying())
        {
            Complete.StopAnimation();
        }

        base.Terminate();
    }




    /// <summary>
    /// 初期化処理
    /// </summary> 
    protected override void Start()
    {
        base.Start();

        // 解放状態
        mUnlockStateMaps = new int[Enemies.EnemyParams.Length];
        // NEW状態
        mIsNewStateMaps = new int[Enemies.EnemyParams.Length];

        // Both arrays are sized to the enemy count and filled with -1.
        for (int i = 0; i < Enemies.EnemyParams.Length; ++i)
        {
            mUnlockStateMaps[i] = -1;
            mIsNewStateMaps[i] = -1;
        }

        // Page 1 is the first page; the slot index formula in UpdateListItems assumes pages count
        // from 1.
        mPageNumber = 1;
    }
}
