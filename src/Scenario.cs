/*
 * Scenes of a scenario plus a runtime flag marking it as new.
 */
using System;
using UnityEngine;

[Serializable]
public class Scenario
{
	public Scene[] Scenes;
	private bool mIsNew = false;

	public void SetNew(bool iIsNew)
	{
		mIsNew = iIsNew;
	}

	public bool IsNew()
	{
		return mIsNew;
	}
}
