// The example host's menus, built in code: every menu that Menu_Main boots by name, each a child of the GUI with the
// objects, fields, button names and prefabs its script reads. A sub menu is a sibling of the menu that boots it, not its
// child: EZGUI_Menu.SetEnable would lock a nested menu's buttons, and Menu_Main boots some sub menus by name while their
// parent is closed. Pictures are blank; clips have the names the scripts play.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using SystemID = EZGUI_Button.SystemID;

public static partial class Scenes
{
    /// <summary>
    /// A menu: a panel under the GUI with its script and a BACK button. It closes at its Start, once its children have
    /// woken: Menu_Party sets its icons and the details load their pictures before bringing the panel in (a later Awake
    /// would reset them), Menu_Monster counts its pages from its Start, Menu_Help reads its pages at its Awake.
    /// </summary>
    static T Menu<T>(string iName, GameObject iGUI, Action<T> iSet) where T : EZGUI_Menu
    {
        GameObject lRoot = UI(iName, iGUI);
        Add<UIPanel>(lRoot);
        MenuButton("BACK", lRoot, SystemID.BACK);
        return Add<T>(lRoot, m => { m.DismissOnStart = true; iSet(m); });
    }

    static EZGUI_Button MenuButton(string iName, GameObject iParent, SystemID iID = SystemID.NONE)
    {
        EZGUI_Button lButton = Button(iName, iParent, iID);
        lButton.gameObject.layer = LAYER_UI;
        return lButton;
    }

    /// <summary>A button prefab that its menu places under a locator and then sets up.</summary>
    static Transform ButtonPrefab(string iName, string iPath = null)
    {
        return Prefab(iName, b => { b.layer = LAYER_UI; Add<BoxCollider>(b); Add<EZGUI_Button>(b, e => e.SetUpOnAwake = false); }, iPath).transform;
    }

    /// <summary>A text, named after its field, for each public SpriteText field of the script not set yet.</summary>
    static void Texts(Component iScript)
    {
        foreach (FieldInfo lField in iScript.GetType().GetFields().Where(f => f.FieldType == typeof(SpriteText) && f.GetValue(iScript) == null))
            lField.SetValue(iScript, Text(lField.Name, iScript.gameObject));
    }

    static Transform[] Locators(string iName, GameObject iParent, int iCount)
    {
        return Enumerable.Range(0, iCount).Select(i => UI(iName + "_" + i, iParent).transform).ToArray();
    }

    /// <summary>One rank icon for each monster type.</summary>
    static UIButton[] RankIcons(GameObject iParent)
    {
        return Enum.GetNames(typeof(ENEMY_TYPE)).Select(t => Sprite("RankIcon_" + t, iParent)).ToArray();
    }

    /// <summary>
    /// Turns objects off when its panel goes off. EZ GUI leaves a dismissed panel active (only deactivateAllOnDismiss
    /// turns it off), and Menu_Party.Boot finds its standby players' icons with GetComponentInChildren before it
    /// brings its panel in; the stand-in turns a dismissed panel off, so those objects stand beside the panel.
    /// </summary>
    public class OffWithPanel : MonoBehaviour
    {
        public GameObject[] Objects;

        void OnDisable()
        {
            foreach (GameObject lObject in Objects) lObject.SetActive(false);
        }
    }

    static partial void BuildMenus(GameObject iGUI)
    {
        var lProducts = XDocument.Load(Path.Combine(DataPath, "PurchaseManager.xml")).Descendants("Product").Select(p => new
        {
            ID = (string)p.Element("ID"),
            Type = (PurchaseManager.ProductType)Enum.Parse(typeof(PurchaseManager.ProductType), (string)p.Element("Type")),
        }).ToArray();
        Func<string, PurchaseManager.ProductType?, EZGUI_Menu[], EZGUI_Menu> lStore = (name, type, subs) => Menu<Menu_Store>(name, iGUI, s =>
        {
            s.SubMenus = subs;
            foreach (EZGUI_Menu lSub in subs) MenuButton("SubMenu_" + lSub.name, s.gameObject);
            foreach (var lProduct in lProducts.Where(p => type == null || p.Type == type))
                Text("Product_" + lProduct.ID + "_Count", MenuButton("Product_" + lProduct.ID, s.gameObject).gameObject);
            s.SelectItemMessage = Text("SelectItemMessage", s.gameObject, "Select an item.").gameObject;
            s.BuyMessage = Text("BuyMessage", s.gameObject).gameObject;
            s.BuyYes = MenuButton("Yes", s.gameObject).gameObject;
            s.BuyNo = MenuButton("No", s.gameObject).gameObject;
            s.MultiplyString = "x";
        });
        Menu_Gacha lGacha = Menu<Menu_Gacha>("Menu_Gacha", iGUI, g =>
        {
            g.TicketProductID = lProducts.First(p => p.Type == PurchaseManager.ProductType.TICKET).ID;
            g.Scratch = UI("Scratch", g.gameObject).transform;
            for (int i = 0; i < Gacha.GetCharacterIDs().Length; i++) UI(i.ToString(), g.Scratch.gameObject);
            g.ScratchUI = Prefab("ScratchUI", u => Add<ScratchUI>(u, s =>
            {
                s.ScratchSeconds = 0.2f;
                s.ScratchImages = Enumerable.Range(0, 3).Select(i => Sprite("ScratchImage_" + i, u)).ToArray();
            })).transform;
            g.PlayButton = MenuButton("Play", g.gameObject).gameObject;
            Texts(g);
        });
        // The item stores, in the order of PurchaseManager.ProductType, and the gacha are the store's sub menus.
        EZGUI_Menu[] lSubMenus = new[] { "WormHole", "Transform", "RareUp", "Revival" }
            .Select((n, i) => lStore("Menu_Store_" + n, (PurchaseManager.ProductType)i, new EZGUI_Menu[0])).ToArray();
        lStore("Menu_Store", null, lSubMenus.Concat(new[] { lGacha }).ToArray());
        BuildPartyMenu(iGUI);

        // The girls book and the monster book share the story buttons, their lock and the NEW icon.
        Transform[] lScenarioButtons = Enumerable.Range(0, 3).Select(i => ButtonPrefab("ScenarioButton_" + i)).ToArray();
        Transform lLockButton = Prefab("ScenarioLockButton", b => { b.layer = LAYER_UI; Add<BoxCollider>(b); Add<UIButton>(b); }).transform;
        Transform lNewIcon = Prefab("NewIcon", n => { n.layer = LAYER_UI; Add<UIButton>(n); }).transform;
        BuildGirlsBook(iGUI, lScenarioButtons, lLockButton, lNewIcon);
        BuildMonsterBook(iGUI, lScenarioButtons, lLockButton, lNewIcon);
        BuildHelp(iGUI);
        Menu<Menu_Debug>("Menu_Debug", iGUI, d =>
        {
            d.GetComponent<UIPanel>().deactivateAllOnDismiss = true;
            d.Informations = UI("Informations", d.gameObject);
            d.FPS = Text("FPS", d.Informations);
            d.EnemyCount = Text("EnemyCount", d.Informations);
            Texts(d);
            foreach (string lName in new[] { "Quit", "AllUnlock", "DebugRender", "Transformation", "PlayerLeft", "PlayerRight", "PlayerCreate",
                "EnemyLeft", "EnemyRight", "EnemyCreate", "ScenarioLeft", "ScenarioRight", "Scenario", "PunitivePointLeft", "PunitivePointRight",
                "PunitivePoint", "SpecialItemLeft", "SpecialItemRight", "SpecialItemCountLeft", "SpecialItemCountRight", "AddSpecialItem", "InitializeGame" })
                MenuButton(lName, d.gameObject);
        });
    }

    /// <summary>The party: three party icons with cursors and their player's name, rank and exp, a page of standby players.</summary>
    static void BuildPartyMenu(GameObject iGUI)
    {
        Menu<Menu_Party>("Menu_Party", iGUI, m =>
        {
            GameObject lRoot = m.gameObject;
            Func<string, PlayerParty.PositionID, string, UI_PlayerIcon> lIcon = (name, position, callback) => Add<UI_PlayerIcon>(UI(name, lRoot), i =>
            {
                i.PositionID = position;
                i.CallbackTarget = lRoot;
                i.CallbackFunction = callback;
            });
            PlayerParty.PositionID[] lPositions = PlayerParty.PartyPositions;
            UI_PlayerIcon[] lIcons = lPositions.Select(p => lIcon("PartyIcon_" + p, p, "OnPartyPlayerPressed")).ToArray();
            UIButton[] lCursors = lPositions.Select(p => Sprite("PartyCursor_" + p, lRoot)).ToArray();
            m.PartyIconLeft = lIcons[0];
            m.PartyIconCenter = lIcons[1];
            m.PartyIconRight = lIcons[2];
            m.PartyCursorLeft = lCursors[0];
            m.PartyCursorCenter = lCursors[1];
            m.PartyCursorRight = lCursors[2];
            m.PartyPCNames = lPositions.Select(p => Text("PartyPCName_" + p, lRoot)).ToArray();
            m.PartyPCRanks = lPositions.Select(p => Text("PartyPCRank_" + p, lRoot)).ToArray();
            m.PartyPCExps = lPositions.Select(p => Text("PartyPCExp_" + p, lRoot)).ToArray();
            m.PartyPCExpGages = lPositions.Select(p => Add<UIProgressBar>(UI("PartyPCExpGage_" + p, lRoot))).ToArray();
            m.PartyPCExpWindows = lPositions.Select(p => Sprite("PartyPCExpWindow_" + p, lRoot)).ToArray();
            // Boot fills the standby players while the panel is closed: they stand beside it and go off with it.
            GameObject lStandby = UI("Menu_Party_Standby", iGUI);
            m.StandbyPlayers = Enumerable.Range(1, 4).Select(i => lIcon(string.Format("PC_{0:000}", i), PlayerParty.PositionID.NONE, "OnStandbyPlayerPressed").gameObject).ToArray();
            foreach (GameObject lPlayer in m.StandbyPlayers) lPlayer.transform.parent = lStandby.transform;
            Add<OffWithPanel>(lRoot, o => o.Objects = m.StandbyPlayers);
            m.PageNo = Text("PageNo", lRoot);
            MenuButton("Button_Prev", lRoot);
            MenuButton("Button_Next", lRoot);
        });
    }

    /// <summary>The girls book: a page of list items and the detail with the standing picture and the story buttons.</summary>
    static void BuildGirlsBook(GameObject iGUI, Transform[] iScenarioButtons, Transform iLockButton, Transform iNewIcon)
    {
        Menu_PC_Detail lDetail = Menu<Menu_PC_Detail>("Menu_PC_Detail", iGUI, d =>
        {
            d.StandingPicture = Add<CharacterImage>(Picture("CharacterImage", d.gameObject, 10));
            d.ScenarioButtons = iScenarioButtons;
            d.ScenarioButtonLocators = Locators("ScenarioButtonLocator", d.gameObject, iScenarioButtons.Length);
            d.NewIcon = iNewIcon;
            d.UnlockButton = iLockButton;
            d.TransformButton = MenuButton("Button_Transform", d.gameObject).GetComponent<UIButton>();
            d.NomalButton = MenuButton("Button_Nomal", d.gameObject).GetComponent<UIButton>();
            MenuButton("Button_UIOff", d.gameObject);
            d.Frames = new[] { Sprite("FrameName", d.gameObject), Sprite("FrameExplanatory", d.gameObject) };
            Texts(d);
        });
        UIButton[] lElementIcons = iGUI.GetComponentsInChildren<UI_ElementIcon>(true)[0].Icons;
        Menu<Menu_PC>("Menu_PC", iGUI, m =>
        {
            m.PC_Detail = lDetail;
            m.UIPCList = Enumerable.Range(0, 4).Select(i => Add<UI_ListItem_PC>(UI("Item_" + i, m.gameObject), l =>
            {
                GameObject lItem = l.gameObject;
                l.Icon = Add<UI_PlayerIcon>(UI("Icon", lItem), p => p.CallbackFunction = "OnPlayerIconPressed").transform;
                l.ElementIcon = Add<UI_ElementIcon>(UI("ElementIcon", lItem), e => e.Icons = lElementIcons);
                l.NewIcon = Sprite("NewIcon", lItem);
                l.UnlockButton = MenuButton("Button_Unlock", lItem).GetComponent<UIButton>();
                l.ExpWindow = Sprite("ExpWindow", lItem);
                l.ExpGage = Add<UIProgressBar>(UI("ExpGage", lItem));
                l.NomalFrames = new[] { Sprite("NomalFrame", lItem) };
                l.ScratchFrame = Sprite("ScratchFrame", lItem);
                l.ScratchButton = MenuButton("Button_Scratch", lItem).GetComponent<UIButton>();
                Texts(l);
            }).gameObject).ToArray();
            MenuButton("Button_Party", m.gameObject);
            MenuButton("Button_Prev", m.gameObject);
            MenuButton("Button_Next", m.gameObject);
            Texts(m);
        });
    }

    /// <summary>
    /// The monster book: a page of list items, the complete animation, the detail with the turnable model, and the
    /// super rare detail with the standing picture, the 2D/3D switch and a story button for each unlock count.
    /// </summary>
    static void BuildMonsterBook(GameObject iGUI, Transform[] iScenarioButtons, Transform iLockButton, Transform iNewIcon)
    {
        foreach (Enemy lEnemy in Enemies.EnemyParams)
        {
            ButtonPrefab("MonsterUI", string.Format("Objects/MonsterUIs/MonsterUI_{0:000}", lEnemy.ID));
            if (lEnemy.Type == ENEMY_TYPE.SUPERRARE) ButtonPrefab("SRareUI", string.Format("Objects/MonsterUIs/SRareUI_{0:000}", lEnemy.ID));
        }
        Func<string, GameObject, EL_FlickRotation> lRotation = (n, p) => Add<EL_FlickRotation>(UI(n, p), f => f.enabled = false);
        Menu_Monster_Detail lDetail = Menu<Menu_Monster_Detail>("Menu_Monster_Detail", iGUI, d =>
        {
            d.IconLocator = UI("IconLocator", d.gameObject).transform;
            // Boot tags the model's objects while the panel is closed, so the model stands beside it (empty when closed).
            d.FlickRotation = lRotation("Menu_Monster_Detail_Model", iGUI);
            d.MonsterLocator = UI("MonsterLocator", d.FlickRotation.gameObject).transform;
            d.RankIcons = RankIcons(d.gameObject);
            Texts(d);
        });
        Menu_Monster_SRare lSRare = Menu<Menu_Monster_SRare>("Menu_Monster_SRare", iGUI, s =>
        {
            int lCount = Enemies.EnemyParams.Max(e => e.ScenarioUnlockCounts.Length);
            s.StandingPicture = Add<CharacterImage>(Picture("CharacterImage", s.gameObject, 10));
            s.FrameSRareCount = Sprite("FrameSRareCount", s.gameObject);
            s.RankIcons = RankIcons(s.gameObject);
            s.Button2D = MenuButton("Button_2D", s.gameObject).GetComponent<UIButton>();
            s.Button3D = MenuButton("Button_3D", s.gameObject).GetComponent<UIButton>();
            MenuButton("Button_UIOff", s.gameObject);
            s.Offset3Ds = new Menu_Monster_SRare.Offset3D[0];
            s.ScenarioButtons = iScenarioButtons;
            s.UnlockButton = iLockButton;
            s.NewIcon = iNewIcon;
            s.ScenarioButtonLocators = Locators("ScenarioButtonLocator", s.gameObject, lCount);
            s.Windows = Enumerable.Range(0, lCount).Select(i => Sprite("Window_" + i, s.gameObject).transform).ToArray();
            s.FlickRotation = lRotation("FlickRotation", s.gameObject);
            s.MonsterLocator = UI("MonsterLocator", s.FlickRotation.gameObject).transform;
            s.TextExplanatoryFrame = Sprite("TextExplanatoryFrame", s.gameObject);
            Texts(s);
            s.GUIOffs = s.Windows.Select(w => w.GetComponent<UIButton>()).Concat(s.RankIcons).Concat(new[] { s.TextExplanatoryFrame }).ToArray();
            s.TextOffs = new[] { s.TextNo, s.TextName, s.TextExplanatory, s.TextExp, s.LabelExp, s.TextPoint, s.LabelPoint, s.TextCount, s.LabelCount, s.LabelRank };
        });
        Menu<Menu_Monster>("Menu_Monster", iGUI, m =>
        {
            m.Monster_Detail = lDetail;
            m.Monster_SRare = lSRare;
            m.CompleteRateFrame = Sprite("CompleteRateFrame", m.gameObject);
            GameObject lList = UI("List", m.gameObject);
            m.UIEnemyList = Enumerable.Range(0, 4).Select(i => Add<UI_ListItem_Monster>(UI("Item_" + i, lList), l =>
            {
                l.IconLocator = UI("IconLocator", l.gameObject).transform;
                l.RankIcons = RankIcons(l.gameObject);
                l.NewIconLocator = UI("NewIconLocator", l.gameObject).transform;
                l.NewIcon = iNewIcon;
                l.BGNomal = Sprite("BGNomal", l.gameObject);
                l.BGScratch = Sprite("BGScratch", l.gameObject);
                Texts(l);
            }).gameObject).ToArray();
            Add<UI_Container_Monster>(lList, c => c.UILocators = m.UIEnemyList.Select(i => i.transform).ToArray());
            GameObject lComplete = UI("Complete", m.gameObject);
            Clips(lComplete, 0.5f, "UI_Complete_Start", "UI_Complete");
            Sprite("Finish", lComplete);
            m.Complete = Add<AnimationComplete>(lComplete);
            MenuButton("Button_Prev", m.gameObject);
            MenuButton("Button_Next", m.gameObject);
            Texts(m);
        });
    }

    /// <summary>Help: a button for each page with its item text, BGM and SE on/off, and the pages, whose images scroll.</summary>
    static void BuildHelp(GameObject iGUI)
    {
        EZGUI_Menu[] lPages = Enumerable.Range(0, 3).Select(i => Menu<EZGUI_Menu>(string.Format("Menu_Help_{0:000}", i), iGUI, p =>
        {
            GameObject lImages = UI("ScrollImages", p.gameObject);
            Add<EZGUI_ScrollImages>(lImages, s => { s.RenderSize = new Vector2(440, 600); s.MaxImageCount = 2; s.BackSpeed = 0.2f; });
            for (int j = 0; j < 2; j++)
            {
                string lPath = string.Format("Materials/Help/Help_{0:000}_{1}", i, j);
                Material lMaterial = Mat(lPath.Substring(lPath.LastIndexOf('/') + 1));
                lMaterial.mainTexture = new Texture2D(4, 4) { name = lMaterial.name };
                Resources.Register(lPath, lMaterial);
                GameObject lImage = Picture(j.ToString(), lImages);
                lImage.layer = LAYER_UI;
                Add<BoxCollider>(lImage);
                Add<EZGUI_ScrollImage>(lImage).GetComponent<UIButton>().SetSize(440, 400);
                Add<EZGUI_AttachMaterial>(lImage, a => a.Path = lPath);
            }
        })).ToArray();
        Menu<Menu_Help>("Menu_Help", iGUI, h =>
        {
            h.BootButtonPrefix = "Button_";
            h.BackButton = h.transform.Find("BACK").gameObject;
            h.Menus = lPages;
            h.HelpItems = lPages.Select((p, i) => Text(string.Format("Menu_Help_Item_{0:000}", i), MenuButton("Button_" + p.name, h.gameObject).gameObject)).ToArray();
            h.BGMButtons = new[] { MenuButton("Button_BGM_On", h.gameObject).gameObject, MenuButton("Button_BGM_Off", h.gameObject).gameObject };
            h.SEButtons = new[] { MenuButton("Button_SE_On", h.gameObject).gameObject, MenuButton("Button_SE_Off", h.gameObject).gameObject };
        });
    }
}
