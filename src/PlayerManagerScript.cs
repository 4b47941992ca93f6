/*
 * Sets up the player rig for the allied team. Awake picks the dead-body prefab and the
 * TargetScript team lists, and Start picks the weapons, team-coloured materials and rain strength
 * from PlayerPrefs. The deadBodies, matsArms and matWeapon arrays are all indexed by the allied
 * team ID, so each array needs an entry for every team ID.
 */
using UnityEngine;
using TacticalAI;

public class PlayerManagerScript : MonoBehaviour
{
    private playercontroller _playercontroller;
    public Transform[] deadBodies;
    public Material[] matsArms;
    public Material[] matWeapon;

    public ParticleSystem rain;

    private void Awake()
    {
        _playercontroller = GetComponentInChildren<playercontroller>();
        int alliedTeamID = GameManagerScript.AlliedTeamId;
        int enemyTeamID = GameManagerScript.HostileTeamId;
        _playercontroller.Deadplayer = deadBodies[alliedTeamID];
        TargetScript ts = GetComponentInChildren<TargetScript>();
        // The player is listed as its own only ally, with the hostile team as its only enemy.
        ts.myTeamID = alliedTeamID;
        ts.alliedTeamsIDs = new int[] { alliedTeamID };
        ts.enemyTeamsIDs = new int[] { enemyTeamID };
    }

    private void ChangeMaterials()
    {
        int alliedTeamID = GameManagerScript.AlliedTeamId;
        MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in meshes)
        {
            // Renderers whose names contain muzzle, lens or scoperender keep their own materials.
            if (!mr.gameObject.name.Contains("muzzle") && !mr.gameObject.name.Contains("lens") && !mr.gameObject.name.Contains("scoperender"))
            {
                mr.material = matWeapon[alliedTeamID];
            }
        }

        // Every skinned renderer, including inactive ones, gets the arms material for the team.
        foreach (SkinnedMeshRenderer mr in GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            mr.material = matsArms[alliedTeamID];
        }
    }

    void Start()
    {
        int primary = PlayerPrefs.GetInt("PRIMARY_WEAPON", 1);
        int secondary = PlayerPrefs.GetInt("SECONDARY_WEAPON", 0);

        // HaveWeapons is changed in place. Only the primary and secondary slots (by default 1 and
        // 0) are set true, and every other slot is set false.
        var primaryAndSecondary = GetComponentInChildren<weaponselector>().HaveWeapons;
        for (int i = 0; i < primaryAndSecondary.Length; i++)
        {
            primaryAndSecondary[i] = i == primary || i == secondary;
        }

        ChangeMaterials();

        // A saved Rain value of 0 gives level 1, which means no rain.
        int rainLevel = 1 + PlayerPrefs.GetInt("Rain", 0);

        if (rainLevel > 1)
        {
            // Level 2 gives 2 × 4 = 8 particles per second, and level 3 gives 3 × 8 = 24.
            float rainRate = rainLevel * Mathf.Pow(2, rainLevel);
            var rainemission = rain.emission;
            rainemission.rateOverTime = rainRate;
        }
        else
        {
            // Without rain the particle object is removed entirely.
            Destroy(rain.gameObject);
        }


    }

    void Damage(float damage)
    {
        _playercontroller.Damage(damage);
    }

}
