/*
 * Each physics step, pulls a rigidbody back inside a cylinder around the origin and zeroes its
 * velocity when it is moved, or on every step if ForceVelocityZero is set.
 */
using UnityEngine;


/// <summary>
/// Player, Enemy, etc ... for 'Player and Enemy collider' or 'out of area'.
/// </summary>
public class ZeroVelocity : MonoBehaviour
{
	public bool			ForceVelocityZero;

	private Rigidbody	mRigidbody;

	private void Awake()
	{
		mRigidbody = rigidbody;
	}

	private void FixedUpdate()
	{
		if( mRigidbody == null )
			return;

		bool	doZero = false;
		Vector3	position = mRigidbody.position;
		Vector3	areaCheck = position;
		areaCheck.y = 0.0f;
		// Past radius 8.1 the body is pulled back to radius 8.0, so (9, y, 0) becomes (8, y, 0).
		// Below -1.1 it returns to height 0, and above 10.1 it goes to height 10.
		if( areaCheck.sqrMagnitude > 65.61001f )	// ( 8.1 * 8.1 )
		{
			areaCheck.Normalize();
			areaCheck *= 8.0f;

			position.x = areaCheck.x;
			position.z = areaCheck.z;
			doZero = true;
		}
		if( position.y < -1.1f )
		{
			position.y = 0.0f;
			doZero = true;
		}
		if( position.y > ( 0.0f + 10.0f + 0.1f ) )
		{
			position.y = 0.0f + 10.0f;
			doZero = true;
		}

		if( doZero == true )
		{
			mRigidbody.position = position;
			mRigidbody.velocity = Vector3.zero;
		}

		if( ForceVelocityZero == true )
		{
			mRigidbody.velocity = Vector3.zero;
		}
	}
}
