// The example host's command loop and screen printer. Commands: wait S, tap X Y, swipe X1 Y1 X2 Y2, swipe PATH DX DY,
// click X Y, key escape, pause, resume, press PATH, screen, quit. Points are screen coordinates, bottom-left origin.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public class Host
{
    /// <summary>Frames a tap or a click holds, and frames run after its lift.</summary>
    const int HOLD_FRAMES = 3;
    const int SWIPE_FRAMES = 8;

    readonly TextWriter mOutput;
    readonly Stopwatch mClock = new Stopwatch();
    long mFrames;

    /// <summary>Frames are paced to real time (the game times wormholes and items with the clock).</summary>
    public bool Paced;

    public Host(TextWriter iOutput)
    {
        mOutput = iOutput;
    }

    public bool IsQuit { get { return Engine.IsQuit; } }

    /// <summary>A new world with the scenes registered, starting at "Title".</summary>
    public void Start()
    {
        Engine.Reset();
        // Seeded, so that a command file replays the same monsters at the same places.
        UnityEngine.Random.seed = 1;
        Scenes.Register();
        Engine.LoadScene("Title");
        mClock.Restart();
        mFrames = 0;
    }

    public void Execute(string iLine)
    {
        string[] lWords = iLine.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (lWords.Length == 0 || lWords[0].StartsWith("#")) return;
        Func<int, float> lNumber = i => float.Parse(lWords[i], CultureInfo.InvariantCulture);
        switch (lWords[0])
        {
        case "wait": Frames(Mathf.CeilToInt(lNumber(1) / Time.deltaTime - 1e-3f)); break;
        case "tap": Drag(new Vector2(lNumber(1), lNumber(2)), new Vector2(lNumber(1), lNumber(2)), HOLD_FRAMES); break;
        case "swipe":
            if (lWords.Length == 4) SwipeControl(lWords[1], new Vector2(lNumber(2), lNumber(3)));
            else Drag(new Vector2(lNumber(1), lNumber(2)), new Vector2(lNumber(3), lNumber(4)), SWIPE_FRAMES);
            break;
        case "click":
            Input.SetMouse(true, new Vector2(lNumber(1), lNumber(2)));
            Frames(HOLD_FRAMES);
            Input.SetMouse(false, new Vector2(lNumber(1), lNumber(2)));
            Frames(HOLD_FRAMES);
            break;
        case "key":
            Input.PressKey(KeyCode.Escape);
            Frames(HOLD_FRAMES);
            break;
        case "pause": Engine.Pause(true); break;
        case "resume": Engine.Pause(false); break;
        case "press": Press(lWords.Length > 1 ? lWords[1] : ""); break;
        case "screen": PrintScreen(); break;
        case "quit": Application.Quit(); break;
        default: mOutput.WriteLine("unknown command: " + lWords[0]); break;
        }
    }

    void Frames(int iCount)
    {
        for (int i = 0; i < iCount && !IsQuit; i++)
        {
            Engine.Step();
            mFrames++;
            if (!Paced) continue;
            long lAhead = (long)(mFrames * 1000 * Time.deltaTime) - mClock.ElapsedMilliseconds;
            if (lAhead > 0) Thread.Sleep((int)lAhead);
        }
    }

    /// <summary>The finger goes down at one point (pressing the control, when given), moves to the other over the frames, and lifts.</summary>
    void Drag(Vector2 iFrom, Vector2 iTo, int iFrames, UIButton iPress = null)
    {
        for (int i = 0; i <= iFrames; i++)
        {
            Input.SetTouch(true, iFrom + (iTo - iFrom) * ((float)i / iFrames));
            Frames(1);
            if (i == 0 && iPress != null) iPress.Press();
        }
        Input.SetTouch(false, iTo);
        Frames(HOLD_FRAMES);
    }

    /// <summary>The shown, touchable button whose object path ends with the given one; null (and told) when none.</summary>
    UIButton Touchable(string iPath)
    {
        UIButton lButton = Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>()
            .FirstOrDefault(b => b.IsTouchable() && ("/" + PathOf(b.transform)).EndsWith("/" + iPath.Trim('/')));
        if (lButton == null) mOutput.WriteLine("no touchable button " + iPath);
        return lButton;
    }

    void Press(string iPath)
    {
        UIButton lButton = Touchable(iPath);
        if (lButton == null) return;
        lButton.Press();
        Frames(1);
    }

    /// <summary>As in EZ GUI, a finger that goes down on a control presses it; it then drags by the distance and lifts.</summary>
    void SwipeControl(string iPath, Vector2 iDistance)
    {
        UIButton lButton = Touchable(iPath);
        if (lButton == null) return;
        Vector2 lFrom = GUIPoint(lButton.transform, Vector3.zero);
        Drag(lFrom, lFrom + iDistance, SWIPE_FRAMES, lButton);
    }

    /// <summary>Where the main camera shows a world point, in screen coordinates (bottom-left origin).</summary>
    public static Vector2 ScreenPoint(Vector3 iWorld)
    {
        Camera lCamera = Camera.main;
        Vector3 lLocal = Quaternion.Inverse(lCamera.transform.rotation) * (iWorld - lCamera.transform.position);
        float lHalf = Mathf.Tan(lCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * lLocal.z;
        return new Vector2((lLocal.x / (lHalf * Screen.width / Screen.height) + 1) * 0.5f * Screen.width, (lLocal.y / lHalf + 1) * 0.5f * Screen.height);
    }

    static string Point(Vector3 iWorld)
    {
        Vector2 lPoint = ScreenPoint(iWorld);
        return string.Format(CultureInfo.InvariantCulture, "{0:F0} {1:F0}", lPoint.x, lPoint.y);
    }

    /// <summary>
    /// Where a point of the GUI shows, in screen coordinates: the GUI stands aside from the field (see MainScene), its
    /// root at the middle of the screen as the UI camera sees it, a unit a pixel.
    /// </summary>
    static Vector2 GUIPoint(Transform iTransform, Vector3 iOffset)
    {
        Vector3 lLocal = iTransform.position - iTransform.root.position + iOffset;
        return new Vector2(Screen.width * 0.5f + lLocal.x, Screen.height * 0.5f + lLocal.y);
    }

    static string PathOf(Transform iTransform)
    {
        return iTransform.parent == null ? iTransform.name : PathOf(iTransform.parent) + "/" + iTransform.name;
    }

    /// <summary>
    /// What a screen would show: open panels, shown texts, touchable buttons (those that call a method), scrolled images, numbers,
    /// pictures, sounds (playing, and those played once since the last screen), the fade, gauges, the party, monsters
    /// and tagged objects.
    /// </summary>
    public void PrintScreen()
    {
        mOutput.WriteLine("== screen " + Application.loadedLevelName + string.Format(CultureInfo.InvariantCulture, " t={0:F1}s", Time.time));
        foreach (UIPanel lPanel in Object.FindObjectsOfType(typeof(UIPanel)))
            mOutput.WriteLine("panel: " + PathOf(lPanel.transform));
        foreach (SpriteText lText in Object.FindObjectsOfType(typeof(SpriteText)))
            if (!lText.IsHidden()) mOutput.WriteLine("text: " + lText.name + " = \"" + lText.Text + "\"");
        foreach (UIButton lButton in Object.FindObjectsOfType(typeof(UIButton)))
            if (lButton.IsTouchable() && lButton.scriptWithMethodToInvoke != null) mOutput.WriteLine("button: " + PathOf(lButton.transform));
        foreach (EZGUI_ScrollImage lImage in Object.FindObjectsOfType(typeof(EZGUI_ScrollImage)))
        {
            UIButton lButton = lImage.GetComponent<UIButton>();
            if (lButton.height <= 0) continue;
            Vector2 lPoint = GUIPoint(lImage.transform, lButton.offset);
            mOutput.WriteLine(string.Format(CultureInfo.InvariantCulture, "image: {0} at {1:F0} {2:F0}", PathOf(lImage.transform), lPoint.x, lPoint.y));
        }
        foreach (UI_Numbers lNumbers in Object.FindObjectsOfType(typeof(UI_Numbers)))
        {
            string lDigits = string.Concat(lNumbers.Locators.Where(l => l.gameObject.activeInHierarchy).OrderBy(l => l.localPosition.x)
                .SelectMany(l => l.Cast<Transform>()).Select(d => d.name.Replace("(Clone)", "")));
            if (lDigits.Length > 0) mOutput.WriteLine("number: " + PathOf(lNumbers.transform) + " = " + lDigits);
        }
        foreach (Renderer lRenderer in Object.FindObjectsOfType(typeof(Renderer)))
            if (lRenderer.enabled && lRenderer.sharedMaterial != null && lRenderer.sharedMaterial.mainTexture != null)
                mOutput.WriteLine("picture: " + lRenderer.name + " shows " + lRenderer.sharedMaterial.mainTexture.name);
        foreach (AudioSource lSource in Object.FindObjectsOfType(typeof(AudioSource)))
        {
            if (lSource.isPlaying && lSource.clip != null) mOutput.WriteLine("sound: " + lSource.name + " plays " + lSource.clip.name);
            if (lSource.OneShots.Count > 0) mOutput.WriteLine("sounds: " + lSource.name + " played " + string.Join(", ", lSource.OneShots.Select(c => c.name)));
            lSource.OneShots.Clear();
        }
        if (EL_Singleton<EL_ScreenFade>.GetInstance() != null)
            mOutput.WriteLine("fade: " + (EL_ScreenFade.IsFading() ? "fading" : EL_Singleton<EL_ScreenFade>.GetInstance().enabled ? "covered" : "clear"));
        var lTagged = Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.tag != "Untagged" && (t.parent == null || t.parent.tag != t.tag))
            .GroupBy(t => t.tag).Select(g => g.Key + " x" + g.Count()).ToArray();
        if (lTagged.Length > 0) mOutput.WriteLine("objects: " + string.Join(", ", lTagged));
        foreach (UIProgressBar lBar in Object.FindObjectsOfType(typeof(UIProgressBar)))
            if (!lBar.IsHidden()) mOutput.WriteLine(string.Format(CultureInfo.InvariantCulture, "gauge: {0} = {1:F2}", PathOf(lBar.transform), lBar.Value));
        if (EL_Singleton<PlayerParty>.GetInstance() != null)
            foreach (PlayerParty.PositionID lPosition in PlayerParty.PartyPositions)
            {
                Player lPlayer = PlayerParty.PartyPlayers[lPosition];
                if (lPlayer != null)
                    mOutput.WriteLine("party: " + lPosition + " " + lPlayer.Name + " " + lPlayer.CurrentElementRank + " " + lPlayer.GetTransformState()
                        + (PlayerParty.ActivePosition == lPosition ? " active" : "") + " at " + Point(PlayerParty.GetPartyLocatorPosition(lPosition) + Vector3.up * 0.75f));
            }
        foreach (EnemyController lEnemy in Object.FindObjectsOfType(typeof(EnemyController)))
            mOutput.WriteLine("monster: " + Enemies.GetEnemyParam(lEnemy.EnemyID).Name + " " + lEnemy.GetFSMState() + " at " + Point(lEnemy.transform.position));
        mOutput.Flush();
    }
}
