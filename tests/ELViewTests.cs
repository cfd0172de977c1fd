/*
 * Tests for view components driven by a stepped engine: flick scrolling and flick rotation fed by
 * simulated touches, screen fades, windows that play animation clips, object pools keyed by a type
 * argument, and linkers that clone a template. ELViewRecorder is the object named as the receiver
 * of callbacks; it logs each call by name and each scroll velocity, so a test compares both order
 * and values. Several helpers build a component on an inactive object, set its fields and only
 * then activate it, so the settings are in place when Awake runs. Time moves only through
 * Engine.Step, counted in frames, or Engine.Run, counted in seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The components are handed this object and method names such as "OnFaded" as strings, so each
/// private method here must keep exactly the name a test expects to see logged.
/// </summary>
public class ELViewRecorder : MonoBehaviour
{
    public List<string> Calls = new List<string>();
    public List<float> Scrolls = new List<float>();
    /// <summary>
    /// Velocities are rounded to three decimals so decayed values such as 9.025 compare exactly
    /// with float literals.
    /// </summary>
    void OnScroll(float velocity) { Scrolls.Add((float)Math.Round(velocity, 3)); }
    void OnFaded() { Calls.Add("OnFaded"); }
    void OnOpen() { Calls.Add("OnOpen"); }
    void OnOpened() { Calls.Add("OnOpened"); }
    void OnClose() { Calls.Add("OnClose"); }
    void OnClosed() { Calls.Add("OnClosed"); }
}

/// <summary>
/// Empty types used only as type arguments: each closed EL_ObjectPool&lt;T&gt; has its own static
/// members, so these two keys give two separate pools.
/// </summary>
public class ELViewPoolKey { }

public class ELViewOtherPoolKey { }

public class ELViewFlickTests : EngineTest
{
    /// <summary>Finger down at the origin, one frame per move; lifting takes two frames (Stationary, then Ended).</summary>
    static void Swipe(bool lift, params Vector2[] moves)
    {
        // Each move is added to the running position, so the arguments are per-frame deltas rather
        // than absolute points.
        Vector2 position = Vector2.zero;
        Input.SetTouch(true, position);
        Engine.Step();
        foreach (Vector2 move in moves)
        {
            position += move;
            Input.SetTouch(true, position);
            Engine.Step();
        }
        // Without a lift the finger stays down, so a test can read the scroll sent on the last
        // move frame.
        if (!lift) return;
        Input.SetTouch(false, position);
        Engine.Step(2);
    }

    static ELViewRecorder MakeScroll(out EL_FlickScroll scroll)
    {
        Make<EL_InputManager>();
        scroll = Make<EL_FlickScroll>();
        return scroll.gameObject.AddComponent<ELViewRecorder>();
    }

    [Fact]
    public void ScrollSendsStrongestRecentSwipeThenDecays()
    {
        ELViewRecorder recorder = MakeScroll(out EL_FlickScroll scroll);

        // Three move frames send 4, then 10, then 10 again, since the weaker 3 does not replace
        // the stronger 10; the two lift frames repeat 10.
        Swipe(true, new Vector2(0, 4), new Vector2(0, 10), new Vector2(0, 3));
        Engine.Step(2);

        // The two extra frames decay by 0.95 each: 10 × 0.95 = 9.5, then 9.5 × 0.95 = 9.025,
        // giving seven values in all.
        Assert.Equal(new[] { 4f, 10f, 10f, 10f, 10f, 9.5f, 9.025f }, recorder.Scrolls);
        // After Stop, three more frames add nothing, so the count stays at seven.
        scroll.Stop();
        Engine.Step(3);
        Assert.Equal(7, recorder.Scrolls.Count);
    }

    [Fact]
    public void ScrollReversalClearsTheStrongerSamples()
    {
        ELViewRecorder recorder = MakeScroll(out _);

        // Up 10 then down 2: the change of direction drops the stronger upward sample, so the last
        // velocity sent is -2, not 10.
        Swipe(false, new Vector2(0, 10), new Vector2(0, -2));

        Assert.Equal(-2f, recorder.Scrolls.Last());
    }

    [Fact]
    public void ScrollForgetsSwipeOlderThanSamplingFrames()
    {
        ELViewRecorder recorder = MakeScroll(out EL_FlickScroll scroll);
        // With a window of two frames, the 10 is sent on its own frame and the next; on the two
        // later still frames nothing is sent.
        scroll.SamplingFrame = 2;

        Swipe(false, new Vector2(0, 10), Vector2.zero, Vector2.zero, Vector2.zero);

        Assert.Equal(new[] { 10f, 10f }, recorder.Scrolls);
    }

    [Fact]
    public void DisabledScrollIgnoresSwipes()
    {
        ELViewRecorder recorder = MakeScroll(out EL_FlickScroll scroll);
        // A disabled scroll sends nothing for the whole swipe, lift frames included.
        scroll.Enable = false;

        Swipe(true, new Vector2(0, 10));

        Assert.Empty(recorder.Scrolls);
    }

    [Fact]
    public void RotationTurnsDecaysAndStops()
    {
        Make<EL_InputManager>();
        EL_FlickRotation rotation = Make<EL_FlickRotation>();

        // The expected angles imply a turn of 5 degrees per frame, held over the move frame and
        // both lift frames: 360 − 3 × 5 = 345.
        Swipe(true, new Vector2(10, 0));
        Assert.Equal(345f, rotation.transform.eulerAngles.y, 3);
        // Two more frames decay the turn by 0.95 each: 5 × 0.95 = 4.75, then 4.75 × 0.95 = 4.5125.
        Engine.Step(2);
        Assert.Equal(345f - 4.75f - 4.5125f, rotation.transform.eulerAngles.y, 2);
        rotation.Stop();
        // After Stop the rotation must be exactly the same three frames later.
        Quaternion stopped = rotation.transform.rotation;
        Engine.Step(3);
        Assert.Equal(stopped, rotation.transform.rotation);
    }

    [Theory]
    [InlineData(10f, 0f, -2f, 0f, 0f, 356f)]
    [InlineData(0f, 10f, 0f, -2f, 4f, 0f)]
    [InlineData(10f, 0f, 0f, -3f, 0f, 350f)]
    public void RotationClearsSamplesOnlyWhenAnAxisReverses(float x1, float y1, float x2, float y2, float angleX, float angleY)
    {
        Make<EL_InputManager>();
        EL_FlickRotation rotation = Make<EL_FlickRotation>();

        // In the first two rows the second move reverses an axis, so only the -2 sample counts:
        // 355 + 1 = 356 and 5 − 1 = 4. In the third row no axis changes sign and y turns another 5
        // degrees: 360 − 10 = 350.
        Swipe(false, new Vector2(x1, y1), new Vector2(x2, y2));

        Assert.Equal(angleX, rotation.transform.eulerAngles.x, 3);
        Assert.Equal(angleY, rotation.transform.eulerAngles.y, 3);
    }
}

public class ELViewScreenFadeTests : EngineTest
{
    static EL_ScreenFade MakeFade(float seconds, bool coveredAtAwake = false)
    {
        var gameObject = new GameObject("Fade");
        gameObject.SetActive(false);
        EL_ScreenFade fade = gameObject.AddComponent<EL_ScreenFade>();
        fade.FadeSeconds = seconds;
        // FadeOutAwake decides whether the screen starts covered when the component wakes.
        fade.FadeOutAwake = coveredAtAwake;
        gameObject.SetActive(true);
        return fade;
    }

    [Fact]
    public void FadeOutInAndOutAgainTakeFadeSecondsThenSendCallback()
    {
        MakeFade(0.5f);
        ELViewRecorder recorder = Make<ELViewRecorder>();

        // Fade out, in and out again, each taking 0.5 s: still running at 0.45 s with no callback,
        // done by 0.55 s with exactly one. Calls are cleared each pass, so every pass must send
        // its own.
        foreach (bool fadeIn in new[] { false, true, false })
        {
            recorder.Calls.Clear();
            EL_ScreenFade.Fade(fadeIn, recorder.gameObject, "OnFaded");
            Engine.Run(0.45f);
            Assert.True(EL_ScreenFade.IsFading());
            Assert.Empty(recorder.Calls);
            Engine.Run(0.1f);
            Assert.False(EL_ScreenFade.IsFading());
            Assert.Equal(new[] { "OnFaded" }, recorder.Calls);
        }
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void ZeroSecondsClampsInOneFrameAndDisablesOnlyWhenClear(bool fadeIn, bool enabledAfter)
    {
        // Each row starts from the opposite state. Fading out from clear ends covered and the
        // component stays enabled; fading in from covered ends clear, and only then is the
        // component expected to turn off.
        EL_ScreenFade fade = MakeFade(0f, !fadeIn);

        EL_ScreenFade.Fade(fadeIn);
        Engine.Step();

        Assert.False(EL_ScreenFade.IsFading());
        Assert.Equal(enabledAfter, fade.enabled);
    }

    [Fact]
    public void DestroyedCallbackObjectIsSkipped()
    {
        MakeFade(0.2f);
        ELViewRecorder recorder = Make<ELViewRecorder>();
        EL_ScreenFade.Fade(false, recorder.gameObject, "OnFaded");

        // The receiver is destroyed before the 0.2 s fade ends; the fade must still finish and log
        // no error.
        UnityEngine.Object.Destroy(recorder.gameObject);
        Engine.Run(0.3f);

        Assert.False(EL_ScreenFade.IsFading());
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Error"));
    }
}

public class ELViewWindowTests : EngineTest
{
    static EL_Window MakeWindow(params string[] suffixes)
    {
        var gameObject = new GameObject("Window");
        gameObject.SetActive(false);
        EL_Window window = gameObject.AddComponent<EL_Window>();
        foreach (string suffix in suffixes)
        {
            // Every clip lasts 0.25 s; only MenuIdle loops, the others play once.
            var clip = new AnimationClip { length = 0.25f, wrapMode = suffix == "Idle" ? WrapMode.Loop : WrapMode.Once };
            gameObject.GetComponent<Animation>().AddClip(clip, "Menu" + suffix);
        }
        gameObject.SetActive(true);
        // One frame passes after activation before the window is handed to a test.
        Engine.Step();
        return window;
    }

    static readonly string[] sAll = { "None", "Open", "Idle", "Close" };

    [Fact]
    public void OpenAndCloseWithAnimationReportEachStep()
    {
        EL_Window window = MakeWindow(sAll);
        Animation animation = window.GetComponent<Animation>();
        ELViewRecorder recorder = Make<ELViewRecorder>();

        // Animated open: after 0.2 s MenuOpen is still within its 0.25 s, so only OnOpen has been
        // sent; by 0.4 s OnOpened has followed, the window has control and MenuIdle loops.
        window.Open(recorder.gameObject, true);
        Assert.True(animation.IsPlaying("MenuOpen"));
        Engine.Run(0.2f);
        Assert.Equal(new[] { "OnOpen" }, recorder.Calls);
        Engine.Run(0.2f);
        Assert.True(window.IsControl());
        Assert.True(animation.IsPlaying("MenuIdle"));

        // Close reuses the receiver given to Open, and ends with MenuNone playing.
        window.Close(true);
        Assert.True(animation.IsPlaying("MenuClose"));
        Engine.Run(0.4f);

        Assert.Equal(new[] { "OnOpen", "OnOpened", "OnClose", "OnClosed" }, recorder.Calls);
        Assert.False(window.IsOpen());
        Assert.True(animation.IsPlaying("MenuNone"));
    }

    [Fact]
    public void WithoutAnimationClipsJumpToTheirEnd()
    {
        EL_Window window = MakeWindow(sAll);
        ELViewRecorder recorder = Make<ELViewRecorder>();

        // With animation off, the same four callbacks still arrive, taking two frames for each
        // step.
        window.Open(recorder.gameObject, false);
        Engine.Step(2);
        window.Close(false);
        Engine.Step(2);

        Assert.Equal(new[] { "OnOpen", "OnOpened", "OnClose", "OnClosed" }, recorder.Calls);
    }

    [Fact]
    public void WithoutClipsOpenAndCloseFinishAtOnce()
    {
        // With no clips at all, every callback is sent inside the calls themselves, without a
        // frame passing.
        EL_Window window = MakeWindow();
        ELViewRecorder recorder = Make<ELViewRecorder>();

        window.Open(recorder.gameObject, false);
        Assert.True(window.IsControl());
        window.Close(false);

        Assert.Equal(new[] { "OnOpen", "OnOpened", "OnClose", "OnClosed" }, recorder.Calls);
        Assert.False(window.IsOpen());
    }

    [Fact]
    public void CloseIsIgnoredUnlessIdleOpenAndOpenWhileOpen()
    {
        EL_Window window = MakeWindow(sAll);
        ELViewRecorder recorder = Make<ELViewRecorder>();

        // Close before any Open, Close while still opening, Open while already open and a second
        // Close are all ignored, so the log shows a single cycle.
        window.Close(recorder.gameObject, true);
        window.Open(recorder.gameObject, true);
        window.Close(true);
        Assert.True(window.IsOpening());
        Engine.Run(0.4f);
        window.Open(recorder.gameObject, true);
        window.Close(true);
        window.Close(true);
        Engine.Run(0.4f);

        Assert.Equal(new[] { "OnOpen", "OnOpened", "OnClose", "OnClosed" }, recorder.Calls);
    }
}

public class ELViewPoolTests : EngineTest
{
    [Fact]
    public void PoolGeneratesUnderItselfAndClearsAtFrameEnd()
    {
        EL_ObjectPool<ELViewPoolKey> pool = Make<EL_ObjectPool<ELViewPoolKey>>();
        // The pool is moved off the origin so the check below proves Generate sets the world
        // position rather than the local one.
        pool.transform.position = new Vector3(10, 0, 0);
        var prefab = new GameObject("Coin");

        GameObject first = EL_ObjectPool<ELViewPoolKey>.Generate(prefab, new Vector3(1, 2, 3), Quaternion.identity);
        EL_ObjectPool<ELViewPoolKey>.Generate(prefab, Vector3.zero, Quaternion.identity);
        Assert.Same(pool.transform, first.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
        Assert.Equal(2, EL_ObjectPool<ELViewPoolKey>.GetCount());

        // Clear takes effect at the end of the frame: the count is still 2 until a step runs.
        // After it, the generated object compares equal to null, as destroyed Unity objects do,
        // while the prefab is untouched.
        EL_ObjectPool<ELViewPoolKey>.Clear();
        Assert.Equal(2, EL_ObjectPool<ELViewPoolKey>.GetCount());
        Engine.Step();

        Assert.Equal(0, EL_ObjectPool<ELViewPoolKey>.GetCount());
        Assert.True(first == null);
        Assert.True(prefab != null);
    }

    [Fact]
    public void EachTypeArgumentHasItsOwnPoolAndACopyDoesNotTakeOver()
    {
        EL_ObjectPool<ELViewPoolKey> pool = Make<EL_ObjectPool<ELViewPoolKey>>();
        EL_ObjectPool<ELViewOtherPoolKey> other = Make<EL_ObjectPool<ELViewOtherPoolKey>>();
        // A second pool of the same type argument does not take over: objects still go under the
        // first.
        Make<EL_ObjectPool<ELViewPoolKey>>("Copy");
        var prefab = new GameObject("Coin");

        GameObject coin = EL_ObjectPool<ELViewPoolKey>.Generate(prefab, Vector3.zero, Quaternion.identity);
        GameObject gem = EL_ObjectPool<ELViewOtherPoolKey>.Generate(prefab, Vector3.zero, Quaternion.identity);

        Assert.Same(pool.transform, coin.transform.parent);
        Assert.Same(other.transform, gem.transform.parent);
    }

    static GameObject MakeTemplate()
    {
        // Template and child are both tagged Item, and the template has a non-default local
        // position, rotation and scale.
        var template = new GameObject("Gem") { tag = "Item" };
        new GameObject("Shine") { tag = "Item" }.transform.parent = template.transform;
        template.transform.localPosition = new Vector3(1, 2, 3);
        template.transform.localRotation = Quaternion.Euler(0, 30, 0);
        template.transform.localScale = new Vector3(2, 2, 2);
        return template;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LinkerCreatesUnderItselfWithOrWithoutOverrides(bool options)
    {
        GameObject template = MakeTemplate();
        EL_ObjectLinker linker = Make<EL_ObjectLinker>();
        linker.transform.position = new Vector3(5, 0, 0);
        linker.Object = template.transform;
        // One flag sets all three options. When on, the clone takes the linker's position and
        // rotation and keeps the template's name; when off, it keeps the template's local values
        // and the "(Clone)" name. Scale is copied either way.
        linker.OverridePosition = linker.OverrideRotation = linker.RemoveClone = options;
        linker.Position = new Vector3(0, 1, 0);
        linker.Rotation = new Vector3(0, 90, 0);

        Transform clone = linker.Create();

        Assert.Same(linker.transform, clone.parent);
        Assert.Equal(options ? new Vector3(0, 1, 0) : new Vector3(1, 2, 3), clone.localPosition);
        Assert.Equal(Quaternion.Euler(0, options ? 90 : 30, 0), clone.localRotation);
        Assert.Equal(new Vector3(2, 2, 2), clone.localScale);
        Assert.Equal(options ? "Gem" : "Gem(Clone)", clone.name);
    }

    [Theory]
    [InlineData(EL_ObjectLinker.Option.NONE, "Item", "Item")]
    [InlineData(EL_ObjectLinker.Option.COPY, "Player", "Item")]
    [InlineData(EL_ObjectLinker.Option.COPY_RECURSIVE, "Player", "Player")]
    public void LinkerCopiesTagAndLayerToRootOrWholeTree(EL_ObjectLinker.Option option, string rootTag, string childTag)
    {
        GameObject template = MakeTemplate();
        EL_ObjectLinker linker = Make<EL_ObjectLinker>();
        // The linker carries tag Player and layer 4: NONE leaves both on the template's values,
        // COPY sets them on the clone's root only, and COPY_RECURSIVE sets them on the child as
        // well. The expected layer follows from the expected tag.
        linker.gameObject.tag = "Player";
        linker.gameObject.layer = 4;
        linker.Object = template.transform;
        linker.TagOption = linker.LayerOption = option;

        Transform clone = linker.Create();

        Assert.Equal(rootTag, clone.gameObject.tag);
        Assert.Equal(childTag, clone.Find("Shine").gameObject.tag);
        Assert.Equal(rootTag == "Player" ? 4 : 0, clone.gameObject.layer);
        Assert.Equal(childTag == "Player" ? 4 : 0, clone.Find("Shine").gameObject.layer);
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void LinkerCreatesOnAwakeOnlyWhenAsked(bool createOnAwake, int children)
    {
        var gameObject = new GameObject("Linker");
        gameObject.SetActive(false);
        EL_ObjectLinker linker = gameObject.AddComponent<EL_ObjectLinker>();
        linker.Object = MakeTemplate().transform;
        linker.CreateOnAwake = createOnAwake;

        // Activation runs Awake, which creates one child clone only when CreateOnAwake is set.
        gameObject.SetActive(true);

        Assert.Equal(children, gameObject.transform.childCount);
    }
}
