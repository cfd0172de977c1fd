/*
 * Keeps a static ticket count held between 0 and 999. It also answers questions about the
 * characters whose unlock type is SPECIAL: how many there are, how many are still locked, and
 * their IDs in Players.GetPlayers order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gacha
{
	public const int TICKET_COUNT_MAX = 999;

	private static int sTicketCount = 0;

	public Gacha()
	{
	}

	public static void SetTicketCount(int iCount)
	{
		sTicketCount = Mathf.Clamp(iCount, 0, TICKET_COUNT_MAX);
	}

	public static int GetTicketCount()
	{
		return sTicketCount;
	}

	public static void AddTicketCount(int iCount)
	{
		// Adding goes through the clamp, so adding 5 to 998 gives 999 and subtracting past zero
		// gives 0.
		SetTicketCount(GetTicketCount() + iCount);
	}

	public static int GetCharacterCount()
	{
		int result = 0;
		Player[] players = Players.GetPlayers();
		for (int i = 0; i < players.Length; ++i) {
			Player player = players[i];
			if (player.UnlockType == UNLOCK_TYPE.SPECIAL) {
				++result;
			}
		}
		return result;
	}

	public static int GetRestCharacterCount()
	{
		int result = 0;
		Player[] players = Players.GetPlayers();
		for (int i = 0; i < players.Length; ++i) {
			Player player = players[i];
			// This uses the same filter as GetCharacterCount plus the lock check, so the result
			// never exceeds that count.
			if (player.UnlockType == UNLOCK_TYPE.SPECIAL && !player.IsUnLocked) {
				++result;
			}
		}
		return result;
	}

	public static int[] GetCharacterIDs()
	{
		List<int> list = new List<int>();
		Player[] players = Players.GetPlayers();
		for (int i = 0; i < players.Length; ++i) {
			Player player = players[i];
			if (player.UnlockType == UNLOCK_TYPE.SPECIAL) {
				list.Add(player.ID);
			}
		}
		return list.ToArray();
	}
}
