/*
 * Moves a window through closed, opening, open and closing states, driven by clips on the
 * Animation component. Awake finds the clips by the name suffixes None, Open, Idle and Close. Open
 * and Close start a clip and send OnOpen or OnClose to the resume object. Update waits for the
 * clip to stop, then plays Idle or None, sends OnOpened or OnClosed, and calls FinishOpen or
 * FinishClose for subclasses. Passing false for iIsAnimation jumps the clip to its end and calls
 * Update at once.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class EL_Window : MonoBehaviour
{
    public const string ANIMATION_SUFFIX_NONE  = "None";
    public const string ANIMATION_SUFFIX_OPEN  = "Open";
    public const string ANIMATION_SUFFIX_IDLE  = "Idle";
    public const string ANIMATION_SUFFIX_CLOSE = "Close";

    /// <summary>
    /// Sent to the resume object with the window itself as the parameter. A receiver that lacks the
    /// method is ignored.
    /// </summary>
    private const string MESSAGE_ON_OPEN         = "OnOpen";
    private const string MESSAGE_ON_OPEN_FINISH  = "OnOpened";
    private const string MESSAGE_ON_CLOSE        = "OnClose";
    private const string MESSAGE_ON_CLOSE_FINISH = "OnClosed";
    
    private Animation mAnimation;
    private string    mAnimationName_None;
    private string    mAnimationName_Open;
    private string    mAnimationName_Idle;
    private string    mAnimationName_Close;
    /// <summary>
    /// Receiver of the callback messages. It is cleared once a close has finished.
    /// </summary>
    private GameObject mResumeObject;
    private bool mIsOpen;
    private bool mIsOpening;
    private bool mIsClosing;
    
    public void SetAnimation_None(string iName)
    {
        mAnimationName_None = iName;
    }
    
    public void SetAnimation_Open(string iName)
    {
        mAnimationName_Open = iName;
    }
    
    public void SetAnimation_Idle(string iName)
    {
        mAnimationName_Idle = iName;
    }
    
    public void SetAnimation_Close(string iName)
    {
        mAnimationName_Close = iName;
    }

    public bool IsOpen()
    {
        return mIsOpen;
    }

    public bool IsOpening()
    {
        return mIsOpening;
    }

    public bool IsClosing()
    {
        return mIsClosing;
    }

    /// <summary>
    /// Ignored while already open. mIsOpen stays true through opening and closing, so calls made
    /// during those phases are ignored too.
    /// </summary>
    public virtual void Open(GameObject iResumeObject, bool iIsAnimation)
    {
        if (mIsOpen)
            return;

        mResumeObject = iResumeObject;
        mIsOpen = true;
        mIsOpening = true;

        PlayAnimation(mAnimationName_Open);
        if (!iIsAnimation)
        {
            // Moves the Open clip to its end, so the opening completes without showing the
            // animation.
            foreach (AnimationState lState in mAnimation) {
                if (lState.name == mAnimationName_Open) {
                    lState.time = lState.length;
                }
            }
        }

        CallbackMessage(MESSAGE_ON_OPEN);
        
        if (!iIsAnimation)
            Update();
    }
    
    /// <summary>
    /// Sets the message receiver before closing. The receiver is replaced even when the window
    /// cannot close right now.
    /// </summary>
    public void Close(GameObject iResumeObject, bool iIsAnimation)
    {
        mResumeObject = iResumeObject;
        Close(iIsAnimation);
    }
    
    /// <summary>
    /// Only a fully open window can close. A call made while closed, opening or already closing is
    /// ignored.
    /// </summary>
    public virtual void Close(bool iIsAnimation)
    {
        if (!IsControl())
            return;
		
		mIsClosing = true;
		
		PlayAnimation(mAnimationName_Close);
        if (!iIsAnimation)
        {
            foreach (AnimationState lState in mAnimation) {
                if (lState.name == mAnimationName_Close) {
                    lState.time = lState.length;
                }
            }
        }

		CallbackMessage(MESSAGE_ON_CLOSE);

        if (!iIsAnimation)
            Update();
	}
	
	/// <summary>
	/// True only between the end of opening and the start of closing.
	/// </summary>
	public virtual bool IsControl()
	{
		return mIsOpen && !mIsOpening && !mIsClosing;
	}
	
	protected virtual void FinishOpen()
	{
	}
	
	protected virtual void FinishClose()
	{
	}
	
	protected virtual void Awake()
	{
        mAnimation =            GetComponent<Animation>();
        mAnimationName_None =   null;
        mAnimationName_Open =   null;
        mAnimationName_Idle =   null;
        mAnimationName_Close =  null;
        mResumeObject = null;

        mIsOpen = false;
        mIsOpening = false;
        mIsClosing = false;

        // A clip whose name ends with a suffix fills that slot, for example DialogOpen fills the
        // Open slot. When several clips match, the last one enumerated wins.
        foreach (AnimationState lState in mAnimation)
        {
            CheckAnimationName(ref mAnimationName_None, lState, ANIMATION_SUFFIX_NONE );
            CheckAnimationName(ref mAnimationName_Open, lState, ANIMATION_SUFFIX_OPEN );
            CheckAnimationName(ref mAnimationName_Idle, lState, ANIMATION_SUFFIX_IDLE );
            CheckAnimationName(ref mAnimationName_Close,lState, ANIMATION_SUFFIX_CLOSE);
        }
    }
    
    /// <summary>
    /// A window that has not been opened by Start shows its None clip.
    /// </summary>
    protected virtual void Start()
    {
		if (!mIsOpen)
		{
            PlayAnimation(mAnimationName_None);
		}
	}
	
	protected virtual void Update()
	{
		if (!mIsOpen)
			return;
		
		// Opening ends once the Open clip is no longer playing, and the Idle clip then starts.
		if (mIsOpening && !mAnimation.IsPlaying(mAnimationName_Open))
		{
			mIsOpening = false;
            
            PlayAnimation(mAnimationName_Idle);
            CallbackMessage(MESSAGE_ON_OPEN_FINISH);
            FinishOpen();
        }
		
		// The closing check runs after the opening check in the same call. Only closing clears
		// mIsOpen and the resume object. The resume object is cleared after the last callbacks, so
		// those callbacks still reach it.
		if (mIsClosing && !mAnimation.IsPlaying(mAnimationName_Close))
		{
			mIsClosing = false;
			mIsOpen = false;
			
            PlayAnimation(mAnimationName_None);
            CallbackMessage(MESSAGE_ON_CLOSE_FINISH);
			FinishClose();
            mResumeObject = null;
        }
    }

    protected void CallbackMessage(string iFunction)
    {
        CallbackMessage(iFunction, this);
    }

    protected void CallbackMessage(string iFunction, object iParameter)
    {
        if (mResumeObject == null)
            return;
        
        mResumeObject.SendMessage(iFunction, iParameter, SendMessageOptions.DontRequireReceiver);
    }
    
    private void PlayAnimation(string iName)
    {
        if (iName != null)
        {
            mAnimation.Play(iName);
        }
    }
    
    /// <summary>
    /// Sets oName only when the name ends with exactly the suffix, compared case-sensitively. A
    /// name shorter than the suffix is skipped before Substring, which would throw on a negative
    /// start.
    /// </summary>
    private void CheckAnimationName(ref string oName, AnimationState iTarget, string iSuffix)
    {
        string lName = iTarget.name;
        if (lName.Length < iSuffix.Length)
            return;
        if (lName.Substring(lName.Length - iSuffix.Length) != iSuffix)
            return;
        oName = iTarget.name;
    }
}
