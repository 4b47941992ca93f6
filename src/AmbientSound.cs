/*
 * Plays ambient audio on this object's AudioSource through two MEC coroutines tied to the
 * GameObject by CancelWith. One keeps a background clip running, and the other fires random
 * one-shot clips at random intervals.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class AmbientSound : MonoBehaviour
{
    public AudioClip[] clipsBackground;
    public AudioClip[] clipsOneShot;

    public float maxWaitTime = 14f;

    void OnEnable()
    {
        // A single background clip is set to loop, so _Update never sees the source stop and never
        // swaps it.
        if(clipsBackground.Length == 1)
        {
            this.GetComponent<AudioSource>().clip = clipsBackground[0];
            this.GetComponent<AudioSource>().Play();
            this.GetComponent<AudioSource>().loop = true;
        }
        Timing.RunCoroutine(_WaitAndPlaySound().CancelWith(this.gameObject));
        Timing.RunCoroutine(_Update().CancelWith(this.gameObject));
    }

    IEnumerator<float> _Update()
    {
        for(;;)
        {
            // With several clips, a new random background clip is chosen each frame the source is
            // found silent.
            if(!this.GetComponent<AudioSource>().isPlaying && clipsBackground.Length > 0)
            {
                this.GetComponent<AudioSource>().clip = clipsBackground[Random.Range(0, clipsBackground.Length)];
                this.GetComponent<AudioSource>().Play();
            }
            yield return Timing.WaitForOneFrame;
        }
    }

    IEnumerator<float> _WaitAndPlaySound()
    {
        for(;;)
        {
            // Waits a random 0 to maxWaitTime seconds; clipsOneShot must be non-empty for the pick
            // below.
            yield return Timing.WaitForSeconds(Random.Range(0f, maxWaitTime));
            this.GetComponent<AudioSource>().PlayOneShot(clipsOneShot[Random.Range(0, clipsOneShot.Length)]);
            yield return Timing.WaitForOneFrame;
        }
    }
}
