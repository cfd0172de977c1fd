// The example host's scenes, built in code: just the objects, fields and prefabs the scripts look up, each
// singleton on its own object, in an order where what an Awake reads already exists. Pictures are blank.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Title", BuildTitle);
        Engine.RegisterScene("Main", BuildMain);
    }

    //------------------------------------------------------------------------------
    // Building blocks

    /// <summary>The game's data folder, found upward from the working and program folders.</summary>
    public static string DataPath
    {
        get
        {
            foreach (string lStart in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(lStart); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "data", "GameStrings.xml"))) return Path.Combine(d.FullName, "data");
            throw new DirectoryNotFoundException("data");
        }
    }

    static GameObject Obj(string iName, Component iParent = null)
    {
        var lObject = new GameObject(iName);
        if (iParent != null) lObject.transform.parent = iParent.transform;
        return lObject;
    }

    static GameObject Obj(string iName, GameObject iParent)
    {
        return Obj(iName, iParent == null ? null : iParent.transform);
    }

    /// <summary>An inactive object: its components wake when it is activated.</summary>
    static GameObject Inactive(string iName, GameObject iParent = null)
    {
        GameObject lObject = Obj(iName, iParent);
        lObject.SetActive(false);
        return lObject;
    }

    static T Add<T>(GameObject iObject, Action<T> iSet = null) where T : Component
    {
        T lComponent = iObject.AddComponent<T>();
        if (iSet != null) iSet(lComponent);
        return lComponent;
    }

    /// <summary>A singleton on its own object, its fields set before it wakes.</summary>
    static T Singleton<T>(Action<T> iSet = null) where T : Component
    {
        GameObject lObject = Inactive(typeof(T).Name);
        T lComponent = Add(lObject, iSet);
        lObject.SetActive(true);
        return lComponent;
    }

    /// <summary>An XML singleton: created inactive, its data imported, then activated.</summary>
    static T XmlSingleton<T>(Action<T> iSet = null) where T : EL_XMLImportSingleton<T>
    {
        GameObject lObject = Inactive(typeof(T).Name);
        T lComponent = Add(lObject, iSet);
        lComponent.XML = new TextAsset { name = typeof(T).Name, text = File.ReadAllText(Path.Combine(DataPath, typeof(T).Name + ".xml")) };
        lComponent.Import();
        lObject.SetActive(true);
        return lComponent;
    }

    static AudioClip Clip(string iName, float iLength = 1f)
    {
        return new AudioClip { name = iName, length = iLength };
    }

    static Material Mat(string iName)
    {
        return new Material(Shader.Find("Unlit/Transparent")) { name = iName };
    }

    /// <summary>A blank picture: a quad renderer with its own material.</summary>
    static GameObject Picture(string iName, GameObject iParent, float iZ = 0f)
    {
        GameObject lObject = Obj(iName, iParent);
        lObject.transform.localPosition = new Vector3(0, 0, iZ);
        Add<MeshFilter>(lObject);
        Add<MeshRenderer>(lObject, r => r.sharedMaterial = Mat(iName));
        return lObject;
    }

    static SpriteText Text(string iName, GameObject iParent, string iText = "")
    {
        return Add<SpriteText>(Obj(iName, iParent), t => t.Text = iText);
    }

    /// <summary>A button (UIButton with a collider) that reports to the EZGUI_Controller above it.</summary>
    static EZGUI_Button Button(string iName, GameObject iParent, EZGUI_Button.SystemID iID = EZGUI_Button.SystemID.NONE)
    {
        GameObject lObject = Obj(iName, iParent);
        Add<BoxCollider>(lObject);
        return Add<EZGUI_Button>(lObject, b => b.SystemButtonID = iID);
    }

    //------------------------------------------------------------------------------
    // Scenes

    /// <summary>The singletons that both scenes use; each survives the level load, so the first made wins.</summary>
    static void BuildCommon()
    {
        Add<Camera>(Obj("Main Camera")).tag = "MainCamera";
        Singleton<EL_ScreenFade>(f => { f.FadeOutAwake = true; f.FadeSeconds = 0.5f; });
        Singleton<EL_InputManager>();
        Singleton<SE>(s =>
        {
            Add<AudioSource>(s.gameObject);
            s.ButtonSound = Clip("Button", 0.2f);
            s.CrystalGetSound = Clip("CrystalGet", 0.2f);
            s.LevelUpSound = Clip("LevelUp", 0.5f);
            s.TransformationExecuteSound = Clip("TransformationExecute", 0.5f);
            s.TransformationReadySound = Clip("TransformationReady", 0.5f);
            s.TransformationEndSound = Clip("TransformationEnd", 0.5f);
            s.RareupCrystalSound = Clip("RareupCrystal", 0.5f);
            s.TransportNomalSound = Clip("TransportNomal", 0.5f);
            s.TransportRareSound = Clip("TransportRare", 0.5f);
            s.CrystalGetSoundSpan = s.MagicSoundSpan = s.TransportSoundSpan = 0.1f;
            // Grouped by element in blocks of six ranks, as SetMagicSound searches them.
            s.MagicSounds = (from ELEMENT_TYPE e in Enum.GetValues(typeof(ELEMENT_TYPE))
                             from ELEMENT_RANK r in Enum.GetValues(typeof(ELEMENT_RANK))
                             select new SE.MagicSound { ElementType = e, ElementRank = r, Sound = Clip("Magic_" + e + "_" + r, 0.3f) }).ToArray();
        });
        XmlSingleton<Scenarios>();
        Singleton<ScenarioImages>(i => i.ImageParams = new ScenarioImages.ImageParam[0]);
    }

    /// <summary>The story player: background, back button, speaker name, text and the two-layer picture.</summary>
    static void BuildScenarioController()
    {
        GameObject lRoot = Inactive("ScenarioController");
        ScenarioController lController = Add<ScenarioController>(lRoot);
        Add<EZGUI_Controller>(lRoot);
        lController.Background = Picture("Background", lRoot, 20);
        lController.BackButton = Button("BackButton", lRoot, EZGUI_Button.SystemID.BACK).gameObject;
        lController.ScenarioName = Obj("ScenarioName", lRoot);
        Text("Name", lController.ScenarioName);
        lController.ScenarioText = Text("Text", Obj("ScenarioText", lRoot)).transform.parent.gameObject;
        lController.WordSeconds = 0.05f;
        GameObject lImageObject = Obj("ScenarioImage", lRoot);
        lController.Image = Add<ScenarioImage>(lImageObject, i =>
        {
            i.FadePanel = Picture("FadePanel", lImageObject, 5);
            i.Images = new[] { Picture("Image0", lImageObject, 10), Picture("Image1", lImageObject, 12) };
            i.Faces = new[] { Picture("Face0", lImageObject, 9), Picture("Face1", lImageObject, 11) };
            i.Materials = new[] { Mat("ScenarioImage0"), Mat("ScenarioImage1") };
        });
        lRoot.SetActive(true);
    }

    static void BuildTitle()
    {
        BuildCommon();
        BuildScenarioController();
        GameObject lRoot = Inactive("Title");
        Add<AudioSource>(lRoot);
        Add<Title_GUI>(lRoot, t =>
        {
            t.BasedResolution = new Vector2(480, 800);
            t.Plorogue = Clip("Prologue", 60f);
            t.Title = Clip("Title", 60f);
            t.Loading = Obj("Loading", lRoot);
            Text("LoadingText", t.Loading, "Now loading");
            t.Loading.SetActive(false);
            t.TouchToBegin = Obj("TouchToBegin", lRoot);
            Text("TouchToBeginText", t.TouchToBegin, "Touch to begin");
        });
        lRoot.SetActive(true);
    }
}
