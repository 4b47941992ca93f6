/*
 * Records the root object at Awake so code holding only a part can still reach that original root.
 */
using UnityEngine;

public class CharacterInformation : MonoBehaviour
{
    public bool isMale = true;
    public GameObject parent;

    private void Awake()
    {
        parent = transform.root.gameObject;
    }
}
