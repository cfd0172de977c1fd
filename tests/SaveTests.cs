/*
 * Drives the Main scene through host commands to check purchases, calls to the phone, and what
 * survives a restart. Each test begins after the constructor's Enter(). Purchase results are
 * queued with IABAndroid.SetNextAnswer before the action that reads them. Phone calls are checked
 * as strings recorded in AndroidJNI.Calls. Restart tests call mHost.Start() and then Enter()
 * again, so the second start reads what the first one wrote to PlayerPrefs.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Purchases end to end, the phone's calls, and saving across starts (a second start reads the first's PlayerPrefs).
/// </summary>
public class SaveTests : MainTest
{
    public SaveTests()
    {
        Enter();
    }

    /// <summary>Picks the special crystals in the store and says Yes: the next answer is the billing stand-in's.</summary>
    string Buy()
    {
        // The trailing "screen" makes the returned text hold what is shown one second after Yes,
        // which is where the purchase result appears.
        return Run("press Button_Shop", "wait 1", "press Menu_Store/Product_wormhole_3", "press Menu_Store/Yes", "wait 1", "screen");
    }

    [Fact]
    public void PaidOrderGrantsOnceAndSavesARefundTakesItBackAndNothingElsePays()
    {
        // No answer has been queued yet, so this first purchase must fail and grant nothing.
        Assert.Contains("The purchase failed.", Buy());
        Assert.Equal(0, WormHoles.SpecialCrystalCount);

        Run("press OK_ONLY", "wait 1");
        // With state 0 the order grants. The same order id with state 2, further down, produces
        // the refund message.
        IABAndroid.SetNextAnswer("order-1", "wormhole_3", 0);
        Assert.Contains("Thank you! You got 3 special crystals.", Run("press Menu_Store/Product_wormhole_3", "press Menu_Store/Yes", "wait 1", "screen"));
        Assert.Equal(3, WormHoles.SpecialCrystalCount);
        Assert.Equal(3, PlayerPrefs.GetInt("SpecialForceCrystal_Count"));
        // The tracking event name is the product id without its underscore: wormhole_3 is sent as
        // wormhole3.
        Assert.Contains("AdStoreTrackingEvent(\"wormhole3\")", AndroidJNI.Calls);

        Run("press OK_ONLY", "wait 1");
        // Replaying the same order id with state 0 must not grant again: the count stays at 3 and
        // no thank-you text appears.
        IABAndroid.SetNextAnswer("order-1", "wormhole_3", 0);
        EL_Purchase.TestRefundedProduct();
        Assert.DoesNotContain("Thank you!", Run("wait 1", "screen"));
        Assert.Equal(3, WormHoles.SpecialCrystalCount);

        // The same order with state 2 takes back all three crystals, so the count goes from 3 to
        // 0.
        IABAndroid.SetNextAnswer("order-1", "wormhole_3", 2);
        EL_Purchase.TestRefundedProduct();
        Assert.Contains("3 special crystals was refunded.", Run("wait 1", "screen"));
        Assert.Equal(0, WormHoles.SpecialCrystalCount);
    }

    [Fact]
    public void ResultQueuedAtQuitIsShownAtTheNextStart()
    {
        // The paid answer comes while the quit dialog holds the queue, and the game is closed before it shows.
        IABAndroid.SetNextAnswer("order-2", "ticket_1", 0);
        Run("key escape");
        Assert.True(EL_Purchase.PurchaseProduct("ticket_1"));
        Run("wait 1");
        // One result is still held in the manager's queue when quit runs, and the restarted game
        // shows it.
        Assert.Equal(1, EL_PurchaseManager.GetCount());
        Run("quit");
        mHost.Start();
        Enter();
        Assert.Contains("Thank you! You got 1 gacha ticket.", Run("wait 1", "screen"));
        Assert.Equal(1, Gacha.GetTicketCount());
    }

    [Fact]
    public void PhoneGetsTheAnalyticsEventEverySpanAndTheAdHiddenDuringATransformation()
    {
        AndroidJNI.Calls.Clear();
        Run("wait 60.5");
        // Single() also checks that no other phone call was made during the 60.5 seconds.
        Assert.Equal("GoogleAnalyticsEvent(\"In-Main View\", \"ActiveView\", \"Stay\", 0)", AndroidJNI.Calls.Single());
        // Setting the current point to the required amount lets YES in the character window start
        // a transformation. The ad is hidden during it and shown again after the tap.
        Aya.SetCurrentTransformPoint(Aya.TransformPoint);
        Run("press CHRWindow_1", "press YES", "wait 1");
        Assert.Equal("SetAdmobVisiblity(false)", AndroidJNI.Calls.Last());
        Run("wait 2", "tap 240 400", "wait 2");
        Assert.Equal("SetAdmobVisiblity(true)", AndroidJNI.Calls.Last());
        // Each event's Java strings go with its call, so the phone's 512 local references never fill.
        for (int i = 0; i < 200; i++) Native.GoogleAnalyticsEvent("In-Main View", "ActiveView", "Stay", 0);
    }

    [Fact]
    public void SecondStartRestoresWhatTheFirstSavedAndInitializeGameResets()
    {
        Players.AddTransformationItem(2);
        Gacha.SetTicketCount(1);
        PunitivePoint.Set(30);
        Aya.SetExp(20);
        Players.GetPlayer(4).IsUnLocked = true;
        Players.Generate(PlayerParty.PositionID.CENTER, 4, false);
        PlayerParty.Activate(PlayerParty.PositionID.CENTER);
        EL_Singleton<SE>.GetInstance().SetMute(true);
        // Expanding and picking wormhole 2 sets both CurrentID and AvailableTime, and both are
        // compared after the restart.
        Run("press Button_WormHoles_Expand", "wait 1", "press WormHole_2", "press YES", "wait 1");
        EnemyController lGoblin = Spawn(4);
        Spawn(5, 0);
        // The goblin is moved to x = 9, but after the restart the farthest monster is expected
        // back at x = 5.
        lGoblin.transform.localPosition = new Vector3(9, 0.1f, 0);
        // The device's region changes between the save and the next start.
        CultureInfo lCulture = CultureInfo.CurrentCulture, lDayFirst = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // The save is written under a day-first date pattern, then read under the original
        // culture. AvailableTime must still print the same.
        lDayFirst.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
        CultureInfo.CurrentCulture = lDayFirst;
        // Pausing writes the save. The original culture is restored before the restart reads it.
        Run("pause", "resume");
        CultureInfo.CurrentCulture = lCulture;
        DateTime lAvailable = WormHoles.AvailableTime;

        mHost.Start();
        Enter();
        Assert.Equal(2, Players.TransformationItemCount);
        Assert.Equal(1, Gacha.GetTicketCount());
        Assert.Equal(30, PunitivePoint.Get());
        Assert.Equal(20, Aya.CurrentExp);
        Assert.Contains("party: CENTER Saki RANK1 A active", Run("screen"));
        Assert.True(EL_Singleton<SE>.GetInstance().IsMute());
        Assert.Equal(2, WormHoles.CurrentID);
        Assert.Equal(lAvailable.ToString(), WormHoles.AvailableTime.ToString());
        EnemyController[] lMonsters = Monsters();
        Assert.Equal(2, lMonsters.Length);
        Assert.Equal(5f, lMonsters.Max(m => Mathf.Abs(m.transform.localPosition.x)), 3);
        Assert.Contains(lMonsters, m => m.EnemyID == 1 && m.OriginalID == 5);

        // InitializeGame from the debug menu resets punitive points to 0 and removes every
        // monster.
        Run("press Button_Debug", "wait 1", "press InitializeGame", "wait 1");
        Assert.Equal(0, PunitivePoint.Get());
        Assert.Empty(Monsters());
    }

    [Fact]
    public void NothingIsSavedBeforeTheTutorialEnds()
    {
        // Clearing all keys drops the first start's save. PrologueReaded = 1 skips the story at
        // the next start.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("PrologueReaded", 1);
        mHost.Start();
        Enter();
        PunitivePoint.Set(30);
        Run("pause", "quit");
        // Pause and quit before the tutorial ends must leave no PunitivePoint key behind.
        Assert.False(PlayerPrefs.HasKey("PunitivePoint"));
    }
}
