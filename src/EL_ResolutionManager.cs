/*
 * Returns the screen's aspect ratio divided by the 480x800 design ratio. For example, 720x1280
 * gives 0.5625 / 0.6 = 0.9375.
 */
using UnityEngine;

public class EL_ResolutionManager
{
	public const float BASE_SCREEN_WIDTH  = 480.0f;
	public const float BASE_SCREEN_HEIGHT = 800.0f;
	public const float BASE_ASPECT_RATIO  = BASE_SCREEN_WIDTH / BASE_SCREEN_HEIGHT;

	public static float GetWidthRate()
	{
		return (float)Screen.width / Screen.height / BASE_ASPECT_RATIO;
	}
}
