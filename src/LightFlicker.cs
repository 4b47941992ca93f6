/*
 * Drives the attached Light's intensity between the min and max by sampling Perlin noise over
 * time, with a random offset per instance so lights flicker out of step.
 */
using UnityEngine;

public class Lightflicker : MonoBehaviour
{
    public float minFlickerIntensity = 0.5f;
    public float maxFlickerIntensity = 2.5f;
    private Light mylight;
    private float noiseOffset;

    void Start()
    {
        noiseOffset = Random.Range(0.0f, 6.0f);
    }

    void Update()
    {
        float noise = Mathf.PerlinNoise(noiseOffset, Time.time);
        mylight = GetComponent<Light>();
        mylight.intensity = Mathf.Lerp(minFlickerIntensity, maxFlickerIntensity, noise);
    }
}
