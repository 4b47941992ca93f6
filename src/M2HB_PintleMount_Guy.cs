/*
 * Drives the Animator on this object, holding walk and fire as bool states until they are switched
 * off.
 */
using UnityEngine;

public class M2HB_PintleMount_Guy : MonoBehaviour {

	Animator myAnim;

	void Awake(){

		myAnim =  GetComponent<Animator> ();

	}

	public void Walk(){

		
		myAnim.SetBool ("walk", true);
	}

	public void StopWalking(){
	

		myAnim.SetBool ("walk", false);
	}

	public void Fire(){

		myAnim.SetBool ("fire", true);
	}

	public void CeaseFire(){

		myAnim.SetBool ("fire", false);
	}

	/// <summary>
	/// This is a trigger, so it plays once and needs no reset.
	/// </summary>
	public void Charge(){

		myAnim.SetTrigger ("charge");
	}

}
