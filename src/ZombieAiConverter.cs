/*
 * Turns this character into a zombie-mode target at Awake. It tags the object, writes team and
 * mode values to PlayerPrefs and adds a collider to the first child. It also puts TargetScript on
 * GameManagerScript's allied team facing its hostile team and adds a trigger capsule. That trigger
 * drives OnTriggerEnter, which deals 0.4 damage through HealthScript on each entry by a collider
 * tagged DamageZombie.
 */
using TacticalAI;
using UnityEngine;

public class ZombieAiConverter : MonoBehaviour
{
    void Awake()
    {
        gameObject.tag = "ZombieTarget";
        PlayerPrefs.SetInt("TEAM_ID", 0);
        PlayerPrefs.SetInt("ENEMY_ID", 1);
        PlayerPrefs.SetInt("GameMode", 1);
        
        transform.GetChild(0).gameObject.AddComponent<CapsuleCollider>();
        
        var targetScript = GetComponentInChildren<TargetScript>();
        var allied = GameManagerScript.AlliedTeamId;
        var hostile = GameManagerScript.HostileTeamId;
        
        targetScript.myTeamID = allied;
        targetScript.alliedTeamsIDs = new[] {allied};
        targetScript.enemyTeamsIDs = new [] {hostile};
        
        var damageTrigger = gameObject.AddComponent<CapsuleCollider>();
        damageTrigger.isTrigger = true;
        // Height 1.82 centered 0.9 up spans from just below the pivot to about 1.81 above it.
        damageTrigger.height = 1.82f;
        damageTrigger.radius = 0.29f;
        damageTrigger.center = new Vector3(0, 0.9f, 0);
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("DamageZombie"))
        {
            GetComponent<HealthScript>().Damage(0.4f);
        }
    }
}
