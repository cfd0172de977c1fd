/*
 * Drives the main in-game HUD: it turns button presses into sub-menu launches, toggles for two
 * expandable button groups (wormholes and special items), and yes/no confirmation dialogs, and
 * each frame it syncs item counts and the per-slot party icons and gauges. A press that needs
 * confirmation stores a ConfirmationInfo in mConfirmationInfo and opens a dialog. OnFinishDialog
 * later reads that record, or the quit flag, to act on a YES answer, then clears it. BootMenu and
 * OnDismiss share mCurrentMenu and GameManager's IsOpenMenu flag, so at most one sub-menu is
 * tracked at a time. Awake must fill the menu map and the per-slot caches before Update compares
 * against them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Menu_Main : EZGUI_Menu
{
    /// <summary>
    /// Records which confirmation dialog is pending and its argument. Each setter overwrites
    /// Content and leaves unrelated properties at their previous or default values, so readers must
    /// check Content first.
    /// </summary>
    private class ConfirmationInfo
    {
        public enum CONTENT
        {
            UseCrystal,
            Transformation,
            SpecialWormHole,
            RareUp,
            RestoreOnMonster,
            Mirror
        }

        public CONTENT Content { get; private set; }

        /// <summary>
        /// Read only for Transformation and Mirror content.
        /// </summary>
        public PlayerParty.PositionID TargetPosition { get; private set; }

        /// <summary>
        /// Read only for UseCrystal content.
        /// </summary>
        public int WormHoleID { get; private set; }

        public void UseCrystal(int iWormHoleID)
        {
            Content = CONTENT.UseCrystal;
            WormHoleID = iWormHoleID;
        }

        public void Transformation(PlayerParty.PositionID iTargetPosition)
        {
            Content = CONTENT.Transformation;
            TargetPosition = iTargetPosition;
        }

        /// <summary>
        /// Same target as Transformation, but tagged Mirror so OnFinishDialog fills the gauge and
        /// spends a transformation item instead of needing a full gauge.
        /// </summary>
        public void TransformationMirror(PlayerParty.PositionID iTargetPosition)
        {
            Content = CONTENT.Mirror;
            TargetPosition = iTargetPosition;
        }

        public void SpecialWormHole()
        {
            Content = CONTENT.SpecialWormHole;
        }

        public void RareUp()
        {
            Content = CONTENT.RareUp;
        }

        public void RestoreOnMonster()
        {
            Content = CONTENT.RestoreOnMonster;
        }
    }

    /// <summary>
    /// Buttons named with these prefixes carry a number after the prefix. OnButtonPressed gets that
    /// part through GetValueFromPrefix and parses it with int.TryParse.
    /// </summary>
    private const string PREFIX_CHR_WINDOW = "CHRWindow_";
    private const string PREFIX_WORMHOLE_BUTTON = "WormHole_";
    private const string BUTTON_EXPAND_WORMHOLES = "Button_WormHoles_Expand";
    private const string BUTTON_EXPAND_ITEMS = "Button_Items_Expand";
    private const string BUTTON_SPECIAL_WORMHOLE = "Button_WormHoleSpecial";
    private const string BUTTON_REVIVAL = "Button_Revival";
    private const string BUTTON_RARE_UP = "Button_RareUp";
    private const string BUTTON_ATTACK = "Button_Attack";
    private const string BUTTON_VIEW = "Button_View";
    private const string BUTTON_PARTY = "Button_Party";
    private const string BUTTON_STORE = "Button_Shop";
    private const string BUTTON_HELP = "Button_Config";
    private const string BUTTON_BOOK_MONSTER = "Button_Book_Monster";
    private const string BUTTON_BOOK_GILR = "Button_Book_Girl";
    private const string BUTTON_DEBUG = "Button_Debug";
    private const string BUTTON_TRANSFORM = "Button_Transform";
    private const string BUTTON_TRY_TRANSFORM = "Button_TryRevivalItem";
    private const string BUTTON_LOVE_ADVANCES = "Button_LoveAdvances";

    /// <summary>
    /// The per-slot UI arrays are indexed by the party position's enum value minus one, as computed
    /// in Update; a position whose value is 2 uses index 1.
    /// </summary>
    public UI_PlayerIcon[] PlayerIcons;
    public UIButton[] PlayerIconWindows;
    public EZGUI_Button ExpandWormHolesButton;
    public EZGUI_Button[] WormHoleButtons;
    public EZGUI_Button ExpandSpecialItemButton;
    public EZGUI_Button[] SpecialItemButtons;
    public UIProgressBar[] TransformationGages;
    public UIButton[] TransformationGageWindows;
    public ViewItemCount TransformItemCount;
    public ViewItemCount SpecialWormHoleCount;
    public ViewItemCount RevivalItemCount;
    public ViewItemCount RareupItemCount;
    public UIButton TryReviveItemButton;
    public SpriteText TryReviveItemText;
    public Transform CHRIconLocatorLeft;
    public Transform CHRIconLocatorCenter;
    public Transform CHRIconLocatorRight;
    public UI_ElementIcon[] ElementIcons;
    public UIButton[] ActiveCursors;
    public EZGUI_Button AttackButton;
    public EZGUI_Button ViewButton;
    public ViewPunitivePoint UIPunitivePoint;

    /// <summary>
    /// Sub-menu currently open, or null when none. BootMenu sets it and OnDismiss clears it.
    /// </summary>
    private EZGUI_Menu mCurrentMenu;
    /// <summary>
    /// Sibling menus keyed by GameObject name, filled in Awake. BootMenu and GetMenu accept only
    /// these keys.
    /// </summary>
    private Dictionary<string, EZGUI_Menu> mMenuMap;
    private bool mIsExpandedWormHoles;
    private bool mIsExpandedSpecialItems;
    /// <summary>
    /// Set while the quit dialog is open, so OnFinishDialog treats the next answer as quit or stay
    /// before looking at mConfirmationInfo.
    /// </summary>
    private bool mIsQuitDialog;
    private UIButton mUICharacterLeft;
    private UIButton mUICharacterCenter;
    private UIButton mUICharacterRight;
    private Dictionary<PlayerParty.PositionID, int> mTransformPointMap;
    /// <summary>
    /// Player ID last drawn in each slot, with -1 for an empty slot. Update rebuilds a slot's UI
    /// only when the live ID differs from this.
    /// </summary>
    private Dictionary<PlayerParty.PositionID, int> mPartyPlayerIDMap;
    /// <summary>
    /// Transform state last drawn per slot. It is reset to empty when the player changes, so the
    /// icon is refreshed whenever the new state differs from empty.
    /// </summary>
    private Dictionary<PlayerParty.PositionID, string> mPartyTransformStateMap;
    /// <summary>
    /// Element last shown per UI index, starting at -1 so the first occupant's element is compared
    /// against a non-element value.
    /// </summary>
    private int[] mElementTypeStates;
    /// <summary>
    /// Pending confirmation, or null when none. Each confirming press replaces it and
    /// OnFinishDialog clears it.
    /// </summary>
    private ConfirmationInfo mConfirmationInfo;

    /// <summary>
    /// Refused while any dialog or sub-menu is open. The flag is set after the dialog opens so
    /// OnFinishDialog can route the answer.
    /// </summary>
    public void OpenQuitDialog()
    {
        if (GUIManager.IsOpenDialog())
        {
            return;
        }

        if (mCurrentMenu != null)
        {
            return;
        }

        GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_Quit"));
        mIsQuitDialog = true;
    }

    /// <summary>
    /// Ignored while a dialog is open, for unknown names, and when the requested menu is already
    /// current. Otherwise the current menu is terminated first, so only one stays open. IsOpenMenu
    /// is raised and the punitive point display is paused until OnDismiss reverses both.
    /// </summary>
    public void BootMenu(string iName)
    {
        if (GUIManager.IsOpenDialog())
        {
            return;
        }

        if (!mMenuMap.ContainsKey(iName))
        {
            return;
        }

        if (mCurrentMenu != null)
        {
            // Menus are keyed by their GameObject name, so this name match means the requested
            // menu is the one already open.
            if (iName == mCurrentMenu.name)
            {
                return;
            }

            mCurrentMenu.Terminate(null);
        }

        mCurrentMenu = mMenuMap[iName];
        mCurrentMenu.Boot(gameObject);
        GameManager.GetInstance().IsOpenMenu = true;

        UIPunitivePoint.enabled = false;
    }

    /// <summary>
    /// Returns null for names not collected in Awake.
    /// </summary>
    public EZGUI_Menu GetMenu(string iName)
    {
        if (mMenuMap.ContainsKey(iName))
        {
            return mMenuMap[iName];
        }

        return null;
    }

    public bool IsExpandedSpecialItems()
    {
        return mIsExpandedSpecialItems;
    }

    /// <summary>
    /// Reports the wormhole button group's expanded state.
    /// </summary>
    public bool IsExpandedCrystal()
    {
        return mIsExpandedWormHoles;
    }

    /// <summary>
    /// Undoes the state set by BootMenu when the open sub-menu is dismissed.
    /// </summary>
    protected override void OnDismiss(EZGUI_Menu iMenu)
    {
        mCurrentMenu = null;
        GameManager.GetInstance().IsOpenMenu = false;

        UIPunitivePoint.enabled = true;
    }

    private void OnPlayerIconPressed(UI_PlayerIcon iIcon)
    {
        SelectPlayerIcon(iIcon.PositionID);
    }

    /// <summary>
    /// With a full gauge, this queues a transformation confirmation but still activates the
    /// position at once, before the answer arrives. If the tutorial forbids transformation, it
    /// returns before activating. An empty slot does nothing.
    /// </summary>
    private void SelectPlayerIcon(PlayerParty.PositionID iPositionID)
    {
        var player = PlayerParty.PartyPlayers[iPositionID];
        if (player != null)
        {
            // 変身ゲージがMAXで変身可能状態にある場合はそのプレイヤーに変身する
            if (player.GetCurrentTransformPoint() >= player.TransformPoint)
            {
                // チュートリアルの関係で変身不可なとき
                if (!Tutorial.GetInstance().IsTransformable())
                {
                    return;
                }

                mConfirmationInfo = new ConfirmationInfo();
                mConfirmationInfo.Transformation(iPositionID);
                GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_TransformUse"));
            }

            PlayerParty.Activate(iPositionID);
        }
    }

    /// <summary>
    /// One clip serves both directions. Expanding plays forward from 0, and collapsing plays
    /// backward from the clip's end (speed -1, time = length). Update watches the time fall below 0
    /// to know the collapse has finished.
    /// </summary>
    private void ExpandWormHoleButtons(bool iIsExpand)
    {
        var state = ExpandWormHolesButton.animation["GUI_ExpandWormHoles"];
        state.speed = iIsExpand ? 1f : -1f;
        state.time = iIsExpand ? 0f : state.length;
        ExpandWormHolesButton.animation.Play("GUI_ExpandWormHoles");
    }

    private void ExpandSpecialItemButtons(bool iIsExpand)
    {
        var state = ExpandSpecialItemButton.animation["GUI_ExpandItems"];
        state.speed = iIsExpand ? 1f : -1f;
        state.time = iIsExpand ? 0f : state.length;
        ExpandSpecialItemButton.animation.Play("GUI_ExpandItems");
    }

    /// <summary>
    /// Gates are checked in order. A scenario or an open dialog blocks everything. Store, help,
    /// books and debug still work while a sub-menu is open, and IsOpenMenu blocks the rest. The
    /// tutorial's IsBoot then blocks the special items and the transform item. Each handled case
    /// returns, so a press triggers at most one action.
    /// </summary>
    public override void OnButtonPressed(EZGUI_Button iButton)
    {
        if (GameManager.GetInstance().IsScenario())
        {
            return;
        }

        if (GUIManager.IsOpenDialog())
        {
            return;
        }

        // GameManager.GetInstance().IsOpenMenu/IsOpenDialogにかかわらず必要だからこっち側のIFのほうが若干上にある
        if (iButton.name == BUTTON_STORE || iButton.name == BUTTON_TRY_TRANSFORM)
        {
            // The try-revive prompt shown by Start is hidden on these presses, even when the
            // tutorial then keeps the store closed.
            TryReviveItemButton.Hide(true);
            TryReviveItemText.Hide(true);

            // チュートリアルの関係でショップで変身アイテムが購入できないとき
            if (Tutorial.GetInstance().IsBoot)
            {
                return;
            }

            BootMenu("Menu_Store");
            return;
        }

        // チュートリアルの関係でヘルプが開けないとき
        if (iButton.name == BUTTON_HELP && !Tutorial.GetInstance().IsBoot)
        {
            BootMenu("Menu_Help");
            return;
        }

        if (iButton.name == BUTTON_BOOK_GILR && !Tutorial.GetInstance().IsBoot)
        {
            BootMenu("Menu_PC");
            return;
        }

        if (iButton.name == BUTTON_BOOK_MONSTER && !Tutorial.GetInstance().IsBoot)
        {
            BootMenu("Menu_Monster");
            return;
        }

        // Unlike help and the books, the debug menu is not gated by the tutorial.
        if (iButton.name == BUTTON_DEBUG)
        {
            BootMenu("Menu_Debug");
            return;
        }

        // ここより下はいろいろ操作できるタイミング
        if (GameManager.GetInstance().IsOpenMenu)
        {
            return;
        }

        // 攻撃モードON
        if ((iButton.name == BUTTON_ATTACK) && Tutorial.GetInstance().IsAttackable())
        {
            ViewModeEnable(false);
            return;
        }

        // 攻撃モードOFF
        if ((iButton.name == BUTTON_VIEW) && Tutorial.GetInstance().IsAttackable())
        {
            ViewModeEnable(true);
            return;
        }

        // 窓釦群展開釦を押した
        if ((iButton.name == BUTTON_EXPAND_WORMHOLES) && Tutorial.GetInstance().IsCrystalInstallable())
        {
            // フィーバー中は窓を閉じられなくする
            if (WormHoles.IsFeverTime())
            {
                return;
            }

            // During fever the early return above blocks both collapsing and expanding.
            if (mIsExpandedWormHoles)
            {
                ExpandWormHoleButtons(false);
                mIsExpandedWormHoles = false;
            }
            else
            {
                ExpandWormHoleButtons(true);
                // Expanding unhides the buttons right away. Collapsing leaves them visible until
                // Update sees that the reverse animation has finished.
                SetHide(WormHoleButtons, false);
                mIsExpandedWormHoles = true;
            }

            return;
        }

        // 窓を選択した
        var name = GetValueFromPrefix(iButton.name, PREFIX_WORMHOLE_BUTTON);
        // Wormhole buttons act only while the group is expanded. Any prefixed name returns here,
        // even when its number fails to parse or matches no wormhole.
        if (mIsExpandedWormHoles && name != null)
        {
            var wormHoleID = 0;
            if (int.TryParse(name, out wormHoleID))
            {
                var wormHole = WormHoles.GetWormHole(wormHoleID);
                if (wormHole != null)
                {
                    mConfirmationInfo = new ConfirmationInfo();
                    mConfirmationInfo.UseCrystal(WormHoles.GetWormHole(wormHoleID).ID);

                    // Seconds are truncated to whole minutes, and values of 60 minutes or more
                    // switch to whole hours with another string. For example, 1800 s gives 30 with
                    // the minutes text, 7200 s gives 2 with the hours text, and 5400 s gives 90
                    // minutes, which truncates to 1 hour.
                    var useMinutes = (int)WormHoles.GetWormHole(wormHoleID).AvailableSeconds / 60;
                    var gsMinID = "Dialog_CrystalUse_Minutes";
                    if (useMinutes >= 60)
                    {
                        useMinutes /= 60;
                        gsMinID = "Dialog_CrystalUse";
                    }
                    GUIManager.OpenDialogYesNo(gameObject, string.Format(GameStrings.GetString(gsMinID), useMinutes));
                }
            }

            return;
        }

        // プレイヤーキャラアイコンを押した
        name = GetValueFromPrefix(iButton.name, PREFIX_CHR_WINDOW);
        // A slot number from the button name is mapped to a position by PlayerParty.ConvertID.
        // Presses with the prefix are consumed even when the tutorial forbids transformation,
        // because the condition fails and later checks still run.
        if (name != null && Tutorial.GetInstance().IsTransformable())
        {
            var posID = 0;
            if (int.TryParse(name, out posID))
            {
                SelectPlayerIcon(PlayerParty.ConvertID(posID));
            }

            return;
        }

        // パーティ操作メニュー
        if ((iButton.name == BUTTON_PARTY) && Tutorial.GetInstance().IsPartyBootable())
        {
            BootMenu("Menu_Party");
            return;
        }

        // チュートリアルの関係で、特殊アイテムは使用できない場合
        if (Tutorial.GetInstance().IsBoot)
        {
            return;
        }

        // 特殊アイテム群展開／格納釦を押した
        if (iButton.name == BUTTON_EXPAND_ITEMS)
        {
            if (mIsExpandedSpecialItems)
            {
                ExpandSpecialItemButtons(false);
                mIsExpandedSpecialItems = false;
            }
            else
            {
                ExpandSpecialItemButtons(true);
                SetHide(SpecialItemButtons, false);
                mIsExpandedSpecialItems = true;
            }

            return;
        }

        // 確認ダイアログ(アイテムが0の場合は直ショップ)
        if (mIsExpandedSpecialItems)
        {
            // 特殊窓アイテム
            if (iButton.name == BUTTON_SPECIAL_WORMHOLE)
            {
                // With no items left, the store page for that item opens instead of a
                // confirmation. The two item checks below follow the same pattern.
                if (WormHoles.SpecialCrystalCount <= 0)
                {
                    BootMenu("Menu_Store_WormHole");
                }
                else
                {
                    mConfirmationInfo = new ConfirmationInfo();
                    mConfirmationInfo.SpecialWormHole();
                    GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_SpecialWormHoleUse"));
                }

                return;
            }

            // 回復アイテム
            if (iButton.name == BUTTON_REVIVAL)
            {
                if (Enemies.RestorItemCount <= 0)
                {
                    BootMenu("Menu_Store_Revival");
                }
                else
                {
                    mConfirmationInfo = new ConfirmationInfo();
                    mConfirmationInfo.RestoreOnMonster();
                    GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_RevivalUse"));
                }

                return;
            }

            // レアアップ
            if (iButton.name == BUTTON_RARE_UP)
            {
                if (Enemies.RareUpItemCount <= 0)
                {
                    BootMenu("Menu_Store_RareUp");
                }
                else
                {
                    mConfirmationInfo = new ConfirmationInfo();
                    mConfirmationInfo.RareUp();
                    GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_RareupUse"));
                }

                return;
            }
        }

        // Unlike the three items above, this button works whether or not the item group is
        // expanded. It targets the currently active position.
        if (iButton.name == BUTTON_TRANSFORM)
        {
            if (Players.TransformationItemCount <= 0)
            {
                BootMenu("Menu_Store_Transform");
            }
            else
            {
                mConfirmationInfo = new ConfirmationInfo();
                mConfirmationInfo.TransformationMirror(PlayerParty.ActivePosition);
                GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_TransformUse"));
            }

            return;
        }
    }

    /// <summary>
    /// The quit flag is checked before anything else. Each branch below tests Content, so only the
    /// branch matching the pending record can run. If an OK dialog opened here reports back through
    /// this method too, it finds mConfirmationInfo already null and returns.
    /// </summary>
    private void OnFinishDialog(EZGUI_Dialog iDialog)
    {
        // クイットダイアログのだったら終わる
        if (mIsQuitDialog)
        {
            if (iDialog.GetResult() == EZGUI_Dialog.Result.YES)
            {
                Application.Quit();
            }

            mIsQuitDialog = false;
            return;
        }

        if (mConfirmationInfo == null)
        {
            return;
        }

        // 窓使用確認ダイアログの場合
        if (mConfirmationInfo.Content == ConfirmationInfo.CONTENT.UseCrystal)
        {
            // Answering NO leaves the wormhole group expanded and the current wormhole unchanged.
            if (iDialog.GetResult() == EZGUI_Dialog.Result.YES)
            {
                ExpandWormHoleButtons(false);
                mIsExpandedWormHoles = false;
                // 窓を設定
                WormHoles.SetCurrentID(mConfirmationInfo.WormHoleID, false);
            }
        }

        // 変身確認ダイアログの場合
        if (mConfirmationInfo.Content == ConfirmationInfo.CONTENT.Transformation && iDialog.GetResult() == EZGUI_Dialog.Result.YES)
        {
            Players.RunTransformationSequence(mConfirmationInfo.TargetPosition);
        }

        // 変身遊機鏡確認ダイアログの場合
        if (mConfirmationInfo.Content == ConfirmationInfo.CONTENT.Mirror && iDialog.GetResult() == EZGUI_Dialog.Result.YES)
        {
            // ゲージを溜める
            var tranPlayChr = PlayerParty.PartyPlayers[mConfirmationInfo.TargetPosition];
            // The gauge is filled to its maximum before the sequence starts, and one item is spent
            // afterwards.
            tranPlayChr.SetCurrentTransformPoint(tranPlayChr.TransformPoint);
            Players.RunTransformationSequence(mConfirmationInfo.TargetPosition);
            Players.AddTransformationItem(-1);

            // アイテム群を格納する
            ExpandSpecialItemButtons(false);
            mIsExpandedSpecialItems = false;
        }

        // 特殊窓アイテム確認ダイアログの場合
        if (mConfirmationInfo.Content == ConfirmationInfo.CONTENT.SpecialWormHole && iDialog.GetResult() == EZGUI_Dialog.Result.YES)
        {
            // Refused while any enemy that is neither rare nor super rare has appeared. For
            // example, 5 appeared with 1 rare and 0 super rare gives 4, which is above 0, so the
            // cannot-use message is shown.
            if (Enemies.AppearCount - Enemies.GetRareCount(false) - Enemies.GetSuperRareCount(false) > 0)
            {
                GUIManager.OpenDialogOK(gameObject, GameStrings.GetString("Dialog_SpecialWormHoleCannotUse"));
            }
            else
            {
                WormHoles.SetCurrentID(WormHoles.GetInstance().SpecialID, false);

                // アイテム群を格納する
                ExpandSpecialItemButtons(false);
                mIsExpandedSpecialItems = false;
            }
        }

        // レアアップ確認ダイアログの場合
        if (mConfirmationInfo.Content == ConfirmationInfo.CONTENT.RareUp && iDialog.GetResult() == EZGUI_Dialog.Result.YES)
        {
            // When refused, the item group stays expanded and no item is consumed. This also holds
            // for the special wormhole and revival branches.
            if (Enemies.IsAvailableRareUpItem())
            {
                GUIManager.OpenDialogOK(gameObject, GameStrings.GetString("Dialog_RareupCannotUse"));
            }
            else
            {
                Enemies.ToUseRareUpItem();

                // アイテム群を格納する
                ExpandSpecialItemButtons(false);
                mIsExpandedSpecialItems = false;
            }
        }

        // モンスター回収確認ダイアログの場合
        if (mConfirmationInfo.Content == ConfirmationInfo.CONTENT.RestoreOnMonster && iDialog.GetResult() == EZGUI_Dialog.Result.YES)
        {
            // The revival item needs at least one enemy that Enemies reports as a revival target.
            if (!Enemies.IsExistRevivalTarget())
            {
                GUIManager.OpenDialogOK(gameObject, GameStrings.GetString("Dialog_RevivalCannotUse"));
            }
            else
            {
                Enemies.RestoreToTrashMonsters();

                // アイテム群を格納する
                ExpandSpecialItemButtons(false);
                mIsExpandedSpecialItems = false;
            }
        }

        // Cleared after every content and answer, so a stale record can never be reused by a later
        // dialog.
        mConfirmationInfo = null;
    }

    /// <summary>
    /// A dialog or scenario freezes the whole HUD refresh. Item counts keep updating while a
    /// sub-menu is open, but group hiding and party slots do not.
    /// </summary>
    private void Update()
    {
        if (GUIManager.IsOpenDialog())
        {
            return;
        }

        if (GameManager.GetInstance().IsScenario())
        {
            return;
        }

        TransformItemCount.SetCount(Players.TransformationItemCount);
        SpecialWormHoleCount.SetCount(WormHoles.SpecialCrystalCount);
        RevivalItemCount.SetCount(Enemies.RestorItemCount);
        RareupItemCount.SetCount(Enemies.RareUpItemCount);

        // ここより下はいろいろ操作できるタイミング
        if (GameManager.GetInstance().IsOpenMenu)
        {
            return;
        }

        if (!mIsExpandedWormHoles)
        {
            var state = ExpandWormHolesButton.animation["GUI_ExpandWormHoles"];
            // The time drops below 0 only once a backward play has run past the clip's start, so
            // the buttons hide when the collapse ends, not when it begins.
            if (state.time < 0f)
            {
                SetHide(WormHoleButtons, true);
            }
        }

        if (!mIsExpandedSpecialItems)
        {
            var state = ExpandSpecialItemButton.animation["GUI_ExpandItems"];
            if (state.time < 0f)
            {
                SetHide(SpecialItemButtons, true);
            }
        }

        // パーティにいるプレイヤーキャラクターに応じて、ゲージやアイコンを切り替える
        var activePos = PlayerParty.ActivePosition;
        // Each position is refreshed every frame, but heavier UI work runs only when the cached
        // values differ.
        foreach (PlayerParty.PositionID posID in PlayerParty.PartyPositions)
        {
            var playerID = PlayerParty.GetPlayerID(posID);

            var player = PlayerParty.PartyPlayers[posID];
            var uiIndex = (int)posID - 1;

            // The cursor is shown only on the occupied slot that is currently active.
            ActiveCursors[uiIndex].Hide(player == null || activePos != posID);

            // Storing -1 for an empty slot makes whoever joins it next count as a change and get a
            // full rebuild.
            if (player == null)
            {
                TransformationGages[uiIndex].GetComponent<TransformationGage>().ResetGage();
                mPartyPlayerIDMap[posID] = -1;
                TransformationGages[uiIndex].Hide(true);
                TransformationGageWindows[uiIndex].Hide(true);
                PlayerIconWindows[uiIndex].Hide(true);
            }
            else
            {
                // A different player in this slot rebuilds the whole slot: gauge, windows, icon,
                // cached state, and element icon when it changed.
                if (mPartyPlayerIDMap[posID] != playerID)
                {
                    TransformationGages[uiIndex].Hide(false);
                    TransformationGages[uiIndex].GetComponent<TransformationGage>().ResetGage();
                    TransformationGageWindows[uiIndex].Hide(false);
                    PlayerIconWindows[uiIndex].Hide(false);
                    mPartyPlayerIDMap[posID] = playerID;
                    mPartyTransformStateMap[posID] = string.Empty;
                    TransformationGages[uiIndex].Value = 1;
                    mTransformPointMap[posID] = 0;
                    PlayerIcons[uiIndex].SetPlayerID(playerID, player.GetTransformState());
                    if (mElementTypeStates[uiIndex] != (int)player.Element)
                    {
                        ElementIcons[uiIndex].SetElementType(player.Element);
                        mElementTypeStates[uiIndex] = (int)player.Element;
                    }
                }

                // Transformation changes the state string without changing the player, so the icon
                // is swapped here.
                if (mPartyTransformStateMap[posID] != player.GetTransformState())
                {
                    PlayerIcons[uiIndex].SetPlayerID(player.ID, player.GetTransformState());
                    mPartyTransformStateMap[posID] = player.GetTransformState();
                }
            }
        }
    }

    /// <summary>
    /// Any ViewItemCount on the same object is hidden or shown together with its button.
    /// </summary>
    private void SetHide(EZGUI_Button[] iButtons, bool iHide)
    {
        for (var i = 0; i < iButtons.Length; ++i)
        {
            var viewItemCount = iButtons[i].GetComponent<ViewItemCount>();
            if (viewItemCount != null)
            {
                viewItemCount.SetHide(iHide);
            }

            iButtons[i].SetHide(iHide);
        }
    }

    /// <summary>
    /// True enters view mode and shows only the Attack button to switch back. False shows only the
    /// View button.
    /// </summary>
    private void ViewModeEnable(bool iEnable)
    {
        GameManager.GetInstance().IsViewMode = iEnable;

        if (iEnable)
        {
            ViewButton.SetEnable(false);
            AttackButton.SetEnable(true);
            ViewButton.SetHide(true);
            AttackButton.SetHide(false);
        }
        else
        {
            ViewButton.SetEnable(true);
            AttackButton.SetEnable(false);
            ViewButton.SetHide(false);
            AttackButton.SetHide(true);
        }
    }

    /// <summary>
    /// Collects every EZGUI_Menu under the same parent except this one. A duplicate name overwrites
    /// the earlier entry. The per-slot caches start at -1 or empty so Update's first comparison
    /// triggers a rebuild. base.Awake runs after this setup.
    /// </summary>
    protected override void Awake()
    {
        mCurrentMenu = null;
        mMenuMap = new Dictionary<string, EZGUI_Menu>();
        mIsExpandedWormHoles = false;
        mIsExpandedSpecialItems = false;
        mIsQuitDialog = false;
        foreach (var menu in transform.parent.GetComponentsInChildren<EZGUI_Menu>())
        {
            if (menu == this)
            {
                continue;
            }

            mMenuMap[menu.name] = menu;
        }

        mTransformPointMap = new Dictionary<PlayerParty.PositionID, int>();
        mTransformPointMap.Add(PlayerParty.PositionID.LEFT, -1);
        mTransformPointMap.Add(PlayerParty.PositionID.CENTER, -1);
        mTransformPointMap.Add(PlayerParty.PositionID.RIGHT, -1);

        mPartyPlayerIDMap = new Dictionary<PlayerParty.PositionID, int>();
        mPartyPlayerIDMap.Add(PlayerParty.PositionID.LEFT, -1);
        mPartyPlayerIDMap.Add(PlayerParty.PositionID.CENTER, -1);
        mPartyPlayerIDMap.Add(PlayerParty.PositionID.RIGHT, -1);

        mPartyTransformStateMap = new Dictionary<PlayerParty.PositionID, string>();
        mPartyTransformStateMap.Add(PlayerParty.PositionID.LEFT, string.Empty);
        mPartyTransformStateMap.Add(PlayerParty.PositionID.CENTER, string.Empty);
        mPartyTransformStateMap.Add(PlayerParty.PositionID.RIGHT, string.Empty);

        TransformItemCount.SetHide(false);

        mConfirmationInfo = null;

        mElementTypeStates = new int[3];
        mElementTypeStates[0] = -1;
        mElementTypeStates[1] = -1;
        mElementTypeStates[2] = -1;

        base.Awake();
    }

    /// <summary>
    /// The HUD starts in attack mode. It shows the try-revive prompt if any rare- or
    /// super-rare-tagged enemy with an EnemyController reports IsTrash. Objects without an
    /// EnemyController are skipped.
    /// </summary>
    protected override void Start()
    {
        ViewModeEnable(false);

        // レアが逃げたらメッセージを表示
        var rares = GameObject.FindGameObjectsWithTag("Enemy_Rare");
        foreach (var enemyObject in rares)
        {
            var rareEnemy = enemyObject.GetComponent<EnemyController>();
            if (rareEnemy != null && rareEnemy.IsTrash())
            {
                Enemies.IsTrashID(rareEnemy.EnemyID);
                TryReviveItemButton.Hide(false);
                TryReviveItemText.Hide(false);
                TryReviveItemText.Text = GameStrings.GetString("Message_TryRevivalItem");
            }
        }

        // スーパーレアが逃げたらメッセージ表示
        var superRares = GameObject.FindGameObjectsWithTag("Enemy_SuperRare");
        foreach (var enemyObject in superRares)
        {
            var superRareEnemy = enemyObject.GetComponent<EnemyController>();
            if (superRareEnemy != null && superRareEnemy.IsTrash())
            {
                Enemies.IsTrashID(superRareEnemy.EnemyID);
                TryReviveItemButton.Hide(false);
                TryReviveItemText.Hide(false);
            }
        }

        base.Start();
    }
}
