/*
 * In Start, gives the first light a random pitch from 22 to 80° and a random yaw, and the second
 * light a pitch in the same range and a yaw 110 to 260° past the first. It then removes this
 * component.
 */
using UnityEngine;

public class RandomLightDirection : MonoBehaviour
{
    public Transform[] lights;

    private void Start()
    {
        lights[0].transform.localEulerAngles = new Vector3(Random.Range(22f, 80f), Random.Range(0f, 360f), 0f);
        lights[1].transform.localEulerAngles = new Vector3(Random.Range(22f, 80f), Random.Range(110f, 260f) + lights[0].transform.localEulerAngles.y, 0f);
        Destroy(this);
    }
}
