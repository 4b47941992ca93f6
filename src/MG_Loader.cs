/*
 * Toggles the isFiring bool on this object's Animator: GunIsFiring sets it true and CeaseFire sets
 * it false.
 */
using UnityEngine;

public class MG_Loader : MonoBehaviour {

	Animator myAnim;

	void Awake(){
		
		myAnim =  GetComponent<Animator> ();
	}

	public void GunIsFiring(){

		myAnim.SetBool ("isFiring", true);

	}

	public void CeaseFire(){
		myAnim.SetBool ("isFiring", false);
	}

}
