/*
 * Pairs a name with a text, as held in a Scene's TextSets.
 */
using UnityEngine;

[System.Serializable]
public class TextSet
{
	public string Name;
	public string Text;
}
