/*
 * Sets a randomly chosen sprite as the Image's override sprite in Start, then removes this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomIcon : MonoBehaviour
{
    public Sprite[] icons;

    void Start()
    {
        GetComponent<Image>().overrideSprite = icons[Random.Range(0, icons.Length)];
        Destroy(this);
    }
}
