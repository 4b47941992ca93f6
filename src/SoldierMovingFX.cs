/*
 * Plays a random footstep clip from the root's AudioSource whenever this part's added trigger
 * touches layer 0 or 9, plus a foley clip about one time in five; the surface type is fixed once
 * per instance in Start.
 */
using UnityEngine;

public class SoldierMovingFX : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and fetched from GameManagerScript only once.
    /// </summary>
    private static SoundDistributor _soundDistributor;
    private AudioSource _audioSource;
    private float radius;
    private int soundIndex;

    private void Start()
    {
        // Values 0, 1 and 2 pick gravel, metal and wood, while 3 to 6 all pick normal steps, so
        // normal steps are chosen 4 times in 7.
        soundIndex = Random.Range(0, 7);
        _audioSource = transform.root.gameObject.GetComponent<AudioSource>();

        SphereCollider soundCollider = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
        soundCollider.isTrigger = true;
        // Objects whose name contains Ball get an 8-unit trigger; every other part gets 0.12.
        soundCollider.radius = name.Contains("Ball") ? 8f : 0.12f;

        if (!_soundDistributor)
            _soundDistributor = GameManagerScript.GetSoundDistributor();
    }

    private void OnTriggerEnter(Collider other)
    {
        if ((other.gameObject.layer != 9 && other.gameObject.layer != 0) || !_audioSource) return;
        var sound = soundIndex switch
        {
            0 => _soundDistributor.GetWalkGravel(),
            1 => _soundDistributor.GetWalkMetal(),
            2 => _soundDistributor.GetWalkWood(),
            _ => _soundDistributor.GetWalkNormal()
        };
        _audioSource.PlayOneShot(sound, 0.6f);

        // Returns when the roll exceeds 0.2, so foley follows about 20% of steps.
        if (0.2 < Random.Range(0f, 1f))
            return;

        _audioSource.PlayOneShot(_soundDistributor.GetFoley(), 0.65f);
    }
}
