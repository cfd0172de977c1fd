/*
 * Loads each XML data file of the game into its singleton and checks that the data agrees with
 * itself and with the game scripts. Import<T> reads Scenes.DataPath/<TypeName>.xml, so a singleton
 * class name must match its file name. The tests then query the singletons through their static
 * lookups.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's data in data/, imported into its singletons as the scenes do.
/// </summary>
public class DataTests : EngineTest
{
    static T Import<T>() where T : EL_XMLImportSingleton<T>
    {
        // The object is inactive when the component is added, so under Unity's rules Awake waits
        // for the SetActive(true) below, after Import has filled the data.
        var lObject = new GameObject(typeof(T).Name);
        lObject.SetActive(false);
        T lSingleton = lObject.AddComponent<T>();
        lSingleton.XML = new TextAsset { text = File.ReadAllText(Path.Combine(Scenes.DataPath, typeof(T).Name + ".xml")) };
        lSingleton.Import();
        lObject.SetActive(true);
        return lSingleton;
    }

    [Fact]
    public void EachFileImportsAndBuildsItsMap()
    {
        Import<GameStrings>();
        Import<Scenarios>();
        Import<Magics>();
        Import<Players>();
        Import<Enemies>();
        Import<PurchaseManager>();

        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Error"));
        Assert.Equal(1, Magics.CurrentID);
        Assert.Equal("Aya", Players.GetPlayer(1).Name);
        Assert.True(Enemies.IsTrashID(1));
        Assert.Equal(ENEMY_TYPE.NOMAL, Enemies.GetEnemyParam(1).Type);
        // Distinct product types must equal the enum's size, so each ProductType value needs at
        // least one product.
        Assert.Equal(Enum.GetValues(typeof(PurchaseManager.ProductType)).Length,
            Import<PurchaseManager>().ProductList.Select(p => p.Type).Distinct().Count());
        Assert.Contains(Players.GetPlayers(), p => p.UnlockType == UNLOCK_TYPE.SPECIAL);
    }

    [Fact]
    public void EveryStringKeyTheScriptsAskForIsPresent()
    {
        Import<GameStrings>();
        // Joins every .cs file in the src folder beside data, then keeps each quoted literal
        // shaped like a key, e.g. "Dialog_CrystalUse" or "Tutorial_Start_01": a Dialog, Message,
        // Text or Gacha prefix, or Tutorial_ plus a capitalised word, then an underscore and more.
        string lSource = string.Join("\n", Directory.GetFiles(Path.Combine(Scenes.DataPath, "..", "src"), "*.cs").Select(File.ReadAllText));
        var lKeys = Regex.Matches(lSource, "\"((Dialog|Message|Text|Gacha|Tutorial_[A-Z][a-z]+)_[A-Za-z_0-9]+)\"").Cast<Match>()
            .Select(m => m.Groups[1].Value).Distinct().ToList();
        // These keys fall outside the pattern, so they are added by hand.
        lKeys.AddRange(new[] { "Menu_Help_Item_000", "Menu_Help_Item_001", "Menu_Help_Item_002" });

        // Guards against a wrong path or pattern silently matching almost nothing.
        Assert.True(lKeys.Count > 50);
        Assert.DoesNotContain(lKeys, k => GameStrings.GetString(k) == null);
        Assert.Equal("Open this wormhole for 2 hours?", string.Format(GameStrings.GetString("Dialog_CrystalUse"), 2));
    }

    [Fact]
    public void EveryElementAndRankHasItsMagic()
    {
        Import<Magics>();
        foreach (ELEMENT_TYPE lElement in Enum.GetValues(typeof(ELEMENT_TYPE)))
            foreach (ELEMENT_RANK lRank in Enum.GetValues(typeof(ELEMENT_RANK)))
            {
                // Resets to magic 1 before each lookup, so every pair starts from the same state.
                Magics.SetCurrentID(1);
                Magics.SetCurrentID(lElement, lRank);
                Magic lMagic = Magics.GetCurrentMagic();
                Assert.True(lMagic.Element == lElement && lMagic.ElementRank == lRank, lElement + " " + lRank);
            }
    }

    [Fact]
    public void StoriesLineUpWithWhatTheirReadersIndex()
    {
        Import<Scenarios>();
        Import<Players>();
        Import<Enemies>();

        Assert.True(Scenarios.GetScenarios(999)[0].Scenes.Length >= 2);
        foreach (Player lPlayer in Players.GetPlayers())
        {
            // A player has one scenario per step of its rank-up table, e.g. five entries give four
            // scenarios.
            Assert.Equal(lPlayer.RankUpTable.Length - 1, Scenarios.GetScenarios(lPlayer.ID).Length);
            lPlayer.SetParam(0, 0, ELEMENT_RANK.RANK4, true);
            Assert.False(lPlayer.IsNewScenario());
        }
        // Each non-scratch super-rare enemy needs one scenario per unlock count.
        foreach (Enemy lEnemy in Enemies.EnemyParams.Where(e => e.Type == ENEMY_TYPE.SUPERRARE && !e.IsScratch))
            Assert.Equal(lEnemy.ScenarioUnlockCounts.Length, Scenarios.GetScenarios(lEnemy.CharacterID).Length);
    }
}
