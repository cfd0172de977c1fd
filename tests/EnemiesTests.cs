/*
 * Tests the monster lottery, the display caps, weak forms with their revival, and the collection
 * counts. World builds the scene these calls depend on: singletons, one worm hole whose spawns
 * turn weak after 60 s, a prefab registered for each monster, and a fixed random seed so draws
 * repeat. Party places players whose appearance tables give the draw weights. Draw runs one timed
 * spawn and then clears the field, so Share can count many independent draws. Some tests set
 * private state through reflection: GameManager's clock, the tutorial boot flag and the
 * special-party flag.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Set = Enemies.TrashMonstorIDSet;

public class EnemiesTests : EngineTest
{
    // Normal A, B, C; rare R; super rare S; their weak forms TN, TR, TS.
    const int A = 1, B = 2, C = 3, R = 10, S = 20, TN = 91, TR = 92, TS = 93;

    /// <summary>
    /// Fields are set while the object is inactive, so they are in place when Awake runs.
    /// </summary>
    static T Singleton<T>(Action<T> set = null) where T : Component
    {
        var lObject = new GameObject(typeof(T).Name);
        lObject.SetActive(false);
        T lComponent = lObject.AddComponent<T>();
        set?.Invoke(lComponent);
        lObject.SetActive(true);
        return lComponent;
    }

    static GameObject Prefab(string tag, Action<GameObject> add = null)
    {
        var lRoot = new GameObject("Prefab") { tag = tag };
        lRoot.SetActive(false);
        add?.Invoke(lRoot);
        return Engine.MakePrefab(lRoot);
    }

    /// <summary>
    /// Any type other than RARE and SUPERRARE gets the "Enemy_Nomal" tag, spelled as the code
    /// spells it.
    /// </summary>
    static string Tag(ENEMY_TYPE type) =>
        type == ENEMY_TYPE.RARE ? "Enemy_Rare" : type == ENEMY_TYPE.SUPERRARE ? "Enemy_SuperRare" : "Enemy_Nomal";

    /// <summary>The field: game manager, tutorial over, an empty party, worm hole 1 (weak after 60 s), monsters.</summary>
    static void World(int rareMax = 99, Set[] trash = null)
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("CrystalLocator");
        new GameObject("Center_Locator");
        // The chained assignment gives all four fields one and the same new GameObject.
        Singleton<ScenarioController>(s => s.Background = s.BackButton = s.ScenarioName = s.ScenarioText = new GameObject());
        Singleton<GameManager>();
        Make<SE>();
        Singleton<Players>(p => p.PlayerList = new[] { new Player { ID = 1 }, new Player { ID = 2 }, new Player { ID = 3 } });
        var lUI = new GameObject("UI");
        Singleton<Tutorial>(t =>
        {
            // One UIButton is added and shared by all five fields; TextMessage gets a SpriteText
            // on the same object.
            t.WindowMessage = t.ArrowCrystal = t.ArrowTransform = t.ArrowPartyPlayer = t.ArrowStandbyPlayer = lUI.AddComponent<UIButton>();
            t.TextMessage = lUI.AddComponent<SpriteText>();
        });
        Singleton<PlayerParty>();
        Singleton<WormHoles>(w => w.WormHoleList = new[] { new WormHole { ID = 1, TrashSeconds = 60 } });
        WormHoles.SetCurrentID(1, true);

        // IDs above 90, the three weak forms, are marked IsScratch; empty unlock counts mean no
        // scenario gates any monster.
        var lList = new[] { (A, ENEMY_TYPE.NOMAL), (B, ENEMY_TYPE.NOMAL), (C, ENEMY_TYPE.NOMAL), (R, ENEMY_TYPE.RARE),
            (S, ENEMY_TYPE.SUPERRARE), (TN, ENEMY_TYPE.NOMAL), (TR, ENEMY_TYPE.RARE), (TS, ENEMY_TYPE.SUPERRARE) }
            .Select(e => new Enemy { ID = e.Item1, Type = e.Item2, IsScratch = e.Item1 > 90, ScenarioUnlockCounts = new int[0] }).ToArray();
        foreach (Enemy e in lList)
            Resources.Register(string.Format(Enemies.ENEMY_PATH_FORMAT, e.ID), Prefab(Tag(e.Type), o => o.AddComponent<EnemyController>()));
        // Transporter prefab with a 0.5 s "Enemy_Transporting" clip; each timed spawn hands back a
        // Transporter.
        GameObject lTransporter = Prefab("Untagged", o =>
        {
            o.AddComponent<Transporter>();
            o.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, "Enemy_Transporting");
        });
        Singleton<Enemies>(e =>
        {
            e.EnemyList = lList;
            e.Transporter = lTransporter.GetComponent<Transporter>();
            e.RevivalEffect = Prefab("Untagged");
            // By default each type maps to its own weak form; a test may pass different sets.
            e.TrashMonstorIDs = trash ?? new[] { new Set { Enemytype = ENEMY_TYPE.NOMAL, TrashMonstorID = TN },
                new Set { Enemytype = ENEMY_TYPE.RARE, TrashMonstorID = TR }, new Set { Enemytype = ENEMY_TYPE.SUPERRARE, TrashMonstorID = TS } };
            // One value caps both rare and super-rare monsters; the rare-up item triples rare
            // rates for 60 s.
            e.RareMonstorMax = e.SuperRareMonstorMax = rareMax;
            e.RareUpItemRate = 3f;
            e.RareUpItemAvailableSeconds = 60;
        });
        // Item counts are reset to zero and the rare-up window to DateTime.MinValue, so no window
        // is open at the start.
        Enemies.SetRestorItemCount(0);
        Enemies.SetRareUpItemCount(0);
        Enemies.SetRareUpItemAvailableTime(DateTime.MinValue);
        UnityEngine.Random.seed = 7;
    }

    /// <summary>Appearance sets from pairs of monster ID and rate.</summary>
    static Player.AppearanceSet[] Rates(params int[] p) =>
        Enumerable.Range(0, p.Length / 2).Select(i => new Player.AppearanceSet { EnemyID = p[2 * i], AppearanceRate = p[2 * i + 1] }).ToArray();

    /// <summary>
    /// Rare table empty unless given; the super rare gets rate 1 with the given ID.
    /// </summary>
    static Player Member(Player.AppearanceSet[] normal, Player.AppearanceSet[] rare = null, int super = 0) =>
        new Player { AppearanceNomal = normal, AppearanceRare = rare ?? Rates(), SuperRareID = super, SuperRareRate = 1 };

    /// <summary>
    /// Positions past the given members are set to null, and members beyond the number of positions
    /// are left out.
    /// </summary>
    static void Party(params Player[] members)
    {
        for (int i = 0; i < PlayerParty.PartyPositions.Length; i++)
            PlayerParty.PartyPlayers[PlayerParty.PartyPositions[i]] = i < members.Length ? members[i] : null;
    }

    static EnemyController Monster(Transporter t) => t.GetTarget().GetComponent<EnemyController>();

    /// <summary>One timed spawn as the worm hole makes it; the drawn ID, or -1 when none. The field is cleared after.</summary>
    static int Draw(DateTime? at = null)
    {
        // A null transporter means nothing was drawn. The transporter is destroyed at once, so the
        // next draw starts from an empty field and never nears the cap.
        Transporter lTransporter = Enemies.Generate(at ?? DateTime.Now);
        int lID = lTransporter == null ? -1 : Monster(lTransporter).EnemyID;
        Enemies.DestroyAllEnemys();
        if (lTransporter != null) UnityEngine.Object.DestroyImmediate(lTransporter.gameObject);
        return lID;
    }

    /// <summary>
    /// Fraction of 400 draws that give this ID; the tests accept a band around the expected share.
    /// </summary>
    static double Share(int id, int draws = 400) => Enumerable.Range(0, draws).Count(_ => Draw() == id) / (double)draws;

    // ---- The lottery -------------------------------------------------------------------------

    [Theory]
    [InlineData(17, A)]
    [InlineData(18, C)]
    [InlineData(5, C)]
    public void AtNightTheNormalRatesAreReadInReverseAgainstTheSameMonsters(int hour, int expected)
    {
        World();
        Party(Member(Rates(A, 7, B, 0, C, 0)));
        // The private clock is set to half past the given hour. With weights A 7, B 0, C 0 read in
        // reverse at night, C gets 7 and every draw is C; at 17:30 the table is read as written
        // and every draw is A.
        typeof(GameManager).GetField("mNow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(GameManager.GetInstance(), new DateTime(2024, 5, 1, hour, 30, 0));
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal(expected, Draw()));
    }

    [Fact]
    public void DrawsFollowTheWeightsSummedOverThePartyAndAnEmptyTableGivesNoMonster()
    {
        World();
        Party(Member(Rates(A, 0, B, 0)));
        // All weights zero: no monster is drawn.
        Assert.Equal(-1, Draw());
        // A offered by two members: 1 + 2 against B's 1.
        Party(Member(Rates(A, 1, B, 1)), Member(Rates(A, 2)));
        // A's weights are summed over both members: 1 + 2 = 3 against B's 1, an expected share of
        // 0.75.
        Assert.InRange(Share(A), 0.68, 0.82);
    }

    [Theory]
    [InlineData(false, false, R)]
    [InlineData(false, true, R, S)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void RaresJoinAfterTheTutorialBootAndTheSuperRareOnlyForASpecialParty(bool boot, bool special, params int[] expected)
    {
        World();
        Party(Member(Rates(A, 0), Rates(R, 1), S));
        // IsBoot is set on the Tutorial instance; IsSpecialParty is static, hence the null target.
        typeof(Tutorial).GetProperty("IsBoot").SetValue(Tutorial.GetInstance(), boot);
        typeof(PlayerParty).GetProperty("IsSpecialParty").SetValue(null, special);
        // The distinct IDs over 40 draws: nothing at all during boot, R after it, and S as well
        // only for a special party.
        int[] lDrawn = Enumerable.Range(0, 40).Select(_ => Draw()).Distinct().OrderBy(i => i).ToArray();
        Assert.Equal(expected.Length == 0 ? new[] { -1 } : expected, lDrawn);
    }

    [Fact]
    public void ARareUpItemMultipliesOnlyTheRareRatesForItsWindow()
    {
        World();
        Party(Member(Rates(A, 1), Rates(R, 1)));
        // Weights 1 and 1: R's share near one half.
        Assert.InRange(Share(R), 0.42, 0.58);

        Assert.False(Enemies.ToUseRareUpItem());
        Assert.False(Enemies.IsAvailableRareUpItem());   // none owned: no window
        // Owning two items lets one be used: one is left and a window of about 60 s opens.
        Enemies.AddRareUpItem(2);
        Assert.True(Enemies.ToUseRareUpItem());
        Assert.Equal(1, Enemies.RareUpItemCount);
        Assert.True(Enemies.IsAvailableRareUpItem());
        Assert.InRange((Enemies.RareUpItemAvailableTime - DateTime.Now).TotalSeconds, 58, 60);
        Assert.InRange(Share(R), 0.68, 0.82);            // 1 x 3 against 1

        // Once the window has passed, the share falls back to near one half.
        Enemies.SetRareUpItemAvailableTime(DateTime.Now.AddSeconds(-1));
        Assert.InRange(Share(R), 0.42, 0.58);
    }

    [Theory]
    [InlineData(59, A, -1)]
    [InlineData(61, TN, A)]
    public void ASpawnCaughtUpPastItsTrashSecondsIsBornWeakRememberingTheDrawnMonster(int secondsAgo, int id, int original)
    {
        World();
        Party(Member(Rates(A, 1)));
        // 59 s ago is inside the 60 trash seconds, so A is born normal with OriginalID -1; 61 s
        // ago is past them, so TN is born remembering A and becomes a revival target.
        // AvailableTime is the spawn time plus 60 s in both cases.
        DateTime lAt = DateTime.Now.AddSeconds(-secondsAgo);
        EnemyController lMonster = Monster(Enemies.Generate(lAt));
        Assert.Equal((id, original), (lMonster.EnemyID, lMonster.OriginalID));
        Assert.Equal(lAt.AddSeconds(60), lMonster.AvailableTime);
        Assert.Equal(original != -1, Enemies.IsExistRevivalTarget());
    }

    // ---- Caps ----------------------------------------------------------------------------------

    [Fact]
    public void OnlyThirtyManagedMonstersAreShownWhileUnmanagedOnesBypassTheCap()
    {
        World();
        // ENEMY_MAX managed spawns fill the field; after that a normal or a weak spawn is refused,
        // but an unmanaged one, given false, is made and not counted.
        for (int i = 0; i < Enemies.ENEMY_MAX; i++) Assert.NotNull(Enemies.Generate(A));
        Assert.Null(Enemies.Generate(A));
        Assert.Null(Enemies.Generate(TN));
        Assert.NotNull(Enemies.Generate(A, false));
        Assert.Equal(Enemies.ENEMY_MAX, Enemies.AppearCount);
        EnemyController lUnmanaged = Enemies.Generate(A, false).GetComponent<EnemyController>();
        Enemies.ConvertToTrashMonster(lUnmanaged);          // no room for its weak form: nothing replaces it
        Assert.Equal(Enemies.ENEMY_MAX, Enemies.AppearCount);
        // Destroying all monsters resets the count, so managed spawns are allowed again.
        Enemies.DestroyAllEnemys();
        Assert.Equal(0, Enemies.AppearCount);
        Assert.NotNull(Enemies.Generate(A));
    }

    [Theory]
    [InlineData(R, TR)]
    [InlineData(S, TS)]
    public void RareCapsCountWeakFormsButNeverStopThem(int strong, int weak)
    {
        World(rareMax: 2);
        // With false the counter expects 1, the strong monster; with true it expects 3, that one
        // plus the two weak forms.
        Func<bool, int> lCount = strong == R ? (Func<bool, int>)Enemies.GetRareCount : Enemies.GetSuperRareCount;
        Assert.NotNull(Enemies.Generate(weak));
        Assert.NotNull(Enemies.Generate(strong));
        Assert.Null(Enemies.Generate(strong));            // one weak plus one strong fill the cap of 2
        // Weak forms are still made past the cap, and normal monsters are not counted against it.
        Assert.NotNull(Enemies.Generate(weak));
        Assert.NotNull(Enemies.Generate(A));             // normal monsters are not rare-capped
        Assert.Equal((1, 3), (lCount(false), lCount(true)));
    }

    // ---- Weak forms and revival -------------------------------------------------------------

    [Fact]
    public void TrashIDsComeFromTheFirstSetOfTheMonstersTypeAndMapToThemselves()
    {
        // The third set maps NOMAL a second time, to TS.
        World(trash: new[] { new Set { Enemytype = ENEMY_TYPE.NOMAL, TrashMonstorID = TN },
            new Set { Enemytype = ENEMY_TYPE.RARE, TrashMonstorID = TR }, new Set { Enemytype = ENEMY_TYPE.NOMAL, TrashMonstorID = TS } });
        // The first NOMAL set wins, so A maps to TN; with no SUPERRARE set, S maps to itself. A
        // weak form maps to itself, and any ID listed as a weak form counts as one.
        Assert.Equal((TN, TR, S), (Enemies.GetTrashID(A), Enemies.GetTrashID(R), Enemies.GetTrashID(S)));
        Assert.Equal((TN, TS), (Enemies.GetTrashID(TN), Enemies.GetTrashID(TS)));
        Assert.True(Enemies.IsTrashID(TS));
        Assert.False(Enemies.IsTrashID(A));
    }

    [Fact]
    public void ConversionReplacesTheMonsterWithItsWeakFormInPlaceRecordingTheOriginal()
    {
        World();
        // B is made first so the rare monster sits at index 1, the slot its weak form is expected
        // to take.
        Enemies.Generate(B);
        EnemyController lMonster = Monster(Enemies.Generate(R));
        lMonster.transform.localPosition = new Vector3(2, 5, 3);
        Enemies.ConvertToTrashMonster(lMonster);

        // The original is retagged and dropped from the list while the count stays at 2; the weak
        // form keeps the original's x and z, with y set to 0.1.
        Assert.Equal("Enemy_Destroyed", lMonster.gameObject.tag);
        Assert.Equal(2, Enemies.AppearCount);
        Assert.DoesNotContain(lMonster, Enemies.EnemyControllers);
        EnemyController lWeak = Enemies.EnemyControllers[1];
        Assert.Equal((TR, R, true), (lWeak.EnemyID, lWeak.OriginalID, lWeak.IsTrash()));
        Assert.Equal(EnemyState.IDLE, lWeak.GetFSMState());
        Assert.Equal(new Vector3(2, 0.1f, 3), lWeak.transform.parent.localPosition);
        Assert.True(Enemies.IsExistRevivalTarget());
    }

    [Fact]
    public void RevivalSpendsAnItemToTurnConvertedWeakFormsBackForAnHour()
    {
        World();
        Enemies.Generate(TN);                             // born weak: nothing to revive
        Assert.False(Enemies.IsExistRevivalTarget());
        Enemies.DestroyAllEnemys();
        Enemies.Generate(B);
        EnemyController lMonster = Monster(Enemies.Generate(A));
        Enemies.ConvertToTrashMonster(lMonster);
        Assert.True(Enemies.IsExistRevivalTarget());
        Enemies.EnemyControllers[1].transform.localPosition = new Vector3(1, 0, 4);   // where it walked to

        Enemies.RestoreToTrashMonsters();                 // no item: nothing happens
        Assert.True(Enemies.IsExistRevivalTarget());

        // One item revives every converted weak form and is used up.
        Enemies.AddRestorItem(1);
        Enemies.RestoreToTrashMonsters();
        Assert.Equal(0, Enemies.RestorItemCount);
        Assert.False(Enemies.IsExistRevivalTarget());
        var lLive = Enemies.EnemyControllers.Take(Enemies.AppearCount).ToArray();
        Assert.Equal(new[] { B, A }, lLive.Select(c => c.EnemyID));
        EnemyController lRevived = lLive[1];
        Assert.Equal(EnemyState.IDLE, lRevived.GetFSMState());
        // The revived monster is available for about an hour and keeps its walked-to x and z, with
        // y at 0.1.
        Assert.InRange((lRevived.AvailableTime - DateTime.Now).TotalSeconds, 3590, 3600);
        Assert.Equal(new Vector3(1, 0.1f, 4), lRevived.transform.parent.localPosition);

        Enemies.AddRestorItem(1);
        Enemies.RestoreToTrashMonsters();                 // used up even with no target
        Assert.Equal(0, Enemies.RestorItemCount);
        Assert.Equal(2, Enemies.AppearCount);
    }

    // ---- Collection and counts --------------------------------------------------------------

    [Fact]
    public void TheCompleteRateCountsDefeatedMonstersLeavingOutScratchOnesUnlessAllIsUnlocked()
    {
        World();
        // Of the five non-scratch monsters A, B, C, R and S, two have been defeated: 2 / 5 = 0.4.
        Enemies.GetEnemyParam(A).SetCount(3);
        Enemies.GetEnemyParam(R).SetCount(1);
        Enemies.GetEnemyParam(TN).SetCount(5);            // weak forms are scratch: in neither side
        Assert.Equal(2f / 5f, Enemies.GetCompleteRate(), 5);
        // With everything unlocked the rate is 1 whatever the counts.
        GameManager.SetAllUnlock(true);
        Assert.Equal(1f, Enemies.GetCompleteRate());
    }

    [Fact]
    public void DefeatAndItemCountsAreClampedToTheirRanges()
    {
        var lEnemy = new Enemy();
        // From 997, adding 5 stops at COUNT_MAX and returns the 2 actually added; subtracting 5000
        // returns -999 and leaves 0.
        lEnemy.SetCount(997);
        Assert.Equal(2, lEnemy.AddCount(5));
        Assert.Equal(Enemy.COUNT_MAX, lEnemy.GetCount());
        Assert.Equal(-999, lEnemy.AddCount(-5000));
        Assert.Equal(0, lEnemy.GetCount());

        // Unlike Enemy.AddCount, the item adders return the new count, clamped to the range from 0
        // to ITEM_MAX.
        Enemies.SetRestorItemCount(998);
        Assert.Equal(Enemies.ITEM_MAX, Enemies.AddRestorItem(5));
        Assert.Equal(0, Enemies.AddRestorItem(-5000));
        Enemies.SetRareUpItemCount(998);
        Assert.Equal(Enemies.ITEM_MAX, Enemies.AddRareUpItem(5));
        Assert.Equal(0, Enemies.AddRareUpItem(-5000));
    }
}
