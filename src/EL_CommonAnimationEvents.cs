/*
 * Lets an animation event named Destroy remove this component's whole GameObject.
 */
using UnityEngine;

public class EL_CommonAnimationEvents : MonoBehaviour
{
  private void Destroy()
  {
    Destroy( gameObject );
  }
}
