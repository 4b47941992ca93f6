using UnityEngine;

/// <summary>
/// The MG42's belt; gunBarrel is the transform the gun turns and fires along.
/// </summary>
public class AmmoBelt : MonoBehaviour {

	public Transform gunBarrel;

}
