/*
 * Gives a defender object and its crew characters a team look by setting materials on its
 * renderers and meshes on its characters. Start chooses a team index, either the side the game
 * manager reports or a random index into mats, and only calls SetUp in certain game modes. SetUp
 * then unparents each character and points it back at this object. Replace builds a replacement
 * prefab in the same pose, sends it SetUpHeavy and calls its SetUp before destroying this object.
 */
using UnityEngine;

public class AmbushDefenderAppearance : MonoBehaviour
{

    public Mesh[] meshesUS;
    public Mesh[] meshesGER;
    public Material[] mats;
    public Material[] matsTrans;
    public GameObject[] characters;
    public bool randomMesh = false;

    public bool isCommandMode = false;

    public GameObject replacement;

    // Start is called before the first frame update
    void Start()
    {
        // In command mode the prefab keeps its authored materials and meshes.
        if(isCommandMode)
        {
            return;
        }
        int teamID;
        if(!randomMesh)
        {
            if(GameManagerScript.IsDefending)
            {
                teamID = GameManagerScript.AlliedTeamId;
            }
            else
            {
                teamID = GameManagerScript.HostileTeamId;
            }
           

        } else
        {
            // Integer Random.Range excludes the max, so with 3 materials this yields 0, 1 or 2.
            teamID = Random.Range(0, mats.Length);
        }

        // Outside these modes the computed team is not applied.
        if(randomMesh || GameManagerScript.IsAmbush || GameManagerScript.IsCommanderMode || GameManagerScript.IsPerformanceTesting)
        {
            SetUp(teamID);
        }
        
    }

    public void Replace(int teamId, int hostileId)
    {
        Transform old = this.gameObject.transform;
        GameObject go = Instantiate(replacement, old.position, old.rotation);
        // The new instance's Start still runs later and may call SetUp again with its own team
        // choice.
        go.SendMessage("SetUpHeavy", hostileId);
        go.GetComponent<AmbushDefenderAppearance>().SetUp(teamId);
        Destroy(this.gameObject);
    }

    public void SetUp(int teamID)
    {

        // Passing true includes inactive children.
        MeshRenderer[] renderers = this.GetComponentsInChildren<MeshRenderer>(true);
        foreach(MeshRenderer meshRenderer in renderers)
        {
            // Ammo belts and any object whose name contains "ortar" keep their own materials.
            if(!meshRenderer.gameObject.name.Equals("AmmoBelt") && !meshRenderer.gameObject.name.Contains("ortar"))
            {
                if(meshRenderer.gameObject.name.Equals("SpawnRadiusIndicator"))
                {
                    meshRenderer.material = matsTrans[teamID];
                } else
                {
                    meshRenderer.material = mats[teamID];
                }
                
            }
        }

        SkinnedMeshRenderer[] skinnedRenderers = this.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach(SkinnedMeshRenderer skinnedMesh in skinnedRenderers)
        {
            if(!skinnedMesh.gameObject.name.Equals("AmmoBelt"))
            {
                skinnedMesh.material = mats[teamID];
            }
        }

        Mesh[] meshes;
        // Only team 0 gets the GER meshes; every other index, such as 1 or 2, gets the US set.
        if(teamID == 0)
        {
            meshes = meshesGER;
        } else
        {
            meshes = meshesUS;
        }
        foreach(GameObject character in characters)
        {
            // The index restarts for each character, so every character takes meshes from the
            // start of the array.
            int i = 0;
            foreach(Transform t in character.transform)
            {
                SkinnedMeshRenderer sk = t.GetComponent<SkinnedMeshRenderer>();
                if(sk)
                {
                    // Meshes follow child order; meshes needs one per skinned child.
                    sk.sharedMesh = meshes[i++];
                }
            }
            if(!randomMesh)
            {
                // Unparenting keeps the characters alive when this object is later destroyed, and
                // the back-reference lets them report deaths to it.
                character.transform.parent = null;
                character.GetComponent<AmbushSoldierHealthScript>().artillery = this.gameObject;
            }
        }
    }
}
