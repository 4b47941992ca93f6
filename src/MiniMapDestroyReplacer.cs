/*
 * Swaps this object for a pooled replacement at the same position and rotation, then destroys
 * itself. Awake fills the replacement's pool ahead of time so that Replace can draw from it.
 */
using UnityEngine;

public class MiniMapDestroyReplacer : MonoBehaviour
{
    public GameObject replacement;

    private void Awake()
    {
        GameManagerScript.GetPoolManager().AddInstantiatedPoolObject(replacement);
    }

    public void Replace()
    {
        PoolManager poolManager = GameManagerScript.GetPoolManager();
        if (!poolManager) { return; }

        // This returns null once every pre-filled copy is in use, and then no marker appears.
        var deathmarker = poolManager.GetInstantiatedPoolObject(replacement, transform.position, transform.rotation);
        if (deathmarker)
        {
            // The marker waits one second, shrinks away and then disables itself, which returns it
            // to its pool.
            deathmarker.GetComponent<PoolingInstance>().StartWaitAndDisable(1f, true, 1.02f);
        }
        Destroy(gameObject);
    }
}
