/*
 * Groups the scenarios of one character ID, as looked up by Scenarios.GetScenarios.
 */
using UnityEngine;

[System.Serializable]
public class ScenarioSet
{
	public int CharacterID;
	public Scenario[] Scenarios;
}
