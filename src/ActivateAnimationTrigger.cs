/*
 * Fires a named trigger on the first child Animator and plays a male damage one-shot sound.
 */
using UnityEngine;

public class ActivateAnimationTrigger : MonoBehaviour
{
    public SoundDistributor soundDistributor;

    public void ActivateTrigger(string trigger)
    {
        this.GetComponentInChildren<Animator>().SetTrigger(trigger);
        this.GetComponent<AudioSource>().PlayOneShot(soundDistributor.GetDamageMale());
    }
}
