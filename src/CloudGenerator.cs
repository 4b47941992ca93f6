/*
 * Scatters a random number of cloud prefabs around this object when it wakes. When cloudiness is
 * high enough, it also enables one rain child, loops a matching rain sound and starts an endless
 * thunder coroutine that stops with this object. The rain level, or 0, is saved to PlayerPrefs
 * under "Rain".
 */
using UnityEngine;
using MEC;

public class CloudGenerator : MonoBehaviour
{
    public GameObject[] clouds;
    public Vector3 area;
    public AudioClip[] rainSounds;
    public AudioClip[] thunders;

    private void Awake()
    {
        // Four times in five the upper bound is 6, so cloudiness is 0-5 and rain never starts;
        // otherwise it is 0-14, and 8-14 gives rain levels 1-7.
        int cloudiness = Random.Range(0, Random.Range(0, 5) > 1 ? 6 : 15);
        // Each cloudiness step adds four clouds, so there are at most 56.
        for (int i = 0; i < 4 * cloudiness; i++)
        {
            Transform cloud = Instantiate(clouds[Random.Range(0, clouds.Length)], transform).transform;
            // Halving each axis keeps offsets within a box of size area centred on this object.
            cloud.localPosition = 0.5f * new Vector3(Random.Range(-area.x, area.x), Random.Range(-area.y, area.y), Random.Range(-area.z, area.z));
            cloud.eulerAngles = new Vector3(0f, Random.Range(0f, 360f), 0f);
            cloud.localScale *= Random.Range(0.5f, 2.6f);
        }
        int rainLevel = cloudiness - 7;
        PlayerPrefs.SetInt("Rain", (rainLevel > 0) ? rainLevel : 0);
        if (rainLevel > 0)
        {
            // New clouds are appended after existing children, so indices 0-6 still reach the
            // seven rain children placed first.
            transform.GetChild(rainLevel - 1).gameObject.SetActive(true);
            GetComponent<AudioSource>().clip = rainSounds[rainLevel - 1];
            GetComponent<AudioSource>().Play();
            // Heavier rain gives a smaller freq and so shorter gaps: level 7 waits 0-44 s, level 1
            // waits 0-62 s.
            Timing.RunCoroutine(PlayThunderSounds(7 - rainLevel).CancelWith(gameObject));
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, area);
    }

    private System.Collections.Generic.IEnumerator<float> PlayThunderSounds(int freq)
    {
        // MEC treats this value as a one-frame wait before the first thunder.
        yield return float.NegativeInfinity;
        while (true)
        {
            GetComponent<AudioSource>().PlayOneShot(thunders[Random.Range(0, thunders.Length)]);
            yield return Timing.WaitForSeconds(Random.Range(0, 45 + 3 * freq));
        }
    }
}
