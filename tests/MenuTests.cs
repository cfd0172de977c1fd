/*
 * Opens each menu of the Main scene from the HUD with the host's press command and checks the
 * screen dump against expected lines. Shown and Button build those lines in the dump's own form,
 * and Screen and Open run commands and return the dump that follows them. The tests cover the
 * store and its purchase flow, the gacha, the party, the girls and monster books, help and the
 * debug menu. They also check that closing a menu applies its changes and clears GameManager's
 * open-menu flag.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The Main scene's menus, opened from the HUD and worked through the host's press command.
/// </summary>
public class MenuTests : MainTest
{
    public MenuTests()
    {
        // Every test starts on the field after the title tap.
        Enter();
    }

    /// <summary>Runs the commands, then prints the screen.</summary>
    string Screen(params string[] iCommands) { return Run(iCommands.Concat(new[] { "screen" }).ToArray()); }

    /// <summary>Presses the button and lets the panel it opens or closes end its transition.</summary>
    string Open(string iButton) { return Screen("press " + iButton, "wait 0.2"); }

    /// <summary>
    /// Shown("PageNo", "1 / 2") gives the dump line text: PageNo = "1 / 2".
    /// </summary>
    static string Shown(string iName, string iText) { return "text: " + iName + " = \"" + iText + "\""; }

    /// <summary>
    /// Every button path is taken under GUIManager, so Button("Menu_Store/Yes") gives "button:
    /// GUIManager/Menu_Store/Yes".
    /// </summary>
    static string Button(string iPath) { return "button: GUIManager/" + iPath; }

    [Fact]
    public void StoreConfirmsRefusesSendsThePurchaseAndShowsTheBillingAnswer()
    {
        Open("Button_Shop");
        string lConfirm = Screen("press Product_wormhole_3");
        // Tapping a product asks for confirmation first and shows the Yes button.
        Assert.Contains(Shown("BuyMessage", "3 special crystals: each opens the special wormhole. Buy it?"), lConfirm);
        Assert.Contains(Button("Menu_Store/Yes"), lConfirm);

        string lNo = Screen("press No");
        Assert.Contains(Shown("SelectItemMessage", "Select an item."), lNo);
        Assert.DoesNotContain("Menu_Store/Yes", lNo);

        // Tickets are held only up to the girls left to scratch (two).
        Gacha.SetTicketCount(2);
        string lOver = Screen("press Product_ticket_1");
        // The refusal appears both in the dialogue and in the store's message line, and no Yes
        // button is offered.
        Assert.Contains(Shown("Message", "You cannot hold more 1 gacha ticket."), lOver);
        Assert.Contains(Shown("BuyMessage", "You cannot hold more 1 gacha ticket."), lOver);
        Assert.DoesNotContain("Menu_Store/Yes", lOver);

        // This time Yes is pressed, which sends the purchase request.
        Run("press OK_ONLY", "wait 0.2", "press Product_transform_3", "press Yes");
        Assert.True(EL_Purchase.IsPurchaseRequest());
        string lRunning = Screen("press Product_rareup_3");
        // A second product tapped while the request runs is refused the same way.
        Assert.Contains(Shown("Message", "A purchase is in progress. Please wait."), lRunning);
        Assert.Contains(Shown("BuyMessage", "A purchase is in progress. Please wait."), lRunning);
        Assert.DoesNotContain("Menu_Store/Yes", lRunning);

        // The request ends as a failure: the request flag clears and no transformation item is
        // added.
        Assert.Contains(Shown("Message", "The purchase failed."), Screen("press OK_ONLY", "wait 0.5"));
        Assert.False(EL_Purchase.IsPurchaseRequest());
        Assert.Equal(0, Players.TransformationItemCount);

        string lClosed = Screen("press OK_ONLY", "wait 0.2", "press Menu_Store/BACK", "wait 0.2");
        Assert.DoesNotContain("panel: GUIManager/Menu_Store", lClosed);
        Assert.Contains(Button("Menu_Main/Button_Shop"), lClosed);
        // Closing the store also clears GameManager's open-menu flag.
        Assert.False(GameManager.GetInstance().IsOpenMenu);
    }

    [Fact]
    public void GachaUnlocksAGirlByWeightWithATicketAndOffersATicketWithout()
    {
        Gacha.SetTicketCount(1);
        Run("press Button_Shop", "wait 0.2");
        Assert.Contains(Shown("TicketCountValue", "1"), Open("SubMenu_Menu_Gacha"));

        // A draw of 3 out of Nana's 3 and Kaho's 1 falls on Kaho.
        int lSeed = Enumerable.Range(0, 100).First(s => { Random.seed = s; return Random.Range(0, 4) == 3; });
        // The seed is set again so the draw at Play starts from the same sequence.
        Random.seed = lSeed;
        Run("press Play");
        Assert.True(Players.GetPlayer(6).IsUnLocked);
        Assert.False(Players.GetPlayer(5).IsUnLocked);
        Assert.Equal(0, Gacha.GetTicketCount());
        ScratchUI lScratch = GameObject.Find("Menu_Gacha/Scratch/1").GetComponentInChildren<ScratchUI>();
        // Just after Play the last scratch cover of card 1 is still showing; a second later all
        // are hidden.
        Assert.False(lScratch.ScratchImages.Last().IsHidden());

        string lJoined = Screen("wait 1");
        Assert.True(lScratch.ScratchImages.All(i => i.IsHidden()));
        Assert.Contains(Shown("Message", "No.06 Kaho joined you!"), lJoined);
        Run("press OK_ONLY", "wait 0.2");
        // After OK the scratched card 1 has no ScratchUI left, while card 0 keeps its own.
        Assert.Null(GameObject.Find("Menu_Gacha/Scratch/1").GetComponentInChildren<ScratchUI>());
        Assert.NotNull(GameObject.Find("Menu_Gacha/Scratch/0").GetComponentInChildren<ScratchUI>());

        string lAsk = Screen("press Play");
        Assert.Contains(Shown("TicketCountValue", "0"), lAsk);
        // With no ticket left, Play offers to buy one instead of drawing; that purchase fails and
        // Nana stays locked.
        Assert.Contains(Shown("Message", "You have no ticket. Buy 1 gacha ticket?"), lAsk);
        Assert.Contains(Shown("Message", "The purchase failed."), Screen("press YES", "wait 0.5"));
        Assert.False(Players.GetPlayer(5).IsUnLocked);
    }

    [Fact]
    public void PartyMenuFillsSwapsAndPagesRefusesAnEmptySlotAndAppliesThePartyOnClosing()
    {
        string lMenu = Open("Button_Party");
        Assert.Contains(Shown("PartyPCName_LEFT", "Aya"), lMenu);
        Assert.Contains(Shown("PageNo", "1 / 2"), lMenu);
        Assert.Contains(Button("Menu_Party_Standby/PC_003/PlayerUI(Clone)"), lMenu);
        // The first page lists standby girls up to PC_003 only.
        Assert.DoesNotContain("PC_004/PlayerUI(Clone)", lMenu);

        Assert.Contains(Shown("PartyPCName_CENTER", "Mio"), Screen("press PartyIcon_CENTER/PlayerUI_Lock(Clone)", "press PC_002/PlayerUI(Clone)"));
        string lRefused = Open("Menu_Party/BACK");
        // A place is still empty, so BACK is refused and the menu stays open.
        Assert.Contains(Shown("Message", "Fill every place of the party."), lRefused);
        Assert.Contains("panel: GUIManager/Menu_Party", lRefused);

        string lPage2 = Screen("press OK_ONLY", "wait 0.2", "press Button_Next");
        Assert.Contains(Shown("PageNo", "2 / 2"), lPage2);
        Assert.DoesNotContain("Menu_Party_Standby/PC_", lPage2);
        // Next from the last page goes back to page 1.
        Assert.Contains(Shown("PageNo", "1 / 2"), Screen("press Button_Next"));

        // Aya, picked for the center, leaves the left to the center's Mio.
        string lSwapped = Screen("press PartyIcon_RIGHT/PlayerUI_Lock(Clone)", "press PC_003/PlayerUI(Clone)",
            "press PartyIcon_CENTER/PlayerUI(Clone)", "press PC_001/PlayerUI(Clone)");
        Assert.Contains(Shown("PartyPCName_LEFT", "Mio"), lSwapped);
        Assert.Contains(Shown("PartyPCName_CENTER", "Aya"), lSwapped);
        Assert.Contains(Shown("PartyPCName_RIGHT", "Rin"), lSwapped);

        // Closing the full party applies it to the field, with the center girl active.
        string lField = Open("Menu_Party/BACK");
        Assert.DoesNotContain("panel: GUIManager/Menu_Party", lField);
        Assert.Contains("party: LEFT Mio RANK1 A at", lField);
        Assert.Contains("party: CENTER Aya RANK1 A active at", lField);
        Assert.Contains("party: RIGHT Rin RANK1 A at", lField);
    }

    [Fact]
    public void GirlsBookUnlocksWithPointsAndShowsHerDetailStoriesAndTransformation()
    {
        PunitivePoint.Set(5);
        string lList = Open("Button_Book_Girl");
        Assert.Contains(Shown("UnlockPoints", "10pt"), lList);
        Assert.Contains(Shown("PageNo", "1 / 2"), lList);
        // Five points are short of the 10 asked, so she stays locked.
        Assert.Contains(Shown("Message", "You need 10 penalty points to unlock her."), Screen("press Item_3/Button_Unlock"));
        Assert.False(Players.GetPlayer(4).IsUnLocked);

        PunitivePoint.Set(15);
        Assert.Contains(Shown("Message", "Unlock her for 10 penalty points?"), Screen("press OK_ONLY", "wait 0.2", "press Item_3/Button_Unlock"));
        string lJoined = Open("YES");
        Assert.Contains(Shown("Message", "She joined you!"), lJoined);
        Assert.Contains(Shown("Name", "Saki"), lJoined);
        Assert.True(Players.GetPlayer(4).IsUnLocked);
        // Unlocking takes 10 of the 15 points, leaving 5.
        Assert.Equal(5, PunitivePoint.Get());

        // The special girls are scratched, not bought.
        string lPage2 = Screen("press OK_ONLY", "wait 0.2", "press Button_Next");
        Assert.Contains(Shown("PageNo", "2 / 2"), lPage2);
        Assert.Contains(Button("Menu_PC/Item_1/Button_Scratch"), lPage2);
        Assert.DoesNotContain("Button_Unlock", lPage2);

        // Aya is raised to RANK3 before her detail opens.
        Aya.SetParam(0, 1, ELEMENT_RANK.RANK3, true);
        Run("press Button_Prev");
        string lDetail = Open("Item_0/Icon/PlayerUI(Clone)");
        Assert.Contains("picture: CharacterImage shows Character_001_A", lDetail);
        Assert.Contains(Shown("TextName", "Aya"), lDetail);
        Assert.Contains(Button("Menu_PC_Detail/ScenarioButtonLocator_1/Button_Scenario_001"), lDetail);
        Assert.DoesNotContain("Button_Scenario_002", lDetail);
        // The second story's locator exists but carries no button, so it can't be pressed.
        Assert.Null(GameObject.Find("Menu_PC_Detail/ScenarioButtonLocator_2/Button_Scenario_002").GetComponent<EZGUI_Button>());
        // Aya's first story is marked as new.
        Assert.NotNull(GameObject.Find("Menu_PC_Detail/ScenarioButtonLocator_1/NewIcon(Clone)"));

        string lTransformed = Screen("press Button_Transform");
        Assert.Contains("picture: CharacterImage shows Character_001_B", lTransformed);
        Assert.Contains(Button("Menu_PC_Detail/Button_Nomal"), lTransformed);
        Assert.Contains("picture: CharacterImage shows Character_001_A", Screen("press Button_Nomal"));

        string lOff = Screen("press Button_UIOff");
        Assert.DoesNotContain("TextName", lOff);
        Assert.DoesNotContain("Button_Scenario_", lOff);
        // A second press of UIOff brings the name and story buttons back.
        Assert.Contains(Button("Menu_PC_Detail/ScenarioButtonLocator_1/Button_Scenario_001"), Screen("press Button_UIOff"));

        Assert.Contains(Shown("Message", "Play this story?"), Screen("press Button_Scenario_001"));
        Assert.Contains(Shown("Text", "Thank you for staying with me."), Screen("press YES", "wait 1.5"));
        // Playing story 001 clears the new mark on GetScenarios(1)[1], and its icon goes.
        Assert.False(Scenarios.GetScenarios(1)[1].IsNew());
        Assert.Null(GameObject.Find("Menu_PC_Detail/ScenarioButtonLocator_1/NewIcon(Clone)"));
    }

    [Fact]
    public void GirlsDetailFreesHerPictureAndTheNextGirlKeepsNoneOfHerStoryButtons()
    {
        Aya.SetParam(0, 1, ELEMENT_RANK.RANK3, true);
        Open("Button_Book_Girl");
        Open("Item_0/Icon/PlayerUI(Clone)");
        // The picture's texture is read while the detail is open.
        Texture lPicture = GameObject.Find("Menu_PC_Detail/CharacterImage").renderer.material.mainTexture;
        Assert.NotNull(lPicture);
        Assert.NotNull(GameObject.Find("Menu_PC_Detail/ScenarioButtonLocator_2/Button_Scenario_002"));
        Open("Menu_PC_Detail/BACK");
        // Leaving the detail frees that texture, and Unity's == then reports it as null.
        Assert.True(lPicture == null);

        // Mio's table ends with RANK1: one story, and Aya's other buttons go.
        Players.GetPlayer(2).RankUpTable = new[] { new Player.ElementRankSet { Rank = ELEMENT_RANK.RANK2 }, new Player.ElementRankSet { Rank = ELEMENT_RANK.RANK1 } };
        // The next girl's detail still opens with her name and the first story button.
        Assert.Contains(Shown("TextName", "Mio"), Open("Item_1/Icon/PlayerUI(Clone)"));
        Assert.NotNull(GameObject.Find("Menu_PC_Detail/ScenarioButtonLocator_0/Button_Scenario_000"));
        Assert.Null(GameObject.Find("Menu_PC_Detail/ScenarioButtonLocator_1/Button_Scenario_001"));
        Assert.Null(GameObject.Find("Menu_PC_Detail/ScenarioButtonLocator_2/Button_Scenario_002"));
    }

    [Fact]
    public void MonsterBookPagesTheFoundMonstersMarksTheNewAndTurnsADetailModel()
    {
        Enemy lGoblin = Enemies.GetEnemyParam(4);
        lGoblin.SetCount(2);
        string lList = Open("Button_Book_Monster");
        Assert.Contains(Shown("TextName", "Goblin"), lList);
        Assert.Contains(Shown("TextName", "???"), lList);
        // The completion rate is printed as a three-digit, zero-padded percentage.
        Assert.Contains(Shown("CompleteRate", "025 %"), lList);
        Assert.Contains(Shown("PageNo", "1 / 2"), lList);
        // Only the goblin's item, Item_3, carries the new icon; Item_0 has none.
        Assert.NotNull(GameObject.Find("Item_3/NewIconLocator/NewIcon(Clone)"));
        Assert.Null(GameObject.Find("Item_0/NewIconLocator/NewIcon(Clone)"));

        string lDetail = Open("MonsterUI_004");
        Assert.Contains(Shown("Name", "Goblin"), lDetail);
        Assert.Contains(Shown("Count", ":2"), lDetail);
        // Opening the detail clears the goblin's new mark and removes its icon from the list.
        Assert.False(lGoblin.IsNew());
        Assert.Null(GameObject.Find("Item_3/NewIconLocator/NewIcon(Clone)"));

        Transform lTurn = GameObject.Find("Menu_Monster_Detail_Model").transform;
        // The turning model is a controller for enemy 4, and the swipe sets its Y angle away from
        // 0.
        Assert.Equal(4, lTurn.GetComponentInChildren<EnemyController>().EnemyID);
        Run("swipe 100 400 300 400");
        Assert.NotEqual(0f, lTurn.localEulerAngles.y);

        // Leaving the detail removes the model from the dump.
        Assert.DoesNotContain("monster: Goblin", Open("Menu_Monster_Detail/BACK"));
        string lPage2 = Screen("press Button_Next");
        Assert.Contains(Shown("PageNo", "2 / 2"), lPage2);
        Assert.Contains(Shown("TextNumber", "No.007"), lPage2);
        // A monster never defeated has no detail.
        Assert.DoesNotContain("panel: GUIManager/Menu_Monster_Detail", Open("MonsterUI_005"));
    }

    [Fact]
    public void SuperRareDetailSwitches2DAnd3DAndOpensItsStoriesByDefeatCount()
    {
        Enemies.GetEnemyParam(7).SetCount(2);
        Run("press Button_Book_Monster", "wait 0.2", "press Button_Next");
        string lDetail = Open("MonsterUI_007");
        Assert.Contains("picture: CharacterImage shows Character_301_A", lDetail);
        // With two defeats counted, the next story is one defeat away; the second story's place
        // shows a lock button.
        Assert.Contains(Shown("TextSRareCount", "Next story in 1"), lDetail);
        Assert.Contains(Button("Menu_Monster_SRare/ScenarioButtonLocator_0/Button_Scenario_000"), lDetail);
        Assert.NotNull(GameObject.Find("Menu_Monster_SRare/ScenarioButtonLocator_1/ScenarioLockButton(Clone)"));

        string l3D = Screen("press Button_3D");
        Assert.Contains("monster: Lilith", l3D);
        Assert.Contains(Button("Menu_Monster_SRare/Button_2D"), l3D);
        // The 3D view shows the model in place of the picture, and the 2D button switches back.
        Assert.DoesNotContain("CharacterImage shows", l3D);
        string l2D = Screen("press Button_2D");
        Assert.Contains("picture: CharacterImage shows Character_301_A", l2D);
        Assert.DoesNotContain("monster: Lilith", l2D);

        Assert.Contains(Shown("Message", "Play this story?"), Screen("press Button_Scenario_000"));
        Assert.Contains(Shown("Text", "So you are the one who commands those girls."), Screen("press YES", "wait 1.5"));
        // Playing the first story clears its new mark.
        Assert.False(Scenarios.GetScenarios(301)[0].IsNew());
    }

    [Fact]
    public void EveryMonsterFoundPlaysTheCompleteAnimationInsteadOfTheRate()
    {
        // Counting every monster once makes the book complete.
        foreach (Enemy lEnemy in Enemies.EnemyParams) lEnemy.SetCount(1);
        Assert.DoesNotContain("CompleteRate", Open("Button_Book_Monster"));
        var lComplete = (AnimationComplete)Object.FindObjectOfType(typeof(AnimationComplete));
        Assert.True(lComplete.animation.IsPlaying("UI_Complete_Start"));
        Assert.False(lComplete.GetComponentInChildren<UIButton>().IsHidden());
        Run("wait 0.6");
        // After 0.6 s the start animation has given way to the looping one.
        Assert.True(lComplete.animation.IsPlaying("UI_Complete"));
        Run("press Menu_Monster/BACK", "wait 0.2");
        // Leaving the monster book stops the animation.
        Assert.False(lComplete.IsPlaying());
    }

    [Fact]
    public void HelpListsItsPagesMutesAndUnmutesAndOpensAScrollingPage()
    {
        string lHelp = Open("Button_Config");
        Assert.Contains(Shown("Menu_Help_Item_000", "How to fight"), lHelp);
        Assert.Contains(Shown("Menu_Help_Item_002", "Transformation"), lHelp);
        Assert.Contains(Button("Menu_Help/Button_Menu_Help_001"), lHelp);

        // The On buttons mute the music and the sound effects, and the buttons switch to Off.
        string lMuted = Screen("press Button_BGM_On", "press Button_SE_On");
        Assert.True(EL_Singleton<BGM>.GetInstance().IsMute());
        Assert.True(EL_Singleton<SE>.GetInstance().IsMute());
        Assert.Contains(Button("Menu_Help/Button_SE_Off"), lMuted);
        Run("press Button_BGM_Off", "press Button_SE_Off");
        Assert.False(EL_Singleton<BGM>.GetInstance().IsMute());
        Assert.False(EL_Singleton<SE>.GetInstance().IsMute());

        string lPage = Screen("press Button_Menu_Help_001", "wait 1.5");
        Assert.Contains("picture: 0 shows Help_001_0", lPage);
        Assert.Contains("picture: 1 shows Help_001_1", lPage);
        Assert.Contains(Button("Menu_Help_001/ScrollImages"), lPage);
        // The page hides the help menu's BACK.
        Assert.DoesNotContain(Button("Menu_Help/BACK"), lPage);
        // The 600-high window shows the first image whole and the top of the second.
        float lFirst = GameObject.Find("ScrollImages/0").GetComponent<UIButton>().height;
        // Precision 0 compares the two heights' sum with 600 after rounding to whole numbers.
        Assert.Equal(600.0, lFirst + GameObject.Find("ScrollImages/1").GetComponent<UIButton>().height, 0);
        // Image 1 stands below image 0; a finger on them lifts both, and past either end they spring back.
        string lImage0 = "image: GUIManager/Menu_Help_001/ScrollImages/0 at 240 ", lImage1 = lImage0.Replace("/0 at", "/1 at");
        Assert.Contains(lImage0 + "500", lPage);
        Assert.Contains(lImage1 + "200", lPage);
        string lScrolled = Screen("swipe ScrollImages 0 300");
        Assert.Contains(lImage0 + "684", lScrolled);
        Assert.Contains(lImage1 + "468", lScrolled);
        // Five seconds after the swipe, the first image has come to rest at 600.
        Assert.Contains(lImage0 + "600", Screen("wait 5"));
        // A swipe the other way, after the same wait, puts it back at 500.
        Assert.Contains(lImage0 + "500", Screen("swipe ScrollImages 0 -300", "wait 5"));

        string lBack = Open("Menu_Help_001/BACK");
        Assert.DoesNotContain("panel: GUIManager/Menu_Help_001", lBack);
        Assert.Contains(Button("Menu_Help/BACK"), lBack);
        // Each BACK closes one level, the page first and then the help menu.
        Assert.DoesNotContain("panel: GUIManager/Menu_Help", Open("Menu_Help/BACK"));
    }

    [Fact]
    public void DebugMenuButtonsChangeTheGame()
    {
        Open("Button_Debug");
        string lOn = Screen("press AllUnlock", "press DebugRender", "press Transformation", "press PlayerRight", "press PlayerRight",
            "press PlayerCreate", "press EnemyCreate", "wait 1.5");
        Assert.True(GameManager.IsAllUnlock());
        Assert.Contains(Shown("AllUnlock", "AllUnlock : True"), lOn);
        // With debug render on, the dump shows the FPS counter.
        Assert.Contains("text: FPS = \"FPS : 029", lOn);
        Assert.Contains(Shown("EnemyCount", "EnemyCount : 001"), lOn);
        // The two PlayerRight presses pick Rin, and she is created on the left, transformed and
        // active.
        Assert.Contains("party: LEFT Rin RANK1 B active", lOn);
        Assert.Contains("monster: Slime", lOn);
        // Three PlayerLeft presses before PlayerCreate take the left party line off the dump.
        Assert.DoesNotContain("party: LEFT", Screen("press PlayerLeft", "press PlayerLeft", "press PlayerLeft", "press PlayerCreate"));

        Run("press PunitivePointRight", "press PunitivePoint", "press SpecialItemRight", "press SpecialItemCountRight",
            "press SpecialItemCountRight", "press AddSpecialItem");
        Assert.Equal(10000, PunitivePoint.Get());
        // The two SpecialItemCountRight presses add two revival items.
        Assert.Equal(2, Enemies.RestorItemCount);

        // A story closes the menu; debug render keeps the information up.
        string lStory = Screen("press ScenarioRight", "press Scenario", "wait 1.5");
        Assert.Contains(Shown("Text", "I am getting used to fire magic."), lStory);
        Assert.Contains(Button("Menu_Main/Button_Debug"), lStory);
        Assert.DoesNotContain("Menu_Debug/AllUnlock", lStory);
        Assert.Contains("text: FPS", lStory);

        // InitializeGame puts the party back to Aya alone and clears the field, the points, the
        // items and the tutorial flag.
        string lReset = Screen("press BackButton", "wait 1.5", "press Button_Debug", "wait 0.2", "press InitializeGame", "wait 0.2");
        Assert.Contains("party: LEFT Aya RANK1 A active", lReset);
        Assert.DoesNotContain("monster:", lReset);
        Assert.Equal(0, PunitivePoint.Get());
        Assert.Equal(0, Enemies.RestorItemCount);
        Assert.False(GameData.IsTutorialFinish);

        Run("press Quit");
        // The debug Quit button quits the host.
        Assert.True(mHost.IsQuit);
    }

    /// <summary>Through the girls book's buttons the gacha and the party replace it: one menu is open at a time.</summary>
    [Fact]
    public void GirlsBookHandsOverToTheGachaAndThePartyClosingItself()
    {
        Run("press Button_Book_Girl", "wait 0.2", "press Button_Next");
        string lGacha = Open("Item_0/Button_Scratch");
        Assert.Contains("panel: GUIManager/Menu_Gacha", lGacha);
        Assert.DoesNotContain("panel: GUIManager/Menu_PC", lGacha);
        Assert.Contains(Button("Menu_Main/Button_Book_Girl"), Open("Menu_Gacha/BACK"));
        // Closing the gacha opened from the book brings back the main HUD with no menu open.
        Assert.False(GameManager.GetInstance().IsOpenMenu);

        Run("press Button_Book_Girl", "wait 0.2");
        string lParty = Open("Menu_PC/Button_Party");
        Assert.Contains("panel: GUIManager/Menu_Party", lParty);
        Assert.DoesNotContain("panel: GUIManager/Menu_PC", lParty);
        // The party menu replaces the book, and the open-menu flag stays set.
        Assert.True(GameManager.GetInstance().IsOpenMenu);
    }
}
