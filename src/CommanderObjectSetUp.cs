using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CommanderObjectSetUp : MonoBehaviour
{
	public float minScale;

	public float maxScale;

	public bool onlyZAxis;

	public bool randomRotation;

	/// <summary>
	/// Without randomRotation, only the yaw is randomised so the prop keeps its tilt. The scale is
	/// then applied either uniformly or to z only.
	/// </summary>
	private void Awake()
	{
		float num;
		if (!randomRotation)
		{
			Vector3 eulerAngles = base.transform.eulerAngles;
			eulerAngles = new Vector3(eulerAngles.x, UnityEngine.Random.Range(0, 360), eulerAngles.z);
			base.transform.eulerAngles = eulerAngles;
		}
		else
		{
			base.transform.rotation = UnityEngine.Random.rotation;
		}
		num = UnityEngine.Random.Range(minScale, maxScale);
		if (!onlyZAxis)
		{
			base.transform.localScale = new Vector3(num, num, num);
		}
		else
		{
			base.transform.localScale = new Vector3(base.transform.localScale.x, base.transform.localScale.y, num);
		}
	}
}
