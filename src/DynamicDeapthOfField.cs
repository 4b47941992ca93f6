using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class DynamicDeapthOfField : MonoBehaviour
{
    public LayerMask layerMask;

    private float maxDistance = 100f;

    private float hitDistance;

    public DepthOfField _depthOfField;

    private void Start()
    {
        GameManagerScript.GetPostProcessVolume().profile.TryGetSettings<DepthOfField>(out _depthOfField);
        Timing.RunCoroutine(DynamicDepthOfField().CancelWith(gameObject), Segment.LateUpdate);
    }

    private IEnumerator<float> DynamicDepthOfField()
    {
        while (true)
        {
            RaycastHit hitInfo;
            // On a hit, the focus target becomes the hit distance. On a miss, it grows by 26.5%
            // per frame, from at least 1, until it reaches 100; for example, 80 becomes 101.2 and
            // then stays there.
            if (Physics.Raycast(transform.position, transform.forward, out hitInfo, maxDistance, layerMask))
            {
                hitDistance = Vector3.Distance(transform.position, hitInfo.point);
            }
            else if (hitDistance < maxDistance)
            {
                hitDistance = Mathf.Max(hitDistance, 1f) * 1.265f;
            }

            // With a factor of 100 * deltaTime, the focus snaps to the target at any frame time of
            // 0.01 seconds or more.
            _depthOfField.focusDistance.value = Mathf.Lerp(_depthOfField.focusDistance.value, hitDistance, 100f * Time.deltaTime);
            yield return 0f;
        }
    }
}
