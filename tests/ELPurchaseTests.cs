using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ELPurchaseTests : EngineTest
{
    const int S = EL_PurchaseInformation.STATUS_SUCCEEDED, F = EL_PurchaseInformation.STATUS_FAILED,
        R = EL_PurchaseInformation.STATUS_REFUNDED, CR = EL_PurchaseInformation.STATUS_CANCEL_REFUNDED;

    // The manager saves in OnDestroy: tear down while this test's PlayerPrefs file is still current. An answer
    // set but not taken (a failed test) is used up, so it cannot leak into the next test.
    public override void Dispose()
    {
        IABAndroid.purchaseProduct("unused");
        Engine.Reset();
        IABAndroid.init(null);
        base.Dispose();
    }

    /// <summary>Builds the purchase objects as the game does; billing is reported supported on the next frame.</summary>
    static void Build(bool step = true)
    {
        var lPrefab = new GameObject("IABAndroidManager");
        lPrefab.SetActive(false);
        lPrefab.AddComponent<IABAndroidManager>();
        Engine.MakePrefab(lPrefab);
        var lObject = new GameObject("EL_Purchase");
        lObject.SetActive(false);
        lObject.AddComponent<EL_Purchase>().AndroidManager = lPrefab.GetComponent<IABAndroidManager>();
        lObject.SetActive(true);
        Make<EL_PurchaseManager>();
        EL_Purchase.Initialize("public-key");
        if (step) Engine.Step();
    }

    /// <summary>A purchase request answered, on the next frame, with this paid order.</summary>
    static void Paid(string order, string product = "gem")
    {
        IABAndroid.SetNextAnswer(order, product, 0);
        Assert.True(EL_Purchase.PurchaseProduct(product));
        Engine.Step();
    }

    /// <summary>
    /// The test refund request (it leaves the request flag alone) answered with this order: refunds and
    /// repeats do not clear the flag, so they are not sent as purchases.
    /// </summary>
    static void Notice(string order, int state, string product = "gem")
    {
        IABAndroid.SetNextAnswer(order, product, state);
        Assert.True(EL_Purchase.TestRefundedProduct());
        Engine.Step();
    }

    /// <summary>
    /// Resets the world and builds it again from the same PlayerPrefs file. With crash set, what the manager
    /// saves while being destroyed is thrown away: only what was on disk before survives.
    /// </summary>
    static void Reload(bool crash = false)
    {
        string lPath = PlayerPrefs.FilePath, lDisk = File.ReadAllText(lPath);
        Engine.Reset();
        if (crash) File.WriteAllText(lPath, lDisk);
        PlayerPrefs.FilePath = lPath;
        Build();
    }

    static List<(string, int)> Drain()
    {
        var lResult = new List<(string, int)>();
        for (EL_PurchaseInformation i; (i = EL_PurchaseManager.DequeueInformation()) != null;) lResult.Add((i.GetProductID(), i.GetStatus()));
        return lResult;
    }

    [Fact]
    public void PurchaseResultsAreQueuedOnALaterFrameOncePerOrderState()
    {
        Build();
        Assert.True(EL_Purchase.PurchaseProduct("gem"));
        Assert.Equal(0, EL_PurchaseManager.GetCount());
        Engine.Step();
        Assert.Equal(1, EL_PurchaseManager.GetCount());

        Paid("o1");
        Notice("o1", 0);
        Notice("o1", 2);

        Assert.Equal(new List<(string, int)> { ("gem", F), ("gem", S), ("gem", R) }, Drain());
    }

    [Theory]
    [InlineData(0, S)]
    [InlineData(1, CR)]
    [InlineData(2, R)]
    public void NewOrderIsQueuedWithTheStatusOfItsState(int state, int status)
    {
        Build();
        Notice("o1", state, "coin");
        Assert.Equal(new List<(string, int)> { ("coin", status) }, Drain());
    }

    [Fact]
    public void RefundSeenAgainIsNotQueuedButAnotherOrderIs()
    {
        Build();
        Notice("o1", 2);
        Notice("o1", 2);
        Assert.Equal(1, EL_PurchaseManager.GetCount());
        Notice("o2", 2);
        Assert.Equal(2, EL_PurchaseManager.GetCount());
    }

    [Fact]
    public void OrderEvictedFromTheFullRingCountsAsNew()
    {
        Build();
        for (int i = 0; i <= 128; i++) Paid("o" + i); // o128 takes the slot of o0
        Drain();

        Notice("o1", 0);
        Assert.Equal(0, EL_PurchaseManager.GetCount());
        Paid("o0");
        Assert.Equal(1, EL_PurchaseManager.GetCount());
    }

    [Fact]
    public void QueueAndOrderStatesSurviveAReload()
    {
        Build();
        Paid("o1");
        Assert.True(EL_Purchase.PurchaseProduct("coin"));
        Engine.Step();

        Reload();
        Notice("o1", 0);
        Assert.Equal(new List<(string, int)> { ("gem", S), ("coin", F) }, Drain());
    }

    [Fact]
    public void DequeueInformationPersistsTheShortenedQueue()
    {
        Build();
        foreach (string lProduct in new[] { "a", "b" })
        {
            Assert.True(EL_Purchase.PurchaseProduct(lProduct));
            Engine.Step();
        }
        Assert.Equal("a", EL_PurchaseManager.DequeueInformation().GetProductID());

        Reload(crash: true);
        Assert.Equal(new List<(string, int)> { ("b", F) }, Drain());
        Assert.Null(EL_PurchaseManager.DequeueInformation());

        Reload(crash: true);
        Assert.Equal(0, EL_PurchaseManager.GetCount());
    }

    [Fact]
    public void NothingCanBeRequestedBeforeBillingIsReportedSupported()
    {
        Assert.False(EL_Purchase.Is());
        Assert.False(EL_Purchase.IsPayment());
        Assert.False(EL_Purchase.PurchaseProduct("gem"));
        Assert.False(EL_Purchase.RestoreTransactions());

        Build(step: false);
        Assert.True(EL_Purchase.Is());
        Assert.False(EL_Purchase.IsPayment());
        Assert.False(EL_Purchase.PurchaseProduct("gem"));
        Assert.False(EL_Purchase.IsPurchaseRequest());

        Engine.Step();
        Assert.True(EL_Purchase.IsPayment());
        Assert.Equal(0, EL_PurchaseManager.GetCount());
    }

    [Fact]
    public void RequestsAreRefusedWhileAPurchaseRuns()
    {
        Build();
        Assert.True(EL_Purchase.PurchaseProduct("gem"));
        Assert.False(EL_Purchase.PurchaseProduct("coin"));
        Assert.False(EL_Purchase.TestPurchaseProduct());
        Assert.False(EL_Purchase.RestoreTransactions());

        Engine.Step();
        Assert.Equal(new List<(string, int)> { ("gem", F) }, Drain());
        Assert.True(EL_Purchase.PurchaseProduct("coin"));
    }

    [Fact]
    public void PurchaseIsRefusedWhileARestoreRuns()
    {
        Build();
        Assert.True(EL_Purchase.RestoreTransactions());
        Assert.False(EL_Purchase.RestoreTransactions());
        Assert.False(EL_Purchase.PurchaseProduct("gem"));
        Assert.False(EL_Purchase.TestPurchaseProduct());

        Engine.Step();
        Assert.True(EL_Purchase.PurchaseProduct("gem"));
    }
}
