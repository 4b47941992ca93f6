/*
 * Sends Damage 100 to whatever enters this trigger, ignoring entrants without a receiver, and sets
 * drag 15 on every rigidbody under the entrant's root.
 */
using UnityEngine;

public class WaterScript : MonoBehaviour
{
    //destroy player upon entering the river
    void OnTriggerEnter(Collider other)
    {
        other.SendMessage("Damage", 100f, SendMessageOptions.DontRequireReceiver);
        foreach (var rb in other.transform.root.GetComponentsInChildren<Rigidbody>()) 
        {
            rb.drag = 15f;
        }
    }
}
