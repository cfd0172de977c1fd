/*
 * An empty subclass of UnityEngine.Object with no members.
 */
using UnityEngine;

public class EL_UnityObject : Object
{
}
