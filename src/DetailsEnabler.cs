/*
 * Removes this whole object when the saved setting is 0; otherwise it removes only this component.
 * A missing key counts as 1.
 */
using UnityEngine;

public class DetailsEnabler : MonoBehaviour
{
    public string detailString = "TERRAIN_DETAILS";

    private void Awake()
    {
        if (PlayerPrefs.GetInt(detailString, 1) == 0)
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }
}
