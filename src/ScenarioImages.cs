/*
 * Holds a name-keyed table of composite pictures, each naming a base picture and the rect where
 * its own piece is pasted; ScenarioImage uses GetParam to tell composites apart from plain
 * pictures.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenarioImages : EL_Singleton<ScenarioImages>
{
	/// <summary>
	/// Static and filled by Initialize; GetParam returns null for an absent name, and
	/// Dictionary.Add throws on a duplicate Name.
	/// </summary>
	private static Dictionary<string, ImageParam> sImageParams = null;
	public ImageParam[] ImageParams;
	
	public static ImageParam GetParam(string iImageName)
	{
		if (sImageParams.ContainsKey(iImageName)) {
			return sImageParams[iImageName];
		}
		return null;
	}
	
	protected override void Initialize()
	{
		sImageParams = new Dictionary<string, ImageParam>();
		foreach (ImageParam aParam in ImageParams) {
			sImageParams.Add(aParam.Name, aParam);
		}
	}

	[System.Serializable]
	public class ImageParam
	{
		public string Name;
		public string BaseName;
		public Rect CutRect;
	}
}
