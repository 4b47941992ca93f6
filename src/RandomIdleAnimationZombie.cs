/*
 * Each time it is enabled, sets the child Animator's IdleIndex to a random value from 0 to 6.
 */
using UnityEngine;

public class RandomIdleAnimationZombie : MonoBehaviour
{
    private static readonly int animID = Animator.StringToHash("IdleIndex");

    private void OnEnable()
    {
        GetComponentInChildren<Animator>().SetInteger(animID, Random.Range(0, 7));
    }
}
