/*
 * Indexes the imported scenario sets by character ID and forwards play requests to the scene's
 * ScenarioController, which it finds once and then caches. GetScenarios returns null for an
 * unknown ID, and Play and IsScenario return false when no controller exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scenarios : EL_XMLImportSingleton<Scenarios>
{
	private static Dictionary<int, ScenarioSet> sScenarioSets = null;
	private static ScenarioController sController;
	public ScenarioSet[] ScenarioSets;
	
	public static bool IsScenario()
	{
		ScenarioController aController = GetController();
		return aController != null && aController.IsScenario();
	}
	
	public static Scenario[] GetScenarios(int iCharacterID)
	{
		if (sScenarioSets.ContainsKey(iCharacterID) == false) return null;
		return sScenarioSets[iCharacterID].Scenarios;
	}
	
	public static bool Play(Scenario iScenario, bool iIsBack = true)
	{
		ScenarioController aController = GetController();
		if (aController == null) {
			return false;
		}
		return aController.Setup(iScenario, iIsBack); ;
	}
	
	protected override void Initialize()
	{
		sScenarioSets = new Dictionary<int, ScenarioSet>();
		foreach (ScenarioSet aSet in ScenarioSets) {
			// Dictionary.Add throws if two sets share a CharacterID.
			sScenarioSets.Add(aSet.CharacterID, aSet);
		}
	}

	private static ScenarioController GetController()
	{
		if (sController == null) {
			// The search runs only while the cache is null; because of Unity's null comparison, a
			// destroyed controller also counts as null, so the search runs again.
			sController = (ScenarioController)FindObjectOfType(typeof(ScenarioController));
		}
		return sController;
	}
}
