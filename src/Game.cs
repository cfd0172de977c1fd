/*
 * Shared game-wide helpers: a layer enum whose values are layer indices, a builder that turns
 * layers into a bit mask, a non-negative special burial counter and an all-free flag, all kept in
 * static fields.
 */
using UnityEngine;

public class Game
{
	public enum Layer
	{
		DEFAULT        = 0,
		TRANSPARENT_FX = 1,
		IGNORE_RAYCAST = 2,
		WATER          = 4,
		ENEMY          = 8,
		PLAYER         = 9,
		MAP            = 10,
		ATTACK         = 11,
		UI             = 12,
		WALL           = 13,
		GROUND         = 14,
		PC_LOCATOR     = 15,
		ENEMY_DEAD = 16,
	}

	private static int sSpecialBurialCount = 0;

	private static bool sIsAllFree;

	public Game()
	{
	}

	public static LayerMask CreateLayerMask(params Layer[] iLayers)
	{
		int result = 0;
		for (int i = 0; i < iLayers.Length; ++i) {
			// The & 31 keeps the shift within an int's 32 bits; for example, ENEMY and PLAYER give
			// 256 | 512 = 768.
			result = result | (1 << (int)(iLayers[i] & (Layer)31));
		}
		return result;
	}

	public static int GetSupplementLevel()
	{
		int result = 0;
		return result / 3;
	}

	public static void SetSpecialBurialCount(int iCount)
	{
		sSpecialBurialCount = Mathf.Max(iCount, 0);
	}

	public static int GetSpecialBurialCount()
	{
		return sSpecialBurialCount;
	}

	public static void AddSpecialBurialCount(int iCount)
	{
		SetSpecialBurialCount(sSpecialBurialCount + iCount);
	}

	public static void SetAllFree(bool iIsAllFree)
	{
		sIsAllFree = iIsAllFree;
	}

	public static bool IsAllFree()
	{
		return sIsAllFree;
	}
}
