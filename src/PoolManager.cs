/*
 * Pools are keyed by prefab. In lazy pools (AddPoolObject and GetPoolObject), copies are created
 * on demand up to a maximum. Pre-filled pools (AddInstantiatedPoolObject and
 * GetInstantiatedPoolObject) create every copy up front and never grow. In both kinds, each copy
 * holds a PoolingInstance pointing at its pool's stack, and it pushes itself back when it is
 * disabled. That is the only way copies return to a pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public readonly Dictionary<GameObject, Stack<GameObject>> POOL = new Dictionary<GameObject, Stack<GameObject>>();

    /// <summary>
    /// The number of copies created for a lazy pool so far, not the number that are free.
    /// </summary>
    public readonly Dictionary<GameObject, int> POOL_Size = new Dictionary<GameObject, int>();

    public readonly Dictionary<GameObject, int> POOL_MAX_Size = new Dictionary<GameObject, int>();

    public void AddPoolObject(GameObject instance, int maxSize = 200)
    {
        // Registering the same prefab a second time does nothing.
        if (POOL.ContainsKey(instance))
            return;
        POOL[instance] = new Stack<GameObject>();
        POOL_Size[instance] = 0;
        POOL_MAX_Size[instance] = maxSize;
    }

    public void AddInstantiatedPoolObject(GameObject instance, int maxSize = 135)
    {
        if (POOL.ContainsKey(instance))
            return;
        POOL[instance] = new Stack<GameObject>();

        // The default creates 135 inactive copies at once.
        for (int i = 0; i < maxSize; i++)
        {
            var gameobj = Instantiate(instance, new Vector3(0f, -50f, 0f), Quaternion.identity);
            gameobj.AddComponent<PoolingInstance>();
            // The stack must be set before SetActive(false), because that call fires OnDisable,
            // which pushes the copy onto this stack.
            gameobj.GetComponent<PoolingInstance>().stack = POOL[instance];
            gameobj.SetActive(false);
        }
    }

    public GameObject GetPoolObject(GameObject instance, Transform target)
    {
        return GetPoolObject(instance, target.position, target.rotation);
    }

    public GameObject GetPoolObject(GameObject instance, Vector3 position, Quaternion rotation)
    {
        // The prefab must be registered first. Otherwise the dictionary lookup throws.
        Stack<GameObject> children = POOL[instance];
        GameObject gameobj;

        if (children.Count > 0)
        {
            gameobj = children.Pop();
        }
        else if (POOL_Size[instance] < POOL_MAX_Size[instance])
        {
            gameobj = Instantiate(instance, position, rotation);
            gameobj.AddComponent<PoolingInstance>();
            gameobj.GetComponent<PoolingInstance>().stack = children;
            POOL_Size[instance] += 1;
        }
        else
        {
            return null;
        }

        // The pose is set before activation, so OnEnable handlers already see the new position.
        gameobj.transform.rotation = rotation;
        gameobj.transform.position = position;
        gameobj.SetActive(true);

        return gameobj;
    }

    public GameObject GetInstantiatedPoolObject(GameObject instance, Vector3 position, Quaternion rotation)
    {
        Stack<GameObject> children = POOL[instance];
        GameObject gameobj;

        if (children.Count > 0)
        {
            gameobj = children.Pop();
        }
        else
        {
            return null;
        }

        // A popped entry can be a destroyed object under Unity's null check. It is dropped, and
        // the caller gets null.
        if (!gameobj) { return null; }

        gameobj.transform.rotation = rotation;
        gameobj.transform.position = position;
        gameobj.SetActive(true);

        return gameobj;
    }
}
