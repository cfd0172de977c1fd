/*
 * Checks game rules by building just the components each rule needs: player experience and
 * transformation limits, magic selection, clamped counts, layer masks, gacha draws and the
 * handling of store purchase results. Build sets a component's fields while its object is inactive
 * so that Awake sees them. Purchase tests go through Shop, which builds strings, GUI, a dialog,
 * the billing objects and the shop, then Answer queues a store reply and runs a frame. A result
 * message opens the dialog, and the next result waits in EL_PurchaseManager's queue until the
 * dialog is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using PT = PurchaseManager.ProductType;

public class GameRulesTests : EngineTest
{
    // Torn down while this test's PlayerPrefs are current; an answer not taken is used up.
    public override void Dispose()
    {
        IABAndroid.purchaseProduct("unused");
        // The reset comes after the billing call and before the base deletes this test's
        // PlayerPrefs file.
        Engine.Reset();
        IABAndroid.init(null);
        base.Dispose();
    }

    // Fields set before Awake.
    static T Build<T>(Action<T> set) where T : Component
    {
        // The object starts inactive, so adding the component does not wake it before set has run.
        var lObject = new GameObject(typeof(T).Name);
        lObject.SetActive(false);
        T lComponent = lObject.AddComponent<T>();
        set(lComponent);
        lObject.SetActive(true);
        return lComponent;
    }

    // Row n of the table holds what rank n needs to move on.
    static Player NewPlayer(int id, ELEMENT_RANK rank = ELEMENT_RANK.RANK1, UNLOCK_TYPE unlock = UNLOCK_TYPE.NOMAL,
        int rate = 0, bool unlocked = false)
    {
        // With this table a rank-1 player moves on at 100 points and a rank-2 one at 200, as the
        // experience test shows.
        int[] lPoints = { 0, 100, 200, 300 };
        // Transform points cap at 10, and a transformation lasts 60 s.
        var lPlayer = new Player { ID = id, Element = ELEMENT_TYPE.FIRE, UnlockType = unlock, GachaRate = rate, TransformPoint = 10,
            TranformationSeconds = 60, RankUpTable = lPoints.Select((p, i) => new Player.ElementRankSet { Rank = (ELEMENT_RANK)(i + 1), UnlockPoints = p }).ToArray() };
        lPlayer.SetParam(0, 0, rank, unlocked);
        return lPlayer;
    }

    static Magic M(int id, ELEMENT_TYPE element, ELEMENT_RANK rank) => new Magic { ID = id, Element = element, ElementRank = rank };

    static void MakeMagics()
    {
        ELEMENT_TYPE F = ELEMENT_TYPE.FIRE, W = ELEMENT_TYPE.WATER;
        // FIRE RANK1 gives 1 and FIRE RANK2 gives 2; WATER RANK2 has two entries, 3 and 5; 4 is
        // the FIRE special magic.
        Build<Magics>(m => m.MagicList = new[] { M(1, F, ELEMENT_RANK.RANK1), M(2, F, ELEMENT_RANK.RANK2), M(3, W, ELEMENT_RANK.RANK2),
            M(4, F, ELEMENT_RANK.SPECIAL), M(5, W, ELEMENT_RANK.RANK2) });
    }

    // The active player of a party, as in battle.
    static Player InParty(Player player)
    {
        MakeMagics();
        var lParty = new GameObject("Party");
        lParty.SetActive(false);
        var lComponent = lParty.AddComponent<PlayerParty>();
        Transform Locator(string name) { var o = new GameObject(name); o.transform.parent = lParty.transform; return o.transform; }
        lComponent.LocatorLeft = Locator("L");
        lComponent.LocatorCenter = Locator("C");
        lComponent.LocatorRight = Locator("R");
        lParty.SetActive(true);
        // One player on the left slot, activated, so a rank change reselects the party's magic.
        PlayerParty.Set(PlayerParty.PositionID.LEFT, new GameObject("PC").transform, player);
        PlayerParty.Activate(PlayerParty.PositionID.LEFT);
        return player;
    }

    // ---- Player

    [Theory]
    [InlineData(false, 2)]
    [InlineData(true, 4)]
    public void ExperienceRaisesOneRankPerCallLosingTheOverflowAndReselectsTheMagic(bool transformed, int magic)
    {
        // Reaching rank 2 picks FIRE RANK2 magic 2, or the special magic 4 while transformed.
        Player lPlayer = InParty(NewPlayer(1));
        if (transformed) lPlayer.SetTransformationTime(DateTime.Now.AddSeconds(60));

        // 50 of rank 1's 100 points gives half.
        Assert.False(lPlayer.AddExp(50));
        Assert.Equal(0.5f, lPlayer.GetExpRate());
        // Reaching 300 raises the rank once and drops the extra 200 instead of carrying it.
        Assert.True(lPlayer.AddExp(250)); // 300 would pass RANK2's threshold too
        Assert.Equal(ELEMENT_RANK.RANK2, lPlayer.CurrentElementRank);
        Assert.Equal(0, lPlayer.CurrentExp);
        Assert.Equal(magic, Magics.CurrentID);

        // Rank 2 needs 200: 199 falls short and one more reaches it.
        Assert.False(lPlayer.AddExp(199));
        Assert.True(lPlayer.AddExp(1));
        Assert.Equal(ELEMENT_RANK.RANK3, lPlayer.CurrentElementRank);
    }

    [Fact]
    public void AtTheTopRankExperienceKeepsGrowingWithinItsBounds()
    {
        Player lPlayer = NewPlayer(1, ELEMENT_RANK.RANK4);
        // At the top rank AddExp never reports a rise, and the rate stays full.
        Assert.False(lPlayer.AddExp(500));
        Assert.Equal(500, lPlayer.CurrentExp);
        Assert.Equal(1f, lPlayer.GetExpRate());
        Assert.False(lPlayer.AddExp(Player.MAX_EXP));
        Assert.Equal(Player.MAX_EXP, lPlayer.CurrentExp);
        // Taking away more than is held stops at 0; the rank does not drop.
        lPlayer.AddExp(-Player.MAX_EXP - 1);
        Assert.Equal(0, lPlayer.CurrentExp);
        Assert.Equal(ELEMENT_RANK.RANK4, lPlayer.CurrentElementRank);
    }

    [Fact]
    public void TransformPointsAndCountStayInRangeAndReportWhatWasAdded()
    {
        Player lPlayer = NewPlayer(1);
        // The cap is 10: 8 fits, then only 2 of 5, and removing 15 takes the 10 held.
        Assert.Equal(8, lPlayer.AddTransformPoint(8));
        Assert.Equal(2, lPlayer.AddTransformPoint(5));
        Assert.Equal(1f, lPlayer.GetTransformPointRate());
        Assert.Equal(-10, lPlayer.AddTransformPoint(-15));
        Assert.Equal(0, lPlayer.GetCurrentTransformPoint());

        // The count is held between 0 and MAX_COUNT.
        lPlayer.AddTransformationCount(Player.MAX_COUNT + 5);
        Assert.Equal(Player.MAX_COUNT, lPlayer.TransformationCount);
        lPlayer.AddTransformationCount(-2000);
        Assert.Equal(0, lPlayer.TransformationCount);
    }

    [Fact]
    public void PlayerIsTransformedUntilItsTransformationEnds()
    {
        Player lPlayer = NewPlayer(1);
        Assert.Equal("A", lPlayer.GetTransformState());
        lPlayer.SetTransformationTime(DateTime.Now.AddSeconds(30));
        Assert.Equal("B", lPlayer.GetTransformState());
        // 30 s left of the 60 s transformation gives half, a little less once time has passed.
        Assert.InRange(lPlayer.GetTransformationTimeRate(), 0.49f, 0.5f);
        lPlayer.SetTransformationTime(DateTime.Now.AddSeconds(-1));
        Assert.Equal("A", lPlayer.GetTransformState());
    }

    // ---- Magics

    [Fact]
    public void MagicIsSelectedByElementAndRankAndOnlyAChoiceByIDClearsItsNewMark()
    {
        MakeMagics();
        // Awake selects magic 1 without marking it new.
        Assert.Equal(1, Magics.CurrentID);
        Assert.False(Magics.GetMagic(1).IsNew());

        Magics.SetCurrentID(ELEMENT_TYPE.WATER, ELEMENT_RANK.RANK2);
        Assert.Equal(5, Magics.CurrentID); // the last match wins
        Magics.SetCurrentID(ELEMENT_TYPE.WIND, ELEMENT_RANK.RANK1);
        Assert.Equal(5, Magics.CurrentID); // no match keeps the selection
        // A choice by element and rank marks magic 2 as new.
        Magics.SetCurrentID(ELEMENT_TYPE.FIRE, ELEMENT_RANK.RANK2);
        Assert.Equal(2, Magics.CurrentID);
        Assert.True(Magics.GetMagic(2).IsNew());

        // No magic has ID 0, so the selection stays at 2.
        Magics.SetCurrentID(0);
        Assert.Equal(2, Magics.CurrentID);
        Magics.SetCurrentID(3);
        Assert.False(Magics.GetMagic(3).IsNew());
        // Magic 2 is still new, so a new magic remains.
        Assert.True(Magics.IsNewMagic());
    }

    // ---- Counts and clamps

    [Fact]
    public void ItemCountsAndPointsStayWithinTheirBounds()
    {
        Players.SetTransformationItemCount(997);
        // 997 plus 5 stops at ITEM_MAX and subtracting 1000 stops at 0; the other counts behave
        // the same.
        Assert.Equal(Players.ITEM_MAX, Players.AddTransformationItem(5));
        Assert.Equal(0, Players.AddTransformationItem(-1000));
        WormHoles.SetSpecialCrystalCount(998);
        Assert.Equal(WormHoles.ITEM_MAX, WormHoles.AddSpecialCrystal(2));
        Enemies.SetRestorItemCount(1);
        Assert.Equal(0, Enemies.AddRestorItem(-3));
        Enemies.SetRareUpItemCount(990);
        Assert.Equal(Enemies.ITEM_MAX, Enemies.AddRareUpItem(10));

        // A negative count is stored as 0.
        Gacha.SetTicketCount(-3);
        Assert.Equal(0, Gacha.GetTicketCount());
        // Adding one past the maximum stops at TICKET_COUNT_MAX, so removing 5 leaves
        // TICKET_COUNT_MAX - 5.
        Gacha.AddTicketCount(Gacha.TICKET_COUNT_MAX + 1);
        Gacha.AddTicketCount(-5);
        Assert.Equal(Gacha.TICKET_COUNT_MAX - 5, Gacha.GetTicketCount());

        PunitivePoint.Set(PunitivePoint.MAX - 3);
        // Add returns what was actually added: only 3 fit below MAX.
        Assert.Equal(3, PunitivePoint.Add(10));
        // From MAX, a subtraction past zero removes only MAX, leaving 0.
        Assert.Equal(-PunitivePoint.MAX, PunitivePoint.Add(-PunitivePoint.MAX - 100));
        Assert.Equal(0, PunitivePoint.Get());
    }

    [Fact]
    public void LayerMaskHasOneBitPerLayer()
    {
        // ENEMY and PLAYER map to bits 8 and 9; a repeated layer still sets a single bit.
        Assert.Equal(0, (int)Game.CreateLayerMask());
        Assert.Equal((1 << 8) | (1 << 9), (int)Game.CreateLayerMask(Game.Layer.ENEMY, Game.Layer.PLAYER));
        Assert.Equal(1 << 16, (int)Game.CreateLayerMask(Game.Layer.ENEMY_DEAD, Game.Layer.ENEMY_DEAD));
    }

    // ---- Gacha

    static void MakePlayers(params Player[] players) => Build<Players>(p => p.PlayerList = players);

    static Menu_Gacha MakeGacha(int slots)
    {
        var lRoot = new GameObject("Gacha");
        lRoot.SetActive(false);
        var lScratch = new GameObject("Scratch");
        lScratch.transform.parent = lRoot.transform;
        // One ScratchUI per slot under the Scratch child, all in place before the menu wakes.
        for (int i = 0; i < slots; i++) new GameObject(i.ToString()).AddComponent<ScratchUI>().transform.parent = lScratch.transform;
        var lMenu = lRoot.AddComponent<Menu_Gacha>();
        lMenu.Scratch = lScratch.transform;
        lRoot.SetActive(true);
        return lMenu;
    }

    static EZGUI_Button PlayButton() => new GameObject("Play").AddComponent<EZGUI_Button>();

    // Play on a menu just opened (a running scratch blocks the menu until its dialog closes).
    static void Play(int slots) => MakeGacha(slots).OnButtonPressed(PlayButton());

    [Fact]
    public void PlayUnlocksALockedSpecialPlayerAndSpendsATicketOnlyThen()
    {
        // Only special-unlock players count toward GetCharacterCount, the one with rate 0
        // included; lNormal is not special.
        Player lZero = NewPlayer(1, unlock: UNLOCK_TYPE.SPECIAL, rate: 0), lA = NewPlayer(2, unlock: UNLOCK_TYPE.SPECIAL, rate: 5),
            lB = NewPlayer(3, unlock: UNLOCK_TYPE.SPECIAL, rate: 5), lNormal = NewPlayer(4, rate: 100);
        MakePlayers(lZero, lA, lB, lNormal);
        Assert.Equal(3, Gacha.GetCharacterCount());
        Gacha.SetTicketCount(3);

        Menu_Gacha lMenu = MakeGacha(3);
        // The first play unlocks one of the two rate-5 players and spends a ticket.
        lMenu.OnButtonPressed(PlayButton());
        Assert.True(lA.IsUnLocked ^ lB.IsUnLocked);
        Assert.Equal(2, Gacha.GetTicketCount());
        // A second press on the same menu is ignored, so the count of players left and the tickets
        // are unchanged.
        lMenu.OnButtonPressed(PlayButton()); // ignored while the card is being scratched
        Assert.Equal(2, Gacha.GetRestCharacterCount());
        Assert.Equal(2, Gacha.GetTicketCount());

        // A new menu draws the remaining rate-5 player.
        Play(3);
        Assert.True(lA.IsUnLocked && lB.IsUnLocked);
        Assert.Equal(1, Gacha.GetTicketCount());
        // Only the rate-0 player is left, so nothing is unlocked and no ticket is spent.
        Play(3); // only a rate of 0 is left
        Assert.False(lZero.IsUnLocked || lNormal.IsUnLocked);
        Assert.Equal(1, Gacha.GetTicketCount());
    }

    [Fact]
    public void PlaysDrawLockedPlayersInProportionToTheirRates()
    {
        // The unlocked player's rate of 1000 does not count; draws are between rates 1 and 3, so
        // about 300 of 400 should be lThree.
        Player lOne = NewPlayer(1, unlock: UNLOCK_TYPE.SPECIAL, rate: 1), lThree = NewPlayer(2, unlock: UNLOCK_TYPE.SPECIAL, rate: 3),
            lOwned = NewPlayer(3, unlock: UNLOCK_TYPE.SPECIAL, rate: 1000, unlocked: true);
        MakePlayers(lOne, lThree, lOwned);
        // A fixed seed makes the 400 draws the same on every run.
        UnityEngine.Random.seed = 7;
        int lThrees = 0;
        for (int i = 0; i < 400; i++)
        {
            // Both are relocked and a ticket is given each round, so every play draws again.
            lOne.IsUnLocked = lThree.IsUnLocked = false;
            Gacha.SetTicketCount(1);
            Play(3);
            Assert.True(lOne.IsUnLocked ^ lThree.IsUnLocked);
            if (lThree.IsUnLocked) lThrees++;
        }
        Assert.InRange(lThrees, 260, 340);
    }

    // ---- PurchaseManager

    EZGUI_Dialog mDialog;
    SpriteText mMessage;

    // Strings, GUI, a dialog, the billing objects, the shop; billing supported.
    void Shop(params PurchaseManager.Product[] products)
    {
        // Only these messages are needed: the format strings take the product name, e.g. "Bought
        // Pack".
        GameStrings.GameString S(string id, string value) => new GameStrings.GameString { ID = id, Value = value };
        Build<GameStrings>(g => g.GameStringList = new[] { S("Message_PurchaseSucceededFormat", "Bought {0}"),
            S("Message_PurchaseRefundedFormat", "Refunded {0}"), S("Message_PurchaseFailed", "Failed"),
            S("Message_PossessOverFormat", "Too many {0}") });
        Build<GUIManager>(g => g.BasedResolution = new Vector2(320, 480));
        var lDialogObject = new GameObject("Dialog");
        lDialogObject.SetActive(false);
        mMessage = new GameObject("Message").AddComponent<SpriteText>();
        mMessage.transform.parent = lDialogObject.transform;
        mDialog = lDialogObject.AddComponent<EZGUI_Dialog>();
        // The dialog starts closed, so IsBoot reports whether a result opened it.
        mDialog.DismissOnStart = true;
        lDialogObject.SetActive(true);

        // The inactive manager is registered as a prefab and handed to EL_Purchase.
        var lPrefab = new GameObject("IABAndroidManager");
        lPrefab.SetActive(false);
        lPrefab.AddComponent<IABAndroidManager>();
        Engine.MakePrefab(lPrefab);
        Build<EL_Purchase>(p => p.AndroidManager = lPrefab.GetComponent<IABAndroidManager>());
        Make<EL_PurchaseManager>();
        Build<PurchaseManager>(m => { m.ProductList = products; m.Dialog = mDialog; });
        // One frame lets the new objects start before any answer arrives.
        Engine.Step();
    }

    static PurchaseManager.Product P(PT type, int count = 3, string id = "item") => new PurchaseManager.Product { ID = id, Name = "Pack", Type = type, Count = count };

    // The store answers this order in this state (0 paid, 1 cancel-refunded, 2 refunded; -1 unpaid).
    static void Answer(string order, int state, string product = "item")
    {
        // A negative state makes a purchase request with no queued answer, which the test rows
        // show ends as "Failed".
        if (state < 0) Assert.True(EL_Purchase.PurchaseProduct(product));
        else
        {
            // The queued answer is taken on the refund check and handled on the next frame.
            IABAndroid.SetNextAnswer(order, product, state);
            Assert.True(EL_Purchase.TestRefundedProduct()); // leaves the request flag alone, as refunds do
        }
        Engine.Step();
    }

    void CloseDialog()
    {
        // The dialog is closed between two frames, so a waiting result is handled on the second.
        Engine.Step();
        mDialog.Terminate();
        Engine.Step();
    }

    /// <summary>
    /// Each product type with the getter and setter of the stock it adds to.
    /// </summary>
    static readonly Dictionary<PT, (Func<int> Get, Action<int> Set)> Stock = new Dictionary<PT, (Func<int>, Action<int>)> {
        [PT.WORMHOLE] = (() => WormHoles.SpecialCrystalCount, WormHoles.SetSpecialCrystalCount),
        [PT.TRANSFORM] = (() => Players.TransformationItemCount, Players.SetTransformationItemCount),
        [PT.RARE_UP] = (() => Enemies.RareUpItemCount, Enemies.SetRareUpItemCount),
        [PT.REVIVAL] = (() => Enemies.RestorItemCount, Enemies.SetRestorItemCount),
        [PT.TICKET] = (Gacha.GetTicketCount, Gacha.SetTicketCount) };

    /// <summary>
    /// Rows for a pack of 3 from 5 held: paid gives 8 and a message; a cancel refund takes 3 back
    /// silently; a refund takes 3 back with a message; unpaid leaves 5 and says "Failed".
    /// </summary>
    [Theory]
    [InlineData(0, 8, "Bought Pack")]
    [InlineData(1, 2, "")]
    [InlineData(2, 2, "Refunded Pack")]
    [InlineData(-1, 5, "Failed")]
    public void ResultStatusGrantsTakesBackOrLeavesTheItems(int state, int held, string message)
    {
        Shop(P(PT.TRANSFORM));
        Players.SetTransformationItemCount(5);
        Answer("o1", state);
        Assert.Equal(held, Players.TransformationItemCount);
        Assert.Equal(0, EL_PurchaseManager.GetCount());
        Assert.Equal(message, mMessage.Text);
        Assert.Equal(message != "", mDialog.IsBoot());
    }

    [Theory]
    [InlineData(PT.WORMHOLE)]
    [InlineData(PT.TRANSFORM)]
    [InlineData(PT.RARE_UP)]
    [InlineData(PT.REVIVAL)]
    [InlineData(PT.TICKET)]
    public void EachProductTypeIsGrantedAndRefundedInItsOwnStock(PT type)
    {
        Shop(P(type, 4));
        // Every stock starts at 10 so a grant to the wrong one would show.
        foreach (var lStock in Stock.Values) lStock.Set(10);
        Answer("o1", 0);
        CloseDialog();
        // A pack of 4 goes to its own stock only, and the refund takes it back to 10.
        foreach (var lStock in Stock) Assert.Equal(lStock.Key == type ? 14 : 10, lStock.Value.Get());
        Answer("o1", 2);
        Assert.Equal(10, Stock[type].Get());
    }

    [Fact]
    public void AnOpenDialogHoldsTheNextResultUntilItCloses()
    {
        Shop(P(PT.TRANSFORM));
        Players.SetTransformationItemCount(0);
        Answer("o1", 0);
        // The first result opens the dialog; the second waits in the queue, even over three more
        // frames.
        Answer("o2", 0);
        Engine.Step(3);
        Assert.Equal(3, Players.TransformationItemCount);
        Assert.Equal(1, EL_PurchaseManager.GetCount());

        // Closing the dialog lets the waiting result through, so 3 more are held and the queue is
        // empty.
        CloseDialog();
        Assert.Equal(6, Players.TransformationItemCount);
        Assert.Equal(0, EL_PurchaseManager.GetCount());
    }

    [Fact]
    public void RefundOfAnUnknownProductIsDroppedWithoutADialog()
    {
        Shop(P(PT.TRANSFORM));
        Players.SetTransformationItemCount(5);
        // "other" is in no product list, so nothing changes and no dialog opens.
        Answer("o1", 2, "other");
        Assert.Equal(5, Players.TransformationItemCount);
        Assert.Equal(0, EL_PurchaseManager.GetCount());
        Assert.False(mDialog.IsBoot());
    }

    [Fact]
    public void ItemsCanBeBoughtUpTo99AndTicketsUpToTheLockedSpecialPlayers()
    {
        // Two special players are still locked, so at most 2 tickets may be held; the unlocked one
        // and the normal one do not count.
        MakePlayers(NewPlayer(1, unlock: UNLOCK_TYPE.SPECIAL), NewPlayer(2, unlock: UNLOCK_TYPE.SPECIAL),
            NewPlayer(3, unlock: UNLOCK_TYPE.SPECIAL, unlocked: true), NewPlayer(4));
        Shop(P(PT.TRANSFORM, 4, "potion"), P(PT.TICKET, 1, "ticket"));
        // 95 plus a pack of 4 is 99, and 1 plus one ticket is 2, so both buys are allowed with no
        // message.
        Players.SetTransformationItemCount(95);
        Gacha.SetTicketCount(1);
        Assert.True(PurchaseManager.IsPossessable("potion"));
        Assert.True(PurchaseManager.IsPossessable("ticket"));
        Assert.False(mDialog.IsBoot());

        // 96 plus 4 would pass 99, so the buy is refused and the dialog shows the format with the
        // product name.
        Players.SetTransformationItemCount(96);
        Assert.False(PurchaseManager.IsPossessable("potion"));
        Assert.Equal("Too many Pack", mMessage.Text);
        // 2 plus one ticket would pass the 2 locked players.
        Gacha.SetTicketCount(2);
        Assert.False(PurchaseManager.IsPossessable("ticket"));
        Assert.True(mDialog.IsBoot());
    }
}
