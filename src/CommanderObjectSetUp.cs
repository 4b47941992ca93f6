/*
 * Gives an obstacle a random rotation and size when it is created: a full random rotation if
 * randomRotation is set, otherwise a random yaw that keeps its tilt. The scale is applied to all
 * axes, or to z alone when onlyZAxis is set.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CommanderObjectSetUp : MonoBehaviour
{
	public float minScale;

	public float maxScale;

	public bool onlyZAxis;

	public bool randomRotation;

	private void Awake()
	{
		if (!randomRotation)
		{
			Vector3 eulerAngles = transform.eulerAngles;
			transform.eulerAngles = new Vector3(eulerAngles.x, Random.Range(0, 360), eulerAngles.z);
		}
		else
		{
			transform.rotation = Random.rotation;
		}
		float scale = Random.Range(minScale, maxScale);
		if (!onlyZAxis)
		{
			transform.localScale = new Vector3(scale, scale, scale);
		}
		else
		{
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, scale);
		}
	}
}
