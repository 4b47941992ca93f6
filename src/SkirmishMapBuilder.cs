/*
 * Scatters random copies of template objects inside a box and lets physics settle them at ten
 * times normal speed. It then freezes them, bakes a navmesh over them and places spawn points on
 * it before handing control to the game manager. Start fills objects from the templates under
 * children 0 and 1 and starts FinishMap. After its waits, FinishMap prunes fallen pieces, builds
 * the navmesh, calls SetSpawns and snaps the resulting spawns list onto the mesh. The splash
 * screen stays up until FinishMap hides it and activates gameManager.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class SkirmishMapBuilder : MonoBehaviour
{
    /// <summary>
    /// Full size of the build box drawn by OnDrawGizmos; placement uses half of it on each axis,
    /// and the fall cutoff and spawn grid are derived from it.
    /// </summary>
    public Vector3 area;
    /// <summary>
    /// Per-group bounds indexed like the first two children; integer Random.Range excludes the max,
    /// so min 3 and max 6 yield 3 to 5 copies, and equal values yield exactly min.
    /// </summary>
    public int[] minObjects;
    public int[] maxObjects;

    /// <summary>
    /// One list per template group holding the copies Start created; FinishMap walks these lists
    /// after the pieces settle.
    /// </summary>
    private List<GameObject>[] objects;
    public GameObject parentObj;

    public GameObject gameManager;
    public GameObject splashScreen;
    /// <summary>
    /// Filled by SetSpawns and read afterwards in FinishMap, so it is null until then.
    /// </summary>
    private List<GameObject> spawns;

    public Transform managerFinalPosition;

    void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, area);
    }

    private void Start()
    {
        // Runs simulated time ten times faster while the copies fall and collide; FinishMap sets
        // it back to 1.
        Time.timeScale = 10f;

        objects = new List<GameObject>[2];
        for (int i = 0; i < objects.Length; i++)
        {
            Transform p = transform.GetChild(i);
            objects[i] = new List<GameObject>();
            int count = Random.Range(minObjects[i], maxObjects[i]);
            for (int j = 0; j < count; j++)
            {
                // Any child of the group's container can serve as the template, so one template
                // can be picked several times.
                GameObject g = p.GetChild(Random.Range(0, p.childCount)).gameObject;
                // Float Random.Range is inclusive, so loc spans plus or minus area, and the
                // halving below keeps every copy inside the drawn cube; area.x 40 gives x offsets
                // from -20 to 20.
                Vector3 loc = new Vector3(Random.Range(-area.x, area.x), Random.Range(-area.y, area.y), Random.Range(-area.z, area.z));
                g = Instantiate(g, transform.position + loc * 0.5f, g.transform.rotation);
                // Keeps all copies in one hierarchy, which FinishMap later detaches from this
                // builder.
                g.transform.parent = parentObj.transform;
                Rigidbody body = g.GetComponent<Rigidbody>();
                // The product is 0 for the first copy of each group and for all of group 0, which
                // keep mass 1; every other copy gets mass 0.
                body.mass = i * j != 0 ? 0f : 1f;
                objects[i].Add(g);
            }
        }

        // CancelWith stops the coroutine if this object is destroyed before it finishes.
        Timing.RunCoroutine(FinishMap().CancelWith(gameObject));
    }

    IEnumerator<float> FinishMap()
    {
        yield return Timing.WaitForSeconds(25f);
        // Child 2 is off during the second wait and is switched back on before the layout is
        // frozen.
        transform.GetChild(2).gameObject.SetActive(false);
        yield return Timing.WaitForSeconds(11f);
        transform.GetChild(2).gameObject.SetActive(true);

        Time.timeScale = 1f;
        // Detaching parentObj moves the finished map to the scene root, independent of this
        // builder's transform.
        parentObj.transform.parent = null;

        foreach (List<GameObject> objectList in objects)
        {
            foreach (GameObject obj in objectList)
            {
                // Copies that fell more than twice area.y below the builder are discarded; with
                // area.y 10 that is anything 20 or more units under it. Destroy is deferred to the
                // end of the frame, so the lines below still reach the object.
                if (obj.transform.position.y <= transform.position.y - area.y * 2f)
                {
                    obj.transform.parent = null;
                    Destroy(obj);
                }
                // Kinematic bodies and non-convex mesh colliders freeze the settled layout and
                // give exact mesh collision for the raycasts in SetSpawns.
                obj.GetComponent<Rigidbody>().isKinematic = true;

              foreach (MeshCollider meshCollider in obj.GetComponentsInChildren<MeshCollider>())
                {
                    meshCollider.convex = false;
                }
            }
        }

        // The SamplePosition calls below rely on this navmesh existing.
        parentObj.GetComponent<UnityEngine.AI.NavMeshSurface>().BuildNavMesh();
        Time.timeScale = 10f;

        SetSpawns();

        Time.timeScale = 1f;
        gameManager.transform.position = managerFinalPosition.position;
        gameManager.transform.rotation = managerFinalPosition.rotation;

        foreach (GameObject spawn in spawns)
        {
            // The physics components added in SetSpawns are removed from each point.
            Destroy(spawn.GetComponent<Rigidbody>());
            Destroy(spawn.GetComponent<BoxCollider>());
            UnityEngine.AI.NavMeshHit nmHit;
            // Points with navmesh within 10 units move to the nearest navmesh position, lifted
            // half a unit; the others keep their raycast-based position.
            if (UnityEngine.AI.NavMesh.SamplePosition(spawn.transform.position, out nmHit, 10f, UnityEngine.AI.NavMesh.AllAreas))
            {
                spawn.transform.position = nmHit.position + Vector3.up * 0.5f;
            }
        }
        splashScreen.SetActive(false);
        gameManager.SetActive(true);
    }

    private void SetSpawns()
    {
        spawns = new List<GameObject>();
        // Integer Random.Range excludes 4, so the grid is 2x2 or 3x3 areas of spawnCount points
        // each, giving 40 or 90 points when every raycast hits.
        int spawnAreas = Random.Range(2, 4);
        int spawnCount = 10;
        Vector3 intermap = area / spawnAreas;
        for (int row = 0; row < spawnAreas; row++)
        {
            for (int column = 0; column < spawnAreas; column++)
            {
                GameObject newSpawnArea = new GameObject("Spawn Area");
                // The shift starts one cell toward +x and +z and steps back one cell per column
                // and row; with area.x 90 and three areas, intermap.x is 30 and the columns get x
                // offsets 30, 0 and -30.
                Vector3 shift = new Vector3(intermap.x, 0f, intermap.z) - new Vector3(column * intermap.x, 0f, row * intermap.z);
                // Jitter is at most intermap/2/spawnAreas per axis, which is plus or minus 5 in
                // that 30-unit example.
                shift += new Vector3(Random.Range(-intermap.x, intermap.x), 0f, Random.Range(-intermap.z, intermap.z)) / 2 / spawnAreas;
                RaycastHit _hit;
                // Casting down from the builder's height finds the ground below the cell; a miss
                // skips the cell, so fewer areas and spawns can result.
                if (Physics.Raycast(transform.position + shift, Vector3.down, out _hit))
                {
                    newSpawnArea.transform.position = _hit.point;
                } else
                {
                    Debug.LogError("SpawnArea could not be created (raycast not hit).");
                    continue;
                } 
                newSpawnArea.tag = "SpawnArea";
                for (int i = 0; i < spawnCount; ++i)
                {
                    GameObject spawnPoint = new GameObject("SpawnPoint");
                    spawns.Add(spawnPoint);
                    BoxCollider c = spawnPoint.AddComponent<BoxCollider>();
                    c.size = new Vector3(0.2f, 0.2f, 0.2f);
                    spawnPoint.AddComponent<Rigidbody>();
                    spawnPoint.transform.parent = newSpawnArea.transform; //Spawnpoints are children of the spawnpoint area.
                    // Points start 3 units above the hit and up to 7 units out on x and z before
                    // FinishMap snaps them to the navmesh.
                    Vector3 pos = newSpawnArea.transform.position + new Vector3(Random.Range(-7f, 7f), 3f, Random.Range(-7f, 7f));
                    spawnPoint.transform.position = pos; //Random position within the spawnpoint area
                }
            }
        }
    }
}
