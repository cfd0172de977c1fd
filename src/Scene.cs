/*
 * Describes one scenario scene: the background picture name, the switch mode and panel color, the
 * switch duration in seconds, and its texts.
 */
using UnityEngine;

[System.Serializable]
public class Scene
{
	public enum SwitchColor
	{
		WHITE = 0,
		BLACK,
		NONE,
	};
	public enum SwitchType
	{
		FADE = 0,
		OVER,
	};
	public string ImageName;
	public SwitchType Type;
	public SwitchColor Color;
	public float Seconds;
	public TextSet[] TextSets;
}
