/*
 * Sets the attached camera's aspect to 16:9, about 1.778, on Awake.
 */
using UnityEngine;

public class AspectRatio : MonoBehaviour
{
    private void Awake()
    {
        if (GetComponent<Camera>() != null)
        {
            GetComponent<Camera>().aspect = 16 / 9f;
        }
    }
}
