/*
 * An empty MonoBehaviour base class with no members.
 */
using UnityEngine;

public abstract class EL_SingletonBase : MonoBehaviour
{
}
