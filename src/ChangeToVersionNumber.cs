/*
 * Sets the attached TextMeshPro label to the prefix followed by "V." and HelperFunctions.VERSION.
 */
using TMPro;
using UnityEngine;

public class ChangeToVersionNumber : MonoBehaviour
{
    public string toInclude = "";

    private void Start()
    {
        GetComponent<TextMeshProUGUI>().SetText(toInclude + "V." + HelperFunctions.VERSION);
    }
}
