/*
 * Empty component: its Start and Update do nothing.
 */
using UnityEngine;

public class UseCrystal : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
