/*
 * Tests several engine helpers: camera shake, animation driven by a fixed time step, the destroy
 * animation event, screen-anchored UI quads and the UI camera, the width-rate calculation, JNI
 * signature strings and XML import into public fields. Some of these read static state (screen
 * size, layer names, the frame animation time step). Dispose puts that state back after each test.
 * The data classes at the top are the import targets, and their fields show which XML elements are
 * taken and which are ignored.
 */
using System;
using System.Xml;
using UnityEngine;
using Xunit;

[Serializable] public class ELMiscXmlItem { public string Name; public float Weight; }

public class ELMiscXmlData : EL_XMLImport
{
    /// <summary>
    /// These fields cover a scalar, a string, an int array, one nested item and an item array.
    /// </summary>
    public int Count; public string Title; public int[] Values; public ELMiscXmlItem Item; public ELMiscXmlItem[] Items;
    /// <summary>
    /// The test XML has no element for this field, so it must keep its 7.
    /// </summary>
    public float Untouched = 7f;
    /// <summary>
    /// Private, so the &lt;Hidden&gt; element must not reach it; HiddenValue reads it back.
    /// </summary>
    private int Hidden = 1;
    public int HiddenValue { get { return Hidden; } }
}

public class ELMiscXmlSingleton : EL_XMLImportSingleton<ELMiscXmlSingleton>
{
    public string Title;
    protected override void Initialize() { }
}

public class ELMiscTests : EngineTest
{
    const string LayerName = "ELLayer UI";
    /// <summary>
    /// Saved at construction so Dispose can restore the layer name that a test overwrites.
    /// </summary>
    readonly string mLayer3 = LayerMask.Names[3];

    /// <summary>
    /// Restores a 480x800 screen, layer 3's name and a zero frame time step, the state that later
    /// tests start from.
    /// </summary>
    public override void Dispose()
    {
        Screen.width = 480; Screen.height = 800;
        LayerMask.Names[3] = mLayer3;
        EL_FrameAnimation.SetTimeStep(0f);
        base.Dispose();
    }

    // 9 ------------------------------------------------------------------------

    [Fact]
    public void QuakeShakesAroundStartPositionAndSettles()
    {
        EL_CameraQuake lQuake = Make<EL_CameraQuake>();
        lQuake.transform.localPosition = new Vector3(1, 2, 3); // taken in Start, not Awake
        lQuake.AttenuationRate = 0.5f;
        Engine.Step();
        lQuake.Quake(2f);
        for (int i = 0; i < 20; i++)
        {
            Engine.Step();
            Vector3 lOffset = lQuake.transform.localPosition - new Vector3(1, 2, 3);
            // With AttenuationRate 0.5, an amplitude of 2 halves each frame: frame 0 moves at most
            // 2, frame 3 at most 0.25. The small margin absorbs float error, and z is never
            // shaken.
            float lBound = 2f * Mathf.Pow(0.5f, i) + 1e-5f;
            Assert.True(Mathf.Abs(lOffset.x) <= lBound && Mathf.Abs(lOffset.y) <= lBound && lOffset.z == 0f, i + ": " + lOffset);
            // The first frame must actually move, or a quake that did nothing would pass.
            if (i == 0) Assert.True(lOffset.sqrMagnitude > 0f);
        }
    }

    [Fact]
    public void NewQuakeReplacesOldAndMovedTransformReturnsToStartPosition()
    {
        EL_CameraQuake lQuake = Make<EL_CameraQuake>();
        Engine.Step();
        lQuake.Quake(100f);
        // The second call replaces the first, so x and y move at most 0.01 each, about 0.0141 in
        // length, under the 0.015 bound.
        lQuake.Quake(0.01f);
        Engine.Step();
        Assert.True(lQuake.transform.localPosition.magnitude <= 0.015f);
        lQuake.transform.localPosition = new Vector3(5, 5, 5);
        Engine.Step(); // AttenuationRate 0: the shake is over after one frame
        // The start position was zero, so the move made during the shake is undone.
        Assert.Equal(Vector3.zero, lQuake.transform.localPosition);
    }

    static AnimationState PlayClip(Animation animation, string name)
    {
        animation.AddClip(new AnimationClip { length = 10f }, name);
        animation.Play(name);
        return animation[name];
    }

    [Fact]
    public void FrameAnimationAdvancesByStepTimesSpeedAndPauses()
    {
        Animation lAnimation = Make<Animation>();
        AnimationState lState = PlayClip(lAnimation, "walk");
        EL_FrameAnimation lFrames = lAnimation.gameObject.AddComponent<EL_FrameAnimation>();
        EL_FrameAnimation.SetTimeStep(0.25f);
        lFrames.SetSpeed(2f);
        // A 0.25 s step times speed 2 gives 0.5 per frame, so 1.0 after two frames.
        Engine.Step(2);
        Assert.Equal(1f, lState.time, 4);
        lFrames.SetPause(true);
        // Paused frames leave the clip time at 1.0.
        Engine.Step(2);
        Assert.Equal(1f, lState.time, 4);
        lFrames.SetPause(false);
        lState.speed = 1f; // a replayed clip gets its speed back: only the step may count
        Engine.Step();
        // One more frame adds 0.25 x 2 = 0.5, reaching 1.5, though the state's own speed is 1.
        Assert.Equal(1.5f, lState.time, 4);
    }

    [Fact]
    public void FrameAnimationKeepsAnimationGivenBeforeStartAndDrivesOnlyPlayingClips()
    {
        Animation lOwn = Make<Animation>("Own");
        AnimationState lOwnState = PlayClip(lOwn, "own");
        Animation lOther = Make<Animation>("Other");
        AnimationState lPlaying = PlayClip(lOther, "playing");
        lOther.AddClip(new AnimationClip { length = 10f }, "stopped");
        EL_FrameAnimation lFrames = lOwn.gameObject.AddComponent<EL_FrameAnimation>();
        // Setup, called before Start, makes the component drive the other object's Animation
        // instead of its own.
        lFrames.Setup(lOther);
        EL_FrameAnimation.SetTimeStep(0.5f);
        Engine.Step();
        // Only the playing clip moves, by one 0.5 step; the added but stopped clip stays at 0.
        Assert.Equal(0.5f, lPlaying.time, 4);
        Assert.Equal(0f, lOther["stopped"].time);
        Assert.Equal(Time.deltaTime, lOwnState.time, 4); // left to the engine's clock
    }

    [Fact]
    public void FrameAnimationWithoutAnimationStaysIdle()
    {
        Make<EL_FrameAnimation>();
        EL_FrameAnimation.SetTimeStep(0.5f);
        // Passes if two frames run without throwing.
        Engine.Step(2);
    }

    [Fact]
    public void DestroyAnimationEventDestroysObjectAtEndOfFrame()
    {
        EL_CommonAnimationEvents lEvents = Make<EL_CommonAnimationEvents>();
        // The event arrives by message name, and the object survives until the frame ends.
        lEvents.SendMessage("Destroy");
        Assert.True(lEvents.gameObject != null);
        Engine.Step();
        Assert.True(lEvents.gameObject == null);
    }

    // 10 -----------------------------------------------------------------------

    [Fact]
    public void UITextureBuildsQuadAndPlacesIt()
    {
        EL_UITexture lTexture = Make<EL_UITexture>();
        // Both components exist as soon as the texture is made, before any frame has run.
        Assert.NotNull(lTexture.GetComponent<MeshRenderer>());
        Assert.NotNull(lTexture.GetComponent<BoxCollider>());
        lTexture.Origin = EL_UIAnchor.MIDDLE_CENTER;
        lTexture.Anchor = EL_UIAnchor.MIDDLE_CENTER;
        lTexture.Size = new Vector2(100, 50);
        lTexture.Position = new Vector2(10, 20);
        lTexture.Priority = 3;
        Engine.Step();
        Mesh lMesh = lTexture.GetComponent<MeshFilter>().mesh;
        // With a MIDDLE_CENTER origin the 100x50 quad is centred, x from -50 to 50 and y from 25
        // to -25. The corners run top-left, bottom-left, top-right, bottom-right, matching the uv
        // corners and the strip 0,2,1,3.
        Assert.Equal(new[] { new Vector3(-50, 25, 0), new Vector3(-50, -25, 0), new Vector3(50, 25, 0), new Vector3(50, -25, 0) }, lMesh.vertices);
        Assert.Equal(new[] { new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0) }, lMesh.uv);
        Assert.Equal(new[] { 0, 2, 1, 3 }, lMesh.GetTriangleStrip(0));
        // Priority becomes the z of the local position.
        Assert.Equal(new Vector3(10, 20, 3), lTexture.transform.localPosition);
    }

    [Theory]
    [InlineData(EL_UIAnchor.UPPER_LEFT, -120, 0, 0)]
    [InlineData(EL_UIAnchor.UPPER_CENTER, 0, -50, 0)]
    [InlineData(EL_UIAnchor.UPPER_RIGHT, 120, -100, 0)]
    [InlineData(EL_UIAnchor.MIDDLE_LEFT, -120, 0, 20)]
    [InlineData(EL_UIAnchor.MIDDLE_CENTER, 0, -50, 20)]
    [InlineData(EL_UIAnchor.MIDDLE_RIGHT, 120, -100, 20)]
    [InlineData(EL_UIAnchor.LOWER_LEFT, -120, 0, 40)]
    [InlineData(EL_UIAnchor.LOWER_CENTER, 0, -50, 40)]
    [InlineData(EL_UIAnchor.LOWER_RIGHT, 120, -100, 40)]
    [InlineData(EL_UIAnchor.UPPER_RIGHT, -15, -100, 0, 1280)]   // 720x1280 shows 450 of the 800-high design space
    public void UITextureAnchorFollowsScreenWidthAndOriginMovesQuad(EL_UIAnchor anchor, float shift, float left, float top, int height = 800)
    {
        // At 720x800 the width rate is (720/800)/(480/800) = 1.5, so the 480-wide design space
        // becomes 720. Left and right anchors move x by half the extra 240, i.e. ±120, and
        // vertical anchors leave y at 20.
        Screen.width = 720;
        Screen.height = height;
        EL_UITexture lTexture = Make<EL_UITexture>();
        lTexture.Anchor = anchor;
        lTexture.Origin = anchor;
        lTexture.Size = new Vector2(100, 40);
        lTexture.Position = new Vector2(10, 20);
        Engine.Step();
        Assert.Equal(new Vector3(10 + shift, 20, 0), lTexture.transform.localPosition);
        Vector3[] lVertices = lTexture.GetComponent<MeshFilter>().mesh.vertices;
        // The origin fixes the quad's top-left corner: left is 0, -50 or -100 for a left, centre
        // or right origin, and top is 0, 20 or 40 for upper, middle or lower. The opposite corner
        // lies 100 right and 40 down.
        Assert.Equal(new Vector3(left, top, 0), lVertices[0]);
        Assert.Equal(new Vector3(left + 100, top - 40, 0), lVertices[3]);
    }

    [Fact]
    public void UIManagerSetsUpUICameraAndHidesLayerFromMainCamera()
    {
        // Gives layer 3 the UI layer's name, and the manager is expected on that layer.
        LayerMask.Names[3] = LayerName;
        Camera lMain = new GameObject("Main") { tag = "MainCamera" }.AddComponent<Camera>();
        lMain.cullingMask = 0x1F;
        EL_UIManager lManager = Make<EL_UIManager>();
        Camera lUI = lManager.GetComponent<Camera>();
        Assert.Same(lManager, EL_UIManager.GetInstance());
        Assert.Equal(3, lManager.gameObject.layer);
        // The camera sits at z -257 with clip planes 1 and 513, so it sees z from -256 to 256.
        Assert.Equal(new Vector3(0, 0, -257), lManager.transform.position);
        Assert.True(lUI.orthographic);
        Assert.Equal(CameraClearFlags.Depth, lUI.clearFlags);
        Assert.Equal(1f, lUI.nearClipPlane);
        Assert.Equal(513f, lUI.farClipPlane);
        Assert.Equal(1 << 3, lUI.cullingMask);
        // The main camera loses only bit 3: 0x1F without 0x08 is 0x17.
        Assert.Equal(0x17, lMain.cullingMask);

        lMain.cullingMask = -1;
        EL_UIManager lCopy = Make<EL_UIManager>("Copy");
        Engine.Step();
        Assert.True(lCopy == null);
        // The destroyed copy leaves the main camera's mask untouched, here with all bits set.
        Assert.Equal(-1, lMain.cullingMask);
        Assert.Same(lManager, EL_UIManager.GetInstance());
    }

    [Fact]
    public void WidthRateIsScreenAspectOverBaseAspect()
    {
        Assert.Equal(1f, EL_ResolutionManager.GetWidthRate(), 5);
        Screen.width = 720; Screen.height = 1280;
        // (720/1280)/(480/800) = 0.5625/0.6 = 0.9375.
        Assert.Equal(0.9375f, EL_ResolutionManager.GetWidthRate(), 5);
    }

    // 11 -----------------------------------------------------------------------

    [Fact]
    public void JNISignaturesOfClassesArraysAndFunctions()
    {
        // Standard JNI descriptors: L...; for a class, one [ per array level, and
        // (parameters)return for a method, with the return type passed first.
        Assert.Equal("Ljava/lang/Object;", EL_JNISignature.Class("java/lang/Object"));
        Assert.Equal("[[I", EL_JNISignature.Array(EL_JNISignature.Array(EL_JNISignature.INT)));
        Assert.Equal("(ILjava/lang/String;)V", EL_JNISignature.Function(EL_JNISignature.VOID, EL_JNISignature.INT, EL_JNISignature.STRING));
        Assert.Equal("()[Ljava/lang/String;", EL_JNISignature.Function(EL_JNISignature.Array(EL_JNISignature.STRING)));
        Assert.Equal("(ZBCSIJFD)V", EL_JNISignature.Function(EL_JNISignature.VOID, EL_JNISignature.BOOL, EL_JNISignature.BYTE,
            EL_JNISignature.CHAR, EL_JNISignature.SHORT, EL_JNISignature.INT, EL_JNISignature.LONG, EL_JNISignature.FLOAT, EL_JNISignature.DOUBLE));
    }

    // 12 -----------------------------------------------------------------------

    [Fact]
    public void XMLImportFillsNamedPublicFieldsOnly()
    {
        ELMiscXmlData lData = Make<ELMiscXmlData>();
        // Besides the fields, the XML holds a comment, an unknown element, the private Hidden
        // field and a lowercase count, none of which may change anything. Each array lists one
        // element per item, named after its type.
        lData.XML = new TextAsset { text = "<Data><!-- note --><Count>3</Count><Title>Hero</Title>" +
            "<Values><int>1</int><int>2</int></Values><Item><Name>a</Name><Weight>1.5</Weight></Item>" +
            "<Items><ELMiscXmlItem><Name>b</Name></ELMiscXmlItem><ELMiscXmlItem><Name>c</Name></ELMiscXmlItem></Items>" +
            "<Unknown>9</Unknown><Hidden>5</Hidden><count>8</count></Data>" };
        lData.Import();
        Assert.Equal(3, lData.Count);
        Assert.Equal("Hero", lData.Title);
        Assert.Equal(new[] { 1, 2 }, lData.Values);
        Assert.Equal("a", lData.Item.Name);
        Assert.Equal(1.5f, lData.Item.Weight);
        Assert.Equal(new[] { "b", "c" }, Array.ConvertAll(lData.Items, i => i.Name));
        Assert.Equal(7f, lData.Untouched);
        Assert.Equal(1, lData.HiddenValue);
    }

    [Fact]
    public void XMLImportSingletonFillsItsFields()
    {
        ELMiscXmlSingleton lSingleton = Make<ELMiscXmlSingleton>();
        lSingleton.XML = new TextAsset { text = "<Data><Title>One</Title></Data>" };
        // GetInstance returns the object made above, so Import fills its Title.
        ELMiscXmlSingleton.GetInstance().Import();
        Assert.Equal("One", lSingleton.Title);
    }

    [Fact]
    public void XMLImportRejectsMissingMalformedOrMistypedXML()
    {
        ELMiscXmlData lData = Make<ELMiscXmlData>();
        // With no XML assigned, Import throws before anything is parsed.
        Assert.Throws<NullReferenceException>(() => lData.Import());
        lData.XML = new TextAsset { text = "<Data><Count>3</Data>" };
        // The unclosed Count element is a parse error.
        Assert.Throws<XmlException>(() => lData.Import());
        lData.XML = new TextAsset { text = "<Data><Count>three</Count></Data>" };
        // Text that cannot be read as an int fails the import, and Count keeps its default 0.
        Assert.Throws<InvalidOperationException>(() => lData.Import());
        Assert.Equal(0, lData.Count);
    }
}
