/*
 * Holds an inspector-set list of locator transforms on an object that requires a
 * UIListItemContainer.
 */
using UnityEngine;

[RequireComponent (typeof (UIListItemContainer))]

public class UI_Container_Monster : MonoBehaviour {
	public Transform[] UILocators;
}
