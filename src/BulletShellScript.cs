/*
 * Gives a shell a small random push each time it is enabled and plays the shell sound on its first
 * trigger contact after that.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Rigidbody))]
public class BulletShellScript : MonoBehaviour
{
    
    private Rigidbody _rb;
    private bool _canPlaySound;
    
    private void Awake()
    {
        _rb = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        _canPlaySound = true;
        // Velocity is cleared first so a reused shell does not keep its old motion.
        // insideUnitSphere has a length of at most 1, so the force stays below 0.425.
        _rb.velocity = Vector3.zero;
        _rb.AddRelativeForce(Random.insideUnitSphere * Random.Range(0.1f, 0.425f));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_canPlaySound)
        {
            _canPlaySound = false;
            GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetShell(), 0.9f);
        }
    }
}
