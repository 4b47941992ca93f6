/*
 * Plays a flesh or non-flesh hit sound and the particle burst each time the object is enabled, so
 * a reused instance plays them again.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class BloodSprayScript : MonoBehaviour
{
    public bool isFlesh = true;
    /// <summary>
    /// Static, so every instance's Awake overwrites it with whatever GetSoundDistributor returns.
    /// </summary>
    private static SoundDistributor _soundDistributor;

    private void Awake()
    {
        _soundDistributor = GameManagerScript.GetSoundDistributor();
    }

    private void OnEnable()
    {
        GetComponent<AudioSource>().PlayOneShot(isFlesh ? _soundDistributor.GetFleshHit() : _soundDistributor.GetNonFleshHit());
        GetComponent<ParticleSystem>().Play();
    }
}
