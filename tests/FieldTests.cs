/*
 * Exercises three areas: worm holes (spawn catch-up over elapsed time, crystals, the gauge, the
 * special and fever holes), the player party (placement on locators, same-element and special
 * checks, touch activation) and the viewer camera (translate, rotate, zoom and reset by mouse).
 * Each test builds its scene through the static helpers, which create objects inactive, set their
 * fields and then activate them. Engine.Step advances frames so updates run. The static fields are
 * filled by BuildHoles and read by later asserts, which works because the assembly turns off
 * parallel test runs.
 */
using System;
using UnityEngine;
using Xunit;
using P = PlayerParty.PositionID;

public class FieldTests : EngineTest
{
    /// <summary>
    /// IDs handed to WormHoles as SpecialID and FeverID; holes 1 and 2 are the ordinary ones.
    /// </summary>
    const int SPECIAL = 90, FEVER = 91;
    const ELEMENT_TYPE FIRE = ELEMENT_TYPE.FIRE, WATER = ELEMENT_TYPE.WATER;
    /// <summary>
    /// Read afresh at each use, so two reads in one test differ by the time between them; asserts
    /// that depend on it use ranges.
    /// </summary>
    static DateTime Now => DateTime.Now;

    /// <summary>
    /// Left inactive so a component added next can have its fields set before activation wakes it.
    /// </summary>
    static GameObject Inactive(string name) { var lObject = new GameObject(name); lObject.SetActive(false); return lObject; }

    /// <summary>The GameManager with the objects it looks up (camera at -10 z), and a GUIManager whose dialog is closed.</summary>
    static void BuildGame()
    {
        // At z -10 with no rotation the camera faces +z toward the origin, where the touch test
        // puts its locator.
        Make<Camera>("Main Camera").transform.position = new Vector3(0, 0, -10);
        GameObject.Find("Main Camera").tag = "MainCamera";
        new GameObject("CrystalLocator");
        new GameObject("Center_Locator");
        var lScenario = Inactive("ScenarioController").AddComponent<ScenarioController>();
        // All four scenario parts share one plain object, assigned before the controller is
        // activated.
        lScenario.Background = lScenario.BackButton = lScenario.ScenarioName = lScenario.ScenarioText = new GameObject("Part");
        lScenario.gameObject.SetActive(true);
        Make<GameManager>();
        // The dialog is added while its object is inactive, so the GUI manager starts with it
        // closed.
        var lGUI = Inactive("GUIManager").AddComponent<GUIManager>();
        lGUI.Dialog = Inactive("Dialog").AddComponent<EZGUI_Dialog>();
        lGUI.gameObject.SetActive(true);
    }

    /// <summary>An empty party with locators at x -2, 0 (turned 90 degrees, at z 3) and 2.</summary>
    static PlayerParty BuildParty()
    {
        // The party stays inactive until all three locators are assigned.
        var lParty = Inactive("PlayerParty").AddComponent<PlayerParty>();
        Transform Locator(float x, float z)
        {
            var lLocator = new GameObject("Locator").transform;
            lLocator.parent = lParty.transform;
            lLocator.position = new Vector3(x, 0, z);
            return lLocator;
        }
        lParty.LocatorLeft = Locator(-2, 0);
        lParty.LocatorCenter = Locator(0, 3);
        // Only the centre locator is turned, so the placement test can see a player take its
        // locator's rotation.
        lParty.LocatorCenter.rotation = Quaternion.Euler(0, 90, 0);
        lParty.LocatorRight = Locator(2, 0);
        lParty.gameObject.SetActive(true);
        return lParty;
    }

    /// <summary>Magics; the first (the default) matches no party below.</summary>
    static void BuildMagics()
    {
        Magic M(int id, ELEMENT_TYPE element, ELEMENT_RANK rank) => new Magic { ID = id, Element = element, ElementRank = rank };
        var lMagics = Inactive("Magics").AddComponent<Magics>();
        // With a full FIRE party the later entries are picked: ID 2 for same elements, 3 for the
        // special team, 1 for a lone rank-1 FIRE player.
        lMagics.MagicList = new[] { M(9, ELEMENT_TYPE.THUNDER, ELEMENT_RANK.RANK4), M(1, FIRE, ELEMENT_RANK.RANK1), M(2, FIRE, ELEMENT_RANK.TEAM),
            M(3, FIRE, ELEMENT_RANK.SPECIAL), M(4, WATER, ELEMENT_RANK.RANK1) };
        lMagics.gameObject.SetActive(true);
    }

    /// <summary>A player (rank 1) placed at the position with a controller that does not run.</summary>
    static PlayerController Place(P position, ELEMENT_TYPE element, int superRare)
    {
        // The ID is the position's integer value, so the three placed players have distinct IDs.
        var lPlayer = new Player { ID = (int)position, Element = element, SuperRareID = superRare };
        lPlayer.SetParam(0, 0, ELEMENT_RANK.RANK1, true);
        var lController = new GameObject("PC" + position).AddComponent<PlayerController>();
        // Disabled so the controller runs no updates of its own; only its state is read.
        lController.enabled = false;
        PlayerParty.Set(position, lController.transform, lPlayer);
        return lController;
    }

    // ---- WormHole, WormHoles

    static WormHoleGage sGage;
    /// <summary>
    /// Reassigned by every BuildHoles call, so each test sees its own crystal prefab and fever
    /// effect.
    /// </summary>
    static GameObject sFever, sCrystal;

    /// <summary>
    /// Every hole stays open 60 s; a spawn span is par over speed, e.g. par 6 at speed 2 gives 3 s.
    /// </summary>
    static WormHole Hole(int id, double par = 2, double speed = 1) => new WormHole { ID = id, AvailableSeconds = 60, GenerateParSeconds = par, GenerateSpeed = speed, Crystal = sCrystal };

    /// <summary>Holes 1, 2 (a 2 s span), special and fever. The party is empty: a spawn draws no monster, using up its span.</summary>
    static void BuildHoles(double par = 2, double speed = 1)
    {
        BuildGame();
        BuildParty();
        // Registered as a prefab, so its instances are named "Crystal(Clone)", which Crystals
        // counts.
        sCrystal = Engine.MakePrefab(Inactive("Crystal"));
        var lEffect = Inactive("Effect");
        // The template's (2, 1, 2) scale and its 10 s clips are what the fever test checks after
        // the effect is spawned.
        lEffect.transform.localScale = new Vector3(2, 1, 2);
        var lAnimation = new GameObject("Anim").AddComponent<Animation>();
        lAnimation.transform.parent = lEffect.transform;
        foreach (string lName in new[] { "Fever", "Special" }) lAnimation.AddClip(new AnimationClip { length = 10 }, lName);
        Engine.MakePrefab(lEffect);
        var lHoles = Inactive("WormHoles").AddComponent<WormHoles>();
        // Only hole 1 takes the test's par and speed; the others keep a 2 s span.
        lHoles.WormHoleList = new[] { Hole(1, par, speed), Hole(2), Hole(SPECIAL), Hole(FEVER) };
        lHoles.SpecialID = SPECIAL;
        lHoles.FeverID = FEVER;
        lHoles.TransportEffect = lEffect.transform;
        lHoles.FeverTimeEffect = sFever = Inactive("FeverEffect");
        lHoles.WormHoleGageObject = sGage = Inactive("Gage").AddComponent<WormHoleGage>();
        lHoles.gameObject.SetActive(true);
    }

    /// <summary>
    /// Counts every live transform named like a crystal clone, wherever it sits in the scene.
    /// </summary>
    static int Crystals() => Array.FindAll(UnityEngine.Object.FindObjectsOfType(typeof(Transform)), t => t.name == "Crystal(Clone)").Length;

    /// <summary>
    /// Worked rows: par 2, speed 1 gives spawns at 2, 4 and 6 s of the 7.5 s, so CalculateTime
    /// moves 6 s; par 6, speed 2 gives a 3 s span and spawns at 3 and 6 s; speed 0 gives no spawn.
    /// </summary>
    [Theory]
    [InlineData(2, 1, 6)]   // 7.5 s late at a 2 s span: three spawns, 1.5 s carried
    [InlineData(6, 2, 6)]   // a span of par seconds over speed: two spawns
    [InlineData(2, 0, 0)]   // zero speed: the span is infinite
    public void MissedSpawnsAreCaughtUpKeepingTheRemainder(double par, double speed, int caughtUp)
    {
        BuildHoles(par, speed);
        DateTime lStart = Now.AddSeconds(-7.5);
        // The hole ends 60 s ahead, so it is still open after the catch-up.
        WormHoles.SetUp(1, lStart, Now.AddSeconds(60));
        Engine.Step();
        Assert.Equal(lStart.AddSeconds(caughtUp), WormHoles.CalculateTime);
        Assert.True(WormHoles.IsAvailableCurrent);
        Assert.Equal(1, Crystals());   // a restored open hole gets its crystal
    }

    [Fact]
    public void NoTimePassesWhileAMenuIsOpenThenMissedSpawnsComeAtOnce()
    {
        BuildHoles();
        DateTime lStart = Now.AddSeconds(-4.5);
        WormHoles.SetUp(1, lStart, Now.AddSeconds(60));
        // While the menu flag is set, three frames leave CalculateTime at the start.
        GameManager.GetInstance().IsOpenMenu = true;
        Engine.Step(3);
        Assert.Equal(lStart, WormHoles.CalculateTime);
        GameManager.GetInstance().IsOpenMenu = false;
        // One frame after closing catches up both 2 s spans of the 4.5 s at once, leaving 0.5 s
        // carried.
        Engine.Step();
        Assert.Equal(lStart.AddSeconds(4), WormHoles.CalculateTime);
    }

    [Fact]
    public void ExpiredHoleCountsSpawnsOnlyUntilItsEndThenCloses()
    {
        BuildHoles();
        // Hole 1 is opened first so that a crystal exists before the expired setup.
        WormHoles.SetCurrentID(1, false);
        Assert.Equal(1, Crystals());
        DateTime lStart = Now.AddSeconds(-20.5);
        // The hole ran from 20.5 s ago to 10.5 s ago; five 2 s spans fill its 10 s, so counting
        // stops at its end rather than at now.
        WormHoles.SetUp(1, lStart, lStart.AddSeconds(10));   // ended 10.5 s ago: the fifth span ends with it
        Assert.False(WormHoles.IsAvailableCurrent);
        Assert.Equal(1, Crystals());   // no second crystal for a closed hole
        Engine.Step();
        Assert.Equal(lStart.AddSeconds(10), WormHoles.CalculateTime);
        // Once counted out, the hole closes: no current ID, an empty gauge, its crystal destroyed
        // and the gauge object disabled.
        Assert.Equal(0, WormHoles.CurrentID);
        Assert.Equal(0f, WormHoles.GaugeRate);
        Assert.Equal(0, Crystals());
        Assert.False(sGage.IsEnable());
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(SPECIAL, true)]
    public void GaugeShowsTheRemainingShareAtOnceOnlyForTheSpecialHole(int id, bool immediate)
    {
        BuildHoles();
        // 30 s left of the 60 s available gives a rate of 0.5, a little less once the frame's time
        // has passed.
        WormHoles.SetUp(id, Now, Now.AddSeconds(30));   // half of 60 s left
        Engine.Step();
        Assert.InRange(WormHoles.GaugeRate, 0.49f, 0.5f);
        Assert.Equal(WormHoles.GaugeRate, sGage.GetTargetRate());
        // An ordinary hole's gauge starts at 0 and moves toward the target; the special hole sets
        // it at once.
        Assert.Equal(immediate ? WormHoles.GaugeRate : 0f, sGage.GetCurrentRate());
        Assert.True(sGage.IsEnable());
    }

    [Fact]
    public void OpeningAHoleReplacesTheCrystalAndAnUnknownHoleClosesAll()
    {
        BuildHoles();
        WormHoles.SetCurrentID(1, false);
        GameObject lFirst = GameObject.Find("Crystal(Clone)");
        // Opening hole 2 destroys hole 1's crystal before making its own, so one stays.
        WormHoles.SetCurrentID(2, false);
        Assert.True(lFirst == null);
        Assert.Equal(1, Crystals());
        Assert.Equal(new Vector3(0, 1, 0), GameObject.Find("Crystal(Clone)").transform.position);
        Assert.Equal(2, WormHoles.CurrentID);
        // A newly opened hole starts its count now, with its full 60 s ahead.
        Assert.Equal(60, (WormHoles.AvailableTime - WormHoles.CalculateTime).TotalSeconds);
        // ID 77 is in no list, so the open hole closes and its crystal goes.
        WormHoles.SetCurrentID(77, false);
        Assert.Equal(0, WormHoles.CurrentID);
        Assert.False(WormHoles.IsAvailableCurrent);
        Assert.Equal(0, Crystals());
    }

    /// <summary>
    /// Rows: with no crystals the special hole is refused and hole 1 stays; with two, one is spent;
    /// a startup restore spends none even at zero.
    /// </summary>
    [Theory]
    [InlineData(0, false, 1, 0)]        // none left: refused, hole 1 stays open
    [InlineData(2, false, SPECIAL, 1)]  // costs one crystal
    [InlineData(0, true, SPECIAL, 0)]   // a startup restore is free
    public void SpecialHoleCostsOneCrystalUnlessRestoredAtStartup(int crystals, bool startup, int current, int left)
    {
        BuildHoles();
        WormHoles.SetCurrentID(1, false);
        WormHoles.SetSpecialCrystalCount(crystals);
        WormHoles.SetCurrentID(SPECIAL, startup);
        Assert.Equal(current, WormHoles.CurrentID);
        Assert.True(WormHoles.IsAvailableCurrent);
        Assert.Equal(left, WormHoles.SpecialCrystalCount);
    }

    [Fact]
    public void SpecialCrystalCountStaysWithinZeroAndTheItemMax()
    {
        // 998 plus 5 stops at ITEM_MAX; subtracting 2000 stops at 0.
        WormHoles.SetSpecialCrystalCount(998);
        Assert.Equal(WormHoles.ITEM_MAX, WormHoles.AddSpecialCrystal(5));
        Assert.Equal(0, WormHoles.AddSpecialCrystal(-2000));
    }

    [Fact]
    public void FeverShowsItsEffectsWhileOpenAndRunsTheEndAnimationWhenItCloses()
    {
        BuildHoles();
        WormHoles.SetCurrentID(1, false);
        Assert.False(WormHoles.IsFeverTime());
        // Opening the fever hole turns fever time on at once; its effect appears on the next
        // frame.
        WormHoles.SetCurrentID(FEVER, false);
        Assert.True(WormHoles.IsFeverTime());
        Engine.Step();
        Assert.True(sFever.activeSelf);
        Transform lEffect = GameManager.GetInstance().transform.Find("Effect(Clone)");
        // The spawned effect sits under the GameManager, with its x and z scaled by 6 and y by 3.
        Assert.Equal(new Vector3(12, 3, 12), lEffect.localScale);   // the template's (2, 1, 2) made 6 x 3 x 6
        Assert.Equal(0.1f, lEffect.position.y);
        Animation lAnimation = lEffect.GetComponentInChildren<Animation>();
        Assert.True(lAnimation.IsPlaying("Fever"));

        // Moving the fever hole's end into the past ends fever time before any frame runs.
        WormHoles.SetUp(FEVER, Now.AddSeconds(-2), Now.AddSeconds(-1));
        Assert.False(WormHoles.IsFeverTime());
        // The frame that closes the hole hides the fever object and moves the 10 s "Fever" clip to
        // 95%, 9.5 s, before it plays on.
        Engine.Step();
        Assert.False(sFever.activeSelf);
        Assert.Equal(0, WormHoles.CurrentID);
        Assert.InRange(lAnimation["Fever"].time, 9.5f, 9.5f + Time.deltaTime + 1e-4f);   // 95%, then this frame
    }

    // ---- PlayerParty

    class StateProbe : MonoBehaviour { public int Count; void UpdateState() { Count++; } }

    [Fact]
    public void PlayerIsPutOnItsLocatorKeepingItsScaleAndFoundById()
    {
        // The centre locator is at (0, 0, 3), turned 90 degrees.
        PlayerParty lParty = BuildParty();
        var lObject = new GameObject("PC");
        lObject.transform.localScale = new Vector3(2, 2, 2);
        var lPlayer = new Player { ID = 7 };
        PlayerParty.Set(P.CENTER, lObject.transform, lPlayer);
        Assert.Same(lParty.LocatorCenter, lObject.transform.parent);
        Assert.Equal(new Vector3(0, 0, 3), lObject.transform.position);
        Assert.Equal(lParty.LocatorCenter.rotation, lObject.transform.rotation);
        Assert.Equal(new Vector3(2, 2, 2), lObject.transform.localScale);
        Assert.Equal(7, PlayerParty.GetPlayerID(P.CENTER));
        Assert.Equal(P.CENTER, PlayerParty.GetPartyPosition(lPlayer));
        Assert.Equal(P.NONE, PlayerParty.GetPartyPosition(new Player { ID = 7 }));   // same ID, not in the party

        // Clearing a slot makes its player ID read as -1.
        PlayerParty.Set(P.CENTER, null, null);
        Assert.Equal(-1, PlayerParty.GetPlayerID(P.CENTER));
    }

    /// <summary>
    /// Rows: all FIRE with super rare 7 is a same-element special party, magic 2; a WATER centre
    /// keeps special but loses the team, leaving the active FIRE player's magic 1; super rare 0 or
    /// a differing 8 is not special; a transformed active player takes the special magic 3.
    /// </summary>
    [Theory]
    [InlineData(FIRE, 7, 7, 7, false, true, true, 2)]    // team magic
    [InlineData(WATER, 7, 7, 7, false, false, true, 1)]  // own rank magic
    [InlineData(FIRE, 0, 0, 0, false, true, false, 2)]   // no super rare is never special
    [InlineData(FIRE, 7, 7, 8, false, true, false, 2)]
    [InlineData(FIRE, 0, 0, 0, true, true, false, 3)]    // transformed: special magic over team magic
    public void FullPartyIsCheckedForSameElementsAndSpecialOnActivation(ELEMENT_TYPE center, int left, int middle, int right, bool transformed, bool same, bool special, int magic)
    {
        PlayerParty lParty = BuildParty();
        BuildMagics();
        // The probe counts UpdateState messages reaching the right locator; one activation gives
        // one.
        var lProbe = lParty.LocatorRight.gameObject.AddComponent<StateProbe>();
        PlayerController lLeft = Place(P.LEFT, FIRE, left);
        Place(P.CENTER, center, middle);
        Place(P.RIGHT, FIRE, right);
        // Sixty seconds ahead makes the left player transformed during activation.
        if (transformed) PlayerParty.PartyPlayers[P.LEFT].SetTransformationTime(Now.AddSeconds(60));
        PlayerParty.Activate(P.LEFT);
        Assert.Equal(P.LEFT, PlayerParty.ActivePosition);
        Assert.Equal(same, PlayerParty.IsSameElements);
        Assert.Equal(special, PlayerParty.IsSpecialParty);
        Assert.Equal(magic, Magics.CurrentID);
        Assert.Equal(PlayerState.ACTIVATE, lLeft.GetState());
        Assert.Equal(1, lProbe.Count);
    }

    [Fact]
    public void PartyBonusesNeedAllThreeSlotsAndAnEmptySlotOnlyMovesTheActivePosition()
    {
        BuildParty();
        BuildMagics();
        PlayerController lLeft = Place(P.LEFT, FIRE, 7);
        Place(P.CENTER, FIRE, 7);
        Place(P.RIGHT, FIRE, 7);
        // With all three slots filled by FIRE players of super rare 7, both flags are set.
        PlayerParty.Activate(P.CENTER);
        Assert.True(PlayerParty.IsSameElements && PlayerParty.IsSpecialParty);

        // Emptying a slot alone leaves the flags and magic as they were.
        PlayerParty.Set(P.RIGHT, null, null);
        PlayerParty.Activate(P.RIGHT);
        Assert.Equal(P.RIGHT, PlayerParty.ActivePosition);
        Assert.True(PlayerParty.IsSameElements && PlayerParty.IsSpecialParty);   // not rechecked
        // The left controller was never activated, since the centre one was.
        Assert.Equal(PlayerState.NONE, lLeft.GetState());

        // With only two slots filled, activating left clears both flags and picks the lone
        // player's rank-1 magic.
        PlayerParty.Activate(P.LEFT);
        Assert.False(PlayerParty.IsSameElements || PlayerParty.IsSpecialParty);
        Assert.Equal(1, Magics.CurrentID);
    }

    [Fact]
    public void TouchingALocatorActivatesItsPosition()
    {
        // The input manager is made first, before the game objects and party.
        Make<EL_InputManager>();
        BuildGame();
        PlayerParty lParty = BuildParty();
        // The left locator gets ID RIGHT, so a hit reports the ID held by its Locator component,
        // not the locator field it came from.
        GameObject lLocator = lParty.LocatorLeft.gameObject;   // moved straight ahead of the camera
        lLocator.transform.position = Vector3.zero;
        lLocator.layer = (int)Game.Layer.PC_LOCATOR;
        lLocator.AddComponent<BoxCollider>();
        lLocator.AddComponent<Locator>().ID = P.RIGHT;
        PlayerParty.Activate(P.CENTER);
        // Each touch presses for one frame, then releases over three.
        void Touch(Vector2 at)
        {
            foreach (bool lDown in new[] { true, false })
            {
                Input.SetTouch(lDown, at);
                Input.SetMouse(lDown, at);   // the party casts its ray from the mouse point
                Engine.Step(lDown ? 1 : 3);
            }   // the input manager reports a lifted finger for two frames
        }
        // Near the screen corner the ray misses the locator, so the centre stays active.
        Touch(new Vector2(20, 20));
        Assert.Equal(P.CENTER, PlayerParty.ActivePosition);
        // The screen centre casts straight down +z from the camera and hits the locator at the
        // origin.
        Touch(new Vector2(240, 400));
        Assert.Equal(P.RIGHT, PlayerParty.ActivePosition);
    }

    // ---- EasyViewerCamera (screen 480 x 800; the buttons lie along the top: Initialize 0-128, the grid 160-416)

    static Transform Viewer(Vector3 at)
    {
        // The component is added while inactive at the given spot, so it wakes already there.
        var lObject = Inactive("Viewer");
        lObject.transform.position = at;
        lObject.AddComponent<EasyViewerCamera>();
        lObject.SetActive(true);
        return lObject.transform;
    }

    /// <summary>
    /// Press at (100, 100), move by the offset, then release; each call is one frame.
    /// </summary>
    static void Drag(float dx, float dy)
    {
        Mouse(true, 100, 100);
        Mouse(true, 100 + dx, 100 + dy);
        Mouse(false, 0, 0);
    }

    static void Mouse(bool down, float x, float y) { Input.SetMouse(down, new Vector2(x, y)); Engine.Step(); }
    /// <summary>
    /// Screen y 768 is 32 px below the top of the 800 px screen, the row where the buttons lie.
    /// </summary>
    static void Click(float guiX) { Mouse(true, guiX, 800 - 32); Mouse(false, 0, 0); }

    /// <summary>
    /// Positions are compared to within a thousandth of a unit.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, actual.ToString()); }

    [Fact]
    public void DragMovesTheCameraAlongItsOwnAxesAtHalfRate()
    {
        Transform lCamera = Viewer(new Vector3(10, 0, 0));   // looks down -x, its right is +z
        Mouse(true, 100, 100);
        Near(new Vector3(10, 0, 0), lCamera.position);   // the press only records the point
        // A 20 x 10 px move at half rate gives 10 along the camera's right (+z) and 5 up.
        Mouse(true, 120, 110);
        Near(new Vector3(10, 5, 10), lCamera.position);
        // Release frames move nothing, wherever the mouse is.
        Mouse(false, 300, 300);
        Mouse(false, 0, 0);
        Near(new Vector3(10, 5, 10), lCamera.position);
    }

    [Fact]
    public void RotationDragOrbitsTheLookAtPoint()
    {
        Transform lCamera = Viewer(new Vector3(0, 0, -10));
        // 288 is the middle of the grid; picking it switches drags to orbiting.
        Click(288);
        // 90 px across turns the camera 90 degrees about the origin, so it ends on -x looking
        // along +x.
        Drag(90, 0);
        Near(new Vector3(-10, 0, 0), lCamera.position);
        Near(Vector3.right, lCamera.forward);
    }

    [Fact]
    public void ZoomMovesForwardNoFurtherThanTheLookAtPointButBackFreely()
    {
        Transform lCamera = Viewer(new Vector3(0, 0, -10));
        // 373 in the grid switches drags to zooming.
        Click(373);
        // Only the vertical part counts, at half rate: 4 px moves 2 forward.
        Drag(50, 4);
        Near(new Vector3(0, 0, -8), lCamera.position);
        // 40 px would move 20, but the camera stops at the origin it looks at.
        Drag(0, 40);
        Near(Vector3.zero, lCamera.position);
        // Dragging down moves 5 back, with no such limit.
        Drag(0, -10);
        Near(new Vector3(0, 0, -5), lCamera.position);
    }

    [Fact]
    public void InitializeButtonPutsTheCameraOnTheBackAxisAtItsFirstDistance()
    {
        // (0, 6, -8) lies 10 from the origin, which is the distance Initialize puts back on the -z
        // axis.
        Transform lCamera = Viewer(new Vector3(0, 6, -8));
        Drag(20, 20);
        Click(64);
        Near(new Vector3(0, 0, -10), lCamera.position);
        Near(Vector3.forward, lCamera.forward);
        Drag(20, 20);   // still translating: the button did not change the control type
        // The 20 x 20 drag shifts 10 right and 10 up, as before the reset.
        Near(new Vector3(10, 10, -10), lCamera.position);
    }
}
