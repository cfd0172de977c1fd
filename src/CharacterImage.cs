/*
 * Loads a character PNG from the app's packaged assets with WWW and shows it on this object's
 * renderer. Load starts the request and enables the component. Update polls each frame, copies the
 * finished image into a reused 640x960 texture, shows the renderer and then disables itself.
 * Unload hides the renderer and destroys the texture.
 */
using System;
using UnityEngine;

public class CharacterImage :  MonoBehaviour
{
    private   const int    TEXTURE_WIDTH  = 640;
    private   const int    TEXTURE_HEIGHT = 960;


    private Renderer    mRenderer = null;
    private Texture2D   mTexture  = null;
    private WWW         mWWW      = null;



    public bool IsLoading()
    {
        // True while a request is pending; Update clears it once the image has been copied.
        return (mWWW == null) ? false : true;
    }
    public void Load(int iCharacterID, bool iIsTransform)
    {
        // Example: ID 34 with iIsTransform false gives Character_009_A.png.
        int     aCharacterID = ConvertCharacterID(iCharacterID);
        string  aURL         = null;

        aURL = "jar:file://" + Application.dataPath + "!/assets/";
        aURL += String.Format("Character_{0:000}", aCharacterID);
        aURL += (!iIsTransform) ? "_A" : "_B";
        aURL += ".png";
        // A pending earlier request is dropped so only the latest load reaches the texture.
        if (mWWW != null)
        {
            mWWW.Dispose();
            mWWW = null;
        }
        mWWW    = new WWW(aURL);
        // Re-enables Update, which switches itself off again when no request remains.
        enabled = true;
    }
    public void Unload()
    {
        mRenderer.enabled               = false;
        mRenderer.material.mainTexture  = null;
        Destroy(mTexture);
        mTexture                        = null;
        if (mWWW != null)
        {
            mWWW.Dispose();
            mWWW = null;
        }
    }



    private void Awake()
    {
        mRenderer                       = renderer;
        mTexture                        = null;
        mWWW                            = null;

        mRenderer.enabled               = false;
        mRenderer.material.mainTexture  = null;
    }
    private void Update()
    {
        if (mWWW == null)
        {
            enabled = false;
            return;
        }
        if (mWWW.isDone == false)
        {
            return;
        }
        // The texture is created once and reused by later loads until Unload destroys it.
        if (mTexture == null)
        {
            mTexture            = new Texture2D(TEXTURE_WIDTH, TEXTURE_HEIGHT, TextureFormat.ARGB32, false);
            mTexture.filterMode = FilterMode.Bilinear;
            mTexture.wrapMode   = TextureWrapMode.Clamp;

            mRenderer.material.mainTexture  = mTexture;
        }

        mWWW.LoadImageIntoTexture(mTexture);
        mWWW.Dispose();
        mWWW = null;

        mRenderer.enabled = true;
    }



    /// <summary>
    /// Listed IDs map to other image numbers, such as 906 to 901; any other ID passes through
    /// unchanged.
    /// </summary>
    private static int ConvertCharacterID(int iCharacterID)
    {
        int aCharacterID;
        switch (iCharacterID)
        {
        case    31:     aCharacterID =   1;     break;
        case    32:     aCharacterID =   2;     break;
        case    33:     aCharacterID =   3;     break;
        case    34:     aCharacterID =   9;     break;
        case    35:     aCharacterID =  19;     break;
        case   906:     aCharacterID = 901;     break;
        case   907:     aCharacterID = 902;     break;
        default:        aCharacterID =   iCharacterID;      break;
        }
        return  aCharacterID;
    }
}
