/*
 * Restarts this object's ParticleSystem every time it is enabled, for example when a pooled copy
 * is reactivated.
 */
using UnityEngine;

public class ReplayParticlesOnEnable : MonoBehaviour
{

    private void OnEnable()
    {
        GetComponent<ParticleSystem>().Play();
    }
}
