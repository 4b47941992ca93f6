using UnityEngine;

//add this script to a object with a character controller and it will push obstacles in the way

public class pushbodies : MonoBehaviour {
	public float pushPower = 2.0f;
	/// <summary>
	/// Velocity is overwritten rather than added, so each hit replaces the body's motion with the
	/// horizontal move direction times pushPower.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		Rigidbody body = hit.collider.attachedRigidbody;
		
		// no rigidbody
		if (body == null || body.isKinematic)
			return;
		
		// We dont want to push objects below us
		if (hit.moveDirection.y < -0.3f)
			return;
		
		// Calculate push direction from move direction,
		// we only push objects to the sides never up and down
		Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
		
		// Apply the push
		body.velocity = pushDir * pushPower;
	}
}
