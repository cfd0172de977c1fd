/*
 * Holds one process-wide point total, clamped to 0..MAX; Add returns how much actually changed,
 * e.g. 9999990 + 20 returns 9.
 */
using UnityEngine;

public class PunitivePoint
{
	public const int MAX = 9999999;
	
	//[cSub]保有している懲罰ポイントを保持
    private static int sPoint = 0;

    public static void Set(int iPoint)
    {
        sPoint = Mathf.Clamp(iPoint, 0, MAX);
    }
    
    public static int Get()
    {
        return sPoint;
    }

    public static int Add(int iPoint)
    {
        int aOld = Get();
        Set(aOld + iPoint);

        return Get() - aOld;
    }
}
