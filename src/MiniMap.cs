/*
 * Keeps this object 25 units above the main camera's starting height and eases it horizontally
 * after the camera in LateUpdate. It snaps into place at once if a camera exists, otherwise it
 * waits for one, and it is tied to this object.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;



public class MiniMap : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        Timing.RunCoroutine(FollowMainCam().CancelWith(gameObject), Segment.LateUpdate);
        if(Camera.main != null)
        {
            Vector3 camPos = Camera.main.transform.position;
            transform.position = new Vector3(camPos.x, camPos.y + 25.0f, camPos.z);
        }
    }
	
	IEnumerator<float> FollowMainCam()
    {
		while (Camera.main == null)
			yield return Timing.WaitForOneFrame;

        Vector3 camPos = Camera.main.transform.position;
        transform.position = new Vector3(camPos.x, camPos.y + 25.0f, camPos.z);

		while(true)
        {
			if(Camera.main != null)
            {
                Vector3 position = Camera.main.transform.position;
                // Keeps its own height so only x and z follow the camera.
                Vector3 pos = new Vector3(position.x, transform.position.y, position.z);
                // Speed grows with squared distance: 2 units away gives 5 units per second, 0.5
                // away about 0.31.
                float speed = 1.25f * (pos - transform.position).sqrMagnitude;
                transform.position = Vector3.MoveTowards(transform.position, pos, Time.deltaTime * speed);
            }
			yield return Timing.WaitForOneFrame;
        }
    }
}
