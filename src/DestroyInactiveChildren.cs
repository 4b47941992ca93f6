using UnityEngine;

public class DestroyInactiveChildren : MonoBehaviour
{
	/// <summary>
	/// Inactive children are destroyed on Awake.
	/// </summary>
	private void Awake()
	{
		foreach (Transform item in base.transform)
		{
			if (!item.gameObject.activeInHierarchy)
			{
				Object.Destroy(item.gameObject);
			}
		}
	}
}
