/*
 * Also runs in the editor. Ticking replaceNow spawns the prefab at this object's position,
 * rotation and local scale, and then deletes this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReplaceByObject : MonoBehaviour
{
    public bool replaceNow;
    public GameObject prefab;

    private void Update()
    {
        if (replaceNow)
        {
            replaceNow = false;
            GameObject toInstantiate = Instantiate(prefab, transform.position, transform.rotation);
            toInstantiate.transform.localScale = transform.localScale;
            // Outside play mode Destroy is not allowed, so the object is removed immediately.
            DestroyImmediate(gameObject);
        }
    }
}
