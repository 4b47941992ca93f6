/*
 * Destroys, at startup, each child object that is inactive in the hierarchy.
 */
using UnityEngine;

public class DestroyInactiveChildren : MonoBehaviour
{
	private void Awake()
	{
		foreach (Transform item in transform)
		{
			if (!item.gameObject.activeInHierarchy)
			{
				Destroy(item.gameObject);
			}
		}
	}
}
