/*
 * Tracks a crew soldier's health and turns it into a ragdoll on death. At start, every child
 * rigidbody becomes a kinematic hitbox. Damage subtracts from a 2-point pool. When the pool
 * reaches zero, it frees the bodies, plays a death sound, notifies the linked artillery object and
 * removes the soldier.
 */
using UnityEngine;
using DitzelGames.FastIK;
using TacticalAI;

public class AmbushSoldierHealthScript : MonoBehaviour
{
    public GameObject artillery;

    private float health = 2f;

    private bool isDead = false;

    void Start()
    {
        this.gameObject.GetComponent<TargetScript>().myTeamID = GameManagerScript.IsDefending ? GameManagerScript.AlliedTeamId : GameManagerScript.HostileTeamId;
        Rigidbody[] bodyParts = this.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in bodyParts)
        {
            // Kinematic bodies follow the animation until death frees them.
            body.isKinematic = true;
            body.gameObject.tag = "HitBox";
        }
        
        
    }

    /// <summary>
    /// With 2 health, a hit of 1.5 leaves 0.5; a second hit of 1.5 kills. isDead blocks repeat
    /// deaths from hits arriving before the deferred Destroy calls take effect.
    /// </summary>
    void Damage(float damage)
    {
        health -= damage;
        if(!isDead && health <= 0f)
        {
            isDead = true;
            this.GetComponent<Animator>().enabled = false;
            Rigidbody[] bodyParts = this.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody body in bodyParts)
            {
                body.isKinematic = false;
            }

            FastIKFabric[] fastIk = this.GetComponentsInChildren<FastIKFabric>();
            foreach(FastIKFabric fb in fastIk)
            {
                fb.OnAIDeath();
            }
           
            this.GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetDeathMale());
            // This requires artillery to be assigned, which SetUp does when randomMesh is false.
            artillery.SendMessage("CrewMemberDied");
            Destroy(this.GetComponent<TargetScript>());
            // The body stays for timeUntilDestroyBody seconds, while this script is removed at
            // once.
            Destroy(this.gameObject, HelperFunctions.timeUntilDestroyBody);
            Destroy(this);
        }
    }
}
