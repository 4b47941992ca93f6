/*
 * Returns its object to the owning pool stack whenever it is disabled. It can also disable the
 * object after a delay, optionally shrinking it away first, using an MEC coroutine tied to the
 * object.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class PoolingInstance : MonoBehaviour
{
    public Stack<GameObject> stack;

    void OnDisable()
    {
        stack.Push(gameObject);
    }

    private IEnumerator<float> WaitAndDisable(float time, bool shrink, float shrinkMult)
    {
        yield return Timing.WaitForSeconds(time);
        if (shrink)
        {
            Vector3 originalSize = transform.localScale;
            // With shrinkMult 1.02 the scale falls by about 2% per frame, so a scale of 1 takes
            // about 332 frames to reach 0.001.
            while (transform.localScale.x > 0.001f)
            {
                transform.localScale *= 0.999f / shrinkMult;
                yield return Timing.WaitForOneFrame;
            }
            // The scale is restored before disabling, so a reused copy appears at full size.
            transform.localScale = originalSize;
        }
        gameObject.SetActive(false);
    }

    public void StartWaitAndDisable(float time = 4f, bool shrink = false, float shrinkMult = 1f)
    {
        Timing.RunCoroutine(WaitAndDisable(time, shrink, shrinkMult).CancelWith(gameObject));
    }
}
