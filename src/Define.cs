/*
 * Shared enums for unlock kind, element, element rank, enemy rarity, attack kind, and player and
 * enemy states.
 */
using UnityEngine;

[System.Serializable]
public enum UNLOCK_TYPE{
	NOMAL,
	SPECIAL
}

[System.Serializable]
public enum ELEMENT_TYPE
{
	FIRE,
	WATER,
	WIND,
	EARTH,
	THUNDER
}
[System.Serializable]
public enum ELEMENT_RANK
{
	/// <summary>
	/// Numbering starts at 1, so RANK4 is 4, SPECIAL is 5 and TEAM is 6.
	/// </summary>
	RANK1 = 1,
	RANK2,
	RANK3,
	RANK4,
	SPECIAL,
	TEAM
}
[System.Serializable]
public enum ENEMY_TYPE
{
	NOMAL,
	RARE,
	SUPERRARE,
}
public enum AttackType
{
	RANGE
}
public enum PlayerState
{
	NONE,
	IDLE,
	ACTIVATE,
	ATTACK
}
public enum EnemyState
{
	NONE,
	APPEAR,
	IDLE,
	WALK,
	HIT_KNOCK_UP,
	HIT_NUMBNESS,
	HIT_BLOW_UP,
	HIT_BURNING,
	DEAD,
	VIEWER
}
