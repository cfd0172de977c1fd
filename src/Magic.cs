using UnityEngine;
using System;
using System.Xml.Serialization;

/// <summary> 技情報 </summary>
[Serializable]
public class Magic {

    /// <summary> 技ＩＤ </summary>
    public int           ID;
    /// <summary> 技属性 </summary>
    public ELEMENT_TYPE  Element;
    /// <summary> 技属性ランク </summary>
    public ELEMENT_RANK  ElementRank;
    /// <summary> 攻撃時の軌道 </summary>
    public AttackType    AttackType;
    /// <summary> 射程  </summary>
    public float Range;
    /// <summary>
    /// 攻撃力
    /// </summary>
    public float Weight;

    /// <summary> リロード時間 </summary>
    public float ReloadSeconds;

    /// <summary> 新規フラグ</summary>
    private bool mIsNew = true;

    /// <summary> 技を解禁しているかどうかを取得する </summary>
    public bool IsUnlocked()
    {
        // Every technique counts as unlocked.
        return true;
    }

    /// <summary> 新規フラグをセットする </summary>
    public void SetNew( bool iIsNew ) { mIsNew = iIsNew; }

    /// <summary> 新規フラグを取得する </summary>
    public bool IsNew(){ return mIsNew; }
}
