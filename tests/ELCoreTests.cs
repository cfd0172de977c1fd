/*
 * Tests the core helpers: the per-type singleton base, the two finite state machines, the ID map
 * and the touch input manager. The singleton, map and input tests derive from EngineTest, whose
 * Make, Step, LoadScene and Log drive the engine one frame at a time. The state machine tests need
 * no engine. Each Enter, Execute and Exit call is recorded in the owner's Calls list, so the
 * asserted list gives the exact call order.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SingletonProbe : EL_Singleton<SingletonProbe>
{
    /// <summary>
    /// Static, so it counts Initialize calls across all instances; each test resets it before
    /// counting.
    /// </summary>
    public static int InitializeCount;
    protected override void Initialize() { InitializeCount++; }
}

public class ELSingletonTests : EngineTest
{
    [Fact]
    public void FirstInstanceSurvivesLevelLoadAndLaterCopyDestroysItself()
    {
        // Loading Next builds one fresh object.
        Engine.RegisterScene("Next", () => new GameObject("SceneObject"));
        SingletonProbe.InitializeCount = 0;
        SingletonProbe lFirst = Make<SingletonProbe>();
        GameObject lSceneObject = new GameObject("Plain");

        Engine.LoadScene("Next");
        SingletonProbe lCopy = Make<SingletonProbe>("Copy");
        // The copy is checked only after a frame has run.
        Engine.Step();

        Assert.Same(lFirst, SingletonProbe.GetInstance());
        // These comparisons use Unity-style equality, under which a destroyed object equals null
        // while the reference remains, so the first instance survived the load and the plain
        // object did not.
        Assert.True(lFirst != null);
        Assert.True(lSceneObject == null);
        Assert.True(lCopy == null);
        // Initialize ran for the first instance only; the copy never initialised.
        Assert.Equal(1, SingletonProbe.InitializeCount);
    }

    [Fact]
    public void InstanceAfterTheFirstIsDestroyedInitializesAgain()
    {
        SingletonProbe.InitializeCount = 0;
        // DestroyImmediate removes the first instance at once, so the next one made becomes the
        // instance and Initialize runs a second time.
        Object.DestroyImmediate(Make<SingletonProbe>().gameObject);
        SingletonProbe lSecond = Make<SingletonProbe>();

        Assert.Same(lSecond, SingletonProbe.GetInstance());
        Assert.Equal(2, SingletonProbe.InitializeCount);
    }
}

public class ELFSMTests
{
    public class Owner { public List<string> Calls = new List<string>(); }

    public class StateA : EL_FSMState<int, Owner>
    {
        public override void Enter() { GetFSM().GetTarget().Calls.Add("A.Enter"); }
        public override void Execute() { GetFSM().GetTarget().Calls.Add("A.Execute"); }
        /// <summary>
        /// Records the current state during Exit, which shows that Exit runs before the machine
        /// switches to the new ID.
        /// </summary>
        public override void Exit() { GetFSM().GetTarget().Calls.Add("A.Exit:" + GetFSM().GetCurrentState()); }
    }

    public class StateB : EL_FSMState<int, Owner>
    {
        public override void Enter() { GetFSM().GetTarget().Calls.Add("B.Enter"); }
        public override void Execute() { GetFSM().GetTarget().Calls.Add("B.Execute"); }
        public override void Exit() { GetFSM().GetTarget().Calls.Add("B.Exit"); }
    }

    public class State2 : EL_FSMState2<string, Owner>
    {
        /// <summary>
        /// Enter sees the new ID and Exit the old one, so each call is labelled with the state it
        /// belongs to.
        /// </summary>
        public override void Enter(EL_FSM2<string, Owner> iFSM) { iFSM.GetTarget().Calls.Add(iFSM.GetCurrentState() + ".Enter"); }
        public override void Execute(EL_FSM2<string, Owner> iFSM) { iFSM.GetTarget().Calls.Add(iFSM.GetCurrentState() + ".Execute"); }
        public override void Exit(EL_FSM2<string, Owner> iFSM) { iFSM.GetTarget().Calls.Add(iFSM.GetCurrentState() + ".Exit"); }
    }

    [Fact]
    public void FSMChangesRevertsAndExecutes()
    {
        var lOwner = new Owner();
        var lFSM = new EL_FSM<int, Owner>(lOwner);
        lFSM.AddState<StateA>(1);
        lFSM.AddState<StateB>(2);

        // Execute with no state yet records nothing.
        lFSM.Execute();
        lFSM.ChangeState(1);
        lFSM.Execute();
        // Changing to 2 runs A's Exit while the current state is still 1, then B's Enter; the
        // revert then runs B's Exit and A's Enter again.
        lFSM.ChangeState(2);
        lFSM.RevertToPreviousState();
        lFSM.Execute();

        Assert.Equal(1, lFSM.GetCurrentState());
        Assert.Equal(new[] { "A.Enter", "A.Execute", "A.Exit:1", "B.Enter", "B.Exit", "A.Enter", "A.Execute" }, lOwner.Calls);
    }

    [Fact]
    public void FSMWithoutStateReportsDefaultAndCannotRevert()
    {
        var lFSM = new EL_FSM<int, Owner>(new Owner());
        lFSM.AddState<StateA>(1);
        // With no previous state the revert does nothing, and the current state stays
        // default(int), 0.
        lFSM.RevertToPreviousState();
        Assert.Equal(0, lFSM.GetCurrentState());
        // An ID that was never added throws here, unlike EL_FSM2, which records it.
        Assert.Throws<KeyNotFoundException>(() => lFSM.ChangeState(9));
    }

    [Fact]
    public void FSM2ChangesRevertsAndExecutes()
    {
        var lOwner = new Owner();
        var lFSM = new EL_FSM2<string, Owner>(lOwner);
        lFSM.AddState<State2>("Idle");
        lFSM.AddState<State2>("Walk");

        lFSM.ChangeState("Idle");
        lFSM.ChangeState("Walk");
        lFSM.Execute();
        // Reverting swaps the two IDs: Walk exits, Idle enters, and Walk becomes the previous
        // state.
        lFSM.RevertToPreviousState();

        Assert.Equal("Idle", lFSM.GetCurrentState());
        Assert.Equal("Walk", lFSM.GetPreviousState());
        Assert.Equal(new[] { "Idle.Enter", "Idle.Exit", "Walk.Enter", "Walk.Execute", "Walk.Exit", "Idle.Enter" }, lOwner.Calls);
    }

    [Fact]
    public void FSM2UnknownIDIsRecordedWithNoStateAndCannotBeRevertedTo()
    {
        var lOwner = new Owner();
        var lFSM = new EL_FSM2<string, Owner>(lOwner);
        lFSM.AddState<State2>("Idle");

        lFSM.ChangeState("Idle");
        // Leaving Idle still calls its Exit, but Missing has no state, so no Enter runs and the
        // Execute below records nothing.
        lFSM.ChangeState("Missing");
        lFSM.Execute();
        Assert.Equal("Missing", lFSM.GetCurrentState());

        // Back to Idle: no Exit runs for Missing, only Idle.Enter.
        lFSM.RevertToPreviousState();
        Assert.Equal("Idle", lFSM.GetCurrentState());
        lFSM.ChangeState("Missing");
        // The previous ID is now Missing, so the next revert leaves Idle in place and calls
        // nothing; the recorded calls are Idle's Enter, Exit, Enter, Exit and Enter.
        lFSM.ChangeState("Idle");
        lFSM.RevertToPreviousState();
        Assert.Equal("Idle", lFSM.GetCurrentState());
        Assert.Equal(new[] { "Idle.Enter", "Idle.Exit", "Idle.Enter", "Idle.Exit", "Idle.Enter" }, lOwner.Calls);
    }
}

public class ELIDMapTests : EngineTest
{
    public class Value : EL_IDMapValue<int>
    {
        public int ID;
        public string Name;
        public int GetID() { return ID; }
    }

    [Fact]
    public void BuiltFromValuesSkippingInvalidAndRepeatedIDs()
    {
        // The second argument, 0, is the invalid ID, so the entry with ID 0 is skipped; the
        // repeated ID 1 keeps its first value.
        var lMap = new EL_IDMap<int, Value>(new[]
        {
            new Value { ID = 1, Name = "first" },
            new Value { ID = 0, Name = "invalid" },
            new Value { ID = 1, Name = "repeat" },
            new Value { ID = 2, Name = "second" },
        }, 0);

        Assert.Equal(2, lMap.Count);
        Assert.Equal("first", lMap.Get(1).Name);
        Assert.Equal("second", lMap.Get(2).Name);
        Assert.Null(lMap.Get(0));
        Assert.Null(lMap.Get(3));
        // One error is logged for each skipped entry: the invalid ID and the repeat.
        Assert.Equal(2, Engine.Log.FindAll(l => l.StartsWith("Error")).Count);
    }
}

public class ELInputManagerTests : EngineTest
{
    /// <summary>
    /// Null means no touch was reported this frame.
    /// </summary>
    static TouchPhase? Read()
    {
        EL_InputManager.Touch lTouch;
        return EL_InputManager.GetTouch(out lTouch) ? lTouch.phase : (TouchPhase?)null;
    }

    [Fact]
    public void TouchBeginsMovesAndEndsOnTheFrameAfterTheLiftOnce()
    {
        Make<EL_InputManager>();
        var lPhases = new List<TouchPhase?>();

        // Each Step is one frame: a press at (10,10) gives Began, the move to (20,10) Moved,
        // holding Stationary, the lift still Stationary, Ended one frame later, then nothing.
        Input.SetTouch(true, new Vector2(10, 10));
        Engine.Step(); lPhases.Add(Read());
        Input.SetTouch(true, new Vector2(20, 10));
        Engine.Step(); lPhases.Add(Read());
        Engine.Step(); lPhases.Add(Read());
        Input.SetTouch(false, Vector2.zero);
        Engine.Step(); lPhases.Add(Read());
        Engine.Step(); lPhases.Add(Read());
        Engine.Step(); lPhases.Add(Read());

        Assert.Equal(new TouchPhase?[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary, TouchPhase.Stationary, TouchPhase.Ended, null }, lPhases);
        EL_InputManager.Touch lTouch;
        // A new press after the end is reported at its own position.
        Input.SetTouch(true, new Vector2(5, 5));
        Engine.Step();
        Assert.True(EL_InputManager.GetTouch(out lTouch));
        Assert.Equal(new Vector2(5, 5), lTouch.position);
    }
}
