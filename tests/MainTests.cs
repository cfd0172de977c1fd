/*
 * Drives the hosted Main scene through text commands passed to Run and checks the screen dumps Run
 * returns, together with the game's static state. MainTest sets the saved flags in its constructor
 * and opens the field with Enter. Its helpers bring in monsters, tap a world point, clear the
 * field and move the open wormhole's clock. Each test class builds on this: TutorialTests starts
 * from erased prefs, MainFieldTests loads a same-element party before entering, and MainSoloTests
 * enters with the saved party as it stands.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The host's Main scene after the tutorial: the title is tapped and the game starts, unpaced.
/// </summary>
public abstract class MainTest : HostTest
{
    protected MainTest()
    {
        // Both flags are written before any test body runs; the tutorial test erases them and
        // writes back only the prologue flag, so there the tutorial starts.
        PlayerPrefs.SetInt("PrologueReaded", 1);
        PlayerPrefs.SetInt("IsTutorialFinish", 1);
    }

    /// <summary>
    /// The tap at 240 400 is the same point the tests use to move dialogue on; the waits on either
    /// side let the title show and the field come up.
    /// </summary>
    protected void Enter() { Run("wait 1", "tap 240 400", "wait 1"); }

    /// <summary>
    /// Each call searches the scene again, so Clear sees monsters leave or arrive between taps.
    /// </summary>
    protected static EnemyController[] Monsters() { return (EnemyController[])Object.FindObjectsOfType(typeof(EnemyController)); }

    /// <summary>A monster brought in by a transporter, as a wormhole brings it, near the middle of the field.</summary>
    protected EnemyController Spawn(int iID, double iSeconds = 180)
    {
        // The transporter is placed before Transport runs, so the monster appears near the field's
        // middle where the tests can tap it.
        Transporter lTransporter = Enemies.Generate(iID);
        lTransporter.transform.localPosition = new Vector3(0, 0.1f, 1);
        // The monster's time is set before it is carried in, counting from now; with iSeconds 0
        // the time is already over when it lands.
        lTransporter.GetTarget().GetComponent<EnemyController>().AvailableTime = DateTime.Now.AddSeconds(iSeconds);
        lTransporter.Transport();
        // The controller is read from the transporter's target again after Transport, and 1.5 s
        // pass so it has settled before the caller taps it.
        EnemyController lMonster = lTransporter.GetTarget().GetComponent<EnemyController>();
        Run("wait 1.5");
        return lMonster;
    }

    protected string Tap(Vector3 iWorld)
    {
        Vector2 lPoint = Host.ScreenPoint(iWorld);
        // Invariant culture keeps the decimal point a dot whatever the machine's locale, so a
        // point of 240.5 is sent as "tap 240.5 …" and never "240,5". The command's output is
        // returned so a caller can add it to a screen dump.
        return Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", lPoint.x, lPoint.y));
    }

    /// <summary>
    /// Player ID 1 is the girl named Aya on the screen dumps.
    /// </summary>
    protected static Player Aya { get { return Players.GetPlayer(1); } }

    /// <summary>Taps the monsters one after another until none is left.</summary>
    protected void Clear()
    {
        // At most 80 rounds of 0.7 s each, about 56 s of game time; the loop ends early once no
        // monster is left.
        for (int i = 0; i < 80 && Monsters().Length > 0; i++)
        {
            Run("wait 0.1");
            // The count is checked again after the short wait, since the last monster may have
            // gone in between.
            if (Monsters().Length > 0) Tap(Monsters()[0].transform.position);
            Run("wait 0.6");
        }
        // Fails the test if monsters are still on the field after all 80 rounds.
        Assert.Empty(Monsters());
    }

    /// <summary>Moves one of the open wormhole's times, as if that many seconds had passed the other way.</summary>
    protected static void Shift(string iTime, double iSeconds)
    {
        // Looks up a public static property of WormHoles by name; the null target is what reading
        // and writing a static property takes.
        var lProperty = typeof(WormHoles).GetProperty(iTime);
        // A negative iSeconds moves the stored time back, so Shift("CalculateTime", -25) makes the
        // wormhole count 25 more seconds as gone.
        lProperty.SetValue(null, ((DateTime)lProperty.GetValue(null)).AddSeconds(iSeconds));
    }
}

public class TutorialTests : MainTest
{
    /// <summary>
    /// Taps the middle iTaps times, a second apart, then returns one screen dump; Next(4) moves
    /// four pages of dialogue on.
    /// </summary>
    string Next(int iTaps = 1)
    {
        for (int i = 0; i < iTaps; i++) Run("tap 240 400", "wait 1");
        return Run("screen");
    }

    [Fact]
    public void FirstStartRunsEveryTutorialStepAndThenSaves()
    {
        // Erasing every pref drops the tutorial flag the base constructor set; only the prologue
        // flag is written back.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("PrologueReaded", 1);
        Enter();
        Assert.Contains("Welcome!", Run("wait 1", "screen"));
        Assert.Contains("Here they come!", Next(4));
        Next();
        Assert.Contains("Monsters appeared!", Run("wait 3", "screen"));
        Next();
        // Four rounds of clearing the field and tapping on lead to the transformation step.
        for (int i = 0; i < 4; i++)
        {
            Clear();
            Run("wait 3", "tap 240 400", "wait 3");
        }
        Assert.Contains("Tap Aya's icon to transform.", Run("screen"));
        // The YES press confirms the transformation offered through Aya's window; the taps and
        // waits carry the scene past it.
        Run("press CHRWindow_1", "press YES", "wait 3", "tap 240 400", "wait 3");
        Assert.Contains("Transformed, she can defeat any monster", Run("screen"));
        Assert.Contains("Open the party menu.", Next(3));
        Assert.Contains("Pick the center place.", Run("press Button_Party", "wait 1", "screen"));
        Assert.Contains("Pick a girl to put there.", Run("press PartyIcon_CENTER/PlayerUI_Lock(Clone)", "wait 1", "screen"));
        Assert.Contains("Fill the right place too", Run("press PC_002/PlayerUI(Clone)", "wait 1", "screen"));
        // Fills the right place with PC_003 and leaves through BACK, which closes the party menu.
        Run("tap 240 400", "wait 1", "press PartyIcon_RIGHT/PlayerUI_Lock(Clone)", "press PC_003/PlayerUI(Clone)", "wait 1", "press BACK", "wait 2");
        Assert.Contains("party: RIGHT Rin", Run("screen"));
        Assert.Contains("pick one to open a wormhole", Next(3));
        // Moves the wormhole's AvailableTime a minute back before the wormhole list is opened.
        Shift("AvailableTime", -60);
        Run("wait 0.5", "press Button_WormHoles_Expand", "wait 1", "press WormHole_1", "press YES", "wait 3");
        // The finish flag is still false right after the wormhole opens; only the three taps that
        // follow set it.
        Assert.False(GameData.IsTutorialFinish);
        Next(3);
        Assert.True(GameData.IsTutorialFinish);
        Run("quit");
        // The center pick, PC_002, is read back from the prefs after quitting as player ID 2.
        Assert.Equal(2, PlayerPrefs.GetInt("Party_CENTER_PartyPlayerID"));
    }
}

public class MainFieldTests : MainTest
{
    public MainFieldTests()
    {
        // A party of three fire girls (Aya, Saki, Kaho): a same-element party.
        PlayerPrefs.SetInt("Party_CENTER_PartyPlayerID", 4);
        // The party is written to the prefs before Enter so it is in place when the field comes
        // up.
        PlayerPrefs.SetInt("Party_RIGHT_PartyPlayerID", 6);
        Enter();
    }

    [Fact]
    public void WormholeOpensWithItsCrystalBringsMonstersAndCloses()
    {
        Assert.Contains("button: GUIManager/Menu_Main/WormHole_1", Run("press Button_WormHoles_Expand", "wait 1", "screen"));
        Assert.Contains("Open this wormhole for 5 minutes?", Run("press WormHole_1", "screen"));
        string lOpen = Run("press YES", "wait 1", "screen");
        Assert.Contains("picture: Crystal_1(Clone) shows Crystal_1", lOpen);
        Assert.Contains("gauge: GUIManager/Menu_Main/WormHoleGage", lOpen);

        // With the calculation time 25 s back and 2 s of waiting, the wormhole has brought in
        // exactly two monsters.
        Shift("CalculateTime", -25);
        Run("wait 2");
        Assert.Equal(2, Enemies.AppearCount);
        // Moving AvailableTime back by the wormhole's whole AvailableSeconds ends its open span,
        // so the next frame shows no crystal and CurrentID drops to 0.
        Shift("AvailableTime", -WormHoles.GetWormHole(1).AvailableSeconds);
        string lClosed = Run("wait 1", "screen");
        Assert.DoesNotContain("Crystal_1", lClosed);
        Assert.Equal(0, WormHoles.CurrentID);
    }

    [Fact]
    public void SameElementPartyCastsTeamMagicAndATappedLocatorBecomesActive()
    {
        Assert.True(PlayerParty.IsSameElements);
        Assert.Equal(ELEMENT_RANK.TEAM, Magics.GetCurrentMagic().ElementRank);
        string lScreen = Run("screen");
        // Finds Kaho's party line in the dump and taps the coordinates written after " at "; a
        // line ending "… at 400 120" gives the command "tap 400 120", with +4 skipping " at ".
        string lRight = lScreen.Split('\n').First(l => l.StartsWith("party: RIGHT Kaho"));
        Run("tap " + lRight.Substring(lRight.IndexOf(" at ") + 4));
        Assert.Equal(PlayerParty.PositionID.RIGHT, PlayerParty.ActivePosition);
        Assert.Contains("party: RIGHT Kaho RANK1 A active", Run("screen"));
    }

    [Fact]
    public void AttackBurnsTrashAndAnUntransformedGirlCannotDefeatOthers()
    {
        EnemyController lTrash = Spawn(1);
        Tap(lTrash.transform.position);
        // A trash monster starts burning at once when tapped.
        Assert.Equal(EnemyState.HIT_BURNING, lTrash.GetFSMState());
        Run("wait 3");
        // Unity's == reports a destroyed object as null, so this passes once the burned monster
        // has been removed.
        Assert.True(lTrash == null);

        EnemyController lGoblin = Spawn(4);
        string lHit = Tap(lGoblin.transform.position) + Run("screen");
        // The Replace shortens the text object's name to "Clone" so the expected dump line can
        // name it that way.
        Assert.Contains("text: Clone = \"This monster is too strong! Transform to defeat it.\"", lHit.Replace("TextTryTransform(Clone)", "Clone"));
        Assert.NotEqual(EnemyState.HIT_BURNING, lGoblin.GetFSMState());
        // Passes when no UI_Information is found or when its try-transform part is showing; it
        // fails only if that part is hidden.
        Assert.False(Object.FindObjectOfType(typeof(UI_Information)) is UI_Information lInformation && lInformation.UITryTransform.IsHidden());
    }
}

public class MainSoloTests : MainTest
{
    public MainSoloTests()
    {
        Enter();
    }

    [Fact]
    public void TransformedGirlDefeatsAMonsterWhoseCrystalGivesExperienceAndRankUp()
    {
        // Fills Aya's transform points so her window offers the transformation.
        Aya.SetCurrentTransformPoint(Aya.TransformPoint);
        Assert.Contains("Transform now?", Run("press CHRWindow_1", "screen"));
        Assert.Contains("picture: CharacterImageB shows Character_001_B", Run("press YES", "wait 2", "screen"));
        Run("tap 240 400", "wait 2");
        Assert.Equal("B", Aya.GetTransformState());
        Assert.Equal(ELEMENT_RANK.SPECIAL, Magics.GetCurrentMagic().ElementRank);
        Assert.True(WormHoles.IsFeverTime());

        // Her experience is set just before the goblin falls, so this kill gives the level up and
        // RANK2.
        Aya.SetExp(45);
        EnemyController lGoblin = Spawn(4);
        Tap(lGoblin.transform.position);
        // Joins two dumps taken 3 s apart, so a line shown in either one matches.
        string lAfter = Run("wait 3", "screen") + Run("wait 3", "screen");
        Assert.Contains("text: LevelUpText = \"Level up!\"", lAfter);
        Assert.Equal(ELEMENT_RANK.RANK2, Aya.CurrentElementRank);
        Assert.Equal(10, PunitivePoint.Get());
        Assert.Contains("sound: BGM plays Transformation", lAfter);

        // Setting her transformation time to now ends it; a second later she is back in state A.
        Aya.SetTransformationTime(DateTime.Now);
        Run("wait 1");
        Assert.Equal("A", Aya.GetTransformState());
    }

    [Fact]
    public void AGirlRankingUpAgainWhileEveryGaugeShowsGetsHerNewGauge()
    {
        UI_Information lInformation = GameObject.FindGameObjectWithTag("UI_Information").GetComponent<UI_Information>();
        lInformation.SetLoveAdvances(PlayerParty.PositionID.LEFT, 1);
        lInformation.SetLoveAdvances(PlayerParty.PositionID.CENTER, 2);
        lInformation.SetLoveAdvances(PlayerParty.PositionID.RIGHT, 3);
        // LEFT gets a gauge a second time; the count stays at three, one gauge for each of the
        // three positions.
        lInformation.SetLoveAdvances(PlayerParty.PositionID.LEFT, 1);
        Run("wait 0.1");
        Assert.Equal(3, Object.FindObjectsOfType(typeof(LoveAdvances)).Length);
    }

    [Fact]
    public void SuperRareDefeatThatUnlocksAStoryShowsLoveAdvancesOpeningItsDetail()
    {
        EnemyController lLilith = Spawn(7);
        Assert.Contains("sound: BGM plays SuperRare", Run("wait 1", "screen"));
        // Aya's transformation is set to last 30 s more, and she is placed and made active on the
        // left before Lilith is tapped.
        Aya.SetTransformationTime(DateTime.Now.AddSeconds(30));
        Players.Generate(PlayerParty.PositionID.LEFT, 1, false);
        PlayerParty.Activate(PlayerParty.PositionID.LEFT);
        Run("wait 0.5");
        Tap(lLilith.transform.position);
        Run("wait 3");
        // One defeat of the super rare monster is counted.
        Assert.Equal(1, Enemies.GetEnemyParam(7).GetCount());
        Assert.Contains("button: UI_Information/UILoveAdvancesEnemy(Clone)/Button_LoveAdvances", Run("screen"));
        Assert.Contains("panel: GUIManager/Menu_Monster_SRare", Run("press Button_LoveAdvances", "wait 1", "screen"));
    }

    [Fact]
    public void SpecialItemsAskBeforeUseRefuseWhenUselessAndOpenTheStoreWhenNoneIsHeld()
    {
        Run("press Button_Items_Expand", "wait 1");
        // With no rare-up item held, the button opens the store panel instead of asking.
        Assert.Contains("panel: GUIManager/Menu_Store_RareUp", Run("press Button_RareUp", "wait 1", "screen"));
        Run("press BACK", "wait 1");
        Enemies.SetRareUpItemCount(2);
        Enemies.SetRestorItemCount(1);
        WormHoles.SetSpecialCrystalCount(1);
        Players.SetTransformationItemCount(1);

        Assert.Contains("Use a rare-up item?", Run("press Button_RareUp", "screen"));
        // The rare-up timer shows 9 minutes a second after use.
        Assert.Contains("number: GUIManager/Menu_Main/RareupTime/Minutes = 9", Run("press YES", "wait 1", "screen"));
        Run("press Button_Items_Expand", "wait 1", "press Button_RareUp", "press YES", "wait 1");
        Assert.Contains("The rare-up item is already working.", Run("screen"));
        Run("press OK_ONLY", "wait 1");
        Assert.Contains("There is no monster to revive.", Run("press Button_Revival", "press YES", "wait 1", "screen"));
        Run("press OK_ONLY", "wait 1");
        // A monster on the field makes the special crystal refuse; the crystal count stays at 1.
        Spawn(1);
        Assert.Contains("Defeat the monsters on the field first.", Run("press Button_WormHoleSpecial", "press YES", "wait 1", "screen"));
        Assert.Equal(1, WormHoles.SpecialCrystalCount);

        Assert.Contains("Transform now?", Run("press OK_ONLY", "wait 1", "press Button_Transform", "screen"));
        Run("press YES", "wait 2", "tap 240 400", "wait 2");
        Assert.Equal("B", Aya.GetTransformState());
        // The single transformation item is used up.
        Assert.Equal(0, Players.TransformationItemCount);
    }

    [Fact]
    public void MusicFollowsTheStoryAndTheBackgroundTheTimeOfDay()
    {
        string lScreen = Run("wait 4", "screen");
        Assert.Contains("sound: BGM plays Main", lScreen);
        // The expected background follows what IsNight returns while the test runs, so the check
        // holds day or night.
        Assert.Contains("picture: BackGround_Upper_" + (EL_Singleton<GameManager>.GetInstance().IsNight() ? "Night" : "Day"), lScreen);
        Scenarios.Play(Scenarios.GetScenarios(1)[0]);
        Assert.Contains("sound: BGM plays Scenario", Run("wait 2", "screen"));
        // BackButton leaves the story with the Button sound; 3 s later the Main music is back.
        Assert.Contains("sounds: SE played Button", Run("press BackButton", "wait 2", "screen"));
        Assert.Contains("sound: BGM plays Main", Run("wait 3", "screen"));
    }

    [Fact]
    public void MonsterTurnsIntoItsTrashFormWhenItsTimeEnds()
    {
        // A time of 0 s means the goblin's time is already over when it lands.
        EnemyController lGoblin = Spawn(4, 0);
        Run("wait 1");
        Assert.True(lGoblin == null);
        // Exactly one monster is left, its trash form, and Single fails if there is none or more
        // than one.
        Assert.True(Monsters().Single().IsTrash());
    }

    [Fact]
    public void ViewModeTurnsTheCameraWithInertia()
    {
        Transform lPivot = GameObject.Find("CameraPivot").transform;
        // In view mode the button swaps to Attack, which leads back out of it.
        Assert.Contains("button: GUIManager/Menu_Main/Button_Attack", Run("press Button_View", "screen"));
        Run("swipe 100 400 300 400");
        // The angle is read right after the swipe and again half a second later; the two differ
        // only if the camera is still turning on its own.
        float lTurned = lPivot.eulerAngles.y;
        Run("wait 0.5");
        Assert.NotEqual(0f, lTurned);
        Assert.NotEqual(lTurned, lPivot.eulerAngles.y);
        Assert.Contains("button: GUIManager/Menu_Main/Button_View", Run("press Button_Attack", "screen"));
    }

    [Fact]
    public void EscapeAsksToQuitNoClosesAndYesQuitsSaving()
    {
        Assert.Contains("Quit the game?", Run("key escape", "screen"));
        Assert.DoesNotContain("Quit the game?", Run("press NO", "wait 1", "screen"));
        // NO closes the prompt and the game keeps running.
        Assert.False(mHost.IsQuit);
        PunitivePoint.Set(7);
        Run("key escape", "press YES", "wait 1");
        Assert.True(mHost.IsQuit);
        // Starting the host again reads the prefs back, where the penalty points written on
        // quitting are 7.
        mHost.Start();
        Assert.Equal(7, PlayerPrefs.GetInt("PunitivePoint"));
    }

    [Fact]
    public void AMonsterHitAsTheGameQuitsCountsAsDefeatedEvenPastOneAlreadyDefeated()
    {
        EnemyController lFading = Spawn(4), lHit = Spawn(5);
        lFading.AttackedPlayerID = lHit.AttackedPlayerID = Aya.ID;
        // The first monster is destroyed before quitting, and both are put on the dead-enemy
        // layer, as a monster is just after a hit.
        Enemies.DestroyEnemy(lFading);
        lFading.gameObject.layer = lHit.gameObject.layer = (int)Game.Layer.ENEMY_DEAD;
        int lDefeated = Enemies.GetEnemyParam(5).GetCount();
        Run("quit");
        // The second monster's count rises by exactly one on quitting, read against the count
        // taken just before.
        Assert.Equal(lDefeated + 1, Enemies.GetEnemyParam(5).GetCount());
    }
}
