// The example host's Main scene, built in code: the field (camera, ground, party locators, monsters and their
// prefabs), the singletons in an order where what an Awake reads already exists, and the GUI with its HUD and
// dialog. The menus are built in Menus.cs. Pictures are blank; clips have the names the scripts play.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>
    /// Game.Layer values cast once to ints, because GameObject.layer takes an int and the UI
    /// camera's culling mask is built by shifting 1 by one of them.
    /// </summary>
    const int LAYER_ENEMY = (int)Game.Layer.ENEMY, LAYER_UI = (int)Game.Layer.UI, LAYER_GROUND = (int)Game.Layer.GROUND;

    /// <summary>An inactive root, filled by the builder, then made a prefab (and registered when a path is given).</summary>
    static GameObject Prefab(string iName, Action<GameObject> iBuild, string iPath = null)
    {
        // The root is filled and made a prefab before it is returned, so callers always get a
        // finished prefab.
        GameObject lRoot = Inactive(iName);
        // A null builder is allowed and gives an empty prefab. PointGetEffect in BuildEnemies is
        // one such.
        if (iBuild != null) iBuild(lRoot);
        Engine.MakePrefab(lRoot);
        // Only prefabs given a path are registered, which is how the scripts load them by path.
        // Prefabs kept only in fields need no path.
        if (iPath != null) Resources.Register(iPath, lRoot);
        return lRoot;
    }

    /// <summary>An Animation with clips of these names and lengths; none plays by itself.</summary>
    static Animation Clips(GameObject iObject, float iLength, params string[] iNames)
    {
        // An Animation already on the object is reused, so a second call adds its clips to the
        // same component. Effect relies on this when it reads the component back.
        Animation lAnimation = iObject.GetComponent<Animation>() ?? Add<Animation>(iObject);
        // Nothing starts by itself. A script plays these clips by name, or the caller turns
        // automatic play back on, as Effect does.
        lAnimation.playAutomatically = false;
        // All clips of one call share the one length. For example, Clips(x, 0.3f, "A", "B") gives
        // two 0.3 s clips named A and B.
        foreach (string lName in iNames) lAnimation.AddClip(new AnimationClip { name = lName, length = iLength }, lName);
        return lAnimation;
    }

    /// <summary>An effect that plays its clip once and is destroyed at its end.</summary>
    static Transform Effect(string iName, string iPath = null)
    {
        return Prefab(iName, e =>
        {
            Add<AnimationEndDestroy>(e);
            // Automatic play starts only the Animation's default clip, and AddClip does not set
            // one. Without the next line the effect would never play, so AnimationEndDestroy would
            // never see an end.
            Clips(e, 0.5f, "Play").playAutomatically = true;
            e.GetComponent<Animation>().clip = e.GetComponent<Animation>().GetClip("Play");
        }, iPath).transform;
    }

    /// <summary>A material whose blank picture carries a name, so that the screen tells which one shows.</summary>
    static Material Shown(string iName)
    {
        // The texture is 1×1 and blank, and only its name matters. PrintScreen prints a renderer's
        // texture name as "picture: … shows Crystal_1", so tests can tell which background or
        // crystal is visible.
        return new Material(Mat(iName)) { mainTexture = new Texture2D(1, 1) { name = iName } };
    }

    /// <summary>A UI object on the UI layer.</summary>
    static GameObject UI(string iName, GameObject iParent)
    {
        GameObject lObject = Obj(iName, iParent);
        lObject.layer = LAYER_UI;
        return lObject;
    }

    static UIButton Sprite(string iName, GameObject iParent)
    {
        GameObject lObject = UI(iName, iParent);
        // Each sprite gets a collider beside its UIButton, like the other tappable UI objects
        // built here.
        Add<BoxCollider>(lObject);
        return Add<UIButton>(lObject);
    }

    /// <summary>Digits 0 to 9, each a sprite named after its digit.</summary>
    static Transform[] sDigits;

    static UI_Numbers Numbers(string iName, GameObject iParent, int iLength)
    {
        GameObject lObject = UI(iName, iParent);
        return Add<UI_Numbers>(lObject, n =>
        {
            // The digit slots are children named Digit0 to Digit(n-1); a length of 3 gives Digit0,
            // Digit1 and Digit2. PrintScreen orders them by localPosition.x, not by name, and
            // strips "(Clone)" from the child names to read the value.
            n.Locators = Enumerable.Range(0, iLength).Select(i => UI("Digit" + i, lObject).transform).ToArray();
            // This takes sDigits as it is when the counter is built, so the digit prefabs must
            // exist before any Numbers call.
            n.UINumbers = sDigits;
        });
    }

    static ViewItemCount ItemCount(GameObject iButton)
    {
        return Add<ViewItemCount>(iButton, v =>
        {
            // The buy icon and a three-digit counter are children of the item button itself.
            v.IconBuy = Sprite("IconBuy", iButton);
            v.ItemCount = Numbers("Count", iButton, 3);
        });
    }

    /// <summary>A character: the model linked in at Start, with the motions the states play.</summary>
    static GameObject Model(string iName, string iDefaultMotion)
    {
        return Prefab(iName + "_Model", m =>
        {
            // Attack and Deth are one-shot 0.5 s clips; the looping motions are added below with a
            // 1 s length.
            Animation lAnimation = Clips(m, 0.5f, "Attack", "Deth");
            foreach (string lLoop in new[] { "idle", "walk", "run" })
            {
                // The loops get WrapMode.Loop so the states can hold idle, walk or run for any
                // length of time.
                lAnimation.AddClip(new AnimationClip { name = lLoop, length = 1f, wrapMode = WrapMode.Loop }, lLoop);
            }
            Add<MeshFilter>(m);
            // The renderer uses the character's own material name, so each model's picture is
            // named after its character.
            Add<MeshRenderer>(m, r => r.sharedMaterial = Mat(iName));
        });
    }

    static void Character(GameObject iObject, string iName)
    {
        Add<Character>(iObject, c =>
        {
            c.DefaultMotionName = "idle";
            c.DefaultMotionFade = 0.1f;
            c.DefaultMoveSpeed = 1f;
            c.DefaultRotateSpeed = 180f;
            c.RunSpeed = 2f;
        });
        // Each call builds a new model prefab, so every player state and every enemy links its own
        // model. CreateOnAwake is false, so the model is not made when the character wakes.
        Add<EL_ObjectLinker>(iObject, l => { l.Object = Model(iName, "idle").transform; l.CreateOnAwake = false; l.RemoveClone = true; });
    }

    /// <summary>The prefabs the scripts load by path for the data's IDs.</summary>
    static void BuildResources()
    {
        foreach (Player lPlayer in Players.GetPlayers())
        {
            foreach (string lState in new[] { Players.TRANSFORM_STATE_BEFORE, Players.TRANSFORM_STATE_AFTER })
            {
                // Each state suffix is appended to the format before the player ID is filled in,
                // which gives one path per player per state.
                string lName = string.Format(Players.PLAYER_PATH_FORMAT + lState, lPlayer.ID);
                // The prefab is named after the last path segment: "A/B/C" gives "C". With no
                // slash, LastIndexOf returns -1, so the whole path becomes the name.
                Prefab(lName.Substring(lName.LastIndexOf('/') + 1), p =>
                {
                    p.layer = (int)Game.Layer.PLAYER;
                    Add<PlayerController>(p);
                    Character(p, lPlayer.Name);
                }, lName);
                // Every icon prefab is named PlayerUI. That is harmless because they are told
                // apart by their registered paths.
                Prefab("PlayerUI", p => { p.layer = LAYER_UI; Add<BoxCollider>(p); Add<UIButton>(p); },
                    string.Format(UI_PlayerIcon.PLAYER_UI_PATH_PREFIX + lState, lPlayer.ID));
            }
        }
        // One lock icon is shared by all players, outside the loop.
        Prefab("PlayerUI_Lock", p => { p.layer = LAYER_UI; Add<BoxCollider>(p); Add<UIButton>(p); }, UI_PlayerIcon.PLAYER_LOCK_UI_PATH);
        foreach (Enemy lEnemy in Enemies.EnemyParams)
        {
            string lPath = string.Format(Enemies.ENEMY_PATH_FORMAT, lEnemy.ID);
            Prefab(lPath.Substring(lPath.LastIndexOf('/') + 1), e =>
            {
                // Any type other than NOMAL or RARE falls through to Enemy_SuperRare. PrintScreen
                // counts monsters under these tags in its "objects:" line.
                e.tag = lEnemy.Type == ENEMY_TYPE.NOMAL ? "Enemy_Nomal" : lEnemy.Type == ENEMY_TYPE.RARE ? "Enemy_Rare" : "Enemy_SuperRare";
                e.layer = LAYER_ENEMY;
                Add<Rigidbody>(e);
                // Centre 0.5 with height 1 puts the capsule's bottom at the object's origin (0.5 −
                // 0.5 = 0), so an enemy placed at y 0 stands on the ground's top face.
                Add<CapsuleCollider>(e, c => { c.center = new Vector3(0, 0.5f, 0); c.radius = 0.4f; c.height = 1f; });
                Add<ZeroVelocity>(e);
                Add<EnemyController>(e);
                Character(e, lEnemy.Name);
            }, lPath);
        }
        Prefab("Attack_000", a =>
        {
            a.layer = (int)Game.Layer.ATTACK;
            Add<SphereCollider>(a, s => s.isTrigger = true);
            // A trigger reports contacts only when a rigidbody is involved. Being kinematic and
            // free of gravity, the attack stays where it is placed.
            Add<Rigidbody>(a, r => { r.isKinematic = true; r.useGravity = false; });
            Add<Attack_Range>(a, r => { r.BurningSeconds = 0.2f; r.DeathEffect = Effect("DeathEffect"); });
        }, "Objects/Attacks/Attack_000");
        foreach (Magic lMagic in Magics.MagicParams)
            Effect("Magic_" + lMagic.ID.ToString("000"), string.Format("Objects/Magics/Magic_{0:000}", lMagic.ID));
        foreach (string lPath in new[] { "Upper_Day", "Upper_Night", "Lower_Day", "Lower_Night" })
            Prefab("BackGround_" + lPath, b => Add<MeshRenderer>(b, r => r.sharedMaterial = Shown("BackGround_" + lPath)), "Objects/BG/BackGround_" + lPath);
    }

    static void BuildMain()
    {
        // The main camera is read after BuildCommon, which must leave Camera.main set.
        BuildCommon();
        Camera lMainCamera = Camera.main;
        GameObject lPivot = Obj("CameraPivot");
        // The camera hangs off the pivot 7 up and 9 back, pitched 35° down, so it moves with the
        // pivot that GameCamera is put on.
        lMainCamera.transform.parent = lPivot.transform;
        lMainCamera.transform.localPosition = new Vector3(0, 7, -9);
        lMainCamera.transform.localRotation = Quaternion.Euler(35, 0, 0);
        // An orthographic size of 400 is half the view height, so the UI camera sees 800 units.
        // That matches the GUIManager's 800-high BasedResolution, and its mask limits it to the UI
        // layer.
        Camera lUICamera = Add<Camera>(UI("UICamera", (GameObject)null), c => { c.orthographic = true; c.orthographicSize = 400; c.cullingMask = 1 << LAYER_UI; });
        lUICamera.transform.position = new Vector3(0, 0, -500);
        GameObject lGround = Obj("Ground");
        lGround.layer = LAYER_GROUND;
        lGround.transform.position = new Vector3(0, -0.5f, 0);
        // A box 1 high centred at y −0.5 puts the ground's top face at y 0, where the party
        // locators stand. Its 40 × 40 extent covers the field.
        Add<BoxCollider>(lGround, b => b.size = new Vector3(40, 1, 40));
        BuildScenarioController();
        GameObject lCrystalLocator = Obj("CrystalLocator");
        lCrystalLocator.transform.position = new Vector3(0, 3, -4);
        Obj("Center_Locator").transform.position = new Vector3(0, 1, -3);

        // The singletons come after the field objects above, which already exist when these wake.
        Singleton<GameManager>();
        Add<GameCamera>(lPivot, c => { c.UICamera = lUICamera; c.AngleRate = 0.3f; c.DecayRate = 0.9f; c.SamplingCount = 4; });
        Singleton<BGM>(b =>
        {
            Add<AudioSource>(b.gameObject);
            b.Main = Clip("Main", 60);
            b.Transformation = Clip("Transformation", 60);
            b.SuperRare = Clip("SuperRare", 60);
            b.Scenario = Clip("Scenario", 60);
        });
        Singleton<Native>(n => n.ActiveEventSpan = 60);
        // The Android manager is its own prefab, and the purchase singleton holds its component.
        Singleton<EL_Purchase>(p => p.AndroidManager = Prefab("IABAndroidManager", m => Add<IABAndroidManager>(m)).GetComponent<IABAndroidManager>());
        Singleton<EL_PurchaseManager>();
        XmlSingleton<GameStrings>();
        XmlSingleton<Magics>();

        // The digit prefabs are named "0" to "9" after their digits. They are built before the HUD
        // because every Numbers call copies this array.
        sDigits = Enumerable.Range(0, 10).Select(d => Prefab(d.ToString(), o => { o.layer = LAYER_UI; Add<SpriteRoot>(o); }).transform).ToArray();
        // The GUI is filled while inactive and activated only at the end of BuildMain. Its scripts
        // wake after the singletons built in between, and after it has been moved aside.
        GameObject lGUI = Inactive("GUIManager");
        lGUI.layer = LAYER_UI;
        // A 480 × 800 base resolution, as described for the UI camera.
        GUIManager lManager = Add<GUIManager>(lGUI, g => g.BasedResolution = new Vector2(480, 800));
        Menu_Main lMain = BuildHUD(lGUI);
        lManager.Main = lMain;
        lManager.Dialog = BuildDialog(lGUI);
        GameObject lTransformation = BuildTransformation(lGUI);
        // Players needs the Transformation component, so it is created only after the cut-in is
        // built.
        XmlSingleton<Players>(p => p.UITransformation = lTransformation.GetComponent<Transformation>());
        XmlSingleton<Enemies>(BuildEnemies);
        // This reads the player and enemy lists, so it comes after the Players and Enemies
        // singletons.
        BuildResources();
        // The menus are built before the tutorial, which looks up Menu_Party among the GUI's
        // children.
        BuildMenus(lGUI);
        BuildWormHoles(lMain);
        BuildParty();
        Singleton<Attacker>(a => { a.UICamera = lUICamera; a.MaxWeight = 5; a.AttackEffect = Effect("AttackEffect"); });
        BuildTutorial(lGUI);
        BuildInformation();
        Singleton<BackGroundChanger>(b =>
        {
            b.BG_Locator_Upper = Obj("BG_Locator_Upper", b).transform;
            b.BG_Locator_Lower = Obj("BG_Locator_Lower", b).transform;
        });
        // The purchase manager reuses the one dialog the GUIManager holds.
        XmlSingleton<PurchaseManager>(p => p.Dialog = lManager.Dialog);
        // No layout ships: the GUI's colliders stand aside, where no tap on the field reaches them (press works).
        lGUI.transform.position = new Vector3(10000, 0, 0);
        lGUI.SetActive(true);
        // GameData comes last, once everything it might save exists.
        Singleton<GameData>(d => d.AutoSaveSpan = 30);
    }

    /// <summary>The HUD: Menu_Main and every field it reads, its buttons named as it compares them.</summary>
    static Menu_Main BuildHUD(GameObject iGUI)
    {
        GameObject lRoot = UI("Menu_Main", iGUI);
        Add<UIPanel>(lRoot);
        Menu_Main lMain = Add<Menu_Main>(lRoot);
        // Every HUD button is moved onto the UI layer, the only layer the UI camera draws.
        Func<string, EZGUI_Button> lButton = n => { EZGUI_Button b = Button(n, lRoot); b.gameObject.layer = LAYER_UI; return b; };
        lMain.PlayerIcons = new UI_PlayerIcon[3];
        lMain.PlayerIconWindows = new UIButton[3];
        lMain.TransformationGages = new UIProgressBar[3];
        lMain.TransformationGageWindows = new UIButton[3];
        lMain.ElementIcons = new UI_ElementIcon[3];
        lMain.ActiveCursors = new UIButton[3];
        // One icon prefab per ELEMENT_TYPE name, in enum order, shared by all three element icons.
        UIButton[] lElementIcons = Enum.GetNames(typeof(ELEMENT_TYPE)).Select(e => Prefab("ElementIcon_" + e, o => Add<UIButton>(o)).GetComponent<UIButton>()).ToArray();
        for (int i = 0; i < 3; i++)
        {
            // Index i of each array serves party position i + 1; the object names are numbered 1
            // to 3 to match.
            PlayerParty.PositionID lPosition = PlayerParty.ConvertID(i + 1);
            GameObject lWindow = lButton("CHRWindow_" + (i + 1)).gameObject;
            lMain.PlayerIconWindows[i] = lWindow.GetComponent<UIButton>();
            // Presses on the icon are sent as OnPlayerIconPressed to the Menu_Main root.
            lMain.PlayerIcons[i] = Add<UI_PlayerIcon>(UI("PlayerIcon", lWindow), p => { p.PositionID = lPosition; p.CallbackTarget = lRoot; p.CallbackFunction = "OnPlayerIconPressed"; });
            GameObject lGage = UI("TransformationGage_" + (i + 1), lRoot);
            lMain.TransformationGages[i] = Add<UIProgressBar>(lGage);
            // The ready animation sits on the gauge object itself.
            Add<TransformationGage>(lGage, g => { g.PosisionID = lPosition; g.TransformReadyAnimation = Clips(lGage, 1f, "UI_TransformReady"); });
            lMain.TransformationGageWindows[i] = Sprite("GageWindow_" + (i + 1), lRoot);
            lMain.ElementIcons[i] = Add<UI_ElementIcon>(UI("ElementIcon_" + (i + 1), lRoot), e => e.Icons = lElementIcons);
            lMain.ActiveCursors[i] = Sprite("ActiveCursor_" + (i + 1), lRoot);
        }
        lMain.CHRIconLocatorLeft = UI("CHRIconLocatorLeft", lRoot).transform;
        lMain.CHRIconLocatorCenter = UI("CHRIconLocatorCenter", lRoot).transform;
        lMain.CHRIconLocatorRight = UI("CHRIconLocatorRight", lRoot).transform;
        lMain.ExpandWormHolesButton = lButton("Button_WormHoles_Expand");
        Clips(lMain.ExpandWormHolesButton.gameObject, 0.3f, "GUI_ExpandWormHoles");
        lMain.ExpandSpecialItemButton = lButton("Button_Items_Expand");
        Clips(lMain.ExpandSpecialItemButton.gameObject, 0.3f, "GUI_ExpandItems");
        lMain.WormHoleButtons = new[] { lButton("WormHole_1"), lButton("WormHole_2"), lButton("WormHole_3") };
        // The wormhole buttons start hidden; the special item buttons are hidden the same way
        // further down.
        foreach (EZGUI_Button lHidden in lMain.WormHoleButtons) lHidden.GetComponent<UIButton>().Hide(true);
        EZGUI_Button lSpecial = lButton("Button_WormHoleSpecial"), lRevival = lButton("Button_Revival"), lRareUp = lButton("Button_RareUp");
        lMain.SpecialItemButtons = new[] { lSpecial, lRevival, lRareUp };
        lMain.SpecialWormHoleCount = ItemCount(lSpecial.gameObject);
        lMain.RevivalItemCount = ItemCount(lRevival.gameObject);
        lMain.RareupItemCount = ItemCount(lRareUp.gameObject);
        lMain.TransformItemCount = ItemCount(lButton("Button_Transform").gameObject);
        // Menu_Main shows the mirror count at its Awake, before the counter's own: the scene sets it shown at start.
        lMain.TransformItemCount.HideAtStart = false;
        foreach (EZGUI_Button lHidden in lMain.SpecialItemButtons) lHidden.GetComponent<UIButton>().Hide(true);
        lMain.TryReviveItemButton = lButton("Button_TryRevivalItem").GetComponent<UIButton>();
        lMain.TryReviveItemButton.Hide(true);
        lMain.TryReviveItemText = Text("TryRevivalItemText", lRoot);
        lMain.TryReviveItemText.Hide(true);
        lMain.AttackButton = lButton("Button_Attack");
        lMain.ViewButton = lButton("Button_View");
        // These buttons are made only so that they exist under their names; Menu_Main keeps no
        // field for them.
        foreach (string lName in new[] { "Button_Party", "Button_Shop", "Button_Config", "Button_Book_Monster", "Button_Book_Girl", "Button_Debug" }) lButton(lName);
        // The punitive points use seven digit slots; the rare-up time below uses two each for
        // hours and minutes.
        lMain.UIPunitivePoint = Add<ViewPunitivePoint>(UI("PunitivePoint", lRoot), v => v.UIPunitivePoints = Numbers("Points", v.gameObject, 7));
        GameObject lRareupTime = UI("RareupTime", lRoot);
        Add<RareupTime>(lRareupTime, r => { r.UIHours = Numbers("Hours", lRareupTime, 2); r.UIMinutes = Numbers("Minutes", lRareupTime, 2); });
        Add<UI_NewIconScenario>(UI("NewIconScenario", lRoot), n => n.IconNew = Sprite("New", n.gameObject));
        Add<UI_NewIconMonster>(UI("NewIconMonster", lRoot), n => n.IconNew = Sprite("New", n.gameObject));
        return lMain;
    }

    /// <summary>The dialog: a message and the OK, YES, NO, CANCEL and OK_ONLY buttons.</summary>
    static EZGUI_Dialog BuildDialog(GameObject iGUI)
    {
        GameObject lRoot = UI("Dialog", iGUI);
        Add<UIPanel>(lRoot);
        // DismissOnStart is set so the dialog does not show until it is called up.
        EZGUI_Dialog lDialog = Add<EZGUI_Dialog>(lRoot, d => d.DismissOnStart = true);
        Text("Message", lRoot);
        foreach (EZGUI_Button.SystemID lID in new[] { EZGUI_Button.SystemID.OK, EZGUI_Button.SystemID.YES, EZGUI_Button.SystemID.NO, EZGUI_Button.SystemID.CANCEL, EZGUI_Button.SystemID.OK_ONLY })
            Button(lID.ToString(), lRoot, lID).gameObject.layer = LAYER_UI;
        return lDialog;
    }

    /// <summary>The transformation cut-in: a background for each element, the two pictures, the effects.</summary>
    static GameObject BuildTransformation(GameObject iGUI)
    {
        GameObject lRoot = UI("Transformation", iGUI);
        // The default clip is set here because Clips turns automatic play off, and a Play call
        // without a name plays the default clip.
        Clips(lRoot, 1f, "Transformation").clip = lRoot.GetComponent<Animation>().GetClip("Transformation");
        Add<Transformation>(lRoot, t =>
        {
            // One background per ELEMENT_TYPE name, in enum order.
            t.Backgrounds = Enum.GetNames(typeof(ELEMENT_TYPE)).Select(e => Picture("Background_" + e, lRoot)).ToArray();
            t.CharacterImageA = Picture("CharacterImageA", lRoot);
            t.CharacterImageB = Picture("CharacterImageB", lRoot);
            Add<CharacterImage>(t.CharacterImageA);
            Add<CharacterImage>(t.CharacterImageB);
            // The two transform effects are linked but not created on wake.
            t.Effect_000_Linker = Add<EL_ObjectLinker>(UI("Effect_000", lRoot), l => { l.Object = Effect("TransformEffect_000"); l.CreateOnAwake = false; });
            t.Effect_001_Linker = Add<EL_ObjectLinker>(UI("Effect_001", lRoot), l => { l.Object = Effect("TransformEffect_001"); l.CreateOnAwake = false; });
        });
        return lRoot;
    }

    static void BuildEnemies(Enemies iEnemies)
    {
        // The transporter carries its own Enemy_Transporting clip.
        iEnemies.Transporter = Prefab("Transporter", t => { Clips(t, 1f, "Enemy_Transporting"); Add<Transporter>(t); }).GetComponent<Transporter>();
        iEnemies.DeathEffect = Effect("DeathEffect");
        iEnemies.DeathEffectTrash = Effect("DeathEffectTrash");
        iEnemies.HitEffectRare = Effect("HitEffectRare");
        iEnemies.BurningEffect = Effect("BurningEffect");
        iEnemies.RareEffect = Effect("RareEffect");
        iEnemies.NumbnessEffect = Effect("NumbnessEffect");
        iEnemies.RevivalEffect = Effect("RevivalEffect").gameObject;
        iEnemies.PointCrystal = Prefab("PointCrystal", c => Add<Crystal>(c, p =>
        {
            p.PointGetEffect = Prefab("PointGetEffect", null).transform;
            p.MaxSpead = 20;
            p.Acceleration = 2;
            p.WaitSeconds = 0.3f;
            // The level-up prefab plays a 1.5 s clip, shows its text and is destroyed when the
            // clip ends.
            p.UILevelUp = Prefab("UILevelUp", u => { Clips(u, 1.5f, "GUI_LevelUp"); Text("LevelUpText", u, "Level up!"); Add<AnimationEndDestroy>(u); }).transform;
        })).GetComponent<Crystal>();
    }

    /// <summary>Wormholes 1 to 3 with their crystals; 10 is the special one, 11 the fever.</summary>
    static void BuildWormHoles(Menu_Main iMain)
    {
        GameObject lGage = UI("WormHoleGage", iMain.gameObject);
        Add<UIProgressBar>(lGage);
        // Each wormhole gets its own crystal prefab with a Shown material, so the screen names it,
        // and all share a TrashSeconds of 120 and a generate speed of 1.
        Func<int, double, double, WormHole> lWormHole = (id, seconds, span) => new WormHole
        {
            ID = id, AvailableSeconds = seconds, GenerateParSeconds = span, GenerateSpeed = 1, TrashSeconds = 120,
            Crystal = Prefab("Crystal_" + id, c => Add<MeshRenderer>(c, r => r.sharedMaterial = Shown("Crystal_" + id))),
        };
        Singleton<WormHoles>(w =>
        {
            w.WormHoleGageObject = Add<WormHoleGage>(lGage, g => { g.AnimationRate = 1; g.MinimumSpeed = 0.1f; });
            w.TransportEffect = Prefab("TransportEffect", e => { Add<AnimationEndDestroy>(e); Clips(Obj("Effect", e), 1f, "Play", "Fever", "Special"); }).transform;
            w.FeverTimeEffect = Obj("FeverTimeEffect", w);
            // Available seconds run from 300 (5 min) through 1800 (30 min) to 7200 (2 h). The
            // special and fever wormholes last 120 s and 20 s, with spans of 5 and 3.
            w.WormHoleList = new[] { lWormHole(1, 300, 10), lWormHole(2, 1800, 15), lWormHole(3, 7200, 20), lWormHole(10, 120, 5), lWormHole(11, 20, 3) };
            // These IDs must match entries in WormHoleList above.
            w.SpecialID = 10;
            w.FeverID = 11;
        });
    }

    /// <summary>The party: three locators (PC_LOCATOR layer, a collider each), their emotions, the transform effect.</summary>
    static void BuildParty()
    {
        Singleton<PlayerParty>(p =>
        {
            Transform[] lLocators = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                PlayerParty.PositionID lID = PlayerParty.ConvertID(i + 1);
                GameObject lLocator = Obj("Locator" + lID, p);
                lLocator.layer = (int)Game.Layer.PC_LOCATOR;
                // (i − 1) × 2 places the left, centre and right locators at x −2, 0 and 2, all at
                // z −4.5.
                lLocator.transform.position = new Vector3((i - 1) * 2f, 0, -4.5f);
                // The box spans y 0 to 1.5 above the locator. PrintScreen reports each party
                // member 0.75 up from the locator, at the box's centre.
                Add<BoxCollider>(lLocator, b => { b.center = new Vector3(0, 0.75f, 0); b.size = new Vector3(1.5f, 1.5f, 1.5f); });
                Add<Locator>(lLocator, l => l.ID = lID);
                GameObject lEmotion = Obj("Emotion", lLocator);
                // The SpecialEmotion object hangs off the party, and the emotion it drives is the
                // one under the locator.
                Add<SpecialEmotion>(Obj("SpecialEmotion" + lID, p), e => { e.PartyPosition = lID; e.Emotion = lEmotion; });
                lLocators[i] = lLocator.transform;
            }
            p.LocatorLeft = lLocators[0];
            p.LocatorCenter = lLocators[1];
            p.LocatorRight = lLocators[2];
            // One transform effect is shared by all three positions.
            p.TransformationEffectA = Effect("TransformationEffectA");
        });
    }

    static void BuildTutorial(GameObject iGUI)
    {
        GameObject lRoot = UI("TutorialUI", iGUI);
        Singleton<Tutorial>(t =>
        {
            t.WindowMessage = Sprite("WindowMessage", lRoot);
            t.TextMessage = Text("TutorialMessage", lRoot);
            t.ArrowCrystal = Sprite("ArrowCrystal", lRoot);
            t.ArrowTransform = Sprite("ArrowTransform", lRoot);
            t.ArrowPartyPlayer = Sprite("ArrowPartyPlayer", lRoot);
            t.ArrowStandbyPlayer = Sprite("ArrowStandbyPlayer", lRoot);
            t.TutorialCrystalAnimation = Clips(UI("TutorialCrystal", lRoot), 1f, "Tutorial");
            t.TutorialTransformAnimation = Clips(UI("TutorialTransform", lRoot), 1f, "Tutorial");
            t.TutorialPartyAnimation = Clips(UI("TutorialParty", lRoot), 1f, "Tutorial");
            t.SelectPartyPlayerAnimation = Clips(UI("SelectPartyPlayer", lRoot), 1f, "Tutorial");
            t.SelectStandbyPlayerAnimation = Clips(UI("SelectStandbyPlayer", lRoot), 1f, "Tutorial");
            // Each tutorial animation's default clip is its Tutorial clip, so it can be played
            // without a name.
            foreach (Animation lAnimation in new[] { t.TutorialCrystalAnimation, t.TutorialTransformAnimation, t.TutorialPartyAnimation, t.SelectPartyPlayerAnimation, t.SelectStandbyPlayerAnimation })
                lAnimation.clip = lAnimation.GetClip("Tutorial");
            // The search takes inactive children too, because the GUI is still inactive here. The
            // result is null when no Menu_Party was built.
            t.MenuParty = iGUI.GetComponentsInChildren<Menu_Party>(true).FirstOrDefault();
        });
    }

    static void BuildInformation()
    {
        GameObject lRoot = Inactive("UI_Information");
        // The root is tagged UI_Information, so the tag counts in PrintScreen's objects line.
        lRoot.tag = "UI_Information";
        Add<UI_Information>(lRoot, u =>
        {
            u.UIRare = Prefab("UIRare", r => Text("RareText", r, "A rare monster is here!"));
            u.UISuperRare = Prefab("UISuperRare", r => Text("SuperRareText", r, "A super rare monster is here!"));
            u.UIFever = Prefab("UIFever", r => Text("FeverText", r, "Fever time!"));
            // Only the text component of this prefab is kept.
            u.TextTryTransform = Prefab("TextTryTransform", r => Add<SpriteText>(r)).GetComponent<SpriteText>();
            u.UITryTransform = Sprite("UITryTransform", lRoot);
            u.UITryTransform.Hide(true);
            u.UITryTransformAnimation = Clips(u.UITryTransform.gameObject, 1f, "GUI_TryTransformItem");
            // Each love-advances prefab holds a Button_LoveAdvances child with its own button and
            // a one-second delay.
            Func<string, Transform> lLoveAdvances = n => Prefab(n, l =>
            {
                GameObject lButton = UI("Button_LoveAdvances", l);
                Add<UIButton>(lButton);
                Add<LoveAdvances>(lButton, a => a.DelaySeconds = 1);
            }).transform;
            u.UILoveAdvances = lLoveAdvances("UILoveAdvances");
            u.UILoveAdvancesEnemy = lLoveAdvances("UILoveAdvancesEnemy");
            // Three screen positions, one per party slot, all 250 below the GUI's centre.
            u.PartyScreenPositions = new[] { new Vector3(-150, -250, 0), new Vector3(0, -250, 0), new Vector3(150, -250, 0) };
            u.LoveAdvancesEnemyPosition = new Vector3(0, 100, 0);
        });
        // The information root is moved aside like the GUI, so its colliders stay out of reach of
        // taps on the field, and then it is activated.
        lRoot.transform.position = new Vector3(10000, 0, 0);
        lRoot.SetActive(true);
    }

    /// <summary>The menus (Menu_Party, Menu_Store and its sub menus, ...) as children of the GUI; see Menus.cs.</summary>
    static partial void BuildMenus(GameObject iGUI);
}
