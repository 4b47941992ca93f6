/*
 * Destroys this object at start when a flag is set and the current game mode doesn't match it;
 * normal is removed in ambush mode.
 */
using UnityEngine;

public class EnableIfGameMode : MonoBehaviour
{
	public bool zombie;

	public bool ambush;

	public bool normal;

	private void Start()
	{
		if ((zombie && !GameManagerScript.IsZombieMode) || (ambush && !GameManagerScript.IsAmbush) || (normal && GameManagerScript.IsAmbush))
		{
			Destroy(gameObject);
		}
	}
}
