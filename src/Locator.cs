using UnityEngine;

/// <summary> パーティの配置位置を示すロケータ </summary>
[System.Serializable]
public class Locator : MonoBehaviour {

    /// <summary> 配置位置ID </summary>
    public PlayerParty.PositionID ID;
}
