/*
 * Each time it is enabled, sets the child Animator's AnimationID to a random value from 0 to 10.
 * PlayDeathAnim sets PlayerDeath to 0 on this object's own Animator.
 */
using UnityEngine;

public class RandomIdleAnimation : MonoBehaviour
{
    private static readonly int PlayerDeath = Animator.StringToHash("PlayerDeath");
    private static readonly int animID = Animator.StringToHash("AnimationID");

    private void OnEnable()
    {
        GetComponentInChildren<Animator>().SetInteger(animID, Random.Range(0, 11));
    }

    public void PlayDeathAnim()
    {
        GetComponent<Animator>().SetInteger(PlayerDeath, 0);
    }
}
