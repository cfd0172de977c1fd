// Stand-in for the EZ GUI plug-in: sprites and texts that keep their state (text, value, colour, hidden) and draw
// nothing; buttons that call their method by name when pressed; panels that bring in and dismiss through
// transitions ending on a later frame. Press() is the host's way in, standing in for the plug-in's touch input.
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }
}

public class SpriteRoot : MonoBehaviour
{
    public Color color = Color.white;
    public float width = 1f, height = 1f;
    public Vector3 offset;
    Rect mUVs = new Rect(0, 0, 1, 1);
    bool mIsHidden;

    public bool Started { get; private set; }
    protected virtual void Start() { Started = true; }

    public void SetSize(float w, float h) { width = w; height = h; }
    public void SetOffset(Vector3 o) { offset = o; }
    /// <summary>The quad's corners: top-left, bottom-left, top-right, bottom-right.</summary>
    public Vector3[] GetVertices()
    {
        Vector3 lHalf = new Vector3(width * 0.5f, height * 0.5f);
        return new[] { offset + new Vector3(-lHalf.x, lHalf.y), offset - lHalf, offset + lHalf, offset + new Vector3(lHalf.x, -lHalf.y) };
    }
    public Rect GetUVs() { return mUVs; }
    public void SetUVs(Rect uv) { mUVs = uv; }
    public void UpdateUVs() { }

    public virtual void Hide(bool tf) { mIsHidden = tf; }
    public bool IsHidden() { return mIsHidden; }
    public void SetColor(Color c) { color = c; }
}

public class UIButton : SpriteRoot
{
    public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

    public bool controlIsEnabled = true;
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
    public CONTROL_STATE controlState { get; private set; }

    public void SetControlState(CONTROL_STATE s) { controlState = s; }

    /// <summary>Shown and touchable: active, not hidden, enabled, and its collider (if any) enabled.</summary>
    public bool IsTouchable()
    {
        Collider lCollider = collider;
        return gameObject.activeInHierarchy && !IsHidden() && controlIsEnabled && (lCollider == null || lCollider.enabled);
    }

    /// <summary>A press: when touchable, calls methodToInvoke on scriptWithMethodToInvoke by name.</summary>
    public bool Press()
    {
        if (!IsTouchable()) return false;
        if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
            Engine.Call(scriptWithMethodToInvoke, methodToInvoke);
        return true;
    }
}

public class UIProgressBar : SpriteRoot
{
    float mValue;
    public float Value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class SpriteText : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    bool mIsHidden;

    public string Text { get { return text; } set { text = value; } }
    public Color Color { get { return color; } set { color = value; } }
    public void Hide(bool tf) { mIsHidden = tf; }
    public bool IsHidden() { return mIsHidden; }
    public void SetColor(Color c) { color = c; }
}

public class UIListItemContainer : MonoBehaviour
{
}

public static class UIPanelManager
{
    public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }
}

public class EZTransition
{
    internal UIPanelBase mPanel;
    internal bool mRunning;
    internal int mStartFrame;

    /// <summary>Ends the transition at once: a dismissed panel is deactivated, the temporary delegates are called.</summary>
    public void End()
    {
        if (!mRunning) return;
        mRunning = false;
        mPanel.TransitionEnded(this);
    }
}

public abstract class UIPanelBase : MonoBehaviour
{
    public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

    public bool controlIsEnabled = true;
    /// <summary>When set, a bring-in activates every child too, and the end of a dismiss deactivates them all.</summary>
    public bool deactivateAllOnDismiss;
    readonly EZTransition[] mTransitions = new EZTransition[4];
    TransitionCompleteDelegate mTempDelegates;

    public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
    {
        int lIndex = (int)mode;
        if (mTransitions[lIndex] == null) mTransitions[lIndex] = new EZTransition { mPanel = this };
        return mTransitions[lIndex];
    }

    /// <summary>Activates the panel (and its children, with deactivateAllOnDismiss) and starts its bring-in transition.</summary>
    public void BringIn()
    {
        if (deactivateAllOnDismiss) gameObject.SetActiveRecursively(true);
        else gameObject.SetActive(true);
        Begin(UIPanelManager.SHOW_MODE.BringInForward);
    }

    /// <summary>Starts the dismiss transition; the panel is deactivated at its end.</summary>
    public void Dismiss()
    {
        Begin(UIPanelManager.SHOW_MODE.DismissForward);
    }

    /// <summary>Called once when the running transition ends.</summary>
    public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { mTempDelegates += del; }

    void Begin(UIPanelManager.SHOW_MODE mode)
    {
        foreach (EZTransition lOther in mTransitions) if (lOther != null) lOther.mRunning = false;
        EZTransition lTransition = GetTransition(mode);
        lTransition.mRunning = true;
        lTransition.mStartFrame = Time.frameCount;
    }

    internal void TransitionEnded(EZTransition transition)
    {
        if (transition == GetTransition(UIPanelManager.SHOW_MODE.DismissForward))
        {
            if (deactivateAllOnDismiss) gameObject.SetActiveRecursively(false);
            else gameObject.SetActive(false);
        }
        TransitionCompleteDelegate lDelegates = mTempDelegates;
        mTempDelegates = null;
        if (lDelegates != null) lDelegates(this, transition);
    }

    protected virtual void Update()
    {
        foreach (EZTransition lTransition in mTransitions)
            if (lTransition != null && lTransition.mRunning && lTransition.mStartFrame < Time.frameCount) lTransition.End();
    }
}

public class UIPanel : UIPanelBase
{
}
