/*
 * Shows the Emotion object for one party position when the party is flagged special, or when the
 * player there shares a nonzero SuperRareID with another party member, and otherwise hides it.
 * Each change checks active first, so an object already in the wanted state is left alone.
 */
using UnityEngine;

public class SpecialEmotion : MonoBehaviour
{
	public PlayerParty.PositionID PartyPosition;
	public GameObject Emotion;

	private void UpdateState()
	{
		if (PlayerParty.IsSpecialParty) {
			if (Emotion.active == false) {
				Emotion.SetActiveRecursively(true);
			}
			return;
		}
		int anID = PlayerParty.GetPlayerID(PartyPosition);
		// 空いていたら何も演出しない
		if (anID <= 0) {
			if (Emotion.active) {
				Emotion.SetActiveRecursively(false);
			}
			return;
		}
		// レア度確認用
		Player aPlayer = PlayerParty.PartyPlayers[PartyPosition];
		int aRareID = aPlayer.SuperRareID;
		// レア充確認
		foreach (PlayerParty.PositionID aPosition in PlayerParty.PartyPositions) {
			// 自身は飛ばす
			if (aPosition == PartyPosition) {
				continue;
			}
			Player aTargetPlayer = PlayerParty.PartyPlayers[aPosition];
			if (aTargetPlayer == null) {
				continue;
			}
			// レア充だったら
			if (aRareID != 0 &&
				aRareID == aTargetPlayer.SuperRareID) {
				if (Emotion.active == false) {
					Emotion.SetActiveRecursively(true);
				}
				return;
			}
		}
		// 非レア充なら
		if (Emotion.active) {
			Emotion.SetActiveRecursively(false);
		}
		return;
	}
}
