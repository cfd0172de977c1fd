/*
 * HostTest builds a Host that writes to a StringWriter and starts it in the constructor, so each
 * test begins at the Title scene. Run feeds commands to the host in order and returns only the
 * text they printed. TitleTests cover the first-start prologue, the loading text shown before
 * Main, and the faded-in title on later starts. ScenarioRuleTests play hand-built scenarios to
 * check switch types, how a story ends, and when playing is refused.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The Title scene of the host, run by the host's commands, unpaced.
/// </summary>
public abstract class HostTest : EngineTest
{
    protected readonly StringWriter mOutput = new StringWriter();
    protected readonly Host mHost;

    protected HostTest()
    {
        mHost = new Host(mOutput);
        mHost.Start();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] iCommands)
    {
        // Clearing first makes each Run return only its own commands' output, so a later assert
        // cannot match text from an earlier step.
        mOutput.GetStringBuilder().Clear();
        foreach (string lCommand in iCommands) mHost.Execute(lCommand);
        return mOutput.ToString();
    }
}

public class TitleTests : HostTest
{
    [Fact]
    public void FirstStartPlaysThePrologueLineByLineThenEnds()
    {
        // Two seconds into a first start, the first prologue line shows with Prologue_000, no
        // speaker name, and no buttons.
        string lFirst = Run("wait 2", "screen");
        Assert.Contains("sound: Title plays Prologue", lFirst);
        Assert.Contains("text: Text = \"One night,", lFirst);
        Assert.DoesNotContain("text: Name", lFirst);
        Assert.Contains("picture: Image0 shows Prologue_000", lFirst);
        Assert.DoesNotContain("button:", lFirst);

        string lSecond = Run("tap 240 400", "screen");
        Assert.Contains("text: Text = \"Each monster", lSecond);

        // The third line adds the speaker Aya, and after 1.5 seconds Image1 replaces Image0.
        string lThird = Run("tap 240 400", "wait 1.5", "screen");
        Assert.Contains("text: Name = \"Aya\"", lThird);
        Assert.Contains("picture: Image1 shows Prologue_001", lThird);
        Assert.DoesNotContain("Image0 shows", lThird);

        // Two more taps pass the last lines. Two seconds later the story is gone and the title
        // music plays.
        string lEnd = Run("tap 240 400", "tap 240 400", "wait 2", "screen");
        Assert.DoesNotContain("text: Text", lEnd);
        Assert.DoesNotContain("picture:", lEnd);
        Assert.Contains("sound: Title plays Title", lEnd);
        Assert.False(Scenarios.IsScenario());
    }

    /// <summary>A tap, frame by frame, until the level changes; true when the Loading object showed before it did.</summary>
    static bool TapShowsLoadingBeforeMain()
    {
        bool lLoading = false;
        // The touch is held down for the first step only and released right after it, so the loop
        // sees a single tap. The loop stops after 10 frames or when the level leaves Title.
        Input.SetTouch(true, new Vector2(240, 400));
        for (int i = 0; i < 10 && Application.loadedLevelName == "Title"; i++)
        {
            Engine.Step();
            Input.SetTouch(false, Vector2.zero);
            GameObject lObject = GameObject.Find("LoadingText");
            // Combining with |= records a "Now loading" shown on any frame, even if it is gone by
            // the time the level changes.
            lLoading |= lObject != null && lObject.GetComponent<SpriteText>().Text == "Now loading";
        }
        return lLoading;
    }

    [Fact]
    public void TapAfterTheStoryShowsLoadingAndStartsMain()
    {
        Run("wait 2", "tap 240 400", "tap 240 400", "wait 1.5", "tap 240 400", "tap 240 400", "wait 2");

        Assert.True(TapShowsLoadingBeforeMain());
        Assert.Equal("Main", Application.loadedLevelName);
        // Reaching Main stores PrologueReaded = 1, which later starts use to skip the story.
        Assert.Equal(1, PlayerPrefs.GetInt("PrologueReaded"));
        Assert.Contains("== screen Main", Run("wait 1", "screen"));
    }

    [Fact]
    public void LaterStartSkipsTheStoryAndFadesTheTitleIn()
    {
        // The first start is played through to Main and quit. The restart then begins covered and
        // is clear within a second.
        Run("wait 2", "tap 240 400", "tap 240 400", "wait 1.5", "tap 240 400", "tap 240 400", "wait 2", "tap 240 400", "quit");
        mHost.Start();
        Assert.Contains("fade: covered", Run("screen"));

        string lTitle = Run("wait 1", "screen");
        Assert.Contains("sound: Title plays Title", lTitle);
        Assert.Contains("fade: clear", lTitle);
        Assert.DoesNotContain("text: Text", lTitle);

        Assert.True(TapShowsLoadingBeforeMain());
    }

    [Fact]
    public void StoryWithBackButtonEndsWhenItIsPressedAndQuitEndsTheRun()
    {
        PlayerPrefs.SetInt("PrologueReaded", 1);
        Run("wait 1");
        // Scenario 999 is played with true, and a BackButton is expected. The tests below pass
        // false and check no button.
        Assert.True(Scenarios.Play(Scenarios.GetScenarios(999)[0], true));

        string lStory = Run("wait 1.5", "screen");
        Assert.Contains("button: ScenarioController/BackButton", lStory);
        Assert.Contains("text: Text = \"One night,", lStory);

        string lBack = Run("press BackButton", "wait 1.5", "screen");
        Assert.DoesNotContain("text: Text", lBack);
        Assert.DoesNotContain("button:", lBack);
        Assert.False(Scenarios.IsScenario());
        // Once the story has ended, the back button can no longer be pressed.
        Assert.Contains("no touchable button BackButton", Run("press BackButton"));

        Run("quit");
        Assert.True(mHost.IsQuit);
    }
}

/// <summary>
/// The rules of the story player: switch steps, the end of the scenes, refusals.
/// </summary>
public class ScenarioRuleTests : HostTest
{
    /// <summary>
    /// Every line gets an empty Name and the switch colour is white. For example, Scene(FADE, 1f,
    /// "a") gives ImageName "Image_FADE" with the single text "a".
    /// </summary>
    static Scene Scene(Scene.SwitchType iType, float iSeconds, params string[] iLines)
    {
        var lTexts = new TextSet[iLines.Length];
        for (int i = 0; i < iLines.Length; i++) lTexts[i] = new TextSet { Name = "", Text = iLines[i] };
        return new Scene { ImageName = "Image_" + iType, Type = iType, Color = global::Scene.SwitchColor.WHITE, Seconds = iSeconds, TextSets = lTexts };
    }

    public ScenarioRuleTests()
    {
        // Marking the prologue read lets the one-second wait land on the title with no story
        // running.
        PlayerPrefs.SetInt("PrologueReaded", 1);
        Run("wait 1");
    }

    [Fact]
    public void PlayIsRefusedWhileTheScreenFades()
    {
        // Starting a fade makes Play return false and leaves no scenario running.
        EL_ScreenFade.Fade(false);
        Assert.False(Scenarios.Play(new Scenario { Scenes = new[] { Scene(global::Scene.SwitchType.FADE, 0, "a") } }));
        Assert.False(Scenarios.IsScenario());
    }

    [Fact]
    public void FadeSwitchCoversThePanelWhileThePictureLoadsAndWaitsBeforeText()
    {
        Scenarios.Play(new Scenario { Scenes = new[] { Scene(global::Scene.SwitchType.FADE, 1f, "a") } }, false);
        string lDuring = Run("wait 1", "screen");
        Assert.DoesNotContain("text: Text", lDuring);
        // During the first second a white FadePanel covers the picture. Once the text appears, the
        // panel is gone.
        GameObject lPanel = GameObject.Find("ScenarioController/ScenarioImage/FadePanel");
        Assert.NotNull(lPanel);
        Assert.Equal(Color.white.r, lPanel.renderer.material.color.r);

        string lAfter = Run("wait 1", "screen");
        Assert.Contains("text: Text = \"a\"", lAfter);
        Assert.Contains("picture: Image0 shows Image_FADE", lAfter);
        Assert.Null(GameObject.Find("ScenarioController/ScenarioImage/FadePanel"));
    }

    [Theory]
    [InlineData(global::Scene.SwitchType.FADE)]
    [InlineData(global::Scene.SwitchType.OVER)]
    public void SwitchFadesOnlyOnceAPictureBuiltFromItsBaseHasLoaded(Scene.SwitchType iType)
    {
        // Reflection reaches the private static sImageParams table, so the scene's picture is cut
        // from "Image_Base" with a 4 by 4 rect. With 2 seconds set, no text shows at 1.5 seconds,
        // but it does by 3 seconds.
        var lParams = (Dictionary<string, ScenarioImages.ImageParam>)typeof(ScenarioImages).GetField("sImageParams", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        lParams["Image_" + iType] = new ScenarioImages.ImageParam { Name = "Image_" + iType, BaseName = "Image_Base", CutRect = new Rect(0, 0, 4, 4) };
        Scenarios.Play(new Scenario { Scenes = new[] { Scene(iType, 2f, "a") } }, false);
        Assert.DoesNotContain("text: Text", Run("wait 1.5", "screen"));
        Assert.Contains("text: Text = \"a\"", Run("wait 1.5", "screen"));
    }

    [Fact]
    public void SceneWithoutLinesMovesOnAndTheLastSceneEndsTheStory()
    {
        // The second scene has no lines. The tap on "a" moves the story on to it, and because it
        // is the last scene, the story ends.
        Scenarios.Play(new Scenario { Scenes = new[] { Scene(global::Scene.SwitchType.OVER, 0, "a"), Scene(global::Scene.SwitchType.OVER, 0) } }, false);
        Assert.Contains("text: Text = \"a\"", Run("wait 1.5", "screen"));
        string lEnd = Run("tap 240 400", "wait 2", "screen");
        Assert.DoesNotContain("text: Text", lEnd);
        Assert.DoesNotContain("picture:", lEnd);
        Assert.False(Scenarios.IsScenario());
    }
}
