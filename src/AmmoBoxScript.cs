/*
 * Keeps one box of each kind active at a time. The first ammo or revive box to wake gathers every
 * box with its tag into a static array, hides them all and shows one at random. When an object
 * with a playercontroller in its hierarchy enters the trigger, a prompt appears and a per-frame
 * coroutine turns the prompt toward that object while waiting for the Interact button. Pressing it
 * activates a different random box of the same kind, hides this one, and then either rearms the
 * player or spawns AI zombies. Leaving the trigger hides the prompt, which ends the coroutine's
 * loop.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using Random = UnityEngine.Random;

public class AmmoBoxScript : MonoBehaviour
{
    /// <summary>
    /// Static, so every ammo box shares this one array and only the first Awake fills it; nothing
    /// here sets it back to null.
    /// </summary>
    public static GameObject[] ammoBoxes;
    public static GameObject[] reviveBoxes;

    [SerializeField] private GameObject particleEffect;
    [SerializeField] private GameObject text;
    [SerializeField] private bool isAmmo = true;

    private void Awake()
    {
        text.SetActive(false);
        if (isAmmo)
        {
            if (ammoBoxes == null)
            {
                ammoBoxes = GameObject.FindGameObjectsWithTag("AmmoBox");
                foreach (GameObject ammoBox in ammoBoxes)
                {
                    ammoBox.SetActive(false);
                }

                // After this exactly one box of the kind is active; the others are switched back
                // on only by ButtonPressed.
                ammoBoxes[Random.Range(0, ammoBoxes.Length)].SetActive(true);
                if (ammoBoxes == null || ammoBoxes.Length < 2)
                {
                    Debug.LogError("No or too few (<2) ammo boxes placed");
                }
            }
        }
        else
        {
            if (reviveBoxes == null)
            {
                reviveBoxes = GameObject.FindGameObjectsWithTag("ReviveBox");
                foreach (GameObject reviveBox in reviveBoxes)
                {
                    reviveBox.SetActive(false);
                }

                reviveBoxes[Random.Range(0, reviveBoxes.Length)].SetActive(true);
                if (reviveBoxes == null || reviveBoxes.Length < 2)
                {
                    Debug.LogError("No or too few (<2) revive boxes placed");
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.root.gameObject.GetComponentInChildren<playercontroller>() != null)
        {
            text.SetActive(true);
            Timing.RunCoroutine(RotateToPlayer(other.transform).CancelWith(gameObject));
        }
    }
    
    /// <summary>
    /// Rerolls until the pick is a box other than this one, so the array needs at least two entries
    /// or the loop never ends. For example, with three boxes and this one at index 1, rolls of 1
    /// are rejected until 0 or 2 comes up. This box then spawns the particle effect at its own
    /// position and deactivates itself.
    /// </summary>
    private void ButtonPressed(GameObject[] boxes)
    {
        int randomNumber = Random.Range(0, boxes.Length);
        while (boxes[randomNumber] == gameObject)
        {
            randomNumber = Random.Range(0, boxes.Length);
        }

        boxes[randomNumber].SetActive(true);
        text.SetActive(false);
        Instantiate(particleEffect, transform.position, transform.rotation);
        gameObject.SetActive(false);
    }

    private void RearmPlayer(GameObject player)
    {
        ButtonPressed(ammoBoxes);
        // The int overload of Random.Range excludes the upper bound, so both ids fall in 0 to 17,
        // and the reroll keeps the secondary id different from the primary.
        int random1 = Random.Range(0, 18);
        int random2 = Random.Range(0, 18);
        while (random1 == random2)
        {
            random2 = Random.Range(0, 18);
        }

        PlayerPrefs.SetInt("PRIMARY_WEAPON", random1);
        PlayerPrefs.SetInt("SECONDARY_WEAPON", random2);
        // Unity defers Destroy to the end of the frame, so player.transform can still be read by
        // the spawn call on the next line.
        Destroy(player.transform.root.gameObject);
        GameManagerScript.GetGameStateManager().SpawnPlayerZombie(player.transform);
        GameManagerScript.GetGUIManager().ShowZombieAmmoResupply();
    }

    private void RevivePlayers()
    {
        ButtonPressed(reviveBoxes);
        // Tops the number of ZombieTarget-tagged objects up to 10. For example, 7 targets gives 3
        // spawns, each with a random int from 0 to 4. With 10 or more targets the count is zero or
        // negative and the loop spawns none.
        int amountToSpawn = 10 - GameObject.FindGameObjectsWithTag("ZombieTarget").Length;
        for (int i = 0; i < amountToSpawn; i++)
        {
            GameManagerScript.GetGameStateManager().SpawnAiZombieNow(Random.Range(0, 5));
        }
        GameManagerScript.GetGUIManager().ShowZombiePlayerResupply();
    }

    /// <summary>
    /// Loops only while the prompt is active, so OnTriggerExit or ButtonPressed hiding the prompt
    /// ends it.
    /// </summary>
    private IEnumerator<float> RotateToPlayer(Transform t)
    {
        while (text.activeInHierarchy)
        {
            text.transform.LookAt(t);
            if (Input.GetButton("Interact"))
            {
                if (isAmmo)
                {
                    // t is the transform of the collider that entered; RearmPlayer destroys that
                    // object's whole root.
                    RearmPlayer(t.gameObject);
                }
                else
                {
                    RevivePlayers();
                }
                // Stops here because ButtonPressed has already hidden the prompt and this box.
                yield break;
            }

            yield return Timing.WaitForOneFrame;
        }

        yield return Timing.WaitForOneFrame;
    }

    private void OnTriggerExit(Collider other)
    {
        var root = other.transform.root.gameObject;
        if (root.GetComponentInChildren<playercontroller>() != null)
        {
            text.SetActive(false);
        }
    }
}
