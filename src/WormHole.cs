/*
 * Serializable settings for one wormhole kind.
 */
using UnityEngine;

[System.Serializable]
public class WormHole
{
	public int		ID;
	public double	AvailableSeconds;
	public double	GenerateParSeconds;
	public double	GenerateSpeed;
	public double	TrashSeconds;		// Unused
	public GameObject	Crystal;


	//--------------------------------------------------
	// 出現時間.

	public double CalculateGenerateSpan()
	{
		// Gives the seconds between spawns, e.g. 10 / 2 gives 5.
		return GenerateParSeconds / GenerateSpeed;
	}
	public double GetAvailablePercent(double iRemainingTime)
	{
		// Gives the fraction of the lifetime left, e.g. 30 of 120 gives 0.25.
		return iRemainingTime / AvailableSeconds;
	}
}
