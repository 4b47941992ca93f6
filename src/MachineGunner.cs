using UnityEngine;

/// <summary>
/// The MG42's gunner. The Animator controller must define the "charge" trigger.
/// </summary>
public class MachineGunner : MonoBehaviour {

	Animator myAnim;

	void Awake(){

		myAnim = GetComponent<Animator> ();

	}

	public void ChargeGun(){

		myAnim.SetTrigger ("charge");
	}

}
