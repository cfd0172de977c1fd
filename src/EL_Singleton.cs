/*
 * Keeps the first instance of T to wake. Later copies destroy their GameObject, and the kept
 * instance survives scene loads. Initialize runs before sInstance is set, so GetInstance returns
 * null inside it.
 */
using UnityEngine;

public abstract class EL_Singleton<T> : MonoBehaviour where T : EL_Singleton<T>
{
    private static T sInstance = null;
    
    public static T GetInstance()
    {
        return sInstance;
    }
    
    private void Awake()
    {
		if (sInstance != null && sInstance != (T)this)
		{
			Destroy(gameObject);
			return;
		}
	
        Initialize();

		DontDestroyOnLoad(gameObject);

        sInstance = (T)this;
	}

    protected abstract void Initialize();
}
